/*
 * Chooses which card a computer player puts down, using a different picker for each kingdom held
 * in GStatus.curKingdom. PlayCard receives the list of legal cards and passes it to the matching
 * picker, together with the player's hand (copied except for Lorvilio), the cards on the table and
 * the cards already played. The chosen card is then found again in CardManager and passed to
 * GM.PlayCard. Each picker sorts the legal list in place and works out flags such as leading, last
 * to play, void in the led suit and able to stay under the current winner. It then walks an
 * ordered chain of preferences, and the face comparers and the minindex/maxindex helpers turn
 * per-suit counts into a suit choice. PlayCard falls back to the first, lowest-faced legal card
 * when a picker returns a card that is not legal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;

/// <summary>
/// Holds no fields. Every decision is recomputed on each call from the arguments and from GStatus,
/// so calls do not depend on one another.
/// </summary>
public static class AIManager

{
    /// <summary>
    /// Orders cards by ascending face, the same order as cMin. Only the Lorvilio picker uses it.
    /// </summary>
    static int CardListSort(CardInfo a, CardInfo b)
    {
        return a.face.CompareTo(b.face);

    }

    /// <summary>
    /// Ascending face order. After verified.Sort(cMin), Find returns the lowest matching legal card
    /// and FindLast the highest, and every choice below depends on that.
    /// </summary>
    static int cMin(CardInfo a, CardInfo b)
    {
        return a.face.CompareTo(b.face);
    }

    /// <summary>
    /// Descending face order, used for the hand and history copies. Those lists are only searched
    /// with Exists and FindAll, so their order does not change any choice.
    /// </summary>
    static int cMax(CardInfo a, CardInfo b)
    {
        return b.face.CompareTo(a.face);
    }

    /// <summary>
    /// Returns the index of the first strictly largest positive entry, so ties go to the lower suit
    /// index. If no entry is above zero it returns 0. Example: {1,3,3,0} gives 1, and {0,0,0,0}
    /// gives 0.
    /// </summary>
    static int maxindex(int[] curArray)
    {
        int maxValue = 0;
        int retIndex = 0;
        for (int i = 0; i < curArray.Length; i++)
        {
            if (curArray[i] > maxValue)
            {
                maxValue = curArray[i];
                retIndex = i;
            }
        }

        return retIndex;
    }

    /// <summary>
    /// Does nothing when the legal list is null or empty. The pickers sort _verified itself, so the
    /// caller's list comes back ordered by face.
    /// </summary>
    public static void PlayCard(List<CardInfo> _verified, int _playerIndex)
    {
        if (_verified != null && _verified.Count > 0)
        {
            // A kingdom with no case in the switch keeps this first legal card.
            CardInfo cardToPlay = _verified[0];
            switch (GStatus.curKingdom.Value)
            {
                case Kingdom.Lorvilio:
                    // Unlike the other branches, the hand is passed without copying. PickLorvilioCard
                    // only reads it, so GStatus is not reordered.
                    cardToPlay = PickLorvilioCard(_verified, GStatus.players[_playerIndex].hand);
                    break;
                case Kingdom.Complex:
                    // Copies keep the pickers' AddRange and Sort calls from changing the GStatus
                    // hand, tableCards and cardsPlayed lists.
                    cardToPlay = PickComplexCard(_verified, new List<CardInfo>(GStatus.players[_playerIndex].hand), new List<CardInfo>(GStatus.tableCards), new List<CardInfo>(GStatus.cardsPlayed));
                    break;
                case Kingdom.Collection:
                    // Collection is played with the same picker as Complex.
                    cardToPlay = PickComplexCard(_verified, new List<CardInfo>(GStatus.players[_playerIndex].hand), new List<CardInfo>(GStatus.tableCards), new List<CardInfo>(GStatus.cardsPlayed));
                    break;
                case Kingdom.Diamonds:
                    cardToPlay = PickDiamondsCard(_verified, new List<CardInfo>(GStatus.players[_playerIndex].hand), new List<CardInfo>(GStatus.tableCards), new List<CardInfo>(GStatus.cardsPlayed));
                    break;
                case Kingdom.KingOfHearts:
                    cardToPlay = PickKingHeartsCard(_verified, new List<CardInfo>(GStatus.players[_playerIndex].hand), new List<CardInfo>(GStatus.tableCards), new List<CardInfo>(GStatus.cardsPlayed));
                    break;
                case Kingdom.Queens:
                    cardToPlay = PickQueensCard(_verified, new List<CardInfo>(GStatus.players[_playerIndex].hand), new List<CardInfo>(GStatus.tableCards), new List<CardInfo>(GStatus.cardsPlayed));
                    break;
            }
            // A picker's result is matched against the legal list by suit and face. Anything that
            // is not legal is replaced by the first legal card, which is the lowest after the
            // picker's sort.
            if (!_verified.Exists(c => c.suit == cardToPlay.suit && c.face == cardToPlay.face)) cardToPlay = _verified[0];

            // The card is looked up again in CardManager.instance.cardList by suit and face before
            // its state is set and it is played.
            var card = CardManager.instance.cardList.Find((ca) => { return ca.suit == cardToPlay.suit && ca.face == cardToPlay.face; });
            card.state = CardState.Playing;

            GM.PlayCard(card);
        }
    }



    /// <summary>
    /// Gathers every card of the suit this player has seen, either in the history (which by now
    /// includes the table) or in hand. Only when more than four cards of the suit are unseen, that
    /// is fewer than nine seen, are faces 1, 2 and 3 tested. The try counter ends the loop after
    /// three passes, so no higher face is ever reached. It returns the highest of those faces that
    /// is not seen, or 0. Example: 2 and 5 seen, 3 unseen gives 3; 9 cards seen gives 0.
    /// </summary>
    private static int FindSafeLead(Suit suit, List<CardInfo> cPlayed, List<CardInfo> cHand)
    {
        int answer = 0;
        int tryCounter = 0;
        List<CardInfo> holder = new List<CardInfo>();
        holder.AddRange(cPlayed.FindAll(c => c.suit == suit));
        holder.AddRange(cHand.FindAll(c => c.suit == suit));

        if (13 - holder.Count > 4)
        {
            for (int i = 0; i < 14; i++)
            {
                if (tryCounter++ >= 3)
                {
                    break;
                }
                if (!holder.Exists(c => c.suit == suit && c.face == i + 1))
                {
                    answer = (i + 1);
                }
            }
        }

        return answer;
    }

    /// <summary>
    /// Returns the index of the first smallest nonzero entry; a zero marks an excluded suit. When
    /// every entry is zero it returns 0, so callers then search suit 0 whether or not it has cards.
    /// Example: {0,2,1,1} gives 2.
    /// </summary>
    static int minindex(int[] curArray)
    {
        int minValue = 1000;
        int retIndex = 0;
        for (int i = 0; i < curArray.Length; i++)
        {
            if (curArray[i] < minValue && curArray[i] != 0)
            {
                minValue = curArray[i];
                retIndex = i;
            }
        }

        return retIndex;
    }


    /// <summary>
    /// Lorvilio: plays a card that extends a run from the jack or starts one. A suit whose 2 is held
    /// and which still has a legal card is emptied first.
    /// </summary>
    static CardInfo PickLorvilioCard(List<CardInfo> verified, List<CardInfo> hand)
    {
        // Ascending face, so Find gives the lowest card in a suit and FindLast the highest.
        verified.Sort(CardListSort);
        CardInfo cardToPlay = verified[0];
        bool[] clearTest = new bool[4];
        CardInfo bestRun = verified[0];
        int bestDelta = 100;
        for (int i = 0; i < 4; i++)
        {
            // A suit is flagged when the hand holds its 2 and a legal card of the suit exists. The
            // third test, a legal card under the jack, checks every suit and not just suit i.
            clearTest[i] = verified.Exists(c => c.face < 11) && hand.Exists(c => c.face == 2 && (int)c.suit == i) && verified.Exists(c => (int)c.suit == i);
        }
        // A legal ace or 2 takes delta 0 outright. Find takes the lowest-faced one, so a 2 is
        // chosen before an ace.
        if (verified.Exists((c) => (c.face == 14 || c.face == 2)))
        {
            bestDelta = 0;
            bestRun = verified.Find(c => c.face == 14 || c.face == 2);
        }
        else
        {
            // Otherwise each legal card gets a delta: the gap between it and the nearest legal
            // card of its suit in the direction of the jack. 14 and 2 stand in when there is no
            // such card above or below. The smallest delta wins, and on ties the earlier, lower
            // card stays.
            foreach (CardInfo c in verified)
            {
                int tempDelta = 100;
                int cTop = c.face + 1;
                if (verified.Exists(c2 => c2.suit == c.suit && c2.face > c.face))
                {
                    // With the list ascending, Find gives the next higher card of the same suit.
                    // The c.face + 1 start value is always replaced, by this card or by 14.
                    cTop = verified.Find(c2 => c2.suit == c.suit && c2.face > c.face).face;
                }
                else
                {
                    cTop = 14;
                }
                int cBottom = c.face - 1;
                if (verified.Exists(c2 => c2.suit == c.suit && c2.face < c.face))
                {
                    // FindLast on the ascending list gives the next lower card of the same suit,
                    // or 2 when there is none.
                    cBottom = verified.FindLast(c2 => c2.suit == c.suit && c2.face < c.face).face;
                }
                else
                {
                    cBottom = 2;
                }

                // A jack with both the queen and the 10 of its suit held scores 0. With one
                // neighbour held, it scores the gap on the other side; with neither, the whole
                // span from cBottom to cTop.
                if (c.face == 11 && verified.Exists(c2 => c2.suit == c.suit && c2.face == 12) && verified.Exists(c2 => c2.suit == c.suit && c2.face == 10))
                {
                    tempDelta = 0;
                }
                else if (c.face == 11 && verified.Exists(c2 => c2.suit == c.suit && c2.face == 12))
                {
                    tempDelta = 11 - cBottom;
                }
                else if (c.face == 11 && verified.Exists(c2 => c2.suit == c.suit && c2.face == 10))
                {
                    tempDelta = cTop - 11;
                }
                else if (c.face == 11)
                {
                    tempDelta = cTop - cBottom;
                }
                else if (c.face < 11)
                {
                    // Below the jack the gap is measured downward, above it upward. Example: legal
                    // 9♠ and Q♥ only. 9♠ has no lower spade, so its delta is 9 − 2 = 7. Q♥ has no
                    // higher heart, so its delta is 14 − 12 = 2, and Q♥ is kept.
                    tempDelta = c.face - cBottom;
                }
                else if (c.face > 11)
                {
                    tempDelta = cTop - c.face;
                }

                if (tempDelta < bestDelta)
                {
                    bestDelta = tempDelta;
                    bestRun = c;
                }
            }
        }

        // A single legal card is played whatever the flags say.
        if (verified.Count == 1)
        {
            cardToPlay = verified[0];
        }
        else if (clearTest[0] == true || clearTest[1] == true || clearTest[2] == true || clearTest[3] == true)
        {
            // Counts legal cards only in flagged suits. Each flagged suit holds at least one legal
            // card, so maxindex lands on a flagged suit, ties going to the lower index.
            int[] trySuit = new int[4];
            for (int i = 0; i < 4; i++)
            {
                if (clearTest[i] == true)
                {
                    trySuit[i] = verified.FindAll(c => (int)c.suit == i).Count;
                }
                else
                {
                    trySuit[i] = 0;
                }
            }
            // FindLast plays the highest legal card of the chosen suit.
            cardToPlay = verified.FindLast(c => (int)c.suit == maxindex(trySuit));
        }
        else
        {
            cardToPlay = bestRun;
        }

        if (!verified.Exists(c => c.suit == cardToPlay.suit && c.face == cardToPlay.face))
        {
            cardToPlay = verified[0];
        };

        return cardToPlay;
    }
    /// <summary>
    /// Complex strategy: avoids taking queens and the king of hearts. It uses
    /// history and table state to decide when leading or discarding is safe.
    /// </summary>
    public static CardInfo PickComplexCard(List<CardInfo> verified, List<CardInfo> hand, List<CardInfo> played, List<CardInfo> cardsPlayed)
    {
        // The history copy gains the table cards, so every later cardsPlayed test also covers the
        // trick in progress.
        cardsPlayed.AddRange(played);
        verified.Sort(cMin);
        hand.Sort(cMax);
        // With played ascending, FindLast on the led suit returns the highest card of that suit on
        // the table, which is treated as the current winner.
        played.Sort(cMin);
        cardsPlayed.Sort(cMax);
        CardInfo cardToPlay = verified[0];
        int winningFace = 0;
        CardInfo winningCard;
        Suit curSuit = GStatus.curSuit;
        // isEnd means three cards are already down and this player plays last. leading means the
        // table is empty.
        bool isEnd = (played.Count == 3);
        bool leading = (played.Count == 0);
        bool canFollowSuit = verified.Exists(c => c.suit == curSuit);
        bool canDuckUnderWinner = false;
        bool hasKingHearts = verified.Exists(c => c.suit == Suit.Hearts && c.face == 13);
        // playedAce holds when the table shows the ace of hearts or any queen.
        bool playedAce = (played.Exists(c => c.suit == Suit.Hearts && c.face == 14) || played.Exists(c => c.face == 12));

        if (!leading)
        {
            winningCard = played.FindLast(c => c.suit == curSuit);
            winningFace = winningCard.face;
            // canDuckUnderWinner means the player can follow suit with a card under the current winner,
            // so it will not take the trick.
            canDuckUnderWinner = verified.Exists(c => c.suit == curSuit && c.face < winningCard.face);
        }
        // Two identical per-suit counts of legal cards, so the lead logic can zero entries in each
        // for different candidate sets. Index 0 is read as hearts and index 2 as diamonds
        // throughout.
        int[] suitCounts = {
            verified.FindAll(c => c.suit == Suit.Hearts).Count,
            verified.FindAll(c => c.suit == Suit.Spades).Count,
            verified.FindAll(c => c.suit == Suit.Diamonds).Count,
            verified.FindAll(c => c.suit == Suit.Clubs).Count
        };

        int[] suitCountsTwo = {
            verified.FindAll(c => c.suit == Suit.Hearts).Count,
            verified.FindAll(c => c.suit == Suit.Spades).Count,
            verified.FindAll(c => c.suit == Suit.Diamonds).Count,
            verified.FindAll(c => c.suit == Suit.Clubs).Count
        };

        bool anySuitLeadSafe = false;
        CardInfo[] suitQueenCards = new CardInfo[4];
        CardInfo kingHeart = GM.card(Suit.Hearts, 13);
        bool[] onlyLowUnderUnseenQueen = new bool[4];
        int[] safeLeadVals = new int[4];
        bool[] suitQueenSafe = new bool[4];
        bool hasDesperateCard = false;

        for (int i = 0; i < 4; i++)
        {
            // onlyLowUnderUnseenQueen is true when the suit's queen is neither held nor played and
            // every legal card of the suit is below the queen. suitQueenSafe is true only when
            // FindSafeLead returns 3. The queen lookups are used only for their isDoubled flag.
            onlyLowUnderUnseenQueen[i] = (!verified.Exists(c => (int)c.suit == i && c.face == 12) && !cardsPlayed.Exists(c => (int)c.suit == i && c.face == 12) && !verified.Exists(c => (int)c.suit == i && c.face >= 12) && verified.Exists(c => (int)c.suit == i && c.face < 12));
            safeLeadVals[i] = FindSafeLead((Suit)i, cardsPlayed, hand);
            suitQueenSafe[i] = (safeLeadVals[i] > 2);
            suitQueenCards[i] = GM.card((Suit)i, 12);
            if (suitQueenSafe[i]) { anySuitLeadSafe = true; }
        }

        // Cards of each suit held or already played. 13 minus this count is the number still
        // unseen by this player.
        int[] suitCountsLen = new int[4];

        for (int i = 0; i < 4; i++)
        {
            suitCountsLen[i] += hand.FindAll(c => (int)c.suit == i).Count;
            suitCountsLen[i] += cardsPlayed.FindAll(c => (int)c.suit == i).Count;
        }

        // hasDesperateCard: some suit has its queen flagged as doubled, that queen is neither
        // played nor held, and the hand has a lower card of that suit.
        for (int i = 0; i < 4; i++)
        {
            if (!hasDesperateCard && suitQueenCards[i].isDoubled && !cardsPlayed.Exists(c => (int)c.suit == i && c.face == 12) && !hand.Exists(c => (int)c.suit == i && c.face == 12) && hand.Exists(c => (int)c.suit == i && c.face < 12))
            {
                hasDesperateCard = true;
            }
        }

        bool playerMightBeOpen = false;
        bool playerMightBeOpenR = false;

        // Reads the other players' hands from GStatus, testing only players who hold fewer cards
        // than this one. playerMightBeOpen is reassigned for each tested player: it is true when
        // that player holds a doubled queen of the led suit, and the loop stops at the first true.
        // playerMightBeOpenR stays true once any tested player holds the king of hearts.
        foreach (PlayerInfo player in GStatus.players)
        {
            if (player.playerIndex != GStatus.curPlayer.Value.playerIndex)
            {
                List<CardInfo> playerList = player.hand;
                if (playerList.Count < hand.Count)
                {
                    playerMightBeOpen = playerList.Exists(c => c.suit == curSuit && c.face == 12 && c.isDoubled);
                    if (playerList.Exists(c => c.suit == Suit.Hearts && c.face == 13))
                    {
                        playerMightBeOpenR = true;
                    }
                }
                if (playerMightBeOpen)
                {
                    break;
                }
            }
        }

        // When hearts is led with both king and queen doubled, only the king-holder flag
        // counts.
        if (curSuit == Suit.Hearts && kingHeart.isDoubled && suitQueenCards[0].isDoubled && playerMightBeOpen)
        {
            playerMightBeOpen = playerMightBeOpenR;
        }
        else if (curSuit == Suit.Hearts && kingHeart.isDoubled && !suitQueenCards[0].isDoubled && playerMightBeOpenR)
        {
            // When only the king of hearts is doubled, a tested holder of that king turns the flag
            // on.
            playerMightBeOpen = true;
        }


        bool aceLastUnseen = false;
        bool desperateCardFound = false;
        int[] aceLastUnseenCounts = new int[4];
        // A suit is flagged when its legal and played cards add up to 12 and its ace is in neither
        // list, so the ace is the one card of it missing from both. aceLastUnseenCounts keeps the
        // legal count for flagged suits and 0 for the rest. desperateCardFound becomes true if any
        // flagged suit's queen is doubled.
        for (int i = 0; i < 4; i++)
        {
            aceLastUnseenCounts[i] = suitCounts[i];
            if (verified.FindAll(c => (int)c.suit == i).Count + cardsPlayed.FindAll(c => (int)c.suit == i).Count == 12 && !verified.Exists(c => (int)c.suit == i && c.face == 14) && !cardsPlayed.Exists(c => (int)c.suit == i && c.face == 14))
            {
                aceLastUnseen = true;
                if (!desperateCardFound)
                {
                    desperateCardFound = suitQueenCards[i].isDoubled;
                }
            }
            else
            {
                aceLastUnseenCounts[i] = 0;
            }
        }
        bool[] suitLowCardOnly = new bool[4];
        // suitLowCardOnly: the suit has legal cards and none of them is a queen or higher.
        for (int i = 0; i < 4; i++)
        {
            suitLowCardOnly[i] = (!verified.Exists(c => (int)c.suit == i && c.face >= 12) && verified.Exists(c => (int)c.suit == i));
        }
        if (leading)
        {

            if (verified.Count == 1)
            {
                cardToPlay = verified[0];
            }
            else
            {
                // With only one heart unseen and the ace absent from both lists,
                // leading the king is treated as safe.
                if (hasKingHearts && 13 - suitCountsLen[0] == 1)
                {
                    if (!cardsPlayed.Exists(c => c.suit == Suit.Hearts && c.face == 14))
                    {
                        if (!verified.Exists(c => c.suit == Suit.Hearts && c.face == 14))
                        {
                            cardToPlay = verified.Find(c => c.suit == Suit.Hearts && c.face == 13);
                            goto theEnd;
                        }
                    }
                }
                // With exactly 11 hearts among the legal and played cards and the king not played,
                // the lowest heart below the king is led.
                if (verified.FindAll(c => c.suit == Suit.Hearts).Count + cardsPlayed.FindAll(c => c.suit == Suit.Hearts).Count == 11)
                {
                    if (!cardsPlayed.Exists(c => c.suit == Suit.Hearts && c.face == 13))
                    {
                        if (verified.Exists(c => c.suit == Suit.Hearts && c.face < 13))
                        {
                            cardToPlay = verified.Find(c => c.suit == Suit.Hearts && c.face < 13);
                            goto theEnd;
                        }
                    }
                }
                if (desperateCardFound)
                {
                    // Leads the lowest legal card that is doubled and lies in a suit whose only
                    // missing card is its ace. When nothing matches, the check at theEnd replaces
                    // the result.
                    cardToPlay = verified.Find(c => aceLastUnseenCounts[(int)c.suit] > 0 && c.isDoubled);
                }
                else if (aceLastUnseenCounts[2] > 0)
                {
                    // Leads the lowest legal card in any flagged suit, which need not be a
                    // diamond.
                    cardToPlay = verified.Find(c => aceLastUnseenCounts[(int)c.suit] > 0);
                }
                else if (aceLastUnseen)
                {
                    cardToPlay = verified.Find(c => aceLastUnseenCounts[(int)c.suit] > 0);
                }
                else
                {
                    // With the king of hearts unplayed, a heart below the queen held and no queen,
                    // king or ace among the legal cards, the highest such heart is led.
                    if (!cardsPlayed.Exists(c => c.suit == Suit.Hearts && c.face == 13) && verified.Exists(c => c.suit == Suit.Hearts && c.face < 12) && !verified.Exists(c => c.face >= 12))
                    {
                        cardToPlay = verified.FindLast(c => c.suit == Suit.Hearts && c.face < 12);
                        goto theEnd;
                    }
                    // With no ace held and more than eight hearts accounted for, the lowest heart
                    // is led. It is below the king, because a heart below the king is known to
                    // exist.
                    if (!cardsPlayed.Exists(c => c.suit == Suit.Hearts && c.face == 13) && verified.Exists(c => c.suit == Suit.Hearts && c.face < 13) && !verified.Exists(c => c.face > 13) && ((cardsPlayed.FindAll(c => c.suit == Suit.Hearts).Count + verified.FindAll(c => c.suit == Suit.Hearts).Count) > 8))
                    {
                        cardToPlay = verified.Find((c) => { return c.suit == Suit.Hearts; });
                        goto theEnd;
                    }
                    if (hasDesperateCard)
                    {
                        // Zeroes every suit that fails the hasDesperateCard test. It then leads
                        // the highest card below the queen in the shortest remaining suit. If
                        // every suit is zeroed, minindex falls back to index 0.
                        for (int i = 0; i < 4; i++)
                        {
                            if (!suitQueenCards[i].isDoubled || cardsPlayed.Exists(c => (int)c.suit == i && c.face == 12) || hand.Exists(c => (int)c.suit == i && c.face == 12) || !hand.Exists(c => (int)c.suit == i && c.face < 12))
                            {
                                suitCounts[i] = 0;
                            }
                        }
                        cardToPlay = verified.FindLast(c => (int)c.suit == minindex(suitCounts) && c.face < 12);
                    }
                    else if (onlyLowUnderUnseenQueen[0] || onlyLowUnderUnseenQueen[1] || onlyLowUnderUnseenQueen[2] || onlyLowUnderUnseenQueen[3])
                    {
                        // Takes the shortest suit whose queen is unseen and whose legal cards are
                        // all below the queen, and leads its highest card.
                        for (int i = 0; i < 4; i++)
                        {
                            if (!onlyLowUnderUnseenQueen[i])
                            {
                                suitCounts[i] = 0;
                            }
                        }
                        cardToPlay = verified.FindLast(c => (int)c.suit == minindex(suitCounts) && c.face < 12);
                    }
                    else
                    {
                        if (suitLowCardOnly[0] || suitLowCardOnly[1] || suitLowCardOnly[2] || suitLowCardOnly[3])
                        {
                            // With more than 10 cards in hand, the shortest suit with no queen or
                            // higher card gives up its highest card.
                            if (hand.Count > 10)
                            {
                                for (int i = 0; i < 4; i++)
                                {
                                    if (!suitLowCardOnly[i])
                                    {
                                        suitCounts[i] = 0;
                                    }
                                }
                                cardToPlay = verified.FindLast(c => (int)c.suit == minindex(suitCounts) && c.face < 12);
                                goto theEnd;
                            }
                        }
                        // Diamonds lead first when their 3 is unseen: the highest diamond at or
                        // below safeLeadVals[2]. Example: holding 2♦ with 3♦ neither held nor
                        // played and fewer than nine diamonds seen, 2♦ is led.
                        if (suitQueenSafe[2] && verified.Exists(c => c.suit == Suit.Diamonds && !(c.face > safeLeadVals[2])))
                        {
                            cardToPlay = verified.FindLast(c => c.suit == Suit.Diamonds && !(c.face > safeLeadVals[2]));
                        }
                        else if (anySuitLeadSafe && verified.Exists(c => (int)c.suit == minindex(suitCounts) && !(c.face > safeLeadVals[minindex(suitCounts)])))
                        {
                            // The choice is remade on each of the four passes, so the last pass,
                            // made after all the zeroing, decides. It prefers the shortest safe
                            // suit that holds no doubled legal card (suitCountsTwo), else the
                            // shortest safe suit. It plays that suit's highest card at or below
                            // its safe value.
                            for (int i = 0; i < 4; i++)
                            {
                                if (!suitQueenSafe[i])
                                {
                                    suitCounts[i] = 0;
                                }
                                if (!suitQueenSafe[i] || verified.Exists(c => (int)c.suit == i && c.isDoubled == true))
                                {
                                    suitCountsTwo[i] = 0;
                                }
                                if (suitCountsTwo[0] != 0 || suitCountsTwo[1] != 0 || suitCountsTwo[2] != 0 || suitCountsTwo[3] != 0)
                                {
                                    cardToPlay = verified.FindLast(c => (int)c.suit == minindex(suitCountsTwo) && !(c.face > safeLeadVals[minindex(suitCountsTwo)]));
                                }
                                else
                                {
                                    cardToPlay = verified.FindLast(c => (int)c.suit == minindex(suitCounts) && !(c.face > safeLeadVals[minindex(suitCounts)]));
                                }
                            }
                        }
                        else if (hand.Count > 10)
                        {
                            // Picks the suit with the most legal cards below the queen, ties kept
                            // by the lower index, and leads its lowest card. The first legal
                            // card's suit is the default when no suit has such cards.
                            int selSuit = (int)verified[0].suit;
                            int prevCount = 0;
                            for (int i = 0; i < 4; i++)
                            {
                                if (verified.FindAll(c => (int)c.suit == i && c.face < 12).Count > prevCount)
                                {
                                    selSuit = i;
                                    prevCount = verified.FindAll(c => (int)c.suit == i && c.face < 12).Count;
                                }
                            }
                            cardToPlay = verified.Find(c => (int)c.suit == selSuit);
                        }
                        else
                        {
                            // For each held suit, counts the faces from its lowest legal card up
                            // to the ace that are neither held nor played. Example: lowest spade 9
                            // and 10 held, jack and ace played, leaves queen and king, so the
                            // count is 2. The choice is remade on each held suit's pass; suits
                            // after the last held one already hold 0, so the final pass sees the
                            // final counts.
                            for (int i = 0; i < 4; i++)
                            {
                                if (!verified.Exists(c => (int)c.suit == i))
                                {
                                    suitCounts[i] = 0;
                                }
                                else
                                {
                                    suitCounts[i] = 0;
                                    for (int c3 = verified.Find((c) => { return c.suit == (Suit)i; }).face; c3 <= 14; c3++)
                                    {
                                        if (!verified.Exists((c) => { return (int)c.suit == i && c.face == c3; }) && !cardsPlayed.Exists((c) => { return (int)c.suit == i && c.face == c3; }))
                                        {
                                            suitCounts[i]++;
                                        }
                                    }
                                    if (suitCounts[0] == 0 && suitCounts[1] == 0 && suitCounts[2] == 0 && suitCounts[3] == 0)
                                        cardToPlay = verified[0];
                                    else
                                        cardToPlay = verified.Find(c => (int)c.suit == maxindex(suitCounts));
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // A void, or an ace leading hearts, makes shedding the king cost-free for this
            // player.
            if (!canFollowSuit || (winningFace > 13 && curSuit == Suit.Hearts))
            {
                if (verified.Exists(c => c.suit == Suit.Hearts && c.face == 13))
                {
                    cardToPlay = verified.Find(c => c.suit == Suit.Hearts && c.face == 13);
                    goto theEnd;
                }
            }
            // Void in the led suit: a doubled queen is dropped first, then any queen, each taken
            // from the shortest suit that holds one.
            if (!canFollowSuit)
            {
                if (verified.Exists(c => c.isDoubled == true && c.face == 12))
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (!verified.Exists(c => (int)c.suit == i && c.isDoubled == true && c.face == 12))
                        {
                            suitCounts[i] = 0;
                        }
                    }
                    cardToPlay = verified.Find(c => (int)c.suit == minindex(suitCounts) && c.face == 12);
                }
                else if (verified.Exists(c => c.face == 12))
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (!verified.Exists(c => (int)c.suit == i && c.face == 12))
                        {
                            suitCounts[i] = 0;
                        }
                    }
                    cardToPlay = verified.Find(c => (int)c.suit == minindex(suitCounts) && c.face == 12);
                }
                else if (verified.Exists(c => c.suit == Suit.Hearts && c.face == 14) && !cardsPlayed.Exists(c => c.suit == Suit.Hearts && c.face == 13))
                {
                    cardToPlay = verified.Find(c => c.suit == Suit.Hearts && c.face == 14);
                }
                else if (verified.Exists(c => c.suit == Suit.Diamonds && c.face > 12) && !cardsPlayed.Exists(c => c.suit == Suit.Diamonds && c.face == 12))
                {
                    cardToPlay = verified.FindLast(c => c.suit == Suit.Diamonds && c.face > 12);

                }
                else if (verified.Exists(c => c.face > 12))
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (!verified.Exists(c => (int)c.suit == i && c.face > 12))
                        {
                            suitCounts[i] = 0;
                        }
                    }
                    cardToPlay = verified.FindLast(c => (int)c.suit == minindex(suitCounts));
                }
                else if (verified.Exists(c => c.face > 5))
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (!verified.Exists(c => (int)c.suit == i && c.face > 5))
                        {
                            suitCounts[i] = 0;
                        }
                    }
                    cardToPlay = verified.FindLast(c => (int)c.suit == minindex(suitCounts));
                }
                else
                {
                    cardToPlay = verified.FindLast(c => (int)c.suit == minindex(suitCounts));
                }
            }
            else
            {
                // A king or ace of the led suit already winning means a queen played now stays
                // under it. Find takes the first queen in sort order.
                if (winningFace > 12)
                {
                    if (verified.Exists(c => c.face == 12))
                    {
                        cardToPlay = verified.Find(c => c.face == 12);
                        goto theEnd;
                    }
                }

                if (isEnd)
                {
                    if (verified.Count > 1)
                    {
                        // When the legal count plus the played cards of the led suit reach 13, the
                        // highest card under the winner is played.
                        if (canDuckUnderWinner && (verified.Count + cardsPlayed.FindAll(c => c.suit == curSuit).Count) >= 13)
                        {
                            cardToPlay = verified.FindLast(c => c.face < winningFace);
                        }
                        else if (curSuit == Suit.Hearts)
                        {
                            // Last to play on hearts: the ace is played to take the trick when no
                            // doubled card and at most one queen is on the table.
                            if (verified.Exists(c => c.face == 14))
                            {
                                if (!played.Exists(c => c.isDoubled))
                                {
                                    if (played.FindAll(c => c.face == 12).Count <= 1)
                                    {
                                        cardToPlay = verified.Find(c => c.face == 14);
                                        goto theEnd;
                                    }
                                }
                            }
                            // After that, in order: go under the winner if the table shows the ace
                            // of hearts or a queen, then the highest card that is neither queen
                            // nor king, then the highest non-king, then the highest non-queen.
                            if (canDuckUnderWinner && playedAce)
                            {
                                cardToPlay = verified.FindLast(c => c.face < winningFace);
                            }
                            else if (verified.Exists(c => c.face != 12 && c.face != 13))
                            {
                                cardToPlay = verified.FindLast(c => c.face != 12 && c.face != 13);
                            }
                            else if (verified.Exists(c => c.face != 13))
                            {
                                cardToPlay = verified.FindLast(c => c.face != 13);
                            }
                            else if (verified.Exists(c => c.face != 12))
                            {
                                cardToPlay = verified.FindLast(c => c.face != 12);
                            }
                            else if (canDuckUnderWinner)
                            {
                                cardToPlay = verified.FindLast(c => c.face < winningFace);
                            }
                            else
                            {
                                cardToPlay = verified[verified.Count - 1];
                            }
                        }
                        else if (curSuit == Suit.Diamonds)
                        {
                            // Diamonds led: with a king or ace held and no ace of hearts or queen
                            // on the table, the highest legal card is played.
                            if (verified.Exists(c => c.face > 12) && !playedAce)
                            {
                                cardToPlay = verified[verified.Count - 1];
                            }
                            else if (canDuckUnderWinner)
                            {
                                cardToPlay = verified.FindLast(c => c.face < winningFace);
                            }
                            else if (verified.Exists(c => c.face != 12))
                            {
                                cardToPlay = verified.FindLast(c => c.face != 12);
                            }
                            else
                            {
                                cardToPlay = verified[verified.Count - 1];
                            }
                        }
                        else
                        {
                            // Other suits: with no ace of hearts or queen on the table, the
                            // highest non-queen is played. Otherwise the player goes under the
                            // winner when it can, then plays the highest non-queen.
                            if (!playedAce)
                            {
                                if (verified.Exists(c => c.face != 12))
                                {
                                    cardToPlay = verified.FindLast(c => c.face != 12);
                                    goto theEnd;
                                }
                            }
                            if (canDuckUnderWinner)
                            {
                                cardToPlay = verified.FindLast(c => c.face < winningFace);
                            }
                            else if (verified.Exists(c => c.face != 12))
                            {
                                cardToPlay = verified.FindLast(c => c.face != 12);
                            }
                            else
                            {
                                cardToPlay = verified[verified.Count - 1];
                            }
                        }
                    }
                    else
                    {
                        cardToPlay = verified[0];
                    }
                }
                else
                {
                    // Second or third to play. A single legal card ends the choice, and the same
                    // 13-card rule as for the last seat comes next.
                    if (verified.Count == 1)
                    {
                        cardToPlay = verified[0];
                    }
                    else if (canDuckUnderWinner && (verified.Count + cardsPlayed.FindAll(c => c.suit == curSuit).Count) >= 13)
                    {
                        cardToPlay = verified.FindLast(c => c.face < winningFace);
                    }
                    else
                    {
                        // When a tested player holds a doubled queen of the led suit, the highest
                        // card that is neither a queen nor the king of hearts is played.
                        if (playerMightBeOpen)
                        {
                            if (verified.Exists(c => c.face != 12 && !(c.suit == Suit.Hearts && c.face == 13)))
                            {
                                cardToPlay = verified.FindLast(c => c.face != 12 && !(c.suit == Suit.Hearts && c.face == 13));
                                goto theEnd;
                            }
                        }
                        // This branch applies with more than 10 cards in hand and no ace of hearts
                        // or queen on the table. The condition groups as (hearts led and both the
                        // heart queen and the heart king played) or the led suit's queen played;
                        // either way the highest card is played.
                        if (hand.Count > 10 && !playedAce)
                        {
                            if (curSuit == Suit.Hearts && (cardsPlayed.Exists(c => c.suit == Suit.Hearts && c.face == 12) && cardsPlayed.Exists(c => c.suit == Suit.Hearts && c.face == 13))
                            || cardsPlayed.Exists(c => c.suit == curSuit && c.face == 12))
                            {
                                cardToPlay = verified[verified.Count - 1];
                            }
                            else if (verified.Exists(c => c.face < 12))
                            {
                                cardToPlay = verified.FindLast(c => c.face < 12);
                            }
                            else if (verified.Exists(c => c.face != 12 && !(c.suit == Suit.Hearts && c.face == 13)))
                            {
                                cardToPlay = verified.Find(c => c.face != 12 && !(c.suit == Suit.Hearts && c.face == 13));
                            }
                            else if (verified.Exists(c => !(c.suit == Suit.Hearts && c.face == 13)))
                            {
                                cardToPlay = verified.Find(c => !(c.suit == Suit.Hearts && c.face == 13));
                            }
                            else if (verified.Exists(c => !(c.face == 12)))
                            {
                                cardToPlay = verified.Find(c => !(c.face == 12));
                            }
                            else
                            {
                                cardToPlay = verified[0];
                            }
                        }
                        else
                        {
                            if (verified.Exists(c => c.face < 12))
                            {
                                if (!verified.Exists(c => c.face >= 12))
                                {
                                    // With only cards under the queen, and the led suit's penalty
                                    // cards still unplayed (for hearts, both queen and king), the
                                    // highest card is played.
                                    if ((curSuit == Suit.Hearts && !cardsPlayed.Exists(c => c.suit == Suit.Hearts && c.face == 13) && !cardsPlayed.Exists(c => c.suit == Suit.Hearts && c.face == 12)) || (curSuit != Suit.Hearts && !cardsPlayed.Exists(c => c.suit == curSuit && c.face == 12)))
                                    {
                                        {
                                            cardToPlay = verified[verified.Count - 1];
                                            goto theEnd;
                                        }
                                    }
                                }
                            }
                            // Otherwise go under the winner when possible, then follow the same
                            // fallback chain as above, with the non-queen step taking the highest
                            // card.
                            if (canDuckUnderWinner)
                            {
                                cardToPlay = verified.FindLast(c => c.face < winningFace);
                            }
                            else if (verified.Exists(c => c.face < 12))
                            {
                                cardToPlay = verified.FindLast(c => c.face < 12);
                            }
                            else if (verified.Exists(c => c.face != 12 && !(c.suit == Suit.Hearts && c.face == 13)))
                            {
                                cardToPlay = verified.Find(c => c.face != 12 && !(c.suit == Suit.Hearts && c.face == 13));
                            }
                            else if (verified.Exists(c => !(c.suit == Suit.Hearts && c.face == 13)))
                            {
                                cardToPlay = verified.Find(c => !(c.suit == Suit.Hearts && c.face == 13));
                            }
                            else if (verified.Exists(c => !(c.face == 12)))
                            {
                                cardToPlay = verified.FindLast(c => !(c.face == 12));
                            }
                            else
                            {
                                cardToPlay = verified[0];
                            }
                        }
                    }
                }
            }
        }

    // Reached by falling through or by goto. A result that is not legal is replaced. A void player
    // plays the highest legal card, a player able to stay under the winner plays the highest card
    // below it, and anyone else plays the highest card that is neither a queen nor the king of
    // hearts, else the lowest.
    theEnd:

        if (!verified.Exists(c => (c.suit == cardToPlay.suit) && (c.face == cardToPlay.face)))
        {

            if (!canFollowSuit)
                cardToPlay = verified[verified.Count - 1];
            else
            {
                if (canDuckUnderWinner)
                    cardToPlay = verified.FindLast(c => c.face < winningFace);
                else if (verified.Exists(c => c.face != 12 && !(c.suit == Suit.Hearts && (c.face == 13))))
                    cardToPlay = verified.FindLast(c => (c.face != 12 && !(c.suit == Suit.Hearts && (c.face == 13))));
                else
                    cardToPlay = verified[0];
            }
        }

        return cardToPlay;
    }
    /// <summary>
    /// Chooses a card for the Diamonds kingdom: low diamonds go first, leads move away from
    /// diamonds, and diamonds are thrown when void. It shares the other pickers' setup, with legal
    /// cards ascending, table cards added to the history copy and the highest table card of the led
    /// suit taken as the winner. The first rule that matches ends the choice.
    /// </summary>
    public static CardInfo PickDiamondsCard(List<CardInfo> verified, List<CardInfo> hand, List<CardInfo> played, List<CardInfo> cardsPlayed)
    {
        cardsPlayed.AddRange(played);
        verified.Sort(cMin);
        hand.Sort(cMax);
        played.Sort(cMin);
        cardsPlayed.Sort(cMax);
        CardInfo cardToPlay = verified[0];

        bool leading = (played.Count == 0);
        bool canDuckUnderWinner = false;
        CardInfo winningCard = default(CardInfo);

        // winningCard keeps face 0 when leading, so the comparisons below never see a winner then.
        winningCard.face = 0;
        Suit curSuit = GStatus.curSuit;

        if (!leading)
        {
            winningCard = played.FindLast(c => c.suit == curSuit);
            canDuckUnderWinner = verified.Exists(c => c.suit == curSuit && c.face < winningCard.face);
        }

        bool canFollowSuit = verified.Exists(c => c.suit == curSuit);
        bool isEnd = (played.Count == 3);
        // One entry per suit in suit order, so minindex values compare with (int)c.suit.
        int[] suitC = {
            verified.FindAll(c => c.suit == Suit.Hearts).Count,
            verified.FindAll(c => c.suit == Suit.Spades).Count,
            verified.FindAll(c => c.suit == Suit.Diamonds).Count,
            verified.FindAll(c => c.suit == Suit.Clubs).Count
        };

        // A diamond of 4 or below goes first, the highest such, whenever diamonds on the table
        // plus legal diamonds number fewer than 13. This test runs before any lead or follow
        // check.
        if (verified.Exists(c => c.suit == Suit.Diamonds && c.face <= 4) && (played.FindAll(c => c.suit == Suit.Diamonds).Count + verified.FindAll(c => c.suit == Suit.Diamonds).Count) < 13)
        {
            if (verified.Exists(c => c.suit == Suit.Diamonds && c.face <= 4))
            {
                cardToPlay = verified.FindLast(c => c.suit == Suit.Diamonds && c.face <= 4);
                goto theEnd;
            }
        }

        // Leading with 10 or more cards: the existence test uses the shortest suit with diamonds
        // still counted. Diamonds are then zeroed and the highest card of the shortest other suit
        // is led. Example: counts {2,0,1,4} pass the test on diamonds, then {2,0,0,4} gives
        // hearts, and the highest heart is led.
        if (leading && hand.Count >= 10)
        {
            if (verified.Exists(c => c.suit != Suit.Diamonds) && verified.Exists(c => (int)c.suit == minindex(suitC)))
            {
                suitC[2] = 0;
                cardToPlay = verified.FindLast(c => (int)c.suit == minindex(suitC));
                goto theEnd;
            }
        }

        // Every lead ends by goto in one of these two blocks: the lowest diamond when only
        // diamonds are held, else the lowest non-diamond. The code after them only handles
        // following.
        if (leading)
        {
            if (!verified.Exists(c => c.suit != Suit.Diamonds))
            {
                cardToPlay = verified[0];
                goto theEnd;
            }
        }

        if (leading)
        {
            if (verified.Exists(c => c.suit != Suit.Diamonds))
            {
                if (verified.Exists(c => c.suit != Suit.Diamonds))
                {
                    cardToPlay = verified.Find(c => c.suit != Suit.Diamonds);
                    goto theEnd;
                }
            }
        }

        // Following a non-diamond suit with 10 or more cards: the highest card of the led suit.
        if (!leading && canFollowSuit && hand.Count >= 10)
        {
            if (verified.Exists(c => c.suit != Suit.Diamonds) && verified.Exists(c => c.suit == curSuit && c.suit != Suit.Diamonds))
            {
                cardToPlay = verified.FindLast(c => c.suit == curSuit && c.suit != Suit.Diamonds);
                goto theEnd;
            }
        }

        // Void in the led suit: the highest diamond. The void checks after this one run only when
        // no diamond is held.
        if (!leading && !canFollowSuit)
        {
            if (verified.Exists(c => c.suit == Suit.Diamonds))
            {
                if (verified.Exists(c => c.suit == Suit.Diamonds))
                {
                    cardToPlay = verified.FindLast(c => c.suit == Suit.Diamonds);
                    goto theEnd;
                }
            }
        }

        // Void and no diamond: the highest card of the shortest suit when holding 10 or more
        // cards, otherwise the highest legal card.
        if (!leading && !canFollowSuit && hand.Count >= 10 && verified.Exists(c => (int)c.suit == minindex(suitC)))
        {
            cardToPlay = verified.FindLast(c => (int)c.suit == minindex(suitC));

        }
        else if (!leading && !canFollowSuit)
        {
            cardToPlay = verified[verified.Count - 1];
        }
        else if (isEnd && canFollowSuit && played.Exists(c => c.suit == Suit.Diamonds) && canDuckUnderWinner && verified.Exists(c => c.face < winningCard.face))
        {
            cardToPlay = verified.FindLast(c => c.face < winningCard.face);
        }
        else if (isEnd && canFollowSuit && (curSuit == Suit.Diamonds) && canDuckUnderWinner && verified.Exists(c => c.face < winningCard.face))
        {
            cardToPlay = verified.FindLast(c => c.face < winningCard.face);
        }
        else if (isEnd && canFollowSuit && curSuit != Suit.Diamonds && verified.Exists(c => c.suit == curSuit))
        {
            cardToPlay = verified.FindLast(c => c.suit == curSuit);
        }

    theEnd:
        return cardToPlay;
    }
    /// <summary>
    /// Chooses a card for the Queens kingdom. Leads favour suits held below an unplayed queen, a
    /// void player drops queens, and a queen is dropped under a king or ace already on the table.
    /// Otherwise the player tries to stay under the winner. Queens on the table count as played,
    /// because the table cards are added to the history copy first.
    /// </summary>
    public static CardInfo PickQueensCard(List<CardInfo> verified, List<CardInfo> hand, List<CardInfo> played, List<CardInfo> cardsPlayed)
    {
        cardsPlayed.AddRange(played);
        verified.Sort(cMin);
        hand.Sort(cMax);
        played.Sort(cMin);
        cardsPlayed.Sort(cMax);
        CardInfo cardToPlay = verified[0];

        bool leading = (played.Count == 0);
        bool canDuckUnderWinner = false;
        CardInfo winningCard = default(CardInfo);

        winningCard.face = 0;
        Suit curSuit = GStatus.curSuit;

        if (!leading)
        {
            winningCard = played.FindLast(c => c.suit == curSuit);
            canDuckUnderWinner = verified.Exists(c => c.suit == curSuit && c.face < winningCard.face);
        }

        bool canFollowSuit = verified.Exists(c => c.suit == curSuit);
        bool isEnd = (played.Count == 3);
        int[] suitCounts = new int[4];
        bool[] suitIsSafe = new bool[4];
        bool[] haveCur = new bool[4];
        bool[] queenPlayed = new bool[4];
        bool[] lowOnlyPlayable = new bool[4];
        for (int i = 0; i < 4; i++)
        {
            suitCounts[i] = verified.FindAll(c => (int)c.suit == i).Count;
            queenPlayed[i] = cardsPlayed.Exists(c => (int)c.suit == i && c.face == 12);
            // suitIsSafe: all legal cards of the suit are below the queen and the queen is
            // unplayed. haveCur: some legal card lies below an unplayed queen. lowOnlyPlayable:
            // the suit's queen has been played and a legal card of 7 or lower is held.
            suitIsSafe[i] = (verified.Exists(c => (int)c.suit == i && c.face < 12) && verified.FindAll(c => (int)c.suit == i && !(c.face < 12)).Count == 0 && !queenPlayed[i]);
            haveCur[i] = verified.Exists(c => (int)c.suit == i && c.face < 12) && !queenPlayed[i];
            lowOnlyPlayable[i] = verified.Exists(c => ((int)c.suit == i && queenPlayed[i] && !(c.face > 7)));
        }

        if (leading)
        {
            if (suitIsSafe[0] == true || suitIsSafe[1] == true || suitIsSafe[2] == true || suitIsSafe[3] == true)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (suitIsSafe[i] == false)
                    {
                        suitCounts[i] = 0;
                    }
                }
                // Leads the highest card of the shortest safe suit.
                cardToPlay = verified.FindLast(c => (int)c.suit == minindex(suitCounts));
            }
            else if (lowOnlyPlayable[0] || lowOnlyPlayable[1] || lowOnlyPlayable[2] || lowOnlyPlayable[3])
            {
                for (int i = 0; i < 4; i++)
                {
                    if (lowOnlyPlayable[i] == false)
                    {
                        suitCounts[i] = 0;
                    }
                }
                // Leads the lowest card of 7 or below in the shortest suit whose queen has been
                // played.
                cardToPlay = verified.Find(c => ((int)c.suit == minindex(suitCounts) && !(c.face > 7)));
            }
            else if (haveCur[0] || haveCur[1] || haveCur[2] || haveCur[3])
            {
                for (int i = 0; i < 4; i++)
                {
                    if (haveCur[i] == false)
                    {
                        suitCounts[i] = 0;
                    }
                }

                // Leads the lowest card of the longest suit that holds cards under an unplayed
                // queen.
                cardToPlay = verified.Find(c => ((int)c.suit == maxindex(suitCounts)));
            }
            else if (verified.Exists(c => (int)c.suit == maxindex(suitCounts) && !(c.face == 12)))
            {
                cardToPlay = verified.Find(c => ((int)c.suit == maxindex(suitCounts) && !(c.face == 12)));
            }
            else if (verified.Exists(c => !(c.face == 12)))
            {
                cardToPlay = verified.Find(c => !(c.face == 12));
            }
        }
        else if (!canFollowSuit)
        {
            // Void: the queen of the shortest suit holding one, else the highest card of the
            // shortest suit.
            if (verified.Exists(c => c.face == 12))
            {
                for (int i = 0; i < 4; i++)
                {
                    if (!verified.Exists(c => (int)c.suit == i && c.face == 12))
                    {
                        suitCounts[i] = 0;
                    }
                }
                cardToPlay = verified.Find(c => ((int)c.suit == minindex(suitCounts) && c.face == 12));
            }
            else
            {
                cardToPlay = verified.FindLast(c => ((int)c.suit == minindex(suitCounts)));
            }
        }
        else
        {
            // A king or ace of the led suit on the table: the first queen in sort order is dropped
            // under it.
            if (played.Exists(c => (c.suit == curSuit && c.face > 12)))
            {
                if (verified.Exists(c => c.face == 12))
                {
                    cardToPlay = verified.Find(c => (c.face == 12));
                    goto theEnd;
                }
            }

            if (isEnd)
            {
                if (winningCard.face > 12)
                {
                    if (verified.Exists(c => (c.face == 12)))
                    {
                        cardToPlay = verified.Find(c => (c.face == 12));
                        goto theEnd;
                    }
                }

                // Last to play with no queen on the table: the highest non-queen, since the trick
                // holds nothing to avoid.
                if (!played.Exists(c => (c.face == 12)))
                {
                    if (verified.Exists(c => !(c.face == 12)))
                    {
                        cardToPlay = verified.FindLast(c => !(c.face == 12));
                        goto theEnd;
                    }
                }

                // With a queen on the table: the highest card under the winner, else the lowest
                // non-queen.
                if (canDuckUnderWinner)
                {
                    cardToPlay = verified.FindLast(c => c.face < winningCard.face);
                }
                else if (verified.Exists(c => !(c.face == 12)))
                {
                    cardToPlay = verified.Find(c => !(c.face == 12));
                }
            }
            else
            {
                // Second or third to play: a queen goes under a king or ace winner. If a queen is
                // on the table the player goes under the winner, or keeps the lowest card when it
                // cannot. Then come the highest card under a queen-or-higher winner, the highest
                // card below the queen, and the lowest non-queen. Example: winner J, holding 9, 10
                // and K gives 10.
                if (verified.Exists(c => (c.face == 12)) && winningCard.face > 12)
                {
                    cardToPlay = verified.FindLast(c => (c.face == 12));
                }
                else if (played.Exists(c => c.face == 12))
                {
                    if (canDuckUnderWinner)
                    {
                        cardToPlay = verified.FindLast(c => c.face < winningCard.face);
                    }
                }
                else if (winningCard.face >= 12 && verified.Exists(c => c.face < winningCard.face))
                {
                    cardToPlay = verified.FindLast(c => c.face < winningCard.face);
                }
                else if (verified.Exists(c => (c.face < 12)))
                {
                    cardToPlay = verified.FindLast(c => (c.face < 12));
                }
                else if (verified.Exists(c => !(c.face == 12)))
                {
                    cardToPlay = verified.Find(c => !(c.face == 12));
                }
            }
        }

    theEnd:

        return cardToPlay;
    }

    /// <summary>
    /// King-of-hearts strategy: avoids taking the king of hearts, and sheds it when another
    /// player must win.
    /// </summary>
    public static CardInfo PickKingHeartsCard(List<CardInfo> verified, List<CardInfo> hand, List<CardInfo> played, List<CardInfo> cardsPlayed)
    {
        cardsPlayed.AddRange(played);
        verified.Sort(cMin);
        hand.Sort(cMax);
        played.Sort(cMin);
        cardsPlayed.Sort(cMax);

        CardInfo cardToPlay = verified[0];

        bool leading = (played.Count == 0);
        bool canDuckUnderWinner = false;
        CardInfo winningCard = default(CardInfo);

        winningCard.face = 0;
        Suit curSuit = GStatus.curSuit;

        if (!leading)
        {
            winningCard = played.FindLast(c => c.suit == curSuit);
            canDuckUnderWinner = verified.Exists(c => c.suit == curSuit && c.face < winningCard.face);
        }

        bool canFollowSuit = verified.Exists(c => c.suit == curSuit);
        bool isEnd = (played.Count == 3);
        int[] suitC = new int[4];

        for (int i = 0; i < 4; i++)
        {
            suitC[i] = verified.FindAll((c) => { return (int)c.suit == i; }).Count;
        }

        // The choice to go under the winner is set first and stays unless a later branch replaces
        // it.
        if (canDuckUnderWinner && canFollowSuit)
        {
            cardToPlay = verified.FindLast(c => c.face < winningCard.face);
        }

        if (leading)
        {
            if (verified.Exists(c => c.suit == Suit.Hearts))
            {
                // The lowest heart is led only when no ace or king of hearts is held.
                if (verified.FindLast(c => c.suit == Suit.Hearts).face < 13)
                {
                    if (!verified.Exists(c => c.suit == Suit.Hearts && !(c.face < 13)))
                    {
                        // FindLast on the ascending list leads the highest heart, which is below
                        // the king.
                        cardToPlay = verified.FindLast((c) => { return c.suit == Suit.Hearts; });
                        goto theEnd;
                    }
                }
            }

            // Leading with 10 or more cards: the highest card of the shortest non-heart suit.
            if (hand.Count >= 10)
            {
                if (verified.Exists(c => c.suit != Suit.Hearts))
                {
                    suitC[0] = 0;
                    cardToPlay = verified.FindLast(c => ((int)c.suit == minindex(suitC)));
                    goto theEnd;
                }
            }

            // Else the lowest non-heart. A hand of only hearts that includes the ace or king keeps
            // the lowest card.
            if (verified.Exists(c => c.suit != Suit.Hearts))
            {
                cardToPlay = verified.Find(c => c.suit != Suit.Hearts);
            }
        }
        else if (!canFollowSuit)
        {
            // Void: the king of hearts first, then the ace of hearts, then the highest card of the
            // shortest non-heart suit, then the highest heart.
            if (verified.Exists(c => c.suit == Suit.Hearts && c.face == 13))
            {
                cardToPlay = verified.Find(c => c.suit == Suit.Hearts && c.face == 13);
            }
            else if (verified.Exists(c => c.suit == Suit.Hearts && c.face == 14))
            {
                cardToPlay = verified.Find(c => c.suit == Suit.Hearts && c.face == 14);
            }
            else if (verified.Exists(c => c.suit != Suit.Hearts))
            {
                suitC[0] = 0;
                cardToPlay = verified.FindLast(c => (int)c.suit == minindex(suitC));
            }
            else if (verified.Exists(c => c.suit == Suit.Hearts))
            {
                cardToPlay = verified.FindLast(c => c.suit == Suit.Hearts);
            }
        }
        else if (isEnd)
        {
            // Last to play with the king of hearts on the table: go under the winner if possible.
            if (played.Exists(c => c.suit == Suit.Hearts && c.face == 13) && canDuckUnderWinner)
            {
                cardToPlay = verified.FindLast(c => c.face < winningCard.face);
            }
            else
            {
                // An ace of hearts on the table takes the trick, so the king is dropped onto it.
                if (played.Exists(c => c.suit == Suit.Hearts && c.face == 14))
                {
                    if (verified.Exists(c => c.suit == Suit.Hearts && c.face == 13))
                    {
                        cardToPlay = verified.Find(c => c.suit == Suit.Hearts && c.face == 13);
                        goto theEnd;
                    }
                }

                // Hearts led: the highest card that is not a king; with no such card, the highest
                // legal card.
                if (curSuit == Suit.Hearts)
                {
                    if (verified.Exists(c => !(c.face == 13)))
                    {
                        cardToPlay = verified.FindLast(c => !(c.face == 13));
                        goto theEnd;
                    }
                }

                cardToPlay = verified[verified.Count - 1];
            }
        }
        else
        {
            if (played.Exists(c => c.suit == Suit.Hearts && c.face == 14))
            {
                if (verified.Exists(c => c.suit == Suit.Hearts && c.face == 13))
                {
                    // Matches any king, but the check above guarantees the king of hearts is held.
                    // Find returns the first king by face order, which may be of another suit.
                    cardToPlay = verified.Find(c => c.face == 13);
                    goto theEnd;
                }
            }

            // Second or third with 10 or more cards and no heart on the table: the highest card.
            if (hand.Count >= 10)
            {
                if (!played.Exists(c => c.suit == Suit.Hearts))
                {
                    cardToPlay = verified[verified.Count - 1];
                    goto theEnd;
                }
            }

            // Any heart on the table: the highest card below a king.
            if (played.Exists(c => c.suit == Suit.Hearts))
            {
                if (verified.Exists(c => c.face < 13))
                {
                    cardToPlay = verified.FindLast(c => c.face < 13);
                    goto theEnd;
                }
            }

            // Otherwise go under a king of hearts when possible, else play the lowest heart that
            // is not a king. Failing both, the earlier under-the-winner choice or the lowest card
            // stays.
            if (played.Exists(c => c.suit == Suit.Hearts && c.face == 13) && canDuckUnderWinner)
            {
                cardToPlay = verified.FindLast(c => c.face < winningCard.face);
            }
            else if (verified.Exists(c => c.suit == Suit.Hearts && !(c.face == 13)))
            {
                cardToPlay = verified.Find(c => c.suit == Suit.Hearts && !(c.face == 13));
            }
        }

    theEnd:

        return cardToPlay;

    }

    /// <summary>
    /// Chooses a card by the led suit alone: when void, the highest legal card. Last to play and
    /// unable to stay under the winner, it plays the highest card of the led suit; able to stay
    /// under, the highest card of the led suit below the winner. Any other case keeps the lowest
    /// legal card.
    /// </summary>
    public static CardInfo PickCollectionsCard(List<CardInfo> verified, List<CardInfo> hand, List<CardInfo> played, List<CardInfo> cardsPlayed)
    {
        cardsPlayed.AddRange(played);
        verified.Sort(cMin);
        hand.Sort(cMax);
        played.Sort(cMin);
        cardsPlayed.Sort(cMax);
        CardInfo cardToPlay = verified[0];

        bool leading = (played.Count == 0);
        bool canDuckUnderWinner = false;
        CardInfo winningCard = default(CardInfo);

        winningCard.face = 0;
        Suit curSuit = GStatus.curSuit;

        if (!leading)
        {
            winningCard = played.FindLast(c => c.suit == curSuit);
            canDuckUnderWinner = verified.Exists(c => c.suit == curSuit && c.face < winningCard.face);
        }

        bool canFollowSuit = verified.Exists(c => c.suit == curSuit);
        bool isEnd = (played.Count == 3);

        if (!canFollowSuit && !leading)
        {
            cardToPlay = verified.FindLast(c => (c.suit != curSuit));
        }
        else if (isEnd && !canDuckUnderWinner)
        {
            cardToPlay = verified.FindLast(c => c.suit == curSuit);
        }
        else if (canDuckUnderWinner)
        {
            cardToPlay = verified.FindLast(c => c.suit == curSuit && c.face < winningCard.face);
        }
        return cardToPlay;
    }
}
