using System.Data;
using System.Xml;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// AdhocMealType: a kind of adhoc meal the school defines.
    /// </summary> 
    public class AdhocMealType : AbstractUserLookup
    {
        /// <summary>	 
        /// The Entities name.	
        /// </summary>
        public static readonly string ENTITY_NAME = Text.ReplaceTexts("Adhoc Meal Type");

        /// <summary>
        /// Presents the next available unique ID for use for new meal types 
        /// when creating the collection from a configuration file 
        /// </summary>
        private static int nextNewID { get { return --lastNewID; } }
        private static int lastNewID = 0;

        public AdhocMealType() : base() { }

        public AdhocMealType(DataRow dataRow) : base(dataRow) { }

        /// <summary>Initialises a new instance from an element of an import file.</summary>
        public AdhocMealType(XmlElement element) :this()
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

        public IntegerAttribute AdhocMealTypeIDAttribute { get { return lookupValueID; } }

        public int AdhocMealTypeID { get { return lookupValueID.Value; } }

        internal override string LookupValueIDColumnName
        {
            get { return "adhoc_meal_type_id"; }
        }
    }
}
