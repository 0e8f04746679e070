using UnityEngine;

public class PlayController : MonoBehaviour {
    // What the play screen should open with, e.g. "register".
    public static string startMSG = "";
}
