/*
 * Builds a challenge-scoped event request with eventKey fixed to GetFriendInvites; it carries no
 * event attributes, only the challenge instance id set through the chainable setter, and replies
 * become LogChallengeEventResponse objects.
 */
namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_GetFriendInvites : GameSparks.Core.GSTypedRequest<LogChallengeEventRequest_GetFriendInvites,GameSparks.Api.Responses.LogChallengeEventResponse>{
		public LogChallengeEventRequest_GetFriendInvites() : 
				base("LogChallengeEventRequest"){
			request.AddString("eventKey", "GetFriendInvites");
		}
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogChallengeEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogChallengeEventRequest_GetFriendInvites SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			// Returns the same instance so the call can be chained.
			return this;
		}

	}
}
