/*
 * Bridges GameSparks platform, match and session messages into the static NM members and reacts to
 * changes in their network state. Awake hands this component to NM, and Start subscribes to the
 * NM.authenticated and NM.available reactive values, so availability triggers a login and
 * authentication is reported through NM.IsNetworkInitializedAndConnected. OnEnable and OnDisable
 * add and remove the match and availability handlers as a pair. Card events from GM are turned
 * into RT packets only between calls to AttachNetworkGameListeners and DetachNetworkGameListeners.
 * A session-terminated message destroys friend and invite UI objects and logs out, with one
 * follow-up in the PreGame scene and another inside a match.
 */
using System;
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.RT;
using UnityEngine.SceneManagement;
using Random = System.Random;
using UniRx;

public class NetworkManager : MonoBehaviour {

#region Initialization and Setup

	/// <summary>
	/// Unity runs every Awake before any Start, so NM holds this component before the subscriptions
	/// in Start can fire.
	/// </summary>
	void Awake()
	{
        NM.AttachNetworkManager(this);
	}

	void Start()
	{
        // Listen to network status
        NM.authenticated.Subscribe(_ =>
        {
            // A UniRx reactive property delivers its current value on subscription, so this runs
            // once immediately as well as on each change.
            if (!NM.authenticated.Value)
            {
                NM.IsNetworkInitializedAndConnected(false);
                return;
            }
            NM.IsNetworkInitializedAndConnected(true);
        });

        NM.available.Subscribe(_ =>
        {
            // Logs in only when the service is available and not yet authenticated: an empty
            // stored username means a device login, otherwise a user login with a callback that
            // starts a device login.
            if (NM.available.Value && !NM.authenticated.Value)
            {
                if (BGM.username.Value == "")
                {
                    NM.LoginDevice();
                }
                else NM.LoginUser(null, () => NM.LoginDevice());
            }
            else if (!NM.available.Value) NM.IsNetworkInitializedAndConnected(false);
        });

        // Routes each GameSparks script message type to its NM handler.
        ScriptMessage_FriendInviteMSG.Listener += NM.FriendInviteMSGreceived;
        ScriptMessage_FriendInviteResponseMSG.Listener += NM.FriendInviteResponseMSGreceived;
        ScriptMessage_FriendUpdateMSG.Listener += NM.FriendUpdateMSGreceived;

        ScriptMessage_MatchInviteMSG.Listener += NM.MatchInviteMSGreceived;
        ScriptMessage_MatchInviteResponseMSG.Listener += NM.MatchInviteResponseMSGreceived;

        ScriptMessage_FriendDeletedMSG.Listener += NM.NotifyDeletedFriend;
        ScriptMessage_LaunchFriendMatchMSG.Listener += NM.ReceivedFriendLaunchMatch;

        // Resets GameSparks only if a login was recorded, so Start always leaves isLoggedIn false.
        if (NM.isLoggedIn.Value) GS.Reset();
        NM.isLoggedIn.Value = false;
        // Runs in addition to SessionTerminatedHandler, which OnEnable registers for the same
        // message.
        SessionTerminatedMessage.Listener += (msg) =>
        {
            Debug.LogError("Received a session terminated signal from scene ==> " + SceneManager.GetActiveScene().name);
            BGM.otherLogin = true;
            // Null checks skip entries whose Unity objects are already destroyed.
            foreach (GameObject obj in MainController.friendInviteObjects)
                if (obj != null) Destroy(obj);
            foreach (GameInviteController invite in MainController.matchInviteObjects)
                if (invite != null && invite.gameObject != null) Destroy(invite.gameObject);
            foreach (FriendEntryController friend in MainController.friends)
                if (friend != null && friend.gameObject != null) Destroy(friend.gameObject);
            MainController.friends.Clear();
            MainController.matchInviteObjects.Clear();
            // In PreGame the MainController invite and friend lists are cleared and the screen
            // returns to Play after a three-second message; the return skips the match teardown
            // below.
            if (SceneManager.GetActiveScene().name == "PreGame")
            {
                FindObjectOfType<MainController>().friendInvites.Clear();
                FindObjectOfType<MainController>().matchInvites.Clear();
                FindObjectOfType<MainController>().checkedFriends.Clear();
                NM.LogOutLostSession();
                BGM.ShowMSG("Another device has logged in with your username", 3f, () => 
                {
                    BGM.SwitchScreen(ScreenDef.Play);
                });
                return;
            }
            Debug.LogError("Terminating game session!");
            // In multiplayer the LeaveMatch packet is sent first and the session closed half a
            // second later, giving the packet time to go out before disconnecting.
            if(!GM.isSinglePlayer)
            {
                NM.SendStringPacket(MsgType.LeaveMatch, BGM.userID.Value);
                Observable.Timer(System.TimeSpan.FromSeconds(0.5)).Subscribe(_ => RTSessionManager.CloseSession());
            } else
            {
                RTSessionManager.CloseSession();
            }
            
            // Match config is reset and returnToPlay set before the message, so PreGame loads in a
            // clean state after the fade.
            NM.matchConfig.Reset();
            BGM.returnToPlay = true;
            NM.LogOutLostSession();
            BGM.ShowMSG("Another device has logged in with your username", 3f, () =>
            {
                Initiate.Fade("PreGame", Color.black, 4);
            });
        };
	}
#endregion

#region Handle Unity Lifecycle Events
	void OnApplicationFocus(bool focus) {

	}

	void OnApplicationPause(bool pause) {
	}

	void OnApplicationQuit()
	{
	}



    /// <summary>
    /// Each handler added here is removed in OnDisable by the same method group, so a disabled
    /// component receives none of these messages.
    /// </summary>
    void OnEnable()
    {
		GS.GameSparksAvailable += OnGamesparksAvailable;

		MatchFoundMessage.Listener += MatchFoundHandler;
		MatchNotFoundMessage.Listener += MatchNotFoundHandler;
		SessionTerminatedMessage.Listener += SessionTerminatedHandler;
    }

    void OnDisable()
    { 
        GS.GameSparksAvailable -= OnGamesparksAvailable;

        MatchFoundMessage.Listener -= MatchFoundHandler;
		MatchNotFoundMessage.Listener -= MatchNotFoundHandler;
		SessionTerminatedMessage.Listener -= SessionTerminatedHandler;
	}
#endregion

#region Setup In & Out Game Listeners
	/// <summary>
	/// Calls must pair with DetachNetworkGameListeners; attaching twice subscribes twice and sends
	/// every card packet twice.
	/// </summary>
	public void AttachNetworkGameListeners()
	{
		GM.OnCardPlayed += OnCardPlayed;
        GM.OnDoubleDown += OnCardDoubled;
        GM.OnEndKingdom += OnEndKingdom;
	}

	public void DetachNetworkGameListeners()
	{
		GM.OnCardPlayed -= OnCardPlayed;
        GM.OnDoubleDown -= OnCardDoubled;
        GM.OnEndKingdom -= OnEndKingdom;
    }
#endregion

#region Network Event Handlers

    void OnEndKingdom()
    {
        
    }

    void OnCardPlayed(CardInfo _c, int playerIndex)
    {

        int[] suitAndFace = { (int)_c.suit, _c.face };
        // Sends the local player's cards (index 0) and, when this client is the controller, cards
        // of AI players; for example an AI at index 2 on a non-controller sends nothing.
        if(playerIndex == 0 || (GM.isController && GStatus.players[playerIndex].isAI))
            NM.SendIntPacket(MsgType.PlayCard, suitAndFace);
    }

    void OnCardDoubled(CardInfo _c, int playerIndex)
    {
        // Unlike OnCardPlayed, a double-down is sent for any player index.
        int[] suitAndFace = { (int)_c.suit, _c.face };
        NM.SendIntPacket(MsgType.DoubleDownCard, suitAndFace);
    }

    void OnGamesparksAvailable(bool isAvailable){

            // Authentication is forced false before availability changes, so its subscribers
            // report disconnected first; SetValueAndForceNotify notifies even when the value is
            // unchanged.
            if(!isAvailable )
            {
                NM.authenticated.SetValueAndForceNotify(false);
			}
            NM.available.SetValueAndForceNotify(isAvailable);
    }

    void MatchFoundHandler(MatchFoundMessage _msg){
        // Match ID, group and short code are stored before accepting, because RTSessionManager
        // later reads matchConfig.matchID for its match details request.
        NM.matchConfig.matchID = _msg.MatchId;
        NM.matchConfig.matchGroup = _msg.MatchGroup;
        NM.matchConfig.matchShortCode = _msg.MatchShortCode;
        NM.AcceptMatch(_msg);
    }

    void MatchNotFoundHandler(MatchNotFoundMessage _msg){
        NM.RejectMatch();

    }

    void SessionTerminatedHandler(SessionTerminatedMessage _msg){
        Debug.LogError("Session has been terminated!!!!");
        NM.TerminateSession();
    }

#endregion
}
