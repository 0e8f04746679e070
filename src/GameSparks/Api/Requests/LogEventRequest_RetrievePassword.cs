namespace GameSparks.Api.Requests{
	/// <summary>
	/// Looks up the account registered under an e-mail address; ScriptData holds its "username"
	/// and "password".
	/// </summary>
	public class LogEventRequest_RetrievePassword : GameSparks.Core.GSTypedRequest<LogEventRequest_RetrievePassword,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_RetrievePassword() : 
				base("LogEventRequest"){
			request.AddString("eventKey", "RetrievePassword");
		}
		
		/// <summary>
		///The e-mail address the account was registered with
		/// </summary>
		public LogEventRequest_RetrievePassword Set_EMAIL(string value)
		{
			request.AddString("EMAIL", value);
			return this;
		}
		
	}
}
