using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestHelpers;

// The game flow of single-player matches (GM and the Game scene), played by the example's player from the Play
// screen. Every card, pass and contract end is checked against the rules as the table plays it; a test may set up
// the first deal (the cards a seat must hold) as the last hand reports it, before the seven of hearts is looked for.
public class MatchTests : IDisposable
{
    static readonly string[] names = { "You", "Bill", "Henry", "Bob" };
    readonly string prefs = Path.Combine(Path.GetTempPath(), "match-" + Guid.NewGuid().ToString("N") + ".txt");
    readonly List<Action> undo = new List<Action>();
    Player p;
    static Scenes.GameScene G => Scenes.Game;

    // one contract as the table played it (a Lorvilio deal given up for a redeal is one too)
    class Contract
    {
        public Kingdom kingdom;
        public int chooser;
        public bool redealt, over;
        public readonly List<List<(int seat, CardInfo card)>> tricks = new List<List<(int, CardInfo)>>();
        public readonly List<int> emptied = new List<int>();
        public readonly int[] table = new int[4];
    }

    readonly List<Contract> played = new List<Contract>();
    readonly List<string> faults = new List<string>();
    readonly int[] low = new int[4], high = new int[4];
    int deals, passes, offSuitHigher, seatZeroChecked = -1, seatZeroFollowing, seatZeroFree;

    public MatchTests()
    {
        EngineHost.PlayerPrefsPath = prefs;
        Record();
    }

    public void Dispose()
    {
        foreach (Action u in undo) u();
        File.Delete(prefs);
    }

    static CardInfo C(string _s)
    {
        string f = _s.Substring(0, _s.Length - 1);
        int face = f == "J" ? 11 : f == "Q" ? 12 : f == "K" ? 13 : f == "A" ? 14 : int.Parse(f);
        return new CardInfo((Suit)"HSDC".IndexOf(_s[^1]), face, false);
    }

    // Starts the program afresh and launches a match of the type from the menu; each (seat, "cards") is set up in the
    // first deal, every card given in exchange for one of that seat's other cards.
    void Launch(string _type, int _seed, params (int seat, string cards)[] _deal)
    {
        p = new Player(_type, _seed);
        bool done = _deal.Length == 0;
        GM.doneDealingDelegate rig = () =>
        {
            if (done) return;
            done = true;
            var wanted = _deal.SelectMany(d => d.cards.Split(' ').Select(c => (d.seat, card: CardManager.GetCard(C(c))))).ToList();
            foreach (var (seat, card) in wanted)
                if (card.playerIndex != seat)
                    Swap(card, G.hands[seat].cards.First(x => !wanted.Any(w => w.card == x)));
            for (int i = 0; i < 4; i++) GM.RefreshHand(i);
        };
        GM.OnDoneDealing += rig;
        undo.Add(() => GM.OnDoneDealing -= rig);
        Assert.True(p.Launch());
    }

    static void Swap(Card _a, Card _b)
    {
        int sa = _a.playerIndex, sb = _b.playerIndex;
        List<CardInfo> ha = GStatus.players[sa].hand, hb = GStatus.players[sb].hand;
        (ha[ha.IndexOf(_a.CI)], hb[hb.IndexOf(_b.CI)]) = (_b.CI, _a.CI);
        (G.hands[sa].cards[G.hands[sa].cards.IndexOf(_a)], G.hands[sb].cards[G.hands[sb].cards.IndexOf(_b)]) = (_b, _a);
        (_a.playerIndex, _b.playerIndex) = (sb, sa);
        _a.transform.SetParent(G.hands[sb].transform);
        _b.transform.SetParent(G.hands[sa].transform);
        (_a.isFlipped.Value, _b.isFlipped.Value) = (sb != 0, sa != 0);
    }

    // The player plays on (after _act, when it handles the frame) until _until or _seconds of engine time.
    bool Drive(Func<bool> _until, float _seconds, Func<bool> _act = null) =>
        EngineHost.RunUntil(() =>
        {
            if (_until()) return true;
            CheckSeatZero();
            if (_act == null || !_act()) p.Frame();
            return false;
        }, _seconds);

    void Fault(bool _ok, string _what) { if (!_ok) faults.Add(_what); }

    // ------------------------------------------------------------------ the rules

    static int Winner(List<(int seat, CardInfo card)> _trick) =>
        _trick.Where(t => t.card.suit == _trick[0].card.suit).OrderByDescending(t => t.card.face).First().seat;

    // what each seat gets for a trick of the contract
    static int[] Points(Kingdom _k, List<(int seat, CardInfo card)> _trick)
    {
        var pts = new int[4];
        bool all = _k == Kingdom.Complex;
        int taken = _k == Kingdom.Collection || all ? -15 : 0, win = Winner(_trick);
        foreach (var (seat, c) in _trick)
        {
            int value = c.face == 13 && c.suit == Suit.Hearts ? 75 : c.face == 12 ? 25 : 0;
            if ((all || _k == Kingdom.KingOfHearts) && value == 75) taken -= 75;
            if ((all || _k == Kingdom.Queens) && value == 25) taken -= 25;
            if ((all || _k == Kingdom.Diamonds) && c.suit == Suit.Diamonds) taken -= 10;
            // a doubled card: its doubler gets its value and the taker pays it again; a doubler who takes its own
            // card pays it once more, to the seat that led
            if (all && c.isDoubled)
            {
                pts[seat] += value;
                taken -= value;
                if (seat == win) { pts[win] -= value; pts[_trick[0].seat] += value; }
            }
        }
        pts[win] += taken;
        return pts;
    }

    static int[] Expected(Contract _k) => _k.tricks.Aggregate(new int[4], (a, t) => a.Zip(Points(_k.kingdom, t), (x, y) => x + y).ToArray());

    static bool Over(Kingdom _k, List<CardInfo> _played) =>
        _played.Count == 52 ||
        (_k == Kingdom.KingOfHearts && _played.Contains(C("KH"))) ||
        (_k == Kingdom.Queens && _played.Count(c => c.face == 12) == 4) ||
        (_k == Kingdom.Diamonds && _played.Count(c => c.suit == Suit.Diamonds) == 13);

    // a Lorvilio card fits: a jack, or one below or above its suit's stack
    bool Fits(CardInfo _c) => _c.face == 11 || (low[(int)_c.suit] > 0 && (_c.face == low[(int)_c.suit] - 1 || _c.face == high[(int)_c.suit] + 1));

    // Follows the table through GM's events, checking each play, pass, trick and contract end.
    void Record()
    {
        GM.StartDealDelegate deal = () => deals++;
        // (each runs before the scene components' handlers: they subscribe later)
        GM.startKingdomDelegate start = () =>
        {
            played.Add(new Contract { kingdom = GStatus.curKingdom.Value, chooser = GStatus.kingdomChooser.Value.playerIndex });
            Array.Clear(low); Array.Clear(high);
        };
        GM.cardPlayedDelegate card = (c, seat) =>
        {
            Contract k = played.Last();
            List<CardInfo> hand = GStatus.players[seat].hand;
            if (k.kingdom == Kingdom.Lorvilio)
            {
                LorvilioStackController st = UnityEngine.Object.FindObjectOfType<TableController>().stacks[(int)c.suit];
                Fault(st.minFace == low[(int)c.suit] && st.maxFace == high[(int)c.suit], "stack " + c.suit + " is not as played");
                Fault(Fits(c) && (c.face != 11 || low[(int)c.suit] == 0), seat + " played " + Player.CardName(c) + " off its stack");
                low[(int)c.suit] = low[(int)c.suit] == 0 ? 11 : Math.Min(low[(int)c.suit], c.face);
                high[(int)c.suit] = Math.Max(high[(int)c.suit], c.face);
                if (hand.Count == 0) k.emptied.Add(seat);
                return;
            }
            if (k.tricks.Count == 0 || k.tricks.Last().Count == 4) k.tricks.Add(new List<(int, CardInfo)>());
            var t = k.tricks.Last();
            if (t.Count == 0)
                Fault(k.tricks.Count == 1 ? seat == k.chooser : seat == Winner(k.tricks[^2]), seat + " led out of turn");
            else
            {
                Fault(seat == (t.Last().seat + 1) % 4, seat + " played out of turn");
                Fault(c.suit == t[0].card.suit || !hand.Exists(h => h.suit == t[0].card.suit), seat + " did not follow suit with " + Player.CardName(c));
            }
            t.Add((seat, c));
            if (t.Count == 4 && t.Any(x => x.card.suit != t[0].card.suit && x.card.face > t.First(w => w.seat == Winner(t)).card.face))
                offSuitHigher++;
        };
        GM.passDelegate pass = seat =>
        {
            passes++;
            Fault(GStatus.players[seat].hand.Count > 0 && !GStatus.players[seat].hand.Exists(Fits), seat + " passed with a card that fits");
        };
        GM.gatherCardsDelegate gather = () =>
        {
            Contract k = played.Last();
            Fault(GStatus.curPlayer.Value.playerIndex == Winner(k.tricks.Last()), "the trick went to the wrong seat");
            Fault(!Over(k.kingdom, GStatus.cardsPlayed), k.kingdom + " went on after its end");
            // the finished trick shows as the last hand, each card at its seat
            Fault(GStatus.prevHand.SequenceEqual(k.tricks.Last().Select(t => t.card)) && LastHandController.instance.content.activeSelf &&
                k.tricks.Last().All(t => LastHandController.instance.cardImages[t.seat].sprite == CardManager.instance.cardImageCatalogue[(int)t.card.suit, t.card.face - 2]),
                "the last hand does not show the trick");
        };
        GM.endKingdomDelegate end = () =>
        {
            Contract k = played.Last();
            k.redealt = GM.lorvilioRedeal;
            k.over = true;
            for (int i = 0; i < 4; i++) k.table[i] = GStatus.players[i].tableScore.Value;
            if (!k.redealt)
                Fault(k.kingdom == Kingdom.Lorvilio ? k.emptied.Count == 4 : Over(k.kingdom, GStatus.cardsPlayed) && k.tricks.Last().Count == 4,
                    k.kingdom + " ended before its end");
        };
        GM.OnStartDeal += deal; GM.OnStartKingdom += start; GM.OnCardPlayed += card;
        GM.OnPass += pass; GM.OnGatherCards += gather; GM.OnEndKingdom += end;
        undo.Add(() =>
        {
            GM.OnStartDeal -= deal; GM.OnStartKingdom -= start; GM.OnCardPlayed -= card;
            GM.OnPass -= pass; GM.OnGatherCards -= gather; GM.OnEndKingdom -= end;
        });
    }

    // On the local player's turn its playable cards are those it may play: the led suit when it holds it, else any
    // card (in Lorvilio those that fit).
    void CheckSeatZero()
    {
        if (!Player.InGame() || GStatus.curPlayer.Value.playerIndex != 0 ||
            seatZeroChecked == GStatus.cardsPlayed.Count || !G.hands[0].cards.Exists(c => c.state == CardState.Playable))
            return;
        seatZeroChecked = GStatus.cardsPlayed.Count;
        List<CardInfo> hand = GStatus.players[0].hand;
        bool lorvilio = GStatus.curKingdom.Value == Kingdom.Lorvilio;
        bool follow = !lorvilio && GStatus.curSuit != Suit.None && hand.Exists(c => c.suit == GStatus.curSuit);
        var legal = hand.Where(c => lorvilio ? Fits(c) : !follow || c.suit == GStatus.curSuit).OrderBy(c => c.GetHashCode());
        var playable = G.hands[0].cards.Where(c => c.state == CardState.Playable).Select(c => c.CI).OrderBy(c => c.GetHashCode());
        Fault(legal.SequenceEqual(playable), "your playable cards are not the legal ones");
        if (follow) seatZeroFollowing++;
        else if (GStatus.curSuit != Suit.None) seatZeroFree++;
        // the others are greyed out, and a tap on one of them plays nothing
        Card other = G.hands[0].cards.FirstOrDefault(c => c.state == CardState.NonPlayable);
        if (other == null) return;
        Fault(other.transform.GetComponent<Image>().color.Equals(CardManager.instance.unplayableColor), "a card you may not play is not greyed out");
        Player.Tap(other.transform.gameObject);
        Fault(hand.Contains(other.CI) && GStatus.cardsPlayed.Count == seatZeroChecked, "a card you may not play was played");
    }

    // the scores of the final standings box, top to bottom
    static int[] Standings(Player _p) => _p.finalStandings.Split('\n').Skip(1).Select(l => int.Parse(l.Substring(l.LastIndexOf(' ') + 1))).ToArray();

    void NoFault() => Assert.True(faults.Count == 0, string.Join("\n", faults.Distinct()));

    // Player.Play runs the frames of a whole match: the local player's cards are checked in each
    class EachFrame : MonoBehaviour
    {
        public Action check;
        void Update() => check();
    }

    // ------------------------------------------------------------------ whole matches

    [Fact]
    public void MatchesOfEveryTypePlayFromTheDealToTheEndOfTheMatch()
    {
        int firstChooser = -1;
        var closes = new List<bool>();
        GM.readyToPickKingdomDelegate ready = () =>
        {
            if (firstChooser >= 0) return;
            firstChooser = GStatus.kingdomChooser.Value.playerIndex;
            new GameObject("Checks").AddComponent<EachFrame>().check = CheckSeatZero;
            Fault(GStatus.players[firstChooser].hand.Contains(C("7H")), "the first chooser does not hold the seven of hearts");
        };
        // the last contract's end comes again while the final standings show (it must not end the match twice)
        GM.endKingdomDelegate again = () =>
        {
            if (GStatus.remainingKingdoms.Value == 0 && !GM.lorvilioRedeal)
                Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ => GM.EndKingdom(true));
        };
        GM.closeSessionDelegate close = closes.Add;
        GM.OnReadyToPickKingdom += ready; GM.OnEndKingdom += again; GM.OnCloseSession += close;
        undo.Add(() => { GM.OnReadyToPickKingdom -= ready; GM.OnEndKingdom -= again; GM.OnCloseSession -= close; });

        foreach (string type in Player.Types)
        {
            played.Clear(); closes.Clear();
            deals = 0;
            firstChooser = -1;
            p = new Player(type, 10);
            Assert.True(p.Play(3000), type);
            Assert.Equal("Back on PreGame.", p.lines.Last());

            int perChooser = type.EndsWith("complex") ? 2 : 5, count = type.StartsWith("quick") ? perChooser : 4 * perChooser;
            List<Contract> contracts = played.Where(k => !k.redealt).ToList();
            Assert.Equal(count, contracts.Count);
            // one deal for each contract, and none after the last
            Assert.Equal(played.Count, deals);

            // the seven of hearts' holder picks first; each chooser picks every kingdom once, then the next seat does
            for (int i = 0; i < count; i++)
                Assert.Equal((firstChooser + i / perChooser) % 4, contracts[i].chooser);
            foreach (var block in contracts.GroupBy(k => k.chooser))
                Assert.Equal(perChooser, block.Select(k => k.kingdom).Distinct().Count());
            Assert.Equal(names[firstChooser], p.kingdoms[0].chooser);
            // each contract's table points as its tricks give them; Collection plays all 13 tricks
            foreach (Contract k in contracts.Where(k => k.kingdom != Kingdom.Lorvilio))
                Assert.Equal(Expected(k), k.table);
            Assert.All(contracts.Where(k => k.kingdom == Kingdom.Collection), k => Assert.Equal(13, k.tricks.Count));
            // the local player was offered the buttons whenever it had more than one kingdom left
            Assert.Equal(contracts.Count(k => k.chooser == 0) / perChooser * (perChooser - 1), p.lines.Count(l => l.StartsWith("Pick a kingdom")));

            // the score window after each contract shows the scores so far
            Assert.Equal(count, p.kingdoms.Count);
            int[] sum = new int[4];
            foreach (Player.KingdomResult k in p.kingdoms)
            {
                for (int s = 0; s < 4; s++) sum[s] += k.points[s];
                Assert.Equal(sum, k.scores);
            }
            Assert.Equal(0, sum.Sum());

            // the final standings once, highest first, then back on PreGame (not an early leave)
            Assert.Equal(1, p.lines.Count(l => l == "Final standings"));
            int[] final = Standings(p);
            Assert.Equal(sum.OrderByDescending(x => x), final);
            Assert.Equal(new[] { false }, closes);
            Assert.Equal("PreGame", SceneManager.GetActiveScene().name);
            NoError();
        }
        // the cases met on the way: a higher card off the led suit, the local player following suit and free
        Assert.True(offSuitHigher > 0 && seatZeroFollowing > 0 && seatZeroFree > 0);
        NoFault();
    }

    [Fact]
    public void LorvilioStacksFromTheJackPassesWhenNothingFitsAndScores200To50()
    {
        Launch("quick-complex", 2, (0, "7H"));
        bool knocked = false;
        Assert.True(Drive(() => played.Count > 0 && played[0].over, 300, () => (knocked |= G.players.Any(pl => pl.pass.curImage.enabled)) && false));

        Contract k = played[0];
        Assert.True(k.kingdom == Kingdom.Lorvilio && !k.redealt);
        Assert.True(passes > 0 && knocked && seatZeroChecked >= 0);
        // 200, 150, 100 and 50 in the order the hands were emptied
        Assert.Equal(4, k.emptied.Distinct().Count());
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(200 - 50 * i, k.table[k.emptied[i]]);
            Assert.Equal(200 - 50 * i, GStatus.players[k.emptied[i]].score.Value);
        }
        Assert.All(new[] { 0, 1, 2, 3 }, s => Assert.True(low[s] == 2 && high[s] == 14));
        NoFault();
        NoError();
    }

    [Fact]
    public void LorvilioIsDealtAgainForFourTwosOrThreeTwosWithTheThreeOfTheFourthSuit()
    {
        // (in team play: for a team, seats 0 and 2 or 1 and 3, holding the four twos)
        var cases = new (string msg, (int, string)[] deal, bool team)[] {
            ("Henry has triggered a redeal with four twos", new[] { (0, "7H"), (2, "2H 2S 2D 2C") }, false),
            ("You have triggered a redeal with three twos and a three of a different suit to the twos", new[] { (0, "7H 2H 2S 2D 3C") }, false),
            (null, new[] { (0, "7H 2H 2S 2D 3H"), (1, "2C 3C") }, false),
            ("You and Henry have triggered a redeal with four twos", new[] { (0, "7H 2H 2S"), (2, "2D 2C") }, true),
            (null, new[] { (0, "7H 2H 2S 2D"), (1, "2C") }, true) };
        undo.Add(() => GM.isTeam = false);
        foreach (var (msg, deal, team) in cases)
        {
            played.Clear(); deals = 0;
            Launch("quick-complex", 6, deal);
            GM.isTeam = team;
            bool highlighted = false;
            Assert.True(Drive(() => GStatus.cardsPlayed.Count > 0, 60, () =>
            {
                if (G.dialog.content.activeSelf && G.dialog.msg.text == msg)
                    highlighted = deal.Last().Item2.Split(' ').Where(c => c != "7H").All(c => CardManager.GetCard(C(c)).isHighlighted.Value);
                return false;
            }));

            // the same contract again on a new deal: the same chooser, no kingdom counted, no pick
            Assert.Equal(msg != null, p.lines.Contains("Message: " + msg) && highlighted && played[0].redealt);
            Assert.Equal(msg != null ? 2 : 1, deals);
            Assert.Equal(Enumerable.Repeat((Kingdom.Lorvilio, 0), deals), played.Select(k => (k.kingdom, k.chooser)));
            Assert.Equal(1, GStatus.remainingKingdoms.Value);
            Assert.Equal(new[] { Kingdom.Complex }, GStatus.availableKingdoms.ToArray());
            Assert.Equal(1, p.lines.Count(l => l.StartsWith("Pick a kingdom")));
            Assert.DoesNotContain(CardManager.instance.cardList, c => c.isHighlighted.Value);
            NoError();
        }
    }

    [Fact]
    public void ComplexOffersEachQueenAndTheKingOfHeartsThenShowsAndScoresDoubledCards()
    {
        Launch("quick-complex", 3, (0, "7H QS QD KH"), (1, "QH"), (3, "QC"));
        var offered = new List<string>();
        var tinted = new List<bool>();
        bool waited = true, iconsAtStart = false;
        GM.cardPlayedDelegate first = (c, seat) =>
        {
            if (GStatus.cardsPlayed.Count != 1) return;
            iconsAtStart = G.players[1].queenHeartsIcon.activeSelf && !G.players[1].queenSpadesIcon.activeSelf &&
                !G.players[3].queenClubsIcon.activeSelf && !new[] { G.players[0].kingHeartsIcon, G.players[0].queenSpadesIcon }.Any(i => i.activeSelf);
        };
        GM.OnCardPlayed += first;
        undo.Add(() => GM.OnCardPlayed -= first);

        Assert.True(Drive(() => played.Count > 0 && played[0].over, 300, () =>
        {
            if (G.kingdoms.internalObjects.activeSelf)
                Player.Tap(G.kingdoms.kingdomButtons[(int)Kingdom.Complex]);
            else if (G.dialog.content.activeSelf && G.dialog.yesButton.gameObject.activeSelf && GM.ddOffer != null)
            {
                // while the local player answers: every AI seat has checked in, no card is played
                waited &= GStatus.cardsPlayed.Count == 0 && GM.ddCheckedIn.Skip(1).All(x => x) && !GM.ddCheckedIn[0];
                string card = Player.CardName(GM.ddOffer.CI);
                offered.Add(card);
                tinted.Add(GM.ddOffer.transform.GetComponent<Image>().color.Equals(CardManager.instance.doubleDownColor));
                // another seat's double down arrives meanwhile (as from the network)
                if (offered.Count == 1) GM.doubledCardBuffer.Add(C("QH"));
                Player.Tap((card == "QD" ? G.dialog.noButton : G.dialog.yesButton).gameObject);
            }
            else
                return false;
            return true;
        }));

        Contract k = played[0];
        Assert.Equal(new[] { "KH", "QD", "QS" }, offered.OrderBy(x => x));
        Assert.All(tinted, Assert.True);
        Assert.True(waited && iconsAtStart);
        // the doubled cards were played doubled, the others not; a played doubled card's icon goes
        var cards = k.tricks.SelectMany(t => t).ToDictionary(t => Player.CardName(new CardInfo(t.card.suit, t.card.face, false)), t => t.card.isDoubled);
        Assert.Equal(new[] { true, true, true, false, false }, new[] { "QS", "KH", "QH", "QD", "QC" }.Select(c => cards[c]));
        Assert.False(G.players[1].queenHeartsIcon.activeSelf);
        // the contract's points, doubled cards included
        int[] expected = Expected(k);
        Assert.Equal(expected, k.table);
        Assert.Equal(expected, GStatus.players.Select(pl => pl.score.Value));
        NoFault();
        NoError();
    }

    // The computer seats duck under the trick's highest card of the led suit and choose their leads; each case sets up
    // the first deal, picks its contract and leads the first trick from seat 0.
    [Fact]
    public void ComputerSeatsDuckUnderTheTrickWinnerAndChooseTheirLeads()
    {
        var cases = new (string type, Kingdom k, string lead, int trick, int seat, string card, (int, string)[] deal)[] {
            ("quick-kingdoms", Kingdom.KingOfHearts, "AH", 0, 3, "QH", new[] { (1, "KH"), (2, "3H"), (3, "QH 2H") }),
            ("quick-kingdoms", Kingdom.Queens, "AH", 0, 2, "KH", new[] { (1, "QH"), (2, "KH 3H") }),
            ("quick-kingdoms", Kingdom.Diamonds, "AD", 0, 3, "KD", new[] { (1, "2D 3D"), (2, "4D"), (3, "KD 5D") }),
            // seat 1 takes the first trick, then leads its shortest suit but diamonds (its one spade)
            ("quick-kingdoms", Kingdom.Diamonds, "2C", 1, 1, "KS", new[] { (1, "AC KC 5C KS AH KH QH JH 10H 9H 8H 6H AD") }),
            // seat 1 takes the first trick; every spade but the ace is then seen or its own, so it leads its lowest spade
            ("quick-complex", Kingdom.Complex, "2S", 1, 1, "5S", new[] { (0, "AS"), (1, "5S 6S 7S 8S 9S 10S JS QS KS"), (2, "3S"), (3, "4S") }) };
        foreach (var c in cases)
        {
            played.Clear();
            Launch(c.type, 1, c.deal.Prepend((0, "7H " + c.lead)).ToArray());
            Card lead = CardManager.GetCard(C(c.lead));
            Assert.True(Drive(() => played.Count > 0 && played[0].tricks.Count > c.trick && played[0].tricks[c.trick].Any(t => t.seat == c.seat), 120, () =>
            {
                if (G.kingdoms.internalObjects.activeSelf) Player.Tap(G.kingdoms.kingdomButtons[(int)c.k]);
                else if (lead.state == CardState.Playable) Player.Tap(lead.transform.gameObject);
                else return false;
                return true;
            }));
            Assert.Equal(c.k, played[0].kingdom);
            Assert.Equal(c.card, Player.CardName(played[0].tricks[c.trick].First(t => t.seat == c.seat).card));
        }
        NoFault();
        NoError();
    }

    [Fact]
    public void InGameButtonsShowHelpToggleSettingsMusicSoundAndScores()
    {
        // the game music was left on last time
        BGM.musicOnGame.Value = true;
        Launch("quick-kingdoms", 1, (0, "7H"));
        GameManager gm = G.manager;
        Tap(G.helpButton);
        Assert.False(gm.quickHelpObject.activeSelf);

        Assert.True(Drive(() => GStatus.curKingdom.Value == Kingdom.Queens, 300));
        Tap(G.helpButton);
        Assert.True(gm.quickHelpObject.activeSelf);
        Assert.Same(gm.queensHelp, gm.quickHelpImage.sprite);
        Tap(G.closeHelpButton);
        Assert.False(gm.quickHelpObject.activeSelf);

        Tap(G.settingsButton);
        Assert.True(gm.settingsDialog.activeSelf);
        Assert.Same(gm.musicOnSprite, gm.musicImage.sprite);
        Assert.Same(gm.soundOnSprite, gm.soundImage.sprite);
        var stored = new List<bool>();
        foreach (Button b in new[] { G.musicButton, G.musicButton, G.soundButton })
        {
            Tap(b);
            EngineHost.PlayerPrefsPath = prefs;
            stored.Add(b == G.musicButton ? PersistanceManager.GetGameMusic() : PersistanceManager.GetSoundsOn());
        }
        Assert.Equal(new[] { false, true, false }, stored);
        Assert.Same(gm.musicOnSprite, gm.musicImage.sprite);
        Assert.Same(gm.soundOffSprite, gm.soundImage.sprite);
        // no sound while sounds are off
        int sounds = 0;
        SoundManager.PlaySoundDelegate count = _ => sounds++;
        SoundManager.OnPlaySound += count;
        undo.Add(() => SoundManager.OnPlaySound -= count);
        int cards = GStatus.cardsPlayed.Count;
        Assert.True(Drive(() => GStatus.cardsPlayed.Count > cards, 10));
        Assert.Equal(0, sounds);
        Tap(G.soundButton);
        Assert.True(BGM.soundEffectsOn.Value);
        Assert.True(Drive(() => sounds > 0, 10));
        Tap(G.settingsButton);
        Assert.False(gm.settingsDialog.activeSelf);

        // the score window opens and closes on its button
        foreach (float y in new[] { 0.35f, 0f })
        {
            Tap(G.scoresButton);
            EngineHost.RunFor(0.6f);
            Assert.Equal(y, G.scoreWindow.transform.localScale.y);
        }
        // its rows show the scores highest first, tied ones too
        int[] tied = { -25, -25, 0, 0 };
        for (int s = 0; s < 4; s++) GStatus.players[s].score.Value = tied[s];
        Assert.Equal(new[] { 0, 0, -25, -25 }, G.scoreWindow.players.OrderBy(r => r.GetSiblingIndex()).Select(r => int.Parse(G.scoreWindow.scores[Array.IndexOf(G.scoreWindow.players, r)].text)));
        NoError();
    }

    [Fact]
    public void LeavingEarlyLeavesAtOnceUnlessAPunishmentAdIsReady()
    {
        // single player (never punished); a match with another person when no ad is ready; the same with an ad ready
        // that is watched, skipped or fails
        foreach (var (human, ad, answer) in new[] { (false, true, ShowResult.Finished), (true, false, ShowResult.Finished),
            (true, true, ShowResult.Finished), (true, true, ShowResult.Skipped), (true, true, ShowResult.Failed) })
        {
            Launch("quick-kingdoms", 1);
            Assert.True(Drive(() => GStatus.curKingdom.Value != Kingdom.None, 60));
            bool? early = null;
            GM.closeSessionDelegate close = e => early = e;
            GM.OnCloseSession += close;
            undo.Add(() => GM.OnCloseSession -= close);
            if (human)
            {
                GM.isSinglePlayer = false;
                GStatus.players[2].isAI = false;
            }
            AdsHost.SetReady(ad);
            AdsHost.Answer = answer;

            Tap(G.settingsButton);
            Tap(G.leaveButton);
            // a skipped ad leaves after its message
            if (answer == ShowResult.Skipped) Assert.True(EngineHost.RunUntil(() => early != null, 2.5f));
            Assert.True(early);
            Assert.Equal(human && ad ? new[] { "rewardedVideo" } : new string[0], AdsHost.Shown);
            Assert.True(EngineHost.RunUntil(Player.OnPreGame, 5));
            GM.isSinglePlayer = true;
            NoError();
        }
    }
}
