/*
 * Keeps one instance wrapping a GameSparksRTUnity component and turns an accepted match into a
 * live RT connection. NM.OnMatchAccepted calls EstablishRTSession, which builds an RTSessionInfo,
 * configures the RT component with callbacks and connects. Those callbacks re-raise connect,
 * disconnect, readiness and packet events through the static events declared here. Static helpers
 * send reliable packets through the instance and close, disconnect or reconnect through
 * GameSparksRTUnity.Instance. Reconnect sets a flag so the next ready callback also sends a
 * PlayerReconnect packet.
 */
using UnityEngine;
using UnityEngine.Events;
using GameSparks.Core;
using GameSparks.Api;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using GameSparks.RT;
using UniRx;

public class RTSessionManager : MonoBehaviour
{
    public delegate void rtSessionEstablishedDelegate(MatchDetailsResponse _matchDetails);
    public static event rtSessionEstablishedDelegate OnRTSessionEstablished;
    public delegate void packetReceivedDelegate(RTPacket _packet);
    public static event packetReceivedDelegate OnPacketReceived;
    public delegate void playerConnectedDelegate(int _peerNum);
    public static event playerConnectedDelegate OnPlayerConnected;
    public delegate void playerDisconnectedDelegate(int _peerNum);
    public static event playerDisconnectedDelegate OnPlayerDisconnected;


    public static RTSessionManager instance;
    public static RTSessionInfo sessionInfo;
    private RTSessionInfo tempRTSessionInfo;
    GameSparksRTUnity gameSparksRTUnity;
    static bool tryingToReconnect = false;
    int packetSize_sent;

    void Awake()
    {
        // Only the first instance registers the log handler and becomes the instance; later copies
        // find no RT component, and their OnEnable does not subscribe.
        if (instance == null)
        {
            Application.logMessageReceivedThreaded += HandleLog;
            instance = this;
            gameSparksRTUnity = gameObject.GetComponent<GameSparksRTUnity>();
            if (gameSparksRTUnity == null)
                gameSparksRTUnity = gameObject.AddComponent<GameSparksRTUnity>();
        }
    }

    void OnDestroy()
    {
        Application.logMessageReceivedThreaded -= HandleLog;
        // Clears the reference only when this object is the instance, so destroying a later copy
        // keeps the first.
        if (instance == this)
            instance = null;
    }

    void OnEnable()
    {
        if (instance == this)
            NM.OnMatchAccepted += EstablishRTSession;
    }

    void OnDisable()
    {
        // Removing a handler that was never added has no effect in C#, so every copy can run this.
        NM.OnMatchAccepted -= EstablishRTSession;
    }

    void HandleLog(string logString)
    {
        GS.GSPlatform.ExecuteOnMainThread(() => HandleLog(logString, null, LogType.Log));
    }

    void HandleLog(string logString, string stackTrace, LogType logType)
    {
    }

    void EstablishRTSession(MatchFoundMessage msg)
    {
        // Goes through instance, so the session always runs on the singleton's RT component.
        instance.tempRTSessionInfo = new RTSessionInfo(msg);
        instance.StartNewRTSession(instance.tempRTSessionInfo);
    }

    GameSparksRTUnity GetRTSession()
    {
        return gameSparksRTUnity;
    }

    RTSessionInfo GetSessionInfo()
    {
        return sessionInfo;
    }

    void StartNewRTSession(RTSessionInfo _info)
    {
        sessionInfo = _info;
        // Configure takes a match response, so one is built from a GSRequestData holding the port,
        // host and access token.
        FindMatchResponse response = new FindMatchResponse(new GSRequestData()
            .AddNumber("port", (double)_info.GetPortID())
            .AddString("host", _info.GetHostURL())
            .AddString("accessToken", _info.GetAccessToken()));

        gameSparksRTUnity.Configure(response,
            (peerId) => {OnPlayerConnected?.Invoke(peerId);},
            (peerId) => {OnPlayerDisconnected?.Invoke(peerId);},
            (ready) => {
                // The flag is cleared before sending, so only the first ready callback after
                // Reconnect sends PlayerReconnect.
                if (tryingToReconnect){
                    tryingToReconnect = false;
                    NM.SendControllerPacket(MsgType.PlayerReconnect);
                }
                // With no OnRTSessionEstablished subscribers, readiness triggers neither a
                // rejection nor a details request.
                if(OnRTSessionEstablished != null){ 
                    if(!ready) NM.RejectMatch();
                    else
                    {
						// The match ID comes from NM.matchConfig, filled in by MatchFoundHandler,
						// not from sessionInfo.
						new MatchDetailsRequest().SetMatchId(NM.matchConfig.matchID).Send(_response =>
						{
							OnRTSessionEstablished?.Invoke(_response);
						});
					}
                }
            },
            (packet) => { OnPacketReceived?.Invoke(packet);});

        gameSparksRTUnity.Connect();
    }

    public static void CloseSession()
    {
        GameSparksRTUnity.Instance.Disconnect();
        // The session info is cleared after disconnecting, so GetSessionInfo returns null until
        // the next match.
        sessionInfo = null;
    }

	/// <summary>
	/// Every packet is sent reliably; the overload with peer IDs sends to those peers only.
	/// </summary>
	public static void SendPacket(MsgType _msgType, RTData _data) {
		instance.SendRTData((int)_msgType, GameSparksRT.DeliveryIntent.RELIABLE, _data);
	}

	public static void SendPacket(MsgType _msgType, RTData _data, int[] _peerIDs) {
		instance.SendRTData((int)_msgType, GameSparksRT.DeliveryIntent.RELIABLE, _data, _peerIDs);
	}

	public static void Disconnect() {
        Debug.LogError("Disconnecting.....");
        GameSparksRTUnity.Instance.Disconnect();
        NM.UnSync();
	}

	public static void Reconnect() {
		Debug.LogError("Attempting to reconnect.....");
        // Reconnects with the configuration from the last StartNewRTSession.
        tryingToReconnect = true;
        GameSparksRTUnity.Instance.Connect();
	}

    void SendRTData(int _opcode, GameSparksRT.DeliveryIntent _intent, RTData _data, int[] _targetPeers)
    {
        // Holds the size returned by the most recent send, overwritten each time.
        packetSize_sent = gameSparksRTUnity.SendData(_opcode, _intent, _data, _targetPeers);
    }

    void SendRTData(int _opcode, GameSparksRT.DeliveryIntent _intent, RTData _data)
    {
        packetSize_sent = gameSparksRTUnity.SendData(_opcode, _intent, _data);
    }
}
