/// <summary>
/// Card stages: GM sets Playable or NonPlayable when verifying, Playing for a played card, and
/// Waiting for the rest of its hand.
/// </summary>
public enum CardState
{
    Dealing,
    Dealt,
    InHand,
    Waiting,
    Playable,
    NonPlayable,
    Moving,
    Playing,
    Played,
    Clearing,
    Cleared
}
