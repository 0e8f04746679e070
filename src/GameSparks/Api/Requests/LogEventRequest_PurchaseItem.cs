namespace GameSparks.Api.Requests{
	/// <summary>
	/// Gives the player a store item that was paid in the app store.
	/// </summary>
	public class LogEventRequest_PurchaseItem : GameSparks.Core.GSTypedRequest<LogEventRequest_PurchaseItem,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_PurchaseItem() : 
				base("LogEventRequest"){
			request.AddString("eventKey", "PurchaseItem");
		}
		
		/// <summary>
		///EventAttribute that can be used to store the shortCode of the virtualGood or currency in the current context
		/// </summary>
		public LogEventRequest_PurchaseItem Set_ITEMID(string value)
		{
			request.AddString("ITEMID", value);
			return this;
		}
		
	}
}
