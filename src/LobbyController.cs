/*
 * Hides the lobby screen by deactivating its own object; TransitionComplete has an empty body.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyController : MonoBehaviour {
	public void HideScreen() {
		gameObject.SetActive (false);
	}
	public void TransitionComplete() {}

}
