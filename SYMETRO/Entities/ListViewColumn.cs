/*
 * Describes list view columns by display name, width and alignment, all fixed at construction. A
 * typed collection built on CollectionBase keeps the columns, and a column can be looked up by
 * position or by display name.
 */
using System.Collections;

namespace SYMETRO.Entities
{    
	public class ListViewColumn
	{        
        private string displayName;
        private int width;
        private ColumnAlignment alignment;

        public ListViewColumn(string displayName, int width,ColumnAlignment alignment)
        {
            this.displayName = displayName;
            this.width = width;
            this.alignment = alignment;
        }

        public string DisplayName
        {
            get
            {
                return displayName;
            }
        }

        public int Width
        {
            get
            {
                return width;
            }
        }

        public ColumnAlignment Alignment
        {
            get
            {
                return alignment;
            }
        }

  	}
    public class ListViewColumns : System.Collections.CollectionBase
    {
        public void Add(ListViewColumn ListViewColumn)
        {
            this.List.Add(ListViewColumn);
        }
        /// <summary>
        /// An index outside 0..Count-1 is ignored, so with three columns Remove(3) and Remove(-1)
        /// do nothing.
        /// </summary>
        public void Remove(int index)
        {
            // Check to see if there is a col at the supplied index.
            if (index > Count - 1 || index < 0)
            {
            }
            else
                List.RemoveAt(index);
        }
        public ListViewColumn Item(int item)
        {
            // Throws for an index out of range. The cast fails if the inner list was given
            // anything other than a ListViewColumn.
            return (ListViewColumn)List[item];
        }
        public ListViewColumn Item(string listColumnName)
        {
            ListViewColumn tmpListViewColumn = null;
            // Scans the whole list without stopping, so with duplicate display names the last
            // match wins, and null is returned when none match. The == comparison is
            // case-sensitive ordinal equality.
            foreach (ListViewColumn fdsCol in List)
            {
                if (fdsCol.DisplayName == listColumnName)
                {
                    tmpListViewColumn = fdsCol;
                }
            }
            return tmpListViewColumn;
        }
    }
}
