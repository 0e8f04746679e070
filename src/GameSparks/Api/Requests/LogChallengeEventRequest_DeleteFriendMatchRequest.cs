/*
 * Builds a challenge-scoped event request with eventKey fixed to DeleteFriendMatchRequest; callers
 * chain SetChallengeInstanceId and Set_ORGANIZER on the same instance to fill in the challenge id
 * and the organizer key.
 */
namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_DeleteFriendMatchRequest : GameSparks.Core.GSTypedRequest<LogChallengeEventRequest_DeleteFriendMatchRequest,GameSparks.Api.Responses.LogChallengeEventResponse>{
		public LogChallengeEventRequest_DeleteFriendMatchRequest() : 
				base("LogChallengeEventRequest"){
			request.AddString("eventKey", "DeleteFriendMatchRequest");
		}
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			// Wraps the server reply as a LogChallengeEventResponse; the cast requires the reply
			// to be a GSData.
			return new GameSparks.Api.Responses.LogChallengeEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogChallengeEventRequest_DeleteFriendMatchRequest SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		/// <summary>
		///The PersonKey of the match initiator
		/// </summary>
		public LogChallengeEventRequest_DeleteFriendMatchRequest Set_ORGANIZER(string value)
		{
			request.AddString("ORGANIZER", value);
			return this;
		}
		
	}
}
