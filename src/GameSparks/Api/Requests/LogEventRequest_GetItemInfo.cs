namespace GameSparks.Api.Requests{
	/// <summary>
	/// Looks up a virtual good or currency by its shortCode.
	/// </summary>
	public class LogEventRequest_GetItemInfo : GameSparks.Core.GSTypedRequest<LogEventRequest_GetItemInfo,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_GetItemInfo() : 
				base("LogEventRequest"){
			// Must equal the server event short code.
			request.AddString("eventKey", "GetItemInfo");
		}
		
		/// <summary>
		///EventAttribute that can be used to store the shortCode of the virtualGood or currency in the current context
		/// </summary>
		public LogEventRequest_GetItemInfo Set_ITEMID(string value)
		{
			// Takes the shortCode, so passing a display name will not match an item.
			request.AddString("ITEMID", value);
			return this;
		}
		
	}
}
