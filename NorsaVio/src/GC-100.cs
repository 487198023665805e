using System;
using System.Net.Sockets;
using System.Text;
using System.Runtime.CompilerServices;

namespace NorsaVio
{
	/// <summary>
	/// Defines the type of communication modules associated with a Global Caché products.
	/// </summary>
	[Serializable] public enum ModuleType
	{
		/// <summary>
		/// PowerLAN Module.
		/// </summary>
		PwrLan	= 0,			
		/// <summary>
		/// Relay Module.
		/// </summary>
		Relay	= 1,			
		/// <summary>
		/// IR Out Module.
		/// </summary>
		IR		= 2,			
		/// <summary>
		/// Serial Module.
		/// </summary>
		Serial	= 3,
		/// <summary>
		/// Serial port command.
		/// </summary>
		SerialPort	= 4,
		/// <summary>
		/// IR port command.
		/// </summary>
		IRRelay	= 5,
		/// <summary>
		/// IR command sent as raw text, waiting for the reply.
		/// </summary>
		IRFile	= 6
	}

	/// <summary>
	/// Defines the type of the GC-100 connector.
	/// </summary>
	[Serializable] public enum ConnectorType
	{
		/// <summary>
		/// IR out connection.
		/// </summary>
		IROut		= 0,	
		/// <summary>
		/// Digital input connection.
		/// </summary>
		DigitalIn	= 1,	
		/// <summary>
		///  Unknown connector type.
		/// </summary>
		Unknown		= 2,
		/// <summary>
		/// IR out connection.
		/// </summary>
		IR			= IROut,
		/// <summary>
		/// Sensor (digital input) connection.
		/// </summary>
		Sensor		= DigitalIn
	}	         	 	  	

	/// <summary>
	/// Defines the text encoding used for serial data.
	/// </summary>
	public enum Encoding
	{
		/// <summary>
		/// ASCII encoding.
		/// </summary>
		ASCII		= 0,
		/// <summary>
		/// ISO 8859-1 encoding.
		/// </summary>
		ISO28591	= 1,
		/// <summary>
		/// UTF-8 encoding.
		/// </summary>
		UTF8		= 2,
		/// <summary>
		/// UTF-32 encoding.
		/// </summary>
		UTF32		= 3,
		/// <summary>
		/// Unicode encoding.
		/// </summary>
		Unicode		= 4,
		/// <summary>
		/// System default encoding.
		/// </summary>
		Default		= 5
	}
}
