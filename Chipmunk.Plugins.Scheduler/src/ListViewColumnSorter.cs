/*
 * Orders ListView rows by comparing the text of one sub-item column, case-insensitively, then
 * keeps, negates or zeroes the result according to Order. Column 2 is compared as dates; the learn
 * dialog sorts by that column after every schedule event. Callers set SortColumn and Order, then
 * call Sort on the ListView.
 */
using Chipmunk.Common;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;

namespace Chipmunk.Plugins.Scheduler
{
    public class ListViewColumnSorter : IComparer
    {
        private int columnToSort = 0;
        private SortOrder orderOfSort = SortOrder.None;
        private CaseInsensitiveComparer objectCompare = new CaseInsensitiveComparer();
        public ListViewColumnSorter()
        {
            columnToSort = 0;
            orderOfSort = SortOrder.None;
            objectCompare = new CaseInsensitiveComparer();
        }

        public int Compare(object x, object y)
        { 
            int compareResult;
            ListViewItem listviewX, listviewY;
            
            listviewX = (ListViewItem)x;
            listviewY = (ListViewItem)y;
            // Column 2 text is parsed back to DateTime so run times sort by time rather than
            // alphabetically; text that DateTime.Parse cannot read throws FormatException out of
            // the sort.
            if (columnToSort == 2)
                compareResult = objectCompare.Compare(
                    DateTime.Parse(listviewX.SubItems[columnToSort].Text),
                    DateTime.Parse(listviewY.SubItems[columnToSort].Text));
            else
                compareResult = objectCompare.Compare(
                    listviewX.SubItems[columnToSort].Text,
                    listviewY.SubItems[columnToSort].Text);

            // Example: x "b" and y "A" compare positive; Ascending returns that, putting "A"
            // first, while Descending negates it, putting "b" first.
            if (orderOfSort == SortOrder.Ascending)
            {
                return compareResult;
            }
            else if (orderOfSort == SortOrder.Descending)
            {
                return (-compareResult);
            }
            else
            {
                // With SortOrder.None, which is the starting state, every pair reports equal.
                return 0;
            }
        }

        public int SortColumn
        {
            set
            {
                columnToSort = value;
            }
            get
            {
                return columnToSort;
            }
        }

        public SortOrder Order
        {

            set
            {
                orderOfSort = value;
            }
            get
            {
                return orderOfSort;
            }
        }
    }
}
