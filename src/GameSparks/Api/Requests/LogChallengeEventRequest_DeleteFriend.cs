/*
 * Builds a challenge-scoped event request with eventKey fixed to DeleteFriend, adding the
 * challenge instance id and the FRIENDID attribute through chained setters; replies are wrapped as
 * LogChallengeEventResponse.
 */
namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_DeleteFriend : GameSparks.Core.GSTypedRequest<LogChallengeEventRequest_DeleteFriend,GameSparks.Api.Responses.LogChallengeEventResponse>{
		public LogChallengeEventRequest_DeleteFriend() : 
				base("LogChallengeEventRequest"){
			// The event key is set in the constructor, so every instance already carries it before
			// any setter runs.
			request.AddString("eventKey", "DeleteFriend");
		}
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogChallengeEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogChallengeEventRequest_DeleteFriend SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		/// <summary>
		///EventAttribute that can be used to store the friend to be deleted
		/// </summary>
		public LogChallengeEventRequest_DeleteFriend Set_FRIENDID(string value)
		{
			request.AddString("FRIENDID", value);
			return this;
		}
		
	}
}
