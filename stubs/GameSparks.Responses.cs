// Stand-in for the GameSparks SDK's built-in responses: a plain replacement so the game's scripts run without the
// GameSparks service. Each reads the fields of the answer it wraps (userId, displayName, currency1 ... see below).
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class LogEventResponse : GSTypedResponse
    {
        public LogEventResponse(GSData data) : base(data) { }
    }

    public class LogChallengeEventResponse : GSTypedResponse
    {
        public LogChallengeEventResponse(GSData data) : base(data) { }
    }

    // Answer to AuthenticationRequest and DeviceAuthenticationRequest.
    public class AuthenticationResponse : GSTypedResponse
    {
        public AuthenticationResponse(GSData data) : base(data) { }

        public string AuthToken { get { return response.GetString("authToken"); } }
        public string DisplayName { get { return response.GetString("displayName"); } }
        public bool? NewPlayer { get { return response.GetBoolean("newPlayer"); } }
        public string UserId { get { return response.GetString("userId"); } }
    }

    public class RegistrationResponse : GSTypedResponse
    {
        public RegistrationResponse(GSData data) : base(data) { }

        public string AuthToken { get { return response.GetString("authToken"); } }
        public string DisplayName { get { return response.GetString("displayName"); } }
        public bool? NewPlayer { get { return response.GetBoolean("newPlayer"); } }
        public string UserId { get { return response.GetString("userId"); } }
    }

    public class AccountDetailsResponse : GSTypedResponse
    {
        public AccountDetailsResponse(GSData data) : base(data) { }

        public string DisplayName { get { return response.GetString("displayName"); } }
        public string UserId { get { return response.GetString("userId"); } }
        public long? Currency1 { get { return response.GetLong("currency1"); } }
        public long? Currency2 { get { return response.GetLong("currency2"); } }
        public long? Currency3 { get { return response.GetLong("currency3"); } }
        public long? Currency4 { get { return response.GetLong("currency4"); } }
        public long? Currency5 { get { return response.GetLong("currency5"); } }
        public long? Currency6 { get { return response.GetLong("currency6"); } }
        // Currency short code -> amount.
        public GSData Currencies { get { return response.GetGSData("currencies"); } }
        // Virtual good short code -> count held.
        public GSData VirtualGoods { get { return response.GetGSData("virtualGoods"); } }
    }

    public class ChangeUserDetailsResponse : GSTypedResponse
    {
        public ChangeUserDetailsResponse(GSData data) : base(data) { }
    }

    public class MatchmakingResponse : GSTypedResponse
    {
        public MatchmakingResponse(GSData data) : base(data) { }
    }

    public class MatchDetailsResponse : GSTypedResponse
    {
        public MatchDetailsResponse(GSData data) : base(data) { }

        public string MatchId { get { return response.GetString("matchId"); } }
        public string Host { get { return response.GetString("host"); } }
        public long? Port { get { return response.GetLong("port"); } }
        public string AccessToken { get { return response.GetString("accessToken"); } }
        public int? PeerId { get { return response.GetInt("peerId"); } }
        public string PlayerId { get { return response.GetString("playerId"); } }
        public GSData MatchData { get { return response.GetGSData("matchData"); } }

        public List<_Player> Opponents
        {
            get { return (response.GetGSDataList("opponents") ?? new List<GSData>()).Select(p => new _Player(p)).ToList(); }
        }

        public class _Player
        {
            readonly GSData data;

            public _Player(GSData data) { this.data = data ?? new GSData(); }

            public string Id { get { return data.GetString("id"); } }
            public string DisplayName { get { return data.GetString("displayName"); } }
            public bool? Online { get { return data.GetBoolean("online"); } }
        }
    }

    // The realtime session's address: what GameSparksRTUnity.Configure connects to.
    public class FindMatchResponse : GSTypedResponse
    {
        public FindMatchResponse(GSData data) : base(data) { }

        public string MatchId { get { return response.GetString("matchId"); } }
        public string Host { get { return response.GetString("host"); } }
        public long? Port { get { return response.GetLong("port"); } }
        public string AccessToken { get { return response.GetString("accessToken"); } }
    }

    public class BuyVirtualGoodResponse : GSTypedResponse
    {
        public BuyVirtualGoodResponse(GSData data) : base(data) { }

        // Currency short code -> amount taken.
        public GSData CurrenciesConsumed { get { return response.GetGSData("currenciesConsumed"); } }
    }

    public class ListGameFriendsResponse : GSTypedResponse
    {
        public ListGameFriendsResponse(GSData data) : base(data) { }

        public List<_Player> Friends
        {
            get { return (response.GetGSDataList("friends") ?? new List<GSData>()).Select(p => new _Player(p)).ToList(); }
        }

        public class _Player
        {
            readonly GSData data;

            public _Player(GSData data) { this.data = data ?? new GSData(); }

            public string Id { get { return data.GetString("id"); } }
            public string DisplayName { get { return data.GetString("displayName"); } }
            public bool? Online { get { return data.GetBoolean("online"); } }
            public GSData ScriptData { get { return data.GetGSData("scriptData"); } }
        }
    }
}
