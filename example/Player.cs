using System;
using System.Collections.Generic;
using System.IO;
using GameSparks.Api.Messages;
using GameSparks.Core;
using GameSparks.RT;
using UniRx;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs the program on the engine stand-in's clock and stands in for the player: on PreGame it launches a
/// single-player match from the menu; in Game it picks the first offered kingdom, answers yes to each double-down
/// offer and taps the first playable card of its hand. It writes what the screen shows as it changes and stops once
/// the match is over and the game is back on PreGame.
/// </summary>
public class Player
{
    /// <summary>One finished kingdom as the table showed it: the points each seat took in it, and the match scores after it.</summary>
    public class KingdomResult
    {
        public string kingdom;
        public string chooser;
        public int[] points = new int[4];
        public int[] scores = new int[4];
    }

    public static readonly string[] Types = { "kingdoms", "complex", "quick-kingdoms", "quick-complex" };

    public readonly string type;
    public readonly int? seed;
    public TextWriter output;

    // what was shown, for the caller to check
    public readonly List<string> lines = new List<string>();
    public readonly List<KingdomResult> kingdoms = new List<KingdomResult>();
    public readonly List<string> cardsPlayed = new List<string>();
    public string finalStandings;
    public bool backOnPreGame;

    // a tap comes this long after the screen offers it, as a person would
    public float reactionSeconds = 0.3f;
    public float frameSeconds = 0.02f;

    readonly string[] names = new string[4];
    readonly List<string> trick = new List<string>();
    int[] pointsSeen = new int[4];
    string shownMsg, shownTitle, pickOffered;
    bool scoresShown;
    float waitedFor;
    int tappedAt = -1;
    Exception lastError;

    public Player(string _type, int? _seed = null, TextWriter _output = null)
    {
        if (Array.IndexOf(Types, _type) < 0)
            throw new ArgumentException("unknown match type '" + _type + "' (kingdoms, complex, quick-kingdoms or quick-complex)");
        type = _type;
        seed = _seed;
        output = _output;
    }

    /// <summary>
    /// Starts the program afresh (as a new process would), plays one match and returns whether it came back to
    /// PreGame within maxSeconds of engine time.
    /// </summary>
    public bool Play(float maxSeconds = 36000f)
    {
        GM.OnCardPlayed += CardPlayed;
        GM.OnPass += Passed;
        GM.OnGatherCards += TrickTaken;
        try
        {
            if (!Launch())
                return false;

            backOnPreGame = EngineHost.RunUntil(() =>
            {
                Frame();
                return OnPreGame();
            }, maxSeconds, frameSeconds);

            if (backOnPreGame)
            {
                EngineHost.RunFor(1f, frameSeconds);
                Say("Back on PreGame.");
            }
            else
                Say("The match did not come back to PreGame within " + maxSeconds + " s.");
            return backOnPreGame;
        }
        finally
        {
            GM.OnCardPlayed -= CardPlayed;
            GM.OnPass -= Passed;
            GM.OnGatherCards -= TrickTaken;
        }
    }

    /// <summary>
    /// Starts the program afresh and launches the match from the Play screen's menu; returns whether the Game scene
    /// came up. From there each Frame() (after a step of the engine) plays on as the player.
    /// </summary>
    public bool Launch()
    {
        Restart(seed);
        EngineHost.LoadScene("PreGame");

        // the splash goes on to the Play screen by itself
        if (!EngineHost.RunUntil(() => { Watch(); return Scenes.PreGame.main.contents.activeInHierarchy; }, 120f, frameSeconds))
        {
            Say("The Play screen never showed.");
            return false;
        }
        Say("Play screen: starting a single-player " + type + " match");
        EngineHost.RunFor(reactionSeconds, frameSeconds);
        Tap((type.EndsWith("complex") ? Scenes.PreGame.complexButton : Scenes.PreGame.kingdomsButton).gameObject);
        EngineHost.RunFor(reactionSeconds, frameSeconds);
        Tap((type.StartsWith("quick") ? Scenes.PreGame.quickButton : Scenes.PreGame.fullButton).gameObject);

        if (EngineHost.RunUntil(() => { Watch(); return InGame(); }, 60f, frameSeconds))
            return true;
        Say("The Game scene never came up.");
        return false;
    }

    /// <summary>What the player does in a frame: it reads the screen and, in Game, taps what the table offers.</summary>
    public void Frame()
    {
        Watch();
        if (InGame())
            Act();
    }

    /// <summary>Whether the Game scene is up.</summary>
    public static bool InGame() => SceneManager.GetActiveScene().name == "Game" && Scenes.Game != null;
    /// <summary>Whether PreGame is the active scene.</summary>
    public static bool OnPreGame() => SceneManager.GetActiveScene().name == "PreGame";

    /// <summary>
    /// A fresh start of the program, as a new process would have it: a new engine, the scenes, the settings read
    /// from EngineHost.PlayerPrefsPath (set to _prefs when given), no account, service, ad, store or realtime session
    /// reachable, no message listener and none of the singletons; the shuffle fixed by the seed when one is given.
    /// </summary>
    public static void Restart(int? _seed = null, string _prefs = null)
    {
        EngineHost.Reset();
        if (_prefs != null)
            EngineHost.PlayerPrefsPath = _prefs;
        AssetLoaderManager.instance = null;
        VideoAddManager.Instance = null;
        VideoAddManager.showingBanner = false;
        NM.available = new BoolReactiveProperty(false);
        NM.authenticated = new BoolReactiveProperty(false);
        NM.isLoggedIn = new BoolReactiveProperty(false);
        NM.matchConfig.Reset();
        BGM.userID.Value = BGM.displayName.Value = BGM.email.Value = "";
        BGM.gold.Value = BGM.expPoints.Value = 0;
        GM.isSinglePlayer = true;
        GM.isTeam = GM.showFakeNames = false;
        RTSessionManager.sessionInfo = null;
        // the network object adds NM's handlers to these as it starts
        ScriptMessage_FriendInviteMSG.Listener = null;
        ScriptMessage_FriendInviteResponseMSG.Listener = null;
        ScriptMessage_FriendUpdateMSG.Listener = null;
        ScriptMessage_MatchInviteMSG.Listener = null;
        ScriptMessage_MatchInviteResponseMSG.Listener = null;
        ScriptMessage_FriendDeletedMSG.Listener = null;
        ScriptMessage_LaunchFriendMatchMSG.Listener = null;
        SessionTerminatedMessage.Listener = null;
        GS.RequestHandler = null;
        GS.Reset();
        RTHost.Reset();
        AdsHost.Reset();
        StoreHost.Reset();
        MyIAPManager.iapActive.Value = false;
        BGM.Load();
        Scenes.Register();
        if (_seed.HasValue)
            UnityEngine.Random.InitState(_seed.Value);
    }

    // ------------------------------------------------------------------ the player's taps

    void Act()
    {
        Scenes.GameScene g = Scenes.Game;
        GameObject target = null;

        if (g.dialog.content.activeInHierarchy && g.dialog.yesButton.gameObject.activeInHierarchy)
            target = g.dialog.yesButton.gameObject;
        else if (g.kingdoms.internalObjects.activeInHierarchy)
        {
            foreach (GameObject b in g.kingdoms.kingdomButtons)
                if (b.activeInHierarchy)
                {
                    target = b;
                    break;
                }
        }
        else if (GStatus.curPlayer.Value.playerIndex == 0)
        {
            // the first playable card as the hand is laid out (left to right)
            int first = int.MaxValue;
            foreach (Card c in g.hands[0].cards)
                if (c.state == CardState.Playable && c.transform.GetSiblingIndex() < first)
                {
                    first = c.transform.GetSiblingIndex();
                    target = c.transform.gameObject;
                }
        }

        if (target == null)
        {
            waitedFor = 0;
            return;
        }
        waitedFor += frameSeconds;
        if (waitedFor < reactionSeconds || tappedAt == EngineHost.Frame)
            return;
        waitedFor = 0;
        tappedAt = EngineHost.Frame;
        Tap(target);
    }

    /// <summary>A tap reaches only what is on screen: a button's onClick when it can be pressed, else the pointer handlers.</summary>
    public static void Tap(GameObject target)
    {
        if (!target.activeInHierarchy)
            return;
        Button b = target.GetComponent<Button>();
        if (b != null)
        {
            if (b.enabled && b.interactable)
                b.onClick.Invoke();
            return;
        }
        foreach (IPointerClickHandler h in target.GetComponents<IPointerClickHandler>())
            h.OnPointerClick(new PointerEventData(EventSystem.current));
    }

    // ------------------------------------------------------------------ what the screen shows

    void Watch()
    {
        if (EngineHost.LastException != null && EngineHost.LastException != lastError)
        {
            lastError = EngineHost.LastException;
            Say("!! " + lastError.GetType().Name + ": " + lastError.Message);
        }

        string scene = SceneManager.GetActiveScene().name;
        if (scene == "Game" && Scenes.Game != null)
            WatchTable(Scenes.Game);

        DialogController dialog = scene == "Game" ? Scenes.Game?.dialog : Scenes.PreGame?.dialog;
        if (dialog != null)
        {
            string msg = dialog.content.activeInHierarchy ? dialog.msg.text : null;
            if (msg != shownMsg && msg != null)
                Say("Message: " + msg + (dialog.yesButton.gameObject.activeInHierarchy ? "  [Yes] [No]" : ""));
            shownMsg = msg;
        }
    }

    void WatchTable(Scenes.GameScene g)
    {
        for (int i = 0; i < 4; i++)
        {
            string n = g.players[i].nameLabel.text;
            names[i] = string.IsNullOrEmpty(n) ? (i == 0 ? "You" : "Seat " + i) : n;
        }

        // the kingdom picker and the kingdom title
        string offered = null;
        if (g.kingdoms.internalObjects.activeInHierarchy)
        {
            offered = "";
            foreach (GameObject b in g.kingdoms.kingdomButtons)
                if (b.activeInHierarchy) offered += (offered == "" ? "" : ", ") + b.name;
        }
        if (offered != null && offered != pickOffered)
            Say("Pick a kingdom: " + offered);
        pickOffered = offered;

        string title = null;
        for (int i = 0; i < g.kingdoms.kingdomTitle.Length; i++)
            if (g.kingdoms.kingdomTitle[i].activeInHierarchy) title = ((Kingdom)i).ToString();
        if (title != null && title != shownTitle)
        {
            string chooser = names[GStatus.kingdomChooser.Value.playerIndex];
            Say("");
            Say("== " + title + ", chosen by " + chooser + " (kingdoms left: " + g.remainingKingdoms.text + ")");
            kingdoms.Add(new KingdomResult { kingdom = title, chooser = chooser });
            // the table scores start again at 0 (an AI chooser may already have led)
            pointsSeen = new int[4];
        }
        shownTitle = title;

        // Lorvilio plays and passes show one by one; a trick shows once it is taken
        if (trick.Count > 0 && GStatus.curKingdom.Value == Kingdom.Lorvilio)
            Flush(g, null);

        // the score window opens at the end of each kingdom
        bool open = g.scoreWindow.transform.localScale.y > 0;
        if (open && !scoresShown && kingdoms.Count > 0)
        {
            // the last trick is not gathered: its points show on the table
            if (trick.Count > 0)
                Flush(g, null);
            KingdomResult k = kingdoms[kingdoms.Count - 1];
            string taken = "", standing = "";
            TableScores(g, k.points);
            for (int i = 0; i < 4; i++)
                taken += (i == 0 ? "" : ", ") + names[i] + " " + k.points[i];
            // rows top to bottom as the window orders them
            var rows = new List<Transform>(g.scoreWindow.players);
            rows.Sort((a, b) => a.GetSiblingIndex().CompareTo(b.GetSiblingIndex()));
            foreach (Transform r in rows)
            {
                int seat = Array.IndexOf(g.scoreWindow.players, r);
                int.TryParse(g.scoreWindow.scores[seat].text, out k.scores[seat]);
                standing += (standing == "" ? "" : ", ") + g.scoreWindow.names[seat].text + " " + g.scoreWindow.scores[seat].text;
            }
            Say("   " + k.kingdom + (GM.lorvilioRedeal ? " is dealt again" : " over") + ". Points taken: " + taken);
            Say("   Score window: " + standing);
        }
        scoresShown = open;

        // the final standings box
        if (g.okDialog.transform.localScale.x > 0 && finalStandings != g.okDialog.textField.text)
        {
            finalStandings = g.okDialog.textField.text;
            Say("");
            foreach (string l in finalStandings.Split('\n')) Say(l);
        }
    }

    void CardPlayed(CardInfo _card, int _seat)
    {
        string c = CardName(_card);
        cardsPlayed.Add(c);
        trick.Add(names[_seat] + (GStatus.curKingdom.Value == Kingdom.Lorvilio ? " plays " : " ") + c);
    }

    void Passed(int _seat)
    {
        trick.Add(names[_seat] + " passes");
    }

    // the trick goes to the seat that is now to lead
    void TrickTaken()
    {
        if (Scenes.Game != null)
            Flush(Scenes.Game, names[GStatus.curPlayer.Value.playerIndex]);
    }

    // one line for the cards since the last one, with the table points that came with them
    void Flush(Scenes.GameScene g, string _takenBy)
    {
        int[] now = new int[4];
        TableScores(g, now);
        string gained = "";
        for (int i = 0; i < 4; i++)
            if (now[i] != pointsSeen[i])
                gained += (gained == "" ? "" : ", ") + names[i] + " " + (now[i] - pointsSeen[i]).ToString("+0;-0");
        pointsSeen = now;
        Say("   " + string.Join(", ", trick) + (_takenBy != null ? "  -> " + _takenBy : "") + (gained != "" ? "   [" + gained + "]" : ""));
        trick.Clear();
    }

    static void TableScores(Scenes.GameScene g, int[] _into)
    {
        for (int i = 0; i < 4; i++)
            int.TryParse(g.players[i].tableScoreLabel.text, out _into[i]);
    }

    public static string CardName(CardInfo _c)
    {
        string face = _c.face <= 10 ? _c.face.ToString() : _c.face == 11 ? "J" : _c.face == 12 ? "Q" : _c.face == 13 ? "K" : "A";
        return face + "HSDC"[(int)_c.suit] + (_c.isDoubled ? "*" : "");
    }

    void Say(string _line)
    {
        lines.Add(_line);
        output?.WriteLine(_line);
    }
}
