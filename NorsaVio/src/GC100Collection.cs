using System;

namespace NorsaVio
{
	/// <summary>
	/// GC100Collection encapsulates a strong typed collection of GC-100 objects.
	/// </summary>
	[Serializable()]
	public class GC100Collection : System.Collections.ObjectModel.Collection<GC100>
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the GC100Collection.
		/// </summary>
		public GC100Collection() {}
		#endregion

		#region Indexers
		/// <summary>
		/// Retrieves a GC100 object by IP Address.
		/// </summary>
		public GC100 this[string ipAddress] 
		{
			get { return this.Find( ipAddress ); }
		}
		#endregion //Indexers

		#region Methods
		#region public methods
		/// <summary>
		/// Removes the GC100 object with the specified IP Address.
		/// </summary>
#region Remove(string ipAddress) method
		public bool Remove( string ipAddress )
		{
			// An unknown address gives null, and Remove(null) returns false.
			return this.Remove( this[ipAddress] );
		}
#endregion
		#endregion //public methods

		#region private methods
		private GC100 Find( string ipAddress )
		{
			foreach( GC100 c in this )
			{
				// Exact, case-sensitive string match; the first match is returned, so duplicates
				// after it are never found.
				if (c.IPAddress == ipAddress)
				{
					return c;
				}
			}
			return null;
		}
		#endregion //private methods
		#endregion //Methods
	} // GC100Collection
}
