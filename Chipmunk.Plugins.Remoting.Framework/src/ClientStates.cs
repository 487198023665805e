namespace Chipmunk.Plugins.Remoting.Framework
{
	//-------------------------------------------------------------------------------------------------
	//a helper enum to define the states a client can be in (only used by Client)
	public enum ClientStates
	{
		/// <summary>
		/// Zero is the default, so a new client starts waiting for an invitation.
		/// </summary>
		WaitingForInvitation = 0,
		WaitingForInvitationAck,
		InConversation
	}
}
