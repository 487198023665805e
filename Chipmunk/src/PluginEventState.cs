/*
 * Immutable pair holding the sender and PluginHostEventArgs of a plugin host event, so both can be
 * passed on as one object.
 */
namespace Chipmunk
{
	using System;
	using Chipmunk.Plugins;

	internal class PluginEventState
	{
		private Object sender;
		private PluginHostEventArgs args;
		
		internal PluginEventState(Object sender, PluginHostEventArgs args)
		{
			this.sender = sender;
			this.args = args;
		}

		internal Object Sender
		{
			get
			{
				return this.sender;
			}
		}
		
		internal PluginHostEventArgs PluginHostEventArgs
		{
			get
			{	
				return this.args;
			}
		}
	}
}
