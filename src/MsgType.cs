/// <summary>
/// Kinds of realtime packets; the value is the packet's op code. Fields by RTData index; a seat
/// in InitState is as the sender sees it (0 = the sender), a card is suit (Suit as int) and face.
/// </summary>
public enum MsgType
{
    // to the controller, no fields: the seats are wanted
    QueryInit,
    // 1 game type, 2 team (1), 10 + seat: {1 player ID, 2 name, 3 peer, 4 AI (1), 5 was human (1)};
    // from a reconnect on, 20: the state of the match (NM.StateData)
    InitState,
    // to the controller, no fields: back after a disconnect
    PlayerReconnect,
    // 1 player ID of the hand, 2.. its cards as suit * 100 + face
    Hands,
    // 1 player ID
    ReadyForKingdom,
    // 1 kingdom (Kingdom as int)
    PickKingdom,
    // 1 suit, 2 face
    DoubleDownCard,
    // 1 player ID
    DoubleDownCheckIn,
    // 1 suit, 2 face
    PlayCard,
    // 1 player ID, 2 points
    UpdateLorvilioScore,
    // 1 player ID, 2 peer
    PlayerNotActive,
    // 1 player ID
    LeaveMatch
}
