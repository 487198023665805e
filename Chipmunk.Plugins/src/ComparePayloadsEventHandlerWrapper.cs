/*
 * Holds a ComparePayloadsEventHandler inside a MarshalByRefObject so the handler is called by
 * reference and its boolean result returns to the caller.
 */
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins
{
	public class ComparePayloadsEventHandlerWrapper : System.MarshalByRefObject
	{
		private Chipmunk.Plugins.Interfaces.ComparePayloadsEventHandler callback;


		/// <summary>
		/// A null lease means this remote object never expires.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>
		/// Initializes a new instance of the ComparePayloadsEventHandlerWrapper class
		/// </summary>
		public ComparePayloadsEventHandlerWrapper(Chipmunk.Plugins.Interfaces.ComparePayloadsEventHandler callback)
		{
			this.callback = callback;
		}

		public bool EventCallback(IPluginHost sender, IComparePayloadEventArgs e) 
		{
			return callback(sender, e);
		}
	}
}
