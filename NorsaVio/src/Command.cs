/*
 * Base for one request sent through GC100Client.Send: ToString gives the wire text, Bytes its
 * ASCII bytes, and Timeout, Wait and ThrowTimeoutException tell Send whether to block and for how
 * long. While a waiting command is pending, the client's ProcessResponse compares replies with
 * ExcpectedResponse, stores the match in the Parser's ResponseText and sets Completed.
 */
using System.Text;

namespace NorsaVio
{
	internal abstract class Command
	{
		protected GC100Client client;		

		protected Request request;
		protected Parser parser;

		protected bool wait;
		protected bool completed;	       

		protected bool throwTimeoutException;

		#region Constructors
		internal Command(GC100Client client)
		{
			this.client = client;
		}
		#endregion

		#region Properties
		internal Request Request
		{
			get
			{
				return request;
			}
			set
			{
				request = value;
			}
		}
		#endregion

		#region Discovery Methods
		protected int timeout = GC100.Timeout;

		/// <summary>
		/// The empty default matches every reply, because IndexOf of an empty string returns 0, so
		/// a waiting command that does not override ExcpectedResponse completes on the first reply.
		/// </summary>
		protected string expectedResponse = string.Empty;
		#endregion

		#region Protected interface	
		internal int Timeout
		{
			get
			{
				return timeout;
			}
			set
			{
				timeout = value;
			}
		}

		internal bool Wait
		{
			get
			{
				return wait;
			}
			set
			{
				wait = value;
			}
		}

		internal bool ThrowTimeoutException
		{
			get
			{
				return throwTimeoutException;
			}
			set
			{
				throwTimeoutException = value;
			}
		}

		internal virtual Parser Parser
		{
			get
			{
				return parser;
			}
		}

		internal virtual byte[] Bytes
		{
			get
			{
				return System.Text.Encoding.ASCII.GetBytes(this.ToString());
			}
		}

		internal virtual string ExcpectedResponse
		{
			get
			{
				return expectedResponse;
			}
		}

		internal bool Completed
		{
			get
			{
				return completed;
			}
			set
			{
				completed = value;
			}
		}
		#endregion

		#region Public interface
		public abstract override string ToString();
		#endregion
	}
}
