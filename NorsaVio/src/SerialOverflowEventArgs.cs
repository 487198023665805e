/*
 * Carries one serial overflow notification: the module address and the IP address of the device,
 * both set once by the internal constructor and only read afterwards.
 */
using System;

namespace NorsaVio
{
    /// <summary>
	/// SerialOverflowEventArgs passed to GC100 object when serial overflow occurs.
	/// </summary>
	public class SerialOverflowEventArgs : EventArgs
	{
		private System.Net.IPAddress ipAddress;
		private int moduleAddress;
		
		internal SerialOverflowEventArgs(int moduleAddress, System.Net.IPAddress ipAddress)
		{
			this.moduleAddress = moduleAddress;
			this.ipAddress = ipAddress;
		}
        
        /// <summary>
        /// Holds only a module number, with no connector part as in Address.
        /// </summary>
        public int ModuleAddress 
        { 
            get { return moduleAddress; }
		}

		public System.Net.IPAddress IPAddress 
        { 
            get { return ipAddress; }
        }
	}
}
