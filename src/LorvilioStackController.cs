/*
 * Keeps one suit's played cards as a list sorted by face under this object, and animates them into
 * a column around the jack. Game events drive it. CardPlayed adds a card of this suit through
 * AddCard, ReSync rebuilds the list from the recorded plays, CardsCleared drops entries and
 * EndKingdom resets everything. minFace and maxFace hold the stack's lowest and highest faces, and
 * TableController reads them to decide which cards are playable. Every add after the first calls
 * ReArrange, which re-sorts the list and recomputes each card's position and draw order from
 * scratch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

/// <summary>
/// One suit's Lorvilio pile built outward from the jack: lower faces go below it, higher faces above.
/// It is full at 13 cards.
/// </summary>
public class LorvilioStackController : MonoBehaviour
{
    /// <summary>
    /// Compared against each played card's suit. TableController also indexes its stacks array by
    /// (int)Suit, so each stack's suit must match its slot.
    /// </summary>
    public Suit stackSuit;
    /// <summary>
    /// Both bounds stay 0 while the stack is empty, and the first added card sets both to 11. They
    /// are floats, but they are compared against integer faces.
    /// </summary>
    public float minFace = 0;
    public float maxFace = 0;
    /// <summary>
    /// Units for ReArrange's y offsets. The low side starts expandedSeparation below the origin
    /// when there are no high cards, or shrunkSeparation below when there are, and each further
    /// card steps by shrunkSeparation.
    /// </summary>
    public float expandedSeparation = 0;
    public float shrunkSeparation = 0;
    /// <summary>
    /// Forced to true when the 13th card is added, and read by TableController through
    /// stackFull.Value.
    /// </summary>
    public BoolReactiveProperty stackFull;

    private List<Card> cards;

    void Awake()
    {
        // Created here, so it replaces any instance assigned before Awake.
        stackFull = new BoolReactiveProperty(false);
        cards = new List<Card>();
        minFace = maxFace = 0;
    }

    void OnEnable()
    {
        GM.OnCardPlayed += CardPlayed;
        GM.OnClearCards += CardsCleared;
        GM.OnEndKingdom += EndKingdom;
        GM.OnRescanState += ReSync;
    }

    void OnDisable()
    {
        GM.OnCardPlayed -= CardPlayed;
        GM.OnClearCards -= CardsCleared;
        GM.OnEndKingdom -= EndKingdom;
        GM.OnRescanState -= ReSync;
    }

    void EndKingdom()
    {
        // Resets the list, the bounds and the flag, but leaves the card objects where they are.
        cards.Clear();
        minFace = maxFace = 0;
        stackFull.Value = false;
    }

    void ReSync()
    {
        // Only Lorvilio keeps cards on the stacks. In other kingdoms the list is left alone, but
        // the log and the sync count below still run.
        if (GStatus.curKingdom.Value == Kingdom.Lorvilio)
        {
            // Every current card is detached and hidden, and the list and bounds are reset, so
            // replaying AddCard below starts from an empty stack.
            foreach (Card c in cards)
            {
                c.transform.parent = null;
                c.transform.gameObject.SetActive(false);
            }
            cards.Clear();
            minFace = maxFace = 0;
            stackFull.Value = false;

            // Replays this suit's recorded plays in recorded order. The first replayed card takes
            // AddCard's first-card path, and each later one goes through ReArrange.
            foreach (CardInfo c in GStatus.cardsPlayed.FindAll(_c => _c.suit == stackSuit))
            {
                // refetch card object from recorded card
                Card card = CardManager.instance.cardList.Find(_car => ((_car.suit == c.suit) && (_car.face == c.face)));

                AddCard(card);
            }
        }

        Debug.LogError($"**********  Synchronized stack ==> {stackSuit}");
        // Counts one finished resync step on GM.
        GM.syncPoints++;
    }

    // clear out cards that are being cleared by the gameserver
    void CardsCleared(List<CardInfo> _cards)
    {
        // Matches entries by equality on CI and removes only list entries. minFace, maxFace and
        // stackFull keep their values, and the card objects stay parented here.
        foreach (var ci in _cards)
        {
            if (cards.Exists(ca => ca.CI == ci))
            {
                Card c = cards.Find(ca => ca.CI == ci);
                cards.Remove(c);
            }
        }
    }

    void CardPlayed(CardInfo _card, int _playerIndex)
    {
        // A higher sibling index draws later. Moving the receiving stack to index 3 and the others
        // to 0 draws this stack over the rest. This runs in every kingdom.
        if (_card.suit == stackSuit)
        {
            transform.SetSiblingIndex(3);
        }
        else
        {
            transform.SetSiblingIndex(0);
        }

        // If GetCard returns null the play is ignored here.
        if ((_card.suit == stackSuit) && (CardManager.GetCard(_card) != null) && GStatus.curKingdom.Value == Kingdom.Lorvilio)
        {
            AddCard(CardManager.GetCard(_card));
        }
    }

    public void AddCard(Card _card)
    {
        // Seat 2 cards get an extra 180-degree turn about z, applied on top of their current local
        // rotation.
        if (_card.playerIndex == 2)
        {
            _card.transform.localRotation *= Quaternion.Euler(0, 0, 180.0f);
        }

        _card.transform.SetParent(this.transform);

        // When unsynced, the card is snapped to the origin, reset and shown instead of waiting on
        // an animation. Its state is set back to Playing a few lines below.
        if (!GM.isSynced)
        {
            Debug.LogError("We're NOT synced");

            _card.state = CardState.Played;
            _card.transform.position = Vector3.zero;
            _card.transform.rotation = new Quaternion();
            _card.transform.localScale = Vector3.one;
            _card.transform.gameObject.SetActive(true);
        }


        cards.Add(_card);
        _card.isFlipped.SetValueAndForceNotify(false);

        // The equality check fires on the add that brings the count to exactly 13.
        if (cards.Count == 13)
        {
            stackFull.SetValueAndForceNotify(true);
        }

        _card.state = CardState.Playing;

        // The first card sits at the stack origin and sets both bounds to 11, so it is treated as
        // the jack. A single card needs no ReArrange.
        if (cards.Count == 1)
        {
            if (!GM.isSynced)
            {
                Debug.LogError("We're NOT synced part 2");
                _card.state = CardState.Played;
                _card.transform.position = Vector3.zero;
                _card.transform.rotation = new Quaternion();
                _card.transform.localScale = Vector3.one;
            }

            _card.controller.MoveCard(Vector3.zero, default(Quaternion), Vector3.one, CardDonePlaying);
            minFace = maxFace = 11;
        }
        else
        {
            ReArrange();
        }
    }

    /// <summary>
    /// Sorts ascending by face, so cards[0] is the lowest card and the last entry the highest.
    /// </summary>
    static int CardListSort(Card a, Card b)
    {
        return a.face.CompareTo(b.face);
    }

    void CardDonePlaying(Card _c)
    {
        // Runs when MoveCard finishes and marks the card as settled.
        _c.state = CardState.Played;
    }

    void ReArrange()
    {
        // Set when a 2 is present. The low side is then laid out by the block at the end instead
        // of the stepping loop.
        bool first = false;

        // Sorting first lets the two ends of the list widen minFace and maxFace.
        cards.Sort(CardListSort);

        if (cards[0].face < minFace)
        {
            minFace = cards[0].face;
        }

        if (cards[cards.Count - 1].face > maxFace)
        {
            maxFace = cards[cards.Count - 1].face;
        }


        // Reverses draw order: the highest face gets sibling index 0 and the lowest face the last
        // index, so lower cards draw over higher ones. For example, faces 9, 10, 11 and 12 get
        // indices 3, 2, 1 and 0.
        for (int i = 0; i < cards.Count; i++)
        {
            cards[cards.Count - 1 - i].transform.SetSiblingIndex(i);
        }

        float yPos = 0;

        // The low side's start is 0 if face 14 is present, -shrunkSeparation if any card above 11
        // is present, and -expandedSeparation otherwise.
        if (cards.Exists(c => c.face < 11))
        {
            if (cards.Exists(ca => ca.face == 14))
            {
                yPos = 0;
            }
            else
            {
                if (cards.Exists(ca => ca.face > 11))
                {
                    yPos = -shrunkSeparation;
                }
                else
                {
                    yPos = -expandedSeparation;
                }
            }

            // check for 2
            if (cards[0].face == 2)
            {
                first = true;
            }
            else
            {
                // Walks the low cards from the highest down and moves each next one
                // shrunkSeparation further down. When face 14 is present, all low cards share the
                // start. Example with only 9, 10 and 11, where E is expandedSeparation and S is
                // shrunkSeparation: 10 goes to -E and 9 to -E-S.
                for (int i = cards.FindAll(c => c.face < 11).Count - 1; i >= 0; i--)
                {
                    var controller = cards.FindAll(c => c.face < 11)[i].controller;

                    var pos = new Vector3(0.0f, yPos, 0.0f);

                    if (!cards.Exists(ca => ca.face == 14))
                    {
                        yPos -= shrunkSeparation;
                    }

                    controller.MoveCard(pos, default(Quaternion), Vector3.one, CardDonePlaying);
                }
            }
        }

        if (cards.Exists(c => c.face > 11))
        {
            yPos = expandedSeparation;

            // With face 14 on top, every card, the jack and the low side included, collapses onto
            // the origin.
            if (cards[cards.Count - 1].face == 14)
            {
                foreach (var c in cards)
                {
                    c.controller.MoveCard(Vector3.zero, default(Quaternion), Vector3.one, CardDonePlaying);
                }
            }
            else
            {
                if (cards.FindAll(c => c.face > 11).Count == 1)
                {
                    //for the first set with a single card, move the card immediately above the stack
                    var v = new Vector3(0.0f, expandedSeparation, 0.0f);

                    // A lone high card sits expandedSeparation above the origin.
                    cards.Find(c => c.face > 11).controller.MoveCard(v, default(Quaternion), Vector3.one, CardDonePlaying);
                }
                else
                {
                    // set y pos for high stack (out of current stack)

                    yPos = shrunkSeparation;
                    // Every high card but the last steps up by shrunkSeparation starting from
                    // shrunkSeparation, and the last card gets an extra expandedSeparation gap.
                    // Example with 12 and 13: 12 goes to S and 13 to 2S+E.
                    for (int i = 0; i < cards.FindAll(c => c.face > 11).Count - 1; i++)
                    {
                        var controller = cards.FindAll(c => c.face > 11)[i].controller;

                        if (controller.info.face == 13)
                        {
                            yPos -= 5;
                        }

                        var pos = new Vector3(0.0f, yPos, 0.0f);
                        yPos += shrunkSeparation;

                        controller.MoveCard(pos, default(Quaternion), Vector3.one, CardDonePlaying);
                    }
                    cards.FindLast(c => c.face > 11).controller.MoveCard(new Vector3(0.0f, yPos + expandedSeparation), default(Quaternion), Vector3.one, CardDonePlaying);
                }
            }
        }

        // if card -A was placed, update the low cards' position, but don't move the -A position
        if (first)
        {
            // With a 2 present and high cards on the table, every card of face 11 or below, the
            // jack included, goes to the origin. Without high cards, the low cards all go to
            // -expandedSeparation together.
            if (cards.Exists(c => c.face > 11))
            {
                foreach (Card c in cards.FindAll(c => c.face <= 11))
                {
                    var pos = new Vector3(0.0f, 0.0f, 0.0f);
                    c.controller.MoveCard(pos, default(Quaternion), Vector3.one, CardDonePlaying);
                }
            }
            else
            {
                foreach (Card c in cards.FindAll(c => c.face < 11))
                {
                    var pos = new Vector3(0.0f, -expandedSeparation, 0.0f);
                    c.controller.MoveCard(pos, default(Quaternion), Vector3.one, CardDonePlaying);
                }
            }
        }
    }
}
