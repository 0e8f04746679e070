// Stand-in for the GameSparks realtime client (GameSparksRTUnity, GameSparksRT, RTData, RTPacket): a plain
// replacement so the game's scripts run without the GameSparks service. It connects nowhere: Connect answers
// onReady(false) on the next engine tick unless a test made the realtime host ready.
//
// Test hooks (RTHost, not part of the SDK):
// - RTHost.MakeReady(): the next Connect answers onReady(true) and the session counts as connected.
// - RTHost.Reset(): back to "nothing reachable" (not ready, no sink).
// - RTHost.Sink (Action<int opCode, GameSparksRT.DeliveryIntent, RTData, int[] targetPlayers>): receives every
//   packet SendData sends while connected (targetPlayers empty = everyone).
// - RTHost.Deliver(int opCode, int senderPeer, RTData data): a packet arrives; raises the onPacket handler given to
//   Configure. Returns false (and drops it) while no session is connected.
using System;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using UniRx;
using UnityEngine;

namespace GameSparks.RT
{
    public static class GameSparksRT
    {
        public enum DeliveryIntent { RELIABLE }
    }

    // Indexed fields of a realtime packet.
    public class RTData
    {
        readonly Dictionary<uint, object> values = new Dictionary<uint, object>();

        public int Count { get { return values.Count; } }

        public RTData SetInt(uint index, int value) { values[index] = value; return this; }
        public RTData SetString(uint index, string value) { values[index] = value; return this; }
        public RTData SetData(uint index, RTData value) { values[index] = value; return this; }

        object Get(uint index)
        {
            object v;
            return values.TryGetValue(index, out v) ? v : null;
        }

        public int? GetInt(uint index) { object v = Get(index); return v is int ? (int)v : (int?)null; }
        public string GetString(uint index) { return Get(index) as string; }
        public RTData GetData(uint index) { return Get(index) as RTData; }
    }

    public class RTPacket
    {
        public RTPacket(int opCode, int sender, RTData data)
        {
            OpCode = opCode;
            Sender = sender;
            Data = data;
        }

        public int OpCode { get; private set; }
        public int Sender { get; private set; }
        public RTData Data { get; private set; }
    }

    public class GameSparksRTUnity : MonoBehaviour
    {
        static GameSparksRTUnity instance;

        public static GameSparksRTUnity Instance
        {
            get
            {
                if (instance == null) new GameObject("GameSparksRTUnity").AddComponent<GameSparksRTUnity>();
                return instance;
            }
        }

        internal Action<RTPacket> onPacket;
        Action<bool> onReady;
        string accessToken;
        internal bool connected;

        public GameSparksRTUnity() { instance = this; }

        public void Configure(FindMatchResponse response, Action<int> onPlayerConnect, Action<int> onPlayerDisconnect,
            Action<bool> onReady, Action<RTPacket> onPacket)
        {
            accessToken = response.AccessToken;
            this.onReady = onReady;
            this.onPacket = onPacket;
        }

        public void Connect()
        {
            instance = this;
            Observable.Timer(TimeSpan.Zero).Subscribe(_ =>
            {
                connected = RTHost.Ready && accessToken != null;
                if (onReady != null) onReady(connected);
            });
        }

        public void Disconnect() { connected = false; }

        // Returns the number of fields handed on, 0 when no session is connected.
        public int SendData(int opCode, GameSparksRT.DeliveryIntent intent, RTData data, params int[] targetPlayers)
        {
            if (!connected) return 0;
            if (RTHost.Sink != null) RTHost.Sink(opCode, intent, data, targetPlayers ?? new int[0]);
            return data == null ? 0 : data.Count;
        }

        internal static GameSparksRTUnity Current { get { return instance; } }
    }

    // Test hooks for the realtime side (see the file header).
    public static class RTHost
    {
        public static bool Ready { get; private set; }
        public static Action<int, GameSparksRT.DeliveryIntent, RTData, int[]> Sink;

        public static void MakeReady() { Ready = true; }

        public static void Reset()
        {
            Ready = false;
            Sink = null;
        }

        public static bool Deliver(int opCode, int senderPeer, RTData data)
        {
            GameSparksRTUnity rt = GameSparksRTUnity.Current;
            if (rt == null || !rt.connected || rt.onPacket == null) return false;
            rt.onPacket(new RTPacket(opCode, senderPeer, data));
            return true;
        }
    }
}
