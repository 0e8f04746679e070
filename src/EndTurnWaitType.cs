/// <summary>
/// How long to wait before the next turn starts.
/// </summary>
public enum EndTurnWaitType
{
    Immediate,
    Autoplay,
    NormalSpeed,
    Passing
}
