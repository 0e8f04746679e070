/*
 * Builds a challenge-scoped event request with eventKey fixed to GetMatchInvites; no event
 * attributes are set, only the challenge instance id, and the reply is wrapped as a
 * LogChallengeEventResponse.
 */
namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_GetMatchInvites : GameSparks.Core.GSTypedRequest<LogChallengeEventRequest_GetMatchInvites,GameSparks.Api.Responses.LogChallengeEventResponse>{
		public LogChallengeEventRequest_GetMatchInvites() : 
				base("LogChallengeEventRequest"){
			request.AddString("eventKey", "GetMatchInvites");
		}
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			// The cast throws if the reply is not a GSData.
			return new GameSparks.Api.Responses.LogChallengeEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogChallengeEventRequest_GetMatchInvites SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

	}
}
