namespace GameSparks.Api.Messages{
	/// <summary>
	/// Script message with extCode MatchInviteResponseMSG: an invited player answered a friend match invite,
	/// or the organizer withdrew it. Data holds "organizer", "player", "accepted" and "delete" (booleans, each optional).
	/// </summary>
	public class ScriptMessage_MatchInviteResponseMSG : ScriptMessage{
		
		/// <summary>
		/// Raised for every MatchInviteResponseMSG message; GS picks this class by the message's extCode.
		/// </summary>
		public new static System.Action<ScriptMessage_MatchInviteResponseMSG> Listener;
		
		public ScriptMessage_MatchInviteResponseMSG(GameSparks.Core.GSData data) : base(data){
		}
		
		public override void NotifyListeners()
		{
			if (Listener != null)
				Listener(this);
		}
		
	}
}
