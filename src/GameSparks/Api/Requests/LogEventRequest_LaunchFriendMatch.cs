namespace GameSparks.Api.Requests{
	/// <summary>
	/// Starts a friend match with one partner and a player count.
	/// </summary>
	public class LogEventRequest_LaunchFriendMatch : GameSparks.Core.GSTypedRequest<LogEventRequest_LaunchFriendMatch,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_LaunchFriendMatch() : 
				base("LogEventRequest"){
			// Must match the server short code.
			request.AddString("eventKey", "LaunchFriendMatch");
		}
		
		/// <summary>
		///The personKey of the match partner
		/// </summary>
		public LogEventRequest_LaunchFriendMatch Set_ORGANIZER_PARTNER(string value)
		{
			// Takes the partner's personKey, which differs from ORGANIZER in the decline and
			// delete events.
			request.AddString("ORGANIZER_PARTNER", value);
			return this;
		}
		
		/// <summary>
		///EventAttribute that can be used to store the number of players in the current context
		/// </summary>
		public LogEventRequest_LaunchFriendMatch Set_NUMPLAYERS(long value)
		{
			// Player counts go through AddNumber as a long, so the server event must declare this
			// attribute as numeric.
			request.AddNumber("NUMPLAYERS", value);
			return this;
		}
		
	}
}
