using System.Data;
using System.Xml;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Student meal type lookup; types read from configuration get negative IDs.
    /// </summary>
    public class StudentMealType : AbstractUserLookup
    {
        /// <summary>	 
        /// The Entities name.	
        /// </summary>
        public static readonly string ENTITY_NAME = Text.ReplaceTexts("Student Meal Type");
         
        /// <summary>
        /// Marker instances holding only a description; they get no ID from the negative counter.
        /// </summary>
        public static readonly StudentMealType DEFAULT = new StudentMealType("<DEFAULT>");
        public static readonly StudentMealType NONE = new StudentMealType("<NONE>");

        /// <summary>
        /// Presents the next available unique ID for use for new meal types 
        /// when creating the collection from a configuration file 
        /// </summary>
        private static int nextNewID { get { return --lastNewID; } }
        /// <summary>
        /// Shared by all instances and never reset, so configuration IDs go -1, -2 and so on for
        /// the life of the process.
        /// </summary>
        private static int lastNewID = 0;
 
        public StudentMealType() : base() { }

        /// <summary>
        /// Initializes a new instance of the StudentMealType class based upon the
        /// given DataRow
        /// </summary>			
        public StudentMealType(DataRow dataRow) : base(dataRow) { }


        /// <summary>Initialises a new instance of the StudentMealType class based upon the
        ///  given parameters.</summary>
        public StudentMealType(XmlElement element) : this()
        {
            // A negative ID keeps types read from configuration apart from database rows.
            lookupValueID.Value = nextNewID;
            // A missing code or description attribute throws NullReferenceException on the next
            // line.
            XmlAttribute attribute = element.Attributes["code"];
            code.Value = attribute.Value;
            attribute = element.Attributes["description"];
            description.Value = attribute.Value;
            active.Value = true;
        }


        /// <summary>	
        /// Initializes a new instance of the StudentMealType class.	
        /// </summary>		
        private StudentMealType(string description) : this() 
        {
            this.description.Value = description;
        }
 

        public IntegerAttribute StudentMealTypeIDAttribute { get { return lookupValueID; } }

        public int StudentMealTypeID { get { return lookupValueID.Value; } }

        internal override string LookupValueIDColumnName
        {
            get { return "student_meal_type_id"; }
        }

        public string GridText
        {
            get
            {
                // Empty when either part is null; otherwise "Code - Description".
                if(code.IsNull || description.IsNull)
                    return string.Empty;
                else            
                    return Code + " - " + Description;
            }
        }
    }
}
