using System;

namespace Chipmunk.Common
{
	/// <summary>
	/// Carries the status before and after a change of StateService.Status.
	/// </summary>
	internal class ChangeStateEventArgs : EventArgs
	{
		private Status oldStatus;
		private Status newStatus;

		internal ChangeStateEventArgs(Status oldStatus, Status newStatus)
		{
			this.oldStatus = oldStatus;
			this.newStatus = newStatus;
		}

		internal Status OldStatus
		{
			get { return this.oldStatus; }
		}

		internal Status NewStatus
		{
			get { return this.newStatus; }
		}
	}
}
