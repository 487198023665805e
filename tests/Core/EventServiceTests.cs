/*
 * Exercises the program's event service end to end with a shared helper: each test builds a
 * command tree of folders, macros and counter commands, installs it with ChipmunkProgram.Use, then
 * either sends an event or runs an item directly. Results are read from command and macro toggle
 * counters, the macro's event status and the program-wide StateService status, often by polling
 * with WaitUntil because event handling runs asynchronously. Because the installed tree and
 * StateService are global, these tests must not overlap with others that use the same program.
 */
extern alias chipmunk;
using System;
using chipmunk::Chipmunk.CommandTree;
using chipmunk::Chipmunk.Common;
using Chipmunk.Common;
using Xunit;

namespace Chipmunk.Tests.Core
{
	using chipmunk::Chipmunk;

	/// <summary>
	/// Tests in one xUnit collection never run in parallel, which keeps the tree installed by Use
	/// and the StateService status from being changed under a running test.
	/// </summary>
	[Collection("Chipmunk program")]
	public class EventServiceTests
	{
		[Fact]
		public void EventSentThroughPluginHostRunsWaitAndEnable()
		{
			Command target = ChipmunkProgram.Counter();
			// Starting disabled means target.Enabled can only become true through the macro's
			// Enable command.
			target.Enabled = false;
			// The macro runs a Wait with argument "20" first and only then the Enable step that
			// points at the target by its ID.
			Macro macro = ChipmunkProgram.MacroOn(EventType.OnChipmunkResume,
				ChipmunkProgram.CommandOf(CommandType.Wait, "20"),
				ChipmunkProgram.CommandOf(CommandType.Enable, target.ID.ToString()));
			Folder folder = new Folder();
			folder.Add(target);
			folder.Add(macro);
			Root root = new Root();
			root.Add(folder);
			ChipmunkProgram.Use(root);

			ChipmunkProgram.SendEvent(EventType.OnChipmunkResume);

			// Both conditions are polled, so the test passes only once the whole run has finished,
			// not merely once the Enable step has run.
			ChipmunkProgram.WaitUntil(() => target.Enabled);
			// a run that completed leaves its event and Chipmunk idle
			ChipmunkProgram.WaitUntil(() => macro.GetEvent().Status == Status.Idle && StateService.Status == Status.Idle);
		}

		[Fact]
		public void RunWithAFailingCommandLeavesChipmunkAtError()
		{
			Command counter = ChipmunkProgram.Counter();
			// The counter step runs before the Wait with a negative argument. Its ToggleCurrent
			// therefore reaches 2 before the failing step puts Chipmunk into Error.
			Macro macro = ChipmunkProgram.MacroOn(EventType.OnChipmunkDawn, counter,
				ChipmunkProgram.CommandOf(CommandType.Wait, "-5"));
			Root root = new Root();
			root.Add(macro);
			ChipmunkProgram.Use(root);

			ChipmunkProgram.SendEvent(EventType.OnChipmunkDawn);

			ChipmunkProgram.WaitUntil(() => counter.ToggleCurrent == 2 && StateService.Status == Status.Error);
		}

		[Fact]
		public void AntiRepeatIgnoresRepeatsUntilItsTimeHasPassed()
		{
			Command counter = ChipmunkProgram.Counter();
			Macro macro = ChipmunkProgram.MacroOn(EventType.OnChipmunkDusk, counter);
			// With AntiRepeat set, the second Dusk event sent right after the first is ignored, so
			// the counter makes one step (1 to 2), not two.
			macro.GetEvent().AntiRepeat = 200;
			Command marker = ChipmunkProgram.Counter();
			Folder folder = new Folder();
			folder.Add(macro);
			// The marker macro listens to another event and serves only as a sync point that shows
			// when the queue has been processed up to the reset event.
			folder.Add(ChipmunkProgram.MacroOn(EventType.OnScriptingEngineReset, marker));
			Root root = new Root();
			root.Add(folder);
			ChipmunkProgram.Use(root);

			ChipmunkProgram.SendEvent(EventType.OnChipmunkDusk);
			ChipmunkProgram.SendEvent(EventType.OnChipmunkDusk);
			// events are handled in order, so once the marker ran both have been seen
			ChipmunkProgram.SendEvent(EventType.OnScriptingEngineReset);
			ChipmunkProgram.WaitUntil(() => marker.ToggleCurrent == 2);
			Assert.Equal(2, counter.ToggleCurrent);

			// a repeat counts again once the anti-repeat timer has ended the wait
			ChipmunkProgram.WaitUntil(() => macro.GetEvent().Status == Status.Idle);
			ChipmunkProgram.SendEvent(EventType.OnChipmunkDusk);
			ChipmunkProgram.WaitUntil(() => counter.ToggleCurrent == 3);
		}

		[Fact]
		public void ToggledMacroRunsEveryOtherTimeAndResetRestoresItsStart()
		{
			Command counter = ChipmunkProgram.Counter();
			Macro macro = ChipmunkProgram.MacroOn(EventType.OnChipmunkOpen, counter);
			macro.ToggleCount = 2;
			Root root = new Root();
			root.Add(macro);
			ChipmunkProgram.Use(root);

			for (int i = 0; i < 3; i++)
			{
				// TestRun executes the macro directly, without an event. Trace with ToggleCount 2:
				// run 1 executes (counter 2, macro 2), run 2 is skipped (macro 1), run 3 executes
				// (counter 3, macro 2).
				EventService.GetInstance().TestRun(macro);
			}

			Assert.Equal(3, counter.ToggleCurrent);
			Assert.Equal(2, macro.ToggleCurrent);
			Assert.Equal(Status.Idle, StateService.Status);
			// Resetting puts every toggle back to its start of 1, for the counter command as well
			// as for the macro.
			EventService.GetInstance().ResetAllToggles();
			Assert.Equal(1, counter.ToggleCurrent);
			Assert.Equal(1, macro.ToggleCurrent);
		}

		[Fact]
		public void GoToLoopIsStoppedAfterAHundredJumps()
		{
			Macro macro = ChipmunkProgram.MacroOn(EventType.OnChipmunkOpen);
			Command goTo = ChipmunkProgram.CommandOf(CommandType.GoTo, macro.ID.ToString());
			// The macro's only command jumps back to the macro itself, so following the GoTo would
			// repeat forever without the service's jump limit.
			macro.Add(goTo);
			Root root = new Root();
			root.Add(macro);
			ChipmunkProgram.Use(root);

			EventService service = EventService.GetInstance();
			// The delegate is called directly with the GoTo's payload and a null second argument.
			// The loop guard ends with an ApplicationException whose exact message is checked
			// below.
			ApplicationException e = Assert.ThrowsAny<ApplicationException>(() => service.GoToDelegateFunction(goTo.GetPayload(), null));

			Assert.Equal("A GoTo Loop has been detected.", e.Message);
		}

		[Fact]
		public void ExecuteCommandWithItsDefaultSettingsRuns()
		{
			Command execute = new Command();
			Payload payload = StateService.ChipmunkCommands[CommandType.Execute].GetPayload();
			((Variable)payload[0]).Value = "true";
			execute.Add(payload);
			ChipmunkProgram.Use(new Root());

			// Nothing is asserted here, so the test passes as long as TestRun throws no exception.
			EventService.GetInstance().TestRun(execute);
		}
	}
}
