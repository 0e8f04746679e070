/*
 * Builds a challenge-scoped event request with eventKey fixed to InviteFriendsMatch; chained
 * setters add the challenge instance id and a FRIENDS attribute.
 */
namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_InviteFriendsMatch : GameSparks.Core.GSTypedRequest<LogChallengeEventRequest_InviteFriendsMatch,GameSparks.Api.Responses.LogChallengeEventResponse>{
		public LogChallengeEventRequest_InviteFriendsMatch() : 
				base("LogChallengeEventRequest"){
			request.AddString("eventKey", "InviteFriendsMatch");
		}
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogChallengeEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogChallengeEventRequest_InviteFriendsMatch SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		/// <summary>
		///EventAttribute that can be used to store an array of playerIds in the current context
		/// </summary>
		public LogChallengeEventRequest_InviteFriendsMatch Set_FRIENDS(GameSparks.Core.GSData value)
		{
			// Unlike the string setters, this one adds a GSData object through AddObject, so
			// FRIENDS is stored as a nested object rather than as a string.
			request.AddObject("FRIENDS", value);
			return this;
		}
		
	}
}
