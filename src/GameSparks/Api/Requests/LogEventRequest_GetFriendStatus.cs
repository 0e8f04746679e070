namespace GameSparks.Api.Requests{
	/// <summary>
	/// Looks up a friend's status by user name.
	/// </summary>
	public class LogEventRequest_GetFriendStatus : GameSparks.Core.GSTypedRequest<LogEventRequest_GetFriendStatus,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_GetFriendStatus() : 
				base("LogEventRequest"){
			// The event short code sent to the server.
			request.AddString("eventKey", "GetFriendStatus");
		}
		
		/// <summary>
		///EventAttribute that can be used to store the userName of a recipient in the current context.
		/// </summary>
		public LogEventRequest_GetFriendStatus Set_FRIENDUSERNAME(string value)
		{
			// The key is FRIENDUSERNAME, without the S used by DeclineFriendRequest.
			request.AddString("FRIENDUSERNAME", value);
			return this;
		}
		
	}
}
