using System;
using UniRx;

/// <summary>
/// Global state shared by both scenes. The settings kept on the device (user, password, card,
/// table, theme, music and sounds) are read from PersistanceManager by Load and written back
/// whenever they change.
/// </summary>
public class BGM {
    private static BGM instance;

    public static BGM Instance {
        get {
            if (instance == null) {
                instance = new BGM();
            }
            return instance;
        }
    }

    public delegate void ShowMSGDelegate(string _msg, double _duration, Action _actionAfter);
    public static event ShowMSGDelegate OnShowMSG;

    // account
    public static ReactiveProperty<string> userID = new ReactiveProperty<string>("");
    public static ReactiveProperty<string> username = new ReactiveProperty<string>("");
    public static ReactiveProperty<string> password = new ReactiveProperty<string>("");
    public static ReactiveProperty<string> displayName = new ReactiveProperty<string>("");
    public static ReactiveProperty<string> email = new ReactiveProperty<string>("");
    public static ReactiveProperty<int> gold = new ReactiveProperty<int>(0);
    public static ReactiveProperty<int> expPoints = new ReactiveProperty<int>(0);
    public static ReactiveProperty<int> peerID = new ReactiveProperty<int>(0);
    public static int maxExp = 100;

    // look and sound
    public static ReactiveProperty<string> curTheme = new ReactiveProperty<string>("");
    public static ReactiveProperty<string> curTable = new ReactiveProperty<string>("");
    public static ReactiveProperty<string> curCardBack = new ReactiveProperty<string>("");
    public static BoolReactiveProperty musicOn = new BoolReactiveProperty(true);
    public static BoolReactiveProperty musicOnGame = new BoolReactiveProperty(false);
    public static BoolReactiveProperty soundEffectsOn = new BoolReactiveProperty(true);

    public static bool otherLogin = false;
    public static bool returnToPlay = false;

    // rewarded video
    public static DateTime nextVideoViewTime = DateTime.MinValue;
    public static float videoAddDelayTime = 300f;

    static bool isLoading = false;

    /// <summary>
    /// Each stored setting saves itself on change; the first call of each subscription (with the
    /// current value) and the values set by Load are not written back.
    /// </summary>
    static BGM() {
        isLoading = true;
        SaveOnChange(username, PersistanceManager.SetUsername);
        SaveOnChange(password, PersistanceManager.SetPassword);
        SaveOnChange(curCardBack, PersistanceManager.SetCurrentCard);
        SaveOnChange(curTable, PersistanceManager.SetCurrentTable);
        SaveOnChange(curTheme, PersistanceManager.SetCurrentTheme);
        SaveOnChange(musicOn, PersistanceManager.SetPregameMusic);
        SaveOnChange(musicOnGame, PersistanceManager.SetGameMusic);
        SaveOnChange(soundEffectsOn, PersistanceManager.SetSoundsOn);
        isLoading = false;

        Load();
    }

    static void SaveOnChange<T>(ReactiveProperty<T> _setting, Action<T> _save) {
        _setting.Subscribe(_ => { if (!isLoading) _save(_setting.Value); });
    }

    /// <summary>
    /// Reads the stored settings; runs when the program starts and again whenever the stored
    /// preferences have been reloaded.
    /// </summary>
    public static void Load() {
        isLoading = true;
        username.Value = PersistanceManager.GetUsername();
        password.Value = PersistanceManager.GetPassword();
        curCardBack.Value = PersistanceManager.GetCurrentCard();
        curTable.Value = PersistanceManager.GetCurrentTable();
        curTheme.Value = PersistanceManager.GetCurrentTheme();
        musicOn.Value = PersistanceManager.GetPregameMusic();
        musicOnGame.Value = PersistanceManager.GetGameMusic();
        soundEffectsOn.Value = PersistanceManager.GetSoundsOn();
        isLoading = false;
    }

    public static void ShowMSG(string _msg, double _duration, Action _actionAfter = null) {
        if (OnShowMSG != null) {
            OnShowMSG(_msg, _duration, _actionAfter);
        }
    }

    public static void SwitchScreen(ScreenDef _screen) {
        PreGameSceneController pre = UnityEngine.Object.FindObjectOfType<PreGameSceneController>();
        if (pre != null) {
            pre.SwitchScreen(_screen);
        }
    }
}
