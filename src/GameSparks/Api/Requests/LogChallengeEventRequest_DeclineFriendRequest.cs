/*
 * Builds a challenge-scoped event request whose eventKey is fixed to DeclineFriendRequest at
 * construction; callers chain the setters to add the challenge instance id and the FRIENDSUSERNAME
 * attribute, and replies are handed to BuildResponse.
 */
namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_DeclineFriendRequest : GameSparks.Core.GSTypedRequest<LogChallengeEventRequest_DeclineFriendRequest,GameSparks.Api.Responses.LogChallengeEventResponse>{
		public LogChallengeEventRequest_DeclineFriendRequest() : 
				base("LogChallengeEventRequest"){
			request.AddString("eventKey", "DeclineFriendRequest");
		}
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			// The explicit cast means the reply object must be a GSData, or the cast throws.
			return new GameSparks.Api.Responses.LogChallengeEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogChallengeEventRequest_DeclineFriendRequest SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		/// <summary>
		///EventAttribute that can be used to store the userName of a recipient in the current context.
		/// </summary>
		public LogChallengeEventRequest_DeclineFriendRequest Set_FRIENDSUSERNAME(string value)
		{
			request.AddString("FRIENDSUSERNAME", value);
			return this;
		}
		
	}
}
