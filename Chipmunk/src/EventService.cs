/*
 * Receives payloads from the plugin host, walks the command tree for enabled events whose payload
 * matches, and runs the macro or command that owns each matched event. Each command payload is
 * sent either to a built-in command delegate (device 0) or back out through the plugin host. A
 * single instance, created through GetInstance, serializes runs on syncRoot and moves
 * StateService.Status and each event's Status through Active, AntiRepeat, OkToReset, Idle and
 * Error. Anti-repeat timers, kept in a static list, end an event's blocked period from a
 * thread-pool thread under statusLock. The DelegateFunction methods take the same two payloads
 * that ProcessPayload passes to a CommandDelegate, and GoTo re-enters the tree with a per-run
 * counter that stops runaway loops. Test runs enter the same gate with no event, either
 * synchronously or through an asynchronous delegate whose errors reach a caller-supplied handler.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;

using Chipmunk.CommandTree;
using Chipmunk.Common;
using Chipmunk.Interfaces;
using Chipmunk.Windows.Forms;

namespace Chipmunk
{
	/// <summary>
	/// Provides services to publish and receive Chipmunk messages.
	/// </summary>
	internal class EventService
	{
		/// <summary>
		/// Thrown by DetectLoop and caught only in ProcessGate, which shows its Message in a
		/// message box and writes it to the log.
		/// </summary>
		private class LoopOverflowException : ApplicationException
		{
			private string message;

			public LoopOverflowException()
				: base()
			{
			}

			public LoopOverflowException(string message)
				: base(message)
			{
				this.message = message;
			}

			/// <summary>
			/// Returns the text stored by the message constructor rather than the base class text.
			/// </summary>
			public override string Message
			{
				get { return this.message; }
			}
		}

		/// <summary>
		/// Pairs an event with its anti-repeat timer so the timer callback knows which event to
		/// release; the constructor adds the instance to the static timers list, which keeps it and
		/// its timer reachable until EndAntiRepeat disposes the timer and removes the entry.
		/// </summary>
		private class TimerState
		{
			private System.Threading.Timer timer;
			private Event @event;

			internal TimerState(Event e)
			{
				this.@event = e;
				EventService.timers.Add(this);
			}

			public System.Threading.Timer Timer
			{
				get { return this.timer; }
				set { this.timer = value; }
			}

			public Event Event
			{
				get { return this.@event; }
				set { this.@event = value; }
			}
		}

		/// <summary>
		/// The single instance handed out by GetInstance.
		/// </summary>
		private static EventService eventService = null;
		/// <summary>
		/// Holds every TimerState whose anti-repeat timer has not yet fired.
		/// </summary>
		private static List<TimerState> timers = new List<TimerState>();
		/// <summary>
		/// Guards creation of the singleton and also serializes every ProcessGate run, so only one
		/// macro or command runs at a time.
		/// </summary>
		private static readonly object syncRoot = new object();
		/// <summary>
		/// Taken by both ProcessGate's status reset and EndAntiRepeat, because both read and change
		/// the same event's Status from different threads.
		/// </summary>
		private static readonly object statusLock = new object();

		/// <summary>
		/// Provides references to external services.
		/// </summary>
		private PluginHost pluginHost;
		private ScriptingHost scriptingHost;
		
		/// <summary>
		/// Counts GoTo commands within one run; ProcessGate and the test-run methods set it back to
		/// zero.
		/// </summary>
		private int goToCounter = 0;
		/// <summary>
		/// One callback instance shared by every anti-repeat timer; the TimerState passed as timer
		/// state tells it which event to release.
		/// </summary>
		private TimerCallback timerDelegate = new TimerCallback(EndAntiRepeat);

		/// <summary>
		/// Matches ProcessGate's signature so InvokeProcessGate can run it asynchronously through
		/// BeginInvoke.
		/// </summary>
		private delegate void ProcessGateInvoker(ICommandTreeBranch ctc, Event e, Payload p);

		/// <summary>
		/// Private so that instances come only from GetInstance; subscribing here means the first
		/// GetInstance call starts event processing.
		/// </summary>
		private EventService()
		{
            Splasher.Status = "Initializing Event Service...";

            this.scriptingHost = ScriptingHost.GetInstance();
			this.pluginHost = PluginHost.GetInstance();
			this.pluginHost.PluginEvent += new PluginHostEventHandler(this.pluginHost_PluginEvent);
		}

		internal static EventService GetInstance()
		{
			// Double-checked locking: the outer test avoids taking the lock once the instance
			// exists, and the inner test stops two threads that both passed the outer test from
			// creating two instances.
			if (eventService == null)
			{
				lock (syncRoot)
				{
					if (eventService == null)
					{
						eventService = new EventService();
					}
				}
			}

			return eventService;
		}

		internal event EventHandler AllTogglesReset;
		internal event HotTrackingHandler HotTrack;

		private void pluginHost_PluginEvent(object sender, PluginHostEventArgs e)
		{
			// Payloads that arrive while the status is Disabled are dropped without being
			// examined.
			if (Chipmunk.Common.StateService.Status != Status.Disabled)
			{
				ProcessReceivedEvent(new Chipmunk.CommandTree.Payload(e.Payload));
			}
		}

		/// <summary>
		/// Processes an event Payload.
		/// </summary>
		/// <param name="payload">The received event Payload.</param>
		private void ProcessReceivedEvent(Chipmunk.CommandTree.Payload payload)
		{
			// Any exception from the tree walk is logged here and goes no further, so one failing
			// payload does not stop later plugin events.
			try
			{
				ProcessCommandTree(Chipmunk.Common.StateService.CommandTreeProvider.CommandTree, payload);
			}
			catch (Exception ex)
			{
				LoggingService.AddLogEntry("Event Service", ex.ToString(), Chipmunk.Common.LogEntryType.Error);
			}
		}

		/// <summary>
		/// Recursively iterates the Command Tree for a matching Event.
		/// </summary>
		/// <param name="component">The CommandTreeComponent to be processed.</param>
		/// <param name="payload">The Payload to to be matched.</param>
		private void ProcessCommandTree(ICommandTreeComponent component, Payload payload)
		{
			// A disabled node hides its whole subtree, so nothing below it can match.
			if (component.Enabled == false)
			{
				return;
			}

			IEnumerator e = component.GetEnumerator();

			while (e.MoveNext())
			{
				CommandTreeComponent ctc = e.Current as CommandTreeComponent;
				if (ctc.Enabled == true)
				{
					// Only payloads that sit directly under an Event node are triggers; payloads
					// under commands are what get sent.
					if (ctc.NodeType == NodeType.Payload && ctc.Parent.NodeType == NodeType.Event)
					{
						Payload p = ctc as Payload;
						// The cheap DeviceID test runs first, and only then is the plugin host
						// asked to compare payload contents.
						if (p.DeviceID == payload.DeviceID && pluginHost.RaiseComparePayloads(p, payload) == true)
						{
							Event e1 = ctc.Parent as Event;
							// OkToReset means the event's run has finished but its anti-repeat
							// time has not yet passed, so the match is ignored; returning also
							// skips the remaining siblings at this level.
							if ((e1.Status & Status.OkToReset) == Status.OkToReset)
							{
								return;
							}

							// Attaching the matched event lets error logs print the triggering
							// event's name and ID through EventPayload.Parent.
							payload.Parent = e1;

							// Example with AntiRepeat 500: the status becomes AntiRepeat and a
							// one-shot timer fires once after 500 ms, because the period is
							// Timeout.Infinite.
							if (e1.AntiRepeat > 0)
							{
								// set the anti-repeat status
								e1.Status = Status.AntiRepeat;
								Chipmunk.Common.StateService.Status = Status.AntiRepeat;
								TimerState state = new TimerState(e1);

								// set the timer for anti-repeat
								System.Threading.Timer timer = new System.Threading.Timer(
									this.timerDelegate,
									state,
									e1.AntiRepeat,
									Timeout.Infinite);

								state.Timer = timer;
							}
							else
							{
								// set the trigger event status
								e1.Status = Status.Active;
								Chipmunk.Common.StateService.Status = Status.Active;
							}

							try
							{
								// The event's parent is the macro or command to run.
								this.ProcessGate(ctc.Parent.Parent as ICommandTreeBranch, e1, payload);
							}
							catch (EventServiceException esex)
							{
								// Builds a log entry that names the triggering event and the
								// dispatched command when the exception carries them, followed by
								// the exception text.
								StringBuilder sb = new StringBuilder();

								if (esex.EventPayload != null)
								{
									sb.AppendLine("Triggering Event:");
									sb.AppendFormat("[Event Name={0}; ID={1}]", esex.EventPayload.Parent.Name, esex.EventPayload.Parent.ID);
									sb.AppendLine();
									sb.AppendLine(esex.EventPayload.ToString());
								}

								if (esex.CommandPayload != null)
								{
									sb.AppendLine("Dispatched Command:");
									sb.AppendFormat("[Command Name={0}; ID={1}]", esex.CommandPayload.Parent.Name, esex.CommandPayload.Parent.ID);
									sb.AppendLine();
									sb.AppendLine(esex.CommandPayload.ToString());
								}

								sb.Append(esex.ToString());

								LoggingService.AddLogEntry("Command Error", sb.ToString(), Chipmunk.Common.LogEntryType.BugError);

								// Break ends only this level's loop; enclosing recursive calls
								// continue with their own remaining siblings.
								Chipmunk.Common.StateService.Status = Chipmunk.Common.Status.Error;

								// stop execution
								break;
							}
							catch (Exception ex)
							{
								LoggingService.AddLogEntry("Command Error", ex.ToString(), Chipmunk.Common.LogEntryType.BugError);

								Chipmunk.Common.StateService.Status = Chipmunk.Common.Status.Error;

								// stop execution
								break;
							}
						}
					}

					// Recursion continues into every enabled child, matched or not, so events
					// nested deeper are also found.
					ProcessCommandTree(ctc, payload);
				}
			}
		}

		/// <summary>
		/// Processes either a macro or command.
		/// </summary>
		/// <param name="ctc">The ICommandTreeBranch to be processed.</param>
		/// <param name="e">The parent event.</param>
		/// <param name="p">The triggering event Payload.</param>
		private void ProcessGate(ICommandTreeBranch ctc, Event e, Payload p)
		{
			// Exceptions other than LoopOverflowException leave this method before the status
			// reset below; callers then set Error themselves.
			lock (syncRoot)
			{
                MessageBoxInvoker d;

				// The loop counter starts fresh for each run, so GoTo calls in earlier runs do not
				// count toward the limit.
				this.goToCounter = 0;

				if (e != null)
				{
					// An event at Idle (see the reset below) starts the run as Active.
					if (e.Status == Status.Idle)
					{
						Chipmunk.Common.StateService.Status = Status.Active;
					}
					else
					{
						Chipmunk.Common.StateService.Status = e.Status;
					}
				}
				else
				{
					// Test runs pass no event and always start as Active.
					Chipmunk.Common.StateService.Status = Status.Active;
				}

				try
				{
					// A branch of any other node type runs nothing, but the status reset below
					// still happens.
					if (ctc.NodeType == NodeType.Command)
					{
						this.ProcessCommand(ctc as Chipmunk.CommandTree.Command, p);
					}
					else if (ctc.NodeType == NodeType.Macro)
					{
						this.ProcessMacro(ctc as Chipmunk.CommandTree.Macro, p);
					}
				}
				catch (LoopOverflowException loex)
				{
					Chipmunk.Common.StateService.Status = Status.Error;

                    d = new MessageBoxInvoker(Utilities.InvokeMessageBox);
                    // BeginInvoke shows the message box without blocking this thread, which still
                    // holds syncRoot.
                    d.BeginInvoke(loex.Message, "Loop Detection", new AsyncCallback(Utilities.InvokeMessageBoxCallback), null);

					LoggingService.AddLogEntry("Goto Loop", loex.Message, Chipmunk.Common.LogEntryType.BugError);
					// the run went wrong: the status stays at Error
					return;
				}

				// reset macro status
				lock (statusLock)
                if (e != null)
                {
                    // anti-repeat
                    if (e.Status == Status.AntiRepeat)
                    {
                        // OkToReset makes ProcessCommandTree ignore further matches of this event
                        // until EndAntiRepeat moves it to Idle.
                        e.Status = Status.OkToReset;
                        Chipmunk.Common.StateService.Status = Status.OkToReset;
                    }
                    // successfully completed; reset
                    else if (e.Status == Status.Active)
                    {
                        // Also reached when the timer fired during the run: EndAntiRepeat turned
                        // AntiRepeat into Active, so the event goes straight back to Idle here.
                        e.Status = Status.Idle;
                        Chipmunk.Common.StateService.Status = Status.Idle;
                    }
                    // something went wrong
                    else
                    {
                        Chipmunk.Common.StateService.Status = Status.Error;
                    }
                }
                // there was no event
                else
                {
                    Chipmunk.Common.StateService.Status = Status.Idle;
                }
			}			
		}

		/// <summary>
		/// Processes a Macro object.
		/// </summary>
		/// <param name="m">The Macro to be processed.</param>
		/// <param name="ep">The  triggering event Payload.</param>
		private void ProcessMacro(Macro m, Payload ep)
		{
			// The toggle decides whether the macro runs on this activation at all.
			if (ProcessToggle(m))
			{
				// Only enabled Command children run; each one also goes through its own toggle in
				// ProcessCommand.
				foreach (CommandTreeBranch ctb in m.CommandTreeComponents)
				{
					if (ctb.NodeType == NodeType.Command)
					{
						if (ctb.Enabled == true)
						{
							this.ProcessCommand((Chipmunk.CommandTree.Command)ctb, ep);
						}
					}
				}
			}
		}

		/// <summary>
		/// Processes a Command object.
		/// </summary>
		/// <param name="c">The Command to be processed.</param>
		/// <param name="ep">The triggering event Payload.</param>
		private void ProcessCommand(Command c, Payload ep)
		{
			if (ProcessToggle(c))
			{
				// Subscribers get the command's tree node before its payload is sent.
				if (HotTrack != null)
				{
					HotTrackingEventArgs htea = new HotTrackingEventArgs((TreeNode)c.TreeNode);
					HotTrack(this, htea);
				}

				// Only the first Payload child is sent; any later payloads are ignored.
				foreach (CommandTreeComponent ctc in c.CommandTreeComponents)
				{
					if (ctc.NodeType == NodeType.Payload)
					{
						ProcessPayload((Payload)ctc, ep);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Runs a branch synchronously with no event or payload; the exception is passed on to the
		/// caller after the status is set to Error.
		/// </summary>
		internal void TestRun(ICommandTreeBranch ctb)
		{
			this.goToCounter = 0;
			try
			{
				this.ProcessGate(ctb, null, null);
			}
			catch (Exception ex)
			{
				Chipmunk.Common.StateService.Status = Status.Error;
				throw ex;
			}
		}

		/// <summary>
		/// Returns at once; ProcessGate runs on a thread-pool thread and errors reach h through
		/// EndProcessGateInvoke.
		/// </summary>
		internal void TestRunAsync(ICommandTreeBranch ctb, ChipmunkExceptionHandler h)
		{
			goToCounter = 0;
			InvokeProcessGate(ctb, h);
		}

		/// <summary>
		/// Processes a GoTo command.
		/// </summary>
		/// <param name="component">The CommandTreeComponent to be processed.</param>
		/// <param name="id">The ID of the CommandTreeBranch object.</param>
		/// <param name="ep">The triggering event Payload.</param>
		private void ProcessGoToCommand(ICommandTreeComponent component, Int32 id, Payload ep)
		{
			// Only the passed component's Enabled flag is checked; the search itself always starts
			// from the root of the command tree.
			if (component.Enabled == false)
			{
				return;
			}

			CompositeIterator ci = new CompositeIterator(Chipmunk.Common.StateService.CommandTreeProvider.CommandTree.GetEnumerator());

			while (ci.MoveNext())
			{
				// we need to check both macros and commands
				CommandTreeComponent ctc = ci.Current as CommandTreeComponent;
				if (ctc != null)
				{
					if (ctc.Enabled == true)
					{
						// The first enabled node with the ID ends the search; a disabled node with
						// the same ID is skipped and the search goes on.
						if (ctc.ID == id)
						{
							if (ctc.NodeType == NodeType.Macro)
							{
								this.ProcessMacro((Chipmunk.CommandTree.Macro)ctc, ep);
								break;
							}
							else if (ctc.NodeType == NodeType.Command)
							{
								this.ProcessCommand((Chipmunk.CommandTree.Command)ctc, ep);
								break;
							}
							else
							{
								// An ID that belongs to some other node type ends the search
								// without running anything.
								break;
							}
						}
					}
				}
			}
		}

		private void ProcessPayload(Payload commandPayload, Payload eventPayload)
		{
			// DeviceID 0 selects a built-in command named by EventString; any other DeviceID is
			// sent out through the plugin host.
			if (commandPayload.DeviceID == 0)
			{
				// this is the core Chipmunk plugin
				CommandType ct = (CommandType)System.Enum.Parse(typeof(CommandType), commandPayload.EventString);

				CommandDelegate cd = StateService.ChipmunkCommands[ct].GetCommandDelegate(this);

				// GoTo is logged before it runs and is invoked outside the try, so
				// LoopOverflowException and errors from the target command pass through unwrapped;
				// wrapping them would keep ProcessGate's loop handler from seeing the overflow.
				if (ct == CommandType.GoTo)
				{
					AddLogEntry("GoTo Command", ct, LogEntryType.Information, commandPayload);
					cd.Invoke(commandPayload, eventPayload);
					return;
				}

				try
				{
					cd.Invoke(commandPayload, eventPayload);

					AddLogEntry(String.Format("{0} Command", ct), ct, LogEntryType.SendSuccess, commandPayload);
				}
				catch (Exception ex)
				{
					// The wrapper carries both payloads so the catch blocks in ProcessCommandTree
					// and EndProcessGateInvoke can name the event and the command.
					EventServiceException esex = new EventServiceException("Error sending Chipmunk Command", ex);
					esex.CommandType = ct;
					esex.CommandPayload = commandPayload;
					esex.EventPayload = eventPayload;
					throw esex;
				}
			}
			else
			{
				try
				{
					this.pluginHost.Transmit(commandPayload.DeviceID, commandPayload.ToPluginPayload());
					
					AddLogEntry("Plugin Command", CommandType.Plugin, LogEntryType.SendSuccess, commandPayload);
				}
				catch (Exception ex)
				{
					EventServiceException esex = new EventServiceException("Error sending Plugin Command", ex);
					esex.CommandType = CommandType.Plugin;
					esex.CommandPayload = commandPayload;
					esex.EventPayload = eventPayload;
					throw esex;
				}
			}
		}

		private void AddLogEntry(string caption, CommandType commandType, LogEntryType logEntryType, Payload commandPayload)
		{
			// Writes an entry only when both logging and command logging are switched on.
			if (IsolatedStorage.Settings.EnableLogging == true)
			{
				if (IsolatedStorage.Settings.LogCommands == true)
				{
					StringBuilder sb = new StringBuilder();
					sb.AppendFormat("Dispatched \"{0}\" Command:", commandType);
					sb.AppendLine();
					// The command payload's Parent is expected to be its command, which supplies
					// the name and ID.
					sb.AppendFormat("[Command Name={0}; ID={1}]", commandPayload.Parent.Name, commandPayload.Parent.ID);
					sb.AppendLine();
					sb.Append(commandPayload);

					LoggingService.AddLogEntry(caption, sb.ToString(), logEntryType);
				}
			}
		}

		private void DetectLoop()
		{
			this.goToCounter++;

			// Example: a command that goes to itself passes the check on GoTo calls 1 to 100, and
			// the 101st raises the exception; each GoTo nests deeper calls, so the limit also
			// bounds recursion depth.
			if (this.goToCounter > 100) // this is how we detect a GoTo loop
			{
				string message = "A GoTo Loop has been detected.";

				this.goToCounter = 0;
				throw new LoopOverflowException(message);
			}
		}

		private void Enable(Int32 id, bool enabled)
		{
			// An ID with no matching item does nothing.
			ICommandTreeComponent ctc = Chipmunk.Common.StateService.CommandTreeProvider.GetCommandTreeItem(id);
			
			if (ctc != null)
			{
				ctc.Enabled = enabled;

                // Only CommandTreeNode items are recolored: white on black when enabled, grey
                // shades when disabled.
                if (ctc.TreeNode is Chipmunk.Windows.Forms.CommandTreeNode)
                {
                    Chipmunk.Windows.Forms.CommandTreeNode ctn = (Chipmunk.Windows.Forms.CommandTreeNode)ctc.TreeNode;

                    ctn.BackColor = enabled ? System.Drawing.Color.White : System.Drawing.Color.LightGray;
                    ctn.ForeColor = enabled ? System.Drawing.Color.Black : System.Drawing.Color.DarkGray;
                }
			}
		}

		#region Event Handlers

		internal void ResetAllToggles()
		{
			try
			{
				CompositeIterator ci = new CompositeIterator(Chipmunk.Common.StateService.CommandTreeProvider.CommandTree.GetEnumerator());

				while (ci.MoveNext())
				{
					CommandTreeComponent ctc = (CommandTreeComponent)ci.Current;
					// NodeType is treated as bit flags, so this selects both macros and commands;
					// the cast below assumes both implement IToggle.
					if ((ctc.NodeType & (NodeType.Macro | NodeType.Command)) != 0)
					{
						IToggle it = (IToggle)ctc;
						it.ToggleCurrent = it.ToggleStart;
					}
				}

				// The event is raised only if the whole walk finished, because an exception skips
				// straight to the log entry.
				if (AllTogglesReset != null)
				{
					AllTogglesReset(this, EventArgs.Empty);
				}
			}
			catch (Exception ex)
			{
				LoggingService.AddLogEntry("Event Service", ex.ToString(), Chipmunk.Common.LogEntryType.Error);
			}
		}

		private bool ProcessToggle(IToggle ctc)
		{
			// A ToggleCount below 2 means no toggling, so the item runs every time.
			if (ctc.ToggleCount < 2)
			{
				return true;
			}

			bool ok = ctc.ToggleCurrent == 1;

			// Example with ToggleCount 3 and ToggleCurrent 1: runs and moves to 2, then skips and
			// moves to 3, then skips and wraps to 1, so the item runs on every third activation.
			ctc.ToggleCurrent = ctc.ToggleCurrent < ctc.ToggleCount ? ctc.ToggleCurrent + 1 : 1;

			return ok;
		}

		/// <summary>
		/// This runs on a thread-pool thread, outside syncRoot. statusLock keeps its check and
		/// change of the event's Status apart from a run's status reset.
		/// </summary>
		private static void EndAntiRepeat(object state)
		{
			TimerState t = (TimerState)state;

			// anti-repeat waiting period has elapsed after the macro has completed; reset
			lock (statusLock)
			if (t.Event.Status == Status.OkToReset)
			{
				// Both the run and the waiting time are over, so the event accepts matches again.
				t.Event.Status = Status.Idle;
				Chipmunk.Common.StateService.Status = Status.Idle;
			}
			// anti-repeat waiting period has elapsed while the macro is still running
			else if (t.Event.Status == Status.AntiRepeat)
			{
				// The run is still going; ProcessGate's reset will then take the event from Active
				// to Idle.
				t.Event.Status = Status.Active;
				Chipmunk.Common.StateService.Status = Status.Active;
			}

			// clean up timers
			if (t.Timer != null)
			{
				t.Timer.Dispose();
				t.Timer = null;
			}

			// Dropping the entry releases the last reference this class holds to the timer and its
			// event.
			timers.Remove(t);
		}

		#endregion

		#region Delegate Functions

		internal void EnableDelegateFunction(Payload cp, Payload ep)
		{
			// we're expecting a single arg in the command payload: ID to enable

			if (cp.CommandTreeComponents.Count != 1)
			{
				return;
			}

			Variable v = cp[0] as Variable;

			// The argument must be a Variable named ID, otherwise nothing happens.
			if (v != null && v.Name == "ID")
			{
				Int32 id = Utilities.TryParse(v.Value);
				this.Enable(id, true);
			}
		}

		internal void DisableDelegateFunction(Payload cp, Payload ep)
		{
			// we're expecting a single arg in the command payload: ID to disable

			if (cp.CommandTreeComponents.Count != 1)
			{
				return;
			}

			Variable v = cp[0] as Variable;

			if (v != null && v.Name == "ID")
			{
				Int32 id = Utilities.TryParse(v.Value);
				this.Enable(id, false);
			}
		}

		internal void GoToDelegateFunction(Payload cp, Payload ep)
		{
			// we're expecting a single arg in the command payload: ID to go to

			if (cp.CommandTreeComponents.Count != 1)
			{
				return;
			}

			Variable v = cp[0] as Variable;

			if (v != null && v.Name == "ID")
			{
				Int32 id = Utilities.TryParse(v.Value);

				// The counter is checked before the target runs, so the run stops at the 101st
				// GoTo before the jump is made.
				this.DetectLoop();

				this.ProcessGoToCommand(
					Chipmunk.Common.StateService.CommandTreeProvider.CommandTree,
					id,
					ep);
			}
		}

		internal void SleepDelegateFunction(Payload cp, Payload ep)
		{
			// we're expecting a single arg in the command payload: duration

			if (cp.CommandTreeComponents.Count != 1)
			{
				return;
			}

			Variable v = cp[0] as Variable;

			if (v != null && v.Name == "Duration")
			{
				try
				{
					// Any failure, from parsing or from Thread.Sleep rejecting a negative duration
					// other than -1, is reported as an invalid duration; the sleep blocks the
					// running thread.
					Int32 result = Utilities.TryParse(v.Value);
					Thread.Sleep(result);
				}
				catch (Exception ex)
				{
					throw new Exception("The Wait Duration value was invalid.", ex);
				}
			}
		}

		internal void ScriptDelegateFunction(Payload cp, Payload ep)
		{
			// we're expecting a single arg in the command payload: script to execute

			if (cp.CommandTreeComponents.Count != 1)
			{
				return;
			}

			Variable v = cp[0] as Variable;

			if (v != null && v.Name == "Lua")
			{
				// The script receives the triggering payload in plugin form, or null during test
				// runs that have no event.
				ScriptingHostEventArgs shea = this.scriptingHost.DoString(v.Value, ep != null ? ep.ToPluginPayload() : null);
				
				if (shea.Error != null)
				{
					// Script errors are thrown so they take the same error path as failed
					// commands.
					throw shea.Error;
				}
			}
		}

		internal void ExecuteShellDelegateFunction(Payload cp, Payload ep)
		{
			string executable = String.Empty;
			string parameters = String.Empty;
			bool windowless = false;
			ProcessWindowStyle windowState = ProcessWindowStyle.Normal;
			bool wait = false;
			int timeout = 0;
			bool suppressErrors = false;

			// Every child is read as a Variable; names that are not listed are ignored, and
			// missing ones keep the defaults above.
			foreach (Variable v in cp.CommandTreeComponents)
			{
				switch (v.Name)
				{
					case "Executable": executable = v.Value; break;
					case "Parameters": parameters = v.Value; break;
					// The flag fields are set only by the exact text True; any other value leaves
					// them false.
					case "Windowless": windowless = v.Value == "True"; break;
					case "WindowState": windowState = (ProcessWindowStyle)System.Enum.Parse(typeof(ProcessWindowStyle), v.Value); break;
					case "Wait": wait = v.Value == "True"; break;
					case "Timeout": timeout = Utilities.TryParse(v.Value); break;
					case "SuppressErrors": suppressErrors = v.Value == "True"; break;
				}
			}

			Shell.Run(executable, parameters, windowless, windowState, wait, timeout, suppressErrors);
		}

		internal void ShutdownWindowsDelegateFunction(Payload cp, Payload ep)
		{
			// we're expecting a single arg in the command payload: RestartOption

			if (cp.CommandTreeComponents.Count != 1)
			{
				return;
			}

			Variable v = cp[0] as Variable;

			if (v != null && v.Name == "RestartOption")
			{
				// Enum.Parse throws for text that is not a RestartOption name, and that exception
				// goes to the caller.
				RestartOption ro = (RestartOption)System.Enum.Parse(typeof(RestartOption), v.Value);
				WindowsShutdown.ExitWindows(ro, false);
			}
		}

		private void InvokeProcessGate(ICommandTreeBranch ctc, ChipmunkExceptionHandler h)
		{
			ProcessGateInvoker pgi = new ProcessGateInvoker(ProcessGate);
			// ProcessGate runs on a thread-pool thread with no event, so the status ends at Idle.
			// Exceptions surface in EndProcessGateInvoke.
			pgi.BeginInvoke(ctc, null, null, new AsyncCallback(EndProcessGateInvoke), h);
		}

		private void EndProcessGateInvoke(IAsyncResult r)
		{
			// The AsyncResult gives back the delegate that BeginInvoke was called on, which is
			// needed to call EndInvoke.
			AsyncResult result = (AsyncResult)r;
			ProcessGateInvoker pgi = (ProcessGateInvoker)result.AsyncDelegate;
			try
			{
				// EndInvoke may be called only once; it rethrows any exception that ProcessGate
				// raised on the worker thread.
				if (result.EndInvokeCalled == false)
				{
					pgi.EndInvoke(r);
				}
			}
			catch (EventServiceException esex)
			{
				Chipmunk.Common.StateService.Status = Status.Error;

				StringBuilder sb = new StringBuilder();

				if (esex.EventPayload != null)
				{
					sb.AppendLine("Triggering Event:");
					sb.AppendFormat("[Event Name={0}; ID={1}]", esex.EventPayload.Parent.Name, esex.EventPayload.Parent.ID);
					sb.AppendLine();
					sb.AppendLine(esex.EventPayload.ToString());
				}

				if (esex.CommandPayload != null)
				{
					sb.AppendLine("Dispatched Command:");
					sb.AppendFormat("[Command Name={0}; ID={1}]", esex.CommandPayload.Parent.Name, esex.CommandPayload.Parent.ID);
					sb.AppendLine();
					sb.AppendLine(esex.CommandPayload.ToString());
				}

				sb.Append(esex.ToString());

				LoggingService.AddLogEntry("Command Error", sb.ToString(), Chipmunk.Common.LogEntryType.BugError);

				// The handler is the AsyncState passed to BeginInvoke; a null handler means the
				// error is only logged.
				ChipmunkExceptionHandler h = result.AsyncState as ChipmunkExceptionHandler;
				if (h != null)
				{
					h(this, new ExceptionEventArgs(esex));
				}
			}
			catch (Exception ex)
			{
				Chipmunk.Common.StateService.Status = Status.Error;

				LoggingService.AddLogEntry("Command Error", ex.ToString(), Chipmunk.Common.LogEntryType.BugError);

				ChipmunkExceptionHandler h = result.AsyncState as ChipmunkExceptionHandler;
				if (h != null)
				{
					h(this, new ExceptionEventArgs(ex));
				}
			}
		}

		#endregion
	}
}
