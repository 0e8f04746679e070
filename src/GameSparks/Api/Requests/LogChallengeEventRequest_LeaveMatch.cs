namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge-scoped LeaveMatch that sends both MATCHID and an optional challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_LeaveMatch : GameSparks.Core.GSTypedRequest<LogChallengeEventRequest_LeaveMatch,GameSparks.Api.Responses.LogChallengeEventResponse>{
		public LogChallengeEventRequest_LeaveMatch() : 
				base("LogChallengeEventRequest"){
			// Shares its event key with the plain LeaveMatch request.
			request.AddString("eventKey", "LeaveMatch");
		}
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			// The response type pairs with LogChallengeEventRequest.
			return new GameSparks.Api.Responses.LogChallengeEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogChallengeEventRequest_LeaveMatch SetChallengeInstanceId(string challengeInstanceId)
		{
			// This id names the challenge, separately from the match named by MATCHID.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		/// <summary>
		///EventAttribute that can be used to store a unique instance id of a match in the current context.
		/// </summary>
		public LogChallengeEventRequest_LeaveMatch Set_MATCHID(string value)
		{
			// Sent as a string under the key MATCHID.
			request.AddString("MATCHID", value);
			return this;
		}
		
	}
}
