/*
 * Drives the trick-taking flow of a four-seat card game by reacting to events raised by GM, which
 * are hooked in OnEnable and unhooked in OnDisable. After dealing, it names the player who picks
 * the contract. At the start of a contract it checks Lorvilio hands for a redeal, each played card
 * adds its penalty to the shared GStatus.pointTotal, and at the end of a turn the trick is scored
 * and gathered or play passes to the next seat. Game state lives in GStatus, and the next step
 * starts by calling back into GM, often after a UniRx timer. Only numClearPlayers is kept here.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using System;
using System.Linq;

public class TurnManager : MonoBehaviour
{
    /// <summary>
    /// Delays in seconds before the next turn starts; IncrementPlayer chooses one by
    /// EndTurnWaitType.
    /// </summary>
    public float autoPlayWait;
    public float normalWait;
    public float passingWait;
    private int numClearPlayers;

    void OnEnable ()
    {
        GM.OnStartTurn += StartTurn;
        GM.OnEndOfTurn += EndTurn;
        GM.OnCardPlayed += CardPlayed;
        GM.OnDoneDealing += DoneDealing;
        GM.OnStartKingdom += StartKingdom;
        GM.OnAutoPlay += AutoPlayCard;
        GM.OnPass += Pass;
        GM.OnDoneGathering += DoneGathering;
    }

    void OnDisable()
    {
        GM.OnStartTurn -= StartTurn;
        GM.OnEndOfTurn -= EndTurn;
        GM.OnCardPlayed -= CardPlayed;
        GM.OnDoneDealing -= DoneDealing;
        GM.OnStartKingdom -= StartKingdom;
        GM.OnAutoPlay -= AutoPlayCard;
        GM.OnPass -= Pass;
        GM.OnDoneGathering -= DoneGathering;
    }

    /// <summary>
    /// The passing seat is taken from GStatus.curPlayer, not from _playerIndex. The pass ends the
    /// turn with the Passing delay and with points counted.
    /// </summary>
    void Pass(int _playerIndex)
    {
        GM.EndTurn(EndTurnWaitType.Passing, GStatus.curPlayer.Value.playerIndex, true);
    }

    void Start ()
    {
        
    }

    void EndMatch ()
    {
        Debug.Log("Match is done!!!");
    }

    /// <summary>
    /// The AI plays for the current player taken from GStatus; _playerIndex is not read.
    /// </summary>
    void AutoPlayCard(List<CardInfo> _verified, int _playerIndex)
    {
        AIManager.PlayCard(_verified, GStatus.curPlayer.Value.playerIndex);
    }

    //find the player with the 7 of hearts
    PlayerInfo FindKingdomChooser ()
    {
        // The Card record in CardManager carries the seat that holds it, and that seat is used as
        // an index into GStatus.players.
        Card tCard = CardManager.instance.cardList.Find (_c => _c.suit == Suit.Hearts && _c.face == 7);
        return GStatus.players [tCard.playerIndex];
    }

    /// <summary>
    /// Runs after each deal. When a new chooser is due it picks one: on the first deal the holder
    /// of the 7 of hearts, later the seat after the previous chooser. If no contract is chosen yet,
    /// it then calls GM.ReadyToPickKingdom; on the first deal this happens only after the message
    /// has shown for 1.5 seconds.
    /// </summary>
    void DoneDealing()
    {
        GM.ClearTurnVals ();

        PlayerInfo tPlayer = GStatus.kingdomChooser.Value;

        string tMSG = "";

        if (GStatus.newKingdomChooser) {
            // The flag is cleared first, so a later DoneDealing before it is set again keeps the
            // current chooser.
            GStatus.newKingdomChooser = false;
            GM.ResetKingdoms ();

            if (GM.firstTime) {
                GM.HighlightCard (Suit.Hearts, 7, true);

                tPlayer = FindKingdomChooser ();
                GM.originalKingdomChooserIndex = tPlayer.playerIndex;

                if (tPlayer.playerIndex == 0) {
                    tMSG = "You have the 7 of hearts, and it is now your turn to pick the first kingdom";
                } else {
                    tMSG = tPlayer.name.Value + " has the 7 of hearts and is now going to pick the first kingdom";
                }
            } else {
                tPlayer = tPlayer.next;
            }

            // SetValueAndForceNotify fires subscribers even when the same player is set again, so
            // views update on every new chooser.
            GStatus.curPlayer.SetValueAndForceNotify(tPlayer);
            GStatus.kingdomChooser.SetValueAndForceNotify(tPlayer);

            if (!GStatus.showKingdomChooser.Value) {
                GStatus.showKingdomChooser.SetValueAndForceNotify(true);
            }
        } 

        if (GStatus.curKingdom.Value == Kingdom.None) {
            // firstTime is read in the block above and cleared only here, so that block must run
            // before this one.
            if (GM.firstTime) {
                GM.firstTime = false;

                BGM.ShowMSG(tMSG, 1.5, () => {
                    GM.HighlightCard (Suit.Hearts, 7, false);

                    // The holder's hand is redrawn once the highlight is removed.
                    GM.RefreshHand (CardManager.instance.cardList.Find (_c => _c.suit == Suit.Hearts && _c.face == 7).playerIndex);
                    GM.ReadyToPickKingdom ();
                });
            }else {
                GM.ReadyToPickKingdom ();
            }
        }
    }

    void StartKingdom ()
    {
        SoundManager.PlaySound(AudioDef.StartKingdom);
        string tKingdoms = "";

        foreach (Kingdom _k in GStatus.availableKingdoms) {
            tKingdoms += _k + " ";
        }
        // When synced, every table score restarts at 0 and the chooser leads the first trick.
        if (GM.isSynced) {
            foreach(PlayerInfo player in GStatus.players)
            {
                player.tableScore.SetValueAndForceNotify(0);
            }
            GStatus.curPlayer.SetValueAndForceNotify(GStatus.kingdomChooser.Value);
        }
            

        bool tRedeal = false;
        string tMSG = "";
        bool tIsThreeTwos = false;

        //Unique Hack to allow 4 twos trigger a redeal in T-Rex
        if (GStatus.curKingdom.Value == Kingdom.Lorvilio) {
            if (!GM.isTeam) {
                for (int _i = 0; _i < 4; _i++) {
                    PlayerInfo _p = GStatus.players [_i];
                    // Seats are checked in order 0 to 3. The loop stops at the first seat that
                    // triggers a redeal, so only that seat is named.
                    if (_p.hand.FindAll (_c => _c.face == 2).Count == 4) {
                        foreach (CardInfo _c in _p.hand.FindAll (_c => _c.face == 2)) {
                            GM.HighlightCard (_c.suit, _c.face, true);
                        }
                        tRedeal = true;
                    }

                    if (!tRedeal) {
                        List<Suit> tTwoSuits = new List<Suit> ();
                        foreach (CardInfo _c in _p.hand.FindAll (_c => _c.face == 2))
                            tTwoSuits.Add (_c.suit);

                        //full redeal if three twos and the 3 of the opposite suit as the 4th two
                        if (tTwoSuits.Count == 3 && _p.hand.Exists (c => c.face == 3 && !tTwoSuits.Exists (_suit => _suit == c.suit))) {
                            // Example: twos of hearts, spades and clubs with the 3 of diamonds
                            // match. With only the 3 of hearts they do not, since hearts already
                            // holds a two.
                            CardInfo _three = _p.hand.Find (car => car.face == 3 && !tTwoSuits.Exists (_suit => _suit == car.suit));

                            GM.HighlightCard (_three.suit, _three.face, true);
                            foreach (CardInfo _c in _p.hand.FindAll (_c => _c.face == 2 && tTwoSuits.Exists (_suit => _suit == _c.suit))) {
                                GM.HighlightCard (_c.suit, _c.face, true);
                            }
                            tRedeal = true;
                            tIsThreeTwos = true;
                        }
                    }

                    if (tRedeal) {
                        if (_i == 0) {
                            tMSG = "You have";
                        } else {
                            tMSG = GStatus.players [_i].name + " has";
                        }
                        tMSG += " triggered a redeal with ";
                        if (tIsThreeTwos) {
                            tMSG += "three twos and a three of a different suit to the twos";
                        } else {
                            tMSG += "four twos";
                        }
                        break;
                    }
                }
            } else {
                // In team play the twos of seats 0 and 2 are counted together; a team holding all
                // four twos (this one: 4, the other: 0) triggers a redeal.
                int tNumTwosVTeams = GStatus.players [0].hand.FindAll (_c => _c.face == 2).Count + GStatus.players [2].hand.FindAll (_c => _c.face == 2).Count;

                if (tNumTwosVTeams == 4 || tNumTwosVTeams == 0) {
                    for (int _i = 0; _i < 4; _i++) {
                        // All four twos are highlighted whichever team holds them; (Suit)_i takes
                        // the suit values 0 to 3.
                        GM.HighlightCard ((Suit)_i, 2, true, false);
                    }
                    tRedeal = true;
                    tMSG = (tNumTwosVTeams == 4 ? "You and " + GStatus.players [2].name : GStatus.players [1].name + " and " + GStatus.players [3].name) + " have triggered a redeal with four twos";
                }
            }
        }

        if (tRedeal) {
            // After the 5-second message, the highlight is cleared on the twos and threes of all
            // four suits, which covers both kinds of redeal, and then GM.LorvilioRedeal deals
            // again.
            BGM.ShowMSG (tMSG, 5, () => {
                for (int _i = 0; _i < 4; _i++) {
                    GM.HighlightCard ((Suit)_i, 2, false, false);
                    GM.HighlightCard ((Suit)_i, 3, false, false);
                }
                GM.LorvilioRedeal ();
            });
        } else {
            // Complex asks for doubling choices before the first turn; any other contract starts
            // play at once.
            if(GStatus.curKingdom.Value == Kingdom.Complex)
            {
                GM.PickDoubleDown();
            } else
            {
                GM.StartTurn();
            }
        }


    }

    void StartTurn()
    {

    }

    /// <summary>
    /// Plays a sound for the card, records the led suit and adds the card's penalty to
    /// GStatus.pointTotal. That total builds up as a negative number until EndTurn gives it to the
    /// trick winner. Example in Complex: an undoubled queen of diamonds adds -10 and -25, and the
    /// trick charge of -15 brings the winner -50.
    /// </summary>
    void CardPlayed (CardInfo _card, int _playerIndex)
    {
        // The doubled king of hearts has its own sound and a doubled queen of any suit has
        // another. Every other card, including a doubled king of another suit, gets the plain
        // placing sound.
        if (_card.suit == Suit.Hearts && _card.face == 13 && _card.isDoubled)
        {
            SoundManager.PlaySound(AudioDef.DoubledKingPlayed);
        }else if(_card.face == 12 && _card.isDoubled)
        {
            SoundManager.PlaySound(AudioDef.DoubleQueen);
        } else
        {
            SoundManager.PlaySound(AudioDef.PlaceCard);
        }

        PlayerInfo tPlayer = GStatus.players [_playerIndex];

        if (GStatus.curKingdom.Value != Kingdom.Lorvilio) {
            // Outside Lorvilio the first card of a trick fixes the led suit and the leader; Suit.None
            // marks an empty trick.
            if (GStatus.curSuit == Suit.None) {
                GStatus.leadingPlayerIndex = _playerIndex;
                GStatus.curSuit = _card.suit;
            }
        }

        switch (GStatus.curKingdom.Value) {
            case Kingdom.Lorvilio:
                if (tPlayer.hand.Count == 0 && GM.isController) {
                    // Each player who empties their hand in Lorvilio scores 50 fewer than the one
                    // before: 200, 150, 100, 50. Only the controller scores, so the counter stays
                    // on one machine and the result is sent to the others.
                    int tScore = (200 - numClearPlayers++ * 50);
                    GM.AddPoints (tPlayer.playerIndex, tScore);
                    if(!GM.isSinglePlayer)
                        NM.SendStringIntPacket (MsgType.UpdateLorvilioScore, tPlayer.pID, tScore);
                }
                break;
            case Kingdom.KingOfHearts:
                if (_card.suit == Suit.Hearts && _card.face == 13)
                    GStatus.pointTotal -= 75;
                break;
            case Kingdom.Diamonds:
                if (_card.suit == Suit.Diamonds)
                    GStatus.pointTotal -= 10;
                break;
            case Kingdom.Queens:
                if (_card.face == 12)
                    GStatus.pointTotal -= 25;
                break;
            case Kingdom.Complex:
                // A doubled king or queen credits its player +75 or +25 at once and charges the
                // same amount to the trick, on top of any ordinary charge. A doubled queen adds
                // -50 to pointTotal, a doubled king of hearts -150, and a doubled king of another
                // suit -75.
                if(_card.isDoubled == true)
                {
                    if (_card.face == 13)
                    {
                        GM.AddPoints(_playerIndex, 75);
                        GStatus.pointTotal -= 75;
                    }
                    else if (_card.face == 12)
                    {
                        GM.AddPoints(_playerIndex, 25);
                        GStatus.pointTotal -= 25;
                    }
                }
                if (_card.suit == Suit.Diamonds)
                    GStatus.pointTotal -= 10;
                if (_card.face == 12)
                    GStatus.pointTotal -= 25;
                if (_card.suit == Suit.Hearts && _card.face == 13)
                    GStatus.pointTotal -= 75;
                break;
        }
    }

    /// <summary>
    /// Called after each card. Outside Lorvilio, a full trick is shown, its winner is found and
    /// scored, and the winner leads once the cards are gathered; an incomplete trick passes play
    /// on. In Lorvilio there are no tricks, so play just moves to the next seat. When the contract
    /// is over, EndKingdom is called after one second and no gather is started.
    /// </summary>
    void EndTurn (EndTurnWaitType _waitType, int _playerIndex, bool _countPoints)
    {
        bool tExitConditionsMet = ExitConditionsMet ();

        if (GStatus.curKingdom.Value != Kingdom.Lorvilio) {
            // Outside Lorvilio a contract may end only once a trick is complete, so an early exit
            // waits for the fourth card.
            if (GStatus.tableCards.Count != 4)
                tExitConditionsMet = false;
        }

        // Every non-Lorvilio turn enters here, even when the contract is ending, so its last trick
        // is still scored. A Lorvilio turn enters only while the contract goes on.
        if (!tExitConditionsMet || (GStatus.curKingdom.Value != Kingdom.Lorvilio)) {
            if (GStatus.curKingdom.Value != Kingdom.Lorvilio) {
                if (GStatus.tableCards.Count == 4) {
                    LastHandController.instance.ShowPrevHand(new List<CardInfo>(GStatus.tableCards));

                    // The winner holds the highest card of the led suit, and cards of other suits
                    // never win. Example: with spades led and the 9 of spades, king of hearts,
                    // queen of spades and 2 of spades on the table, highFace is 12 and the seat
                    // holding the queen of spades wins.
                    int highFace = 0;
                    foreach (CardInfo _c in GStatus.tableCards.FindAll(ca => ca.suit == GStatus.curSuit)) {
                        if (_c.face > highFace)
                            highFace = _c.face;
                    }

                    //Find the card with the highest value
                    Card highCard = CardManager.instance.cardList.Find (ca => ca.suit == GStatus.curSuit && ca.face == highFace);

                    //Sets the player with the highest current card to be the leader
                    int leadPlayerIndex = highCard.playerIndex;

                    //Trigger table scores to be added to leader and modify local total
                    if (_countPoints) {
                        if (GStatus.curKingdom.Value == Kingdom.Complex || GStatus.curKingdom.Value == Kingdom.Collection)
                        {
                            // Complex and Collection charge 15 for every trick taken.
                            GStatus.pointTotal -= 15;
                        }
                            
                        // When the winning card is doubled, the winner pays 25, or 75 for a king,
                        // and the seat that led the trick receives the same amount. If the winner
                        // also led, the two calls name the same seat.
                        if (GStatus.curKingdom.Value == Kingdom.Complex && highCard.isDoubled.Value)
                        {
                            int _doubledPts = -25;
                            if(highCard.face == 13)
                            {
                                _doubledPts = -75;
                            }
                            GM.AddPoints(leadPlayerIndex, _doubledPts);
                            GM.AddPoints(GStatus.leadingPlayerIndex, -_doubledPts);
                        }
                        
                        // The trick's whole penalty, a negative number or 0, goes to the winner.
                        GM.AddPoints (leadPlayerIndex, GStatus.pointTotal);

                        GM.countPoints = false;
                    }

                    // Cleared after every full trick, counted or not, so the next trick starts
                    // from 0.
                    GStatus.pointTotal = 0;

                    if (!tExitConditionsMet) {
                        GStatus.curPlayer.SetValueAndForceNotify (GStatus.players [leadPlayerIndex]);

                        // The 0.75-second wait leaves the full trick on the table. GatherCards
                        // then leads to DoneGathering, where the winner starts the next trick.
                        Observable.Timer(TimeSpan.FromSeconds(0.75)).Subscribe(_ =>
                        {
                            GM.GatherCards();
                        });
                    }
                } else {
                    IncrementPlayer (_waitType);
                }
            } else IncrementPlayer (_waitType);
        }

        if (tExitConditionsMet) {
            // Reset here so the Lorvilio 200/150/100/50 sequence starts over in the next contract.
            numClearPlayers = 0;

            if (GStatus.curKingdom.Value != Kingdom.Lorvilio) {
                LastHandController.instance.HidePrevHand ();
            }
            Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ =>
            {
                GM.EndKingdom(true);
            });

        }
    }

    /// <summary>
    /// Resetting curSuit to Suit.None lets the next card set the led suit. The winner, already made
    /// current player in EndTurn, becomes the leader and starts at once.
    /// </summary>
    void DoneGathering()
    {
        GStatus.curSuit = Suit.None;
        GStatus.leadingPlayerIndex = GStatus.curPlayer.Value.playerIndex;

        IncrementPlayer(EndTurnWaitType.Immediate, GStatus.curPlayer.Value.playerIndex);
    }

    /// <summary>
    /// Moves to the seat given by PlayerInfo.next and starts its turn: at once for Immediate, and
    /// after the matching delay for the other types. With a timer, this returns before the turn
    /// starts.
    /// </summary>
    void IncrementPlayer(EndTurnWaitType _waitType)
    {
        GStatus.curPlayer.SetValueAndForceNotify (GStatus.curPlayer.Value.next);

        double tAutoPlayWait = autoPlayWait;
        double tWait = normalWait;
        double tPassingWait = passingWait;

        switch (_waitType) {
            case EndTurnWaitType.Immediate:
                GM.StartTurn ();
                break;
            case EndTurnWaitType.Autoplay:
                Observable.Timer (TimeSpan.FromSeconds(tAutoPlayWait)).Subscribe (_ => {
                    GM.StartTurn ();
                });
                break;
            case EndTurnWaitType.NormalSpeed:
                Observable.Timer (TimeSpan.FromSeconds(tWait)).Subscribe (_ => {
                    GM.StartTurn ();
                });
                break;
            case EndTurnWaitType.Passing:
                Observable.Timer (TimeSpan.FromSeconds(tPassingWait)).Subscribe (_ => {
                    GM.StartTurn ();
                });
                break;
        }
    }

    //Player index specific
    void IncrementPlayer(EndTurnWaitType _waitType, int _playerIndex)
    {
        GStatus.curPlayer.SetValueAndForceNotify (GStatus.players[_playerIndex]);

        double tAutoPlayWait = autoPlayWait;
        double tWait = normalWait;
        double tPassingWait = passingWait;

        switch (_waitType) {
            case EndTurnWaitType.Immediate:
                GM.StartTurn ();
                break;
            case EndTurnWaitType.Autoplay:
                Observable.Timer (TimeSpan.FromSeconds(tAutoPlayWait)).Subscribe (_ => {
                    GM.StartTurn ();
                });
                break;
            case EndTurnWaitType.NormalSpeed:
                Observable.Timer (TimeSpan.FromSeconds(tWait)).Subscribe (_ => {
                    GM.StartTurn ();
                });
                break;
            case EndTurnWaitType.Passing:
                Observable.Timer (TimeSpan.FromSeconds(tPassingWait)).Subscribe (_ => {
                    GM.StartTurn ();
                });
                break;
        }
    }

    #region Math Helpers

    /// <summary>
    /// KingOfHearts ends once the king of hearts has been played, Queens once all four queens have,
    /// and Diamonds once all 13 diamonds have. Every contract, including those with no case here,
    /// ends once 52 cards have been played.
    /// </summary>
    bool ExitConditionsMet ()
    {
        bool tStopKingdom = false;

        switch (GStatus.curKingdom.Value) {
            case Kingdom.KingOfHearts:
                tStopKingdom = GStatus.cardsPlayed.Exists (c => c.suit == Suit.Hearts && c.face == 13);
                break;
            case Kingdom.Queens:
                tStopKingdom = GStatus.cardsPlayed.FindAll (c => c.face == 12).Count == 4;
                break;
            case Kingdom.Diamonds:
                tStopKingdom = GStatus.cardsPlayed.FindAll (c => c.suit == Suit.Diamonds).Count == 13;
                break;
        }

        if (tStopKingdom || GStatus.cardsPlayed.Count >= 52)
            return true;

        return false;

    }

    #endregion

}
