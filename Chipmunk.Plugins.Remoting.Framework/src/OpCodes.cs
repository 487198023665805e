namespace Chipmunk.Plugins.Remoting.Framework
{
	//-------------------------------------------------------------------------------------------------
	//a helper enum to define the protocol as op codes
	public enum OpCodes : byte
	{
		/// <summary>
		/// Zero is never sent as a valid code; the decoder returns it for any bad read.
		/// </summary>
		Error = 0, //add no operation for bad reads
		Invite, //must be first enum after initialize
		InviteAccept,
		ConversationBody,
		LeaveConversation,
		TerminateConversation,
		InviteRequest,
		Ack,
		Nack,

		//define the min and max of the protocol codes
		MaxOpCode = Nack,  //must be last enum
		MinOpCode = Invite,
	}
}
