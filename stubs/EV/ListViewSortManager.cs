// Stand-in for the outside EV.Windows.Forms list view sorting classes, which can't be had: a sort
// manager that sorts a ListView by a column, one sorter type per column, and sorts again on a
// click on a column header. It has only the members that EzCDManager calls.
using System;
using System.Collections;
using System.Windows.Forms;

namespace EV.Windows.Forms
{
	public class ListViewSortManager : IComparer
	{
		private ListView list;
		private Type[] sorters;
		private IComparer sorter;
		private int column;
		private SortOrder sortOrder;

		public ListViewSortManager(ListView list, params Type[] sorters)
		{
			this.list = list;
			this.sorters = sorters;
			list.ColumnClick += new ColumnClickEventHandler(list_ColumnClick);
		}

		public int Column
		{
			get
			{
				return column;
			}
		}

		public SortOrder SortOrder
		{
			get
			{
				return sortOrder;
			}
		}

		public void Sort(int column, SortOrder order)
		{
			this.column = column;
			sortOrder = order;
			sorter = (IComparer)Activator.CreateInstance(sorters[column]);
			list.ListViewItemSorter = this;
			list.Sort();
		}

		private void list_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// A click on the sort column reverses the order, any other column sorts ascending.
			bool reverse = e.Column == column && sortOrder == SortOrder.Ascending;
			Sort(e.Column, reverse ? SortOrder.Descending : SortOrder.Ascending);
		}

		public int Compare(object x, object y)
		{
			int result = sorter.Compare(((ListViewItem)x).SubItems[column].Text, ((ListViewItem)y).SubItems[column].Text);
			return sortOrder == SortOrder.Descending ? -result : result;
		}
	}

	public class ListViewTextSort : IComparer
	{
		public int Compare(object x, object y)
		{
			return String.Compare((string)x, (string)y, true);
		}
	}

	public class ListViewFileSizeSort : IComparer
	{
		public int Compare(object x, object y)
		{
			return ToBytes((string)x).CompareTo(ToBytes((string)y));
		}

		// Reads back a size written by BrideTec.Text.SpecializedStringBuilder.BuildFileSizeString,
		// such as "900 Bytes" or "1.5 KB".
		private static double ToBytes(string size)
		{
			string[] parts = size.Split(' ');
			double number = Double.Parse(parts[0]);
			switch(parts[1])
			{
				case "KB":
					return number * 1024;
				case "MB":
					return number * 1048576;
				case "GB":
					return number * 1073741824;
			}
			return number;
		}
	}

	public class ListViewDateSort : IComparer
	{
		public int Compare(object x, object y)
		{
			return DateTime.Parse((string)x).CompareTo(DateTime.Parse((string)y));
		}
	}
}
