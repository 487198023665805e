using System;

namespace Chipmunk.Plugins
{
	/// <summary>
	/// Lets a plain EventHandler be called by reference from another app domain.
	/// </summary>
	public class EventHandlerWrapper : MarshalByRefObject
	{
		private EventHandler callback;


		/// <summary>
		/// A null lease stops the proxy from expiring while the callback is registered.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>
		/// Initializes a new instance of the EventHandlerWrapper class
		/// </summary>
		public EventHandlerWrapper(EventHandler callback)
		{
			this.callback = callback;
		}

		public void EventCallback(object sender, EventArgs e) 
		{
			callback(sender, e);
		}
	}
}
