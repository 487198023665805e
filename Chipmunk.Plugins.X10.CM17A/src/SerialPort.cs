using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Chipmunk.Plugins.X10.CM17A
{
	/// <summary>
	/// Result of probing a port name: available when it opened, unavailable when access was denied
	/// (the port exists but another handle holds it), absent when neither name form could be
	/// opened.
	/// </summary>
	public enum PortStatus
	{
		available,
		unavailable,
		absent
	}

	/// <summary>
	/// A friendly interface to the Win32 Serial API functions
	/// </summary>
	internal class SerialPort : IDisposable
	{
		#region Member Variables

		private string m_strPort = String.Empty;
		private bool bOpen = false;
		/// <summary>
		/// Meaningful only while bOpen is true.
		/// </summary>
		private IntPtr hPort = IntPtr.Zero;
		/// <summary>
		/// Cached line states, 1 for asserted and 0 for cleared; they record the last successful
		/// set and are never read back from the port.
		/// </summary>
		private int _dtr = 0;
		private int _rts = 0;

		#endregion //Member Variables

		#region Constructors

		/// <summary>
		///  Constructor, required : A valid port must be passed to the constructor.
		///  The port is not opened until Open is called.
		/// </summary>
		/// <param name="port">Port in form "COM1"</param>
		internal SerialPort(string port)
		{
			// argument exceptions
			if ((port == null) || (port != null && port.Length == 0 ) )
				throw new ArgumentNullException("port", "Port must be specified");

			m_strPort = port;
		}

		#endregion // Constructors

		#region Methods

		internal void Open()
		{
			// Share mode 0 asks for exclusive access, so a port already held by another program
			// fails with access denied.
			hPort = Win32Com.CreateFile(m_strPort,
				Win32Com.EGenericAccess.GenericWrite | Win32Com.EGenericAccess.GenericRead,
				0,
				IntPtr.Zero,
				Win32Com.ECreationDisposition.OpenExisting,
				Win32Com.EAttributes.Overlapped,
				IntPtr.Zero);
			if ((hPort == (IntPtr)Win32Com.INVALID_HANDLE_VALUE))
			{
				// Access denied means the port exists but is in use, so the device-namespace name
				// is tried only for other failures.
				if (Marshal.GetLastWin32Error() != Win32Com.ERROR_ACCESS_DENIED)
				{
					hPort = Win32Com.CreateFile(AltName(m_strPort),
						Win32Com.EGenericAccess.GenericWrite | Win32Com.EGenericAccess.GenericRead,
						0,
						IntPtr.Zero,
						Win32Com.ECreationDisposition.OpenExisting,
						Win32Com.EAttributes.Overlapped,
						IntPtr.Zero);
					if ((hPort == (IntPtr)Win32Com.INVALID_HANDLE_VALUE))
					{
						Exception ex;
						if (Marshal.GetLastWin32Error() == Win32Com.ERROR_ACCESS_DENIED)
						{
							ex = new Exception(String.Format("Unable to open port {0}. Access denied.", m_strPort));
							throw ex;
						}
						ex = new Exception(String.Format("Failure to open port {0}", m_strPort));
						throw ex;
					}
				}
				else
				{
					Exception ex = new Exception(String.Format("Unable to open port {0}. Access denied.", m_strPort));
					throw ex;
				}
			}
				
			// bOpen must be set before the DTR and RTS setters run, because they throw when the
			// port is not open.
			bOpen = true;
			DtrEnable = false;
			RtsEnable = false;
		}

		/// <summary>
		/// Closes the port and frees the port handle. Important!!
		/// </summary>
		internal void Close()
		{
			// Does nothing when not open, so a second call from Dispose or the finalizer has no
			// effect.
			if (bOpen)
			{
				// first cancel any io that may be pending
				Win32Com.CancelIo(hPort);
				Win32Com.CloseHandle(hPort);
				bOpen = false;
			}
		}

		#endregion // Methods

		#region Properties and Events

		/// <summary>
		/// Attempts to open a given serial port and reports whether it is available, in use or absent
		/// </summary>
		/// <param name="s">A port name in "COM#" format</param>
		/// <returns>Port availability status</returns>
		internal static PortStatus IsPortAvailable(string s)
		{
			IntPtr p;
			p = Win32Com.CreateFile(s,
				Win32Com.EGenericAccess.GenericWrite | Win32Com.EGenericAccess.GenericRead,
				0,
				IntPtr.Zero,
				Win32Com.ECreationDisposition.OpenExisting,
				Win32Com.EAttributes.Overlapped,
				IntPtr.Zero);
			// Same two-step attempt as Open, but it reports a status instead of throwing.
			if ((p == (IntPtr)Win32Com.INVALID_HANDLE_VALUE))
			{
				if (Marshal.GetLastWin32Error() == Win32Com.ERROR_ACCESS_DENIED)
				{
					return PortStatus.unavailable;
				}
				else
				{
					p = Win32Com.CreateFile(AltName(s),
						Win32Com.EGenericAccess.GenericWrite | Win32Com.EGenericAccess.GenericRead,
						0,
						IntPtr.Zero,
						Win32Com.ECreationDisposition.OpenExisting,
						Win32Com.EAttributes.Overlapped,
						IntPtr.Zero);
					if ((p == (IntPtr)Win32Com.INVALID_HANDLE_VALUE))
					{
						if (Marshal.GetLastWin32Error() == Win32Com.ERROR_ACCESS_DENIED)
						{
							return PortStatus.unavailable;
						}
						else
						{
							return PortStatus.absent;
						}						
					}
				}				
			}
			// The probe handle is released at once so the port stays free for Open.
			Win32Com.CloseHandle(p);
			return PortStatus.available;
		}


		/// <summary>
		/// Private helper method to check the handle of the port
		/// </summary>
		/// <returns></returns>
		private bool CheckOnline()
		{
			// Open sets bOpen only after it has a valid handle, so bOpen alone decides the result.
			if (hPort != (IntPtr)Win32Com.INVALID_HANDLE_VALUE && bOpen)
				return true;
		
			return bOpen;
		}

		/// <summary>
		/// Returns true if port is open
		/// </summary>
		internal bool IsOpen
		{
			get { return CheckOnline(); }
		}

		/// <summary>
		/// Turns "COM10:" into "\\.\COM10". Names above COM9 open only through the device
		/// namespace. A name that already starts with a backslash is returned after trimming and
		/// colon removal.
		/// </summary>
		static string AltName(string s)
		{
			// remove the colon after the port name
			s = s.Trim();
			if ( s.EndsWith(":") )
				s = s.Substring(0, s.Length -1);

			if (s.StartsWith(@"\"))
				return s;

			return @"\\.\" + s;
		}

		/// <summary>
		/// Enables or disables RTS
		/// </summary>
		internal bool RtsEnable
		{
			get { return _rts == 1; }
			set
			{
				if (this.CheckOnline())
				{
					if (value)
					{
						// assert RTS
						if (Win32Com.EscapeCommFunction(this.hPort, Win32Com.ESetModes.RTS_On))
							_rts = 1;
						else
							throw new Exception("Unexpected error setting RTS");
					}
					else
					{
						if (Win32Com.EscapeCommFunction(this.hPort, Win32Com.ESetModes.RTS_Off))
							_rts = 0;
						else
							throw new Exception("Unexpected error clearing RTS");

					}
				}
				else
					throw new Exception(m_strPort + " not open");
			}
		}

		/// <summary>
		/// Enables or disables DTR
		/// </summary>
		internal bool DtrEnable
		{
			get { return _dtr == 1;}
			set
			{
				if (this.CheckOnline())
				{
					if (value)
					{
						// assert DTR
						if (Win32Com.EscapeCommFunction(this.hPort, Win32Com.ESetModes.DTR_On))
							_dtr = 1;
						else
							throw new Exception("Unexpected error setting DTR");
					}
					else
					{
						if (Win32Com.EscapeCommFunction(this.hPort, Win32Com.ESetModes.DTR_Off))
							_dtr = 0;
						else
							throw new Exception("Unexpected error clearing DTR");

					}
				}
				else
					throw new Exception(m_strPort + " not open");
			}
		}

		#endregion //Properties and Events

		#region Destructor

		~SerialPort()
		{
			// Cleanup our port handle so that we don't interfere with
			// any other application.
			Close();
		}

		#endregion // Destructor

		#region IDisposable Members

		public void Dispose()
		{
			Close();
		}

		#endregion
	}
}
