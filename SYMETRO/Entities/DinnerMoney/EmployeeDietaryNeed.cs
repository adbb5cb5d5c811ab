/*
 * Wraps one employee dietary need lookup row, exposes its ID, and writes that ID into an XML save
 * parameter for the owning collection.
 */
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    public class EmployeeDietaryNeed : AbstractUserLookup
    {
        public EmployeeDietaryNeed() : base() { }

        /// <summary>
        /// Initializes a new instance of the EmployeeDietaryNeed class based upon the given
        /// DataRow
        /// </summary>		
        public EmployeeDietaryNeed(DataRow dataRow) : base(dataRow) { }


        public IntegerAttribute EmployeeDietaryNeedIDAttribute { get { return lookupValueID; } }

        public int EmployeeDietaryNeedID { get { return lookupValueID.Value; } }
        
        /// <summary>
        /// The owning collection also reads this name and passes it as the column name when it
        /// builds its XML save content.
        /// </summary>
        internal override string LookupValueIDColumnName
        {
            get { return "employee_dietary_need_id"; }
        }

        /// <summary>
        /// Appends only the ID attribute; the collection calls this once per item.
        /// </summary>
        public void BuildDietaryNeedIDSaveXML(DatabaseXMLParameter xmlParameter)
        {
            xmlParameter.AppendData(lookupValueID);
        }
    }
}
