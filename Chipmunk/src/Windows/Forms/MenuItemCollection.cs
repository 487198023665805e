/*
 * A collection of menu items that adds lookup by caption text and a copy to a plain array.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Chipmunk.Interfaces;

namespace Chipmunk.Windows.Forms
{
    /// <summary>
    /// Implements a collection of <see cref="System.Windows.Forms.ToolStripItem"/>.
    /// </summary>
    internal class MenuItemCollection : System.Collections.ObjectModel.Collection<ToolStripItem>
    {
        /// <summary>
        /// The caption must equal Text exactly, mnemonic included, so "&amp;Copy" matches and
        /// "Copy" does not. An unmatched caption gives index -1, which the base indexer rejects
        /// with ArgumentOutOfRangeException.
        /// </summary>
        internal ToolStripItem this[string caption]
        {
            get
            {
                return this[Find(caption)];
            }
            set
            {
                this[Find(caption)] = value;
            }
        }

        internal ToolStripItem[] ToArray()
        {
            ToolStripItem[] array = new ToolStripItem[this.Count];
            this.CopyTo(array, 0);
            return array;
        }

        private int Find(string caption)
        {
            foreach (ToolStripItem item in this)
                if (item.Text == caption)
                    return this.IndexOf(item);

            return -1;
        }
    }
}
