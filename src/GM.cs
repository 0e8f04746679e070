using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using GameSparks.Api.Requests;

/// <summary>
/// Static game flow of a match: deal, kingdom pick, turns, tricks, points and the end of the match.
/// The scene components listen to its events; seat 0 is always the local player.
/// </summary>
public static class GM
{
    #region Delegates and Events
    public delegate void StartDealDelegate();
    public static event StartDealDelegate OnStartDeal;
    public delegate void dealCardDelegate(Card _card, int _playerIndex);
    public static event dealCardDelegate OnCardDealed;
    public delegate void refreshHandDelegate(int _playerIndex);
    public static event refreshHandDelegate OnRefreshHand;
    public delegate void cardPlayedDelegate(CardInfo _card, int _playerIndex);
    public static event cardPlayedDelegate OnCardPlayed;
    public delegate void clearCardsDelegate(List<CardInfo> _cards);
    public static event clearCardsDelegate OnClearCards;
    public delegate void endKingdomDelegate();
    public static event endKingdomDelegate OnEndKingdom;
    public delegate void startKingdomDelegate();
    public static event startKingdomDelegate OnStartKingdom;
    public delegate void closeSessionDelegate(bool _isEarly);
    public static event closeSessionDelegate OnCloseSession;
    public delegate void rescanStateDelegate();
    public static event rescanStateDelegate OnRescanState;
    public delegate void readyToPickKingdomDelegate();
    public static event readyToPickKingdomDelegate OnReadyToPickKingdom;
    public delegate void startTurnDelegate();
    public static event startTurnDelegate OnStartTurn;
    public delegate void endOfTurnDelegate(EndTurnWaitType _waitType, int _playerIndex, bool _countPoints);
    public static event endOfTurnDelegate OnEndOfTurn;
    public delegate void doneDealingDelegate();
    public static event doneDealingDelegate OnDoneDealing;
    public delegate void autoPlayDelegate(List<CardInfo> _verified, int _playerIndex);
    public static event autoPlayDelegate OnAutoPlay;
    public delegate void passDelegate(int _playerIndex);
    public static event passDelegate OnPass;
    public delegate void doneGatheringDelegate();
    public static event doneGatheringDelegate OnDoneGathering;
    public delegate void gatherCardsDelegate();
    public static event gatherCardsDelegate OnGatherCards;
    public delegate void clearToPlayerDelegate(int _playerIndex);
    public static event clearToPlayerDelegate OnClearToPlayer;
    public delegate void doubleDownDelegate(CardInfo _card, int _playerIndex);
    public static event doubleDownDelegate OnDoubleDown;
    #endregion

    #region Match Settings
    // set by the match launcher before the Game scene loads
    public static bool isSinglePlayer = true;
    public static bool isTeam = false;
    public static GameType gameType = GameType.None;
    public static bool showFakeNames = false;
    public static string orgUname = "";
    public static string orgPartnerUname = "";
    #endregion

    #region Match State
    public static GameManager gMan;

    public static bool isController = false;
    public static bool autoplay = false;
    public static bool simulate = false;
    public static bool lorvilioRedeal = false;
    public static bool kingdomPlaying = false;
    public static bool isSynced = false;
    public static bool isFocused = true;
    public static bool isPaused = false;
    public static bool firstTime = true;
    public static bool receivedDeal = false;
    public static bool sessionClosed = false;
    public static bool readyToPickKingdom = false;
    public static bool isPickingKingdom = false;
    /// <summary>
    /// True while the trick on the table has not been scored yet.
    /// </summary>
    public static bool countPoints = false;

    public static List<Kingdom> kingdomList = new List<Kingdom>();
    public static int originalKingdomChooserIndex = 0;

    /// <summary>
    /// A resync is done when every hand, the table and every Lorvilio stack have reported.
    /// </summary>
    public static int syncPoints = 0;
    public static int maxSyncPoints = 9;

    // seconds a remote player may take before it is treated as gone
    public static float otherPlayerWaitTimer = 60f;

    // what arrives from the other players
    public static List<NetCardDef>[] handsHolder = new List<NetCardDef>[4] { new List<NetCardDef>(), new List<NetCardDef>(), new List<NetCardDef>(), new List<NetCardDef>() };
    public static List<CardInfo> cardBuffer = new List<CardInfo>();
    public static List<CardInfo> doubledCardBuffer = new List<CardInfo>();
    public static Kingdom receivedKingdom = Kingdom.None;
    public static PlayState waitingState = PlayState.None;
    public static bool[] ddCheckedIn = new bool[4];
    public static bool[] startKingdomCheckedIn = new bool[4];

    // the card offered to the local player to double down, and the dialog that asks
    public static Card ddOffer = null;
    private static DialogController ddDialog = null;
    private static List<CardInfo> ddOffers = new List<CardInfo>();

    private static int handsDoneDealing = 0;

    /// <summary>
    /// The local player's seat.
    /// </summary>
    public static PlayerInfo me
    {
        get { return GStatus.players[0]; }
    }
    #endregion

    #region Setup
    public static void AttachGameManager(GameManager _gMan)
    {
        ResetVars();
        gMan = _gMan;

        // single player has nobody to sync with
        isSynced = isSinglePlayer;
    }

    /// <summary>
    /// Clears the state of a match; the match settings stay.
    /// </summary>
    public static void ResetVars()
    {
        gMan = null;

        isController = false;
        autoplay = false;
        simulate = false;
        lorvilioRedeal = false;
        kingdomPlaying = false;
        isSynced = false;
        isPaused = false;
        firstTime = true;
        receivedDeal = false;
        sessionClosed = false;
        readyToPickKingdom = false;
        isPickingKingdom = false;
        countPoints = false;

        kingdomList.Clear();
        originalKingdomChooserIndex = 0;
        syncPoints = 0;

        for (int i = 0; i < 4; i++)
        {
            handsHolder[i].Clear();
            ddCheckedIn[i] = false;
            startKingdomCheckedIn[i] = false;
        }
        cardBuffer.Clear();
        doubledCardBuffer.Clear();
        receivedKingdom = Kingdom.None;
        waitingState = PlayState.None;

        ddOffer = null;
        ddDialog = null;
        ddOffers.Clear();
        handsDoneDealing = 0;
    }

    /// <summary>
    /// Lets the scene components rebuild themselves from GStatus.
    /// </summary>
    public static void RescanState()
    {
        syncPoints = 0;
        OnRescanState?.Invoke();
    }
    #endregion

    #region Cards
    static Card FindCard(Suit _suit, int _face)
    {
        return CardManager.GetCard(new CardInfo(_suit, _face, false));
    }

    /// <summary>
    /// The live card's info, doubled or not.
    /// </summary>
    public static CardInfo card(Suit _suit, int _face)
    {
        return FindCard(_suit, _face).CI;
    }

    public static void HighlightCard(Suit _suit, int _face, bool _highlight, bool _refresh = true)
    {
        Card c = FindCard(_suit, _face);
        c.isHighlighted.SetValueAndForceNotify(_highlight);

        if (_refresh && c.playerIndex >= 0)
        {
            RefreshHand(c.playerIndex);
        }
    }

    public static void RefreshHand(int _playerIndex)
    {
        OnRefreshHand?.Invoke(_playerIndex);
    }

    /// <summary>
    /// Marks a card of the current player playable or not; only a shown check tints it.
    /// </summary>
    public static void VerifyCard(CardInfo _card, bool _playable, bool _show)
    {
        Card c = FindCard(_card.suit, _card.face);
        c.state = _playable ? CardState.Playable : CardState.NonPlayable;
        c.isWaiting.SetValueAndForceNotify(!_show);
    }
    #endregion

    #region Deal
    public static void StartDeal()
    {
        // no new deal once the match is over or left
        if (sessionClosed || EndOfMatchController.isShowing)
        {
            return;
        }

        handsDoneDealing = 0;
        kingdomPlaying = false;
        for (int i = 0; i < 4; i++)
        {
            GStatus.players[i].hand.Clear();
            ddCheckedIn[i] = false;
        }

        OnStartDeal?.Invoke();
    }

    public static void DealCard(Card _card, int _playerIndex)
    {
        _card.playerIndex = _playerIndex;
        GStatus.players[_playerIndex].hand.Add(_card.CI);

        OnCardDealed?.Invoke(_card, _playerIndex);
    }

    /// <summary>
    /// Each of the four hands reports once its cards are laid out.
    /// </summary>
    public static void DoneDealing()
    {
        handsDoneDealing++;
        if (handsDoneDealing < 4)
        {
            return;
        }
        handsDoneDealing = 0;

        OnDoneDealing?.Invoke();

        // a Lorvilio redeal goes on with the same contract
        if (lorvilioRedeal)
        {
            GStatus.curKingdom.SetValueAndForceNotify(Kingdom.Lorvilio);
        }
    }

    /// <summary>
    /// Deals again for the Lorvilio contract being played.
    /// </summary>
    public static void LorvilioRedeal()
    {
        lorvilioRedeal = true;
        kingdomPlaying = false;

        OnEndKingdom?.Invoke();
    }
    #endregion

    #region Kingdoms
    public static void ClearTurnVals()
    {
        GStatus.curSuit = Suit.None;
        GStatus.leadingPlayerIndex = 0;
        GStatus.pointTotal = 0;
        GStatus.tableCards.Clear();
        GStatus.cardsPlayed.Clear();
        countPoints = false;
    }

    public static void ResetKingdoms()
    {
        GStatus.availableKingdoms.Clear();
        foreach (Kingdom k in kingdomList)
        {
            GStatus.availableKingdoms.Add(k);
        }
    }

    public static void ReadyToPickKingdom()
    {
        if (sessionClosed)
        {
            return;
        }
        OnReadyToPickKingdom?.Invoke();
    }

    public static void StartKingdom()
    {
        lorvilioRedeal = false;
        kingdomPlaying = true;

        OnStartKingdom?.Invoke();
    }

    /// <summary>
    /// Ends the contract. When no kingdom remains the match ends instead of a new deal.
    /// </summary>
    public static void EndKingdom(bool _countKingdom)
    {
        kingdomPlaying = false;
        countPoints = false;
        waitingState = PlayState.None;

        GStatus.curKingdom.Value = Kingdom.None;

        // a chooser who has used every kingdom makes way for the next
        if (GStatus.availableKingdoms.Count == 0)
        {
            GStatus.newKingdomChooser = true;
        }

        bool matchOver = _countKingdom && GStatus.remainingKingdoms.Value == 0;
        if (matchOver)
        {
            if (EndOfMatchController.isShowing)
            {
                return;
            }
            EndOfMatchController.isShowing = true;
        }

        OnEndKingdom?.Invoke();

        if (matchOver)
        {
            ShowFinalStandings();
        }
    }

    static void ShowFinalStandings()
    {
        string msg = "Final standings\n";
        // the local player's line (a team match: its team's)
        int place;

        if (isTeam)
        {
            int teamA = GStatus.players[0].score.Value + GStatus.players[2].score.Value;
            int teamB = GStatus.players[1].score.Value + GStatus.players[3].score.Value;
            string a = StandingName(0) + " & " + StandingName(2) + ": " + teamA;
            string b = StandingName(1) + " & " + StandingName(3) + ": " + teamB;
            msg += teamA >= teamB ? ("1. " + a + "\n2. " + b) : ("1. " + b + "\n2. " + a);
            place = teamA >= teamB ? 1 : 2;
        }
        else
        {
            // highest score first; ties keep seat order
            List<PlayerInfo> sorted = GStatus.players.OrderByDescending(p => p.score.Value).ToList();
            place = sorted.IndexOf(me) + 1;

            for (int i = 0; i < sorted.Count; i++)
            {
                msg += (i + 1) + ". " + StandingName(sorted[i].playerIndex) + ": " + sorted[i].score.Value + (i < sorted.Count - 1 ? "\n" : "");
            }
        }

        Debug.Log(msg);

        gMan.okDialog.gameObject.SetActive(true);
        gMan.okDialog.ShowMessage(msg, 5, () => ShowRewards(place));
    }

    /// <summary>
    /// After the standings a logged-in user gets the match's rewards once, 10 x (5 - place) coins
    /// and as much experience, and leaves from the rewards dialog; a guest leaves.
    /// </summary>
    static void ShowRewards(int _place)
    {
        // the match was left while the standings showed
        if (sessionClosed || gMan == null)
        {
            return;
        }

        if (BGM.username.Value == "")
        {
            LeaveMatch();
            return;
        }

        RewardsDialogController rewards = UnityEngine.Object.FindObjectOfType<RewardsDialogController>();
        int added = 10 * (5 - _place);
        rewards.ShowDialog(added, added, BGM.expPoints.Value + added, BGM.maxExp, rewards.crownImage.sprite);
    }

    // the local player reads its own line as "You"
    static string StandingName(int _playerIndex)
    {
        return _playerIndex == 0 ? "You" : GStatus.players[_playerIndex].name.Value;
    }
    #endregion

    #region Double Down
    /// <summary>
    /// Complex: AI seats never double; the local player is asked about each queen and the king of
    /// hearts it holds, then checks in.
    /// </summary>
    public static void PickDoubleDown()
    {
        waitingState = PlayState.DoublingDown;

        for (int i = 0; i < 4; i++)
        {
            if (GStatus.players[i].isAI)
            {
                ddCheckedIn[i] = true;
            }
        }

        ddOffers.Clear();
        ddDialog = UnityEngine.Object.FindObjectOfType<DialogController>();

        if (!me.isAI && !simulate && ddDialog != null)
        {
            ddOffers.AddRange(me.hand.FindAll(c => c.face == 12 || (c.suit == Suit.Hearts && c.face == 13)));
        }

        OfferNextDoubleDown();
    }

    static void OfferNextDoubleDown()
    {
        if (sessionClosed)
        {
            return;
        }

        if (ddOffers.Count == 0)
        {
            ddOffer = null;
            ddCheckedIn[0] = true;

            if (!isSinglePlayer)
            {
                NM.SendStringPacket(MsgType.DoubleDownCheckIn, BGM.userID.Value);
            }

            WaitForDD();
            return;
        }

        CardInfo ci = ddOffers[0];
        ddOffers.RemoveAt(0);

        ddOffer = FindCard(ci.suit, ci.face);
        ddOffer.isHighlighted.SetValueAndForceNotify(true);
        RefreshHand(0);

        string faceName = ci.face == 13 ? "king" : "queen";
        ddDialog.Show("Double down the " + faceName + " of " + ci.suit.ToString().ToLower() + "?", () => AnswerDoubleDown(true), () => AnswerDoubleDown(false));
    }

    /// <summary>
    /// The local player's answer for the card on offer.
    /// </summary>
    public static void AnswerDoubleDown(bool _double)
    {
        Card c = ddOffer;
        if (c == null)
        {
            return;
        }
        ddOffer = null;

        if (ddDialog != null && ddDialog.content.activeSelf)
        {
            ddDialog.content.SetActive(false);
        }

        c.isHighlighted.SetValueAndForceNotify(false);

        if (_double)
        {
            DoubleCard(c);
        }
        RefreshHand(0);

        // the next question once the dialog has closed
        Observable.Timer(TimeSpan.FromSeconds(0.25)).Subscribe(_ => OfferNextDoubleDown());
    }

    static void DoubleCard(Card _card)
    {
        _card.isDoubled.SetValueAndForceNotify(true);

        if (_card.playerIndex < 0)
        {
            return;
        }

        List<CardInfo> hand = GStatus.players[_card.playerIndex].hand;
        int idx = hand.FindIndex(h => h == _card.CI);
        if (idx >= 0)
        {
            hand[idx] = _card.CI;
        }

        OnDoubleDown?.Invoke(_card.CI, _card.playerIndex);
    }

    /// <summary>
    /// Waits until every seat has checked in its double downs, then starts the first turn.
    /// </summary>
    public static void WaitForDD()
    {
        waitingState = PlayState.DoublingDown;

        gMan.StartCoroutine(WaitForDDCheckIns());
    }

    static IEnumerator WaitForDDCheckIns()
    {
        while (!(ddCheckedIn[0] && ddCheckedIn[1] && ddCheckedIn[2] && ddCheckedIn[3]))
        {
            ApplyDoubledCards();
            yield return new WaitForSeconds(0.1f);
        }

        ApplyDoubledCards();
        waitingState = PlayState.None;
        StartTurn();
    }

    // the other players' doubled cards
    static void ApplyDoubledCards()
    {
        foreach (CardInfo ci in new List<CardInfo>(doubledCardBuffer))
        {
            Card c = FindCard(ci.suit, ci.face);
            if (!c.isDoubled.Value)
            {
                DoubleCard(c);
            }
        }
        doubledCardBuffer.Clear();
    }
    #endregion

    #region Turns
    public static void StartTurn()
    {
        if (sessionClosed)
        {
            return;
        }
        OnStartTurn?.Invoke();
    }

    public static void AutoPlayCard(List<CardInfo> _verified, int _playerIndex)
    {
        OnAutoPlay?.Invoke(_verified, _playerIndex);
    }

    public static void Pass(int _playerIndex)
    {
        OnPass?.Invoke(_playerIndex);
    }

    /// <summary>
    /// The card leaves its seat's hand for the played cards and the trick. A card that is no longer
    /// in the hand is not played twice.
    /// </summary>
    public static void PlayCard(Card _card)
    {
        if (sessionClosed)
        {
            return;
        }

        int seat = _card.playerIndex;
        CardInfo ci = _card.CI;
        List<CardInfo> hand = GStatus.players[seat].hand;
        hand.Remove(ci);
        GStatus.cardsPlayed.Add(ci);

        _card.state = CardState.Playing;
        _card.expandRaise = false;

        // the rest of the hand waits for its next turn
        foreach (Card c in CardManager.instance.cardList.FindAll(ca => ca.playerIndex == seat && hand.Exists(h => h == ca.CI)))
        {
            c.state = CardState.Waiting;
        }

        if (GStatus.curKingdom.Value != Kingdom.Lorvilio)
        {
            GStatus.tableCards.Add(ci);
            countPoints = true;
            MarkHighCard();
        }

        StopHiddenTimer(seat);

        OnCardPlayed?.Invoke(ci, seat);
    }

    // the card winning the trick so far shows as the high card
    static void MarkHighCard()
    {
        if (GStatus.tableCards.Count == 0)
        {
            return;
        }

        Suit led = GStatus.curSuit != Suit.None ? GStatus.curSuit : GStatus.tableCards[0].suit;
        CardInfo high = GStatus.tableCards[0];
        foreach (CardInfo c in GStatus.tableCards)
        {
            if (c.suit == led && (high.suit != led || c.face > high.face))
            {
                high = c;
            }
        }

        foreach (CardInfo c in GStatus.tableCards)
        {
            Card live = FindCard(c.suit, c.face);
            if (live.isHighCard.Value != (c == high))
            {
                live.isHighCard.SetValueAndForceNotify(c == high);
            }
        }
    }

    public static void EndTurn(EndTurnWaitType _waitType, int _playerIndex, bool _countPoints)
    {
        OnEndOfTurn?.Invoke(_waitType, _playerIndex, _countPoints);
    }

    public static void GatherCards()
    {
        if (sessionClosed)
        {
            return;
        }
        OnGatherCards?.Invoke();
    }

    public static void DoneGathering()
    {
        OnDoneGathering?.Invoke();
    }

    /// <summary>
    /// Adds to the table score and the match score of the seat.
    /// </summary>
    public static void AddPoints(int _playerIndex, int _points)
    {
        PlayerInfo p = GStatus.players[_playerIndex];
        p.tableScore.Value += _points;
        p.score.Value += _points;
    }
    #endregion

    #region Other Players
    /// <summary>
    /// Starts the seat's hidden timer; a remote player who runs out is reported as gone.
    /// </summary>
    public static void StartHiddenTimer(string _msg, int _playerIndex)
    {
        HiddenTimerController t = FindHiddenTimer(_playerIndex);
        if (t == null)
        {
            return;
        }

        if (t.isRunning)
        {
            t.StopTimer();
        }

        t.StartTimer((bool _ranOut) =>
        {
            if (_ranOut && _playerIndex != 0 && !GStatus.players[_playerIndex].isAI && gMan != null)
            {
                Debug.LogError("Player #" + _playerIndex + " ran out of time " + _msg);
                gMan.PlayerHasDisconnected(_playerIndex);
            }
        });
    }

    static void StopHiddenTimer(int _playerIndex)
    {
        HiddenTimerController t = FindHiddenTimer(_playerIndex);
        if (t != null && t.isRunning)
        {
            t.StopTimer();
        }
    }

    static HiddenTimerController FindHiddenTimer(int _playerIndex)
    {
        if (gMan == null || gMan.hiddenTimers == null)
        {
            return null;
        }
        return Array.Find(gMan.hiddenTimers, h => h != null && h.playerIndex == _playerIndex);
    }
    #endregion

    #region Leave
    /// <summary>
    /// Closes the session, leaves the realtime session and match when networked, and goes back to the
    /// PreGame scene.
    /// </summary>
    public static void LeaveMatch()
    {
        if (sessionClosed)
        {
            return;
        }
        sessionClosed = true;

        OnCloseSession?.Invoke(!EndOfMatchController.isShowing);

        if (!isSinglePlayer)
        {
            NM.SendStringPacket(MsgType.LeaveMatch, BGM.userID.Value);
            new LogEventRequest_LeaveMatch().Set_MATCHID(NM.matchConfig.matchID).Send((response) => { });

            // give the leave packet time to go out
            Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(_ => RTSessionManager.CloseSession());
        }

        NM.matchConfig.Reset();

        Initiate.Fade("PreGame", Color.black, 2f);
    }
    #endregion
}
