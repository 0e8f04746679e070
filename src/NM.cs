using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Messages;
using UniRx;

/// <summary>
/// Static network side: session, account and economy here; friends and matchmaking in
/// NM.Friends.cs, real-time packets in NM.Packets.cs.
/// </summary>
public static partial class NM {

#region State
    // GameSparks is reachable / the session is authenticated (device or user) / a user account is logged in
    public static BoolReactiveProperty available = new BoolReactiveProperty(false);
    public static BoolReactiveProperty authenticated = new BoolReactiveProperty(false);
    public static BoolReactiveProperty isLoggedIn = new BoolReactiveProperty(false);

    public static MatchConfig matchConfig = new MatchConfig(GameType.None);
    public static NetworkManager nMan;
#endregion

#region Delegates and Events
    public delegate void unSyncDelegate();
    public static event unSyncDelegate OnUnSync;
    public delegate void networkInitializedDelegate(bool _isInitialized);
    public static event networkInitializedDelegate OnNetworkInitialized;
    public delegate void logoutDelegate();
    public static event logoutDelegate OnLogout;

    public delegate void matchAcceptedDelegate(MatchFoundMessage _msg);
    public static event matchAcceptedDelegate OnMatchAccepted;
    public delegate void matchRejectedDelegate();
    public static event matchRejectedDelegate OnMatchRejected;

    public delegate void friendInviteMSGDelegate(ScriptMessage_FriendInviteMSG _msg);
    public static event friendInviteMSGDelegate OnFriendInviteMSGreceived;
    public delegate void friendInviteResponseMSGDelegate(ScriptMessage_FriendInviteResponseMSG _msg);
    public static event friendInviteResponseMSGDelegate OnFriendInviteResponseMSGreceived;
    public delegate void friendUpdateMSGDelegate(ScriptMessage_FriendUpdateMSG _msg);
    public static event friendUpdateMSGDelegate OnFriendUpdateMSGreceived;
    public delegate void matchInviteMSGDelegate(ScriptMessage_MatchInviteMSG _msg);
    public static event matchInviteMSGDelegate OnMatchInviteMSGreceived;
    public delegate void matchInviteResponseMSGDelegate(ScriptMessage_MatchInviteResponseMSG _msg);
    public static event matchInviteResponseMSGDelegate OnMatchInviteResponseMSGreceived;
    public delegate void friendDeletedDelegate(ScriptMessage_FriendDeletedMSG _msg);
    public static event friendDeletedDelegate OnFriendDeleted;
    public delegate void launchFriendMatchDelegate(ScriptMessage_LaunchFriendMatchMSG _msg);
    public static event launchFriendMatchDelegate OnLaunchFriendMatchReceived;
#endregion

#region Answers
    /// <summary>
    /// A failed request is logged ("Could not " + _what) and calls _onFail; a successful one calls _onOk.
    /// </summary>
    static void Answer(GSTypedResponse _response, string _what, Action _onOk, Action _onFail) {
        if (_response.HasErrors) {
            Debug.LogError("Could not " + _what);
            _onFail?.Invoke();
        }
        else _onOk?.Invoke();
    }
#endregion

#region Session
    public static void AttachNetworkManager(NetworkManager _nMan) {
        nMan = _nMan;
        RTSessionManager.OnPacketReceived -= PacketReceived;
        RTSessionManager.OnPacketReceived += PacketReceived;
    }

    public static void IsNetworkInitializedAndConnected(bool _isConnected) {
        OnNetworkInitialized?.Invoke(_isConnected);
    }

    /// <summary>
    /// Guest login with this device.
    /// </summary>
    public static void LoginDevice() {
        new DeviceAuthenticationRequest().Send(_response => {
            if (_response.HasErrors) {
                Debug.LogError("Device login failed");
                authenticated.SetValueAndForceNotify(false);
                return;
            }
            LoggedIn(_response.UserId, _response.DisplayName);
        });
    }

    /// <summary>
    /// Login with the stored user name and password.
    /// </summary>
    public static void LoginUser(Action _onOk, Action _onFail) {
        new AuthenticationRequest().SetUserName(BGM.username.Value).SetPassword(BGM.password.Value).Send(_response => {
            if (_response.HasErrors) {
                Debug.LogError("User login failed for " + BGM.username.Value);
                // a refused user name and password are not kept
                BGM.username.Value = "";
                BGM.password.Value = "";
                _onFail();
                return;
            }
            LoggedIn(_response.UserId, _response.DisplayName);
            isLoggedIn.Value = true;
            _onOk?.Invoke();
        });
    }

    static void LoggedIn(string _userID, string _displayName) {
        BGM.userID.Value = _userID;
        BGM.displayName.Value = _displayName ?? "";
        GetAccountDetails();
        authenticated.Value = true;
    }

    /// <summary>
    /// Gold is the GOLD currency; experience and e-mail come in the script data.
    /// </summary>
    static void GetAccountDetails() {
        new AccountDetailsRequest().Send(_response => Answer(_response, "read the account details", () => {
            if (_response.DisplayName != null) BGM.displayName.Value = _response.DisplayName;
            if (_response.Currencies != null) BGM.gold.Value = _response.Currencies.GetInt("GOLD") ?? 0;
            if (_response.ScriptData != null) {
                BGM.expPoints.Value = _response.ScriptData.GetInt("exp") ?? 0;
                BGM.email.Value = _response.ScriptData.GetString("email") ?? "";
            }
        }, null));
    }

    /// <summary>
    /// The server is told the user leaves, then the local account is cleared and the connection
    /// reset (which brings back a guest login).
    /// </summary>
    public static void Logout() {
        new LogEventRequest_Logout().Send(_response => {
            ClearAccount();
        });
    }

    /// <summary>
    /// Another device took over this user: the local account is cleared without telling the server.
    /// </summary>
    public static void LogOutLostSession() {
        ClearAccount();
    }

    static void ClearAccount() {
        TerminateSession();
        BGM.username.Value = "";
        BGM.password.Value = "";
        BGM.userID.Value = "";
        BGM.displayName.Value = "";
        BGM.email.Value = "";
        BGM.gold.Value = 0;
        BGM.expPoints.Value = 0;
        OnLogout?.Invoke();
        GS.Reset();
    }

    /// <summary>
    /// The server ended this session.
    /// </summary>
    public static void TerminateSession() {
        isLoggedIn.Value = false;
        authenticated.Value = false;
    }

    public static void UnSync() {
        GM.isSynced = false;
        OnUnSync?.Invoke();
    }
#endregion

#region Account
    // a refused display name or e-mail address is shown again as it was
    public static void SetNewDisplayName(string _name) {
        new ChangeUserDetailsRequest().SetDisplayName(_name).Send(_response => Answer(_response, "change the display name",
            () => BGM.displayName.Value = _name, () => BGM.displayName.SetValueAndForceNotify(BGM.displayName.Value)));
    }

    public static void SetEmailAddress(string _email) {
        new LogEventRequest_SetEmailAddress().Set_EMAIL(_email).Send(_response => Answer(_response, "change the e-mail address",
            () => BGM.email.Value = _email, () => BGM.email.SetValueAndForceNotify(BGM.email.Value)));
    }

    public static void SetNewPassword(string _password) {
        new ChangeUserDetailsRequest().SetOldPassword(BGM.password.Value).SetNewPassword(_password)
            .Send(_response => Answer(_response, "change the password", () => BGM.password.Value = _password, null));
    }

    /// <summary>
    /// Checks the form of an e-mail address, then asks the server whether the address may be used,
    /// and shows the invalid image when not.
    /// </summary>
    public static void ValidateEmail(string _email, Image _validImage, Image _invalidImage, bool _allowEmpty, Action _onValid, Action _onInvalid) {
        if (!Regex.IsMatch(_email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) {
            EmailChecked(false, _invalidImage, _onValid, _onInvalid);
            return;
        }
        new LogEventRequest_ValidateEmail().Set_EMAIL(_email).Send(_response => {
            EmailChecked(!_response.HasErrors, _invalidImage, _onValid, _onInvalid);
        });
    }

    static void EmailChecked(bool _valid, Image _invalidImage, Action _onValid, Action _onInvalid) {
        _invalidImage.enabled = !_valid;
        if (_valid) _onValid();
        else _onInvalid();
    }
#endregion

#region Economy
    /// <summary>
    /// The server credits the gold; the balance is then read back from the account.
    /// </summary>
    public static void AddGold(int _gold) {
        new LogEventRequest_AddGold().Set_GOLD(_gold).Send(_response => Answer(_response, "add " + _gold + " gold", GetAccountDetails, null));
    }

    public static void AddExp(int _exp) {
        new LogEventRequest_AddExp().Set_EXP(_exp).Send(_response => Answer(_response, "add " + _exp + " experience", GetAccountDetails, null));
    }

    /// <summary>
    /// The item has been paid in the app store: the server grants it.
    /// </summary>
    public static void PurchaseItem(string _itemID, bool _withGold, Action _onOk, Action _onFail) {
        new LogEventRequest_PurchaseItem().Set_ITEMID(_itemID).Send(_response => Answer(_response, "buy " + _itemID, _onOk, _onFail));
    }
#endregion
}
