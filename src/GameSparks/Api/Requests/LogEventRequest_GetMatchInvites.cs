/*
 * Builds a LogEventRequest holding only eventKey GetMatchInvites, set at construction; with no
 * setters, each instance is complete as built and replies become LogEventResponse.
 */
namespace GameSparks.Api.Requests{
	public class LogEventRequest_GetMatchInvites : GameSparks.Core.GSTypedRequest<LogEventRequest_GetMatchInvites,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_GetMatchInvites() : 
				base("LogEventRequest"){
			request.AddString("eventKey", "GetMatchInvites");
		}
		
	}
}
