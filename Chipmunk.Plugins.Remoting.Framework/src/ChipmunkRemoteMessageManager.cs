using System;
using System.Net;
using System.Text;

namespace Chipmunk.Plugins.Remoting.Framework
{
	//concrete instance -
	//builds and decodes the protocol messages for one conversation
 	public class ChipmunkRemoteMessageManager
 	{
		/// <summary>
		/// Its 16 bytes begin every message and mark it as belonging to this protocol.
		/// </summary>
		public const string ChipmunkRemoteGuidString = "f075b96a-c406-7721-b287-bd885ed9f7a2";

		//the guid occupies the first bytes of the header, the sequence follows it
		internal const int MessageHeader_SequencePos = 16;

		internal string conversationName;
		internal byte[] conversationNameBytes;
		/// <summary>
		/// Starts at -1 so the first message built is numbered 0.
		/// </summary>
		protected int currentSeq = -1;

		internal static Encoding MessageEncoding
		{
			get
			{
				// UTF-16 text, so each character in a name takes 2 bytes.
				return Encoding.Unicode;
			}
		}

		#region Invitation
		
		/// <summary>
		/// Body is the 4 byte reply port followed by the conversation name. For example, a 36
		/// character name gives 21 + 4 + 72 = 97 bytes.
		/// </summary>
		internal byte[] CreateInvitation(int respPort)
		{	
			//encode part 1 - the receiving port that the response will come back on
			byte[] portBuffer = BitConverter.GetBytes(respPort);
			//encode part 2 - the conversation guid string
			byte[] conversationNameBuffer = MessageEncoding.GetBytes(conversationName);

			//allocate the message buffer
			int portionsBytes = portBuffer.Length + conversationNameBuffer.Length;
			int copyStartPos = 0;
			byte[] inviteMessageBytes = AllocateMessageBuffer(OpCodes.Invite, portionsBytes, out copyStartPos);

			//put the pieces in place
			Array.Copy(portBuffer, 0, inviteMessageBytes, copyStartPos, portBuffer.Length);
			copyStartPos += portBuffer.Length;
			Array.Copy(conversationNameBuffer, 0, inviteMessageBytes, copyStartPos, conversationNameBuffer.Length);

			return inviteMessageBytes;
		}

		internal ChipmunkRemoteInviteMessage DecodeInvitation(byte[] messageBuffer, int messageLength, IPEndPoint senderEP)
		{
			//strip out the message header
			int index = MessageHeaderLength;

			//get the reply port identifier that is in the body
			int replyPort = BitConverter.ToInt32(messageBuffer, index);
			// Skips the 4 byte port that comes right after the header.
			index += 4;

			//get the conversation guid string from the body
			int conversationLength = messageLength - index;
			// The name runs to messageLength, so trailing bytes in the buffer beyond that are
			// ignored.
			string inviteConversationName = MessageEncoding.GetString(messageBuffer, index, conversationLength); 

			return new ChipmunkRemoteInviteMessage(inviteConversationName, replyPort, senderEP.Address);
		}

		internal byte[] CreateInvitationAccept()
		{
			byte[] conversationNameBuffer = MessageEncoding.GetBytes(conversationName);

			//allocate the message buffer
			int copyStartPos = 0;
			byte[] acceptInviteMessageBytes = AllocateMessageBuffer(OpCodes.InviteAccept, conversationNameBuffer.Length, out copyStartPos);

			//put the conversation name in place in the body portion of the message
			Array.Copy(conversationNameBuffer, 0, acceptInviteMessageBytes, copyStartPos, conversationNameBuffer.Length);

			return acceptInviteMessageBytes;
		}

		internal string DecodeInvitationAccept(byte[] messageBuffer, int messageLength) 
		{
			//strip out the message header
			int index = MessageHeaderLength;

			//get the conversation guid string from the body
			int conversationLength = messageLength - index;
			string acceptConversationName = MessageEncoding.GetString(messageBuffer, index, conversationLength); 

			return acceptConversationName;		
		}




		internal byte[] CreateInvitationRequest()
		{
			byte[] conversationNameBuffer = MessageEncoding.GetBytes(conversationName);

			//allocate the message buffer
			int copyStartPos = 0;
			byte[] requestInviteMessageBytes = AllocateMessageBuffer(OpCodes.InviteRequest, conversationNameBuffer.Length, out copyStartPos);

			//put the conversation name in place in the body portion of the message
			Array.Copy(conversationNameBuffer, 0, requestInviteMessageBytes, copyStartPos, conversationNameBuffer.Length);

			return requestInviteMessageBytes;
		}

		internal string DecodeInvitationRequest(byte[] messageBuffer, int messageLength) 
		{
			//strip out the message header
			int index = MessageHeaderLength;

			//get the conversation guid string from the body
			int conversationLength = messageLength - index;
			string acceptConversationName = MessageEncoding.GetString(messageBuffer, index, conversationLength); 

			return acceptConversationName;		
		}






		#endregion

		#region Conversation
		/// <summary>
		/// Copies dataLength bytes starting at dataStartPos; the body is raw bytes that are not
		/// checked or encoded here.
		/// </summary>
		internal byte[] CreateConversationBody(byte[] conversationData, int dataStartPos, int dataLength)
		{
			//allocate the message buffer
			int copyStartPos = 0;
			byte[] conversationMessageBytes = AllocateMessageBuffer(OpCodes.ConversationBody, dataLength, out copyStartPos);

			//put the conversationData in place in the body portion of the message
			Array.Copy(conversationData, dataStartPos, conversationMessageBytes,copyStartPos, dataLength);

			return conversationMessageBytes;
		}

		internal byte[] DecodeConversationBody(byte[] messageBuffer, int messageLength)
		{
			//strip out the message header
			int bodyStartPos = MessageHeaderLength;
			// A messageLength shorter than the header makes this negative and the allocation
			// throws, so check the buffer with VerifyMessageBuffer first.
			int bodyLength = messageLength - MessageHeaderLength;
			byte[] variableDataBuffer= new byte[bodyLength];

			//put the variable buffer in place in the body portion of the message
			Array.Copy(messageBuffer, bodyStartPos, variableDataBuffer,0, bodyLength);

			return variableDataBuffer;
		}
		#endregion

		#region Termination
		internal byte[] CreateTerminateConversation()
		{
			return TerminateLeaveCreateHelper(OpCodes.TerminateConversation);
		}

		internal string DecodeTerminateConversation(byte[] messageBuffer, int messageLength)
		{
			return TerminateLeaveDecodeHelper(messageBuffer, messageLength);
		}
		#endregion

		#region Leave Conversation
		internal byte[] CreateLeaveConversation()
		{
			return TerminateLeaveCreateHelper(OpCodes.LeaveConversation);
		}

		internal string DecodeLeaveConversation(byte[] messageBuffer, int messageLength)
		{
			return TerminateLeaveDecodeHelper(messageBuffer, messageLength);
		}

		#endregion
		/// <summary>
		/// Terminate and leave messages have the same layout and differ only in their opcode.
		/// </summary>
		internal byte[] TerminateLeaveCreateHelper(OpCodes opCode)
		{
			byte[] conversationNameBuffer = MessageEncoding.GetBytes(conversationName);

			//allocate the message buffer
			int copyStartPos = 0;
			byte[] conversationMessageBytes = AllocateMessageBuffer(opCode, conversationNameBuffer.Length, out copyStartPos);

			//put the conversation name in place in the body portion of the message
			Array.Copy(conversationNameBuffer, 0, conversationMessageBytes,copyStartPos, conversationNameBuffer.Length);

			return conversationMessageBytes;
		}

		internal string TerminateLeaveDecodeHelper(byte[] messageBuffer, int messageLength)
		{
			//strip out the message header
			int index = MessageHeaderLength;

			//get the conversation name that is in the body
			int conversationLength = messageLength - MessageHeaderLength;
			string terminateConversationName = MessageEncoding.GetString(messageBuffer, index, conversationLength); 

			return terminateConversationName;
		}

		#region Acknowledging
		internal byte[] CreateAck(int ackSeq)
		{
			return  AckNackCreateHelper(ackSeq, OpCodes.Ack);
		}

		internal int DecodeAck(byte[] messageBuffer, int messageLength)
		{
			return AckNackDecodeHelper(messageBuffer, messageLength);
		}
		#endregion

		#region Negatively Acknowledging
		internal byte[] CreateNack(int ackSeq)
		{
			return  AckNackCreateHelper(ackSeq, OpCodes.Nack);
		}

		internal int DecodeNack(byte[] messageBuffer, int messageLength)
		{
			return AckNackDecodeHelper(messageBuffer, messageLength);
		}
		#endregion
		
		#region Ack Nack Helper
		internal byte[] AckNackCreateHelper(int ackSeq, OpCodes opCode)
		{
			byte[] seqNumBytes = BitConverter.GetBytes(ackSeq);

			//allocate the message buffer
			int copyStartPos = 0;
			byte[] ackNackMessageBytes = AllocateMessageBuffer(opCode, seqNumBytes.Length, out copyStartPos);

			//put the sequence number after the header in the body part of the message
			Array.Copy(seqNumBytes, 0, ackNackMessageBytes, copyStartPos, seqNumBytes.Length);

			return ackNackMessageBytes;
		}

		internal int AckNackDecodeHelper(byte[] messageBuffer, int messageLength)
		{
			//strip out the message header
			int index = MessageHeaderLength;

			//get the sequence port identifier that is in the body
			int ackNackSeq = BitConverter.ToInt32(messageBuffer, index);

			return ackNackSeq;
		}
		#endregion

		/// <summary>
		/// Each call uses up one sequence number, even if the buffer is never sent.
		/// </summary>
		internal byte[] AllocateMessageBuffer(OpCodes opCode, int bodyBytes, out int copyStartPos)
		{
			//allocate the message buffer
			byte[] messageBytes = new byte[MessageHeaderLength + bodyBytes];

			//header
			int index = 0;
			// The guid bytes come from Guid.ToByteArray, which matches the new Guid(byte[]) call
			// used when checking.
			Array.Copy(ChipmunkRemoteGuidBytes, 0, messageBytes, index, ChipmunkRemoteGuidBytes.Length);
			index += ChipmunkRemoteGuidBytes.Length;

			//increment the sequence
			currentSeq++;
			byte[] seqBytes = BitConverter.GetBytes(currentSeq);

			//put the bytes into the buffer
			Array.Copy(seqBytes, 0, messageBytes, index, seqBytes.Length);		
			index += (int)4;

			//opcode
			messageBytes[index] = (byte)opCode;
			index += 1;

			//put the body start pos in the out variable
			copyStartPos = MessageHeaderLength;

			return messageBytes;
		}

		/// <summary>
		/// Returns Error for a short or null buffer, a foreign guid, a negative sequence, an opcode
		/// outside 1 to 8, or an invite, ack or nack with no 4 byte body. sequence and bodyStartPos
		/// are only set once the guid and length checks pass.
		/// </summary>
		internal OpCodes VerifyMessageBuffer(byte[] messageBuffer, int bufferLength, ref int sequence, ref int bodyStartPos)
		{
			//start with an error condition
			bool isValidMessage = messageBuffer != null && bufferLength >= MessageHeaderLength && bufferLength <= messageBuffer.Length;
			OpCodes opCode = OpCodes.Error;
			int index = 0;

			//check to see if we have a valid header
			if(isValidMessage)
			{
				//this test assumes no OpCodes at the begining of the GUID array
				//check for the Chipmunk Remote GUID
				byte[] guidBuffer = new byte[MessageHeader_SequencePos];
				Array.Copy(messageBuffer, index, guidBuffer, 0, MessageHeader_SequencePos);
				index += MessageHeader_SequencePos;

				Guid messageGuid = new Guid(guidBuffer);
				isValidMessage = messageGuid == ChipmunkRemoteGuid;


				//get the sequence from the message buffer
				sequence =  BitConverter.ToInt32(messageBuffer, index);
				index += 4;

				//verify the sequence
				isValidMessage = isValidMessage && sequence >= 0;
				if(isValidMessage)
				{
					//get the opCode byte
					byte opCodeByte = messageBuffer[index];

					//OpCodes Start val at 1
					isValidMessage = opCodeByte >= 1 && opCodeByte <= 8;
					if(isValidMessage)
					{
						opCode = (OpCodes)opCodeByte;

						//the invitation and the ack/nack bodies start with a 4 byte integer
						if((opCode == OpCodes.Invite || opCode == OpCodes.Ack || opCode == OpCodes.Nack) && bufferLength < MessageHeaderLength + 4)
						{
							opCode = OpCodes.Error;
						}
					}

					//this is where the next part of the body begins
					bodyStartPos = MessageHeaderLength;
				}

			}

			return opCode;
		}

		/// <summary>
		/// Re-stamps an existing message with the next sequence number in place; the buffer must
		/// hold at least 20 bytes.
		/// </summary>
		internal void ModifyMessageBuffferSequence(byte[] messageBuffer)
		{
			//increment the sequence
			currentSeq++;
			byte[] seqBytes = BitConverter.GetBytes(currentSeq);

			//put the bytes into the buffer
			Array.Copy(seqBytes, 0, messageBuffer, MessageHeader_SequencePos, seqBytes.Length);		
		}

		public int CurrentSeq
		{
			get
			{
				return currentSeq;
			}
		}

		// this is the method to use to start off a new conversation protocol exchange
		// for the underlying message system
		public void ResetSeq()
		{
			currentSeq = -1;
		}

		#region Constructors
		internal ChipmunkRemoteMessageManager(string conversationName)
		{
			//store the conversation name
			this.conversationName = conversationName;

			//encode the string into the global encoding for this instance
			conversationNameBytes = MessageEncoding.GetBytes(this.conversationName);			
		}
		#endregion

		internal static readonly Guid ChipmunkRemoteGuid = new Guid(ChipmunkRemoteGuidString);
		internal static readonly byte[] ChipmunkRemoteGuidBytes = ChipmunkRemoteGuid.ToByteArray();

		//guid + sequence + opcode
		internal static readonly int MessageHeaderLength = 21;

	}
}
