/*
 * Holds employee dietary needs, built either from full lookup rows or by repopulating from rows
 * that carry only IDs, and turns the held items back into an ID-only XML save parameter.
 */
using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    public class EmployeeDietaryNeeds : AbstractCollection
    {
        public EmployeeDietaryNeeds() : base() { }

        /// <summary>
        /// Initializes a new instance of the EmployeeDietaryNeeds class based upon the given
        /// DataTable
        /// </summary>			
        public EmployeeDietaryNeeds(DataTable dataTable) : this()
        {
            if (dataTable == null)
                throw new ArgumentNullException("dataTable");

            foreach (DataRow dataRow in dataTable.Rows)
            {
                Add(new EmployeeDietaryNeed(dataRow));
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
            // it resolves through Cache.GetEmployeeDietaryNeeds is what gets added.
            EntityAttribute dietaryNeed = 
                new EntityAttribute(
                    InformationDomainEnum.Unknown,
                    new AbstractCollectionReference(Cache.GetEmployeeDietaryNeeds));

            foreach (DataRow dataRow in dataTable.Rows) 
            {
                SqlBinding.BindAttribute(dataRow, "employee_dietary_need_id", dietaryNeed);
                Add(dietaryNeed.Value);
            }
        }

        public string GetDietaryNeedIDsSaveXMLContent()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            foreach (EmployeeDietaryNeed dietaryNeed in List)
            {
                dietaryNeed.BuildDietaryNeedIDSaveXML(xmlParameter);
            }
            // The column name comes from the first item; an empty collection passes string.Empty
            // instead.
            string idColumnName = Count > 0 ? ((EmployeeDietaryNeed)List[0]).LookupValueIDColumnName : string.Empty;
            return xmlParameter.XMLContent(idColumnName);
        }
    }
}
