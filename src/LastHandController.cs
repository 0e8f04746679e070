/*
 * Records the last finished trick in GStatus.prevHand and shows its cards, placing each sprite in
 * the image slot of the seat that holds the card; HidePrevHand clears that record and hides the
 * panel. One static instance is set on Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the last finished trick, each card in the slot of the seat that played it.
/// </summary>
public class LastHandController : MonoBehaviour
{
    public static LastHandController instance;

    public GameObject content;
    public Image[] cardImages;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        // Cleared only when it still points here, so a newer instance set by its own Awake
        // survives this one's destruction.
        if (instance == this)
        {
            instance = null;
        }
    }

    public void ShowPrevHand(List<CardInfo> _cards)
    {
        GStatus.prevHand.Clear();
        GStatus.prevHand.AddRange(_cards);

        if (cardImages != null && CardManager.instance != null)
        {
            foreach (CardInfo c in _cards)
            {
                Card card = CardManager.GetCard(c);
                if (card != null && card.playerIndex >= 0 && card.playerIndex < cardImages.Length && cardImages[card.playerIndex] != null)
                {
                    // Columns start at face 2, so an ace (face 14) reads column 12.
                    cardImages[card.playerIndex].sprite = CardManager.instance.cardImageCatalogue[(int)c.suit, c.face - 2];
                    cardImages[card.playerIndex].enabled = true;
                }
            }
        }

        if (content != null)
        {
            content.SetActive(true);
        }
    }

    public void HidePrevHand()
    {
        GStatus.prevHand.Clear();

        if (content != null)
        {
            content.SetActive(false);
        }
    }
}
