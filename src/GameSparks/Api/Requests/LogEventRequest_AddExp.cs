namespace GameSparks.Api.Requests{
	/// <summary>
	/// Adds experience points to the player.
	/// </summary>
	public class LogEventRequest_AddExp : GameSparks.Core.GSTypedRequest<LogEventRequest_AddExp,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_AddExp() : 
				base("LogEventRequest"){
			request.AddString("eventKey", "AddExp");
		}
		
		/// <summary>
		///EventAttribute that can be used to store the amount of experience in the current context
		/// </summary>
		public LogEventRequest_AddExp Set_EXP(long value)
		{
			request.AddNumber("EXP", value);
			return this;
		}
		
	}
}
