namespace GameSparks.Api.Messages{
	/// <summary>
	/// Script message with extCode FriendInviteResponseMSG: the answer to a friend invite this player sent.
	/// Data holds "accepted" (boolean), "userName" and "userID" of the player who answered.
	/// </summary>
	public class ScriptMessage_FriendInviteResponseMSG : ScriptMessage{
		
		/// <summary>
		/// Raised for every FriendInviteResponseMSG message; GS picks this class by the message's extCode.
		/// </summary>
		public new static System.Action<ScriptMessage_FriendInviteResponseMSG> Listener;
		
		public ScriptMessage_FriendInviteResponseMSG(GameSparks.Core.GSData data) : base(data){
		}
		
		public override void NotifyListeners()
		{
			if (Listener != null)
				Listener(this);
		}
		
	}
}
