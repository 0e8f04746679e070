/*
 * Lets the player view and edit their display name and email and set a new password. While
 * enabled, it mirrors the BGM.displayName and BGM.email values into the read-only texts. The
 * Validify handlers enable each save button only for a usable entry. The Update handlers pass the
 * value to NM, show it locally and clear the input.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class AccountSettingsController : MonoBehaviour {

	public InputField displayNameInput;
	public InputField emailInput;
	public InputField passwordInput;
	public InputField verifyPasswordInput;

	public Text displayNameTextActive;
	public Text emailAddressTextActive;

	public Button displayNameSave;
	public Button emailAddressSave;
	public Button changePasswordSave;

	public Button displayNameEdit;
	public Button emailAddressEdit;
	public Button changePasswordEdit;

	public Image nonValidPasswordImage;
	public Image nonValidEmailImage;

	public GameObject showReenterPasswordLabel;

	/// <summary>
	/// Holds the subscriptions made in OnEnable so OnDisable can dispose them; it is created in
	/// Awake because OnEnable runs after Awake and adds to it.
	/// </summary>
	List<System.IDisposable> subscriberList;

	void Awake() {
		subscriberList = new List<System.IDisposable> ();
	}

	void OnEnable() {

		subscriberList.Add (BGM.displayName.Subscribe (_ => {
			displayNameTextActive.text = BGM.displayName.Value;
		}));
		subscriberList.Add (BGM.email.Subscribe (_ => {
			emailAddressTextActive.text = BGM.email.Value;
		}));
	}

	void OnDisable() {
		foreach (System.IDisposable temp in subscriberList) {
			temp.Dispose ();
		}
	}

	public void EditDisplayNameClicked() {
		Debug.LogError ("Edit Display Name Button Clicked");
		displayNameInput.text = displayNameTextActive.text;
	}

	public void EditEmailAddressClicked() {
		emailInput.text = emailAddressTextActive.text;
	}

	public void ChangePasswordClicked() {
	}

	public void UpdateDisplayName() {
		NM.SetNewDisplayName (displayNameInput.text);
		displayNameTextActive.text = displayNameInput.text;
		displayNameInput.text = "";
		displayNameSave.interactable = false;
	}

	public void UpdateEmailAddress() {
		NM.SetEmailAddress (emailInput.text);
		emailAddressTextActive.text = emailInput.text;
		emailInput.text = "";
		emailAddressSave.interactable = false;
	}

	public void UpdatePassword() {
		Debug.LogError ("Updating password to ................");
		NM.SetNewPassword (passwordInput.text);
		passwordInput.text = "";
		verifyPasswordInput.text = "";
	}

	public void ValidifyPassword () {
		// Save needs a non-empty password equal to its re-entry; e.g. "abc"/"abc" enables it,
		// "abc"/"" does not. The re-entry box stays locked and the prompt label shows while the
		// first field is empty, and the mismatch icon appears only once something is typed in the
		// re-entry.
		changePasswordSave.interactable = (passwordInput.text != "" && passwordInput.text == verifyPasswordInput.text);
		verifyPasswordInput.interactable = (passwordInput.text != "");
		showReenterPasswordLabel.SetActive (passwordInput.text == "");
		nonValidPasswordImage.gameObject.SetActive (verifyPasswordInput.text != "" && passwordInput.text != verifyPasswordInput.text);
	}

	public void ValidifyPasswordReentry () {
		
		nonValidPasswordImage.gameObject.SetActive (verifyPasswordInput.text != "" && passwordInput.text != verifyPasswordInput.text);

		changePasswordSave.interactable = (passwordInput.text != "" && passwordInput.text == verifyPasswordInput.text);
	}

	public void ValidifyDisplayName () {
		displayNameSave.interactable = (displayNameInput.text != "" && displayNameInput.text != displayNameTextActive.text);
	}

	public void ValidifyEmail () {
		// An empty or unchanged address hides the warning and disables save without any check;
		// otherwise NM.ValidateEmail decides, and its two callbacks enable or disable save.
		if (emailInput.text == "" || emailInput.text == emailAddressTextActive.text) {
			nonValidEmailImage.enabled = false;
			emailAddressSave.interactable = false;
		} else {
			NM.ValidateEmail (emailInput.text, null, nonValidEmailImage, false, () => {
				emailAddressSave.interactable = true;
			}, () => {
				emailAddressSave.interactable = false;
			});
		}
	}
}
