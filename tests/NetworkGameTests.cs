using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameSparks.Api.Messages;
using GameSparks.Core;
using GameSparks.RT;
using UnityEngine;
using Xunit;
using static TestHelpers;

/// <summary>
/// The networked match on one device of four. The test stands in for the other devices: it delivers what they send
/// (RTHost.Deliver) and reads what this device sends (RTHost.Sink). Players: Ann (peer 1, the controller), Ben (peer 2),
/// Cat (peer 3); the fourth seat is an AI seat.
/// </summary>
public class NetworkGameTests : IDisposable
{
    static readonly string[] ids = { "u-ann", "u-ben", "u-cat" };
    static readonly string[] names = { "Ann", "Ben", "Cat" };
    static readonly string prefs = Path.Combine(Path.GetTempPath(), "network-game-tests-prefs.txt");

    readonly List<(MsgType type, RTData data, int[] to)> sent = new List<(MsgType, RTData, int[])>();
    Scenes.GameScene g;

    public void Dispose()
    {
        GM.otherPlayerWaitTimer = 60f;
    }

    // A fresh program on the device of player _me whose realtime session for the match is up; the Game scene loaded.
    void Start(int _me, GameType _type, int _seed = 1)
    {
        File.Delete(prefs);
        Player.Restart(_seed, prefs);
        GM.isSinglePlayer = false;
        GM.gameType = _type;
        GM.otherPlayerWaitTimer = 60f;
        BGM.userID.Value = ids[_me];

        // the network object the match was found with on PreGame, kept across the change of scene
        RTHost.MakeReady();
        RTHost.Sink = (op, intent, data, to) => sent.Add(((MsgType)op, data, to));
        var session = new GameObject("Network");
        UnityEngine.Object.DontDestroyOnLoad(session);
        session.AddComponent<NetworkManager>();
        session.AddComponent<RTSessionManager>();
        NM.AcceptMatch(new MatchFoundMessage(Found()));
        EngineHost.Step();

        EngineHost.LoadScene("Game");
        g = Scenes.Game;
        EngineHost.Step();
        NoError();
    }

    // The match that matchmaking finds: Ann, Ben and Cat.
    static GSRequestData Found() => (GSRequestData)D("matchId", "m-1", "host", "localhost", "port", 5000, "accessToken", "tok",
        "participants", Enumerable.Range(0, 3).Select(i => D("id", ids[i], "displayName", names[i], "peerId", i + 1, "participantData", D("uname", names[i]))).ToList());

    static bool Run(Func<bool> done, float seconds) => EngineHost.RunUntil(done, seconds);

    static void Deliver(MsgType _type, int _peer, RTData _data = null) => Assert.True(RTHost.Deliver((int)_type, _peer, _data ?? new RTData()), _type + " not delivered");
    static RTData Str(string _s) => new RTData().SetString(1, _s);
    static RTData CardData(int _suit, int _face) => new RTData().SetInt(1, _suit).SetInt(2, _face);
    static int Code(RTData _card) => (int)_card.GetInt(1) * 100 + (int)_card.GetInt(2);
    static List<int> Codes(RTData _list, uint _from) { var l = new List<int>(); for (uint i = _from; _list.GetInt(i) != null; i++) l.Add((int)_list.GetInt(i)); return l; }
    static List<int> HandCodes(int _seat) => GStatus.players[_seat].hand.Select(c => (int)c.suit * 100 + c.face).OrderBy(x => x).ToList();
    List<(MsgType type, RTData data, int[] to)> Sent(MsgType _type) => sent.Where(p => p.type == _type).ToList();

    static void TapCard(Card _c) => Player.Tap(_c.transform.gameObject);
    static Card FirstPlayable() => CardManager.instance.cardList.FirstOrDefault(c => c.playerIndex == 0 && c.state == CardState.Playable);

    // The local player: Yes to an offer, the first kingdom offered, the first playable card on its turn.
    void Me()
    {
        if (g.dialog.content.activeInHierarchy && g.dialog.yesButton.gameObject.activeInHierarchy)
            Player.Tap(g.dialog.yesButton.gameObject);
        else if (g.kingdoms.internalObjects.activeInHierarchy)
            Player.Tap(g.kingdoms.kingdomButtons.First(b => b.activeInHierarchy));
        else if (GStatus.curPlayer.Value.playerIndex == 0 && GM.isSynced && FirstPlayable() != null)
            TapCard(FirstPlayable());
    }

    // The other devices, when this one waits for them: a chooser picks the first kingdom left, a player plays its
    // first card of the led suit (else its first card). The players of _silent do nothing.
    static void Others(int[] _silent)
    {
        PlayerInfo p = GM.waitingState == PlayState.ChoosingKingdom ? GStatus.kingdomChooser.Value : GM.waitingState == PlayState.Playing ? GStatus.curPlayer.Value : null;
        if (p == null || p.playerIndex == 0 || p.isAI || _silent.Contains(p.peerNum))
            return;
        if (GM.waitingState == PlayState.ChoosingKingdom)
            Deliver(MsgType.PickKingdom, p.peerNum, new RTData().SetInt(1, (int)GStatus.availableKingdoms[0]));
        else
        {
            CardInfo c = p.hand.Any(x => x.suit == GStatus.curSuit) ? p.hand.First(x => x.suit == GStatus.curSuit) : p.hand[0];
            Deliver(MsgType.PlayCard, p.peerNum, CardData((int)c.suit, c.face));
        }
    }

    bool Drive(Func<bool> _until, float _seconds, params int[] _silent) =>
        EngineHost.RunUntil(() => { if (_until()) return true; Me(); Others(_silent); return false; }, _seconds);

    // Ann's answer to QueryInit or PlayerReconnect: the seats as she sees them (Ann, Ben, Cat, the AI seat).
    static readonly string[] annSeats = { "u-ann", "u-ben", "u-cat", "AI-3" };
    static RTData InitState(GameType _type, RTData _state = null)
    {
        var d = new RTData().SetInt(1, (int)_type).SetInt(2, 0);
        for (int s = 0; s < 4; s++)
            d.SetData((uint)(10 + s), new RTData().SetString(1, annSeats[s]).SetString(2, s < 3 ? names[s] : "Bill").SetInt(3, s < 3 ? s + 1 : 0).SetInt(4, s == 3 ? 1 : 0).SetInt(5, 0));
        return _state == null ? d : d.SetData(20, _state);
    }

    // Ann's deal: she holds the hearts, Ben the spades, Cat the diamonds, the AI seat the clubs (suit s of her seat s).
    static RTData Hand(int _annSeat, int _leaveOut = 0)
    {
        var h = new RTData();
        uint i = 1;
        for (int f = 2; f <= 14; f++)
            if (f != _leaveOut) h.SetInt(i++, _annSeat * 100 + f);
        return h;
    }

    // Ben's device is seated by Ann and gets her deal.
    void JoinAsBen(GameType _type)
    {
        Start(1, GameType.None);
        Assert.Equal(new[] { 1 }, Sent(MsgType.QueryInit).Single().to);
        Deliver(MsgType.InitState, 1, InitState(_type));
        for (int s = 0; s < 4; s++)
        {
            var h = new RTData().SetString(1, annSeats[s]);
            for (int f = 2; f <= 14; f++) h.SetInt((uint)f, s * 100 + f);
            Deliver(MsgType.Hands, 1, h);
        }
    }

    [Fact]
    public void ControllerSeatsTheMatchAnswersQueryInitAndDealsWhatItSent()
    {
        Start(0, GameType.QuickKingdoms);
        Assert.True(GM.isController);
        Assert.Equal(new[] { "Ann", "Ben", "Cat", "Bill" }, GStatus.players.Select(p => p.name.Value));
        Assert.Equal(new[] { false, false, false, true }, GStatus.players.Select(p => p.isAI));

        // it deals at once: each hand goes out to every device
        Assert.True(Run(() => Sent(MsgType.Hands).Count == 4, 5));
        var dealt = Sent(MsgType.Hands).ToDictionary(p => p.data.GetString(1), p => Codes(p.data, 2).OrderBy(x => x).ToList());
        Assert.All(Sent(MsgType.Hands), p => Assert.Empty(p.to));
        Assert.Equal(new[] { "AI-3", "u-ann", "u-ben", "u-cat" }, dealt.Keys.OrderBy(k => k, StringComparer.Ordinal));
        Assert.Equal(52, dealt.Values.SelectMany(c => c).Distinct().Count());

        // Ben's device asks: only it gets the seats as Ann sees them, then the hands
        int before = sent.Count;
        Deliver(MsgType.QueryInit, 2);
        var answer = sent.Skip(before).ToList();
        Assert.Equal(new[] { MsgType.InitState, MsgType.Hands, MsgType.Hands, MsgType.Hands, MsgType.Hands }, answer.Select(p => p.type));
        Assert.All(answer, p => Assert.Equal(new[] { 2 }, p.to));
        RTData init = answer[0].data;
        Assert.Equal((int)GameType.QuickKingdoms, init.GetInt(1));
        Assert.Equal(annSeats, Enumerable.Range(10, 4).Select(i => init.GetData((uint)i).GetString(1)));
        Assert.Equal(new[] { 1, 2, 3, 0 }, Enumerable.Range(10, 4).Select(i => (int)init.GetData((uint)i).GetInt(3)));
        Assert.Equal(new[] { 0, 0, 0, 1 }, Enumerable.Range(10, 4).Select(i => (int)init.GetData((uint)i).GetInt(4)));

        // no deal until every human device is ready (the AI seat is)
        EngineHost.RunFor(1.5f);
        Deliver(MsgType.ReadyForKingdom, 2, Str("u-ben"));
        EngineHost.RunFor(1.5f);
        Assert.All(GStatus.players, p => Assert.Empty(p.hand));
        Deliver(MsgType.ReadyForKingdom, 3, Str("u-cat"));
        Assert.True(Run(() => GStatus.players.All(p => p.hand.Count == 13), 20));
        for (int s = 0; s < 4; s++)
            Assert.Equal(dealt[GStatus.players[s].pID], HandCodes(s));

        // in play the controller sends the AI seat's cards besides its own
        List<int> ai = HandCodes(3), mine = HandCodes(0);
        Assert.True(Drive(() => Sent(MsgType.PlayCard).Any(p => ai.Contains(Code(p.data))) && Sent(MsgType.PlayCard).Any(p => mine.Contains(Code(p.data))), 120));
        NoError();
    }

    [Fact]
    public void JoiningDeviceSeatsPlayersFromTheControllersViewAndDealsTheHandsItGets()
    {
        JoinAsBen(GameType.QuickKingdoms);

        // Ben sits at 0, Cat next, then the AI seat, and Ann before him; the game type is the controller's
        Assert.Equal(new[] { "Ben", "Cat", "Bill", "Ann" }, GStatus.players.Select(p => p.name.Value));
        Assert.Equal(new[] { 2, 3, 0, 1 }, GStatus.players.Select(p => p.peerNum));
        Assert.Equal(new[] { false, false, true, false }, GStatus.players.Select(p => p.isAI));
        Assert.Equal("Ann", g.players[3].nameLabel.text);
        Assert.False(GM.isController);
        Assert.Equal(GameType.QuickKingdoms, GM.gameType);
        Assert.Equal(5, GStatus.remainingKingdoms.Value);

        // ready once seated, then dealt the hands as sent: Ann's hearts sit at seat 3
        Assert.Equal("u-ben", Sent(MsgType.ReadyForKingdom).Single().data.GetString(1));
        Assert.True(Run(() => GStatus.players.All(p => p.hand.Count == 13), 20));
        Assert.Equal(Codes(Hand(0), 1), HandCodes(3));
        Assert.Equal(Codes(Hand(1), 1), HandCodes(0));
        Assert.Equal(Codes(Hand(3), 1), HandCodes(2));

        // the holder of the 7 of hearts chooses: Ann, so this device waits for her pick
        Assert.True(Run(() => GM.waitingState == PlayState.ChoosingKingdom, 10));
        Assert.Equal(3, GStatus.kingdomChooser.Value.playerIndex);
        Assert.False(g.kingdoms.internalObjects.activeSelf);
        NoError();
    }

    [Fact]
    public void KingdomDoublesCardsAndScoresFromTheOthersMoveThisDeviceTheSameWay()
    {
        JoinAsBen(GameType.QuickComplex);
        Assert.True(Run(() => GM.waitingState == PlayState.ChoosingKingdom, 20));

        // Ann picks Complex; Ben is offered his queen of spades and doubles it
        Deliver(MsgType.PickKingdom, 1, new RTData().SetInt(1, (int)Kingdom.Complex));
        Assert.True(Run(() => g.dialog.yesButton.gameObject.activeInHierarchy, 5));
        Assert.Equal(Kingdom.Complex, GStatus.curKingdom.Value);
        Player.Tap(g.dialog.yesButton.gameObject);
        Assert.True(Run(() => Sent(MsgType.DoubleDownCheckIn).Any(), 5));
        Assert.Equal(112, Code(Sent(MsgType.DoubleDownCard)[0].data));
        Assert.Equal("u-ben", Sent(MsgType.DoubleDownCheckIn).Single().data.GetString(1));

        // Ann doubles her king of hearts; turns wait for every check-in
        Deliver(MsgType.DoubleDownCard, 1, CardData(0, 13));
        Deliver(MsgType.DoubleDownCheckIn, 1, Str("u-ann"));
        EngineHost.RunFor(1f);
        Assert.Equal(PlayState.DoublingDown, GM.waitingState);
        Deliver(MsgType.DoubleDownCheckIn, 3, Str("u-cat"));
        Assert.True(Run(() => GM.waitingState == PlayState.Playing, 5));
        Assert.True(GStatus.players[3].hand.Single(c => c.suit == Suit.Hearts && c.face == 13).isDoubled);
        Assert.True(g.players[3].kingHeartsIcon.activeSelf);
        Assert.Empty(GM.doubledCardBuffer);

        // Ann leads; Cat's card comes before her turn and waits in the buffer
        Assert.Equal(3, GStatus.curPlayer.Value.playerIndex);
        Deliver(MsgType.PlayCard, 3, CardData(2, 5));
        EngineHost.RunFor(0.5f);
        Assert.Equal(new[] { new CardInfo(Suit.Diamonds, 5, false) }, GM.cardBuffer);
        Assert.Equal(13, GStatus.players[1].hand.Count);
        Deliver(MsgType.PlayCard, 1, CardData(0, 2));
        Assert.True(Run(() => GStatus.curPlayer.Value.playerIndex == 0 && FirstPlayable() != null, 5));
        Deliver(MsgType.PlayCard, 1, CardData(0, 2));
        Assert.Equal(new[] { new CardInfo(Suit.Diamonds, 5, false) }, GM.cardBuffer);

        // Ben's card goes out, Cat's waiting card follows at once, the AI seat's comes from the controller
        TapCard(FirstPlayable());
        Assert.Equal(102, Code(Sent(MsgType.PlayCard).Single().data));
        Assert.True(Run(() => GStatus.curPlayer.Value.playerIndex == 2, 5));
        Assert.Equal(12, GStatus.players[1].hand.Count);
        Deliver(MsgType.PlayCard, 1, CardData(3, 2));

        // Ann's 2 of hearts takes the trick: 15 for it and 10 for the diamond; she leads again
        Assert.True(Run(() => GStatus.tableCards.Count == 0 && GM.waitingState == PlayState.Playing, 10));
        Assert.Equal(3, GStatus.curPlayer.Value.playerIndex);
        Assert.Equal(-25, GStatus.players[3].tableScore.Value);

        // a Lorvilio score the controller worked out
        Deliver(MsgType.UpdateLorvilioScore, 1, Str("u-cat").SetInt(2, 200));
        Assert.Equal(200, GStatus.players[1].score.Value);
        NoError();
    }

    [Fact]
    public void LeavingAndSilentPlayersArePlayedByTheControllerUntilTheyReconnect()
    {
        Start(0, GameType.QuickKingdoms);
        Deliver(MsgType.ReadyForKingdom, 2, Str("u-ben"));
        Deliver(MsgType.ReadyForKingdom, 3, Str("u-cat"));

        // Cat leaves while the game waits for her card: her seat is played by the controller
        Assert.True(Drive(() => GM.waitingState == PlayState.Playing && GStatus.curPlayer.Value.playerIndex == 2, 120));
        List<int> cat = HandCodes(2);
        Deliver(MsgType.LeaveMatch, 3, Str("u-cat"));
        Assert.True(GStatus.players[2].isAI);
        Assert.True(Run(() => Sent(MsgType.PlayCard).Any(p => cat.Contains(Code(p.data))), 10));

        // Ben goes silent: once his hidden timer runs out he is reported to everyone and played too
        GM.otherPlayerWaitTimer = 0.5f;
        Func<bool> reported = () => Sent(MsgType.PlayerNotActive).Any();
        Assert.True(Drive(() => reported() || (GM.waitingState == PlayState.Playing && GStatus.curPlayer.Value.playerIndex == 1), 120, 2));
        DateTime end = DateTime.Now.AddSeconds(10);
        while (!reported() && DateTime.Now < end) EngineHost.Step();   // that timer counts wall-clock time
        Assert.True(reported());
        List<int> ben = HandCodes(1);
        var report = Sent(MsgType.PlayerNotActive).Single().data;
        Assert.Equal("u-ben", report.GetString(1));
        Assert.Equal(2, report.GetInt(2));
        Assert.True(GStatus.players[1].isAI);
        Assert.True(Drive(() => Sent(MsgType.PlayCard).Any(p => ben.Contains(Code(p.data))), 20, 2));

        // Ben reconnects: everyone learns his seat is his again, and he gets the whole state
        int before = sent.Count;
        Deliver(MsgType.PlayerReconnect, 2);
        var back = sent.Skip(before).ToList();
        Assert.Equal(new[] { MsgType.InitState, MsgType.InitState }, back.Select(p => p.type));
        Assert.Empty(back[0].to);
        Assert.Equal(new[] { 0, 0, 1, 1 }, Enumerable.Range(10, 4).Select(i => (int)back[0].data.GetData((uint)i).GetInt(4)));
        Assert.Null(back[0].data.GetData(20));
        Assert.Equal(new[] { 2 }, back[1].to);
        RTData state = back[1].data.GetData(20);
        Assert.Equal((int)GStatus.curKingdom.Value, state.GetInt(1));
        Assert.Equal(HandCodes(1), Codes(state.GetData(21).GetData(4), 1).Select(c => c % 1000).OrderBy(x => x));
        Assert.False(GStatus.players[1].isAI);
        NoError();
    }

    [Fact]
    public void ReconnectResyncsEveryComponentToTheControllersState()
    {
        JoinAsBen(GameType.QuickKingdoms);
        Assert.True(Run(() => GM.waitingState == PlayState.ChoosingKingdom, 20));

        // the connection drops: the device stops and waits
        RTSessionManager.Disconnect();
        Assert.False(GM.isSynced);
        Assert.Equal(PlayState.None, GM.waitingState);

        // back online it asks the controller, who answers with the match as it went on: Ann chose the king of
        // hearts and led her 2 of hearts, and it is Ben's turn
        g.manager.OnReconnectNow();
        Assert.True(Run(() => Sent(MsgType.PlayerReconnect).Any(), 2));
        Assert.Equal(new[] { 1 }, Sent(MsgType.PlayerReconnect).Single().to);
        int left = 0;
        foreach (Kingdom k in new[] { Kingdom.Queens, Kingdom.Diamonds, Kingdom.Collection, Kingdom.Lorvilio }) left |= 1 << (int)k;
        var state = new RTData().SetInt(1, (int)Kingdom.KingOfHearts).SetInt(2, 0).SetInt(3, 1).SetInt(4, 4).SetInt(5, left)
            .SetInt(6, left | 1).SetInt(7, (int)Suit.Hearts).SetInt(8, 0).SetInt(9, 0).SetInt(10, 4 | 8).SetInt(11, 0)
            .SetData(12, new RTData().SetInt(1, 10000 + 2)).SetData(13, new RTData().SetInt(1, 2));
        for (int s = 0; s < 4; s++)
            state.SetData((uint)(20 + s), new RTData().SetInt(1, 0).SetInt(2, 0).SetInt(3, 0).SetData(4, Hand(s, s == 0 ? 2 : 0)));
        Deliver(MsgType.InitState, 1, InitState(GameType.QuickKingdoms, state));

        // every component rebuilds from it and play goes on with Ben's turn
        Assert.True(Run(() => GM.isSynced && FirstPlayable() != null, 5));
        Assert.Equal(Kingdom.KingOfHearts, GStatus.curKingdom.Value);
        Assert.True(g.kingdoms.kingdomTitle[(int)Kingdom.KingOfHearts].activeSelf);
        Assert.Equal(4, GStatus.remainingKingdoms.Value);
        Assert.Equal(0, GStatus.curPlayer.Value.playerIndex);
        Assert.Equal(12, g.hands[3].cards.Count);
        Card two = CardManager.GetCard(new CardInfo(Suit.Hearts, 2, false));
        Assert.True(two.transform.gameObject.activeSelf);
        Assert.Equal("CardPosition3", two.transform.parent.name);
        TapCard(FirstPlayable());
        Assert.Equal(102, Code(Sent(MsgType.PlayCard).Single().data));

        // two reconnects more: first Lorvilio is the one kingdom left, Ben's to pick: the forced pick goes out and
        // Ben stacks his jack of spades; then Ann's state has no card played: again only the jack fits
        foreach (Kingdom k in new[] { Kingdom.None, Kingdom.Lorvilio })
        {
            RTSessionManager.Disconnect();
            g.manager.OnReconnectNow();
            Assert.True(Run(() => Sent(MsgType.PlayerReconnect).Count == (k == Kingdom.None ? 2 : 3), 2));
            state = new RTData().SetInt(1, (int)k).SetInt(2, 1).SetInt(3, 1).SetInt(4, k == Kingdom.None ? 1 : 0)
                .SetInt(5, k == Kingdom.None ? 1 << (int)Kingdom.Lorvilio : 0).SetInt(6, 31).SetInt(7, (int)Suit.None);
            for (int s = 0; s < 4; s++)
                state.SetData((uint)(20 + s), new RTData().SetInt(1, 0).SetInt(2, 0).SetInt(3, 0).SetData(4, Hand(s)));
            Deliver(MsgType.InitState, 1, InitState(GameType.QuickKingdoms, state));
            Assert.True(Run(() => GM.isSynced && FirstPlayable() != null, 5));
            Assert.Equal(new[] { 111 }, g.hands[0].cards.Where(c => c.state == CardState.Playable).Select(c => (int)c.suit * 100 + c.face));
            if (k == Kingdom.None)
                Assert.Equal((int)Kingdom.Lorvilio, Sent(MsgType.PickKingdom).Single().data.GetInt(1));
            TapCard(FirstPlayable());
        }
        NoError();
    }

    [Fact]
    public void OneNetworkObjectLivesOnThroughASinglePlayerMatchAndTwoNetworkedOnes()
    {
        // a match alone, as the example plays it, back to PreGame; then the service comes up for Ben
        File.Delete(prefs);
        EngineHost.PlayerPrefsPath = prefs;
        Assert.True(new Player("quick-kingdoms", 1).Play());
        var asked = new List<string>();
        (BGM.username.Value, BGM.password.Value) = (names[1], "pw");
        GS.SetService(r => { asked.Add(r.GetString("@class")); return new GSRequestData().AddString("userId", ids[1]); });
        RTHost.Sink = (op, intent, data, to) => sent.Add(((MsgType)op, data, to));
        for (int m = 0; ; m++)
        {
            // on the Play screen again: a reconnect logs in once, a sound plays once
            Assert.True(Run(() => Scenes.PreGame.main.contents.activeInHierarchy && NM.isLoggedIn.Value, 20));
            asked.Clear();
            GS.Reset();
            EngineHost.RunFor(0.5f);
            Assert.Equal(1, asked.Count(c => c == ".AuthenticationRequest"));
            Assert.Single(SoundManager.OnPlaySound.GetInvocationList());
            UnityEngine.UI.Image bg = AssetLoaderManager.instance.curAspectRatioImages.MainBGImage;
            Assert.True(bg && bg.sprite != null); // this scene's background
            if (m == 2) break;

            // matchmaking finds Ann and Cat: Game opens and asks Ann for the match over the realtime session
            Player.Tap(Scenes.PreGame.main.multiplayerButton.gameObject);
            Player.Tap(Scenes.PreGame.onlineKingdomsButton.gameObject);
            Player.Tap(Scenes.PreGame.quickButton.gameObject);
            RTHost.MakeReady();
            GS.RaiseMessage(Found().AddString("@class", ".MatchFoundMessage"));
            Assert.True(Run(() => Player.InGame() && Sent(MsgType.QueryInit).Count > m, 10));
            EngineHost.RunFor(1f); // the fade ends
            Player.Tap(Scenes.Game.settingsButton.gameObject);
            Player.Tap(Scenes.Game.leaveButton.gameObject);
            Assert.True(Run(Player.OnPreGame, 10));
        }
        NoError();
    }

    [Fact]
    public void APickThatComesWhileThisDeviceDealsWaitsUntilItHasDealt()
    {
        // Ann holds the seven of hearts and picks Complex with a button, or lets the timer pick (the first kingdom, Complex)
        foreach (bool button in new[] { true, false })
        {
            Start(0, GameType.Complex);
            void Ready() { Deliver(MsgType.ReadyForKingdom, 2, Str("u-ben")); Deliver(MsgType.ReadyForKingdom, 3, Str("u-cat")); }
            Ready();
            Assert.True(Run(() => g.kingdoms.internalObjects.activeInHierarchy, 10));
            if (button) Player.Tap(g.kingdoms.kingdomButtons[(int)Kingdom.Complex]);
            else Assert.True(Run(() => GStatus.curKingdom.Value == Kingdom.Complex, 30));
            Assert.True(Drive(() => GM.waitingState == PlayState.DoublingDown, 10));
            Deliver(MsgType.DoubleDownCheckIn, 2, Str("u-ben"));
            Deliver(MsgType.DoubleDownCheckIn, 3, Str("u-cat"));
            Assert.True(Drive(() => GStatus.remainingKingdoms.Value == 7 && GM.waitingState == PlayState.StartingKingdom, 300));

            // the next deal: Ben's device, done first, sends the Lorvilio left to Ann while this one still deals
            Ready();
            Deliver(MsgType.PickKingdom, 2, new RTData().SetInt(1, (int)Kingdom.Lorvilio));
            Assert.True(Run(() => GStatus.curKingdom.Value == Kingdom.Lorvilio, 20));
            Assert.All(GStatus.players, p => Assert.Equal(13, p.hand.Count));
            NoError();
        }
    }
}
