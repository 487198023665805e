/*
 * Base for childless tree nodes. It hides them in both tree views, returns null from Clone unless
 * a subclass overrides it, and enumerates as empty through a NullIterator.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;

using Chipmunk.Common;
using Chipmunk.Interfaces;

namespace Chipmunk.CommandTree
{
    [Serializable]
	public abstract class CommandTreeLeaf : CommandTreeComponent, ICommandTreeLeaf
	{
		public CommandTreeLeaf()
        {
            visibleInEditableTree       = false;
            visibleInViewOnlyTree       = false;
        }

        public override ICommandTreeComponent Clone()
        {
            return null;
        }

        public override System.Collections.IEnumerator GetEnumerator()
        {
            return new NullIterator();
        }
    }
}
