using System;
using System.Collections.ObjectModel;
using System.Text;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins
{
	/// <summary>
	/// Represents a collection of Variable objects
	/// </summary>
	[Serializable]
	public sealed class VariableCollection : Collection<IVariable>, IVariableCollection
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the VariableCollection class
		/// </summary>
		public VariableCollection() : base()
		{ 
		
		}

		#endregion Constructors


		#region Methods

		/// <summary>
		/// Linear scan that returns the first match and skips null entries; with duplicate names,
		/// later ones are never found.
		/// </summary>
		private IVariable Find(string name) 
		{
			foreach (IVariable v in this)
			{
				if (v != null && v.Name == name)
				{
					return v;
				}
			}

			return null;
		}//Find

		#endregion Methods


		#region Overridden Operators

		/// <summary>
		/// Returns a String that represents the current Object
		/// </summary>
		/// <returns>A String that represents the current Object</returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			// Null entries are left out; every entry written ends with a newline, so output is
			// empty for an empty collection.
			foreach (IVariable v in this)
			{
				if (v != null)
				{
					sb.Append(v.ToString());
					sb.Append(Environment.NewLine);
				}
			}

			return sb.ToString();
		}//ToString

		#endregion Overridden Operators


		#region Indexers

		/// <summary>
		/// Gets the IVariable in the collection having the specified name, or null if none is found
		/// </summary>
		public IVariable this[string name]
		{ 
			// Returns null when no variable has the name; it never throws.
			get
			{
				return this.Find(name);
			}
		}
		#endregion Indexers
	}
}
