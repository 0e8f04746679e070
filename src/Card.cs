using UnityEngine;
using UniRx;

/// <summary>
/// One of the 52 live cards: its seat, state, scene object and the flags its view follows.
/// </summary>
public class Card
{
    public Suit suit;
    public int face;
    public int playerIndex;
    public CardState state;
    public bool expandRaise;

    public Transform transform;
    public CardController controller;

    public BoolReactiveProperty isFlipped = new BoolReactiveProperty(false);
    public BoolReactiveProperty isWaiting = new BoolReactiveProperty(false);
    public BoolReactiveProperty isHighlighted = new BoolReactiveProperty(false);
    public BoolReactiveProperty isDoubled = new BoolReactiveProperty(false);
    public BoolReactiveProperty isHighCard = new BoolReactiveProperty(false);

    public Card(Suit _suit, int _face)
    {
        suit = _suit;
        face = _face;
        playerIndex = -1;
        state = CardState.Cleared;
    }

    /// <summary>
    /// The card as it is now, doubled or not.
    /// </summary>
    public CardInfo CI
    {
        get { return new CardInfo(suit, face, isDoubled.Value); }
    }

    /// <summary>
    /// Back to an undealt card in the deck for the next deal.
    /// </summary>
    public void Clear()
    {
        playerIndex = -1;
        state = CardState.Cleared;
        expandRaise = false;

        isWaiting.Value = false;
        isHighlighted.Value = false;
        isDoubled.Value = false;
        isHighCard.Value = false;
        isFlipped.Value = false;

        if (controller != null)
        {
            controller.StopAllCoroutines();
        }

        if (transform != null)
        {
            CardManager.ReparentCard(transform);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            transform.localScale = Vector3.one;
        }
    }
}
