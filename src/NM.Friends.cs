using System;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Messages;

/// <summary>
/// Friends, friend matches and matchmaking.
/// </summary>
public static partial class NM {

#region Messages
    public static void FriendInviteMSGreceived(ScriptMessage_FriendInviteMSG _msg) {
        OnFriendInviteMSGreceived?.Invoke(_msg);
    }

    public static void FriendInviteResponseMSGreceived(ScriptMessage_FriendInviteResponseMSG _msg) {
        OnFriendInviteResponseMSGreceived?.Invoke(_msg);
    }

    public static void FriendUpdateMSGreceived(ScriptMessage_FriendUpdateMSG _msg) {
        OnFriendUpdateMSGreceived?.Invoke(_msg);
    }

    public static void MatchInviteMSGreceived(ScriptMessage_MatchInviteMSG _msg) {
        OnMatchInviteMSGreceived?.Invoke(_msg);
    }

    public static void MatchInviteResponseMSGreceived(ScriptMessage_MatchInviteResponseMSG _msg) {
        OnMatchInviteResponseMSGreceived?.Invoke(_msg);
    }

    public static void NotifyDeletedFriend(ScriptMessage_FriendDeletedMSG _msg) {
        OnFriendDeleted?.Invoke(_msg);
    }

    public static void ReceivedFriendLaunchMatch(ScriptMessage_LaunchFriendMatchMSG _msg) {
        OnLaunchFriendMatchReceived?.Invoke(_msg);
    }
#endregion

#region Friends
    // The answers' script data: GetFriends "friends" (objects with "username" and "id"), GetFriendStatus
    // "state" ("online", "offline" or another state such as in a match), GetFriendInvites "invites" (user
    // names), GetMatchInvites "invites" (objects with ORGANIZER, DETAILS, ONE, TWO, THREE).

    /// <summary>
    /// Calls _onFriend once per friend with its user name and player id.
    /// </summary>
    public static void GetFriends(Action<string, string> _onFriend) {
        new LogEventRequest_GetFriends().Send(_response => {
            if (_response.HasErrors || _response.ScriptData == null) {
                Debug.LogError("Could not read the friend list");
                return;
            }
            foreach (GSData fr in _response.ScriptData.GetGSDataList("friends") ?? new List<GSData>())
                _onFriend?.Invoke(fr.GetString("username"), fr.GetString("id"));
        });
    }

    /// <summary>
    /// Sets the state of the entry named _name in _friends, then calls _done.
    /// </summary>
    public static void GetFriendStatus(string _name, List<FriendEntryController> _friends, Action _done) {
        new LogEventRequest_GetFriendStatus().Set_FRIENDUSERNAME(_name).Send(_response => {
            if (_response.HasErrors || _response.ScriptData == null) {
                Debug.LogError("Could not read the status of " + _name);
                return;
            }
            FriendEntryController entry = _friends.Find(fr => fr != null && fr.friendName == _name);
            if (entry != null) entry.SetState(_response.ScriptData.GetString("state"));
            _done?.Invoke();
        });
    }

    public static void GetFriendStatus(FriendEntryController _entry, Action _done) {
        GetFriendStatus(_entry.friendName, new List<FriendEntryController> { _entry }, _done);
    }

    /// <summary>
    /// The user names of the players who asked to become friends.
    /// </summary>
    public static void GetFriendInvites(Action<List<string>> _done) {
        new LogEventRequest_GetFriendInvites().Send(_response => Answer(_response, "read the friend invites", () => {
            List<string> invites = _response.ScriptData == null ? null : _response.ScriptData.GetStringList("invites");
            _done?.Invoke(invites ?? new List<string>());
        }, null));
    }

    /// <summary>
    /// Accepts or declines the friend invite of _name; _done follows the server's success.
    /// </summary>
    public static void AcceptFriend(string _name, bool _accept, Action _done) {
        Action<GSTypedResponse> answer = _response => Answer(_response, "answer the friend invite of " + _name, _done, null);
        if (_accept) new LogEventRequest_AcceptFriendRequest().Set_FRIENDSUSERNAME(_name).Send(answer);
        else new LogEventRequest_DeclineFriendRequest().Set_FRIENDSUSERNAME(_name).Send(answer);
    }

    /// <summary>
    /// Removes the friend by player id; _done runs only when the server removed it.
    /// </summary>
    public static void DeleteFriend(FriendEntryController _entry, Action _done) {
        new LogEventRequest_DeleteFriend().Set_FRIENDID(_entry.pID).Send(_response => Answer(_response, "delete the friend " + _entry.friendName, _done, null));
    }
#endregion

#region Friend Matches
    /// <summary>
    /// Invites the picked friends (ONE, TWO, THREE; empty when fewer) with the match details as
    /// DETAILS: quick, kingdoms and team, each 'T' or 'F'.
    /// </summary>
    public static void SendFriendMatchInvite(Action _onOk, Action _onFail) {
        List<string> ids = matchConfig.pickedIDs;
        GSRequestData friends = new GSRequestData()
            .AddString("ONE", ids.Count > 0 ? ids[0] : "")
            .AddString("TWO", ids.Count > 1 ? ids[1] : "")
            .AddString("THREE", ids.Count > 2 ? ids[2] : "")
            .AddString("DETAILS", (matchConfig.isQuick ? "T" : "F") + (matchConfig.isKingdoms ? "T" : "F") + (matchConfig.isTeam ? "T" : "F"));
        new LogEventRequest_InviteFriendsMatch().Set_FRIENDS(friends).Send(_response => Answer(_response, "send the friend match invite", _onOk, _onFail));
    }

    public static void AcceptFriendMatchRequest(string _organizer, Action _onOk, Action _onFail) {
        new LogEventRequest_AcceptMatch().Set_ORGANIZER(_organizer).Send(_response => Answer(_response, "accept the match of " + _organizer, _onOk, _onFail));
    }

    public static void DeclineFriendMatchRequest(string _organizer, Action _onOk, Action _onFail) {
        new LogEventRequest_DeclineMatch().Set_ORGANIZER(_organizer).Send(_response => Answer(_response, "decline the match of " + _organizer, _onOk, _onFail));
    }

    /// <summary>
    /// Leaves a friend match from the waiting window: the organizer deletes the whole request, an
    /// invited player declines it.
    /// </summary>
    public static void DeclineFriendMatch(string _organizer, Action _onOk = null) {
        if (_organizer == BGM.username.Value)
            new LogEventRequest_DeleteFriendMatchRequest().Set_ORGANIZER(_organizer).Send(_response => Answer(_response, "cancel the friend match", _onOk, null));
        else
            new LogEventRequest_DeclineMatch().Set_ORGANIZER(_organizer).Send(_response => Answer(_response, "leave the match of " + _organizer, _onOk, null));
    }

    public static void GetMatchInvites(Action<List<GSData>> _done) {
        new LogEventRequest_GetMatchInvites().Send(_response => Answer(_response, "read the match invites", () => {
            List<GSData> invites = _response.ScriptData == null ? null : _response.ScriptData.GetGSDataList("invites");
            _done?.Invoke(invites ?? new List<GSData>());
        }, null));
    }

    public static void SendMatchAcceptedStatus(string _p1Name, string _p2Name, string _p3Name, string _player) {
        new LogEventRequest_MatchAcceptedStatus().Set_ONE(_p1Name).Set_TWO(_p2Name).Set_THREE(_p3Name).Set_PLAYER(_player)
            .Send(_response => Answer(_response, "send the accepted players to " + _player, null, null));
    }

    public static void BootFromFriendMatchmaking(string _name, Action _onOk, Action _onFail) {
        new LogEventRequest_BootFromFriendMatch().Set_PLAYER(_name).Send(_response => Answer(_response, "remove " + _name + " from the friend match", _onOk, _onFail));
    }

    public static void SendLaunchFriendMatchRequest(string _partner, int _numPlayers, Action _onOk, Action _onFail) {
        new LogEventRequest_LaunchFriendMatch().Set_ORGANIZER_PARTNER(_partner).Set_NUMPLAYERS(_numPlayers)
            .Send(_response => Answer(_response, "launch the friend match", _onOk, _onFail));
    }
#endregion

#region Matchmaking
    /// <summary>
    /// Joins matchmaking. _numPlayers is the number of friends who play along with this player (the
    /// organizer's checked-in friends, passed on to everyone by the launch message): 1, 2 or 3 pick
    /// matchConfig's short code for two, three or four players, 0 the normal match. A friend match
    /// is grouped by its organizer so that its players meet only each other. A failed request
    /// counts as no match found.
    /// </summary>
    public static void LaunchNetworkedMatch(int _numPlayers = 0) {
        switch (_numPlayers) {
        case 1: matchConfig.matchShortCode = matchConfig.twoPlayerShortcode; break;
        case 2: matchConfig.matchShortCode = matchConfig.threePlayerShortcode; break;
        case 3: matchConfig.matchShortCode = matchConfig.fourPlayerShortcode; break;
        default: matchConfig.matchShortCode = matchConfig.normalMatchShortcode; break;
        }
        matchConfig.matchGroup = matchConfig.isFriend ? matchConfig.organizer : "";

        MatchmakingRequest request = new MatchmakingRequest().SetMatchShortCode(matchConfig.matchShortCode)
            .SetParticipantData(new GSRequestData().AddString("uname", BGM.username.Value));
        if (!string.IsNullOrEmpty(matchConfig.matchGroup)) request.SetMatchGroup(matchConfig.matchGroup);
        request.Send(_response => Answer(_response, "join matchmaking for " + matchConfig.matchShortCode, null, RejectMatch));
    }

    /// <summary>
    /// Leaves the matchmaking pool that LaunchNetworkedMatch joined; _done once the server did.
    /// </summary>
    public static void CancelMatchmaking(Action _done) {
        MatchmakingRequest request = new MatchmakingRequest().SetAction("cancel").SetMatchShortCode(matchConfig.matchShortCode);
        if (!string.IsNullOrEmpty(matchConfig.matchGroup)) request.SetMatchGroup(matchConfig.matchGroup);
        request.Send(_response => Answer(_response, "cancel matchmaking", _done, null));
    }

    public static void AcceptMatch(MatchFoundMessage _msg) {
        OnMatchAccepted?.Invoke(_msg);
    }

    public static void RejectMatch() {
        OnMatchRejected?.Invoke();
    }
#endregion
}
