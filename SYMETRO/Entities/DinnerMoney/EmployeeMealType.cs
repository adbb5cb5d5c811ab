using System.Data;
using System.Xml;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// EmployeeMealType
    /// </summary> 
    public class EmployeeMealType : AbstractUserLookup
    {
        /// <summary>	 
        /// The Entities name.	
        /// </summary>
        public static readonly string ENTITY_NAME = Text.ReplaceTexts("Staff Meal Type");

        /// <summary>
        /// Marker instances holding only a description; they get no ID from the negative counter.
        /// </summary>
        public static readonly EmployeeMealType DEFAULT = new EmployeeMealType("<DEFAULT>");
        public static readonly EmployeeMealType NONE = new EmployeeMealType("<NONE>");

        /// <summary>
        /// Presents the next available unique ID for use for new meal types 
        /// when creating the collection from a configuration file 
        /// </summary>
        private static int nextNewID { get { return --lastNewID; } }
        /// <summary>
        /// Shared by all instances and never reset, so IDs from configuration files are -1, -2, -3
        /// and so on for the life of the process.
        /// </summary>
        private static int lastNewID = 0;
 
        /// <summary>
        /// Meal count for this type, held apart from the lookup fields.
        /// </summary>
        private IntegerAttribute employeeMealCount = new IntegerAttribute(InformationDomainEnum.Unknown);

        /// <summary>
        /// Initializes a new instance of the EmployeeMealType class.
        /// </summary>
        public EmployeeMealType() : base() { }


        /// <summary>
        /// Initializes a new instance of the EmployeeMealType class based upon the
        /// given DataRow
        /// </summary>			
        public EmployeeMealType(DataRow dataRow) : base(dataRow) { }


        /// <summary>Initialises a new instance of the EmployeeMealType class based upon the
        ///  given parameters.</summary>
        public EmployeeMealType(XmlElement element) :this()
        {
            // A negative ID keeps types read from configuration apart from database rows.
            lookupValueID.Value = nextNewID;
            // A missing code or description attribute gives null here and the next line throws
            // NullReferenceException.
            XmlAttribute attribute = element.Attributes["code"];
            code.Value = attribute.Value;
            attribute = element.Attributes["description"];
            description.Value = attribute.Value;
            // Types read from configuration are always active.
            active.Value = true;
        }


        /// <summary>	
        /// Initializes a new instance of the EmployeeMealType class.	
        /// </summary>		
        private EmployeeMealType(string description) : this() 
        {
            this.description.Value = description;
        }
 

        public IntegerAttribute EmployeeMealTypeIDAttribute { get { return lookupValueID; } }

        public IntegerAttribute EmployeeMealCountAttribute {get {return employeeMealCount;}}
        
        public int EmployeeMealTypeID { get { return lookupValueID.Value; } }

        public int EmployeeMealCount
        {
            get { return employeeMealCount.Value; }
            set { employeeMealCount.Value = value; }
        }

        internal override string LookupValueIDColumnName
        {
            get { return "employee_meal_type_id"; }
        }

        public string GridText
        {
            get
            {
                // Empty when either part is null; otherwise for example "SM - Staff Meal".
                if(code.IsNull || description.IsNull)
                    return string.Empty;
                else            
                    return Code + " - " + Description;
            }
        }
    }
}
