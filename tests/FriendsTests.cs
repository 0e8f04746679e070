/*
 * Tests the friends list, friend invites, friend matches and matchmaking on the PreGame scene by
 * scripting the service side. Service answers every request through a handler table keyed by event
 * key or request class, and records each request so tests can read what the game sent with Last
 * and All. Start resets the program with this test's prefs file, points the request handler at the
 * service, loads PreGame and waits for login on the Play screen. Taps, checks and service messages
 * go through Do, which runs them inside an engine frame and then lets the answers they trigger
 * arrive before the test asserts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameSparks.Core;
using GameSparks.RT;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestHelpers;

/// <summary>
/// Friends, friend matches and matchmaking on the PreGame scene, with the GameSparks stand-in answering as the service
/// and raising its messages.
/// </summary>
public class FriendsTests : IDisposable
{
    // The service: answers each request by its event key (or request type) and records what was asked.
    class Service
    {
        /// <summary>
        /// Every request in arrival order, including those with no handler. Last returns null when
        /// none matched, and tests use that to assert a request was not sent yet.
        /// </summary>
        public readonly List<GSRequestData> asked = new List<GSRequestData>();
        /// <summary>
        /// Handlers looked up by the same key Key computes. Tests add or replace entries after
        /// construction, for example to refuse one DeleteFriend; a key with no entry gets an empty
        /// answer.
        /// </summary>
        public readonly Dictionary<string, Func<GSRequestData, GSData>> on = new Dictionary<string, Func<GSRequestData, GSData>>();
        /// <summary>
        /// Friend name to status text. GetFriendStatus answers "offline" for any name missing here,
        /// so tests only set the names that are online or in another state.
        /// </summary>
        public readonly Dictionary<string, string> states = new Dictionary<string, string>();

        /// <summary>
        /// The user name gives the login answer's userId as "u-" plus the name. Friends are listed
        /// exactly as passed, duplicates included, so a test can check that the game lists a
        /// repeated friend once.
        /// </summary>
        public Service(string user, params string[] friends)
        {
            on["AuthenticationRequest"] = r => D("userId", "u-" + user, "displayName", user);
            // Each friend's id is "id-" plus the name, e.g. "bob" gives "id-bob", which tests
            // compare with pID and with the FRIENDID of delete requests.
            on["GetFriends"] = r => D("scriptData", D("friends", friends.Select(f => D("username", f, "id", "id-" + f)).ToList()));
            on["GetFriendStatus"] = r => D("scriptData", D("state", states.TryGetValue(r.GetString("FRIENDUSERNAME"), out string s) ? s : "offline"));
        }

        public GSData Answer(GSRequestData r)
        {
            // Recorded before the lookup, so requests the test did not script still show up in
            // asked.
            asked.Add(r);
            return on.TryGetValue(Key(r), out var f) ? f(r) : D();
        }

        /// <summary>
        /// The eventKey when the request has one, otherwise the request class with its leading dots
        /// trimmed, e.g. ".MatchmakingRequest" gives "MatchmakingRequest".
        /// </summary>
        static string Key(GSRequestData r) => r.GetString("eventKey") ?? r.GetString("@class").TrimStart('.');
        public List<GSRequestData> All(string key) => asked.Where(r => Key(r) == key).ToList();
        public GSRequestData Last(string key) => asked.LastOrDefault(r => Key(r) == key);
    }

    // Handler calls and the service's messages reach the scripts inside a frame, as the engine's input and the SDK's
    // main-thread queue do (an object destroyed there stays usable until the frame ends); the service's answers
    // to what they send, and to the requests those answers lead to, come in the frames after.
    class Finger : MonoBehaviour
    {
        /// <summary>
        /// Static, so queued actions survive scene loads. Start clears it because a test may call
        /// Start twice in one run.
        /// </summary>
        public static readonly Queue<Action> next = new Queue<Action>();
        /// <summary>
        /// Drains the whole queue, so an action queued while draining still runs in this same
        /// Update.
        /// </summary>
        void Update() { while (next.Count > 0) next.Dequeue()(); }
    }

    /// <summary>
    /// Queues the action, steps one frame so Finger's Update runs it, then runs 0.06 s of engine
    /// time so the answers and any requests those answers lead to come in before the caller
    /// asserts.
    /// </summary>
    static void Do(Action a)
    {
        Finger.next.Enqueue(a);
        EngineHost.Step();
        EngineHost.RunFor(0.06f);
    }

    static void Raise(GSData message) => Do(() => GS.RaiseMessage(message));

    static void Message(string extCode, GSData data) => Raise(D("@class", ".ScriptMessage", "extCode", extCode, "data", data));

    /// <summary>
    /// The organizer and the player whose answer this is; accepted is passed through as given.
    /// </summary>
    static void Response(string organizer, string player, bool? accepted) =>
        Message("MatchInviteResponseMSG", D("organizer", organizer, "player", player, "accepted", accepted));

    /// <summary>
    /// A GUID keeps each test instance on its own prefs file, so stored values do not leak between
    /// tests; Dispose deletes it.
    /// </summary>
    readonly string prefs = Path.Combine(Path.GetTempPath(), "friends-tests-" + Guid.NewGuid().ToString("N") + ".txt");

    public void Dispose()
    {
        EngineHost.RunFor(0.06f); // answers still on their way go to this test's scene, not the next one's
        File.Delete(prefs);
    }

    // A fresh start of the program for a stored user, with svc as the service, up to the Play screen.
    Scenes.PreGameScene Start(Service svc, string user)
    {
        Player.Restart(null, prefs);
        // Credentials are stored before PreGame loads so that its login uses them, and the handler
        // is set before loading so every login request reaches this service.
        BGM.username.Value = user;
        BGM.password.Value = "pw";
        GS.RequestHandler = svc.Answer;
        EngineHost.LoadScene("PreGame");
        // Drops actions left from an earlier Start in the same test. The Finger object is kept
        // across loads so Do still works after a move to the Game scene.
        Finger.next.Clear();
        UnityEngine.Object.DontDestroyOnLoad(new GameObject("Finger").AddComponent<Finger>().gameObject);
        var s = Scenes.PreGame;
        // Waits up to 10 s of engine time for both the Play screen and the logged-in flag, failing
        // with the message otherwise.
        Assert.True(EngineHost.RunUntil(() => s.main.contents.activeInHierarchy && NM.isLoggedIn.Value, 10f), "not logged in on the Play screen");
        // Extra time so the friends, statuses and invites requested after login are answered
        // before the test reads them.
        EngineHost.RunFor(0.2f);
        NoError();
        return s;
    }

    static void Yes(Scenes.PreGameScene s) => Tap(s.dialog.yesButton);

    /// <summary>
    /// Single also fails the test when the name is missing or listed more than once.
    /// </summary>
    static FriendEntryController Friend(string name) => MainController.friends.Single(f => f.friendName == name);

    /// <summary>
    /// Sorts by sibling index, which is the order rows show in the list.
    /// </summary>
    static string[] FriendOrder() => MainController.friends.OrderBy(f => f.transform.GetSiblingIndex()).Select(f => f.friendName).ToArray();

    static void Check(params string[] names)
    {
        // Each check is its own frame. The Toggle raises onValueChanged only when isOn changes, so
        // checking an already checked friend sends nothing.
        foreach (string n in names) Do(() => Friend(n).checkBox.isOn = true);
    }

    // The organizer, me, with these friends online: they are checked and invited to play (the game is picked next).
    (Service, Scenes.PreGameScene) Invite(params string[] friends)
    {
        // Every invited friend is online, so the game allows the invite; the test picks the game
        // type next.
        var svc = new Service("me", friends);
        foreach (string f in friends) svc.states[f] = "online";
        var s = Start(svc, "me");
        Check(friends);
        Tap(s.main.invitePlayButton);
        return (svc, s);
    }

    /// <summary>
    /// Only rows whose object is active count, so hidden rows are left out.
    /// </summary>
    static string[] Rows(MatchLaunchController ml) => ml.users.Where(u => u.gameObject.activeSelf).Select(u => u.text).ToArray();

    // ------------------------------------------------------------------ friends

    [Fact]
    public void Friends_ListedOnceWithStatus_InvitesAnswered_DeletedEachOnItsOwnSuccess()
    {
        // bob is passed twice and must appear once.
        var svc = new Service("me", "ann", "bob", "cid", "bob");
        svc.states["bob"] = "online";
        svc.on["GetFriendInvites"] = r => D("scriptData", D("invites", new[] { "dan" }));
        var s = Start(svc, "me");
        MainController mc = s.main;

        Assert.Equal(new[] { "ann", "bob", "cid" }, MainController.friends.Select(f => f.friendName));
        Assert.Equal("id-bob", Friend("bob").pID);
        Assert.Equal("online", Friend("bob").state);
        Assert.Equal("offline", Friend("ann").state);
        // Only bob is online here, so the count shows 1.
        Assert.Equal("1", mc.numOnlineFriendsText1.text);

        Message("FriendUpdateMSG", D("user", "ann", "state", "online"));
        Assert.Equal("online", Friend("ann").state);
        Assert.Equal("2", mc.numOnlineFriendsText2.text);

        // dan's invite came with the login, eve's as a message while the friends tab shows
        Tap(s.friendsButton);
        Message("FriendInviteMSG", D("username", "eve"));
        Assert.True(mc.feedNotification.activeSelf);
        var invites = MainController.friendInviteObjects.Select(g => g.GetComponent<FriendInviteController>()).ToList();
        Assert.Equal(new[] { "dan", "eve" }, invites.Select(i => i._name));

        // Accept sends its request straight away, with no confirmation.
        Do(invites[0].OnAccept);
        Assert.Equal("dan", svc.Last("AcceptFriendRequest").GetString("FRIENDSUSERNAME"));
        Tap(mc.feedButton);
        Assert.Equal((true, false, false), (mc.feedTab.activeSelf, mc.friendsTab.activeSelf, mc.feedNotification.activeSelf));
        Message("FriendInviteResponseMSG", D("accepted", true, "userName", "dan", "userID", "id-dan"));
        Assert.True(mc.friendsNotification.activeSelf);
        Tap(s.friendsButton);
        Assert.Equal((false, true, false), (mc.feedTab.activeSelf, mc.friendsTab.activeSelf, mc.friendsNotification.activeSelf));
        Assert.Equal("id-dan", Friend("dan").pID);
        Assert.Equal("offline", Friend("dan").state);

        Do(invites[1].OnDecline);
        // Declining asks first; the request goes only after Yes.
        Assert.Null(svc.Last("DeclineFriendRequest"));
        Yes(s);
        Assert.Equal("eve", svc.Last("DeclineFriendRequest").GetString("FRIENDSUSERNAME"));
        Assert.Empty(mc.friendInvites);
        Assert.DoesNotContain(MainController.friendInviteObjects, g => g != null);

        // two checked friends deleted: the server refuses bob, whose row stays
        svc.on["DeleteFriend"] = r => r.GetString("FRIENDID") == "id-bob" ? D("error", D("FRIENDID", "refused")) : D();
        Check("ann", "bob");
        Tap(mc.removeFriendButton);
        Yes(s);
        // Both deletes are sent; the refused one leaves bob in the list. The online count stays at
        // 1 because bob is still online.
        Assert.Equal(new[] { "id-ann", "id-bob" }, svc.All("DeleteFriend").Select(r => r.GetString("FRIENDID")));
        Assert.Equal(new[] { "bob", "cid", "dan" }, MainController.friends.Select(f => f.friendName).OrderBy(n => n));
        Assert.Equal("1", mc.numOnlineFriendsText1.text);

        // A deletion by message removes the row without any request.
        Message("FriendDeletedMSG", D("user", "cid"));
        Assert.Equal(new[] { "bob", "dan" }, MainController.friends.Select(f => f.friendName).OrderBy(n => n));
        NoError();
    }

    [Fact]
    public void FriendOrder_OnlineFirstThenOtherStatesThenOffline_EachAlphabetical()
    {
        var svc = new Service("me", "eve", "dan", "cid", "bob", "ann");
        svc.states["dan"] = svc.states["bob"] = "online";
        svc.states["cid"] = "in match";
        var s = Start(svc, "me");

        // bob and dan are online and sorted alphabetically, cid is in a match, and ann and eve are
        // offline.
        Assert.Equal(new[] { "bob", "dan", "cid", "ann", "eve" }, FriendOrder());
        Message("FriendUpdateMSG", D("user", "ann", "state", "online"));
        Assert.Equal(new[] { "ann", "bob", "dan", "cid", "eve" }, FriendOrder());
        Assert.Equal("3", s.main.numOnlineFriendsText1.text);

        // a status update keeps InvitePlay to the rule of the checked friends: one to three, all online
        Check("bob");
        // With only bob checked and online, another friend's status change keeps the button
        // enabled.
        Message("FriendUpdateMSG", D("user", "cid", "state", "offline"));
        Assert.True(s.main.invitePlayButton.interactable);
        Message("FriendUpdateMSG", D("user", "eve", "state", "online"));
        // Checking a fourth friend (ann, bob, dan, eve) breaks the one-to-three rule, so the next
        // update disables the button.
        Check("ann", "dan", "eve");
        Message("FriendUpdateMSG", D("user", "ann", "state", "online"));
        Assert.False(s.main.invitePlayButton.interactable);
        NoError();
    }

    // ------------------------------------------------------------------ friend matches

    [Fact]
    public void FriendMatch_InvitedAnsweredBootedLaunched_EveryPlayerSearchesWithTheSamePlayers()
    {
        // the organizer invites three online friends to a quick kingdoms match
        var (svc, s) = Invite("ann", "bob", "cid");
        MatchLaunchController ml = s.launcher;
        Tap(s.friendsKingdomsButton);
        Tap(s.quickButton);
        GSData friends = svc.Last("InviteFriendsMatch").GetGSData("FRIENDS");
        // The invited names fill ONE to THREE and the game type goes in DETAILS.
        Assert.Equal("ann,bob,cid,TTF", string.Join(",", new[] { "ONE", "TWO", "THREE", "DETAILS" }.Select(friends.GetString)));
        Assert.True(ml.friendBox.activeSelf);
        Assert.Equal(new[] { "ann", "bob", "cid" }, Rows(ml));

        // cid is removed, ann accepts (the others are told who has), bob declines: the organizer may launch
        Tap(ml.closeButtons[2]);
        Assert.Equal("cid", svc.Last("BootFromFriendMatch").GetString("PLAYER"));
        Response("me", "ann", true);
        Assert.True(ml.userChecked[0].enabled);
        GSRequestData status = svc.Last("MatchAcceptedStatus");
        // Accepted names so far fill the slots from ONE: only ann, so TWO and THREE are empty and
        // PLAYER names ann.
        Assert.Equal("ann,,,ann", string.Join(",", new[] { "ONE", "TWO", "THREE", "PLAYER" }.Select(status.GetString)));
        Assert.False(ml.friendMatchPlayButton.gameObject.activeSelf);
        Response("me", "bob", false);
        Assert.True(ml.userNotChecked[1].enabled);
        Tap(ml.friendMatchPlayButton.GetComponent<Button>());
        GSRequestData launch = svc.Last("LaunchFriendMatch");
        // Only ann accepted, so one player is launched with the organizer.
        Assert.Equal(1L, launch.GetLong("NUMPLAYERS"));
        GSRequestData search = svc.Last("MatchmakingRequest");
        Assert.Equal("TwoPlayerMatch", search.GetString("matchShortCode"));
        // The organizer's name is the match group, so the invitees search with the same group and
        // shortcode.
        Assert.Equal("me", search.GetString("matchGroup"));
        Assert.Equal("me", search.GetGSData("participantData").GetString("uname"));
        Assert.False(ml.friendBox.activeSelf);
        NoError();

        // ann's device: the invite listed at login is accepted, another one (by message) declined
        svc = new Service("ann", "me", "bob");
        svc.states["me"] = "online";
        svc.on["GetMatchInvites"] = r => D("scriptData", D("invites", new List<GSData> { D("ORGANIZER", "me", "DETAILS", "TTF", "ONE", "ann", "TWO", "bob", "THREE", "cid") }));
        s = Start(svc, "ann");
        ml = s.launcher;
        Message("MatchInviteMSG", D("info", D("ORGANIZER", "zed", "DETAILS", "FFF", "ONE", "ann", "TWO", "", "THREE", "")));
        Assert.Equal(new[] { "me", "zed" }, s.main.matchInvites.Select(m => m.controller));
        Do(MainController.matchInviteObjects.Single(g => g.data.controller == "zed").OnDeclineMatch);
        Yes(s);
        Assert.Equal("zed", svc.Last("DeclineMatch").GetString("ORGANIZER"));
        Do(MainController.matchInviteObjects.Single().OnAcceptMatch);
        Assert.Equal("me", svc.Last("AcceptMatch").GetString("ORGANIZER"));
        Assert.Empty(s.main.matchInvites);
        // The rows show the organizer in place of ann's own slot, followed by the other invitees.
        Assert.Equal(new[] { "me", "bob", "cid" }, Rows(ml));
        Assert.True(ml.userChecked[0].enabled);
        Response("me", "bob", false);
        Assert.True(ml.userNotChecked[1].enabled);

        // The launch message alone starts ann's search; the assertions below compare it with the
        // organizer's.
        Message("LaunchFriendMatchMSG", D("idList", new[] { "me", "ann" }, "organizer", "me", "organizer partner", "", "number of players", 1));
        GSRequestData annSearch = svc.Last("MatchmakingRequest");
        Assert.Equal(search.GetString("matchShortCode"), annSearch.GetString("matchShortCode"));
        Assert.Equal(search.GetString("matchGroup"), annSearch.GetString("matchGroup"));
        Assert.Equal(new[] { "me", "ann" }, NM.matchConfig.pickedIDs);
        Assert.Equal(GameType.QuickKingdoms, GM.gameType);
        Assert.True(ml.box.activeSelf);
        NoError();
    }

    [Fact]
    public void TeamFriendMatch_OneDeclineEndsIt_ForTheOrganizerAndOnTheInviteesFeed()
    {
        var (svc, s) = Invite("ann", "bob", "cid");
        MatchLaunchController ml = s.launcher;
        Tap(s.main.teamKingdomsButton);
        Assert.True(s.main.partnerSelectPopUp.activeSelf);
        // Index 1 of the checked friends ann, bob, cid picks bob.
        Do(() => s.main.PickTeammate(1));
        Assert.Equal("bob", NM.matchConfig.currentPlayerPartnerID);
        Tap(s.fullButton);
        Assert.Equal("FTT", svc.Last("InviteFriendsMatch").GetGSData("FRIENDS").GetString("DETAILS"));
        Assert.True(ml.friendBox.activeSelf);

        Response("me", "ann", true);
        // One acceptance in a team match does not delete it.
        Assert.Null(svc.Last("DeleteFriendMatchRequest"));
        Response("me", "cid", false);
        // A single decline deletes the team match and resets the organizer's match settings.
        Assert.Equal("me", svc.Last("DeleteFriendMatchRequest").GetString("ORGANIZER"));
        Assert.False(ml.friendBox.activeSelf);
        Assert.Equal("", NM.matchConfig.organizer);
        Assert.False(NM.matchConfig.isTeam);
        NoError();

        // on ann's feed the team invite goes when any invitee declines it; a plain one stays
        s = Start(new Service("ann", "me"), "ann");
        Message("MatchInviteMSG", D("info", D("ORGANIZER", "me", "DETAILS", "FTT", "ONE", "ann", "TWO", "bob", "THREE", "cid")));
        Message("MatchInviteMSG", D("info", D("ORGANIZER", "zed", "DETAILS", "FFF", "ONE", "ann", "TWO", "cid", "THREE", "")));
        Assert.Equal(new[] { "me has challenged you and others to a kingdoms team match!", "zed has challenged you and others to a complex match!" },
            MainController.matchInviteObjects.Select(g => g.details.text));
        Response("zed", "cid", false);
        Response("me", "cid", false);
        // cid declining removes only me's team invite; zed's plain invite stays.
        Assert.Equal(new[] { "zed" }, s.main.matchInvites.Select(m => m.controller));
        Assert.Equal(new[] { "zed" }, MainController.matchInviteObjects.Select(g => g.data.controller));

        // another organizer deletes his invite: this one stays
        GameInviteController zed = MainController.matchInviteObjects.Single();
        Message("MatchInviteMSG", D("info", D("ORGANIZER", "kim", "DETAILS", "FFF", "ONE", "ann", "TWO", "", "THREE", "")));
        Message("MatchInviteResponseMSG", D("organizer", "kim", "delete", true));
        // kim's invite goes with its delete message and zed's stays.
        Assert.Equal(new[] { "zed" }, s.main.matchInvites.Select(m => m.controller));
        // Checks that zed's controller object still exists after kim's invite was removed.
        Assert.True(zed != null);
        NoError();
    }

    [Fact]
    public void WaitingWindow_UnknownPlayerAnswersForTheFirstRow_CancelDeletesTheMatch()
    {
        var (svc, s) = Invite("ann");
        MatchLaunchController ml = s.launcher;
        Tap(s.friendsComplexButton);
        Tap(s.fullButton);
        Assert.Equal(new[] { "ann" }, Rows(ml));

        // A player not among the rows answers for the first row.
        Response("me", "zed", true);
        Assert.True(ml.userChecked[0].enabled);
        Assert.Equal("zed", svc.Last("MatchAcceptedStatus").GetString("PLAYER"));
        // One acceptance is enough to show the play button.
        Assert.True(ml.friendMatchPlayButton.gameObject.activeSelf);

        Tap(s.cancelFriendMatchButton);
        Assert.Equal("me", svc.Last("DeleteFriendMatchRequest").GetString("ORGANIZER"));
        Assert.False(ml.friendBox.activeSelf);
        Assert.False(NM.matchConfig.isFriend);
        NoError();
    }

    // ------------------------------------------------------------------ matchmaking

    [Fact]
    public void Matchmaking_Cancelled_NotFoundPlaysAloneWithFakeNames_FoundOpensTheRealtimeGame()
    {
        var svc = new Service("me");
        svc.on["RetrieveNickNames"] = r => D("scriptData", D("one", "Zoe", "two", "Max", "three", "Ida"));
        var s = Start(svc, "me");
        MatchLaunchController ml = s.launcher;

        Tap(s.main.multiplayerButton);
        Tap(s.onlineKingdomsButton);
        Tap(s.fullButton);
        GSRequestData search = svc.Last("MatchmakingRequest");
        Assert.Equal("NormalMatch", search.GetString("matchShortCode"));
        // A plain online search sends no match group.
        Assert.Null(search.GetString("matchGroup"));
        Assert.True(ml.box.activeSelf);
        Tap(ml.closeButton.GetComponent<Button>());
        // The cancel uses the same shortcode as the search it ends.
        Assert.Equal("cancel", svc.Last("MatchmakingRequest").GetString("action"));
        Assert.Equal("NormalMatch", svc.Last("MatchmakingRequest").GetString("matchShortCode"));
        Assert.False(ml.box.activeSelf);
        Assert.False(NM.matchConfig.isNetworked);

        Tap(s.main.multiplayerButton);
        Tap(s.onlineComplexButton);
        Tap(s.quickButton);
        // No match found: the game starts single-player and seats 1 to 3 take the names
        // RetrieveNickNames answers.
        Raise(D("@class", ".MatchNotFoundMessage"));
        Assert.True(EngineHost.RunUntil(Player.InGame, 10f));
        EngineHost.RunFor(1f);
        Assert.True(GM.isSinglePlayer);
        Assert.Equal(GameType.QuickComplex, GM.gameType);
        Assert.Equal(new[] { "Zoe", "Max", "Ida" }, Enumerable.Range(1, 3).Select(i => GStatus.players[i].name.Value));
        NoError();

        // found: the realtime session is configured from the message, and once it is up the match details open Game
        s = Start(svc, "me");
        Tap(s.main.multiplayerButton);
        Tap(s.onlineKingdomsButton);
        Tap(s.quickButton);
        // Made ready before the message so the realtime session can come up once the match is
        // found.
        RTHost.MakeReady();
        Raise(D("@class", ".MatchFoundMessage", "matchId", "m-1", "matchShortCode", "NormalMatch", "host", "localhost",
            "port", 5000, "accessToken", "tok", "participants", new List<GSData> {
                D("id", "u-me", "displayName", "me", "peerId", 2, "participantData", D("uname", "me")),
                D("id", "u-ann", "displayName", "ann", "peerId", 1, "participantData", D("uname", "ann")) }));
        Assert.Equal("m-1", NM.matchConfig.matchID);
        RTSessionInfo info = RTSessionManager.sessionInfo;
        Assert.Equal("m-1", info.GetMatchID());
        Assert.Equal("tok", info.GetAccessToken());
        Assert.Equal(new[] { "me", "ann" }, info.GetPlayerList().Select(p => p.uname));
        // The peer id comes from the participant whose uname is this user: me has peerId 2.
        Assert.Equal(2, BGM.peerID.Value);
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Game", 10f));
        // Once the session is up, the match details request carries the match id from the message.
        Assert.Equal("m-1", svc.Last("MatchDetailsRequest").GetString("matchId"));
        Assert.False(GM.isSinglePlayer);
        Assert.Equal(GameType.QuickKingdoms, GM.gameType);
        NoError();
    }
}
