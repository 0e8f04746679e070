using GameSparks.Api.Requests;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Play screen's account box: a guest logs in or registers with a user name and a password, or
/// asks for a forgotten one (the recovery box is ForgotEmailController's).
/// </summary>
public class PlayController : MonoBehaviour {
    // What the play screen should open with, e.g. "register".
    public static string startMSG = "";

    public GameObject accountBox;
    public GameObject LoginBox;
    public GameObject RecoveryBox;

    public InputField usernameInput;
    public InputField passwordInput;

    public Button loginButton;
    public Button registerButton;

    // the Play screen is shown again (MainController.OnNewRegister) with what it should open with
    void OnEnable() {
        if (startMSG == "register") {
            accountBox.SetActive (true);
        }
        startMSG = "";
    }

    public void ValidifyLogin () {
        loginButton.interactable = registerButton.interactable = (usernameInput.text != "" && passwordInput.text != "");
    }

    /// <summary>
    /// The Play screen follows the user name; once logged in it is shown again for the user. A
    /// refused login leaves the device's guest login.
    /// </summary>
    public void Login () {
        BGM.username.Value = usernameInput.text;
        BGM.password.Value = passwordInput.text;
        NM.LoginUser (() => {
            accountBox.SetActive (false);
            BGM.SwitchScreen (ScreenDef.Play);
        }, () => {
            BGM.ShowMSG ("The user name or password is not right, please try again", 3);
            NM.LoginDevice ();
        });
    }

    public void Register () {
        new RegistrationRequest ().SetUserName (usernameInput.text).SetPassword (passwordInput.text).SetDisplayName (usernameInput.text).Send ((resp) => {
            if (resp.HasErrors) {
                BGM.ShowMSG ("That user name is already taken, please choose another one", 3);
            } else {
                Login ();
            }
        });
    }

    public void ForgotPassword () {
        LoginBox.SetActive (false);
        RecoveryBox.SetActive (true);
    }
}
