using System;

namespace Chipmunk
{
	/// <summary>
	/// Thrown when an exception is raised when attempting to access a file due to permissions
	/// </summary>
	/// <remarks>CAS Policy</remarks>
	internal class PrivilegeException : Exception
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public PrivilegeException()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Message.</param>
		public PrivilegeException(string message) : base(message)
		{
		}
	}
}
