/*
 * Keeps one player's hand as child cards of this transform and lays them out along an arc in
 * response to GM events. Deal, play, clear and resync events change the cards list, and
 * ArrangeCards then sorts the visible cards, places them, and asks each card's CardController to
 * move. Cards that finish a move report back through CardsDealtListener or
 * CardsDoneDealingListener, and that drives the deal forward. A new deal starts with separation at
 * 0, so cards stack in the center until all 13 are Dealt. The hand then fans out, and once all 13
 * are InHand, GM.DoneDealing is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class HandController : MonoBehaviour
{
	public Transform passObject;
	public float passobjectSeparation;

	/// <summary>
	/// Current horizontal spacing between cards. At 0 every card gets x 0, so the hand stacks in
	/// the center.
	/// </summary>
	public float separation = 0f;
	public float desiredSeparation;

	/// <summary>
	/// Radius of the arc the cards sit on. A card whose x lies farther than radius from the center
	/// gets y 0.
	/// </summary>
	public float radius;

	public int playerIndex;

	/// <summary>
	/// raiseHeight and expandRaiseAmount are the lift and scale given to raised cards, but
	/// ArrangeCards uses 0 and 1 instead while any card is Moving.
	/// </summary>
	public float raiseHeight;

	public float expandRaiseAmount;
	public float raiseSeparation;

	private void OnEnable()
	{
		GM.OnCardDealed += OnCardDealed;
		GM.OnStartDeal += ClearForNewDeal;
		GM.OnRefreshHand += ArrangeCardsPlayer;
		GM.OnCardPlayed += CardPlayed;
		GM.OnClearCards += CardsCleared;
		GM.OnEndKingdom += EndKingdom;
		GM.OnStartKingdom += OnStartKingdom;
		GM.OnCloseSession += CloseSession;
		// Every handler added here must be removed in OnDisable, or a
		// disabled hand keeps reacting to game events.
		GM.OnRescanState += ReSync;   
  	}

	private void OnDisable()
	{
		GM.OnCardDealed -= OnCardDealed;
		GM.OnStartDeal -= ClearForNewDeal;
		GM.OnRefreshHand -= ArrangeCardsPlayer;
		GM.OnCardPlayed -= CardPlayed;
		GM.OnClearCards -= CardsCleared;
		GM.OnEndKingdom -= EndKingdom;
		GM.OnStartKingdom -= OnStartKingdom;
		GM.OnCloseSession -= CloseSession;
		GM.OnRescanState -= ReSync;
  	}

	/// <summary>
	/// Rebuilds the hand from GStatus.players[playerIndex].hand. It hides current cards that are
	/// neither in the new hand nor on the table, then reactivates the matching Card objects from
	/// CardManager and spreads them at full separation.
	/// </summary>
	private void ReSync()
	{
   		foreach(Card c in cards)
   		{
   			// Cards lying on the table stay visible even though they leave this hand.
   			if (!GStatus.tableCards.Exists((CardInfo _c) => { return (_c.face == c.face) && (_c.suit == c.suit); }))
   				c.transform.gameObject.SetActive(false);
   		}
   		cards.Clear();

   		foreach (CardInfo c in GStatus.players[playerIndex].hand)
   		{
   			// Cards are matched by suit and face, not by object identity.
   			Card pc = CardManager.instance.cardList.Find((Card _c) => { return (_c.suit == c.suit) && (_c.face == c.face); });
   			pc.transform.gameObject.SetActive(true);
   			pc.state = CardState.InHand;
   			pc.playerIndex = playerIndex;
   			pc.transform.SetParent(transform);
			if (playerIndex == 2)
				pc.transform.rotation = new Quaternion();
   			cards.Add(pc);
   		}

   		separation = desiredSeparation;
		ArrangeCards();

   		Debug.LogError("**********  Synchronized hand #" + playerIndex);
   		// Each resynced hand adds one to GM.syncPoints.
   		GM.syncPoints++;
	}

	private void CloseSession(bool _isEarly)
	{
		gameObject.SetActive(false);
	}

	private void OnStartKingdom()
	{
	}

	private void EndKingdom()
	{
		separation = 0;
	}

	/// <summary>
	/// Matches by card info rather than by the event's player index, so only a hand holding the
	/// card changes. For hand 0, the raised state is reset on the cards that remain.
	/// </summary>
	private void CardPlayed(CardInfo _card, int _playerIndex)
	{
		if (cards.Exists((Card c) => { return (c.CI == _card); }))
		{
			Card toRemove = cards.Find((Card c) => { return (c.CI == _card); });

			cards.Remove(toRemove);

			if (playerIndex == 0)
			{
				foreach (Card c in cards.FindAll((Card ca) => { return (ca.expandRaise == true); }))
				{
					c.expandRaise = false;
				}
			}

			foreach (Card c in cards)
			{
				// Force-notify re-signals subscribers even when the value is already true.
				c.isWaiting.SetValueAndForceNotify(true);
			}

			ArrangeCards();
		}
	}

	/// <summary>
	/// Removes the cards without rearranging, so the remaining cards keep their places until the
	/// next arrange.
	/// </summary>
	private void CardsCleared(List<CardInfo> _cards)
	{
		foreach (CardInfo c in _cards)
		{
			if (cards.Exists((Card ca) => { return (ca.CI == c); }))
			{
				Card toRemove = cards.Find((Card ca) => { return (ca.CI == c); });
				cards.Remove(toRemove);
			}
		}
	}

	private void ArrangeCardsPlayer(int _playerIndex)
	{
		if (_playerIndex == playerIndex)
			ArrangeCards();
	}

	/// <summary>
	/// Empties the list without hiding the Card objects. With separation at 0, the next dealt cards
	/// stack in the center.
	/// </summary>
	private void ClearForNewDeal()
	{
		StopAllCoroutines();

		cards.Clear();
		separation = 0;
		isWaiting = true;
	}

	/// <summary>
	/// Only the hand whose index matches takes the card, and each card dealt triggers a fresh
	/// layout.
	/// </summary>
	private void OnCardDealed(Card _card, int _pIndex)
	{
		if (_pIndex == playerIndex)
		{
			_card.transform.SetParent(transform);

			if (playerIndex == 2)
				_card.transform.rotation = new Quaternion();

			cards.Add(_card);

			ArrangeCards();
		}
	}

	/// <summary>
	/// Called when a card in the Dealing state finishes its move. When the 13th card reaches Dealt,
	/// hand 0 unflips every card if this one is flipped, and spacing opens to desiredSeparation.
	/// The next arrange then moves the Dealt cards with CardsDoneDealingListener.
	/// </summary>
	private void CardsDealtListener(Card _card)
	{
		_card.state = CardState.Dealt;

		if (!_card.isWaiting.Value)
			_card.isWaiting.SetValueAndForceNotify(true);

		if (cards.FindAll((Card c) => { return c.state == CardState.Dealt; }).Count == 13)
		{
			if (playerIndex == 0 && _card.isFlipped.Value)
			{
				foreach (Card card in cards)
					card.isFlipped.SetValueAndForceNotify(false);
			}

			separation = desiredSeparation;
			ArrangeCards();
		}
	}

	private void CardsDoneDealingListener(Card _card)
	{
		// While separation is still 0 the hand has not fanned out yet, so a finished move does not
		// count as InHand.
		if (separation > 0)
		{
			_card.state = CardState.InHand;
		}

		if (cards.FindAll((Card c) => { return c.state == CardState.InHand; }).Count == 13)
		{
			isWaiting = true;

			GM.DoneDealing();
		}
	}

	private void UpdateSuitValues(List<Card> _cards)
	{
		bool heart = _cards.Exists(c => { return c.suit == Suit.Hearts; });
		bool spade = _cards.Exists(c => { return c.suit == Suit.Spades; });
		bool diamond = _cards.Exists(c => { return c.suit == Suit.Diamonds; });
		bool club = _cards.Exists(c => { return c.suit == Suit.Clubs; });

		bool[] a = { heart, spade, diamond, club };

		if (a[0] && a[2] && (!a[1]) && a[3])
		{
			suitValues[3] = 100;
		}
		else if (a[1] && a[3] && (!a[2]) && a[0])
		{
			suitValues[0] = 200;
		}
	}

	static int[] suitValues = { 0, 100, 200, 300 };

	/// <summary>
	/// Compares b to a, so each suit is ordered from the highest face down.
	/// </summary>
	private static int CardListSort(Card a, Card b)
	{
		return b.face.CompareTo(a.face);
	}

	/// <summary>
	/// Splits the cards into four groups by the Suit value 0 to 3, each sorted from high face to
	/// low. The group order changes when exactly one particular group is empty. For example, with
	/// groups 0, 2 and 3 present and 1 empty, the order is 0, 3, 2. Any other mix falls through to
	/// 0, 1, 2, 3.
	/// </summary>
	private List<Transform> SuitSort(List<Card> _list)
	{
		List<Transform> sorted = new List<Transform>();

		List<Transform>[] suits = { new List<Transform>(), new List<Transform>(), new List<Transform>(), new List<Transform>() };

		for(int i = 0; i < 4; i++)
		{
			List<Card> suit = new List<Card>(_list.FindAll((Card c) => { return c.suit == (Suit)i; }));

			suit.Sort(CardListSort);

			foreach (Card ca in suit)
				suits[i].Add(ca.transform);
		}

		bool heart = suits[0].Count > 0;
		bool spade = suits[1].Count > 0;
		bool diamond = suits[2].Count > 0;
		bool club = suits[3].Count > 0;

		if (heart && !spade && club && diamond)
		{
			sorted.AddRange(suits[0]);
			sorted.AddRange(suits[3]);
			sorted.AddRange(suits[2]);
		}
		else if (heart && spade && !club && diamond)
		{
			sorted.AddRange(suits[0]);
			sorted.AddRange(suits[1]);
			sorted.AddRange(suits[2]);
		}
		else if (!heart && spade && club && diamond)
		{
			sorted.AddRange(suits[1]);
			sorted.AddRange(suits[2]);
			sorted.AddRange(suits[3]);
		}
		else if (heart && spade && club && !diamond)
		{
			sorted.AddRange(suits[1]);
			sorted.AddRange(suits[0]);
			sorted.AddRange(suits[3]);
		}
		else
		{
			sorted.AddRange(suits[0]);
			sorted.AddRange(suits[1]);
			sorted.AddRange(suits[2]);
			sorted.AddRange(suits[3]);
		}

		return sorted;
	}

	/// <summary>
	/// Only cards in a dealing, in-hand or play state are laid out, so Moving cards and those in
	/// other states keep their own position.
	/// </summary>
	private void ArrangeCards()
	{
		isWaiting = false;

		// Figure out positions and rotations
		float maxBumpUp = 0.0f;

		List<Transform> final = new List<Transform>();

		CardPos[] desiredPositions = new CardPos[cards.Count];

		float thisExpandRaise = expandRaiseAmount;
		float thisRaiseHeight = raiseHeight;

		if (cards.Exists(cd => { return cd.state == CardState.Moving; }))
		{
			thisExpandRaise = 1;
			thisRaiseHeight = 0;
		}
		else
		{
			thisExpandRaise = expandRaiseAmount;
			thisRaiseHeight = raiseHeight;
		}

		List<Card> _cards = new List<Card>();

		for (int i = 0; i < cards.Count; i++)
		{
			if (cards[i].state == CardState.Dealt ||
				cards[i].state == CardState.Dealing || 
				cards[i].state == CardState.InHand || 
				cards[i].state == CardState.Waiting ||
				cards[i].state == CardState.Playable ||
				cards[i].state == CardState.NonPlayable)
			{
					_cards.Add(cards[i]);
			}
		}

		// Hand 0 is sorted fully by suit. Other hands show highlighted cards sorted, then plain
		// cards in list order, then doubled cards sorted.
		if (playerIndex == 0)
			final = SuitSort(_cards);
		else
		{
			List<Transform> _sorted = SuitSort(_cards.FindAll((Card c) => { return c.isHighlighted.Value && !c.isDoubled.Value; }));
			List<Card> _unsorted = _cards.FindAll((Card c) => { return !c.isHighlighted.Value && !c.isDoubled.Value; });
			List<Transform> _doublesSorted = SuitSort(_cards.FindAll((Card c) => { return !c.isHighlighted.Value && c.isDoubled.Value; }));

			for (int i = 0; i < _sorted.Count; i++)
				final.Add(_sorted[i]);

			for (int i = 0; i < _unsorted.Count; i++)
				final.Add(_unsorted[i].transform);

			for (int i = 0; i < _doublesSorted.Count; i++)
				final.Add(_doublesSorted[i]);
		}

		for (int i = 0; i < final.Count; i++)
		{
			// Sibling order follows the layout order, so later cards sit after earlier ones in the
			// hierarchy.
			final[i].SetSiblingIndex(i);
		}

		int numCards = final.Count;
		bool even = (numCards % 2) == 0;
		float firstY = 0f;

		for (int i = 0; i < final.Count; i++)
		{ 
			Transform t = final[i];

			// calcualte x
			float newX = 0;

			if (!even)
			{
				// With an odd count, the middle card sits at x 0. For 5 cards, i=0 gives
				// -2·separation and i=4 gives +2·separation. With an even count, cards are offset
				// by half a step: for 4 cards, i=0 gives -1.5·separation and i=3 gives
				// +1.5·separation.
				newX = -1 * ((numCards / 2) - i) * separation;
			}
			else
			{
				newX = -((numCards / 2) - i - 1) * separation - (separation * .5f);
			}

			// calculate y
			float newY = 0;

			// The square root is NaN when |x| exceeds radius, and in that case newY is left at 0.
			if (!float.IsNaN(Mathf.Sqrt(radius * radius - newX * newX)))
			{
				newY = Mathf.Sqrt(radius * radius - newX * newX);
			}

			if (i == 0)
			{
				firstY = newY;
			}

			// Turns each card from straight up toward its point on the arc, tilting it with the
			// curve.
			Quaternion rot = Quaternion.FromToRotation(new Vector2(0.0f, radius), new Vector2(newX, newY));

			// Subtracting the first card's height puts the leftmost card at y 0 and places the
			// others relative to it.
			Vector2 _pos = new Vector2(newX, newY - firstY);

			Vector3 _scale = Vector3.one;

			CardController cc = t.gameObject.GetComponent<CardController>();

			if (cc != null && cc.info.expandRaise)
			{
				_pos.y += thisRaiseHeight;
				_scale *= thisExpandRaise;
			}
			else if (cc != null)
			{
				if (cc.info.isHighlighted.Value || (cc.info.isDoubled.Value && cc.info.playerIndex != 0))
				{
					_pos.y += thisRaiseHeight;
					_scale *= thisExpandRaise;
				}
			}

			if (_pos.y > maxBumpUp)
				maxBumpUp = _pos.y;

			desiredPositions[i] = new CardPos(_pos, rot, _scale);
		}

		// The callback depends on state: Dealing cards report to CardsDealtListener, Dealt cards
		// report to CardsDoneDealingListener, and all others get no callback.
		for (int i = 0; i < final.Count; i++)
		{
			if (final[i].gameObject.GetComponent<CardController>().info.state == CardState.Dealing)
			{
				final[i].gameObject.GetComponent<CardController>().MoveCard(desiredPositions[i].pos, desiredPositions[i].rot, desiredPositions[i].scale, CardsDealtListener);
			}
			else if (final[i].gameObject.GetComponent<CardController>().info.state == CardState.Dealt)
			{
				final[i].gameObject.GetComponent<CardController>().MoveCard(desiredPositions[i].pos, desiredPositions[i].rot, desiredPositions[i].scale, CardsDoneDealingListener);
			}
			else
				final[i].gameObject.GetComponent<CardController>().MoveCard(desiredPositions[i].pos, desiredPositions[i].rot, desiredPositions[i].scale, null);
		}
	}
		
	/// <summary>
	/// Places a card at once with no animation and resets its scale to 1.
	/// </summary>
	void SnapCard(Transform _t, Vector2 _targetPos, Quaternion _targetRot)
	{
		_t.localPosition = _targetPos;
		_t.localRotation = _targetRot;
		_t.localScale = Vector3.one;
	}

	/// <summary>
	/// Target local position, rotation and scale for one card, computed before any card is moved.
	/// </summary>
	struct CardPos
	{
		public Vector3 pos;
		public Vector3 scale;
		public Quaternion rot;

		public CardPos(Vector3 _pos, Quaternion _rot, Vector3 _scale)
		{
			pos = _pos;
			scale = _scale;
			rot = _rot;
		}
	}

	public bool movingCard = false;
	private bool rearranging = false;

	public float dealSpeed;
	public float reArrangeSpeed;

	public bool isWaiting = true;

	public List<Card> cards = new List<Card>();
}
