using System.Collections.Generic;
using SYMETRO.Entities;
using System.Data;

namespace SYMETRO.Entities
{
    public class DisabilityCollection : AbstractCollection
    {
        public DisabilityCollection()
            : base()
        {
        }

        public DisabilityCollection( DataTable table )
            : base()
        {
            // one EmployeeDisability per row, in table order, added through the base collection.
            foreach ( DataRow row in table.Rows )
                base.Add( new EmployeeDisability( row ) );
        }

        /// <summary>
        /// Adds a new item into the collection.
        /// </summary>
        /// <param name="teacherCategory"></param>
        public void Add( TeacherCategory teacherCategory )
        {
            base.Add( teacherCategory );
        }

        /// <summary>
        /// Remove item from the collection.
        /// </summary>
        /// <param name="teacherCategory"></param>
        public void Remove( TeacherCategory teacherCategory )
        {
            base.Remove(teacherCategory );
        }
    }
}
