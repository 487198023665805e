using System.Collections.ObjectModel;

using Chipmunk.Common;

namespace Chipmunk.Factory
{
	/// <summary>
	/// The Chipmunk commands, looked up by CommandType and listed in the order they were added.
	/// </summary>
	internal class CommandCollection : KeyedCollection<CommandType, ChipmunkCommand>
	{
		protected override CommandType GetKeyForItem(ChipmunkCommand item)
		{
			return item.CommandType;
		}
	}

	/// <summary>
	/// The Chipmunk events, looked up by EventType and listed in the order they were added.
	/// </summary>
	internal class EventCollection : KeyedCollection<EventType, ChipmunkEvent>
	{
		protected override EventType GetKeyForItem(ChipmunkEvent item)
		{
			return item.EventType;
		}
	}

	/// <summary>
	/// The choices of the main window's event filter.
	/// </summary>
	internal class EventFilterCollection : Collection<EventFilter>
	{
	}

	/// <summary>
	/// One choice of the event filter: all events, Chipmunk's own events (DeviceID 0), the events
	/// of one plugin (its DeviceID), or none.
	/// </summary>
	internal class EventFilter
	{
		private string name;
		private EventFilterType eventFilterType;
		private int deviceID;

		internal EventFilter(string name, EventFilterType eventFilterType, int deviceID)
		{
			this.name = name;
			this.eventFilterType = eventFilterType;
			this.deviceID = deviceID;
		}

		public string Name
		{
			get { return this.name; }
		}

		public EventFilterType EventFilterType
		{
			get { return this.eventFilterType; }
		}

		public int DeviceID
		{
			get { return this.deviceID; }
		}

		public override string ToString()
		{
			return this.name;
		}
	}

	/// <summary>
	/// Builds the list of Chipmunk commands.
	/// </summary>
	internal class ChipmunkCommandCreator
	{
		private CommandCollection items = new CommandCollection();

		internal ChipmunkCommandCreator()
		{
			items.Add(new Enable());
			items.Add(new Disable());
			items.Add(new GoTo());
			items.Add(new Wait());
			items.Add(new Script());
			items.Add(new Execute());
			items.Add(new Shutdown());
		}

		internal CommandCollection Items
		{
			get { return items; }
		}
	}

	/// <summary>
	/// Builds the list of Chipmunk events.
	/// </summary>
	internal class ChipmunkEventCreator
	{
		private EventCollection items = new EventCollection();

		internal ChipmunkEventCreator()
		{
			items.Add(new ChipmunkOpen());
			items.Add(new ChipmunkClose());
			items.Add(new ChipmunkResume());
			items.Add(new ChipmunkDawn());
			items.Add(new ChipmunkDusk());
			items.Add(new ScriptingEngineReset());
		}

		internal EventCollection Items
		{
			get { return items; }
		}
	}

	/// <summary>
	/// Builds the event filter choices from the plugins loaded now.
	/// </summary>
	internal class ChipmunkEventFilterCreator
	{
		private EventFilterCollection items = new EventFilterCollection();

		internal ChipmunkEventFilterCreator(PluginHost pluginHost)
		{
			items.Add(new EventFilter("All Events", EventFilterType.All, -1));
			items.Add(new EventFilter("Chipmunk Events", EventFilterType.ChipmunkEvent, 0));

			foreach (Chipmunk.Plugins.Framework.LoadedPlugin loadedPlugin in Chipmunk.Plugins.Framework.PluginManager.LoadedPlugins)
			{
				Chipmunk.Plugins.Interfaces.IPlugin plugin = loadedPlugin.Plugin as Chipmunk.Plugins.Interfaces.IPlugin;

				if (plugin != null)
				{
					items.Add(new EventFilter(plugin.Name, EventFilterType.PluginEvent, plugin.DeviceID));
				}
			}

			items.Add(new EventFilter("No Events", EventFilterType.None, -1));
		}

		internal EventFilterCollection Items
		{
			get { return items; }
		}
	}
}
