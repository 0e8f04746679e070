namespace GameSparks.Api.Messages{
	/// <summary>
	/// Script message with extCode FriendInviteMSG: another player asks to be added to the friend list.
	/// Data holds "username", the user name of the player who sent the invite.
	/// </summary>
	public class ScriptMessage_FriendInviteMSG : ScriptMessage{
		
		/// <summary>
		/// Raised for every FriendInviteMSG message; GS picks this class by the message's extCode.
		/// </summary>
		public new static System.Action<ScriptMessage_FriendInviteMSG> Listener;
		
		public ScriptMessage_FriendInviteMSG(GameSparks.Core.GSData data) : base(data){
		}
		
		public override void NotifyListeners()
		{
			if (Listener != null)
				Listener(this);
		}
		
	}
}
