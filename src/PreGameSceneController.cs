using UnityEngine;

/// <summary>
/// Switches the screens of the pre-game scene. The splash is shown first; Play is the main menu
/// (MainController) and Store the store screen (LobbyController).
/// </summary>
public class PreGameSceneController : MonoBehaviour {
    public delegate void transitionStartedDelegate();
    public static event transitionStartedDelegate OnTransitionStarted;

    public SplashController splash;
    public MainController play;
    public LobbyController store;

    bool splashShowing = true;
    ScreenDef curScreen = ScreenDef.Play;

    void Start() {
        // the backgrounds of the pre-game screens, as GameManager does for the game table
        AssetLoaderManager.isPreGame = true;
        AssetLoaderManager.UpdateAspectRatio("pregame");
    }

    void OnDisable() {
        AssetLoaderManager.isPreGame = false;
    }

    public void SwitchScreen(ScreenDef _screen) {
        if (OnTransitionStarted != null)
            OnTransitionStarted();

        if (splashShowing) {
            splashShowing = false;
            splash.HideScreen();
        }
        else if (curScreen == ScreenDef.Play)
            play.HideScreen();
        else
            store.HideScreen();

        curScreen = _screen;
        if (_screen == ScreenDef.Play) {
            play.contents.SetActive(true);
            play.TransitionComplete();
        }
        else {
            store.gameObject.SetActive(true);
            store.TransitionComplete();
        }
    }
}
