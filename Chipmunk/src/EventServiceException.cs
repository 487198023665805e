using System;

using Chipmunk.CommandTree;
using Chipmunk.Common;

namespace Chipmunk
{
	/// <summary>
	/// Thrown when a command of a run fails; it carries the command and the event that started it.
	/// </summary>
	internal class EventServiceException : ApplicationException
	{
		private CommandType commandType = CommandType.None;
		private Payload commandPayload;
		private Payload eventPayload;

		internal EventServiceException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		internal CommandType CommandType
		{
			get { return this.commandType; }
			set { this.commandType = value; }
		}

		internal Payload CommandPayload
		{
			get { return this.commandPayload; }
			set { this.commandPayload = value; }
		}

		internal Payload EventPayload
		{
			get { return this.eventPayload; }
			set { this.eventPayload = value; }
		}
	}
}
