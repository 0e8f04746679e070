/// <summary>
/// What the game is waiting for from the other players.
/// </summary>
public enum PlayState
{
    None,
    StartingKingdom,
    Dealing,
    ChoosingKingdom,
    DoublingDown,
    Playing
}
