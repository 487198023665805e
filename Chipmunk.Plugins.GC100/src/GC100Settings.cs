/*
 * Holds persisted plugin settings: a timeout defaulting to 10000 and a lazily created device
 * collection.
 */
using System;

namespace Chipmunk.Plugins.GC100
{
	[Serializable]
	public class GC100Settings : XmlPersistable
	{
		NorsaVio.GC100Collection gcc;
		
		int timeout = 10000;

		public GC100Settings()
		{
		}
		
		public NorsaVio.GC100Collection GC100Collection {
			get {
				// Setting null only makes the next read create a fresh empty collection, so this
				// getter never returns null.
				if (gcc == null) {
					gcc = new NorsaVio.GC100Collection();
				}
				return gcc;
			}
			set {
				gcc = value;
			}
		}
				
		public int Timeout {
			get {
				return timeout;
			}
			set {
				timeout = value;
			}
		}
	}
}
