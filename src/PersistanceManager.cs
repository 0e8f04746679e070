/*
 * Stores login credentials, cosmetic selections and audio and tutorial flags in Unity PlayerPrefs
 * under fixed keys. Strings are stored as given, while booleans are stored as the strings "1" and
 * "0". Every getter returns an empty string or a boolean derived from one when nothing has been
 * stored yet.
 */
using UnityEngine;


public static class PersistanceManager 
{
    /// <summary>
    /// Key names under which PlayerPrefs holds each setting; changing one makes existing saved
    /// values unreachable.
    /// </summary>
    private const string USERNAME = "USER";
    private const string PASSWORD = "PASSWORD";
    private const string CURRENT_CARD = "CURRENT_CARD";
    private const string CURRENT_TABLE = "CURRENT_TABLE";
    private const string CURRENT_THEME = "CURRENT_THEME";
    private const string MUSIC_ON_PREGAME = "MUSIC_ON_PREGAME";
    private const string MUSIC_ON_GAME = "MUSIC_ON_GAME";
    private const string SOUNDS_ON = "SOUNDS_ON";
    private const string TUTORIAL = "TUTORIAL";

    public static void SetUsername(string _input)
    {
        PlayerPrefs.SetString(USERNAME, _input);
    }

    public static string GetUsername()
    {
        return PlayerPrefs.GetString(USERNAME, "");
    }

    public static void SetPassword(string _input)
    {
        PlayerPrefs.SetString(PASSWORD, _input);
    }

    public static string GetPassword()
    {
        return PlayerPrefs.GetString(PASSWORD, "");
    }

    public static void SetCurrentCard (string _input) {
        // An empty selection is ignored, so the previously saved card stays in place.
        if (_input == "") return;
        PlayerPrefs.SetString(CURRENT_CARD, _input);
    }

    public static string GetCurrentCard()
    {
        return PlayerPrefs.GetString(CURRENT_CARD, "");
    }

    public static void SetCurrentTable(string _input) {
        // Same rule as the card: empty input keeps the saved table.
        if (_input == "") return;
        PlayerPrefs.SetString(CURRENT_TABLE, _input);
    }

    public static string GetCurrentTable()
    {
        return PlayerPrefs.GetString(CURRENT_TABLE, "");
    }

    public static void SetCurrentTheme(string _input)
    {
        // Same rule again: empty input keeps the saved theme.
        if (_input == "") return;
        PlayerPrefs.SetString(CURRENT_THEME, _input);
    }

    public static string GetCurrentTheme()
    {
        return PlayerPrefs.GetString(CURRENT_THEME, "");
    }

    public static void SetPregameMusic(bool _isOn){
        PlayerPrefs.SetString(MUSIC_ON_PREGAME, _isOn ? "1" : "0");
    }

    public static bool GetPregameMusic(){
        // An unset key counts as on, so pregame music defaults to enabled; any stored value other
        // than "1" means off.
        return PlayerPrefs.GetString(MUSIC_ON_PREGAME, "") == "1" || PlayerPrefs.GetString(MUSIC_ON_PREGAME, "") == "";
    }

    public static void SetGameMusic(bool _isOn){
        PlayerPrefs.SetString(MUSIC_ON_GAME, _isOn ? "1" : "0");
    }

    public static bool GetGameMusic(){
        // Unlike pregame music, an unset key counts as off here.
        return PlayerPrefs.GetString(MUSIC_ON_GAME, "") == "1";
    }

    public static void SetSoundsOn(bool _isOn){
        PlayerPrefs.SetString(SOUNDS_ON, _isOn ? "1" : "0");
    }

    public static bool GetSoundsOn(){
        // Sounds default to on when unset, as pregame music does.
        return PlayerPrefs.GetString(SOUNDS_ON, "") == "1" || PlayerPrefs.GetString(SOUNDS_ON, "") == "";
    }

    /// <summary>
    /// Storing "1" makes GetTutorial return true again.
    /// </summary>
    public static void ResetTutorial(){
        PlayerPrefs.SetString(TUTORIAL, "1");
    }

    public static bool GetTutorial(){
        // The first call stores "1" and returns true; no method in this class ever stores another
        // value for this key.
        if(PlayerPrefs.GetString(TUTORIAL, "") == "") {
            PlayerPrefs.SetString(TUTORIAL, "1");
            return true;
        }
        return PlayerPrefs.GetString(TUTORIAL, "") == "1";
    }
}
