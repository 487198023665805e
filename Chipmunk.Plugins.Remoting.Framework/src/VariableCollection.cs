/*
 * Keeps IVariable items in a collection and adds lookup by name and a text dump with one line per
 * item. Null entries are skipped by both.
 */
using System;
using System.Text;
using System.Collections.ObjectModel;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins.Remoting.Framework
{
	/// <summary>
	/// Collection of variables that can be looked up by name.
	/// </summary>
	[Serializable]
	public sealed class VariableCollection : System.Collections.ObjectModel.Collection<IVariable>, IVariableCollection
	{
		public VariableCollection()
		{
		}

		public IVariable this[string name]
		{
			get { return Find(name); }
		}	
		
		/// <summary>
		/// Scans in order and returns the first item whose name matches exactly, with case counted,
		/// or null if none does. Any later items with the same name are never reached.
		/// </summary>
		private IVariable Find(string name)
		{
			foreach (IVariable var in this)
			{
				if (var != null &&
					var.Name == name)
				{
					return var;
				}
			}

			return null;
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();

			foreach (IVariable var in this)
			{
				if (var != null)
				{
					builder.Append(var.ToString());
					builder.Append("\r\n");
				}
			}

			return builder.ToString();
		}

	}
}
