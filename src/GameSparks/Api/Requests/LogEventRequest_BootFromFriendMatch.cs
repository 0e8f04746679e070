namespace GameSparks.Api.Requests{
	/// <summary>
	/// Sent by the organizer to take an invited player out of a pending friend match.
	/// </summary>
	public class LogEventRequest_BootFromFriendMatch : GameSparks.Core.GSTypedRequest<LogEventRequest_BootFromFriendMatch,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_BootFromFriendMatch() : 
				base("LogEventRequest"){
			request.AddString("eventKey", "BootFromFriendMatch");
		}
		
		/// <summary>
		///User name of the player to remove
		/// </summary>
		public LogEventRequest_BootFromFriendMatch Set_PLAYER(string value)
		{
			request.AddString("PLAYER", value);
			return this;
		}
		
	}
}
