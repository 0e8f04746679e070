/*
 * Builds a challenge-scoped event request with eventKey fixed to DeclineMatch; chained setters add
 * the challenge instance id and the ORGANIZER attribute.
 */
namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_DeclineMatch : GameSparks.Core.GSTypedRequest<LogChallengeEventRequest_DeclineMatch,GameSparks.Api.Responses.LogChallengeEventResponse>{
		public LogChallengeEventRequest_DeclineMatch() : 
				base("LogChallengeEventRequest"){
			request.AddString("eventKey", "DeclineMatch");
		}
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse(GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogChallengeEventResponse((GameSparks.Core.GSData)response);
		}
		
		public LogChallengeEventRequest_DeclineMatch SetChallengeInstanceId(string challengeInstanceId)
		{
			// Returning this lets this setter and Set_ORGANIZER be called one after another on the
			// same instance.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		/// <summary>
		///The personKey of the match initiator
		/// </summary>
		public LogChallengeEventRequest_DeclineMatch Set_ORGANIZER(string value)
		{
			request.AddString("ORGANIZER", value);
			return this;
		}
		
	}
}
