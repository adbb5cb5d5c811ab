using System;
using System.Data;
using System.Xml;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Collection of staff meal types, loaded from database rows or from a configuration file.
    /// </summary>
    public class EmployeeMealTypes : AbstractCollection
    {
        public EmployeeMealTypes() : base() { }

        /// <summary>
        /// Constructor based on a data source.
        /// </summary>
        /// <param name="dataTable">Data source.</param>
        public EmployeeMealTypes(DataTable dataTable) : this()
        {
            if (dataTable == null)
                throw new ArgumentNullException("dataTable");

            foreach (DataRow dataRow in dataTable.Rows)
            {
                Add(new EmployeeMealType(dataRow));
            }
        }

        /// <summary>
        /// Constructor loading definitions from an XML configuration file.
        /// </summary>
        /// <param name="rootElement">The XML root element read from an XML configuration 
        ///     file.</param>
        public EmployeeMealTypes(XmlElement rootElement) : this()
        {
            // A missing EmployeeMealTypes element gives null here and the next line throws.
            XmlElement typesElement = rootElement[XMLSchema.TAG_EMPLOYEE_MEAL_TYPES];
            // GetElementsByTagName searches all descendants, not only direct children.
            XmlNodeList mealTypes = typesElement.GetElementsByTagName(XMLSchema.TAG_EMPLOYEE_MEAL_TYPE);
            foreach (XmlElement element in mealTypes)
            {
                // Each type takes the next negative ID, so reloading the file gives different IDs.
                Add(new EmployeeMealType(element));
            }
        }
        
        public EmployeeMealType FindEmployeeMealTypeByCode(string code)
        {
            return (EmployeeMealType)findItemByCode(code);
        }
    }
}
