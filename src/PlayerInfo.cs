/*
 * Holds the data for one seat: identity and network fields, AI and dealer flags, the hand, and
 * neighbour links. Score, table score and name are ReactiveProperties so views can subscribe to
 * them and get every change. Equality and hashing use only playerIndex, so two instances for the
 * same seat count as the same player.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UniRx;

[Serializable]
public class PlayerInfo
{
    public int playerIndex;
    public string pID;
    public int peerNum;
    public bool isDealer;
    public bool isAI;
    public bool disconnected;
    public bool wasHuman;
    public bool removeKingdomSelectorIcon;

    public ReactiveProperty<int> tableScore;

    public ReactiveProperty<int> score;

    public ReactiveProperty<string> name;
    public List<CardInfo> hand;
    /// <summary>
    /// Links to the neighbouring seats; the constructor leaves both null.
    /// </summary>
    public PlayerInfo prev;
    public PlayerInfo next;

    public PlayerInfo(int _playerIndex)
    {
        playerIndex = _playerIndex;
        score = new ReactiveProperty<int>(0);
        tableScore = new ReactiveProperty<int>(0);
        name = new ReactiveProperty<string>();
        hand = new List<CardInfo>();
        pID = "";
		peerNum = 0;
        isDealer = false;
        wasHuman = false;
        removeKingdomSelectorIcon = false;
        disconnected = false;
        // Seat 0 starts as a human and every other seat starts as AI.
        isAI = _playerIndex == 0 ? false : true;
    }

    /// <summary>
    /// Compares by seat alone; a null operand equals only null.
    /// </summary>
    public static bool operator ==(PlayerInfo a, PlayerInfo b)
    {
        return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && a.playerIndex == b.playerIndex);
    }
    public static bool operator !=(PlayerInfo a, PlayerInfo b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        // The exact-type check makes an instance of a derived class never equal to a PlayerInfo
        // here.
        if (obj == null || obj.GetType() != typeof(PlayerInfo))
        {
            return false;
        }
        return ((PlayerInfo)obj).playerIndex == playerIndex;
    }

    /// <summary>
    /// The seat, as Equals compares, so two equal players hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return playerIndex;
    }

	/// <summary>
	/// Gives "name (AI Player)" for AI, the plain name for a human in single player, and otherwise
	/// appends the peer number and player ID.
	/// </summary>
	public override string ToString()
    {
        if (isAI)
        {
            return name.Value+" (AI Player)";
        }
        else
        {
            if (GM.isSinglePlayer)
            {
                return name.Value;
            }
            else
            {
                return name.Value+ " (peer: "+peerNum+", player ID: "+pID+")";
            }
        }
    }
}
