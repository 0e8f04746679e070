/*
 * Shows one incoming match challenge and forwards the player's answer. SyncData or SetController
 * fills the data entry, and setType turns the three flags into match-type words for the details
 * text. Accepting asks NM to accept, marks the match config as networked and between friends,
 * hands the data to MainAcceptHandler and removes the row. A MatchInviteResponse message flagged
 * delete from the same organizer also removes it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public struct MatchInviteEntry {
	public string controller;
	public bool isKingdoms;
	public bool isQuick;
	public bool isTeam;
	public List<string> players;

	/// <summary>
	/// The player list always starts with the controller.
	/// </summary>
	public MatchInviteEntry (string _controller, bool _isQuick, bool _isKingdoms, bool _isTeam) {
		controller = _controller;
		isKingdoms = _isKingdoms;
		isQuick = _isQuick;
		isTeam = _isTeam;

		Debug.LogError ("RECEIVED MATCH INVITE .....  IS_KINGDOMS ==> " + isKingdoms.ToString ());

		players = new List<string> ();
		players.Add(controller);
	}
}

public class GameInviteController : MonoBehaviour {
	public MatchInviteEntry data;

	public System.Action<MatchInviteEntry> MainAcceptHandler;
	public System.Action<string> MainDeclineHandler;

	string matchType;

	public Text details;

	void OnEnable() {
		NM.OnMatchInviteResponseMSGreceived += OnFriendMatchInviteMessage;
	}

	void OnDisable() {
		NM.OnMatchInviteResponseMSGreceived -= OnFriendMatchInviteMessage;
	}

	public void SetController (string _name) {
		data.controller = _name;

		UpdateDetails ();
	}

	public void SyncData (MatchInviteEntry _entry) {

		data = new MatchInviteEntry (_entry.controller, _entry.isQuick, _entry.isKingdoms, _entry.isTeam);
		// The fresh list from the constructor is replaced by the incoming one, so both entries
		// share one List instance.
		data.players = _entry.players;

		setType (_entry.isKingdoms, _entry.isQuick, _entry.isTeam);
	}

	public void SyncData (string _controller, bool _isQuick, bool _isKingdoms, bool _isTeam) {
		data = new MatchInviteEntry (_controller, _isQuick, _isKingdoms, _isTeam);

		UpdateDetails ();
	}

	void UpdateDetails() {
		// matchType starts with a space from setType, e.g. quick, kingdoms and team give "to a
		// quick kingdoms team match!"; before setType runs it is null and the text reads "to a
		// match!".
		details.text = data.controller + " has challenged you and others to a" + matchType + " match!";
	}

	public void OnAcceptMatch () {
		SoundManager.PlaySound (AudioDef.ButtonClick);
		NM.AcceptFriendMatchRequest (data.controller, () => {
			NM.matchConfig.isNetworked = true;
			NM.matchConfig.isFriend = true;

			if (MainAcceptHandler != null) {
				MainAcceptHandler(data);
			}
			Destroy(this.gameObject);
		}, () => {
			Debug.LogError("Error accepting match request");
		});
	}

	void OnFriendMatchInviteMessage(GameSparks.Api.Messages.ScriptMessage_MatchInviteResponseMSG _msg) {
		// GetBoolean returns a nullable, so a message without a delete flag is ignored.
		if (_msg.Data.GetBoolean ("delete") != null) {
			if (_msg.Data.GetBoolean ("delete").Value && _msg.Data.GetString ("organizer") == data.controller) {
				Destroy (gameObject);
			}
		}
	}

	public void OnDeclineMatch () {
		SoundManager.PlaySound (AudioDef.ButtonClick);
		if (MainDeclineHandler != null) {
			MainDeclineHandler (data.controller);
		}
	}
		
	public void setType(bool _isKingdoms, bool _isQuick, bool _isTeam) {
		matchType = "";
		if (_isQuick) {
			matchType += " quick";
		}
		if (_isKingdoms) {
			matchType += " kingdoms";
		} else {
			matchType += " complex";
		}
		if (_isTeam) {
			matchType += " team";
		}

		data.isKingdoms = _isKingdoms;
		data.isTeam = _isTeam;
		data.isQuick = _isQuick;

		UpdateDetails ();
	}
}
