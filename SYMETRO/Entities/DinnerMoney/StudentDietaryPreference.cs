/*
 * Wraps one student dietary preference lookup row, exposes its ID, and writes that ID into an XML
 * save parameter for the owning collection.
 */
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    public class StudentDietaryPreference : AbstractUserLookup
    {
        public StudentDietaryPreference() : base() { }

        /// <summary>
        /// Initializes a new instance of the StudentDietaryPreference class based upon the given
        /// DataRow
        /// </summary>		
        public StudentDietaryPreference(DataRow dataRow) : base(dataRow) { }


        public IntegerAttribute StudentDietaryPreferenceIDAttribute { get { return lookupValueID; } }

        public int StudentDietaryPreferenceID { get { return lookupValueID.Value; } }
        
        /// <summary>
        /// The owning collection also reads this name and passes it as the column name when it
        /// builds its XML save content.
        /// </summary>
        internal override string LookupValueIDColumnName
        {
            get { return "student_dietary_preference_id"; }
        }

        /// <summary>
        /// Appends only the ID attribute; the collection calls this once per item.
        /// </summary>
        public void BuildDietaryPreferenceSaveXML(DatabaseXMLParameter xmlParameter)
        {
            xmlParameter.AppendData(lookupValueID);
        }
    }
}
