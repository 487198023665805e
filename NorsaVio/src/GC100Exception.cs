/*
 * Declares a serializable application exception that can carry an optional message and inner
 * exception through the standard constructors.
 */
using System;
using System.Runtime.Serialization;

namespace NorsaVio
{
	[Serializable]
	public class GC100Exception : ApplicationException
	{
		/// <summary>
		/// Lets the serialization runtime rebuild the exception from its stored data.
		/// </summary>
		protected GC100Exception(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public GC100Exception(String message, Exception innerException)
			: base(message, innerException)
		{
		}

		public GC100Exception(String message)
			: base(message)
		{
		}

		public GC100Exception()
		{
		}
	}
}
