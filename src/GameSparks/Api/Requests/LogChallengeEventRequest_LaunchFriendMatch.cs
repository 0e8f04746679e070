namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge-scoped LaunchFriendMatch, sent as a LogChallengeEventRequest with partner, player
	/// count and an optional challenge id.
	/// </summary>
	public class LogChallengeEventRequest_LaunchFriendMatch : GameSparks.Core.GSTypedRequest<LogChallengeEventRequest_LaunchFriendMatch,GameSparks.Api.Responses.LogChallengeEventResponse>{
		public LogChallengeEventRequest_LaunchFriendMatch() : 
				base("LogChallengeEventRequest"){
			// Uses the same eventKey as the plain LaunchFriendMatch request.
			request.AddString("eventKey", "LaunchFriendMatch");
		}
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			// The cast assumes the server reply is GSData.
			return new GameSparks.Api.Responses.LogChallengeEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogChallengeEventRequest_LaunchFriendMatch SetChallengeInstanceId(string challengeInstanceId)
		{
			// Adds the challenge context, so the launch is logged against that challenge instance.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		/// <summary>
		///The personKey of the match partner
		/// </summary>
		public LogChallengeEventRequest_LaunchFriendMatch Set_ORGANIZER_PARTNER(string value)
		{
			// Takes the partner's personKey, not the organizer's.
			request.AddString("ORGANIZER_PARTNER", value);
			return this;
		}
		
		/// <summary>
		///EventAttribute that can be used to store the number of players in the current context
		/// </summary>
		public LogChallengeEventRequest_LaunchFriendMatch Set_NUMPLAYERS(long value)
		{
			// The count is stored as a number, so sending it as a string would not match the
			// attribute type.
			request.AddNumber("NUMPLAYERS", value);
			return this;
		}
		
	}
}
