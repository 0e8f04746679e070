/*
 * Builds a LogEventRequest holding only eventKey GetFriendInvites, added in the constructor; there
 * are no setters, and replies become LogEventResponse objects.
 */
namespace GameSparks.Api.Requests{
	public class LogEventRequest_GetFriendInvites : GameSparks.Core.GSTypedRequest<LogEventRequest_GetFriendInvites,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_GetFriendInvites() : 
				base("LogEventRequest"){
			request.AddString("eventKey", "GetFriendInvites");
		}
		
	}
}
