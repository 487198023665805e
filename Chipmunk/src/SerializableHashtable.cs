/*
 * Wraps a Hashtable behind ICollection and adds positional reads of its entries. A cached
 * enumerator and position let consecutive reads step forward without starting over.
 */
using System;
using System.Collections;
namespace Chipmunk {
	public class SerializableHashtable : ICollection {
		private Hashtable hashtable = new Hashtable();
		private int position = -1;
		private IDictionaryEnumerator enumerator;
		public DictionaryEntry this[int index] {
			get {
				if (enumerator == null)
					enumerator = hashtable.GetEnumerator();
				// Reading an earlier index resets and walks again: after index 3, asking for 1
				// resets to -1 and steps twice.
				if (position > index) {
					enumerator.Reset();
					position = -1;
				}
				while (position < index) {
					enumerator.MoveNext();
					position++;
				}
				return enumerator.Entry;
			}
		}
		public void Add(DictionaryEntry de) {
			hashtable[de.Key] = de.Value;
			// An existing key gets its value replaced, and the cached enumerator is dropped
			// because the change invalidates it.
			enumerator = null;
			position = -1;
		}
		public void Clear() {
			hashtable.Clear();
			enumerator = null;
			position = -1;
			position = -1;
		}
		public int Count {
			get { return hashtable.Count; }
		}
		public bool IsSynchronized
		{
			get { return hashtable.IsSynchronized; }
		}
		public object SyncRoot
		{
			get { return hashtable.SyncRoot; }
		}
		public void CopyTo(Array array,int index) {
			hashtable.CopyTo(array, index);
		}
		public IEnumerator GetEnumerator() {
			return hashtable.GetEnumerator();
		}
	}
}
