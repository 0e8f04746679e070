namespace GameSparks.Api.Messages{
	/// <summary>
	/// Script message with extCode LaunchFriendMatchMSG: the organizer launched the friend match.
	/// Data holds "idList" (user names), "organizer", "organizer partner" and "number of players".
	/// </summary>
	public class ScriptMessage_LaunchFriendMatchMSG : ScriptMessage{
		
		/// <summary>
		/// Raised for every LaunchFriendMatchMSG message; GS picks this class by the message's extCode.
		/// </summary>
		public new static System.Action<ScriptMessage_LaunchFriendMatchMSG> Listener;
		
		public ScriptMessage_LaunchFriendMatchMSG(GameSparks.Core.GSData data) : base(data){
		}
		
		public override void NotifyListeners()
		{
			if (Listener != null)
				Listener(this);
		}
		
	}
}
