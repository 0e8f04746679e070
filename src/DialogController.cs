/*
 * Drives one shared dialog panel in three modes: a timed message with no buttons, an OK prompt and
 * a yes/no prompt. While enabled it listens for BGM.OnShowMSG and NM.OnLogout. It keeps the
 * callbacks of the last prompt until a button closes the panel. It bumps the shown counter on
 * every display so that a timer from an earlier message leaves a later one open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class DialogController : MonoBehaviour {

	public GameObject content;
	public Button okButton;
	public Button yesButton;
	public Button noButton;
	public Text msg;

	Action okAction;
	Action yesAction;
	Action noAction;
	// counts what has been shown, so a timer hides only its own message
	int shown;

	void OnEnable() {
		NM.OnLogout += OnLogout;
		BGM.OnShowMSG += Show;
	}

	void OnDisable() {
		NM.OnLogout -= OnLogout;
		BGM.OnShowMSG -= Show;
	}

	void OnLogout () {
		content.SetActive (false);
	}

	/// <summary>
	/// A timed message appears only when the panel is idle; e.g. message 1 opens with id 1, then an
	/// OK prompt replaces it and shown becomes 2, so message 1's timer sees id != shown, leaves the
	/// prompt open and still runs its after action.
	/// </summary>
	public void Show(string _msg, double _duration, Action _actionAfter) {
		if (!content.activeSelf) {
			int id = ++shown;
			msg.text = _msg;
			okButton.gameObject.SetActive (false);
			yesButton.gameObject.SetActive (false);
			noButton.gameObject.SetActive (false);

			content.SetActive (true);
			Observable.Timer (System.TimeSpan.FromSeconds (_duration)).Subscribe (_ => {
				if (content != null && content.activeSelf && id == shown) {
					content.SetActive (false);
				}
				if (_actionAfter != null) {
					_actionAfter();
				}
			});
		} else if (_actionAfter != null) {
			// another dialog is showing: the message is dropped, but what comes after it still runs
			Observable.Timer (System.TimeSpan.FromSeconds (_duration)).Subscribe (_ => _actionAfter());
		}
	}

	public void Show(string _msg, Action _onOK) {
		shown++;
		okAction = _onOK;
		msg.text = _msg;
		okButton.gameObject.SetActive (true);
		yesButton.gameObject.SetActive (false);
		noButton.gameObject.SetActive (false);

		content.SetActive (true);
	}

	public void Show(string _msg, Action _onYes, Action _onNo) {
		shown++;

		yesAction = _onYes;
		noAction = _onNo;

		msg.text = _msg;
		okButton.gameObject.SetActive (false);
		yesButton.gameObject.SetActive (true);
		noButton.gameObject.SetActive (true);

		content.SetActive (true);
	}

	public void OnOkButton() {
		if (okAction != null) {
			okAction ();
		}
		content.SetActive (false);
	}

	public void OnYesButton(){
		if (yesAction != null) {
			yesAction ();
		}
		content.SetActive (false);
	}

	public void OnNoButton(){
		if (noAction != null) {
			noAction ();
		}
		content.SetActive (false);
	}
}
