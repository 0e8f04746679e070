/// <summary>
/// A card as a value: two infos are equal when suit and face match, whether doubled or not.
/// </summary>
public struct CardInfo
{
    public Suit suit;
    public int face;
    public bool isDoubled;

    public CardInfo(Suit _suit, int _face, bool _isDoubled)
    {
        suit = _suit;
        face = _face;
        isDoubled = _isDoubled;
    }

    public static bool operator ==(CardInfo a, CardInfo b)
    {
        return a.suit == b.suit && a.face == b.face;
    }

    public static bool operator !=(CardInfo a, CardInfo b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        return obj is CardInfo && (CardInfo)obj == this;
    }

    public override int GetHashCode()
    {
        return (int)suit * 100 + face;
    }
}
