namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Summary description for BaseGroupType.
    /// </summary>
    public class BaseGroupType : AbstractSystemLookup
    {
        #region Constants (8) 

        /// <summary>
        /// Base group type for school tiers.
        /// </summary>
        public const string SCHOOL_TIERS_CODE = "Tier";
        /// <summary>
        /// Base group type for year groups.
        /// </summary>
        public const string YEAR_GROUPS_CODE = "YearGp";
        /// <summary>
        /// Base group type for registration (mentor) groups.
        /// </summary>
        public const string REGISTRATION_GROUPS_CODE = "RegGrp";
        /// <summary>
        /// Base group type for classes.
        /// </summary>
        public const string CLASSES_CODE = "Class";
        /// <summary>
        /// Base group type for the "House" to which students are allocated.
        /// </summary>
        public const string HOUSES_CODE = "House";
        /// <summary>
        /// Base group type for user-defined groups.
        /// </summary>
        public const string MY_GROUPS_CODE = "MyGroups";
        /// <summary>
        /// Base group type for user-defined groups
        /// </summary>
        public const string USER_DEFINED_GROUPS = "User";
        /// <summary>
        /// Pseudo code for the base group type "Not Applicable".
        /// </summary>
        public const string NOT_APPLICABLE_CODE = "N/A";
        #endregion Constants 

         /// <summary>
        /// Returns the base group type attribute.
        /// </summary>
        /// <returns></returns>
		public IntegerAttribute BaseGroupTypeIDAttribute
        {
            get { return lookupValueID; }
        }
        /// <summary>
        /// Gets the base group type identifier.
        /// </summary>
        /// <value>The base group type identifier.</value>
		public int BaseGroupTypeID
		{
            get { return lookupValueID.Value; }
		}
        internal override string LookupValueIDColumnName
        {
            // Column that holds the lookup ID for base group types.
            get { return "base_group_type_id"; }
        }

        #region Constructors (1) 

        public BaseGroupType()
        {}

        #endregion Constructors 
    }
}
