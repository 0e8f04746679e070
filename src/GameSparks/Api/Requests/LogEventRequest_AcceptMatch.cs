namespace GameSparks.Api.Requests{
	/// <summary>
	/// Accepts a friend match invite; the counterpart of DeclineMatch.
	/// </summary>
	public class LogEventRequest_AcceptMatch : GameSparks.Core.GSTypedRequest<LogEventRequest_AcceptMatch,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_AcceptMatch() : 
				base("LogEventRequest"){
			request.AddString("eventKey", "AcceptMatch");
		}
		
		/// <summary>
		///The personKey of the match initiator
		/// </summary>
		public LogEventRequest_AcceptMatch Set_ORGANIZER(string value)
		{
			request.AddString("ORGANIZER", value);
			return this;
		}
		
	}
}
