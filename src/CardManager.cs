/*
 * Creates the 52 card objects, keeps them in one list and runs each deal: shuffling, a
 * split-and-riffle animation, dealing to four seats, and gathering a finished trick to its winner.
 * A deal starts when GM.OnStartDeal calls CutCards. The host or single player shuffles and, in a
 * networked game, sends each seat's hand, then waits for seats 1 to 3 to check in. Other clients
 * report ready, wait for GM.receivedDeal and rebuild the same order in CutCardsNetworked. Both
 * paths end in AnimateShuffle, whose child coroutines report back through shared done flags and
 * bool lists, and then DealCards. OnGatherCards finds the trick winner from GStatus.tableCards and
 * the current suit, and each card passed to OnGathered is removed from that list until
 * GM.DoneGathering is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CardManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run and cleared in OnDestroy; the static helpers GetCard and
    /// ReparentCard go through it, and only ReparentCard checks it for null.
    /// </summary>
    public static CardManager instance;

    // Servers as an index to identify cards
    public Sprite[] cardImageCatalogueHearts;
    public Sprite[] cardImageCatalogueSpades;
    public Sprite[] cardImageCatalogueClubs;
    public Sprite[] cardImageCatalogueDiamonds;

    public Sprite cardBack;

    // Colors for card highlighting based on clickability
    public Color doubleDownColor;
    public Color unplayableColor;
    public Color highCardColor;

    // The collider that cards will be checked against before mouse up
    public BoxCollider2D tableCollider;

    // The time wait between dealt cards
    public float dealSpeed;

    // Templates for card creation
    public GameObject cardPrefab;

    // card lookup
    public Sprite[,] cardImageCatalogue;

    // Lists where cards are stored following creation
    public List<Card> cardList;

    // time stamp
    private float timeStamp;

    // flags for rotation and movmement
    private bool isLeftMoveDone;
    private bool isLeftRotateDone;
    private bool isRightMoveDone;
    private bool isRightRotateDone;
    
    // flag for shuffle animation
    public bool isDone;

    /// <summary>
    /// One entry per started MoveIn or RotateIn coroutine; each one that finishes flips the first
    /// false entry to true, so the lists count completions rather than tracking specific cards.
    /// </summary>
    private List<bool> moveInBoolList;
    private List<bool> rotateInBoolList;

    /// <summary>
    /// Never read; four per-seat lists are created in Awake.
    /// </summary>
    private List<CardInfo>[] _player;
    private List<CardInfo> _presetCards;

    void Awake()
    {
        _player = new List<CardInfo>[4];
        _player[0] = new List<CardInfo>();
        _player[1] = new List<CardInfo>();
        _player[2] = new List<CardInfo>();
        _player[3] = new List<CardInfo>();
        _presetCards = new List<CardInfo>();
        // A second manager leaves the existing instance in place but still builds its own cards
        // below.
        if (instance == null)
        {
            instance = this;
        }
        cardList = new List<Card>();
        cardImageCatalogue = new Sprite[4, 13];

        // Rows are filled hearts, spades, diamonds, clubs, which is not the field order; each of
        // the four arrays must hold at least 13 sprites or this loop throws.
        for (int i = 0; i < 13; i++)
        {
            cardImageCatalogue[0, i] = cardImageCatalogueHearts[i];
            cardImageCatalogue[1, i] = cardImageCatalogueSpades[i];
            cardImageCatalogue[2, i] = cardImageCatalogueDiamonds[i];
            cardImageCatalogue[3, i] = cardImageCatalogueClubs[i];
        }

        // Creates suits 0 to 3 cast to Suit with faces 2 to 14, so cardList index is suit * 13 +
        // (face - 2); suit 1, face 14 sits at index 25.
        for (int i = 0; i < 4; i++)
        {
            for (int j = 2; j <= 14; j++)
            {
                cardList.Add(CardController.CreateCard(cardPrefab, transform, this, j, (Suit)i, tableCollider));
            }
        }
    }

    /// <summary>
    /// Stores the new back sprite and pushes it into every existing card's back image so all cards
    /// keep matching cardBack.
    /// </summary>
    public void UpdateCardBacks(Sprite _newImg)
    {
        cardBack = _newImg;
        foreach(Card c in cardList)
        {
            c.transform.gameObject.GetComponent<CardController>().backImage.sprite = _newImg;

        }
    }

    void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Matches by CI with == and returns the first card found, or the default value when none
    /// matches; instance must be set.
    /// </summary>
    public static Card GetCard(CardInfo _card)
    {
        return instance.cardList.Find((Card c) => c.CI == _card);
    }

    public static void ReparentCard(Transform t)
    {
        if(instance != null)
        {
            t.SetParent(instance.transform);
        }
    }

    /// <summary>
    /// Handlers are added here and removed in OnDisable in matching pairs, so a disabled or
    /// destroyed manager receives no game or network events.
    /// </summary>
    private void OnEnable()
    {
        GM.OnStartDeal += CutCards;
        GM.OnEndKingdom += EndKingdom;
        GM.OnGatherCards += OnGatherCards;
        GM.OnCloseSession += CloseSession;
        NM.OnUnSync += UnSync;
    }

    private void OnDisable()
    {
        GM.OnStartDeal -= CutCards;
        GM.OnEndKingdom -= EndKingdom;
        GM.OnGatherCards -= OnGatherCards;
        GM.OnCloseSession -= CloseSession;
        NM.OnUnSync -= UnSync;
    }

    /// <summary>
    /// Stops any shuffle, wait or deal coroutine on this manager; coroutines running on individual
    /// cards keep going.
    /// </summary>
    private void UnSync()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Unlike UnSync, this also stops each card's own coroutines and hides all 52 cards.
    /// </summary>
    private void CloseSession(bool _isEarly)
    {
        StopAllCoroutines();

        foreach(Card c in cardList)
        {
            c.transform.GetComponent<CardController>().StopAllCoroutines();
            c.transform.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The winner has the highest face among table cards of GStatus.curSuit, starting from the
    /// first such card. With curSuit hearts and table H5, S14, H11, D3, the spade ace is ignored
    /// and H11 wins. The seat comes from the matching Card's playerIndex, and every table card is
    /// then sent to that seat's clear position.
    /// </summary>
    private void OnGatherCards()
    {
        CardInfo highC = GStatus.tableCards.Find((CardInfo c) => c.suit == GStatus.curSuit);
        foreach(CardInfo c in GStatus.tableCards.FindAll((CardInfo c)=> c.suit == GStatus.curSuit))
        {
            if(c.face > highC.face)
            {
                highC = c;
            }
        }

        int winnerIndex = cardList.Find((Card ca) => ca.suit == highC.suit && ca.face == highC.face).playerIndex;
        for(int i =0; i< GStatus.tableCards.Count; i++)
        {
            Card x = cardList.Find((Card ca) => ca.suit == GStatus.tableCards[i].suit && ca.face == GStatus.tableCards[i].face);
            // Cleared only when set, since SetValueAndForceNotify notifies subscribers even when
            // the value is unchanged.
            if(x.isHighCard.Value)
            {
                x.isHighCard.SetValueAndForceNotify(false);
            }
            x.state = CardState.Clearing;

            // Reparenting before the clear animation keeps the card under this transform, where
            // AnimateShuffle later looks for its children.
            x.transform.SetParent(this.transform);
            x.transform.GetComponent<CardController>().ClearToPlayer(TableController.playerClearPositions[winnerIndex]);
        }
    }

    /// <summary>
    /// Receives each gathered card; _param must be a Card or the cast throws. Removal matches by
    /// suit and face, so it finds the CardInfo entry in tableCards.
    /// </summary>
    public void OnGathered (System.Object _param)
    {
        Card _card = (Card)_param;
        _card.isHighCard.SetValueAndForceNotify(false);
        GStatus.tableCards.RemoveAll((CardInfo c) => c.suit == _card.CI.suit && c.face == _card.CI.face);

        // When the last table card is removed, GM.DoneGathering is called, before this last card
        // is hidden.
        if (GStatus.tableCards.Count == 0)
        {
            GM.DoneGathering();
        }
        _card.controller.gameObject.SetActive(false);
    }

    void EndKingdom()
    {
        StartCoroutine(WaitForClear());
    }

    IEnumerator WaitForClear()
    {
        // Polls every 0.1 seconds until no iTween component is left in the scene, so the next deal
        // does not start while cards are still moving.
        while(FindObjectOfType<iTween>() != null)
        {
            yield return new WaitForSeconds(0.1f);
        }
        GM.StartDeal();
    }

    /// <summary>
    /// Converts a list of cards into their card infos
    /// </summary>
    public static List<CardInfo> ConvertCardList(List<Card> _cards)
    {
        List<CardInfo> NewCards = new List<CardInfo>();
        foreach(Card c in _cards)
        {
            NewCards.Add(c.CI);
        }
        return NewCards;
    }
     /// <summary>
     /// Causes the card managing logic to shuffle the cards and deal them in the
     /// Animate
     /// </summary>
    public void CutCards()
    {
        //Sanity Checks
        if(!GM.isSynced)
        {
            return;
        }



        // Only the single player or the controlling host shuffles; every other networked client
        // takes the else branch and waits for the host's deal.
        if (GM.isSinglePlayer || (!GM.isSinglePlayer && GM.isController))
        {

            //cleanup
            StopAllCoroutines();

            foreach (Card c in cardList)
            {
                c.Clear();
                c.transform.gameObject.SetActive(true);
            }

            // For animation
            isLeftMoveDone = false;
            isLeftRotateDone = false;
            isRightMoveDone = false;
            isRightRotateDone = false;
            isDone = false;
            moveInBoolList = new List<bool>();
            rotateInBoolList = new List<bool>();

            //////////////////

            //Flip all cards
            foreach (Card c in cardList)
            {
                // Forced notification makes every card react even if it was already flipped.
                c.isFlipped.SetValueAndForceNotify(true);
            }

            //Shuffle cards and prepare for deal
            List<Card> unShuffledCards = new List<Card>(cardList);
            List<Card> shuffledCards = new List<Card>();

            // Takes a random remaining card each pass; Random.Range with int arguments excludes
            // the upper bound, so index stays inside the shrinking list and each of the 52 cards
            // moves over exactly once.
            while (unShuffledCards.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, unShuffledCards.Count);
                shuffledCards.Add(unShuffledCards[index]);
                unShuffledCards.RemoveAt(index);
            }


            if (!GM.isSinglePlayer)
            {
                GM.handsHolder[0].Clear();
                GM.handsHolder[1].Clear();
                GM.handsHolder[2].Clear();
                GM.handsHolder[3].Clear();

                // Seat j's hand is the block shuffledCards[j * 13] to [j * 13 + 12], kept in that
                // order with seat j's player ID; seat 2 gets cards 26 to 38. SendCardsToHands
                // deals from the same slots, so the sent hands match the animated deal.
                for (int i = 0; i < 13; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        Card c = shuffledCards[j * 13 + i];
                        GM.handsHolder[j].Add(new NetCardDef((int)c.suit, c.face, GStatus.players[j].pID));

                    }
                }

                for(int i = 0; i < 4; i++)
                {
                    NM.SendHands(i);
                }

            }


            // set AIs Ready
            for (int i = 1; i < 4; i++)
            {

                // Seat 0 is the host; AI or disconnected seats are marked checked in here so
                // WaitToStartKingdom does not wait on them.
                if (GStatus.players[i].isAI || GStatus.players[i].disconnected)
                {
                    GM.startKingdomCheckedIn[i] = true;
                }

            }

            GM.cardBuffer.Clear();
            GM.doubledCardBuffer.Clear();
            GM.receivedKingdom = Kingdom.None;

            // wait for other players to dispose of their old cards
            GM.waitingState = PlayState.StartingKingdom;
            // The shuffled list is handed on so the animation and the deal use this exact order.
            StartCoroutine(WaitToStartKingdom(shuffledCards));
        }
        else
        {
            // clear old cards
            GM.cardBuffer.Clear();
            // A client clears its buffers before telling the controller it is ready, then polls
            // for the host's hands.
            GM.doubledCardBuffer.Clear();
            GM.receivedKingdom = Kingdom.None;
            // let the controller player know you are ready
            NM.SendStringPacket(MsgType.ReadyForKingdom, BGM.userID.Value);

            // wait  for the controller player to give you the go ahead
            GM.waitingState = PlayState.Dealing;
            StartCoroutine(WaitForReadyDeal());
        }
    }

    /// <summary>
    /// Client side of a deal, run once the hands arrive: rebuilds the host's 52-card order from
    /// GM.handsHolder so slot j * 13 + i holds seat j's card i, then clears the holder and runs the
    /// same shuffle animation.
    /// </summary>
    public void CutCardsNetworked()
    {
        if(!GM.isSynced)
        {
            return;
        }

        // Reset first so the next WaitForReadyDeal waits for a fresh deal instead of passing on
        // this one's flag.
        GM.receivedDeal = false;

        //cleanup
        StopAllCoroutines();

        foreach (Card c in cardList)
        {
            c.Clear();
            c.transform.gameObject.SetActive(true);
        }


        // For animation
        isLeftMoveDone = false;
        isLeftRotateDone = false;
        isRightMoveDone = false;
        isRightRotateDone = false;
        isDone = false;
        moveInBoolList = new List<bool>();
        rotateInBoolList = new List<bool>();

        //////////////////

        //Flip all cards
        foreach (Card c in cardList)
        {
            c.isFlipped.SetValueAndForceNotify(true);
        }

        //Get cards from hands 
        List<Card> shuffledCards = new List<Card>(cardList);
        // The copy only gives the list 52 slots; every slot is overwritten from the hands, and
        // each hand must hold 13 entries.
        for (int i = 0; i < 13; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                NetCardDef nc = GM.handsHolder[j][i];
                shuffledCards[j * 13 + i] = cardList.Find((Card ca) => (int)ca.suit == nc.suit && ca.face == nc.face);
            }
        }

        GM.handsHolder[0].Clear();
        GM.handsHolder[1].Clear();
        GM.handsHolder[2].Clear();
        GM.handsHolder[3].Clear();


        StartCoroutine(AnimateShuffle(shuffledCards));

    }

    /// <summary>
    /// Called as the last step of AnimateShuffle; StopAllCoroutines ends leftover animation
    /// coroutines on this manager, including the caller, which has nothing left to run.
    /// </summary>
    public void DealCards(List<Card> _dealtCards)
    {
        StopAllCoroutines();
        StartCoroutine(SendCardsToHands(_dealtCards));
    }
    /// <summary>
    /// Have the client wait until they have been communicated with the 
    /// cards to start dealing tehm
    /// </summary>
    /// <returns>The for ready deal.</returns>
    IEnumerator WaitForReadyDeal()
    {
        while (!GM.receivedDeal)
        {
            yield return new WaitForSeconds(.1f);
        }
        GM.waitingState = PlayState.None;
        CutCardsNetworked();
    }
    /// <summary>
    /// Have the host wait for all clients to give him the thumbs up to start dealing
    /// </summary>
    /// <returns>The to start kingdom.</returns>
    IEnumerator WaitToStartKingdom(List<Card> _dealtCards)
    {
        // wait fro all players to check in
        while(GM.startKingdomCheckedIn[1] == false || GM.startKingdomCheckedIn[2] == false || GM.startKingdomCheckedIn[3] == false)
        {
            yield return new WaitForSeconds(.1f);
        }

        // reset
        GM.waitingState = PlayState.None;
        // Cleared so the next deal needs fresh check-ins from seats 1 to 3.
        GM.startKingdomCheckedIn[1] = GM.startKingdomCheckedIn[2] = GM.startKingdomCheckedIn[3] = false;

        // start animating
        StartCoroutine(AnimateShuffle(_dealtCards));
    }

    /// <summary>
    /// Sends the cards to hands.
    /// </summary>
    /// <returns>The cards to hands.</returns>
    /// <param name="_dealtCards">Dealt cards.</param>
    IEnumerator SendCardsToHands(List<Card> _dealtCards)
    {
        // Deals round-robin: pass i gives card i of each seat's block to seats 0 to 3 in turn, 52
        // deals spaced dealSpeed seconds apart; seat 1's third card is _dealtCards[15].
        for(int i = 0; i < 13; i++)
        {
            for(int j = 0; j < 4; j++)
            {
                // The slide sound starts only when nothing is playing, so rapid deals don't stack
                // it.
                if (!SoundManager.IsPlaying())
                {
                    SoundManager.PlaySound(AudioDef.CardSlide);
                }
                _dealtCards[j * 13 + i].state = CardState.Dealing;
                GM.DealCard(_dealtCards[j * 13 + i], j);
                yield return new WaitForSeconds(dealSpeed);
            }
        }
    }

    /// <summary>
    /// Each fixed step covers Time.deltaTime * 5 of the remaining distance to the anchored origin,
    /// so the card slows as it nears and snaps once under 1 unit away. The yield comes before any
    /// marking, so the false entry AnimateShuffle adds right after StartCoroutine exists before
    /// this coroutine sets one true.
    /// </summary>
    IEnumerator MoveIn(RectTransform p_trans)
    {
        float speed = 5;
        Vector3 dest = Vector3.zero;

        do
        {
            yield return new WaitForFixedUpdate();
            p_trans.anchoredPosition = Vector3.Lerp(p_trans.anchoredPosition, dest, Time.deltaTime * speed);
        } while (Vector3.Distance(p_trans.anchoredPosition, dest) >= 1f);
        p_trans.anchoredPosition = dest;
        moveInBoolList[moveInBoolList.IndexOf(false)] = true;
    }

    /// <summary>
    /// Turns every card in the list toward p_angle together and finishes only when all are within 1
    /// degree on the local y angle; then it snaps them to the target and sets the left or right
    /// rotate flag.
    /// </summary>
    IEnumerator RotateOut(List<RectTransform> p_list, Vector3 p_angle , bool p_isLeft = true)
    {
        float speed = 10f;
        Quaternion dest = Quaternion.Euler( p_angle);
       
        bool isDone;
        do
        {
            yield return new WaitForFixedUpdate();

            isDone = true;
            foreach (RectTransform arr_ele in p_list)
            {
                arr_ele.rotation = Quaternion.Lerp(arr_ele.rotation, dest, Time.deltaTime * speed);
                if (Mathf.Abs(arr_ele.localEulerAngles.y - dest.eulerAngles.y) >= 1f)
                {
                    isDone = false;
                }
            }
            
        } while (!isDone);

        foreach (RectTransform arr_ele in p_list)
        {
            arr_ele.rotation = dest;
        }
        if(p_isLeft)
        {
            isLeftRotateDone = true;
        }
        else
        {
            isRightRotateDone = true;
        }
    }

    /// <summary>
    /// Each target is the start position pushed 70 units along the card's own right axis, negated
    /// for the left side, plus half a unit per sibling index, so deeper cards fan out further; a
    /// left card at sibling index 10 with right = (1, 0) goes to start - (75, 0). Cards stop within
    /// 1 unit and are not snapped.
    /// </summary>
    IEnumerator MoveOut(List<RectTransform> p_list, bool p_isleft = true)
    {
        float speed = 5f;
        // generate a list
        List<Vector3> destList = new List<Vector3>();
        for (int i = 0; i < p_list.Count; i++)
        {
            destList.Add(p_list[i].anchoredPosition + (Vector2)(p_isleft ? -p_list[i].right : p_list[i].right) * 70f + (Vector2)(p_isleft ? -p_list[i].right * p_list[i].GetSiblingIndex() : p_list[i].right * p_list[i].GetSiblingIndex()) * .5f);
        }
        
        bool isDone;
        do
        {
            yield return new WaitForFixedUpdate();
            isDone = true;
            for (int i = 0; i < p_list.Count; i++)
            {
                RectTransform arr_ele = p_list[i];
                arr_ele.anchoredPosition = Vector3.Lerp(arr_ele.anchoredPosition, destList[i], Time.deltaTime * speed);
                if (Vector3.Distance(arr_ele.anchoredPosition, destList[i]) >= 1f)
                {
                    isDone = false;
                }
            }
        } while (!isDone);

        if (p_isleft)
        {
            isLeftMoveDone = true;
        }
        else
        {
            isRightMoveDone = true;
        }
    }


    /// <summary>
    /// Same pattern as MoveIn for rotation: turns back to no rotation at speed 7.5, snaps within 1
    /// degree on y, then marks one rotateInBoolList entry.
    /// </summary>
    IEnumerator RotateIn(RectTransform p_trans)
    {
        float speed = 15f/2;
        Quaternion dest = Quaternion.Euler(Vector3.zero);

        do
        {
            yield return new WaitForFixedUpdate();
            p_trans.rotation = Quaternion.Lerp(p_trans.rotation, dest, Time.deltaTime * speed);
        } while (Mathf.Abs(p_trans.localEulerAngles.y - dest.eulerAngles.y) >= 1f);
        p_trans.rotation = dest;
        rotateInBoolList[rotateInBoolList.IndexOf(false)] = true;
    }

    /// <summary>
    /// The first 26 children form the left half and the next 26 the right, so the manager needs at
    /// least 52 children; the deal order comes only from _dealtCards, not from this split.
    /// </summary>
    IEnumerator AnimateShuffle(List<Card> _dealtCards)
    {
        List<RectTransform> leftList = new List<RectTransform>();
        List<RectTransform> rightList = new List<RectTransform>();
        for (int i = 0; i < 26; i++)
        {
            //lefList
            leftList.Add(transform.GetChild(i).GetComponent<RectTransform>());
           // exchange positions so no issue with colliders
            rightList.Add(transform.GetChild((26 + i)).GetComponent<RectTransform>());
        }
        
        timeStamp = Time.realtimeSinceStartup;
        isLeftMoveDone = false;
        StartCoroutine(RotateOut(leftList, new Vector3(0, -60, -10), true));
        StartCoroutine(MoveOut(leftList, true));
        // The right half starts 0.1 seconds after the left, and the loop below holds until all
        // four move and rotate flags are set.
        yield return new WaitForSeconds(.1f);
        isRightRotateDone = false;
        StartCoroutine(RotateOut(rightList, new Vector3(0, 60, 10), false));
        StartCoroutine(MoveOut(rightList, false));
        while (!isLeftMoveDone || !isLeftRotateDone || !isRightMoveDone || !isRightRotateDone)
        {
            yield return new WaitForFixedUpdate();
        }
        // push right list siblings down
        for (int i = 0; i < 26; i++)
        {
            // Moving right card i to sibling 2i + 1 interleaves the halves: after right[0] goes to
            // 1 the order starts L0 R0 L1, and after all 26 it is L0 R0 L1 R1 ... L25 R25 when the
            // cards are the only children.
            rightList[i].SetSiblingIndex(i*2 +1);
        }

        // prepare for next phase
        moveInBoolList = new List<bool>();
        rotateInBoolList = new List<bool>();

        // do the loop
        SoundManager.PlaySound(AudioDef.Shuffle);
        // Every 0.05 seconds two right cards, then one fixed step later two left cards, slide and
        // turn back to the centre; 13 passes cover all 26 cards per side and add 52 entries to
        // each bool list.
        for(int i =0; i < 13; i++)
        {
            yield return new WaitForSeconds(.05f);
            // right card out then in
            StartCoroutine(MoveIn(rightList[i * 2]));
            StartCoroutine(RotateIn(rightList[i * 2]));
            moveInBoolList.Add(false);
            rotateInBoolList.Add(false);
            StartCoroutine(MoveIn(rightList[i * 2+1]));
            StartCoroutine(RotateIn(rightList[i * 2+1]));
            moveInBoolList.Add(false);
            rotateInBoolList.Add(false);

            yield return new WaitForFixedUpdate();

            // left card out then in
            StartCoroutine(MoveIn(leftList[i* 2]));
            StartCoroutine(RotateIn(leftList[i* 2]));
            moveInBoolList.Add(false);
            rotateInBoolList.Add(false);
            StartCoroutine(MoveIn(leftList[i* 2+1]));
            StartCoroutine(RotateIn(leftList[i* 2+1]));
            moveInBoolList.Add(false);
            rotateInBoolList.Add(false);

        }
        // device if all left cards pefrorm
        while (moveInBoolList.FindAll(x => x == false).Count > 0 || rotateInBoolList.FindAll(x => x == false).Count > 0)
        {
            yield return new WaitForFixedUpdate();
        }
        // Once every entry is true, moving all left then all right cards to the end puts them back
        // as L0..L25 R0..R25 at the end of the sibling list.
        foreach (RectTransform cc in leftList)
        {
            cc.SetAsLastSibling();
        }
        foreach (RectTransform cc in rightList)
        {
            cc.SetAsLastSibling();
        }

        // isDone is public and marks the animation as finished before dealing begins.
        isDone = true;
        DealCards(_dealtCards);
    }
}
