using System;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.RT;

/// <summary>
/// Real-time packets sent and received over RTSessionManager.
/// Seat 0 is the local player on every device, so packets name players by their ID (or peer) and
/// each device finds them in its own seats. The controller is the human player with the lowest
/// peer: it seats the players, deals, plays the AI seats and answers QueryInit and PlayerReconnect.
/// The fields of each packet kind are listed in MsgType.
/// </summary>
public static partial class NM {

#region Packet State
    // the session the state below belongs to
    static RTSessionInfo packetSession;
    // peers that asked for the seats before the controller's own Game scene started
    static List<int> pendingInitQueries = new List<int>();
    // the seats of this match are known on this device
    static bool seated = false;
    // the other devices count the local player as gone until it reconnects
    static bool meInactive = false;

    static readonly string[] aiNames = { "Bill", "Henry", "Bob" };
#endregion

#region Sending
    public static void SendIntPacket(MsgType _msgType, int _value) {
        Send(_msgType, new RTData().SetInt(1, _value), null);
    }

    public static void SendIntPacket(MsgType _msgType, int[] _values) {
        RTData data = new RTData();
        for (int i = 0; i < _values.Length; i++) {
            data.SetInt((uint)(i + 1), _values[i]);
        }
        Send(_msgType, data, null);
    }

    public static void SendStringPacket(MsgType _msgType, string _value) {
        Send(_msgType, new RTData().SetString(1, _value), null);
    }

    public static void SendStringIntPacket(MsgType _msgType, string _string, int _value) {
        Send(_msgType, new RTData().SetString(1, _string).SetInt(2, _value), null);

        // the reporting device gives up on the seat as the others do
        if (_msgType == MsgType.PlayerNotActive && _string != BGM.userID.Value) {
            SeatInactive(_string);
        }
    }

    /// <summary>
    /// Goes to the controller only; on the controller itself it is handled at once.
    /// </summary>
    public static void SendControllerPacket(MsgType _msgType) {
        CheckSession();
        if (RTSessionManager.sessionInfo == null) {
            Debug.LogError("No realtime session for " + _msgType);
            return;
        }

        // a new Game scene asks for its seats afresh
        if (_msgType == MsgType.QueryInit) {
            seated = false;
            meInactive = false;
        }

        int controller = ControllerPeer();
        if (controller == BGM.peerID.Value) {
            ControllerPacket(_msgType, controller);
        }
        else {
            Send(_msgType, new RTData(), new int[] { controller });
        }
    }

    // Sends the hand dealt to _seat.
    public static void SendHands(int _seat) {
        SendHands(_seat, null);
    }

    static void SendHands(int _seat, int[] _peers) {
        RTData data = new RTData().SetString(1, GStatus.players[_seat].pID);
        for (int i = 0; i < GM.handsHolder[_seat].Count; i++) {
            NetCardDef c = GM.handsHolder[_seat][i];
            data.SetInt((uint)(i + 2), c.suit * 100 + c.face);
        }
        Send(MsgType.Hands, data, _peers);
    }

    static void Send(MsgType _msgType, RTData _data, int[] _peers) {
        if (RTSessionManager.instance == null) {
            return;
        }
        if (_peers == null) {
            RTSessionManager.SendPacket(_msgType, _data);
        }
        else {
            RTSessionManager.SendPacket(_msgType, _data, _peers);
        }
    }
#endregion

#region Receiving
    // Subscribed to RTSessionManager.OnPacketReceived by AttachNetworkManager.
    static void PacketReceived(RTPacket _packet) {
        CheckSession();
        MsgType type = (MsgType)_packet.OpCode;
        RTData data = _packet.Data ?? new RTData();

        if (type == MsgType.QueryInit || type == MsgType.PlayerReconnect) {
            if (ControllerPeer() == BGM.peerID.Value) {
                ControllerPacket(type, _packet.Sender);
            }
            return;
        }

        // the rest belongs to a running match
        if (GM.gMan == null || GM.sessionClosed) {
            return;
        }

        int seat;
        switch (type) {
        case MsgType.InitState:
            InitStateReceived(data);
            break;

        case MsgType.Hands:
            seat = SeatOf(data.GetString(1));
            if (seat < 0 || GM.isController) {
                break;
            }
            // a hand sent again replaces the one held
            GM.handsHolder[seat].Clear();
            for (uint i = 2; data.GetInt(i) != null; i++) {
                GM.handsHolder[seat].Add(new NetCardDef(data.GetInt(i).Value / 100, data.GetInt(i).Value % 100, GStatus.players[seat].pID));
            }
            GM.receivedDeal = GM.handsHolder[0].Count == 13 && GM.handsHolder[1].Count == 13 && GM.handsHolder[2].Count == 13 && GM.handsHolder[3].Count == 13;
            break;

        case MsgType.ReadyForKingdom:
        case MsgType.DoubleDownCheckIn:
            seat = SeatOf(data.GetString(1));
            if (seat > 0) {
                (type == MsgType.ReadyForKingdom ? GM.startKingdomCheckedIn : GM.ddCheckedIn)[seat] = true;
            }
            break;

        case MsgType.PickKingdom:
            int k = data.GetInt(1) ?? -1;
            if (k >= 0 && k < (int)Kingdom.None) {
                GM.receivedKingdom = (Kingdom)k;
            }
            break;

        case MsgType.PlayCard:
            CardInfo played = CardOf(data);
            // a card played already in this kingdom is dropped: a forced last card is played on
            // every device and sent as well
            if (played.face > 0 && !(GM.kingdomPlaying && GStatus.cardsPlayed.Contains(played))) {
                GM.cardBuffer.Add(played);
            }
            break;

        case MsgType.DoubleDownCard:
            // each device sends the doubles it applies too; GM applies a card once
            CardInfo doubled = CardOf(data);
            if (doubled.face > 0) {
                GM.doubledCardBuffer.Add(doubled);
            }
            break;

        case MsgType.UpdateLorvilioScore:
            // the controller scored it already
            seat = SeatOf(data.GetString(1));
            if (seat >= 0 && !GM.isController) {
                GM.AddPoints(seat, data.GetInt(2) ?? 0);
            }
            break;

        case MsgType.PlayerNotActive:
        case MsgType.LeaveMatch:
            if (data.GetString(1) == BGM.userID.Value) {
                if (type == MsgType.PlayerNotActive) {
                    LocalPlayerInactive();
                }
            }
            else {
                SeatInactive(data.GetString(1));
            }
            break;
        }
    }

    static CardInfo CardOf(RTData _data) {
        int suit = _data.GetInt(1) ?? -1;
        int face = _data.GetInt(2) ?? 0;
        if (suit < 0 || suit > 3 || face < 2 || face > 14) {
            return new CardInfo(Suit.None, 0, false);
        }
        return new CardInfo((Suit)suit, face, false);
    }

    static void CheckSession() {
        if (RTSessionManager.sessionInfo == packetSession) {
            return;
        }
        packetSession = RTSessionManager.sessionInfo;
        pendingInitQueries.Clear();
        seated = false;
        meInactive = false;
    }
#endregion

#region Seats
    /// <summary>
    /// The lowest peer among the human seats that are still playing; before the seats are known,
    /// the lowest peer of the session.
    /// </summary>
    static int ControllerPeer() {
        int best = 0;
        if (seated) {
            for (int i = 0; i < 4; i++) {
                PlayerInfo p = GStatus.players[i];
                if (p.isAI || p.peerNum <= 0 || (i == 0 && meInactive)) {
                    continue;
                }
                if (best == 0 || p.peerNum < best) {
                    best = p.peerNum;
                }
            }
        }
        else if (RTSessionManager.sessionInfo != null) {
            foreach (RTPlayer p in RTSessionManager.sessionInfo.GetPlayerList()) {
                if (best == 0 || p.peerId < best) {
                    best = p.peerId;
                }
            }
        }
        return best;
    }

    static int SeatOf(string _pID) {
        if (string.IsNullOrEmpty(_pID)) {
            return -1;
        }
        for (int i = 0; i < 4; i++) {
            if (GStatus.players[i].pID == _pID) {
                return i;
            }
        }
        return -1;
    }

    static int SeatOfPeer(int _peer) {
        for (int i = 0; i < 4; i++) {
            if (GStatus.players[i].peerNum == _peer && !string.IsNullOrEmpty(GStatus.players[i].pID)) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// The controller seats the session's players around the table, by peer (in a team match the
    /// organizer and the partner opposite each other); empty places are AI seats.
    /// </summary>
    static void SeatFromSession() {
        List<RTPlayer> humans = new List<RTPlayer>(RTSessionManager.sessionInfo.GetPlayerList());
        humans.Sort((a, b) => a.peerId.CompareTo(b.peerId));
        RTPlayer[] table = new RTPlayer[4];

        if (GM.isTeam) {
            RTPlayer org = humans.Find(p => p.uname == GM.orgUname);
            RTPlayer partner = humans.Find(p => p.uname == GM.orgPartnerUname);
            if (org != null && partner != null && org != partner) {
                table[0] = org;
                table[2] = partner;
                humans.Remove(org);
                humans.Remove(partner);
            }
        }

        int place = 0;
        foreach (RTPlayer h in humans) {
            while (place < 4 && table[place] != null) {
                place++;
            }
            if (place == 4) {
                break;
            }
            table[place] = h;
        }

        int mine = Array.FindIndex(table, p => p != null && p.id == BGM.userID.Value);
        if (mine < 0) {
            mine = 0;
        }

        int ai = 0;
        for (int s = 0; s < 4; s++) {
            int at = (mine + s) % 4;
            RTPlayer h = table[at];
            PlayerInfo p = GStatus.players[s];
            p.isAI = h == null;
            p.wasHuman = false;
            p.disconnected = false;
            p.pID = h != null ? h.id : "AI-" + at;
            p.peerNum = h != null ? h.peerId : 0;
            p.name.Value = h != null ? h.displayName : aiNames[ai++ % aiNames.Length];
        }
    }

    // InitState: the match's settings and the seats as the sender sees them
    static RTData SeatsData() {
        RTData data = new RTData().SetInt(1, (int)GM.gameType).SetInt(2, GM.isTeam ? 1 : 0);
        for (int s = 0; s < 4; s++) {
            PlayerInfo p = GStatus.players[s];
            data.SetData((uint)(10 + s), new RTData()
                .SetString(1, p.pID)
                .SetString(2, p.name.Value ?? "")
                .SetInt(3, p.peerNum)
                .SetInt(4, p.isAI ? 1 : 0)
                .SetInt(5, p.wasHuman ? 1 : 0));
        }
        return data;
    }

    /// <summary>
    /// The seat is played by the controller from now on.
    /// </summary>
    static void SeatInactive(string _pID) {
        if (GM.gMan == null || GM.sessionClosed) {
            return;
        }
        int seat = SeatOf(_pID);
        // unknown, or gone already (every device reports a slow player)
        if (seat <= 0 || GStatus.players[seat].isAI) {
            return;
        }

        PlayerInfo p = GStatus.players[seat];
        p.isAI = true;
        p.wasHuman = true;
        p.disconnected = true;
        // AI seats never double down and are always ready for a deal
        GM.ddCheckedIn[seat] = true;
        GM.startKingdomCheckedIn[seat] = true;

        TakeOver();
    }

    /// <summary>
    /// The others count the local player as gone: it gives up control and waits to reconnect.
    /// </summary>
    static void LocalPlayerInactive() {
        if (meInactive) {
            return;
        }
        meInactive = true;
        GM.isController = false;
        UnSync();
        GM.gMan.reconnectDialog.SetActive(true);
    }

    /// <summary>
    /// After a seat became AI this device may be the controller now, and may be waiting for that
    /// seat: the controller then plays it.
    /// </summary>
    static void TakeOver() {
        bool wasController = GM.isController;
        GM.isController = ControllerPeer() == BGM.peerID.Value;
        if (!GM.isController || !GM.isSynced) {
            return;
        }

        if (!wasController && GM.waitingState == PlayState.Dealing) {
            // the old controller left before dealing
            UnSync();
            GM.isSynced = true;
            GM.StartDeal();
        }
        else if ((GM.waitingState == PlayState.Playing && GStatus.curPlayer.Value.isAI) || (GM.waitingState == PlayState.ChoosingKingdom && GStatus.kingdomChooser.Value.isAI)) {
            // start the turn (or the pick) again, now as the AI's
            List<CardInfo> early = new List<CardInfo>(GM.cardBuffer);
            UnSync();
            GM.cardBuffer.AddRange(early);
            GM.RescanState();
            GM.gMan.RestartPlay();
        }
    }
#endregion

#region Controller
    static void ControllerPacket(MsgType _msgType, int _peer) {
        bool local = _peer == BGM.peerID.Value;

        if (_msgType == MsgType.QueryInit) {
            if (local) {
                StartAsController();
            }
            else if (seated && GM.isController && GM.gMan != null) {
                AnswerInit(_peer);
            }
            else if (!pendingInitQueries.Contains(_peer)) {
                pendingInitQueries.Add(_peer);
            }
        }
        else if (_msgType == MsgType.PlayerReconnect && GM.gMan != null && seated) {
            if (local) {
                // the controller's own state is the match's
                GM.RescanState();
                GM.gMan.RestartPlay();
                return;
            }

            int seat = SeatOfPeer(_peer);
            if (seat <= 0) {
                return;
            }
            GStatus.players[seat].isAI = false;
            GStatus.players[seat].disconnected = false;

            // everyone learns the seat is back; the player gets the whole state
            Send(MsgType.InitState, SeatsData(), null);
            Send(MsgType.InitState, SeatsData().SetData(20, StateData()), new int[] { _peer });
        }
    }

    static void StartAsController() {
        if (GM.gMan == null) {
            return;
        }
        GM.isController = true;
        SeatFromSession();
        seated = true;
        GM.isSynced = true;

        foreach (int peer in pendingInitQueries) {
            AnswerInit(peer);
        }
        pendingInitQueries.Clear();

        GM.gMan.InitMatch();
    }

    // the seats, and the hands once dealt
    static void AnswerInit(int _peer) {
        int[] to = new int[] { _peer };
        Send(MsgType.InitState, SeatsData(), to);
        if (GM.handsHolder[0].Count == 13) {
            for (int i = 0; i < 4; i++) {
                SendHands(i, to);
            }
        }
    }
#endregion

#region Init and Resync
    static void InitStateReceived(RTData _data) {
        // where the sender's seats sit here
        int mine = -1;
        for (int s = 0; s < 4; s++) {
            RTData seatData = _data.GetData((uint)(10 + s));
            if (seatData != null && seatData.GetString(1) == BGM.userID.Value) {
                mine = s;
            }
        }
        if (mine < 0) {
            return;
        }

        for (int s = 0; s < 4; s++) {
            RTData seatData = _data.GetData((uint)(10 + s));
            PlayerInfo p = GStatus.players[(s - mine + 4) % 4];
            bool isAI = seatData.GetInt(4) == 1;
            p.name.Value = seatData.GetString(2);
            p.pID = seatData.GetString(1);
            p.peerNum = seatData.GetInt(3) ?? 0;
            if (p.playerIndex == 0) {
                meInactive = isAI;
                continue;
            }
            p.isAI = isAI;
            p.wasHuman = seatData.GetInt(5) == 1;
            p.disconnected = p.isAI && p.wasHuman;
        }

        GM.gameType = (GameType)(_data.GetInt(1) ?? (int)GM.gameType);
        GM.isTeam = _data.GetInt(2) == 1;

        bool first = !seated;
        seated = true;
        GM.isController = ControllerPeer() == BGM.peerID.Value;

        RTData state = _data.GetData(20);
        if (state != null) {
            Resync(state, mine);
        }
        else if (first) {
            GM.isSynced = true;
            GM.gMan.InitMatch();
        }
    }

    // a card in the state: face + 100 * suit, + 1000 when doubled, + 10000 * (seat + 1) for its holder
    static RTData CardsData(List<CardInfo> _cards, bool _withSeat) {
        RTData data = new RTData();
        for (int i = 0; i < _cards.Count; i++) {
            CardInfo c = GM.card(_cards[i].suit, _cards[i].face);
            int code = (int)c.suit * 100 + c.face + (c.isDoubled ? 1000 : 0);
            if (_withSeat && CardManager.instance != null) {
                code += 10000 * (CardManager.GetCard(c).playerIndex + 1);
            }
            data.SetInt((uint)(i + 1), code);
        }
        return data;
    }

    static List<CardInfo> ReadCards(RTData _data, Func<int, int> _seatOf) {
        List<CardInfo> cards = new List<CardInfo>();
        for (uint i = 1; _data != null && _data.GetInt(i) != null; i++) {
            int code = _data.GetInt(i).Value;
            CardInfo c = new CardInfo((Suit)(code % 1000 / 100), code % 100, code % 10000 >= 1000);
            cards.Add(c);

            Card live = CardManager.instance == null ? null : CardManager.GetCard(c);
            if (live != null) {
                live.isDoubled.Value = c.isDoubled;
                if (code >= 10000) {
                    live.playerIndex = _seatOf(code / 10000 - 1);
                }
            }
        }
        return cards;
    }

    static int KingdomBits(IEnumerable<Kingdom> _kingdoms) {
        int bits = 0;
        foreach (Kingdom k in _kingdoms) {
            bits |= 1 << (int)k;
        }
        return bits;
    }

    static List<Kingdom> ReadKingdoms(int _bits) {
        List<Kingdom> kingdoms = new List<Kingdom>();
        for (int k = 0; k < (int)Kingdom.None; k++) {
            if ((_bits & (1 << k)) != 0) {
                kingdoms.Add((Kingdom)k);
            }
        }
        return kingdoms;
    }

    // the controller's state of the match, seats as it sees them
    static RTData StateData() {
        int flags = (GStatus.newKingdomChooser ? 1 : 0) | (GM.firstTime ? 2 : 0) | (GStatus.showKingdomChooser.Value ? 4 : 0)
            | (GM.countPoints ? 8 : 0) | (GM.waitingState == PlayState.DoublingDown ? 16 : 0);
        RTData data = new RTData()
            .SetInt(1, (int)GStatus.curKingdom.Value)
            .SetInt(2, GStatus.kingdomChooser.Value.playerIndex)
            .SetInt(3, GStatus.curPlayer.Value.playerIndex)
            .SetInt(4, GStatus.remainingKingdoms.Value)
            .SetInt(5, KingdomBits(GStatus.availableKingdoms))
            .SetInt(6, KingdomBits(GM.kingdomList))
            .SetInt(7, (int)GStatus.curSuit)
            .SetInt(8, GStatus.leadingPlayerIndex)
            .SetInt(9, GStatus.pointTotal)
            .SetInt(10, flags)
            .SetInt(11, GM.originalKingdomChooserIndex)
            .SetData(12, CardsData(GStatus.tableCards, true))
            .SetData(13, CardsData(GStatus.cardsPlayed, false));
        for (int s = 0; s < 4; s++) {
            PlayerInfo p = GStatus.players[s];
            data.SetData((uint)(20 + s), new RTData()
                .SetInt(1, p.score.Value)
                .SetInt(2, p.tableScore.Value)
                .SetInt(3, GM.ddCheckedIn[s] ? 1 : 0)
                .SetData(4, CardsData(p.hand, false)));
        }
        return data;
    }

    /// <summary>
    /// Takes the controller's state while out of sync, then lets every component rebuild itself
    /// from it and play on.
    /// </summary>
    static void Resync(RTData _state, int _mine) {
        Func<int, int> seatOf = s => (s - _mine + 4) % 4;
        GM.isSynced = false;

        for (int s = 0; s < 4; s++) {
            RTData seatData = _state.GetData((uint)(20 + s));
            PlayerInfo p = GStatus.players[seatOf(s)];
            p.score.Value = seatData.GetInt(1) ?? 0;
            p.tableScore.Value = seatData.GetInt(2) ?? 0;
            p.hand.Clear();
            p.hand.AddRange(ReadCards(seatData.GetData(4), seatOf));
        }

        GM.kingdomList = ReadKingdoms(_state.GetInt(6) ?? 0);
        GStatus.kingdomChooser.SetValueAndForceNotify(GStatus.players[seatOf(_state.GetInt(2) ?? 0)]);
        GStatus.curPlayer.SetValueAndForceNotify(GStatus.players[seatOf(_state.GetInt(3) ?? 0)]);

        // a kingdom that started meanwhile starts here too, out of sync
        GStatus.curKingdom.Value = (Kingdom)(_state.GetInt(1) ?? (int)Kingdom.None);
        GM.kingdomPlaying = GStatus.curKingdom.Value != Kingdom.None;
        // stops what runs, including what that start began
        UnSync();

        GStatus.availableKingdoms.Clear();
        foreach (Kingdom k in ReadKingdoms(_state.GetInt(5) ?? 0)) {
            GStatus.availableKingdoms.Add(k);
        }
        GStatus.remainingKingdoms.Value = _state.GetInt(4) ?? -1;
        GStatus.curSuit = (Suit)(_state.GetInt(7) ?? (int)Suit.None);
        GStatus.leadingPlayerIndex = seatOf(_state.GetInt(8) ?? 0);
        GStatus.pointTotal = _state.GetInt(9) ?? 0;

        int flags = _state.GetInt(10) ?? 0;
        GStatus.newKingdomChooser = (flags & 1) != 0;
        GM.firstTime = (flags & 2) != 0;
        GStatus.showKingdomChooser.Value = (flags & 4) != 0;
        GM.countPoints = (flags & 8) != 0;
        GM.originalKingdomChooserIndex = seatOf(_state.GetInt(11) ?? 0);

        GStatus.tableCards.Clear();
        GStatus.tableCards.AddRange(ReadCards(_state.GetData(12), seatOf));
        GStatus.cardsPlayed.Clear();
        GStatus.cardsPlayed.AddRange(ReadCards(_state.GetData(13), seatOf));

        for (int s = 0; s < 4; s++) {
            GM.ddCheckedIn[seatOf(s)] = _state.GetData((uint)(20 + s)).GetInt(3) == 1;
        }
        GM.waitingState = (flags & 16) != 0 ? PlayState.DoublingDown : PlayState.None;

        GM.RescanState();
        GM.gMan.RestartPlay();
    }
#endregion
}
