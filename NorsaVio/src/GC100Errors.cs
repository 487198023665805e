/*
 * Turns a GC-100 numeric error code into its message text. The constructor fills a hashtable with
 * codes 1 to 20, and the indexer looks a code up by its int value, so any instance can answer
 * every code without further setup.
 */
using System;
using System.Collections;

namespace NorsaVio
{
	internal class GC100Errors
	{
		/// <summary>
		/// Keys are boxed ints 1 to 20. The initial capacity of 20 matches the number of entries
		/// the constructor adds.
		/// </summary>
		private Hashtable errors = new Hashtable(20);

		/// <summary>
		/// Hashtable.Add throws on a duplicate key, so each code must be added only once.
		/// </summary>
		internal GC100Errors() 
		{
			errors.Add(1, "Timeout occurred because carriage return <CR> not received. The request was not processed. ");
			errors.Add(2, "Invalid module address (module does not exist) received when attempting to ascertain the version number (getversion). ");
			errors.Add(3, "Same as unknowncommand, 2 except message will be returned on all other unknown commands sent. ");
			errors.Add(4, "Connector address is not valid.");
			errors.Add(5, "Connector address 1 is set up as \"sensor in\" when attempting to send an IR command. ");
			errors.Add(6, "Connector address 2 is set up as \"sensor in\" when attempting to send an IR command. ");
			errors.Add(7, "Connector address 3 is set up as \"sensor in\" when attempting to send an IR command. ");
			errors.Add(8, "Offset is set to an even transition number, but should be set to an odd transition number in the IR command. ");
			errors.Add(9, "Number of maximum transitions exceeded (256 total on/off transitions allowed). ");
			errors.Add(10, "Number of transitions in the IR command is not even (the same number of on and off transitions is required). ");
			errors.Add(11, "Contact closure command sent to a module that is not a relay. ");
			errors.Add(12, "Missing carriage return. All commands must end with a carriage return. ");
			errors.Add(13, "State requested of an invalid connector or the IR connector is programmed as IR out and not sensor in. ");
			errors.Add(14, "Command sent to the unit is not supported by the GC-100. ");
			errors.Add(15, "Maximum number of IR transitions exceeded. ( SM_IR_INPROCESS) ");
			errors.Add(16, "Invalid number of IR transitions (must be an even number). ");
			errors.Add(17, "Invalid Flash IR data length (valid < 255); first 256 bytes. ");
			errors.Add(18, "Invalid Flash IR data length (valid < 255); later 256 bytes. ");
			errors.Add(19, "MAC Address already programmed (attempt to re-program with with setmac command). ");
			errors.Add(20, "MAC Address is not yet programmed (attempt to read with getmac command). ");
		}
		
		internal string this[int errorCode]
		{
			get
			{
				// A code with no entry, such as 0 or 21, makes the Hashtable return null. The cast
				// passes that null through instead of throwing.
				return (string)this.errors[errorCode];
			}
		}
	}
}
