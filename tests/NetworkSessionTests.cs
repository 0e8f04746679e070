/*
 * Drives the program's pre-game and game scenes frame by frame through EngineHost, while a
 * scripted in-memory service answers each GameSparks request, so each test can check what was
 * asked and how the account, the screens and the stored prefs react. Each test begins with Start,
 * which clears the prefs file, the BGM flags and the request handler before loading PreGame.
 * Dispose runs a few more frames and deletes the prefs. Service routes each request to a handler
 * chosen by its event key or request class, records it in order, and keeps the balances that its
 * reward handlers change. The other helpers open panels and type into fields, and Shown waits for
 * a message and checks which thread it arrived on. SmtpServer plays a minimal mail server that
 * captures the recovery mail.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static TestHelpers;

/// <summary>
/// NM's session, account and economy as the program uses them, with the GameSparks stand-in answering as the service.
/// </summary>
public class NetworkSessionTests : IDisposable
{
    // The service: answers each request by its event key (or request type) and keeps the account it serves.
    class Service
    {
        /// <summary>
        /// Every request passed to Answer, in arrival order. Keys and Last read from it, so tests
        /// can check the order of the latest few requests with Skip(Count - 3).
        /// </summary>
        public readonly List<GSRequestData> asked = new List<GSRequestData>();
        /// <summary>
        /// Handlers by request key. Tests replace or remove entries to make a request fail or
        /// succeed. A key with no entry gets an empty D() answer.
        /// </summary>
        public readonly Dictionary<string, Func<GSRequestData, GSData>> on = new Dictionary<string, Func<GSRequestData, GSData>>();
        /// <summary>
        /// The logged-in account's starting balances. AccountDetailsRequest reports them, so tests
        /// expect 50 gold and 120 exp, plus any rewards that AddGold and AddExp have added.
        /// </summary>
        public int gold = 50, exp = 120;
        /// <summary>
        /// Empty means a guest session. Only a successful AuthenticationRequest sets it, and device
        /// authentication clears it again.
        /// </summary>
        string user = "";

        public Service()
        {
            // Device authentication always lands on the guest account, so a following
            // AccountDetailsRequest reports zero gold and no scriptData.
            on["DeviceAuthenticationRequest"] = r => { user = ""; return D("userId", "guest-1", "displayName", "Guest"); };
            on["AuthenticationRequest"] = r =>
            {
                // Only one user name and password pair is accepted. Any other pair gets Error(),
                // which the tests expect the program to treat as a refused login.
                if (r.GetString("userName") != "bob" || r.GetString("password") != "pw1") return Error();
                user = "bob";
                return D("userId", "u-7", "displayName", "Bobby");
            };
            // A guest gets only a zero GOLD currency. A logged-in user also gets scriptData with
            // exp and email, which the program copies into BGM.
            on["AccountDetailsRequest"] = r => user == "" ? D("currencies", D("GOLD", 0)) : D("currencies", D("GOLD", gold), "scriptData", D("exp", exp, "email", "bob@example.com"));
            // The increment is kept, so the next AccountDetailsRequest, and the test's balance
            // checks, see the new total.
            on["AddGold"] = r => { gold += (int)r.GetInt("GOLD"); return D(); };
            on["AddExp"] = r => { exp += (int)r.GetInt("EXP"); return D(); };
            on["RetrieveNickNames"] = r => D("scriptData", D("one", "Ann", "two", "Lea", "three", "Max"));
        }

        /// <summary>
        /// Records the request before dispatching it, so refused requests still appear in Keys.
        /// </summary>
        public GSData Answer(GSRequestData r)
        {
            asked.Add(r);
            Func<GSRequestData, GSData> f;
            // An unknown key is answered with an empty D(). The store test relies on this:
            // removing the PurchaseItem handler turns the refusal into a success.
            return on.TryGetValue(Key(r), out f) ? f(r) : D();
        }

        /// <summary>
        /// Event requests are keyed by eventKey, the rest by their class name without the leading
        /// dot, so ".AuthenticationRequest" becomes "AuthenticationRequest".
        /// </summary>
        public static string Key(GSRequestData r) => r.GetString("eventKey") ?? r.GetString("@class").TrimStart('.');
        public List<string> Keys => asked.Select(Key).ToList();
        /// <summary>
        /// Returns the most recent request with that key. Enumerable.Last throws if no such request
        /// was made, which fails the test.
        /// </summary>
        public GSRequestData Last(string key) => asked.Last(r => Key(r) == key);
    }

    /// <summary>
    /// The prefs file the program stores user name and password in. Start deletes it first, so
    /// nothing carries over from an earlier test.
    /// </summary>
    static readonly string prefs = Path.Combine(Path.GetTempPath(), "nm-session-tests-prefs.txt");

    public void Dispose()
    {
        EngineHost.RunFor(0.06f); // answers still on their way go to this test's scene, not the next one's
        File.Delete(prefs);
    }

    // A fresh start of the program (the example's) on a device that stores user/pass, with svc as the service (null:
    // offline), up to the Play screen unless play is false.
    static Scenes.PreGameScene Start(Service svc, string user = "", string pass = "", bool play = true)
    {
        // With the file gone, the stored credentials come only from the user and pass arguments.
        File.Delete(prefs);
        Player.Restart(null, prefs);
        (BGM.username.Value, BGM.password.Value) = (user, pass);
        // The session-terminated tests set these flags, and they would otherwise leak into the
        // next test.
        BGM.otherLogin = BGM.returnToPlay = false;
        // MinValue puts the next allowed video time in the past.
        BGM.nextVideoViewTime = DateTime.MinValue;
        AssetLoaderManager.isGame = false;
        // The store starts unpaid, which the store test checks before it calls StoreHost.MakePaid.
        MyIAPManager.iapActive.Value = false;
        GS.RequestHandler = svc == null ? null : svc.Answer;
        EngineHost.LoadScene("PreGame");
        Scenes.PreGameScene s = Scenes.PreGame;
        if (play)
            Assert.True(EngineHost.RunUntil(() => s.main.contents.activeInHierarchy, 10f), "the Play screen never showed");
        return s;
    }

    // The local game that follows when matchmaking finds nobody.
    static Scenes.GameScene ToGame()
    {
        // Raised as if the service had pushed it. The program then starts a local game.
        GS.RaiseMessage(D("@class", ".MatchNotFoundMessage"));
        Assert.True(EngineHost.RunUntil(Player.InGame, 10f));
        // The extra half second lets the game scene finish setting up before tests read its
        // labels.
        EngineHost.RunFor(0.5f);
        return Scenes.Game;
    }

    static void Type(InputField f, string text)
    {
        f.text = text;
        // One frame after setting the text lets the scene's checks react before the test asserts
        // on buttons and marks.
        EngineHost.Step();
    }

    // What BGM.ShowMSG shows after act, once the answer (the service's, or the mail's from another thread) has come
    // in a frame: on the thread of the frames.
    static string Shown(Action act)
    {
        string shown = null;
        int thread = 0;
        // Records the thread along with the text, so the assertion below can prove the message
        // arrived on the thread that steps frames, even when the mail callback ran elsewhere.
        BGM.ShowMSGDelegate h = (m, d, a) => { thread = Environment.CurrentManagedThreadId; shown = m; };
        BGM.OnShowMSG += h;
        try
        {
            act();
            // Steps frames with 1 ms pauses until the first message or 15 s of wall-clock time. If
            // nothing is shown, thread stays 0 and the assertion below fails, because managed
            // thread ids are positive.
            for (var t = Stopwatch.StartNew(); shown == null && t.ElapsedMilliseconds < 15000; Thread.Sleep(1))
                EngineHost.Step();
        }
        finally { BGM.OnShowMSG -= h; }
        Assert.Equal(Environment.CurrentManagedThreadId, thread);
        return shown;
    }

    // A one-mail SMTP server on 127.0.0.1 at a free port; gives the conversation; stops after the mail or 10 s.
    // It runs on a thread of its own, so its waits leave the pool's threads to the mail client.
    static Task<string> SmtpServer(out int port)
    {
        // Port 0 lets the system pick a free port, which is read back after Start.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        port = ((IPEndPoint)l.LocalEndpoint).Port;
        return Task.Factory.StartNew(() =>
        {
            var log = new StringBuilder();
            try
            {
                Task<TcpClient> accept = l.AcceptTcpClientAsync();
                // If no client connects within 10 s, the log is empty and the test's Contains
                // checks fail.
                if (!accept.Wait(10000)) return "";
                using TcpClient c = accept.Result;
                // Makes a stalled read throw after 10 s. The catch below swallows it, and the
                // conversation logged so far is still returned.
                c.ReceiveTimeout = 10000;
                var r = new StreamReader(c.GetStream(), Encoding.ASCII);
                // SMTP needs CRLF line ends, and AutoFlush sends each reply at once, because the
                // client waits for it before sending more.
                var w = new StreamWriter(c.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                // The server speaks first, since an SMTP client waits for the 220 greeting.
                w.WriteLine("220 localhost");
                bool data = false;
                // Reads until the client closes the connection or sends QUIT.
                for (string line; (line = r.ReadLine()) != null;)
                {
                    log.AppendLine(line);
                    // The verb is the first four characters in upper case. Shorter lines, such as
                    // the lone "." that ends DATA, are compared whole.
                    string cmd = line.Length < 4 ? line : line.Substring(0, 4).ToUpperInvariant();
                    // Inside DATA, every line is only logged until the lone ".", which ends the
                    // mail and gets the 250 reply.
                    if (data) { if (line == ".") { data = false; w.WriteLine("250 queued"); } }
                    else if (cmd == "DATA") { data = true; w.WriteLine("354 go on"); }
                    else if (cmd == "QUIT") { w.WriteLine("221 bye"); break; }
                    else w.WriteLine("250 OK");
                }
            }
            catch (Exception) { }
            finally { l.Stop(); }
            // The log holds both commands and message lines, so tests can search it for the
            // recipient and for body text.
            return log.ToString();
        }, TaskCreationOptions.LongRunning);
    }

    // ------------------------------------------------------------------ session

    [Fact]
    public void LoginUser_ReadsAccount_ThenLogoutComesBackAsGuest()
    {
        var svc = new Service();
        var s = Start(svc, "bob", "pw1");
        Assert.True(NM.isLoggedIn.Value);
        // The stored credentials log in at start, and every value comes from the Service's
        // logged-in answers.
        Assert.Equal(("u-7", "Bobby", 50, 120, "bob@example.com"), (BGM.userID.Value, BGM.displayName.Value, BGM.gold.Value, BGM.expPoints.Value, BGM.email.Value));
        Assert.Equal(("50", "User: bob"), (s.main.goldText.text, s.main.friendsUserName.text));

        int logouts = 0;
        // OnLogout is static, so the handler is removed in finally to keep it from counting in
        // later tests.
        NM.logoutDelegate h = () => logouts++;
        NM.OnLogout += h;
        try
        {
            // The options controller is looked up in the loaded scene, and its Logout is called
            // directly.
            UnityEngine.Object.FindObjectOfType<OptionsController>().Logout();
            EngineHost.RunFor(0.2f);
        }
        finally { NM.OnLogout -= h; }
        // Exactly one logout event, and the stored credentials are cleared.
        Assert.Equal((1, "", ""), (logouts, PersistanceManager.GetUsername(), PersistanceManager.GetPassword()));
        // the server is told, the connection reset, and a guest login follows
        Assert.Equal(new[] { "Logout", "DeviceAuthenticationRequest", "AccountDetailsRequest" }, svc.Keys.Skip(svc.Keys.Count - 3));
        Assert.Equal((true, false), (NM.authenticated.Value, NM.isLoggedIn.Value));
        // The guest's details carry zero gold and no scriptData, so exp falls to 0 as well.
        Assert.Equal(("guest-1", 0, 0, "Guest Account"), (BGM.userID.Value, BGM.gold.Value, BGM.expPoints.Value, s.main.friendsUserName.text));
        NoError();
    }

    [Fact]
    public void LoginErrors_UserFallsBackToDevice_DeviceRefusedStaysOffline()
    {
        var svc = new Service();
        var s = Start(svc, "bob", "wrong");
        // A wrong password is refused, then the program falls back to device login and reads the
        // guest's details.
        Assert.Equal(new[] { "AuthenticationRequest", "DeviceAuthenticationRequest", "AccountDetailsRequest" }, svc.Keys.Take(3));
        Assert.Equal((true, false, "guest-1"), (NM.authenticated.Value, NM.isLoggedIn.Value, BGM.userID.Value));
        Assert.Equal(("", "Guest Account"), (PersistanceManager.GetUsername(), s.main.friendsUserName.text));

        svc = new Service();
        svc.on["DeviceAuthenticationRequest"] = r => Error();
        // Device login is refused here too, so the Play screen may never show. play: false skips
        // that wait, and a second of frames gives the attempt time to finish.
        Start(svc, play: false);
        EngineHost.RunFor(1f);
        Assert.Contains("DeviceAuthenticationRequest", svc.Keys);
        // With both logins refused, the program stays unauthenticated and has no user id.
        Assert.Equal((false, ""), (NM.authenticated.Value, BGM.userID.Value));
        NoError();
    }

    [Fact]
    public void SessionTerminated_OnPreGame_ClearsAccountAndShowsPlay()
    {
        var svc = new Service();
        var s = Start(svc, "bob", "pw1");
        // A single frame is enough for the program to handle the pushed message.
        GS.RaiseMessage(D("@class", ".SessionTerminatedMessage"));
        EngineHost.Step();
        Assert.Equal((true, true, "Another device has logged in with your username"), (BGM.otherLogin, s.dialog.content.activeSelf, s.dialog.msg.text));
        // The stored credentials are dropped, and the device login has already replaced the user
        // with the guest.
        Assert.Equal(("", "", false, "guest-1"), (PersistanceManager.GetUsername(), BGM.password.Value, NM.isLoggedIn.Value, BGM.userID.Value));
        // The dialog closes on its own after about three seconds, leaving the Play screen.
        EngineHost.RunFor(3.2f);
        Assert.Equal((false, true), (s.dialog.content.activeSelf, s.main.contents.activeInHierarchy));
        NoError();
    }

    [Fact]
    public void SessionTerminated_InGame_GoesBackToPreGame()
    {
        var svc = new Service();
        Start(svc, "bob", "pw1");
        var g = ToGame();
        GS.RaiseMessage(D("@class", ".SessionTerminatedMessage"));
        EngineHost.Step();
        // In a game the flag set is returnToPlay rather than otherLogin, and the program then
        // heads back to PreGame.
        Assert.Equal((true, "Another device has logged in with your username", ""), (BGM.returnToPlay, g.dialog.msg.text, PersistanceManager.GetUsername()));
        Assert.True(EngineHost.RunUntil(Player.OnPreGame, 10f));
        NoError();
    }

    // ------------------------------------------------------------------ the account box

    // A guest's Register opens it; Login and Register wait for both fields.
    static PlayController AccountBox(Scenes.PreGameScene s, string user, string pass)
    {
        Tap(s.main.guestRegister.GetComponent<Button>());
        PlayController pc = s.account;
        Type(pc.usernameInput, user);
        // With only the user name typed, both Login and Register stay disabled.
        Assert.False(pc.loginButton.interactable || pc.registerButton.interactable);
        Type(pc.passwordInput, pass);
        return pc;
    }

    [Fact]
    public void AccountBox_LogsIn_RefusedBackToGuest()
    {
        var svc = new Service();
        var s = Start(svc);
        PlayController pc = AccountBox(s, "bob", "pw1");
        Tap(pc.loginButton);
        Assert.Equal((true, false, "User: bob", "50", "bob"), (NM.isLoggedIn.Value, pc.accountBox.activeSelf, s.main.friendsUserName.text, s.main.goldText.text, PersistanceManager.GetUsername()));

        // Restarting with the same svc keeps its request log, so the check below reads the latest
        // three requests.
        s = Start(svc);
        Tap(AccountBox(s, "bob", "wrong").loginButton);
        Assert.Equal("The user name or password is not right, please try again", s.dialog.msg.text);
        Assert.Equal(new[] { "AuthenticationRequest", "DeviceAuthenticationRequest", "AccountDetailsRequest" }, svc.Keys.Skip(svc.Keys.Count - 3));
        // After a refused login, the guest's multiplayer button stays disabled.
        Assert.Equal(("", "", "Guest Account", false), (PersistanceManager.GetUsername(), PersistanceManager.GetPassword(), s.main.friendsUserName.text, s.main.multiplayerButton.interactable));
        NoError();
    }

    [Fact]
    public void AccountBox_Registers_NameTakenRefused()
    {
        var svc = new Service();
        // Registration succeeds for one name only, and every other name is refused.
        svc.on["RegistrationRequest"] = r => r.GetString("userName") == "bob" ? D() : Error();
        var s = Start(svc);
        PlayController pc = AccountBox(s, "carol", "pw1");
        Tap(pc.registerButton);
        Assert.Equal(("That user name is already taken, please choose another one", "Guest Account"), (s.dialog.msg.text, s.main.friendsUserName.text));
        // A refused registration does not go on to authenticate.
        Assert.DoesNotContain("AuthenticationRequest", svc.Keys);

        Type(pc.usernameInput, "bob");
        Tap(pc.registerButton);
        GSRequestData r = svc.Last("RegistrationRequest");
        // The registration sends the user name as the display name as well.
        Assert.Equal(("bob", "pw1", "bob"), (r.GetString("userName"), r.GetString("password"), r.GetString("displayName")));
        Assert.Equal((true, false, "User: bob"), (NM.isLoggedIn.Value, pc.accountBox.activeSelf, s.main.friendsUserName.text));
        NoError();
    }

    // ------------------------------------------------------------------ account settings

    // The panel, from the Play screen's button.
    static AccountSettingsController Settings(Scenes.PreGameScene s)
    {
        Tap(s.main.updateAccountOb.GetComponent<Button>());
        return s.accountSettings;
    }

    [Fact]
    public void AccountSettings_SavesNameEmailAndPassword()
    {
        var svc = new Service();
        var s = Start(svc, "bob", "pw1");
        var ac = Settings(s);
        // The panel is filled from the account details read at login.
        Assert.Equal(("Bobby", "bob@example.com"), (ac.displayNameTextActive.text, ac.emailAddressTextActive.text));

        Tap(ac.displayNameEdit);
        Type(ac.displayNameInput, "Robert");
        Tap(ac.displayNameSave);
        Assert.Equal("Robert", svc.Last("ChangeUserDetailsRequest").GetString("displayName"));
        // Save is disabled again after a successful change, until the name is edited once more.
        Assert.Equal(("Robert", "Robert", false), (BGM.displayName.Value, ac.displayNameTextActive.text, ac.displayNameSave.interactable));

        Tap(ac.emailAddressEdit);
        Type(ac.emailInput, "rob@example.com");
        // Typing a well-formed address asks the service to validate it before Save is allowed.
        Assert.Equal("rob@example.com", svc.Last("ValidateEmail").GetString("EMAIL"));
        Assert.False(ac.nonValidEmailImage.enabled);
        Tap(ac.emailAddressSave);
        Assert.Equal("rob@example.com", svc.Last("SetEmailAddress").GetString("EMAIL"));
        Assert.Equal(("rob@example.com", "rob@example.com"), (BGM.email.Value, ac.emailAddressTextActive.text));

        Tap(ac.changePasswordEdit);
        Type(ac.passwordInput, "pw2");
        Type(ac.verifyPasswordInput, "pw2");
        Tap(ac.changePasswordSave);
        GSRequestData change = svc.Last("ChangeUserDetailsRequest");
        Assert.Equal(("pw1", "pw2"), (change.GetString("oldPassword"), change.GetString("newPassword")));
        // The new password is stored in BGM and the prefs, and the input is cleared.
        Assert.Equal(("pw2", "pw2", ""), (BGM.password.Value, PersistanceManager.GetPassword(), ac.passwordInput.text));
        Tap(s.closeAccountSettingsButton);
        Assert.False(ac.gameObject.activeSelf);
        NoError();
    }

    [Fact]
    public void AccountSettings_Validation_EmptyUnchangedMismatchedAndMalformed()
    {
        var svc = new Service();
        var s = Start(svc, "bob", "pw1");
        var ac = Settings(s);
        // On opening, every save button, the verify field and both error marks are off.
        Assert.DoesNotContain(true, new[] { ac.displayNameSave.interactable, ac.emailAddressSave.interactable, ac.changePasswordSave.interactable,
            ac.verifyPasswordInput.interactable, ac.nonValidEmailImage.enabled, ac.nonValidPasswordImage.gameObject.activeSelf });

        Tap(ac.displayNameEdit);
        Assert.False(ac.displayNameSave.interactable);
        // An empty name and the unchanged name both keep Save disabled.
        Type(ac.displayNameInput, "");
        Assert.False(ac.displayNameSave.interactable);
        Type(ac.displayNameInput, "Bob2");
        Assert.True(ac.displayNameSave.interactable);

        Tap(ac.emailAddressEdit);
        Assert.False(ac.emailAddressSave.interactable);
        // A malformed address is marked invalid locally, without a ValidateEmail request.
        Type(ac.emailInput, "rob@example");
        Assert.Equal((true, false), (ac.nonValidEmailImage.enabled, ac.emailAddressSave.interactable));
        Assert.DoesNotContain("ValidateEmail", svc.Keys);
        Type(ac.emailInput, "");
        Assert.Equal((false, false), (ac.nonValidEmailImage.enabled, ac.emailAddressSave.interactable));

        Type(ac.passwordInput, "pw2");
        // Typing a password enables the verify field and hides the re-enter prompt.
        Assert.Equal((true, false), (ac.verifyPasswordInput.interactable, ac.showReenterPasswordLabel.activeSelf));
        Type(ac.verifyPasswordInput, "pw3");
        Assert.Equal((true, false), (ac.nonValidPasswordImage.gameObject.activeSelf, ac.changePasswordSave.interactable));
        Type(ac.verifyPasswordInput, "pw2");
        Assert.Equal((false, true), (ac.nonValidPasswordImage.gameObject.activeSelf, ac.changePasswordSave.interactable));
        // Clearing the password disables the verify field and Save again.
        Type(ac.passwordInput, "");
        Assert.Equal((true, false, false), (ac.showReenterPasswordLabel.activeSelf, ac.verifyPasswordInput.interactable, ac.changePasswordSave.interactable));
        NoError();
    }

    [Fact]
    public void AccountSettings_ServiceRefuses_NothingChanges()
    {
        var svc = new Service();
        var s = Start(svc, "bob", "pw1");
        // Installed after login, so only the settings requests are refused. The chained assignment
        // gives all three keys the same handler.
        svc.on["ValidateEmail"] = svc.on["SetEmailAddress"] = svc.on["ChangeUserDetailsRequest"] = r => Error();
        var ac = Settings(s);

        // A refused validation marks the address invalid, just like a malformed one.
        Type(ac.emailInput, "taken@example.com");
        Assert.Equal((true, false), (ac.nonValidEmailImage.enabled, ac.emailAddressSave.interactable));

        Type(ac.displayNameInput, "Robert");
        Tap(ac.displayNameSave);
        Assert.Equal("Bobby", BGM.displayName.Value);

        Type(ac.emailInput, "rob@example.com");
        // Called directly because the refused validation leaves Save disabled.
        ac.UpdateEmailAddress();
        Assert.Equal("bob@example.com", BGM.email.Value);

        Type(ac.passwordInput, "pw2");
        Type(ac.verifyPasswordInput, "pw2");
        Tap(ac.changePasswordSave);
        // The refused change leaves the password unchanged both in BGM and in the prefs.
        Assert.Equal(("pw1", "pw1"), (BGM.password.Value, PersistanceManager.GetPassword()));
        NoError();
    }

    // ------------------------------------------------------------------ password recovery

    // The recovery box, from a guest's Register and the login box's "Forgot password", with the mail's port.
    static ForgotEmailController Recovery(Scenes.PreGameScene s, string to, int port)
    {
        Tap(s.main.guestRegister.GetComponent<Button>());
        Tap(s.forgotPasswordButton);
        var fe = UnityEngine.Object.FindObjectOfType<ForgotEmailController>();
        Assert.Equal((false, true), (fe.LoginBox.activeSelf, fe.RecoveryBox.activeSelf));
        // Points the mail at the local SmtpServer port.
        fe.SMTPPort = port;
        fe.To.text = to;
        return fe;
    }

    [Fact]
    public void ForgotEmail_MailsTheAccountToTheAddress()
    {
        var svc = new Service();
        // The retrieval answers with the account's user name and password in scriptData, which the
        // program then mails.
        svc.on["RetrievePassword"] = r => D("scriptData", D("username", "bob", "password", "s3cret"));
        var s = Start(svc);
        Task<string> mail = SmtpServer(out int port);
        var fe = Recovery(s, "bob@example.com", port);

        string msg = Shown(() => Player.Tap(s.sendPasswordButton.gameObject));
        Assert.Equal("bob@example.com", svc.Last("RetrievePassword").GetString("EMAIL"));
        Assert.StartsWith("Your password has been sent", msg);
        // Waits for the server thread to finish the conversation before searching it.
        Assert.True(mail.Wait(10000));
        Assert.Contains("RCPT TO:<bob@example.com>", mail.Result);
        Assert.Contains("user name: bob", mail.Result);
        Assert.Contains("password : s3cret", mail.Result);
        // After about five seconds the recovery box closes back to the login box.
        EngineHost.RunFor(5.2f);
        Assert.Equal((true, false), (fe.LoginBox.activeSelf, fe.RecoveryBox.activeSelf));
        NoError();
    }

    [Fact]
    public void ForgotEmail_ErrorAnswerOrFailedSend_ShowsError()
    {
        var svc = new Service();
        svc.on["RetrievePassword"] = r => Error();
        var s = Start(svc);
        // Takes a free port and then stops listening, so any connection to it is refused and the
        // send fails.
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        int port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        var fe = Recovery(s, "nobody@example.com", port);
        // The service refused the retrieval, and the message carries a parenthesised part that the
        // failed-send message below lacks.
        Assert.Equal("There was an error sending you your password, please try again later (ERROR)", Shown(() => fe.sendEmail()));

        svc.on["RetrievePassword"] = r => D("scriptData", D("username", "bob", "password", "s3cret"));
        EngineHost.RunFor(5.2f);
        // Retrieval now succeeds, so this failure comes from the refused connection.
        Assert.Equal("There was an error sending you your password, please try again later", Shown(() => fe.sendEmail()));
        EngineHost.RunFor(5.2f);
        // After a failure the recovery box stays open.
        Assert.True(fe.RecoveryBox.activeSelf);
        NoError();
    }

    // ------------------------------------------------------------------ economy

    [Fact]
    public void Rewards_AtMatchEnd_LoggedInUserGetsThemOnceThenOkOrVideoLeaves_GuestNone()
    {
        // Three runs: a guest, a logged-in user who leaves by OK, and a logged-in user who leaves
        // by watching a video.
        foreach (var (user, video) in new[] { ("", false), ("bob", false), ("bob", true) })
        {
            var svc = new Service();
            var s = Start(svc, user, "pw1");
            Tap(s.complexButton);
            Tap(s.quickButton);
            var p = new Player("quick-complex");
            // Player.Frame plays the match each frame. The loop stops once standings exist and
            // either the guest is back on PreGame or the rewards dialog is showing.
            Assert.True(EngineHost.RunUntil(() => { p.Frame(); return p.finalStandings != null && (Player.OnPreGame() || Scenes.Game.rewards.contents.activeSelf); }, 600));
            if (user == "")
            {
                Assert.True(Player.OnPreGame());
                Assert.DoesNotContain("AddExp", svc.Keys);
                continue;
            }
            // the local player's line in the standings
            int added = 10 * (5 - p.finalStandings.Split('\n').ToList().FindIndex(l => l.Contains("You")));
            RewardsDialogController rw = Scenes.Game.rewards;
            // A few frames let the rewards dialog fill its texts.
            EngineHost.RunFor(0.06f);
            // With added = 30, the exp text reads "150/300".
            Assert.Equal(("+" + added, "+" + added, (120 + added) + "/300"), (rw.addedExpText.text, rw.addedCoinsText.text, rw.expText.text));
            Assert.Equal((added, added, 50 + added), ((int)svc.Last("AddGold").GetInt("GOLD"), (int)svc.Last("AddExp").GetInt("EXP"), BGM.gold.Value));
            if (video)
            {
                AdsHost.SetReady(true);
                Tap(rw.videoButton.GetComponent<Button>());
                // With added = 30, the message names 60 coins and the balance becomes 110.
                Assert.Equal(("Thank you for watching this video, you've been rewarded " + 2 * added + " coins", 50 + 2 * added), (Scenes.Game.dialog.msg.text, BGM.gold.Value));
            }
            else
                Tap(rw.okButton.GetComponent<Button>());
            Assert.True(EngineHost.RunUntil(Player.OnPreGame, 10f));
            // Each path sends AddExp exactly once per match.
            Assert.Equal(1, svc.Keys.Count(k => k == "AddExp"));
        }
        NoError();
    }

    [Fact]
    public void Rewards_ErrorAnswer_LeavesBalance()
    {
        var svc = new Service();
        svc.on["AddGold"] = svc.on["AddExp"] = r => Error();
        var s = Start(svc, "bob", "pw1");
        AdsHost.SetReady(true);
        Tap(s.main.watchVideoButton.GetComponent<Button>());
        Assert.Equal(new[] { "rewardedVideo" }, AdsHost.Shown);
        // The thank-you message is still shown and 10 gold is asked for, but the refused answer
        // leaves the balance at 50.
        Assert.Equal(("Thank you for watching this video, you've been rewarded 10 coins", 10, 50), (s.dialog.msg.text, svc.Last("AddGold").GetInt("GOLD"), BGM.gold.Value));
        NoError();
    }

    [Fact]
    public void Store_OpensFromShop_UnpaidBuysNothing_PaidBuysIntoTheCollection()
    {
        var svc = new Service();
        var s = Start(svc, "bob", "pw1");
        Tap(s.main.shopButton);
        // allItems[1] belongs to buyButtons[1].
        ShopItemController item = StoreController.Instance.allItems[1];
        Tap(s.buyButtons[1]);
        // The unpaid store shows no price and adds nothing, and no PurchaseItem is sent.
        Assert.Equal((false, "", false), (MyIAPManager.iapActive.Value, item.priceField.text, item.inCollection.Value));
        Assert.DoesNotContain("PurchaseItem", svc.Keys);
        Tap(s.storeBackButton);

        // Once the store is paid, prices show, and the purchase goes to the service.
        StoreHost.MakePaid();
        svc.on["PurchaseItem"] = r => Error();
        Tap(s.main.shopButton);
        Assert.Equal("0.00", item.priceField.text);
        Tap(s.buyButtons[1]);
        Assert.False(item.inCollection.Value); // the service refused it
        // With no handler, the empty answer counts as success.
        svc.on.Remove("PurchaseItem");
        Tap(s.buyButtons[1]);
        Assert.Equal("vip_2", svc.Last("PurchaseItem").GetString("ITEMID"));
        Assert.True(item.inCollection.Value);
        Assert.Equal("Thank you for your purchase, the item has been added to your collection", s.dialog.msg.text);
        NoError();
    }

    // ------------------------------------------------------------------ fake names

    [Fact]
    public void FakeNames_FixedOnError()
    {
        var svc = new Service();
        svc.on["RetrieveNickNames"] = r => Error();
        Start(svc);
        var g = ToGame();
        Assert.Contains("RetrieveNickNames", svc.Keys);
        // Index 0 is skipped. When the nickname request is refused, the other players get a fixed
        // list of names.
        Assert.Equal(new[] { "Bill", "Henry", "Bob" }, g.players.Skip(1).Select(p => p.nameLabel.text));
        NoError();
    }
}

