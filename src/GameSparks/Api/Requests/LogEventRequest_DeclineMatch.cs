/*
 * Builds a plain event request with no challenge instance id, eventKey fixed to DeclineMatch; only
 * the ORGANIZER attribute is added by a chainable setter, and replies are wrapped as
 * LogEventResponse.
 */
namespace GameSparks.Api.Requests{
	public class LogEventRequest_DeclineMatch : GameSparks.Core.GSTypedRequest<LogEventRequest_DeclineMatch,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_DeclineMatch() : 
				base("LogEventRequest"){
			request.AddString("eventKey", "DeclineMatch");
		}
		
		/// <summary>
		///The personKey of the match initiator
		/// </summary>
		public LogEventRequest_DeclineMatch Set_ORGANIZER(string value)
		{
			request.AddString("ORGANIZER", value);
			return this;
		}
		
	}
}
