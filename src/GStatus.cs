using System.Collections.Generic;
using UniRx;

/// <summary>
/// Holds the game state and is reset per game.
/// It's also what is synced to subscribers to pass information between players
/// </summary>
public class GStatus
{
    #region Global Variables
    /// <summary>
    /// Seat index equals the array index; these objects are replaced in ResetVars, so references
    /// taken earlier go stale.
    /// </summary>
    public static PlayerInfo[] players = new PlayerInfo[4] { new PlayerInfo(0), new PlayerInfo(1), new PlayerInfo(2), new PlayerInfo(3) };

    public static ReactiveProperty<PlayerInfo> curPlayer = new ReactiveProperty<PlayerInfo>(players[0]);
    public static ReactiveProperty<PlayerInfo> kingdomChooser = new ReactiveProperty<PlayerInfo>(players[0]);

    public static bool showCurPlayer = false;
    public static ReactiveProperty<bool> showKingdomChooser = new ReactiveProperty<bool>(false);
    public static bool newKingdomChooser = true;
    public static ReactiveProperty<Kingdom> curKingdom = new ReactiveProperty<Kingdom>(Kingdom.None);
    public static ReactiveCollection<Kingdom> availableKingdoms = new ReactiveCollection<Kingdom>();
    public static ReactiveProperty<int> remainingKingdoms = new ReactiveProperty<int>(-1);

    /// <summary>
    /// The cards played in the current round.
    /// </summary>
    public static List<CardInfo> cardsPlayed = new List<CardInfo>();
    /// <summary>
    /// The cards that were played with each other this round.
    /// </summary>
    public static List<CardInfo> tableCards = new List<CardInfo>();
    /// <summary>
    /// The last finished trick, as LastHandController shows it.
    /// </summary>
    public static List<CardInfo> prevHand = new List<CardInfo>();
    public static Suit curSuit = Suit.None;
    public static int leadingPlayerIndex = 0;
    //seat index of the leading player
    public static int pointTotal = 0;
    #endregion

    #region Functions

    /// <summary>
    /// Sets everything to default values for each new game.
    /// </summary>
    public static void ResetVars()
    {
        for (int i = 0; i < 4; i++)
        {
            // New PlayerInfo objects are made for every seat, so the reactive properties below are
            // given the new seat-0 object.
            players[i] = new PlayerInfo(i);
        }

        curPlayer.Value = players[0];
        kingdomChooser.Value = players[0];
        showCurPlayer = false;
        showKingdomChooser.Value = false;
        newKingdomChooser = true;
        curKingdom.Value = Kingdom.None;
        availableKingdoms.Clear();
        // -1 is the starting value before any count is set.
        remainingKingdoms.Value = -1;
        cardsPlayed.Clear();
        tableCards.Clear();
        prevHand.Clear();
        curSuit = Suit.None;
        leadingPlayerIndex = 0;
        pointTotal = 0;
    }

    /// <summary>
    /// Stores the local user's ID in seat 0; it has to run after any ResetVars, which replaces the
    /// players.
    /// </summary>
    public static void InitialReset()
    {
        players[0].pID = BGM.userID.Value;
    }

    #endregion
}

/// <summary>
/// Form in which a card travels in hand packets: suit as the Suit enum's integer, face from 2 to
/// 14, and the owner's player ID.
/// </summary>
public struct NetCardDef
{
    public int suit;
    public int face;
    public string playerID;

    public NetCardDef(int _suit, int _face, string _playerID)
    {
        suit = _suit;
        face = _face;
        playerID = _playerID;
    }
}
