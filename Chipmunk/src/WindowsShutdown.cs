/*
 * Logs off, shuts down or restarts Windows, or suspends or hibernates it, for the Shutdown command
 * through Win32 calls. ExitWindows sends Suspend and Hibernate straight to SetSuspendState. For
 * the other options it first calls EnableShutdownPrivilege, which enables the shutdown privilege
 * in this process's token, and then passes the option to ExitWindowsEx. Every failed call raises
 * PrivilegeException.
 */
using System;
using System.Runtime.InteropServices;

using Chipmunk.Common;

namespace Chipmunk
{
	/// <summary>
	/// Logs off, shuts down, restarts, suspends or hibernates Windows for the Shutdown command.
	/// </summary>
	internal static class WindowsShutdown
	{
		private const int TOKEN_QUERY = 0x08;
		private const int TOKEN_ADJUST_PRIVILEGES = 0x20;
		private const int SE_PRIVILEGE_ENABLED = 0x02;
		private const int EWX_FORCE = 0x04;
		private const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";

		[DllImport("kernel32.dll")]
		private static extern IntPtr GetCurrentProcess();

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool OpenProcessToken(IntPtr processHandle, int desiredAccess, ref IntPtr tokenHandle);

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool LookupPrivilegeValue(string systemName, string name, ref LUID luid);

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref TOKEN_PRIVILEGES newState, int bufferLength, IntPtr previousState, IntPtr returnLength);

		[DllImport("user32.dll", SetLastError = true)]
		private static extern bool ExitWindowsEx(int flags, int reason);

		[DllImport("powrprof.dll", SetLastError = true)]
		private static extern bool SetSuspendState(bool hibernate, bool forceCritical, bool disableWakeEvent);

		/// <summary>
		/// Suspend and Hibernate go through the power API; the other options through ExitWindowsEx
		/// after the shutdown privilege is enabled. force closes programs without asking.
		/// </summary>
		internal static void ExitWindows(RestartOption restartOption, bool force)
		{
			if (restartOption == RestartOption.Suspend || restartOption == RestartOption.Hibernate)
			{
				// The first argument selects hibernate rather than suspend, and force goes in as
				// forceCritical.
				if (!SetSuspendState(restartOption == RestartOption.Hibernate, force, false))
				{
					throw new PrivilegeException("The system could not be " + (restartOption == RestartOption.Hibernate ? "hibernated." : "suspended."));
				}
				return;
			}

			EnableShutdownPrivilege();

			// The RestartOption value is used directly as the ExitWindowsEx flags, and force adds
			// EWX_FORCE. For example, an option worth 1 with force gives 1 | 4 = 5.
			int flags = (int)restartOption | (force ? EWX_FORCE : 0);

			// A reason of 0 passes no shutdown reason code.
			if (!ExitWindowsEx(flags, 0))
			{
				throw new PrivilegeException("Windows could not be shut down: error " + Marshal.GetLastWin32Error());
			}
		}

		private static void EnableShutdownPrivilege()
		{
			IntPtr token = IntPtr.Zero;

			// The token is opened with both adjust and query access, 0x20 | 0x08 = 0x28.
			if (!OpenProcessToken(GetCurrentProcess(), TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref token))
			{
				throw new PrivilegeException("The process token could not be opened.");
			}

			TOKEN_PRIVILEGES privileges = new TOKEN_PRIVILEGES();
			privileges.PrivilegeCount = 1;
			privileges.Privileges.Attributes = SE_PRIVILEGE_ENABLED;

			// LookupPrivilegeValue writes the privilege's LUID into the single entry.
			// AdjustTokenPrivileges then enables that entry, with a zero buffer length and null
			// pointers because the previous state is not wanted.
			if (!LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, ref privileges.Privileges.pLuid) ||
				!AdjustTokenPrivileges(token, false, ref privileges, 0, IntPtr.Zero, IntPtr.Zero))
			{
				throw new PrivilegeException("The shutdown privilege could not be enabled.");
			}
		}
	}
}
