/*
 * Builds a challenge-scoped event request with eventKey fixed to FinishMigration; beyond the key,
 * the only value it carries is the challenge instance id given through the chainable setter.
 */
namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_FinishMigration : GameSparks.Core.GSTypedRequest<LogChallengeEventRequest_FinishMigration,GameSparks.Api.Responses.LogChallengeEventResponse>{
		public LogChallengeEventRequest_FinishMigration() : 
				base("LogChallengeEventRequest"){
			request.AddString("eventKey", "FinishMigration");
		}
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogChallengeEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogChallengeEventRequest_FinishMigration SetChallengeInstanceId(string challengeInstanceId)
		{
			// Stored under the key challengeInstanceId alongside eventKey.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

	}
}
