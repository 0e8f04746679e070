namespace GameSparks.Api.Requests{
	/// <summary>
	/// Sent by the organizer of a friend match when an invited player accepts: the names of the
	/// players who have accepted so far (empty for the others) and the one who just did.
	/// </summary>
	public class LogEventRequest_MatchAcceptedStatus : GameSparks.Core.GSTypedRequest<LogEventRequest_MatchAcceptedStatus,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_MatchAcceptedStatus() : 
				base("LogEventRequest"){
			request.AddString("eventKey", "MatchAcceptedStatus");
		}
		
		/// <summary>
		///User name of the first invited player, empty until accepted
		/// </summary>
		public LogEventRequest_MatchAcceptedStatus Set_ONE(string value)
		{
			request.AddString("ONE", value);
			return this;
		}
		
		/// <summary>
		///User name of the second invited player, empty until accepted
		/// </summary>
		public LogEventRequest_MatchAcceptedStatus Set_TWO(string value)
		{
			request.AddString("TWO", value);
			return this;
		}
		
		/// <summary>
		///User name of the third invited player, empty until accepted
		/// </summary>
		public LogEventRequest_MatchAcceptedStatus Set_THREE(string value)
		{
			request.AddString("THREE", value);
			return this;
		}
		
		/// <summary>
		///User name of the player who just accepted
		/// </summary>
		public LogEventRequest_MatchAcceptedStatus Set_PLAYER(string value)
		{
			request.AddString("PLAYER", value);
			return this;
		}
		
	}
}
