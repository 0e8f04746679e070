using System;
using System.Collections.Generic;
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
        public readonly List<GSRequestData> asked = new List<GSRequestData>();
        public readonly Dictionary<string, Func<GSRequestData, GSData>> on = new Dictionary<string, Func<GSRequestData, GSData>>();
        public int gold = 50, exp = 120;
        string user = "";

        public Service()
        {
            on["DeviceAuthenticationRequest"] = r => { user = ""; return D("userId", "guest-1", "displayName", "Guest"); };
            on["AuthenticationRequest"] = r =>
            {
                if (r.GetString("userName") != "bob" || r.GetString("password") != "pw1") return Error();
                user = "bob";
                return D("userId", "u-7", "displayName", "Bobby");
            };
            on["AccountDetailsRequest"] = r => user == "" ? D("currencies", D("GOLD", 0)) : D("currencies", D("GOLD", gold), "scriptData", D("exp", exp, "email", "bob@example.com"));
            on["AddGold"] = r => { gold += (int)r.GetInt("GOLD"); return D(); };
            on["AddExp"] = r => { exp += (int)r.GetInt("EXP"); return D(); };
            on["RetrieveNickNames"] = r => D("scriptData", D("one", "Ann", "two", "Lea", "three", "Max"));
        }

        public GSData Answer(GSRequestData r)
        {
            asked.Add(r);
            Func<GSRequestData, GSData> f;
            return on.TryGetValue(Key(r), out f) ? f(r) : D();
        }

        public static string Key(GSRequestData r) => r.GetString("eventKey") ?? r.GetString("@class").TrimStart('.');
        public List<string> Keys => asked.Select(Key).ToList();
        public GSRequestData Last(string key) => asked.Last(r => Key(r) == key);
    }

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
        File.Delete(prefs);
        Player.Restart(null, prefs);
        (BGM.username.Value, BGM.password.Value) = (user, pass);
        BGM.otherLogin = BGM.returnToPlay = false;
        BGM.nextVideoViewTime = DateTime.MinValue;
        AssetLoaderManager.isGame = false;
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
        GS.RaiseMessage(D("@class", ".MatchNotFoundMessage"));
        Assert.True(EngineHost.RunUntil(Player.InGame, 10f));
        EngineHost.RunFor(0.5f);
        return Scenes.Game;
    }

    static void Type(InputField f, string text)
    {
        f.text = text;
        EngineHost.Step();
    }

    // What BGM.ShowMSG shows after act, once the service's answer has come in the next frame (the message may then
    // come from another thread).
    static string Shown(Action act)
    {
        string shown = null;
        var done = new ManualResetEventSlim();
        BGM.ShowMSGDelegate h = (m, d, a) => { shown = m; done.Set(); };
        BGM.OnShowMSG += h;
        try
        {
            act();
            EngineHost.Step();
            Assert.True(done.Wait(15000), "no message shown");
        }
        finally { BGM.OnShowMSG -= h; }
        return shown;
    }

    // A one-mail SMTP server on 127.0.0.1 at a free port; gives the conversation; stops after the mail or 10 s.
    // It runs on a thread of its own, so its waits leave the pool's threads to the mail client.
    static Task<string> SmtpServer(out int port)
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        port = ((IPEndPoint)l.LocalEndpoint).Port;
        return Task.Factory.StartNew(() =>
        {
            var log = new StringBuilder();
            try
            {
                Task<TcpClient> accept = l.AcceptTcpClientAsync();
                if (!accept.Wait(10000)) return "";
                using TcpClient c = accept.Result;
                c.ReceiveTimeout = 10000;
                var r = new StreamReader(c.GetStream(), Encoding.ASCII);
                var w = new StreamWriter(c.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                w.WriteLine("220 localhost");
                bool data = false;
                for (string line; (line = r.ReadLine()) != null;)
                {
                    log.AppendLine(line);
                    string cmd = line.Length < 4 ? line : line.Substring(0, 4).ToUpperInvariant();
                    if (data) { if (line == ".") { data = false; w.WriteLine("250 queued"); } }
                    else if (cmd == "DATA") { data = true; w.WriteLine("354 go on"); }
                    else if (cmd == "QUIT") { w.WriteLine("221 bye"); break; }
                    else w.WriteLine("250 OK");
                }
            }
            catch (Exception) { }
            finally { l.Stop(); }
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
        Assert.Equal(("u-7", "Bobby", 50, 120, "bob@example.com"), (BGM.userID.Value, BGM.displayName.Value, BGM.gold.Value, BGM.expPoints.Value, BGM.email.Value));
        Assert.Equal(("50", "User: bob"), (s.main.goldText.text, s.main.friendsUserName.text));

        int logouts = 0;
        NM.logoutDelegate h = () => logouts++;
        NM.OnLogout += h;
        try
        {
            UnityEngine.Object.FindObjectOfType<OptionsController>().Logout();
            EngineHost.RunFor(0.2f);
        }
        finally { NM.OnLogout -= h; }
        Assert.Equal((1, "", ""), (logouts, PersistanceManager.GetUsername(), PersistanceManager.GetPassword()));
        // the server is told, the connection reset, and a guest login follows
        Assert.Equal(new[] { "Logout", "DeviceAuthenticationRequest", "AccountDetailsRequest" }, svc.Keys.Skip(svc.Keys.Count - 3));
        Assert.Equal((true, false), (NM.authenticated.Value, NM.isLoggedIn.Value));
        Assert.Equal(("guest-1", 0, 0, "Guest Account"), (BGM.userID.Value, BGM.gold.Value, BGM.expPoints.Value, s.main.friendsUserName.text));
        NoError();
    }

    [Fact]
    public void LoginErrors_UserFallsBackToDevice_DeviceRefusedStaysOffline()
    {
        var svc = new Service();
        Start(svc, "bob", "wrong");
        Assert.Equal(new[] { "AuthenticationRequest", "DeviceAuthenticationRequest", "AccountDetailsRequest" }, svc.Keys.Take(3));
        Assert.Equal((true, false, "guest-1"), (NM.authenticated.Value, NM.isLoggedIn.Value, BGM.userID.Value));

        svc = new Service();
        svc.on["DeviceAuthenticationRequest"] = r => Error();
        Start(svc, play: false);
        EngineHost.RunFor(1f);
        Assert.Contains("DeviceAuthenticationRequest", svc.Keys);
        Assert.Equal((false, ""), (NM.authenticated.Value, BGM.userID.Value));
        NoError();
    }

    [Fact]
    public void SessionTerminated_OnPreGame_ClearsAccountAndShowsPlay()
    {
        var svc = new Service();
        var s = Start(svc, "bob", "pw1");
        GS.RaiseMessage(D("@class", ".SessionTerminatedMessage"));
        EngineHost.Step();
        Assert.Equal((true, true, "Another device has logged in with your username"), (BGM.otherLogin, s.dialog.content.activeSelf, s.dialog.msg.text));
        Assert.Equal(("", "", false, "guest-1"), (PersistanceManager.GetUsername(), BGM.password.Value, NM.isLoggedIn.Value, BGM.userID.Value));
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
        Assert.Equal((true, "Another device has logged in with your username", ""), (BGM.returnToPlay, g.dialog.msg.text, PersistanceManager.GetUsername()));
        Assert.True(EngineHost.RunUntil(Player.OnPreGame, 10f));
        NoError();
    }

    // ------------------------------------------------------------------ account settings

    [Fact]
    public void AccountSettings_SavesNameEmailAndPassword()
    {
        var svc = new Service();
        Start(svc, "bob", "pw1");
        var ac = UnityEngine.Object.FindObjectOfType<AccountSettingsController>();
        Assert.Equal(("Bobby", "bob@example.com"), (ac.displayNameTextActive.text, ac.emailAddressTextActive.text));

        Tap(ac.displayNameEdit);
        Type(ac.displayNameInput, "Robert");
        Tap(ac.displayNameSave);
        Assert.Equal("Robert", svc.Last("ChangeUserDetailsRequest").GetString("displayName"));
        Assert.Equal(("Robert", "Robert", false), (BGM.displayName.Value, ac.displayNameTextActive.text, ac.displayNameSave.interactable));

        Tap(ac.emailAddressEdit);
        Type(ac.emailInput, "rob@example.com");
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
        Assert.Equal(("pw2", "pw2", ""), (BGM.password.Value, PersistanceManager.GetPassword(), ac.passwordInput.text));
        NoError();
    }

    [Fact]
    public void AccountSettings_Validation_EmptyUnchangedMismatchedAndMalformed()
    {
        var svc = new Service();
        Start(svc, "bob", "pw1");
        var ac = UnityEngine.Object.FindObjectOfType<AccountSettingsController>();

        Tap(ac.displayNameEdit);
        Assert.False(ac.displayNameSave.interactable);
        Type(ac.displayNameInput, "");
        Assert.False(ac.displayNameSave.interactable);
        Type(ac.displayNameInput, "Bob2");
        Assert.True(ac.displayNameSave.interactable);

        Tap(ac.emailAddressEdit);
        Assert.False(ac.emailAddressSave.interactable);
        Type(ac.emailInput, "rob@example");
        Assert.Equal((true, false), (ac.nonValidEmailImage.enabled, ac.emailAddressSave.interactable));
        Assert.DoesNotContain("ValidateEmail", svc.Keys);
        Type(ac.emailInput, "");
        Assert.Equal((false, false), (ac.nonValidEmailImage.enabled, ac.emailAddressSave.interactable));

        Type(ac.passwordInput, "pw2");
        Assert.Equal((true, false), (ac.verifyPasswordInput.interactable, ac.showReenterPasswordLabel.activeSelf));
        Type(ac.verifyPasswordInput, "pw3");
        Assert.Equal((true, false), (ac.nonValidPasswordImage.gameObject.activeSelf, ac.changePasswordSave.interactable));
        Type(ac.verifyPasswordInput, "pw2");
        Assert.Equal((false, true), (ac.nonValidPasswordImage.gameObject.activeSelf, ac.changePasswordSave.interactable));
        Type(ac.passwordInput, "");
        Assert.Equal((true, false, false), (ac.showReenterPasswordLabel.activeSelf, ac.verifyPasswordInput.interactable, ac.changePasswordSave.interactable));
        NoError();
    }

    [Fact]
    public void AccountSettings_ServiceRefuses_NothingChanges()
    {
        var svc = new Service();
        Start(svc, "bob", "pw1");
        svc.on["ValidateEmail"] = svc.on["SetEmailAddress"] = svc.on["ChangeUserDetailsRequest"] = r => Error();
        var ac = UnityEngine.Object.FindObjectOfType<AccountSettingsController>();

        Type(ac.emailInput, "taken@example.com");
        Assert.Equal((true, false), (ac.nonValidEmailImage.enabled, ac.emailAddressSave.interactable));

        Type(ac.displayNameInput, "Robert");
        Tap(ac.displayNameSave);
        Assert.Equal("Bobby", BGM.displayName.Value);

        Type(ac.emailInput, "rob@example.com");
        ac.UpdateEmailAddress();
        Assert.Equal("bob@example.com", BGM.email.Value);

        Type(ac.passwordInput, "pw2");
        Type(ac.verifyPasswordInput, "pw2");
        Tap(ac.changePasswordSave);
        Assert.Equal(("pw1", "pw1"), (BGM.password.Value, PersistanceManager.GetPassword()));
        NoError();
    }

    // ------------------------------------------------------------------ password recovery

    static ForgotEmailController Recovery(string to, int port)
    {
        var fe = UnityEngine.Object.FindObjectOfType<ForgotEmailController>();
        fe.SMTPClient = "127.0.0.1";
        fe.SMTPPort = port;
        fe.LoginBox.SetActive(false);
        fe.RecoveryBox.SetActive(true);
        fe.To.text = to;
        return fe;
    }

    [Fact]
    public void ForgotEmail_MailsTheAccountToTheAddress()
    {
        var svc = new Service();
        svc.on["RetrievePassword"] = r => D("scriptData", D("username", "bob", "password", "s3cret"));
        Start(svc);
        Task<string> mail = SmtpServer(out int port);
        var fe = Recovery("bob@example.com", port);

        string msg = Shown(() => fe.sendEmail());
        Assert.Equal("bob@example.com", svc.Last("RetrievePassword").GetString("EMAIL"));
        Assert.StartsWith("Your password has been sent", msg);
        Assert.True(mail.Wait(10000));
        Assert.Contains("RCPT TO:<bob@example.com>", mail.Result);
        Assert.Contains("user name: bob", mail.Result);
        Assert.Contains("password : s3cret", mail.Result);
        EngineHost.RunFor(5.2f);
        Assert.Equal((true, false), (fe.LoginBox.activeSelf, fe.RecoveryBox.activeSelf));
        NoError();
    }

    [Fact]
    public void ForgotEmail_ErrorAnswerOrFailedSend_ShowsError()
    {
        var svc = new Service();
        svc.on["RetrievePassword"] = r => Error();
        Start(svc);
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        int port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        var fe = Recovery("nobody@example.com", port);
        Assert.Equal("There was an error sending you your password, please try again later (ERROR)", Shown(() => fe.sendEmail()));

        svc.on["RetrievePassword"] = r => D("scriptData", D("username", "bob", "password", "s3cret"));
        EngineHost.RunFor(5.2f);
        Assert.Equal("There was an error sending you your password, please try again later", Shown(() => fe.sendEmail()));
        EngineHost.RunFor(5.2f);
        Assert.True(fe.RecoveryBox.activeSelf);
        NoError();
    }

    // ------------------------------------------------------------------ economy

    [Fact]
    public void Rewards_CreditGoldAndExp_VideoDoublesCoinsAndLeaves()
    {
        var svc = new Service();
        Start(svc, "bob", "pw1");
        var g = ToGame();
        g.rewards.ShowDialog(30, 20, 150, 300, null);
        EngineHost.RunFor(0.06f);
        Assert.Equal(new[] { 20L, 30L }, new[] { (long)svc.Last("AddGold").GetInt("GOLD"), (long)svc.Last("AddExp").GetInt("EXP") });
        Assert.Equal((70, 150), (BGM.gold.Value, BGM.expPoints.Value));

        svc.gold = 200; // spent elsewhere meanwhile: the balance shown is the service's
        AdsHost.SetReady(true);
        Tap(g.rewards.videoButton.GetComponent<Button>());
        Assert.Contains("rewardedVideo", AdsHost.Shown);
        Assert.Equal(("Thank you for watching this video, you've been rewarded 40 coins", 220), (g.dialog.msg.text, BGM.gold.Value));
        Assert.True(EngineHost.RunUntil(Player.OnPreGame, 10f));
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
        Assert.Equal(("Thank you for watching this video, you've been rewarded 10 coins", 10, 50), (s.dialog.msg.text, svc.Last("AddGold").GetInt("GOLD"), BGM.gold.Value));
        NoError();
    }

    // The store screen with an item on sale, and the IAP manager started.
    static ShopItemController StoreItem(Scenes.PreGameScene s)
    {
        Tap(s.main.shopButton);
        var item = new GameObject("Item").AddComponent<ShopItemController>();
        item.itemID.Value = "vip_3";
        item.priceField = item.gameObject.AddComponent<Text>();
        StoreController.Instance.allItems.Add(item);
        MyIAPManager.Instance.InitializeNow();
        return item;
    }

    static void Buy(string id)
    {
        MyIAPManager.Instance.BuyProductID(id);
        EngineHost.Step();
    }

    [Fact]
    public void Store_UnpaidRefuses_PaidPurchaseMarksItemOwned()
    {
        var svc = new Service();
        var s = Start(svc, "bob", "pw1");
        ShopItemController item = StoreItem(s);
        Assert.False(MyIAPManager.iapActive.Value);
        Buy("product");
        Assert.DoesNotContain("PurchaseItem", svc.Keys);

        StoreHost.MakePaid();
        MyIAPManager.Instance.InitializeNow();
        Assert.True(MyIAPManager.iapActive.Value);
        Buy(item.androidID = "com.braterio.trexvip.3");
        Assert.Equal("vip_3", svc.Last("PurchaseItem").GetString("ITEMID"));
        Assert.True(item.inCollection.Value);
        Assert.Equal("Thank you for your purchase, the item has been added to your collection", s.dialog.msg.text);
        NoError();
    }

    [Fact]
    public void Store_ErrorAnswerOrUnknownItem_NotOwned()
    {
        var svc = new Service();
        svc.on["PurchaseItem"] = r => Error();
        var s = Start(svc, "bob", "pw1");
        StoreHost.MakePaid();
        ShopItemController item = StoreItem(s);
        Buy(item.androidID = "com.braterio.trexvip.3");
        Assert.Contains("PurchaseItem", svc.Keys);
        Assert.False(item.inCollection.Value);

        Buy("com.braterio.trexvip.1");
        Assert.Equal("The purchase could not be completed", s.dialog.msg.text);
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
        Assert.Equal(new[] { "Bill", "Henry", "Bob" }, g.players.Skip(1).Select(p => p.nameLabel.text));
        NoError();
    }
}

