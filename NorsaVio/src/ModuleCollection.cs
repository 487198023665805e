using System;
using System.Net.Sockets;
using System.Text;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Security.Permissions;

namespace NorsaVio
{
	/// <summary>
	/// Collection used to return device lists.
	/// </summary>
	public class ModuleCollection : Collection<Module>
	{      	
		/// <summary>
		/// Gets the GC-100 module specified by the supplied ModuleAddress.
		/// </summary>
		/// <param name="moduleAddress">GC-100 module address.</param>
		/// <returns>The specified module or null if the module is not found.</returns>
	  public Module GetByModuleAddress(int moduleAddress)
	  {  
		  // Linear scan returning the first match, so with duplicate addresses the earliest module
		  // wins.
		  foreach (Module m in this)
			  if (m.ModuleAddress == moduleAddress)
				  return m;         
		  // Returns null rather than throwing when no module has the address; callers must check.
		  return null;
	  }

	 
	  /// <summary>
	  ///  Gets a string representation of this collection.
	  /// </summary>
	  /// <returns>A string representation of this collection.</returns>
	  public override string ToString()
	  {
		  StringBuilder sb = new StringBuilder();

		  // One module per line, each followed by a newline; an empty collection yields an empty
		  // string.
		  foreach(Module m in this)
		  { 
			  sb.Append(m.ToString());
			  sb.Append(Environment.NewLine);
		  }

		  return sb.ToString();
	  }
	}
}
