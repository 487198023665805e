/*
 * Walks a tree of CommandTreeComponent items depth first, with one enumerator per open level kept
 * on a stack. Reading Current on a branch pushes that branch's enumerator, so the next MoveNext
 * enters its children before its siblings.
 */
using System.Collections;
using System.Collections.Generic;

namespace Chipmunk.CommandTree
{
	public sealed class CompositeIterator : IEnumerator
	{
		#region Constructors

		public CompositeIterator(IEnumerator iterator)
		{
			stack.Push(iterator);
		}

		#endregion
		#region IEnumerator Members

		public void Reset()
		{
			throw new UnsupportedOperationException();
		}

		public object Current
		{
			get
			{
				IEnumerator iterator = stack.Peek();
				CommandTreeComponent component = (CommandTreeComponent) iterator.Current;

				if (component is CommandTreeBranch)
				{
					stack.Push(component.GetEnumerator());
				}

				return component;
			}
		}

		public bool MoveNext()
		{
			if (stack.Count == 0)
			{
				return false;
			}

			IEnumerator iterator = stack.Peek();

			// An exhausted level is popped and its parent is advanced instead. The result is false
			// once no levels are left.
			if (! iterator.MoveNext())
			{
				stack.Pop();
				return MoveNext();
			}

			return true;
		}

		#endregion
		#region Data Members

		private Stack<IEnumerator> stack = new Stack<IEnumerator>();

		#endregion
	}
}
