using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// <para>A collection entity class represents all Tasks within the system.</para>
    /// </summary>
    /// <remarks>
    /// <para>&#160;</para>
    /// </remarks>
    public class Tasks : AbstractCollection
    {
        /// <summary>
        /// <para>Initialises a new instance of the <c>Tasks</c> class using a data rows.</para>
        /// </summary>
        /// <param name="rows">
        /// datarows that is used to setup Tasks.
        /// </param>
        public Tasks(DataRowCollection rows)
        {
            Populate(rows);
        }

        /// <summary>
        /// <para>Popuates all tasks.</para>
        /// </summary>
        ///
        /// <param name="rows">
        /// <para>The rows.</para>
        /// </param>
        public void Populate(DataRowCollection rows)
        {
            // Adds one Task per row in row order, with no check for duplicates, so duplicate rows
            // give duplicate entries. An empty row collection gives an empty list.
            Task task;
            foreach(DataRow row in rows)
            {
                task = new Task(row);
                List.Add(task);
            }
        }
    }
}
