// Stand-in for the GameSparks SDK's built-in responses: a plain replacement so the game's scripts run without the
// GameSparks service. Each reads the fields of the answer it wraps (userId, displayName, currencies ... see below).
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

        public string DisplayName { get { return response.GetString("displayName"); } }
        public string UserId { get { return response.GetString("userId"); } }
    }

    public class RegistrationResponse : GSTypedResponse
    {
        public RegistrationResponse(GSData data) : base(data) { }
    }

    public class AccountDetailsResponse : GSTypedResponse
    {
        public AccountDetailsResponse(GSData data) : base(data) { }

        public string DisplayName { get { return response.GetString("displayName"); } }
        // Currency short code -> amount.
        public GSData Currencies { get { return response.GetGSData("currencies"); } }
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
    }

    // The realtime session's address: what GameSparksRTUnity.Configure connects to.
    public class FindMatchResponse : GSTypedResponse
    {
        public FindMatchResponse(GSData data) : base(data) { }

        public string AccessToken { get { return response.GetString("accessToken"); } }
    }
}
