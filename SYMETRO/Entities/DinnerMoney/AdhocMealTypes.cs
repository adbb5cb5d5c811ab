using System;
using System.Data;
using System.Xml;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Collection of adhoc meal types, loaded from database rows or from an import file.
    /// </summary>
    public class AdhocMealTypes : AbstractCollection
    {
        public AdhocMealTypes() : base() { }

        public AdhocMealTypes(DataTable dataTable) : this()
        {
            if (dataTable == null)
                throw new ArgumentNullException("dataTable");

            foreach (DataRow dataRow in dataTable.Rows)
            {
                Add(new AdhocMealType(dataRow));
            }
        }

        /// <summary>
        /// Constructor loading the types from the root element of an import file.
        /// </summary>
        public AdhocMealTypes(XmlElement rootElement) : this()
        {
            XmlElement typesElement = rootElement[XMLSchema.TAG_ADHOC_MEAL_TYPES];
            XmlNodeList mealTypes = typesElement.GetElementsByTagName(XMLSchema.TAG_ADHOC_MEAL_TYPE);
            foreach (XmlElement element in mealTypes)
            {
                Add(new AdhocMealType(element));
            }
        }
        
        public AdhocMealType FindAdhocMealTypeByCode(string code)
        {
            return (AdhocMealType)findItemByCode(code);
        }
    }
}
