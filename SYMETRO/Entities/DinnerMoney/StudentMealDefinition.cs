using System;
using System.Data;
using System.Xml;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// StudentMealDefinition entity model class.
    /// 
    /// {The name of this entity as seen by the user, after spelling and occupation replacements have been made: Student Meal Definition}
    /// </summary>
    public class StudentMealDefinition
        : StudentMealDefinitionSummary, IValidateable
    {
        #region Private class constants

		/// <summary>
		/// 
		/// </summary>
		private const int TABLE_DEFINITION = 0;
 
		/// <summary>
		/// 
		/// </summary>
		private const int TABLE_CHARGES = 1;
        
		/// <summary>
		/// 
		/// </summary>
		private const int TABLE_BASE_GROUPS = 2;

		/// <summary>
		/// 
		/// </summary>
		private const int TABLE_COUNT = 3;

		#endregion

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private static int nextNewID
        {
            // New unsaved definitions get IDs -1, -2 and so on, which cannot collide with database
            // IDs.
            get { return --lastNewID ; }
        }

        #region Attribute logical names
        
        /// <summary>
		/// 
		/// </summary>
		protected readonly StudentMealCharges mealCharges = new StudentMealCharges(InformationDomainEnum.DinnerMoney);

		/// <summary>
		/// The tiers, year groups or registration groups (as the setup maps meal charges) whose
		/// students the definition serves.
		/// </summary>
		protected readonly AbstractBaseGroups baseGroups = newBaseGroups();
        
		#endregion

        /// <summary>
        /// 
        /// </summary>
        public ValidationErrors ValidationErrors = new ValidationErrors();
        
        /// <summary>
		/// 
		/// </summary>
		public static readonly string ENTITY_NAME = Text.ReplaceTexts("Student Meal Definition");

        /// <summary>
        /// 
        /// </summary>
        public StudentMealDefinition()
			:
            base()
		{
            mealCharges.Required = true;
            // A definition is valid only when it has at least one charge.
            mealCharges.MinLength = 1;
            
            mealDefinitionID.Value = nextNewID;
            // The temporary ID is not counted as a change.
            mealDefinitionID.ClearChangeFlag();

        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dataSet"></param>
        public StudentMealDefinition(DataSet dataSet)
			: this()
        {
            if (dataSet == null)
            {
                throw new System.ArgumentNullException("dataSet");
            }
        
            // The set must hold exactly the definition table, the charges table and the base
            // groups table, in that order.
            if (dataSet.Tables.Count != TABLE_COUNT)
            {
                throw new System.ArgumentException(
                    string.Format("Table count should be {0} (not {1}) within set", TABLE_COUNT, dataSet.Tables.Count),
                    "dataSet" );
            }

            if (dataSet.Tables[TABLE_DEFINITION].Rows.Count != 1)
            {
				throw new System.ArgumentException(
                    string.Format("Row count should be {0} (not {1}) within table #{2} for set",
                        1, dataSet.Tables[TABLE_DEFINITION].Rows.Count, TABLE_DEFINITION),
                    "dataSet");
			}

            populate ( dataSet.Tables[TABLE_DEFINITION].Rows[0] ) ;

            mealCharges.Populate ( dataSet.Tables[TABLE_CHARGES] ) ;

            DataRelation baseGroupsRelation = new DataRelation("StudentMealDefinitionBaseGroups",
                dataSet.Tables[TABLE_DEFINITION].Columns[MealDefinitionIDColumnName],
                dataSet.Tables[TABLE_BASE_GROUPS].Columns[MealDefinitionIDColumnName]);
            dataSet.Relations.Add(baseGroupsRelation);
            baseGroups.PopulateByID(dataSet.Tables[TABLE_DEFINITION].Rows[0], baseGroupsRelation, baseGroupsDelegate());

            // The meal type cannot be changed once any charge has been used.
            mealType.ReadOnly = ( mealCharges.GreatestLastUsedDate != null ) ;
 		}

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dataRow"></param>
        /// <param name="dataRelation"></param>
        public StudentMealDefinition(DataRow dataRow, DataRelation dataRelation)
			:
            this()
        {
            // Unlike the DataSet overload, the charges are read from related rows and the meal
            // type is not locked.
            populate(dataRow);
            mealCharges.Populate(dataRow.GetChildRows(dataRelation));
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="element"></param>
        /// <param name="mealTypes"></param>
        public StudentMealDefinition(XmlElement element, StudentMealTypes mealTypes)
            : this()
        {
            if (element == null)
            {
                throw new System.ArgumentNullException("element");
            }
            if (mealTypes == null)
            {
                throw new System.ArgumentNullException("mealTypes");
            }
            
             XmlAttribute descriptionAttribute = element.Attributes["description"];
             // A missing description or mealType attribute throws NullReferenceException.
             description.Value = descriptionAttribute.Value;
           
             XmlAttribute mealTypeAttribute = element.Attributes["mealType"];
             // The meal type is looked up by its code, and the result is null if the code is
             // unknown.
             mealType.Value = mealTypes.ItemByCode(mealTypeAttribute.Value);

             XmlElement xmlMealChargesElement = element["Charges"];
             // Charges are tied to the temporary negative ID given by the constructor; a missing
             // Charges element makes Populate throw.
             mealCharges.Populate(xmlMealChargesElement, MealDefinitionID);
         }

        #region Attribute properties

        /// <summary>
		/// 
		/// </summary>
		public StudentMealCharges MealCharges
		{
			get { return mealCharges ; }
		}

        /// <summary>
		/// 
		/// </summary>
		public AbstractBaseGroups BaseGroups
		{
			get { return baseGroups ; }
		}

       /// <summary>
        /// 
        /// </summary>
        internal override AbstractMealCharges InternalMealCharges
        {
           get { return mealCharges; }
        }

        #endregion
          
        #region Base groups

        /// <summary>
        /// An empty collection of the groups the setup maps meal charges to.
        /// </summary>
        private static AbstractBaseGroups newBaseGroups()
        {
            switch (Cache.Setup.MealChargesMapping.Code)
            {
                case MealChargesMapping.YEAR_GROUPS_CODE:
                    return new YearGroups();
                case MealChargesMapping.REGISTRATION_GROUPS_CODE:
                    return new RegistrationGroups();
                default:
                    return new Tiers();
            }
        }

        /// <summary>
        /// The cached groups the base group IDs are found in.
        /// </summary>
        private static AbstractCollectionReference baseGroupsDelegate()
        {
            switch (Cache.Setup.MealChargesMapping.Code)
            {
                case MealChargesMapping.YEAR_GROUPS_CODE:
                    return new AbstractCollectionReference(Cache.GetYearGroups);
                case MealChargesMapping.REGISTRATION_GROUPS_CODE:
                    return new AbstractCollectionReference(Cache.GetRegistrationGroups);
                default:
                    return new AbstractCollectionReference(Cache.GetTiers);
            }
        }

        #endregion

        #region Validation

        /// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public bool Valid()
		{
			ValidationErrors.Clear() ;

			// Errors are rebuilt from scratch on each call, so the list shows only the latest
			// check.
			AbstractAttribute.Valid( this , ValidationErrors ) ;

			return ( ValidationErrors.Count == 0 )  ;
		}
        
        #endregion

        #region Change support

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool Changed()
        {
            return( AbstractAttribute.Changed(this) );
        }

        /// <summary>
		/// 
		/// </summary>
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags( this ) ;
		}

		/// <summary>
		/// 
		/// </summary>
		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges( this ) ;

        }
        #endregion

        #region Other properties

        /// <summary>
        /// Shared by all instances and not thread-safe; it only counts downwards.
        /// </summary>
        private static int lastNewID = 0;
        #endregion
    }
}
