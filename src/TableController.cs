/*
 * Places cards played outside Lorvilio on four seat anchors and sweeps them to a player's side
 * when a trick is cleared. In Lorvilio it leaves placement to the suit stacks and only ends the
 * turn. StartTurn runs each turn. It marks every card in the current hand as playable or not
 * through GM.VerifyCard, then ends the turn, passes, autoplays, or starts a timer or a poll for a
 * remote card. CardPlayed stops the timer and calls GM.EndTurn. ReSync rebuilds the table from
 * GStatus.tableCards, and numCardsPlayed orders the anchors so the latest card draws on top.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using UniRx;

/// <summary>
/// Drives the shared play area: lays played cards on the four seat anchors, and in Lorvilio hands cards
/// to the per-suit stacks instead.
/// </summary>
public class TableController : MonoBehaviour
{
    public TimerController timer;
    /// <summary>
    /// StartTurn indexes this array by (int)Suit, and CountFullStacks reads its first four slots.
    /// </summary>
    public LorvilioStackController[] stacks;
    public EndTurnWaitType curEndOfTurnWaitType = EndTurnWaitType.NormalSpeed;
    /// <summary>
    /// Per-seat targets for OnClearToPlayer, indexed by player index. The array is static, so all
    /// instances share it.
    /// </summary>
    public static Vector3[] playerClearPositions = new Vector3[4];

    /// <summary>
    /// One anchor per seat, indexed by player index 0 to 3. A played card becomes a child of its
    /// seat's anchor.
    /// </summary>
    public Transform[] cardPositions;
    private int fullStacks;
    /// <summary>
    /// The next sibling index given to an anchor when a card lands on it. It grows with each play
    /// and resets only in ReSync.
    /// </summary>
    private int numCardsPlayed;
    private List<IDisposable> subscriberList;
    private Coroutine cardWaitCoroutine;

    public RectTransform gameCanvas;

    void Awake()
    {
        fullStacks = 0;
        subscriberList = new List<IDisposable>();
        cardWaitCoroutine = null;
    }

    void Start()
    {

    }

    void ProcessFullStack()
    {
        fullStacks++;
    }



    void OnEnable()
    {
        GM.OnStartTurn += StartTurn;
        GM.OnEndKingdom += EndKingdom;
        GM.OnCardPlayed += CardPlayed;
        GM.OnClearToPlayer += OnClearToPlayer;
        GM.OnCloseSession += CloseSession;
        NM.OnUnSync += UnSync;
        GM.OnRescanState += ReSync;
    }

    void OnDisable()
    {
        GM.OnStartTurn -= StartTurn;
        GM.OnEndKingdom -= EndKingdom;
        GM.OnCardPlayed -= CardPlayed;
        GM.OnClearToPlayer -= OnClearToPlayer;
        GM.OnCloseSession -= CloseSession;
        NM.OnUnSync -= UnSync;
        GM.OnRescanState -= ReSync;

        // Disposes every subscription collected in subscriberList when the table is disabled.
        foreach (var sub in subscriberList)
        {
            sub.Dispose();
        }
    }

    void UnSync()
    {
        // Stops pending coroutines on NM's unsync event, including a WaitForCardPlay poll.
        StopAllCoroutines();
    }

    // re-synchronize the table component with the game state
    void ReSync()
    {
        // The counters restart so the rebuilt anchors take sibling indices from 0 upward.
        numCardsPlayed = 0;
        fullStacks = 0;

        // Lorvilio cards live on the stacks, which rebuild themselves on the same event, so only the
        // other modes need rebuilding here.
        if (GStatus.curKingdom.Value != Kingdom.Lorvilio)
        {
            // remove cards from the table
            foreach (Card c in CardManager.instance.cardList.FindAll(_c => _c.state == CardState.Playing || _c.state == CardState.Played))
            {
                // Tweens and card coroutines are stopped before hiding, so no running movement
                // keeps driving a card that is being reset.
                iTween.Stop(c.transform.gameObject);
                c.controller.StopAllCoroutines();

                c.transform.gameObject.SetActive(false);
                c.transform.parent = null;
            }

            // Each recorded table card is snapped onto its owner's anchor in recorded order, with
            // no animation. The last recorded card's anchor ends up last among its siblings and
            // draws on top.
            foreach (CardInfo ci in GStatus.tableCards)
            {
                var card = CardManager.instance.cardList.Find(_c => _c.suit == ci.suit && _c.face == ci.face);

                if (card.playerIndex == 2)
                {
                    card.transform.localRotation *= Quaternion.Euler(0, 0, 180.0f);
                }

                cardPositions[card.playerIndex].SetSiblingIndex(numCardsPlayed++);
                card.transform.SetParent(cardPositions[card.playerIndex]);

                card.isFlipped.SetValueAndForceNotify(false);
                card.state = CardState.Played;

                card.transform.localPosition = Vector3.zero;
                card.transform.localRotation = Quaternion.identity;
                card.transform.localScale = Vector3.one;

                card.transform.gameObject.SetActive(true);
            }
        }

        Debug.LogError("**********  Synchronized Table");
        GM.syncPoints++;
    }

    private void CloseSession(bool _isEarly)
    {
        gameObject.SetActive(false);
        // Stopping coroutines ends any WaitForCardPlay poll along with the session.
        StopAllCoroutines();
    }

    // end the kingdom
    void EndKingdom()
    {
        // Halts any coroutine this table is running. numCardsPlayed keeps its value.
        StopAllCoroutines();
        fullStacks = 0;
    }

    // clear the cards on the table to the given player
    void OnClearToPlayer(int _playerIndex)
    {
        List<CardController> cardList = new List<CardController>();

        // Takes at most one CardController per anchor, the first one GetComponentInChildren finds,
        // across the four seats.
        for (int i = 0; i < 4; i++)
        {
            if (cardPositions[i].gameObject.GetComponentInChildren<CardController>() != null)
            {
                cardList.Add(cardPositions[i].gameObject.GetComponentInChildren<CardController>());
            }
        }

        foreach (var c in cardList)
        {
            // Reparenting to the card manager detaches each card from its anchor, so the next
            // round starts with empty anchors.
            c.transform.SetParent(CardManager.instance.transform);
            c.info.isFlipped.SetValueAndForceNotify(false);
            c.info.state = CardState.Clearing;
            c.ClearToPlayer(playerClearPositions[_playerIndex]);
        }

        // The recorded table cards are cleared too, so a later ReSync does not put them back.
        GStatus.tableCards.Clear();
    }

    // display the given card on the table
    void CardPlayed(CardInfo _card, int _playerIndex)
    {
        // Any play ends the running turn timer, whichever seat made it.
        timer.StopTimer();

        if (_playerIndex == 0 && cardWaitCoroutine != null)
        {
            StopCoroutine(cardWaitCoroutine);
        }

        // In Lorvilio, LorvilioStackController places the card on its suit stack, so this only ends the
        // turn.
        if (GStatus.curKingdom.Value == Kingdom.Lorvilio)
        {
            GM.EndTurn(curEndOfTurnWaitType, GStatus.curPlayer.Value.playerIndex, true);
            return;
        }

        // Looks up the scene Card by matching suit and face.
        Card c = CardManager.instance.cardList.Find(ca => ((ca.suit == _card.suit) && (ca.face == _card.face)));

        if (_playerIndex == 2)
        {
            c.transform.localRotation *= Quaternion.Euler(0, 0, 180.0f);
        }

        // The anchor moves to the next sibling index, so this card draws over earlier plays.
        cardPositions[_playerIndex].SetSiblingIndex(numCardsPlayed++);
        c.transform.SetParent(cardPositions[_playerIndex]);
        c.isFlipped.SetValueAndForceNotify(false);
        c.state = CardState.Playing;
        c.controller.MoveCard(Vector3.zero, default(Quaternion), Vector3.one, CardDonePlaying);

        // The turn ends for GStatus.curPlayer, with the wait type StartTurn chose.
        GM.EndTurn(curEndOfTurnWaitType, GStatus.curPlayer.Value.playerIndex, true);
    }

    void CardDonePlaying(Card _c)
    {
        _c.state = CardState.Played;
    }

    void CardDoneClearing(Card _c)
    {
        _c.state = CardState.Cleared;
    }

    /// <summary>
    /// Counts full stacks among stacks 0 to 3. The locked-game checks in StartTurn require at least
    /// three full stacks and all four face-14 cards played.
    /// </summary>
    int CountFullStacks()
    {
        int fullStacksCount = 0;

        for (int i = 0; i < 4; i++)
        {
            if (stacks[i].stackFull.Value)
            {
                fullStacksCount++;
            }
        }

        return fullStacksCount;
    }

    // start a new turn for the current player
    void StartTurn()
    {
        // Does nothing while GM is unsynced.
        if (GM.isSynced)
        {
            bool cardPlayable = false;
            bool isAI = GM.autoplay;
            bool auto = false;

            // isAI marks a turn that is played automatically. It is forced when the game is locked
            // or the current hand holds a single card. auto is always false here.
            isAI = (CountFullStacks() >= 3 && GStatus.cardsPlayed.FindAll(_ca => _ca.face == 14).Count == 4) || (GStatus.curPlayer.Value.hand.Count == 1) || auto;

            if (GStatus.curKingdom.Value == Kingdom.Lorvilio)
            {

                if (GM.isTeam)
                {
                    // In team play, seats 0 and 2 form one side and seats 1 and 3 the other. Once
                    // either side has no cards left, turns are autoplayed.
                    int totalACards = GStatus.players[0].hand.Count + GStatus.players[2].hand.Count;
                    int totalBCards = GStatus.players[1].hand.Count + GStatus.players[3].hand.Count;
                    if (totalACards == 0 || totalBCards == 0)
                    {
                        isAI = true;
                    }
                }

                // Also autoplays when no other seat holds a card. Example: seat 1 is to play and
                // seats 0, 2 and 3 hold 0 cards, so totalCount is 0.
                int totalCount = 0;
                for (int i = 0; i < 4; i++)
                {
                    if (i != GStatus.curPlayer.Value.playerIndex)
                    {
                        totalCount += GStatus.players[i].hand.Count;
                    }
                }

                if (totalCount == 0)
                {
                    isAI = true;
                }

            }

            // determine if a play can be made for the given kingdom

            List<CardInfo> verified = new List<CardInfo>();

            // An empty hand ends the turn at once, before any card is checked.
            if (GStatus.curPlayer.Value.hand.Count == 0)
            {
                GM.EndTurn(EndTurnWaitType.Immediate, GStatus.curPlayer.Value.playerIndex, true);
                return;
            }


            bool noSuit = true;

            if (GStatus.curKingdom.Value != Kingdom.Lorvilio)
            {
                // noSuit is true when no suit is led or the player holds none of the led suit, and
                // then every card is verified. In Lorvilio it stays true and goes unused.
                noSuit = GStatus.curSuit != Suit.None ? !GStatus.curPlayer.Value.hand.Exists(c => c.suit == GStatus.curSuit) : true;
            }

            foreach (CardInfo ci in GStatus.curPlayer.Value.hand)
            {
                if (GStatus.curKingdom.Value == Kingdom.Lorvilio)
                {
                    // Example: a stack holding 9 to 12 has minFace 9 and maxFace 12, so the 8 and
                    // 13 of that suit are playable, and so is any jack.
                    int face = ci.face;
                    // A Lorvilio card is playable when it extends its suit's stack by one below or
                    // above, or is a jack (11), which starts a stack. An empty stack has min 0 and
                    // max 0, so only the jack fits there.
                    if (face == stacks[(int)ci.suit].minFace - 1 || face == stacks[(int)ci.suit].maxFace + 1 || (face == 11))
                    {
                        if (cardPlayable == false)
                        {
                            cardPlayable = true;
                        }

                        // The third argument is true only for a human turn outside simulation.
                        // verified collects the cards AutoPlayCard may choose from.
                        GM.VerifyCard(ci, true, !isAI && !GM.simulate);
                        verified.Add(ci);
                    }
                    else
                    {
                        GM.VerifyCard(ci, false, !isAI && !GM.simulate);
                    }
                }
                else
                {
                    if (noSuit)
                    {
                        cardPlayable = true;
                        GM.VerifyCard(ci, true, !isAI && !GM.simulate);
                        verified.Add(ci);
                    }
                    else
                    {
                        // Holding the led suit means the player can always play, but only cards of
                        // that suit are verified.
                        cardPlayable = true;

                        if (ci.suit == GStatus.curSuit)
                        {
                            GM.VerifyCard(ci, true, !isAI && !GM.simulate);
                            verified.Add(ci);
                        }
                        else
                        {
                            GM.VerifyCard(ci, false, !isAI && !GM.simulate);
                        }
                    }
                }
            }

            // CardPlayed passes this wait type on to GM.EndTurn.
            if (isAI)
            {
                curEndOfTurnWaitType = EndTurnWaitType.Autoplay;
            }
            else
            {
                curEndOfTurnWaitType = EndTurnWaitType.NormalSpeed;
            }

            if (!cardPlayable && GStatus.curKingdom.Value != Kingdom.Lorvilio)
            {
                GM.EndTurn(EndTurnWaitType.Immediate, GStatus.curPlayer.Value.playerIndex, true);
            }

            if (GStatus.curKingdom.Value == Kingdom.Lorvilio && !cardPlayable)
            {
                // With no move in Lorvilio, the turn ends silently only when the game is locked or
                // simulated; otherwise it counts as a pass.
                if (CountFullStacks() >= 3 && GStatus.cardsPlayed.FindAll(_ca => _ca.face == 14).Count == 4 || GM.simulate)
                {
                    GM.EndTurn(EndTurnWaitType.Immediate, GStatus.curPlayer.Value.playerIndex, true);
                }
                else
                {
                    GM.Pass(GStatus.curPlayer.Value.playerIndex);
                }

                return;
            }

            // auto playing
            if (GM.isController)
            {
                // On the controlling client, AI seats, forced autoplay and simulation all play
                // from verified at once.
                if (GStatus.curPlayer.Value.isAI || isAI || GM.simulate)
                {
                    GM.AutoPlayCard(verified, GStatus.curPlayer.Value.playerIndex);
                    return;
                }
            }

            // On other clients only a forced autoplay is played here. An AI seat falls through to
            // the checks below.
            if (isAI)
            {
                GM.AutoPlayCard(verified, GStatus.curPlayer.Value.playerIndex);
                return;
            }

            // A seat other than 0 in a multiplayer game without autoplay shows the 30-second
            // opponent timer and polls GM.cardBuffer for its card. Any other case gets the local
            // timer, which autoplays on expiry. StartTimer does nothing in single player.
            if (GStatus.curPlayer.Value.playerIndex != 0 && !GM.isSinglePlayer && !GM.autoplay)
            {
                // wait for the other player's card before continuing
                timer.StartOtherTimer();
                GM.StartHiddenTimer("", GStatus.curPlayer.Value.playerIndex);
                GM.waitingState = PlayState.Playing;
                StartCoroutine(WaitForCardPlay(GStatus.curPlayer.Value.playerIndex));
            }
            else
            {
                // wait for a card selection until max time given
                timer.StartTimer(() => { GM.AutoPlayCard(verified, GStatus.curPlayer.Value.playerIndex); });
            }
        }
    }

    /// <summary>
    /// Polls the clock every 0.1 seconds until _endTime has passed, then runs _actionAfter if one
    /// was given.
    /// </summary>
    System.Collections.IEnumerator WaitForCardSelectionHuman(DateTime _endTime, Action _actionAfter)
    {
        while (DateTime.Now <= _endTime)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (_actionAfter != null)
        {
            _actionAfter();
        }
    }

    // wait for a play from the given player
    System.Collections.IEnumerator WaitForCardPlay(int _playerIndex)
    {
        // First waits for anything to appear in GM.cardBuffer, then for a buffered card that the
        // given player holds. Buffered cards belonging to other seats stay in place.
        while (GM.cardBuffer.Count == 0)
        {
            yield return new WaitForSeconds(0.1f);
        }

        while (!GM.cardBuffer.Exists(ca => GStatus.players[_playerIndex].hand.Exists(car => car.suit == ca.suit && car.face == ca.face)))
        {
            yield return new WaitForSeconds(0.1f);
        }

        GM.waitingState = PlayState.None;
        // StartTurn passes the current seat, so this lookup and the wait above refer to the same
        // hand while the current player is unchanged. Every buffered copy of the card is removed
        // before it is played.
        CardInfo ci = GM.cardBuffer.Find(ca => GStatus.curPlayer.Value.hand.Exists(car => car.suit == ca.suit && car.face == ca.face));
        GM.cardBuffer.RemoveAll(c => (c.suit == ci.suit) && (c.face == ci.face));
        GM.PlayCard(CardManager.instance.cardList.Find(c => (c.suit == ci.suit) && (c.face == ci.face)));
    }
}
