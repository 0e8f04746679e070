/// <summary>
/// Card suits in the order the card catalogue rows use: hearts, spades, diamonds, clubs. None marks
/// an empty trick.
/// </summary>
public enum Suit
{
    Hearts,
    Spades,
    Diamonds,
    Clubs,
    None
}
