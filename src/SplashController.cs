/*
 * Keeps the splash screen up until two things have both happened: the initialWaitTime timer has
 * run out, and a network initialization result (success or failure) has arrived. Then it switches
 * the background manager to the Play screen. Whichever comes second triggers the switch.
 * goToPlayScene records an early network result, doneWaiting records an expired timer, and
 * isListeningToNetwork stops a second switch.
 */
using UnityEngine;

public class SplashController : MonoBehaviour {
    public GameObject contents;
    public GameObject cardFlipping;
    public float initialWaitTime;
    public RectTransform canvas;
    public AssetLoaderManager al;

    /// <summary>
    /// Set when a network result arrives before the timer, or at Start when already authenticated.
    /// </summary>
    private bool goToPlayScene = false;
    private bool doneWaiting = false;
    private bool isListeningToNetwork = false;

    void Awake() {
    }

    void Start () {
        al.UpdateSplashScreen();

        // The timer runs GoToPlayScene once after initialWaitTime seconds.
        Invoke("GoToPlayScene", initialWaitTime);
        isListeningToNetwork = true;
        // back from a match, the network object kept across scenes is connected already
        goToPlayScene = NM.authenticated.Value;
    }

    void OnEnable() {
        PreGameSceneController.OnTransitionStarted += OnTransitionStarted;
        NM.OnNetworkInitialized += OnNetworkInitialized;

        al.UpdateSplashScreen();

        cardFlipping.SetActive(true);
    }

    void OnDisable() {
        PreGameSceneController.OnTransitionStarted -= OnTransitionStarted;
        NM.OnNetworkInitialized -= OnNetworkInitialized;
    }

    void OnTransitionStarted() {
        cardFlipping.SetActive(false);
        StopAllCoroutines();
    }

    public void HideScreen() {
        contents.SetActive(false);
    }

    public void TransitionComplete() {
    }

    /// <summary>
    /// Success and failure follow the same path. Both either switch now, if the timer has already
    /// fired, or leave the switch to GoToPlayScene.
    /// </summary>
    void OnNetworkInitialized(bool _isInitialized) {
        if (isListeningToNetwork) {
            Debug.Log("Are we authenticated?? ===> " + _isInitialized.ToString());
            if (_isInitialized) {
                if (doneWaiting) {
                    isListeningToNetwork = false;
                    BGM.SwitchScreen(ScreenDef.Play);
                }
                else
                    goToPlayScene = true;
            }
            else if (doneWaiting) {
                isListeningToNetwork = false;
                BGM.SwitchScreen(ScreenDef.Play);
            }
            else
                goToPlayScene = true;
        }
    }

    /// <summary>
    /// If a network result is already in, switch now. Otherwise mark the wait as done, so that
    /// OnNetworkInitialized performs the switch.
    /// </summary>
    void GoToPlayScene() {
        if (goToPlayScene) {
            isListeningToNetwork = false;
            BGM.SwitchScreen(ScreenDef.Play);
        }
        else
            doneWaiting = true;
    }
}
