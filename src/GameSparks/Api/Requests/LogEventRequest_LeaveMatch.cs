namespace GameSparks.Api.Requests{
	/// <summary>
	/// Leaves a match identified by its instance id.
	/// </summary>
	public class LogEventRequest_LeaveMatch : GameSparks.Core.GSTypedRequest<LogEventRequest_LeaveMatch,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_LeaveMatch() : 
				base("LogEventRequest"){
			// Must match the server event short code.
			request.AddString("eventKey", "LeaveMatch");
		}
		
		/// <summary>
		///EventAttribute that can be used to store a unique instance id of a match in the current context.
		/// </summary>
		public LogEventRequest_LeaveMatch Set_MATCHID(string value)
		{
			// Takes the unique instance id of the match, not a player id.
			request.AddString("MATCHID", value);
			return this;
		}
		
	}
}
