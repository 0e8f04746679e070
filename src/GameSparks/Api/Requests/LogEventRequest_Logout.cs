/*
 * Builds a LogEventRequest carrying only eventKey Logout, set at construction; with no setters, a
 * new instance is complete as built, and replies become LogEventResponse objects.
 */
namespace GameSparks.Api.Requests{
	public class LogEventRequest_Logout : GameSparks.Core.GSTypedRequest<LogEventRequest_Logout,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_Logout() : 
				base("LogEventRequest"){
			request.AddString("eventKey", "Logout");
		}
		
	}
}
