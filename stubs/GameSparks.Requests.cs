// Stand-in for the GameSparks SDK's built-in requests: a plain replacement so the game's scripts run without the
// GameSparks service. Each puts its fields into the request data ("@class" = "." + its name, then e.g. "userName",
// "password", "eventKey", "matchShortCode") which GS hands to the service (see GameSparks.Core.cs).
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
    {
        public AuthenticationRequest() : base("AuthenticationRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new AuthenticationResponse(response); }

        public AuthenticationRequest SetUserName(string userName) { request.AddString("userName", userName); return this; }
        public AuthenticationRequest SetPassword(string password) { request.AddString("password", password); return this; }
    }

    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        public DeviceAuthenticationRequest() : base("DeviceAuthenticationRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new AuthenticationResponse(response); }

        public DeviceAuthenticationRequest SetDeviceId(string deviceId) { request.AddString("deviceId", deviceId); return this; }
        public DeviceAuthenticationRequest SetDeviceOS(string deviceOS) { request.AddString("deviceOS", deviceOS); return this; }
        public DeviceAuthenticationRequest SetDeviceModel(string deviceModel) { request.AddString("deviceModel", deviceModel); return this; }
        public DeviceAuthenticationRequest SetDeviceName(string deviceName) { request.AddString("deviceName", deviceName); return this; }
        public DeviceAuthenticationRequest SetDisplayName(string displayName) { request.AddString("displayName", displayName); return this; }
    }

    public class RegistrationRequest : GSTypedRequest<RegistrationRequest, RegistrationResponse>
    {
        public RegistrationRequest() : base("RegistrationRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new RegistrationResponse(response); }

        public RegistrationRequest SetUserName(string userName) { request.AddString("userName", userName); return this; }
        public RegistrationRequest SetPassword(string password) { request.AddString("password", password); return this; }
        public RegistrationRequest SetDisplayName(string displayName) { request.AddString("displayName", displayName); return this; }
    }

    public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse>
    {
        public AccountDetailsRequest() : base("AccountDetailsRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new AccountDetailsResponse(response); }
    }

    public class ChangeUserDetailsRequest : GSTypedRequest<ChangeUserDetailsRequest, ChangeUserDetailsResponse>
    {
        public ChangeUserDetailsRequest() : base("ChangeUserDetailsRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new ChangeUserDetailsResponse(response); }

        public ChangeUserDetailsRequest SetDisplayName(string displayName) { request.AddString("displayName", displayName); return this; }
        public ChangeUserDetailsRequest SetUserName(string userName) { request.AddString("userName", userName); return this; }
        public ChangeUserDetailsRequest SetNewPassword(string newPassword) { request.AddString("newPassword", newPassword); return this; }
        public ChangeUserDetailsRequest SetOldPassword(string oldPassword) { request.AddString("oldPassword", oldPassword); return this; }
    }

    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest() : base("LogEventRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new LogEventResponse(response); }

        public LogEventRequest SetEventKey(string eventKey) { request.AddString("eventKey", eventKey); return this; }
        public LogEventRequest SetEventAttribute(string key, string value) { request.AddString(key, value); return this; }
        public LogEventRequest SetEventAttribute(string key, long value) { request.AddNumber(key, value); return this; }
        public LogEventRequest SetEventAttribute(string key, GSData value) { request.AddObject(key, value); return this; }
    }

    // Joins the pool of a match short code; SetAction("cancel") leaves it again.
    public class MatchmakingRequest : GSTypedRequest<MatchmakingRequest, MatchmakingResponse>
    {
        public MatchmakingRequest() : base("MatchmakingRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new MatchmakingResponse(response); }

        public MatchmakingRequest SetAction(string action) { request.AddString("action", action); return this; }
        public MatchmakingRequest SetMatchShortCode(string matchShortCode) { request.AddString("matchShortCode", matchShortCode); return this; }
        public MatchmakingRequest SetMatchGroup(string matchGroup) { request.AddString("matchGroup", matchGroup); return this; }
        public MatchmakingRequest SetSkill(long skill) { request.AddNumber("skill", skill); return this; }
        public MatchmakingRequest SetParticipantData(GSData participantData) { request.AddObject("participantData", participantData); return this; }
        public MatchmakingRequest SetMatchData(GSData matchData) { request.AddObject("matchData", matchData); return this; }
    }

    public class MatchDetailsRequest : GSTypedRequest<MatchDetailsRequest, MatchDetailsResponse>
    {
        public MatchDetailsRequest() : base("MatchDetailsRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new MatchDetailsResponse(response); }

        public MatchDetailsRequest SetMatchId(string matchId) { request.AddString("matchId", matchId); return this; }
        public MatchDetailsRequest SetRealtimeEnabled(bool realtimeEnabled) { request.AddBoolean("realtimeEnabled", realtimeEnabled); return this; }
    }

    // Buys a virtual good with a currency of the account.
    public class BuyVirtualGoodsRequest : GSTypedRequest<BuyVirtualGoodsRequest, BuyVirtualGoodResponse>
    {
        public BuyVirtualGoodsRequest() : base("BuyVirtualGoodsRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new BuyVirtualGoodResponse(response); }

        public BuyVirtualGoodsRequest SetShortCode(string shortCode) { request.AddString("shortCode", shortCode); return this; }
        public BuyVirtualGoodsRequest SetCurrencyShortCode(string currencyShortCode) { request.AddString("currencyShortCode", currencyShortCode); return this; }
        public BuyVirtualGoodsRequest SetQuantity(long quantity) { request.AddNumber("quantity", quantity); return this; }
    }

    public class ListGameFriendsRequest : GSTypedRequest<ListGameFriendsRequest, ListGameFriendsResponse>
    {
        public ListGameFriendsRequest() : base("ListGameFriendsRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new ListGameFriendsResponse(response); }
    }
}
