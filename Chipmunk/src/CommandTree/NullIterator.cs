/*
 * Enumerator over nothing: MoveNext is always false and Current is always null.
 */
using System.Collections;

namespace Chipmunk.CommandTree
{
	public sealed class NullIterator : IEnumerator
	{
		#region IEnumerator Members

		public void Reset()
		{
		}

		public object Current
		{
			get
			{
				return null;
			}
		}

		public bool MoveNext()
		{
			return false;
		}

		#endregion
	}
}
