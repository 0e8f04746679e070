namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge-scoped GetItemInfo, sent with ITEMID and an optional challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_GetItemInfo : GameSparks.Core.GSTypedRequest<LogChallengeEventRequest_GetItemInfo,GameSparks.Api.Responses.LogChallengeEventResponse>{
		public LogChallengeEventRequest_GetItemInfo() : 
				base("LogChallengeEventRequest"){
			request.AddString("eventKey", "GetItemInfo");
		}
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			// The response is built as LogChallengeEventResponse to match the request type.
			return new GameSparks.Api.Responses.LogChallengeEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogChallengeEventRequest_GetItemInfo SetChallengeInstanceId(string challengeInstanceId)
		{
			// Optional challenge context for the lookup.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		/// <summary>
		///EventAttribute that can be used to store the shortCode of the virtualGood or currency in the current context
		/// </summary>
		public LogChallengeEventRequest_GetItemInfo Set_ITEMID(string value)
		{
			request.AddString("ITEMID", value);
			return this;
		}
		
	}
}
