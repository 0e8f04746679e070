namespace GameSparks.Api.Requests{
	/// <summary>
	/// GetFriends takes no attributes; ScriptData holds "friends", a list of objects with
	/// "username" and "id".
	/// </summary>
	public class LogEventRequest_GetFriends : GameSparks.Core.GSTypedRequest<LogEventRequest_GetFriends,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_GetFriends() : 
				base("LogEventRequest"){
			request.AddString("eventKey", "GetFriends");
		}
		
	}
}
