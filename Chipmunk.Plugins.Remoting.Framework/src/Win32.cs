using System;
using System.Runtime.InteropServices;

namespace Chipmunk.Plugins.Remoting.Framework
{
	/// <summary>
	/// Win32 static wrapper class
	/// </summary>
	public static class Win32
	{
		/// <summary>
		/// Only EVENT_SET is used, passed to EventModify on CE in place of SetEvent.
		/// </summary>
		private const int EVENT_PULSE = 1;
		private const int EVENT_RESET = 2;
		private const int EVENT_SET = 3;

		/// <summary>
		/// WaitForSingleObject returns WAIT_OBJECT_0 when the event was signalled and WAIT_TIMEOUT
		/// when the wait ran out. Passing INFINITE waits with no time limit.
		/// </summary>
		public const Int32 WAIT_TIMEOUT = 0x00000102;           // 258
		public const Int32 WAIT_OBJECT_0 = ((Int32)0x00000000); // 0
		public const Int32 INFINITE = -1;                       // Infinite timeout


		// Import the Windows kernel32 DLL
#region DLL Wrappers for kenel32
		[DllImport("kernel32.Dll",EntryPoint="CreateEvent", CharSet=System.Runtime.InteropServices.CharSet.Ansi)]
		private extern static IntPtr CreateEvent_kernel32(IntPtr alwaysZero, Int32 manualReset, Int32 initialState, string name);

		[DllImport("kernel32.Dll",EntryPoint="WaitForSingleObject")]
		private extern static Int32 WaitForSingleObject_kernel32(IntPtr handle, Int32 timeOut);

		[DllImport("kernel32.Dll",EntryPoint="SetEvent")]
		private extern static Int32 SetEvent_kernel32(IntPtr handle);

		[DllImport("kernel32.Dll",EntryPoint="CloseHandle")]
		private extern static void CloseHandle_kernel32(IntPtr handle);
#endregion

#region Dll Wrappers for coredll on CE
		[DllImport("coredll.Dll",EntryPoint="CreateEvent", CharSet=System.Runtime.InteropServices.CharSet.Ansi)]
		private extern static IntPtr CreateEvent_coredll(IntPtr alwaysZero, Int32 manualReset, Int32 initialState, string name);

		[DllImport("coredll.Dll",EntryPoint="WaitForSingleObject")]
		private extern static Int32 WaitForSingleObject_coredll(IntPtr handle, Int32 timeOut);

		[DllImport("coredll.Dll",EntryPoint="EventModify")]
		private extern static Int32 EventModify_coredll(IntPtr handle, Int32 EventState);

		[DllImport("coredll.Dll",EntryPoint="CloseHandle")]
		private extern static void CloseHandle_coredll(IntPtr handle);
#endregion

		/// <summary>
		/// Create an event handle
		/// </summary>
		/// <param name="name">name for event</param>
		/// <returns>handle to new event</returns>
		internal static IntPtr CreateEvent(string name)
		{
			// Auto-reset, starting unsignalled: the first wait blocks until SetEvent, and each
			// successful wait releases one waiter and clears the signal.
			Int32 manualReset  = 0;	// FALSE for reset (not manually reset)
			Int32 initialState = 0;	// FALSE for nonsignelt (not signalled)
			IntPtr eventHandle = IntPtr.Zero;

			// The platform is checked on every call, so all wrappers pick coredll on WinCE and
			// kernel32 elsewhere for the same handle.
			if (Environment.OSVersion.Platform == PlatformID.WinCE)
			{
				eventHandle = CreateEvent_coredll(IntPtr.Zero, manualReset, initialState, name);
			}
			else
			{
				// If a named event already exists, its handle is returned and the reset and
				// initial-state flags are ignored. IntPtr.Zero means creation failed.
				eventHandle = CreateEvent_kernel32(IntPtr.Zero, manualReset, initialState, name);
			}
			return eventHandle;
		} //CreateEvent

		/// <summary>
		/// Wait on a given event handle for the specified time
		/// </summary>
		/// <param name="handle">handle to event</param>
		/// <param name="timeOut">time to wait</param>
		/// <returns>status</returns>
		internal static Int32 WaitForSingleObject(IntPtr handle, Int32 timeOut)
		{
			Int32 retval = 0;
			if (Environment.OSVersion.Platform == PlatformID.WinCE)
			{
				retval = WaitForSingleObject_coredll(handle, timeOut);
			}
			else
			{
				retval = WaitForSingleObject_kernel32(handle, timeOut);
			}
			return retval;
		} //WaitForSingleObject

		/// <summary>
		/// Set the given event to a signalled state
		/// </summary>
		/// <param name="handle">Event handle</param>
		/// <returns>status</returns>
		internal static Int32 SetEvent(IntPtr handle)
		{
			// The result is nonzero on success and zero on failure, on both platforms.
			Int32 retval = 0;
			if (Environment.OSVersion.Platform == PlatformID.WinCE)
			{
				retval = EventModify_coredll(handle, EVENT_SET);
			}
			else
			{
				retval = SetEvent_kernel32(handle);
			}
			return retval;
		} //SetEvent

		/// <summary>
		/// Close the given event and release the associated handle
		/// </summary>
		/// <param name="handle"></param>
		internal static void CloseHandle(IntPtr handle)
		{
			// Each handle from CreateEvent should be closed exactly once, after no thread still
			// waits on it.
			if (Environment.OSVersion.Platform == PlatformID.WinCE)
			{
				CloseHandle_coredll(handle);
			}
			else
			{
				CloseHandle_kernel32(handle);
			}
		} //CloseHandle
	} //Win32
} //Chipmunk.Plugins.Remoting.Framework
