using System.Data;
using System.Xml;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// OtherSalesType: a kind of other sale the school defines.
    /// </summary> 
    public class OtherSalesType : AbstractUserLookup
    {
        /// <summary>	 
        /// The Entities name.	
        /// </summary>
        public static readonly string ENTITY_NAME = Text.ReplaceTexts("Other Sales Type");

        /// <summary>
        /// Presents the next available unique ID for use for new meal types 
        /// when creating the collection from a configuration file 
        /// </summary>
        private static int nextNewID { get { return --lastNewID; } }
        private static int lastNewID = 0;

        public OtherSalesType() : base() { }

        public OtherSalesType(DataRow dataRow) : base(dataRow) { }

        /// <summary>Initialises a new instance from an element of an import file.</summary>
        public OtherSalesType(XmlElement element) :this()
        {
            // A negative ID keeps types read from configuration apart from database rows.
            lookupValueID.Value = nextNewID;
            XmlAttribute attribute = element.Attributes["code"];
            code.Value = attribute.Value;
            attribute = element.Attributes["description"];
            description.Value = attribute.Value;
            // Types read from configuration are always active.
            active.Value = true;
        }

        public IntegerAttribute OtherSalesTypeIDAttribute { get { return lookupValueID; } }

        public int OtherSalesTypeID { get { return lookupValueID.Value; } }

        internal override string LookupValueIDColumnName
        {
            get { return "other_sales_type_id"; }
        }
    }
}
