namespace GameSparks.Api.Requests{
	/// <summary>
	/// Stores the e-mail address of the player's account.
	/// </summary>
	public class LogEventRequest_SetEmailAddress : GameSparks.Core.GSTypedRequest<LogEventRequest_SetEmailAddress,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_SetEmailAddress() : 
				base("LogEventRequest"){
			request.AddString("eventKey", "SetEmailAddress");
		}
		
		/// <summary>
		///The e-mail address to store for the account
		/// </summary>
		public LogEventRequest_SetEmailAddress Set_EMAIL(string value)
		{
			request.AddString("EMAIL", value);
			return this;
		}
		
	}
}
