using System;
using System.Collections.Generic;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Stores the data required for the client to build the meal grid.
    /// </summary>
    public class MealGridData
    {
        /// <summary>
        /// The lists start null and must be assigned before use.
        /// </summary>
        public MealGridData()
        {
        }

        /// <summary>
        /// Represents a grid column (displayed at the left hand side of the grid)
        /// </summary>
        public struct FixedColumn
        {
            public readonly string DisplayName;

            public FixedColumn(string displayName)
            {
                DisplayName = displayName;
            }
        }

        /// <summary>
        /// Represents a grid column (displayed at the top of the grid)
        /// </summary>
        public struct Column
        {
            public readonly string DisplayName;
            public readonly DateTime Date;

            public Column(string displayName, DateTime date)
            {
                DisplayName = displayName;
                Date = date;
            }
        }

        /// <summary>
        /// Represents a grid cell.
        /// </summary>
        public struct Cell
        {
            /// <summary>
            /// Null may be passed; the constructor does not check it.
            /// </summary>
            public readonly StudentMealTaken StudentMealTaken;
            public readonly bool IsReadOnly;

            public Cell(StudentMealTaken studentMealTaken, bool isReadOnly)
            {
                StudentMealTaken = studentMealTaken;
                IsReadOnly = isReadOnly;
            }
        }

        List<FixedColumn> fixedColumns;
        List<Column> columns;
        /// <summary>
        /// Exposed as Cells; the setter replaces the list reference, with no copy.
        /// </summary>
        List<Cell> studentMealItems;

        /// <summary>
        /// Returns the collection of FixedColumns.
        /// </summary>
        public List<FixedColumn> FixedColumns
        {
            get { return fixedColumns; }
            set { fixedColumns = value; }
        }

        /// <summary>
        /// Returns the collection of Columns.
        /// </summary>
        public List<Column> Columns
        {
            get { return columns; }
            set { columns = value; }
        }


        /// <summary>
        /// Returns the collection of Cells.
        /// </summary>
        public List<Cell> Cells
        {
            get { return studentMealItems; }
            set { studentMealItems = value; }
        }
    }
}
