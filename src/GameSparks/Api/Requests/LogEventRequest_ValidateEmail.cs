namespace GameSparks.Api.Requests{
	/// <summary>
	/// Asks whether an e-mail address may be used for this account; the answer holds an error when
	/// another account has it.
	/// </summary>
	public class LogEventRequest_ValidateEmail : GameSparks.Core.GSTypedRequest<LogEventRequest_ValidateEmail,GameSparks.Api.Responses.LogEventResponse>{
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogEventRequest_ValidateEmail() : 
				base("LogEventRequest"){
			request.AddString("eventKey", "ValidateEmail");
		}
		
		/// <summary>
		///The e-mail address to check
		/// </summary>
		public LogEventRequest_ValidateEmail Set_EMAIL(string value)
		{
			request.AddString("EMAIL", value);
			return this;
		}
		
	}
}
