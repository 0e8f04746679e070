/*
 * Names the game's sound effects and pairs one such name with an AudioClip in a serializable
 * entry.
 */
using System;
using UnityEngine;

public enum AudioDef
{
    ButtonClick,
    CardSlide,
    DoubleQueen,
    DoubledKingPlayed,
    Knock,
    Notification,
    PlaceCard,
    Shuffle,
    StartKingdom,
    Timeout
}

/// <summary>
/// A named sound clip.
/// </summary>
[Serializable]
public class AudioItem
{
    public AudioDef name;
    public AudioClip audio;
}
