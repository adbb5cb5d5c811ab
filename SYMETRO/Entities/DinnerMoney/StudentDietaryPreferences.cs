/*
 * Holds student dietary preferences, built either from full lookup rows or by repopulating from
 * rows that carry only IDs, and turns the held items back into an ID-only XML save parameter.
 */
using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    public class StudentDietaryPreferences : AbstractCollection
    {
        public StudentDietaryPreferences() : base() { }

        /// <summary>
        /// Initializes a new instance of the StudentDietaryPreferences class based upon the given
        /// DataTable
        /// </summary>			
        public StudentDietaryPreferences(DataTable dataTable) : this()
        {
            if (dataTable == null)
                throw new ArgumentNullException("dataTable");

            foreach (DataRow dataRow in dataTable.Rows)
            {
                Add(new StudentDietaryPreference(dataRow));
            }

        }

        public void PopulateByID(DataTable dataTable) 
        {
            if (dataTable == null)
                throw new ArgumentNullException("dataTable");

            // Runs after the null check, so a null table throws and leaves the current items in
            // place; otherwise every earlier item is dropped before the rows are read.
            base.Clear();
 
            // One attribute is reused for every row: each row binds its ID into it, and the value
            // it resolves through Cache.GetStudentDietaryPreferences is what gets added.
            EntityAttribute dietaryPreference = 
                new EntityAttribute(
                    InformationDomainEnum.Unknown, 
                    new AbstractCollectionReference(Cache.GetStudentDietaryPreferences));

            foreach (DataRow dataRow in dataTable.Rows) 
            {
                SqlBinding.BindAttribute(dataRow, "student_dietary_preference_id", dietaryPreference);
                Add(dietaryPreference.Value);
            }
        }
 
        public string GetDietaryPreferencesSaveXMLContent()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            foreach (StudentDietaryPreference dietaryPreference in List)
            {
                dietaryPreference.BuildDietaryPreferenceSaveXML(xmlParameter);
            }
            // The column name comes from the first item; an empty collection passes string.Empty
            // instead.
            string idColumnName = Count > 0 ? ((StudentDietaryPreference)List[0]).LookupValueIDColumnName : string.Empty;
            return xmlParameter.XMLContent(idColumnName);
        }
    }
}
