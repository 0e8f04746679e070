/// <summary>
/// Selects a pre-game screen: Play shows the main menu, any other value the store.
/// </summary>
public enum ScreenDef
{
    Play,
    Store
}
