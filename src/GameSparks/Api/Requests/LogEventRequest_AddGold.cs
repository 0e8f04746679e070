namespace GameSparks.Api.Requests{
	/// <summary>
	/// Adds gold to the player's balance; a negative amount takes it away.
	/// </summary>
	public class LogEventRequest_AddGold : GameSparks.Core.GSTypedRequest<LogEventRequest_AddGold,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_AddGold() : 
				base("LogEventRequest"){
			request.AddString("eventKey", "AddGold");
		}
		
		/// <summary>
		///EventAttribute that can be used to store the amount of gold in the current context
		/// </summary>
		public LogEventRequest_AddGold Set_GOLD(long value)
		{
			request.AddNumber("GOLD", value);
			return this;
		}
		
	}
}
