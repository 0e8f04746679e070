namespace GameSparks.Api.Requests{
	/// <summary>
	/// Plain LogEventRequest that removes a friend by id.
	/// </summary>
	public class LogEventRequest_DeleteFriend : GameSparks.Core.GSTypedRequest<LogEventRequest_DeleteFriend,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_DeleteFriend() : 
				base("LogEventRequest"){
			// Sets the event short code in the constructor, so every instance targets
			// DeleteFriend.
			request.AddString("eventKey", "DeleteFriend");
		}
		
		/// <summary>
		///EventAttribute that can be used to store the friend to be deleted
		/// </summary>
		public LogEventRequest_DeleteFriend Set_FRIENDID(string value)
		{
			// Sent as a string attribute, so the server event must declare FRIENDID as a string.
			request.AddString("FRIENDID", value);
			return this;
		}
		
	}
}
