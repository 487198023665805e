using System;
using System.Drawing;
using System.Windows.Forms;

using Chipmunk.Common;

namespace Chipmunk.Windows.Forms
{
    /// <summary>
    /// A menu item of the command tree menus; MenuItemType tells which kind of item it adds or
    /// acts on, and EventHandler is run when it is clicked.
    /// </summary>
    internal class CommandMenuItem : ToolStripMenuItem
    {
        private MenuItemType menuItemType = MenuItemType.Other;
        private EventHandler eventHandler;

        internal CommandMenuItem()
        {
        }

        internal CommandMenuItem(string text, Image image, MenuItemType menuItemType) : base(text, image)
        {
            this.menuItemType = menuItemType;
        }

        internal MenuItemType MenuItemType
        {
            get { return this.menuItemType; }
            set { this.menuItemType = value; }
        }

        /// <summary>
        /// The handler run on Click; setting it replaces the previous one.
        /// </summary>
        internal EventHandler EventHandler
        {
            get { return this.eventHandler; }
            set
            {
                if (this.eventHandler != null)
                {
                    this.Click -= this.eventHandler;
                }
                this.eventHandler = value;
                if (this.eventHandler != null)
                {
                    this.Click += this.eventHandler;
                }
            }
        }
    }

    /// <summary>
    /// A separator of the command tree menus.
    /// </summary>
    internal class CommandMenuSeparator : ToolStripSeparator
    {
        private MenuItemType menuItemType;

        internal CommandMenuSeparator(MenuItemType menuItemType)
        {
            this.menuItemType = menuItemType;
        }

        internal MenuItemType MenuItemType
        {
            get { return this.menuItemType; }
        }
    }
}
