/*
 * Builds a LogEventRequest whose only content is eventKey FinishMigration, set in the constructor;
 * it has no setters, and replies are wrapped as LogEventResponse.
 */
namespace GameSparks.Api.Requests{
	public class LogEventRequest_FinishMigration : GameSparks.Core.GSTypedRequest<LogEventRequest_FinishMigration,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_FinishMigration() : 
				base("LogEventRequest"){
			request.AddString("eventKey", "FinishMigration");
		}
		
	}
}
