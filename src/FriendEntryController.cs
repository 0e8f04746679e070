/*
 * Shows one friend-list row: the name, a status colour picked from the state string, and a toggle
 * whose changes are copied into isChecked and reported through checkedAction, which the owner
 * sets.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FriendEntryController : MonoBehaviour{

	public Image statusImage;
	public Text usernameText;
	public Toggle checkBox;

	public bool isChecked;

	public string friendName;
	public string pID;
	public string state;

	public System.Action checkedAction;

	public void SetName (string _name) {
		friendName = _name;
		usernameText.text = friendName;
	}

	public void SetState (string _state) {
		state = _state;
		// Only the exact strings "online" and "offline" map to green and red; any other value,
		// null included, falls to yellow.
		switch (_state) {
		case "online":
			statusImage.color = Color.green;
			break;
		case "offline":
			statusImage.color = Color.red;
			break;
		default:
			statusImage.color = Color.yellow;
			break;
		}
	}

	public void PlayClick() {
		SoundManager.PlaySound (AudioDef.ButtonClick);
	}

	public void DestroyMe() {
		Destroy (gameObject);
	}

	public void OnCheck () {
		isChecked = checkBox.isOn;
		if (checkedAction != null) {
			checkedAction ();
		}
	}
}
