using System;
using System.Data;
using System.Xml;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Collection of student meal types, loaded from database rows or from a configuration file.
    /// </summary>
    public class StudentMealTypes : AbstractCollection
    {
        public StudentMealTypes() : base() { }

        /// <summary>
        /// Constructor based on a data source.
        /// </summary>
        /// <param name="dataTable">Data source.</param>
        public StudentMealTypes(DataTable dataTable) : this()
        {
            if (dataTable == null)
                throw new ArgumentNullException("dataTable");

            foreach (DataRow dataRow in dataTable.Rows)
            {
                Add(new StudentMealType(dataRow));
            }
        }

        /// <summary>
        /// Constructor loading definitions from an XML configuration file.
        /// </summary>
        /// <param name="rootElement">The XML root element read from an XML configuration 
        ///     file.</param>
        public StudentMealTypes(XmlElement rootElement) : this()
        {
            // A missing StudentMealTypes element gives null here and the next line throws.
            XmlElement typesElement = rootElement[XMLSchema.TAG_STUDENT_MEAL_TYPES];
            // GetElementsByTagName searches all descendants, not only direct children.
            XmlNodeList mealTypes = typesElement.GetElementsByTagName(XMLSchema.TAG_STUDENT_MEAL_TYPE);
            foreach (XmlElement element in mealTypes)
            {
                Add(new StudentMealType(element));
            }
        }
        
        /// <summary>
        /// The cast throws if the item found is not a StudentMealType.
        /// </summary>
        public StudentMealType FindStudentMealTypeByCode(string code)
        {
            return (StudentMealType)findItemByCode(code);
        }
    }
}
