/*
 * Holds the settings for one match: the game type, four player seats, picked IDs, mode flags,
 * match identifiers and shortcode strings. The constructor fills every field and creates the
 * seats. Reset restores the same defaults in place, sets the type to None, and reuses the existing
 * list and seat objects.
 */
using UnityEngine;
using System.Collections.Generic;

public enum GameType
{
    None, 
    Classic,
    Blitz,
    Kingdoms,
    QuickKingdoms,
    Complex,
    QuickComplex
}

/// <summary>
/// Copies of this struct share the same seats array and pickedIDs list, so Reset on any copy clears
/// them for all copies.
/// </summary>
public struct MatchConfig
{
    public GameType gameType;
    public PlayerSeat[] seats;
    public List<string> pickedIDs;
    public bool isTeam, isFriend, isNetworked, connectedToMatch, matchInProgress, isQuick, isKingdoms;
    public string matchID, matchGroup, matchShortCode, currentPlayerPartnerID, organizer;
    public string twoPlayerShortcode, threePlayerShortcode, fourPlayerShortcode, normalMatchShortcode;

    public MatchConfig (GameType _gameType)
    {
        gameType = _gameType;
        pickedIDs = new List<string> ();
        // The seat count is fixed at four, and both loops follow seats.Length.
        seats = new PlayerSeat[4];
        isNetworked = isQuick = isKingdoms = isTeam = isFriend = connectedToMatch = matchInProgress = false;
        organizer = matchGroup = currentPlayerPartnerID = matchID = "";
        matchShortCode = "NormalMatch";
        twoPlayerShortcode = "TwoPlayerMatch";
        threePlayerShortcode = "ThreePlayerMatch";
        fourPlayerShortcode = "FourPlayerMatch";
        normalMatchShortcode = "NormalMatch";

        for (int i = 0; i < seats.Length; i++)
        {
            // Reset depends on the list and seats made here, because a default-made value has them
            // null.
            seats [i] = new PlayerSeat ();
        }
    }

    public void Reset ()
    {
        gameType = GameType.None;
        pickedIDs.Clear ();
        isNetworked = isQuick = isKingdoms = isTeam = isFriend = connectedToMatch = matchInProgress = false;
        organizer = matchGroup = currentPlayerPartnerID = matchID = "";
        matchShortCode = "NormalMatch";
        twoPlayerShortcode = "TwoPlayerMatch";
        threePlayerShortcode = "ThreePlayerMatch";
        fourPlayerShortcode = "FourPlayerMatch";
        normalMatchShortcode = "NormalMatch";

        for (int i = 0; i < seats.Length; i++)
        {
            // Each seat is reset in place rather than replaced.
            seats[i].Reset();
        }
    }
}
