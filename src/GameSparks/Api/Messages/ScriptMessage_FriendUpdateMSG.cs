namespace GameSparks.Api.Messages{
	/// <summary>
	/// Script message with extCode FriendUpdateMSG: a friend's presence changed.
	/// Data holds "user" (the friend's user name) and "state" (e.g. "online").
	/// </summary>
	public class ScriptMessage_FriendUpdateMSG : ScriptMessage{
		
		/// <summary>
		/// Raised for every FriendUpdateMSG message; GS picks this class by the message's extCode.
		/// </summary>
		public new static System.Action<ScriptMessage_FriendUpdateMSG> Listener;
		
		public ScriptMessage_FriendUpdateMSG(GameSparks.Core.GSData data) : base(data){
		}
		
		public override void NotifyListeners()
		{
			if (Listener != null)
				Listener(this);
		}
		
	}
}
