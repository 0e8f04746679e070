/*
 * Captures the RT connection details and participant list of a found match from a
 * MatchFoundMessage. While copying participants, the constructor also writes the local player's
 * peer ID into BGM.peerID. RTPlayer holds the per-participant data.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Messages;
using System.Collections.Generic;
using UniRx;

public class RTSessionInfo
{
    // Data definition

    List<RTPlayer> playerList = new List<RTPlayer>();
    string hostURL;
    string accessToken;
    int portID;
    string matchID;

    public string GetHostURL()
    {
        return hostURL;
    }
    public string GetAccessToken()
    {
        return accessToken;
    }
    public int GetPortID()
    {
        return portID;
    }

    public string GetMatchID()
    {
        return matchID;
    }

    public List<RTPlayer> GetPlayerList()
    {
        // Returns the stored list itself, so changes by callers alter this session's players.
        return playerList;
    }

    public RTPlayer GetPlayer(int peerId)
    {
        // Returns null when no player has that peer ID.
        return playerList.Find(rp => rp.peerId == peerId);
    }

    // Class Constructor

    public RTSessionInfo(MatchFoundMessage _message)
    {
        portID = (int)_message.Port;
        hostURL = _message.Host;
        accessToken = _message.AccessToken;
        matchID = _message.MatchId;

        foreach (MatchFoundMessage._Participant participant in _message.Participants)
        {
            // The participant whose Id equals the local user ID supplies the local peer ID.
            if (participant.Id == BGM.userID.Value)
                BGM.peerID.Value = (int)participant.PeerId;
            // The username comes from the participant data key "uname".
            playerList.Add(new RTPlayer(participant.DisplayName, participant.Id, (int)participant.PeerId, participant.ParticipantData.GetString("uname")));
        }
    }
}

public class RTPlayer
{
    public string displayName;
    public string id;
    public int peerId;
    public string uname;
    /// <summary>
    /// Not set by the constructor, so it starts false.
    /// </summary>
    public bool isActive;

    public RTPlayer(string _displayName, string _id, int _peerId, string _uname)
    {
        displayName = _displayName;
        id = _id;
        peerId = _peerId;
        uname = _uname;
    }

}
