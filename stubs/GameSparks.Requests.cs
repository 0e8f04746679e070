// Stand-in for the GameSparks SDK's built-in requests: a plain replacement so the game's scripts run without the
// GameSparks service. Each puts its fields into the request data ("@class" = "." + its name, then e.g. "userName",
// "password", "matchShortCode") which GS hands to the service (see GameSparks.Core.cs).
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
    {
        public AuthenticationRequest() : base("AuthenticationRequest") { }

        public AuthenticationRequest SetUserName(string userName) { request.AddString("userName", userName); return this; }
        public AuthenticationRequest SetPassword(string password) { request.AddString("password", password); return this; }
    }

    // A new user account.
    public class RegistrationRequest : GSTypedRequest<RegistrationRequest, RegistrationResponse>
    {
        public RegistrationRequest() : base("RegistrationRequest") { }

        public RegistrationRequest SetUserName(string userName) { request.AddString("userName", userName); return this; }
        public RegistrationRequest SetPassword(string password) { request.AddString("password", password); return this; }
        public RegistrationRequest SetDisplayName(string displayName) { request.AddString("displayName", displayName); return this; }
    }

    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        public DeviceAuthenticationRequest() : base("DeviceAuthenticationRequest") { }
    }

    public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse>
    {
        public AccountDetailsRequest() : base("AccountDetailsRequest") { }
    }

    public class ChangeUserDetailsRequest : GSTypedRequest<ChangeUserDetailsRequest, ChangeUserDetailsResponse>
    {
        public ChangeUserDetailsRequest() : base("ChangeUserDetailsRequest") { }

        public ChangeUserDetailsRequest SetDisplayName(string displayName) { request.AddString("displayName", displayName); return this; }
        public ChangeUserDetailsRequest SetNewPassword(string newPassword) { request.AddString("newPassword", newPassword); return this; }
        public ChangeUserDetailsRequest SetOldPassword(string oldPassword) { request.AddString("oldPassword", oldPassword); return this; }
    }

    // Joins the pool of a match short code; SetAction("cancel") leaves it again.
    public class MatchmakingRequest : GSTypedRequest<MatchmakingRequest, MatchmakingResponse>
    {
        public MatchmakingRequest() : base("MatchmakingRequest") { }

        public MatchmakingRequest SetAction(string action) { request.AddString("action", action); return this; }
        public MatchmakingRequest SetMatchShortCode(string matchShortCode) { request.AddString("matchShortCode", matchShortCode); return this; }
        public MatchmakingRequest SetMatchGroup(string matchGroup) { request.AddString("matchGroup", matchGroup); return this; }
        public MatchmakingRequest SetParticipantData(GSData participantData) { request.AddObject("participantData", participantData); return this; }
    }

    public class MatchDetailsRequest : GSTypedRequest<MatchDetailsRequest, MatchDetailsResponse>
    {
        public MatchDetailsRequest() : base("MatchDetailsRequest") { }

        public MatchDetailsRequest SetMatchId(string matchId) { request.AddString("matchId", matchId); return this; }
    }
}
