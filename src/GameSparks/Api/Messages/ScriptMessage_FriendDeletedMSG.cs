namespace GameSparks.Api.Messages{
	/// <summary>
	/// Script message with extCode FriendDeletedMSG: a friend removed this player from their friend list.
	/// Data holds "user", the user name of that friend.
	/// </summary>
	public class ScriptMessage_FriendDeletedMSG : ScriptMessage{
		
		/// <summary>
		/// Raised for every FriendDeletedMSG message; GS picks this class by the message's extCode.
		/// </summary>
		public new static System.Action<ScriptMessage_FriendDeletedMSG> Listener;
		
		public ScriptMessage_FriendDeletedMSG(GameSparks.Core.GSData data) : base(data){
		}
		
		public override void NotifyListeners()
		{
			if (Listener != null)
				Listener(this);
		}
		
	}
}
