/*
 * Runs the choice of the next kingdom. When GM signals that a pick is due, PickKingdom takes one
 * of four paths: a forced pick when one kingdom remains, buttons plus a timer for the local
 * chooser, an automatic pick by the controller for AI or simulation, or waiting for a pick
 * received over the network. Every path ends by writing GStatus.curKingdom, and the subscription
 * set up in OnEnable reacts to that. Picks are sent with NM.SendIntPacket unless the game is
 * single player.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using UniRx;

public class KingdomController : MonoBehaviour
{
	public TimerController timer;

	public GameObject internalObjects;

	public RectTransform box;

	/// <summary>
	/// Both arrays are indexed by the number of available kingdoms minus one. For example, 3 left
	/// gives padding 145 and width 603.3.
	/// </summary>
	int[] adjustAmounts = { 281, 215, 145, 68, 0 };
	float[] widthAdjustments = {603.3f, 603.3f, 603.3f, 748.86f, 860.78f};

	public GameObject[] kingdomTitle;

	public GameObject[] kingdomButtons;

	public HorizontalLayoutGroup layoutGroup;

	int availKingdoms = 5;

	List<IDisposable> subscriberList;

	private void Awake()
	{
		subscriberList = new List<IDisposable>();
	}

	private void OnEnable()
	{
		GM.OnReadyToPickKingdom += PickKingdom;
		GM.OnCloseSession += CloseSession;
		NM.OnUnSync += UnSync;

		// Choosing a kingdom removes it from the available list, shows its title, counts down
		// remaining kingdoms (not on a Lorvilio redeal, and only when synced) and starts it.
		subscriberList.Add(GStatus.curKingdom.Subscribe((Kingdom _) =>
		{
			ClearKingdomTitles();

			if (GStatus.curKingdom.Value != Kingdom.None)
			{
				GStatus.availableKingdoms.Remove(GStatus.curKingdom.Value);
				kingdomTitle[(int)GStatus.curKingdom.Value].SetActive(true);

				if (!GM.lorvilioRedeal && GM.isSynced)
					GStatus.remainingKingdoms.Value--;

				GM.StartKingdom();
			}
		}));
	}

	private void OnDisable()
	{
		GM.OnReadyToPickKingdom -= PickKingdom;
		GM.OnCloseSession -= CloseSession;
		NM.OnUnSync -= UnSync;

		foreach (IDisposable s in subscriberList)
			s.Dispose();
	}

	private void UnSync()
	{
		StopAllCoroutines();
		internalObjects.SetActive(false);
	}

	private void CloseSession(bool _isEarly)
	{
		StopAllCoroutines();
		internalObjects.SetActive(false);
	}

	public void PickKingdom()
	{
		if (GM.isSynced && !GM.sessionClosed)
		{
			GM.isPickingKingdom = true;
			// Counted before the pick: the curKingdom subscriber removes the kingdom it starts.
			bool forced = GStatus.availableKingdoms.Count == 1;

			if (forced)
			{
				GStatus.curKingdom.SetValueAndForceNotify(GStatus.availableKingdoms[0]);
				GStatus.kingdomChooser.Value.removeKingdomSelectorIcon = true;
			}
			else if (GStatus.kingdomChooser.Value == GM.me && !GM.simulate)
			{
				for (int i = 0; i < kingdomButtons.Length; i++)
				{
					kingdomButtons[i].SetActive(GStatus.availableKingdoms.Contains((Kingdom)i));
				}

				int idx = GStatus.availableKingdoms.Count - 1;
				layoutGroup.padding.left = adjustAmounts[idx];
				Vector2 size = box.sizeDelta;
				size.x = widthAdjustments[idx];
				box.sizeDelta = size;

				internalObjects.SetActive(true);

				// When the timer runs out, the UI is hidden and an automatic pick is made and sent
				// for the chooser.
				timer.StartTimer(delegate
				{
					StopAllCoroutines();
					internalObjects.SetActive(false);
					GM.isPickingKingdom = false;
					Kingdom _k = AutoPickKingdom(new List<Kingdom>(GStatus.availableKingdoms));

					GM.waitingState = PlayState.None;

					GStatus.curKingdom.SetValueAndForceNotify(_k);

                    if (!GM.isSinglePlayer)
                        NM.SendIntPacket(MsgType.PickKingdom, (int)GStatus.curKingdom.Value);
				});
			}
			else if (GM.isController)
			{
				// If AutoPickKingdom finds no match, the first available kingdom is used.
				if (GStatus.kingdomChooser.Value.isAI || GM.simulate)
				{
					Kingdom _k = AutoPickKingdom(new List<Kingdom>(GStatus.availableKingdoms));

					if (_k == Kingdom.None)
						_k = GStatus.availableKingdoms[0];

				    GStatus.curKingdom.SetValueAndForceNotify(_k);   
				}
			}

			// Forced and AI picks are already settled locally, so they are sent at once. Any other
			// case waits for the kingdom to arrive.
			bool ready = forced || ((GM.isController && GStatus.kingdomChooser.Value.isAI));

			if (!GM.isSinglePlayer)
			{
				if (ready)
				{
					GM.isPickingKingdom = false;

				    NM.SendIntPacket(MsgType.PickKingdom, (int)GStatus.curKingdom.Value);
				}
				else
				{
					if (GStatus.curKingdom.Value == Kingdom.None)
					{
						GM.readyToPickKingdom = true;
						GM.waitingState = PlayState.ChoosingKingdom;
						StartCoroutine(WaitForKingdomSelection());
					}
				}
			}
		}
	}

	/// <summary>
	/// Polls every 0.1 s until GM.receivedKingdom is set, then applies it and resets both flags for
	/// the next pick. SelectKingdom and the timer callback end this wait through StopAllCoroutines.
	/// </summary>
	IEnumerator WaitForKingdomSelection()
	{
		while (!GM.readyToPickKingdom || GM.receivedKingdom == Kingdom.None)
			yield return new WaitForSeconds(.1f);

		GM.isPickingKingdom = false;

		GM.waitingState = PlayState.None;

		GStatus.curKingdom.SetValueAndForceNotify(GM.receivedKingdom);

		GM.receivedKingdom = Kingdom.None;
		GM.readyToPickKingdom = false;
	}

	/// <summary>
	/// Picks for the current chooser from their hand and returns None if the session is closed. In
	/// the first pass, Complex and Queens are taken whenever available; Collection needs three or
	/// more cards of face 2. Diamonds is taken with no diamonds, or with fewer than three diamonds
	/// above face 10. The last pass takes the first available kingdom in a fixed order.
	/// </summary>
	Kingdom AutoPickKingdom (List<Kingdom> choices)
	{
		if (!GM.sessionClosed)
		{
			List<CardInfo> hand = GStatus.kingdomChooser.Value.hand;

			if (choices.Contains(Kingdom.Lorvilio))
			{
				// Lorvilio is taken early only if the hand holds exactly one card of face 2.
				if (hand.Exists((CardInfo c) => { return c.face == 2; }))
				{
					if (hand.FindAll((CardInfo c) => { return c.face == 2; }).Count <= 1)
					{
						return Kingdom.Lorvilio;
					}
				}
			}

			if (choices.Contains(Kingdom.Complex))
						return Kingdom.Complex;

			if (choices.Contains(Kingdom.Collection))
			{
				if (hand.Exists((CardInfo c) => { return c.face == 2; }))
				{
					if (hand.FindAll((CardInfo c) => { return c.face == 2; }).Count >= 3)
					{
						return Kingdom.Collection;
					}
				}
			}

			if (choices.Contains(Kingdom.Diamonds))
			{
				if ((hand.Exists((CardInfo c) => { return c.suit == Suit.Diamonds; }) &&
					hand.FindAll((CardInfo c) => { return c.suit == Suit.Diamonds && c.face > 10; }).Count < 3) ||
					(!hand.Exists((CardInfo c) => { return c.suit == Suit.Diamonds; })))
				{
					return Kingdom.Diamonds;
				}
			}

			if (choices.Contains(Kingdom.KingOfHearts))
			{
				// && binds tighter than ||, so this is: no hearts, or hearts with at least four
				// below face 13, or no heart of face 13 or more.
				if (!hand.Exists(c => { return c.suit == Suit.Hearts; }) ||
					(hand.Exists(c => { return c.suit == Suit.Hearts; }) &&
						hand.FindAll(c => { return (c.suit == Suit.Hearts && c.face < 13); }).Count >= 4 ||
						!hand.Exists(c => { return (c.suit == Suit.Hearts && c.face >= 13); })))
				{
					return Kingdom.KingOfHearts;
				}
			}

			if (choices.Contains(Kingdom.Queens))
					return Kingdom.Queens;

			if (choices.Contains(Kingdom.Lorvilio))
						return Kingdom.Lorvilio;

			if (choices.Contains(Kingdom.Complex))
				return Kingdom.Complex;

			if (choices.Contains(Kingdom.KingOfHearts))
						return Kingdom.KingOfHearts;

			if (choices.Contains(Kingdom.Queens))
				return Kingdom.Queens;

			if (choices.Contains(Kingdom.Diamonds))
						return Kingdom.Diamonds;

			if (choices.Contains(Kingdom.Collection))
						return Kingdom.Collection;
		}

		return Kingdom.None;
	}

	void ClearKingdomTitles()
	{
		foreach (GameObject g in kingdomTitle)
			g.SetActive(false);
	}

	/// <summary>
	/// Takes a name from a UI button. An unrecognized name leaves the kingdom as None.
	/// </summary>
	public void SelectKingdom(string _kingdom)
	{
		StopAllCoroutines();
		internalObjects.SetActive(false);

		GM.isPickingKingdom = false;
		Kingdom _k = Kingdom.None;

		switch (_kingdom)
		{
		case "collection": 		_k = Kingdom.Collection; 		break;
		case "king of hearts": 	_k = Kingdom.KingOfHearts;		break;
		case "diamonds": 		_k = Kingdom.Diamonds;			break;
		case "lorvilio": 			_k = Kingdom.Lorvilio;				break;
		case "queens":			_k = Kingdom.Queens;			break;
		case "complex":         _k = Kingdom.Complex;           break;
		}

		GM.waitingState = PlayState.None;
		GStatus.curKingdom.SetValueAndForceNotify(_k);

		timer.StopTimer();

        if (!GM.isSinglePlayer)
            NM.SendIntPacket(MsgType.PickKingdom, (int)GStatus.curKingdom.Value);
	}
}
