// Stand-in for the GameSparks SDK's messages (pushed by the service; each type has a static Listener):
// a plain replacement so the game's scripts run without the GameSparks service. Messages arrive only through
// GS.RaiseMessage (see GameSparks.Core.cs); the property names read the service's message fields
// (matchId, host, port, accessToken, participants [displayName, id, peerId, participantData], extCode, data ...).
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
    public abstract class GSMessage : GSTypedResponse
    {
        protected GSMessage(GSData data) : base(data) { }

        public abstract void NotifyListeners();
    }

    public class ScriptMessage : GSMessage
    {
        public static Action<ScriptMessage> Listener;

        public ScriptMessage(GSData data) : base(data) { }

        public GSData Data { get { return response.GetGSData("data"); } }

        public override void NotifyListeners() { if (Listener != null) Listener(this); }
    }

    public class MatchFoundMessage : GSMessage
    {
        public static Action<MatchFoundMessage> Listener;

        public MatchFoundMessage(GSData data) : base(data) { }

        public string MatchId { get { return response.GetString("matchId"); } }
        public string MatchGroup { get { return response.GetString("matchGroup"); } }
        public string MatchShortCode { get { return response.GetString("matchShortCode"); } }
        public string Host { get { return response.GetString("host"); } }
        public long? Port { get { return response.GetLong("port"); } }
        public string AccessToken { get { return response.GetString("accessToken"); } }

        public List<_Participant> Participants
        {
            get
            {
                List<GSData> list = response.GetGSDataList("participants") ?? new List<GSData>();
                return list.Select(p => new _Participant(p)).ToList();
            }
        }

        public override void NotifyListeners() { if (Listener != null) Listener(this); }

        public class _Participant
        {
            readonly GSData data;

            public _Participant(GSData data) { this.data = data ?? new GSData(); }

            public string Id { get { return data.GetString("id"); } }
            public string DisplayName { get { return data.GetString("displayName"); } }
            public int? PeerId { get { return data.GetInt("peerId"); } }
            public GSData ParticipantData { get { return data.GetGSData("participantData"); } }
        }
    }

    public class MatchNotFoundMessage : GSMessage
    {
        public static Action<MatchNotFoundMessage> Listener;

        public MatchNotFoundMessage(GSData data) : base(data) { }

        public override void NotifyListeners() { if (Listener != null) Listener(this); }
    }

    // Another device logged in with this account; the session's authentication is gone.
    public class SessionTerminatedMessage : GSMessage
    {
        public static Action<SessionTerminatedMessage> Listener;

        public SessionTerminatedMessage(GSData data) : base(data) { }

        public override void NotifyListeners() { if (Listener != null) Listener(this); }
    }
}
