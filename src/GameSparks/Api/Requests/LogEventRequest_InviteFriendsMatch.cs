namespace GameSparks.Api.Requests{
	/// <summary>
	/// Invites several friends at once, passed as one object attribute.
	/// </summary>
	public class LogEventRequest_InviteFriendsMatch : GameSparks.Core.GSTypedRequest<LogEventRequest_InviteFriendsMatch,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_InviteFriendsMatch() : 
				base("LogEventRequest"){
			// Must match the server event short code.
			request.AddString("eventKey", "InviteFriendsMatch");
		}
		
		/// <summary>
		///EventAttribute that can be used to store an array of playerIds in the current context
		/// </summary>
		public LogEventRequest_InviteFriendsMatch Set_FRIENDS(GameSparks.Core.GSData value)
		{
			// Added with AddObject, not AddString, because the player ids are passed as structured
			// GSData.
			request.AddObject("FRIENDS", value);
			return this;
		}
		
	}
}
