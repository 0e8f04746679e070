/*
 * Shows one incoming friend invite; OnAccept and OnDecline pass the sender's name to handlers the
 * owner sets, and accepting also destroys the row.
 */
using UnityEngine;
using UnityEngine.UI;


public struct FriendInviteEntry {
	public Transform t;
	public string name;

	public FriendInviteEntry (Transform _t, string _name) {
		t = _t;
		name = _name;
	}
}

public class FriendInviteController : MonoBehaviour{

	public Text text;

	public string _name;
	public System.Action<string> OnAcceptButton;
	public System.Action<string> OnDeclineButton;

	public void OnAccept () {
		OnAcceptButton (_name);
		SoundManager.PlaySound (AudioDef.ButtonClick);
		Destroy (gameObject);
	}

	public void OnDecline () {
		// Declining does not destroy the row here.
		SoundManager.PlaySound (AudioDef.ButtonClick);
		if (OnDeclineButton != null) {
			OnDeclineButton (_name);
		}
	}
}
