/*
 * Carries the TreeNode an event concerns; the constructor sets it once and the property exposes it
 * read-only.
 */
using System;
using System.Windows.Forms;

namespace Chipmunk
{
    class HotTrackingEventArgs : EventArgs
    {
        TreeNode node;

        internal HotTrackingEventArgs(TreeNode node)
        {
            this.node = node;
        }

        internal TreeNode TreeNode
        {
            get { return node; }
        }
    }
}
