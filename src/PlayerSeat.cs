/// <summary>
/// One seat of a match configuration.
/// </summary>
public class PlayerSeat
{
    public void Reset()
    {
    }
}
