/*
 * Builds a LogEventRequest with eventKey fixed to DeleteFriendMatchRequest and an ORGANIZER
 * attribute set through a chainable setter; unlike the challenge variant it has no challenge
 * instance id.
 */
namespace GameSparks.Api.Requests{
	public class LogEventRequest_DeleteFriendMatchRequest : GameSparks.Core.GSTypedRequest<LogEventRequest_DeleteFriendMatchRequest,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			// The cast requires the reply to be a GSData.
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_DeleteFriendMatchRequest() : 
				base("LogEventRequest"){
			request.AddString("eventKey", "DeleteFriendMatchRequest");
		}
		
		/// <summary>
		///The PersonKey of the match initiator
		/// </summary>
		public LogEventRequest_DeleteFriendMatchRequest Set_ORGANIZER(string value)
		{
			request.AddString("ORGANIZER", value);
			return this;
		}
		
	}
}
