/// <summary>
/// The contracts; the order matches the kingdom titles and buttons, so None goes last.
/// </summary>
public enum Kingdom
{
    KingOfHearts,
    Queens,
    Diamonds,
    Collection,
    Lorvilio,
    Complex,
    None
}
