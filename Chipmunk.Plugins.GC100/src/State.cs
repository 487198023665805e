/*
 * Pairs two NorsaVio.GC100 instances, fixed at construction and exposed read-only.
 */
using System.Xml.Serialization;

namespace Chipmunk.Plugins.GC100
{
	internal class State
	{
		NorsaVio.GC100 gc;
		NorsaVio.GC100 gcs;

		/// <summary>
		/// Neither argument is checked, so either property can return null.
		/// </summary>
		internal State(NorsaVio.GC100 gc, NorsaVio.GC100 gcs)
		{
			this.gc = gc;
			this.gcs = gcs;
		}
		
		internal NorsaVio.GC100 GC100 {
			get {
				return gc;
			}
		}
		
		internal NorsaVio.GC100 GC100Settings {
			get {
				return gcs;
			}
		}
	}
}
