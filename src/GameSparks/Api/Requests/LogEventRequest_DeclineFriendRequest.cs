namespace GameSparks.Api.Requests{
	/// <summary>
	/// Plain LogEventRequest for DeclineFriendRequest, not tied to any challenge instance.
	/// </summary>
	public class LogEventRequest_DeclineFriendRequest : GameSparks.Core.GSTypedRequest<LogEventRequest_DeclineFriendRequest,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_DeclineFriendRequest() : 
				base("LogEventRequest"){
			request.AddString("eventKey", "DeclineFriendRequest");
		}
		
		/// <summary>
		///EventAttribute that can be used to store the userName of a recipient in the current context.
		/// </summary>
		public LogEventRequest_DeclineFriendRequest Set_FRIENDSUSERNAME(string value)
		{
			request.AddString("FRIENDSUSERNAME", value);
			return this;
		}
		
	}
}
