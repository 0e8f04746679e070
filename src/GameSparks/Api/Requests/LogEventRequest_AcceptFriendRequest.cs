namespace GameSparks.Api.Requests{
	/// <summary>
	/// Accepts a pending friend invite from the named user.
	/// </summary>
	public class LogEventRequest_AcceptFriendRequest : GameSparks.Core.GSTypedRequest<LogEventRequest_AcceptFriendRequest,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_AcceptFriendRequest() : 
				base("LogEventRequest"){
			request.AddString("eventKey", "AcceptFriendRequest");
		}
		
		/// <summary>
		///EventAttribute that can be used to store the userName of a recipient in the current context.
		/// </summary>
		public LogEventRequest_AcceptFriendRequest Set_FRIENDSUSERNAME(string value)
		{
			request.AddString("FRIENDSUSERNAME", value);
			return this;
		}
		
	}
}
