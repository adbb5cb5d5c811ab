using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// reason for a student leaving or remaining on roll, and information about
    /// two associated values. one for the category and one for the ranking.
    /// </summary>
    public class StudentGroundsForRemoval : ExtendedDataLookup
    {
        /// <summary>
        /// id, code and description are read from the id, code and description columns of the row.
        /// </summary>
        public StudentGroundsForRemoval( DataRow thisRow )
            : base( thisRow )
        {
            SqlBinding.BindAttribute( thisRow, "id",          IDAttribute);
            SqlBinding.BindAttribute( thisRow, "code",        CodeAttribute);
            SqlBinding.BindAttribute( thisRow, "description", DescriptionAttribute);
        }

        public StudentGroundsForRemoval()
            : base()
        {
            
        }
    }
}
