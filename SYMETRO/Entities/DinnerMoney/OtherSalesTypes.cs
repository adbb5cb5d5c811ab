using System;
using System.Data;
using System.Xml;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Collection of other sale types, loaded from database rows or from an import file.
    /// </summary>
    public class OtherSalesTypes : AbstractCollection
    {
        public OtherSalesTypes() : base() { }

        public OtherSalesTypes(DataTable dataTable) : this()
        {
            if (dataTable == null)
                throw new ArgumentNullException("dataTable");

            foreach (DataRow dataRow in dataTable.Rows)
            {
                Add(new OtherSalesType(dataRow));
            }
        }

        /// <summary>
        /// Constructor loading the types from the root element of an import file.
        /// </summary>
        public OtherSalesTypes(XmlElement rootElement) : this()
        {
            XmlElement typesElement = rootElement[XMLSchema.TAG_OTHERSALE_TYPES];
            XmlNodeList mealTypes = typesElement.GetElementsByTagName(XMLSchema.TAG_OTHERSALE_TYPE);
            foreach (XmlElement element in mealTypes)
            {
                Add(new OtherSalesType(element));
            }
        }
        
        public OtherSalesType FindOtherSalesTypeByCode(string code)
        {
            return (OtherSalesType)findItemByCode(code);
        }
    }
}
