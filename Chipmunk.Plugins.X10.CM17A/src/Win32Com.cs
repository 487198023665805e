/*
 * Declares the kernel32 calls and Win32 constant values for opening a COM port as a file and
 * switching its DTR and RTS lines. The enums are uint-based so they marshal as the plain DWORD
 * arguments these functions take.
 */
using System;
using System.Runtime.InteropServices;

namespace Chipmunk.Plugins.X10.CM17A
{
	/// <summary>
	/// The kernel32 serial-port calls SerialPort makes.
	/// </summary>
	internal class Win32Com
	{
		/// <summary>
		/// CreateFile reports failure with this value as its IntPtr result.
		/// </summary>
		internal const int INVALID_HANDLE_VALUE = -1;
		internal const int ERROR_ACCESS_DENIED = 5;

		/// <summary>
		/// Flags, so GenericRead | GenericWrite asks for read-write access.
		/// </summary>
		[Flags]
		internal enum EGenericAccess : uint
		{
			GenericRead = 0x80000000,
			GenericWrite = 0x40000000
		}

		internal enum ECreationDisposition : uint
		{
			CreateNew = 1,
			CreateAlways = 2,
			OpenExisting = 3,
			OpenAlways = 4,
			TruncateExisting = 5
		}

		[Flags]
		internal enum EAttributes : uint
		{
			Normal = 0x00000080,
			Overlapped = 0x40000000
		}

		/// <summary>
		/// Each EscapeCommFunction call sets or clears exactly one line.
		/// </summary>
		internal enum ESetModes : uint
		{
			RTS_On = 3,
			RTS_Off = 4,
			DTR_On = 5,
			DTR_Off = 6
		}

		/// <summary>
		/// SetLastError lets Marshal.GetLastWin32Error give the failure code, such as
		/// ERROR_ACCESS_DENIED when another handle already holds the port.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
		internal static extern IntPtr CreateFile(string lpFileName, EGenericAccess dwDesiredAccess, uint dwShareMode,
			IntPtr lpSecurityAttributes, ECreationDisposition dwCreationDisposition, EAttributes dwFlagsAndAttributes,
			IntPtr hTemplateFile);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool CloseHandle(IntPtr hObject);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool CancelIo(IntPtr hFile);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool EscapeCommFunction(IntPtr hFile, ESetModes dwFunc);
	}
}
