/*
 * Drives one seat's on-screen widgets from GM events and GStatus reactive properties: the name and
 * table-score labels, the crown, the shine highlight, the pass knocker and the doubled-card icons.
 * OnEnable wires every handler and subscription, and OnDisable unhooks them and disposes the
 * subscriptions. Seat 0 never listens for double-downs, and on session close it keeps its name
 * label and icons, while the other seats clear both.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class PlayerController : MonoBehaviour
{
	public int playerIndex;

	/// <summary>
	/// Starts knocking when GM reports a pass for this seat, and has its coroutines stopped when
	/// the session closes.
	/// </summary>
	public KnockController pass;
	public GameObject crown;
	/// <summary>
	/// Records whether the crown was last turned to face (Y 0) or away (Y 90), so the subscriptions
	/// below don't start the same rotation twice.
	/// </summary>
	private bool crownShowing;

    public Text nameLabel;
    public Text tableScoreLabel;
    public GameObject kingHeartsIcon;
    public GameObject queenHeartsIcon;
    public GameObject queenSpadesIcon;
    public GameObject queenClubsIcon;
    public GameObject queenDiamondsIcon;
    public GameObject shine;


	/// <summary>
	/// Holds the reactive subscriptions made in OnEnable so OnDisable can dispose them; it is
	/// created in Awake because Awake runs before the first OnEnable adds to it.
	/// </summary>
	private List<IDisposable> subscriberList;

	private void Awake()
	{
        crownShowing = false;

        subscriberList = new List<IDisposable>();
	}

	/// <summary>
	/// Turns the crown about its local Y axis with iTween, keeping its current X and Z angles: Y 0
	/// shows it, and Y 90 turns it edge-on to hide it.
	/// </summary>
	private void ShowCrown(bool val)
	{
		Hashtable args = new Hashtable();
		Vector3 rot = crown.transform.localRotation.eulerAngles;

		// Makes the tween act on localRotation, the same space the starting angles were read from.
		args.Add("islocal", true);

        if (val)
        {
            crownShowing = true;
            rot.y = 0;
        }
        else
        {
            Debug.Log("Hiding crown for player => "+playerIndex);
            crownShowing = false;
            rot.y = 90;
        }

		args.Add("rotation", rot);
		iTween.RotateTo(crown, args);
	}


	private void Start()
	{

	}

    public void OnEnable()
    {
        GM.OnStartTurn += OnStartTurn;
        GM.OnEndOfTurn += OnEndTurn;
    	GM.OnCardPlayed += OnCardPlayed;
        GM.OnEndKingdom += EndKingdom;
        GM.OnPass += Pass;
        GM.OnCloseSession += CloseSession;

        if (playerIndex != 0)
        {
            GM.OnDoubleDown += OnDoubleDown;
        }

        // A UniRx ReactiveProperty sends its current value on subscribe, so both labels are filled
        // as soon as the object is enabled.
        subscriberList.Add(GStatus.players[playerIndex].name.Subscribe(_ => OnNameChange(GStatus.players[playerIndex].name.Value)));
    	subscriberList.Add(GStatus.players[playerIndex].tableScore.Subscribe(_ => OnTableScoreChange(GStatus.players[playerIndex].tableScore.Value)));

    	// The crown shows only while the chooser is visible and the chooser is this seat. For
    	// example, if seat 2 chooses, seat 2 turns it to Y 0, and any other seat still showing it
    	// turns it back to Y 90.
    	subscriberList.Add(GStatus.showKingdomChooser.Subscribe(_ => {
    		if (GStatus.kingdomChooser.Value.playerIndex == playerIndex && GStatus.showKingdomChooser.Value && !crownShowing)
    		{
    			ShowCrown(true);
    		}
    		else if (crownShowing)
    		{
    			ShowCrown(false);
    		}
    	}));

        // Applies the same rule when the chooser changes rather than the visibility, so whichever
        // property changes first, the crown ends up right.
        subscriberList.Add(GStatus.kingdomChooser.Subscribe(_ => 
            {
                if (crownShowing && !GStatus.showKingdomChooser.Value)
                {
                    ShowCrown(false);
                }
                else if (!crownShowing && GStatus.showKingdomChooser.Value && GStatus.kingdomChooser.Value.playerIndex == playerIndex)
                {
                    ShowCrown(true);
                }
            }));

        subscriberList.Add(GStatus.curPlayer.Subscribe(_ => 
        {
        }));
    }

    public void OnDisable()
    {
        GM.OnStartTurn -= OnStartTurn;
		GM.OnEndOfTurn -= OnEndTurn;
		GM.OnCardPlayed -= OnCardPlayed;
        GM.OnEndKingdom -= EndKingdom;
        GM.OnPass -= Pass;
        GM.OnCloseSession -= CloseSession;

        if (playerIndex != 0)
        {
            GM.OnDoubleDown -= OnDoubleDown;
        }

        foreach (IDisposable subscriber in subscriberList)
        {
	      	subscriber.Dispose();
        }
    }

    private void CloseSession(bool _isEarly)
    {
        // Stops this seat's coroutines and the knocker's, so no animation keeps running into the
        // cleared labels.
        StopAllCoroutines();
        pass.StopAllCoroutines();

        ShowCrown(false);
        shine.SetActive(false);

        if (playerIndex != 0)
        {
            nameLabel.text = "";
            queenClubsIcon.SetActive(false);
            queenDiamondsIcon.SetActive(false);
            queenHeartsIcon.SetActive(false);
            queenSpadesIcon.SetActive(false);
            kingHeartsIcon.SetActive(false);
        }

        tableScoreLabel.text = "";
    }

    private void Pass(int _playerIndex)
    {
        if (_playerIndex == playerIndex)
        {
		  	pass.StartKnocking(null);
        }
    }

    private void EndKingdom()
    {
        shine.SetActive(false);
        if (playerIndex != 0)
        {
            queenClubsIcon.SetActive(false);
            queenDiamondsIcon.SetActive(false);
            queenHeartsIcon.SetActive(false); 
            queenSpadesIcon.SetActive(false);
            kingHeartsIcon.SetActive(false);
        }

        // Also empties this seat's hand in the shared GStatus model, so this handler changes game
        // data as well as the view.
        GStatus.players[playerIndex].hand.Clear();

        // Hides the crown at kingdom end only when the seat is flagged and GM.lorvilioRedeal is
        // false; the flag is cleared so this happens once per flag.
        if (GStatus.players[playerIndex].removeKingdomSelectorIcon && !GM.lorvilioRedeal)
        {
            GStatus.players[playerIndex].removeKingdomSelectorIcon = false;
            Hashtable args = new Hashtable();
            Vector3 rot = crown.transform.localRotation.eulerAngles;

            crownShowing = false;

            args.Add("islocal", true);

            rot.y = 90;

            args.Add("rotation", rot);
            iTween.RotateTo(crown, args);
        }
    }

    public void SetShine(bool val)
    {
        shine.SetActive(val);
    }

    /// <summary>
    /// Shows the icon that matches a doubled card for this seat: face 12 picks the queen of that
    /// suit and face 13 in hearts picks the king of hearts. For example, face 12 in spades turns on
    /// queenSpadesIcon.
    /// </summary>
    private void OnDoubleDown(CardInfo _card, int _playerIndex)
    {
        if (_playerIndex == playerIndex)
        {
            if (queenClubsIcon != null && _card.suit == Suit.Clubs && _card.face == 12)
            {
                queenClubsIcon.SetActive(true);
            }

            if (queenClubsIcon != null && _card.suit == Suit.Diamonds && _card.face == 12)
            {
                queenDiamondsIcon.SetActive(true);
            }

            if (queenClubsIcon != null && _card.suit == Suit.Hearts && _card.face == 12)
            {
                queenHeartsIcon.SetActive(true);
            }

            if (queenClubsIcon != null && _card.suit == Suit.Spades && _card.face == 12)
            {
                queenSpadesIcon.SetActive(true);
            }

            if (queenClubsIcon != null && _card.suit == Suit.Hearts && _card.face == 13)
            {
                kingHeartsIcon.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The player who plays a card loses the shine. For seats other than 0, playing a doubled card
    /// hides the icon that OnDoubleDown showed for it.
    /// </summary>
    private void OnCardPlayed(CardInfo _card, int _playerIndex)
    {
        if (shine != null && shine.activeSelf && _playerIndex == playerIndex)
        {
            shine.SetActive(false);
        }

        if (playerIndex != 0)
        {
            if (_card.isDoubled)
            {
                if (queenClubsIcon != null && _card.suit == Suit.Clubs && _card.face == 12)
                {
                    queenClubsIcon.SetActive(false);
                }

                if (queenClubsIcon != null && _card.suit == Suit.Diamonds && _card.face == 12)
                {
                    queenDiamondsIcon.SetActive(false);
                }

                if (queenClubsIcon != null && _card.suit == Suit.Hearts && _card.face == 12)
                {
                    queenHeartsIcon.SetActive(false);
                }

                if (queenClubsIcon != null && _card.suit == Suit.Spades && _card.face == 12)
                {
                    queenSpadesIcon.SetActive(false);
                }

                if (queenClubsIcon != null && _card.suit == Suit.Hearts && _card.face == 13)
                {
                    kingHeartsIcon.SetActive(false);
                }
            }
        }
    }

    private void OnStartTurn()
    {
        if (shine != null)
        {
            // The shine turns on only when it is this seat's turn, four players exist and the hand
            // isn't empty; otherwise it turns off. For example, seat 2 on its turn with no cards
            // stays dark.
            if (!shine.activeSelf && GStatus.curPlayer != null && GStatus.players != null && GStatus.curPlayer.Value.playerIndex == playerIndex && GStatus.players.Length == 4 && GStatus.players[playerIndex].hand.Count > 0)
            {
                shine.SetActive(true);
            }
            else if (shine.activeSelf)
            {
                shine.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Every end of turn clears the shine, whatever the wait type, seat or scoring flag.
    /// </summary>
    private void OnEndTurn(EndTurnWaitType _waitType, int _playerIndex, bool _countPoints)
    {
        if (shine != null && shine.activeSelf)
        {
            shine.SetActive(false);
        }
    }

    private void OnTableScoreChange(int _val)
    {
        if (tableScoreLabel != null)
        {
            tableScoreLabel.text = _val.ToString() ?? "";
        }
    }

    private void OnNameChange(string _val)
    {
        if (nameLabel != null)
        {
            nameLabel.text = _val ?? "";
        }
    }
}
