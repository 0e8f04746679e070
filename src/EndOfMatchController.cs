/// <summary>
/// Guards the end of the match so the final standings are shown once.
/// </summary>
public static class EndOfMatchController
{
    public static bool isShowing = false;
}
