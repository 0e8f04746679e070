namespace GameSparks.Api.Messages{
	/// <summary>
	/// Script message with extCode MatchInviteMSG: a friend invites this player to a friend match.
	/// Data holds "info", an object with ORGANIZER, DETAILS (quick/kingdoms/team as 'T'/'F') and ONE, TWO, THREE.
	/// </summary>
	public class ScriptMessage_MatchInviteMSG : ScriptMessage{
		
		/// <summary>
		/// Raised for every MatchInviteMSG message; GS picks this class by the message's extCode.
		/// </summary>
		public new static System.Action<ScriptMessage_MatchInviteMSG> Listener;
		
		public ScriptMessage_MatchInviteMSG(GameSparks.Core.GSData data) : base(data){
		}
		
		public override void NotifyListeners()
		{
			if (Listener != null)
				Listener(this);
		}
		
	}
}
