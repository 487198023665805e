/*
 * Holds a PropertyEventHandler inside a MarshalByRefObject so property-change callbacks are made
 * by reference; the null lease keeps it from expiring.
 */
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins
{
	public class PropertyEventHandlerWrapper : System.MarshalByRefObject
	{
		private PropertyEventHandler callback;


		public override object InitializeLifetimeService()
		{
			return null;
		}

		public PropertyEventHandlerWrapper(PropertyEventHandler callback) 
		{
			this.callback = callback;
		}

		public void EventCallback(object sender, IPropertyEventArgs e) 
		{
			callback(sender, e);
		}
	}
}
