namespace GameSparks.Api.Requests{
	/// <summary>
	/// Asks the server for three player names for the bots of a local game; they come back in
	/// ScriptData as "one", "two" and "three".
	/// </summary>
	public class LogEventRequest_RetrieveNickNames : GameSparks.Core.GSTypedRequest<LogEventRequest_RetrieveNickNames,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_RetrieveNickNames() : 
				base("LogEventRequest"){
			request.AddString("eventKey", "RetrieveNickNames");
		}
		
	}
}
