/*
 * Builds a full staff meal definition, the summary's fields plus its charges, from a two-table
 * DataSet, from a parent row with child rows through a DataRelation, or from an import-file
 * element. Every constructor chains to the parameterless one. That constructor sets the charge
 * list's Required and MinLength and gives the definition a fresh negative ID without marking it
 * changed. Validation, change detection, clearing and undo pass the whole object to
 * AbstractAttribute's static helpers. Valid collects errors into a ValidationErrors list that it
 * empties on each call.
 */
using System;
using System.Data;
using System.Xml;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// EmployeeMealDefinition entity model class.
    /// 
    /// {The name of this entity as seen by the user, after spelling and occupation replacements have been made: Staff Meal Definition}
    /// </summary>
    public class EmployeeMealDefinition
        : EmployeeMealDefinitionSummary, IValidateable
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
		private const int TABLE_COUNT = 2;

		#endregion

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private static int nextNewID
        {
            // Pre-decrements a counter shared by all instances: the first call gives -1, the next
            // -2, so each new unsaved definition gets a different negative ID.
            get { return --lastNewID ; }
        }

        #region Attribute logical names
        
        /// <summary>
		/// 
		/// </summary>
		protected readonly EmployeeMealCharges mealCharges = new EmployeeMealCharges(InformationDomainEnum.DinnerMoney);
        
		#endregion

        /// <summary>
        /// 
        /// </summary>
        public ValidationErrors ValidationErrors = new ValidationErrors();
        
        /// <summary>
		/// 
		/// </summary>
		public static readonly string ENTITY_NAME = Text.ReplaceTexts("Staff Meal Definition");

        /// <summary>
        /// 
        /// </summary>
        public EmployeeMealDefinition()
			:
            base()
		{
            // Every constructor chains here, so the charge list gets these limits whatever the
            // source.
            mealCharges.Required = true;
            mealCharges.MinLength = 1;
            
            mealDefinitionID.Value = nextNewID;
            // Clearing the flag after the assignment keeps the temporary ID alone from counting as
            // a change.
            mealDefinitionID.ClearChangeFlag();

        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dataSet"></param>
        public EmployeeMealDefinition(DataSet dataSet)
			: this()
        {
            if (dataSet == null)
            {
                throw new System.ArgumentNullException("dataSet");
            }
        
            // Table 0 must hold the definition and table 1 its charges. Any other table count
            // throws ArgumentException.
            if (dataSet.Tables.Count != TABLE_COUNT)
            {
                throw new System.ArgumentException(
                    string.Format("Table count should be {0} (not {1}) within set", TABLE_COUNT, dataSet.Tables.Count),
                    "dataSet" );
            }

            // Exactly one definition row is accepted. Two rows, for example, give "Row count
            // should be 1 (not 2) within table #0 for set".
            if (dataSet.Tables[TABLE_DEFINITION].Rows.Count != 1)
            {
				throw new System.ArgumentException(
                    string.Format("Row count should be {0} (not {1}) within table #{2} for set",
                        1, dataSet.Tables[TABLE_DEFINITION].Rows.Count, TABLE_DEFINITION),
                    "dataSet");
			}

            populate ( dataSet.Tables[TABLE_DEFINITION].Rows[0] ) ;

            mealCharges.Populate ( dataSet.Tables[TABLE_CHARGES] ) ;

            // The meal type becomes read-only when the charges report a GreatestLastUsedDate and
            // stays editable when that is null. Only this constructor sets ReadOnly.
            mealType.ReadOnly = ( mealCharges.GreatestLastUsedDate != null ) ;
 		}

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dataRow"></param>
        /// <param name="dataRelation"></param>
        public EmployeeMealDefinition(DataRow dataRow, DataRelation dataRelation)
			:
            this()
        {
            // Unlike the DataSet constructor, this one checks no arguments and leaves the meal
            // type's ReadOnly state as it is.
            populate(dataRow);
            mealCharges.Populate(dataRow.GetChildRows(dataRelation));
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="element"></param>
        /// <param name="mealTypes"></param>
        public EmployeeMealDefinition(XmlElement element, EmployeeMealTypes mealTypes)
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
            
             // A missing description or mealType attribute gives a null XmlAttribute, and reading
             // .Value on it throws NullReferenceException.
             XmlAttribute descriptionAttribute = element.Attributes["description"];
             description.Value = descriptionAttribute.Value;
           
             XmlAttribute mealTypeAttribute = element.Attributes["mealType"];
             // The code is resolved through the supplied meal types, and whatever ItemByCode
             // returns is stored.
             mealType.Value = mealTypes.ItemByCode(mealTypeAttribute.Value);

             XmlElement xmlMealChargesElement = element["Charges"];
             // The charges take this definition's MealDefinitionID, since no ID is read from the
             // element. A missing Charges child reaches Populate as null, which throws
             // ArgumentNullException.
             mealCharges.Populate(xmlMealChargesElement, MealDefinitionID);
         }

        #region Attribute properties

        /// <summary>
		/// 
		/// </summary>
		public EmployeeMealCharges MealCharges
		{
			get { return mealCharges ; }
		}

       /// <summary>
        /// 
        /// </summary>
        internal override AbstractMealCharges InternalMealCharges
        {
           // The base class gets the same collection that MealCharges exposes, where the summary
           // class returns null.
           get { return mealCharges; }
        }

        #endregion
          
        #region Validation

        /// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public bool Valid()
		{
			// Errors from earlier calls are cleared so the list reflects only this run.
			ValidationErrors.Clear() ;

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
        /// Starts at 0 and is changed only by nextNewID, so the IDs count down from -1.
        /// </summary>
        private static int lastNewID = 0;
        #endregion
    }
}
