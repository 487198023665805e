namespace Chipmunk
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;

	/// <summary>
	/// Collection for Plugin DLLs
	/// </summary>
	internal class PluginDLLCollection : Collection<PluginDLL>
	{

		/// <summary>
		/// Indexer cast on pathname with system.string data type
		/// </summary>
		public PluginDLL this[string path]
		{
			// Find returns -1 for an unknown path, so reading or writing a missing path throws
			// ArgumentOutOfRangeException.
			get { return base[this.Find(path)]; }
			set	{ base[this.Find(path)] = value; }
		}


		/// <summary>
		/// Find this instance of a PluginDll.
		/// </summary>
		/// <param name="path">Pathname for plugindll.</param>
		private int Find(string path)
		{
			foreach(PluginDLL plugin in this)
			{
				// Paths are compared with ordinal, case-sensitive string equality, and the first
				// match wins when paths repeat.
				if(plugin.FullPath == path)
				{
					return this.IndexOf(plugin);
				}
			}

			return -1;
		}

		/// <summary>
		/// Sort Gererics Implementation
		/// </summary>
		public void Sort()
		{
			((List<PluginDLL>) base.Items).Sort(new NameComparer());
		}


		/// Name comparer
		public class NameComparer: IComparer<PluginDLL>
		{
			/// <summary>
			/// Orders by Name only; a null Name on x throws, and equal names keep no guaranteed
			/// relative order.
			/// </summary>
			public int Compare(PluginDLL x, PluginDLL y)
			{
				return x.Name.CompareTo(y.Name);
			}
		}
	}
}
