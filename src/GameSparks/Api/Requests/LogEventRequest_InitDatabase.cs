/*
 * Builds a LogEventRequest whose sole content is eventKey InitDatabase from the constructor; there
 * are no setters, and the reply is wrapped as a LogEventResponse.
 */
namespace GameSparks.Api.Requests{
	public class LogEventRequest_InitDatabase : GameSparks.Core.GSTypedRequest<LogEventRequest_InitDatabase,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_InitDatabase() : 
				base("LogEventRequest"){
			request.AddString("eventKey", "InitDatabase");
		}
		
	}
}
