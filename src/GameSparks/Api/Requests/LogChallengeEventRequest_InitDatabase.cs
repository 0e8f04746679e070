/*
 * Builds a challenge-scoped event request with eventKey fixed to InitDatabase, carrying nothing
 * else except the challenge instance id that the chainable setter adds.
 */
namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_InitDatabase : GameSparks.Core.GSTypedRequest<LogChallengeEventRequest_InitDatabase,GameSparks.Api.Responses.LogChallengeEventResponse>{
		public LogChallengeEventRequest_InitDatabase() : 
				base("LogChallengeEventRequest"){
			request.AddString("eventKey", "InitDatabase");
		}
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogChallengeEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogChallengeEventRequest_InitDatabase SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			// Returning this allows the call to be chained straight after construction.
			return this;
		}

	}
}
