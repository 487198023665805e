extern alias chipmunk;
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using chipmunk::Chipmunk.CommandTree;
using chipmunk::Chipmunk.Common;
using Chipmunk.Common;
using chipmunk::Chipmunk.Factory;
using Xunit;

namespace Chipmunk.Tests.Core
{
	using chipmunk::Chipmunk;

	/// <summary>
	/// Starts Chipmunk's services as Loader.Initialize does, without windows: the Chipmunk command
	/// and event lists, the Lua module where an install puts it, and the event service.
	/// </summary>
	public class ChipmunkProgram
	{
		public ChipmunkProgram()
		{
			StateService.ChipmunkEvents = new ChipmunkEventCreator().Items;
			StateService.ChipmunkCommands = new ChipmunkCommandCreator().Items;

			string lua = Path.Combine(Path.Combine(Application.UserAppDataPath, "Plugins"), "Lua");
			Directory.CreateDirectory(lua);
			File.Copy(Path.Combine(Path.GetDirectoryName(typeof(ChipmunkProgram).Assembly.Location), "Plugins", "Lua", "Chipmunk.lua"), Path.Combine(lua, "Chipmunk.lua"), true);

			EventService.GetInstance();
			StateService.Status = Status.Idle;
		}

		/// <summary>
		/// Makes root the program's command tree, with its parent links as a loaded tree has them.
		/// </summary>
		internal static void Use(Root root)
		{
			root.LinkParents();
			StateService.CommandTreeProvider.CommandTree = root;
		}

		/// <summary>
		/// A macro run by the Chipmunk event, holding the given commands.
		/// </summary>
		internal static Macro MacroOn(EventType eventType, params Command[] commands)
		{
			Macro macro = new Macro();
			macro.ID = StateService.GetNextID();
			Event e = new Event();
			e.ID = StateService.GetNextID();
			e.Add(StateService.ChipmunkEvents[eventType].GetPayload());
			macro.Add(e);
			foreach (Command command in commands)
			{
				macro.Add(command);
			}
			return macro;
		}

		internal static Command CommandOf(CommandType commandType, string value)
		{
			Command command = new Command();
			command.ID = StateService.GetNextID();
			command.Add(StateService.ChipmunkCommands[commandType].GetPayload(value));
			return command;
		}

		/// <summary>
		/// A command without payload that counts its runs in ToggleCurrent.
		/// </summary>
		internal static Command Counter()
		{
			Command command = new Command();
			command.ID = StateService.GetNextID();
			command.ToggleCount = 1000;
			return command;
		}

		internal static void SendEvent(EventType eventType)
		{
			PluginHost.GetInstance().SendInternalEvent(StateService.ChipmunkEvents[eventType].GetPayload().ToPluginPayload());
		}

		internal static void WaitUntil(Func<bool> condition)
		{
			for (int i = 0; i < 100 && !condition(); i++)
			{
				Thread.Sleep(50);
			}
			Assert.True(condition());
		}
	}

	[CollectionDefinition("Chipmunk program")]
	public class ChipmunkProgramCollection : ICollectionFixture<ChipmunkProgram>
	{
	}
}
