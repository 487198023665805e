using System;
using System.Diagnostics;

namespace Chipmunk
{
	/// <summary>
	/// Starts programs for the Execute command.
	/// </summary>
	internal static class Shell
	{
		/// <summary>
		/// Starts the executable with its parameters. With wait set it waits for the program to
		/// end, at most timeout milliseconds when timeout is above 0. With suppressErrors set a
		/// failure to start is ignored; otherwise it is thrown to the caller.
		/// </summary>
		internal static void Run(string executable, string parameters, bool windowless, ProcessWindowStyle windowState, bool wait, int timeout, bool suppressErrors)
		{
			try
			{
				ProcessStartInfo info = new ProcessStartInfo(executable, parameters);
				info.WindowStyle = windowState;

				if (windowless)
				{
					info.UseShellExecute = false;
					info.CreateNoWindow = true;
				}

				using (Process process = Process.Start(info))
				{
					if (wait && process != null)
					{
						if (timeout > 0)
						{
							process.WaitForExit(timeout);
						}
						else
						{
							process.WaitForExit();
						}
					}
				}
			}
			catch (Exception)
			{
				if (!suppressErrors)
				{
					throw;
				}
			}
		}
	}
}
