/*
 * Builds a challenge-scoped event request with eventKey fixed to GetFriendStatus; chained setters
 * add the challenge instance id and the FRIENDUSERNAME attribute.
 */
namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_GetFriendStatus : GameSparks.Core.GSTypedRequest<LogChallengeEventRequest_GetFriendStatus,GameSparks.Api.Responses.LogChallengeEventResponse>{
		public LogChallengeEventRequest_GetFriendStatus() : 
				base("LogChallengeEventRequest"){
			request.AddString("eventKey", "GetFriendStatus");
		}
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogChallengeEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogChallengeEventRequest_GetFriendStatus SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		/// <summary>
		///EventAttribute that can be used to store the userName of a recipient in the current context.
		/// </summary>
		public LogChallengeEventRequest_GetFriendStatus Set_FRIENDUSERNAME(string value)
		{
			// This key is spelled FRIENDUSERNAME, while the decline-friend request uses
			// FRIENDSUSERNAME; each request adds only its own spelling.
			request.AddString("FRIENDUSERNAME", value);
			return this;
		}
		
	}
}
