/*
 * Models one dated charge for a meal definition, as a date range that can be marked as used. Every
 * constructor chains through the parameterless one first, so the date validators and the required
 * flag on charge are always set before data is loaded from a DataRow, copied from another charge
 * or read from an XML element. Once lastUsedDate holds a value, applyBusinessRules makes the
 * charge read-only; it runs after loading and after copying. BuildMealChargeSaveXML emits one save
 * row whose value order must match GetMealChargeSaveXMLColumnNames. The subclass supplies the meal
 * definition ID column name.
 */
using System;
using System.Data;
using System.Xml;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Summary description for AbstractMealCharge.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("StartDate={startDate}, EndDate={endDate}, LastUsedDate={lastUsedDate}, Charge={charge}")]
    public abstract class AbstractMealCharge
        : AbstractUsableDateRange
    {
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        internal abstract string MealDefinitionIDColumnName { get; }
        
        #region Attribute logical names

        /// <summary>
		/// 
		/// </summary>
		protected readonly IntegerAttribute mealDefinitionID = new IntegerAttribute( default(InformationDomainEnum) ) ;

        /// <summary>
		/// 
		/// </summary>
		protected readonly DoubleAttribute charge = new DoubleAttribute(0.00, 999999.99, 2, default(InformationDomainEnum));


		#endregion

        /// <summary>
        /// 
        /// </summary>
        protected AbstractMealCharge()
            : base(InformationDomainEnum.DinnerMoney)
		{
            // Each date must fall inside some academic year; the check runs through
            // Validation.DateInAnyAcademicYear against the attribute.
            startDate.ValidationDelegate = startDate_ValidationDelegate;
			endDate.ValidationDelegate = endDate_ValidationDelegate;
            
			// A charge with no amount fails validation, although its range 0.00 to 999999.99 at
			// two decimal places would accept zero.
			charge.Required = true ;

		}

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dataRow"></param>
        protected AbstractMealCharge(DataRow dataRow)
			: this()
		{
            // populate is the override below, so the base columns are bound first, then the meal
            // definition ID and charge, and then the read-only rule is applied.
            populate(dataRow);
        }

        /// <summary>
        /// 
        /// </summary>
        /// 
        protected AbstractMealCharge(AbstractMealCharge abstractMealCharge)
            : this()
        {
            // The copy takes both the base and the charge-specific attributes from the source.
            Assign(abstractMealCharge);
            // Clearing the flags after copying makes the new object start out unchanged rather
            // than appear edited.
            ClearChangeFlags();
        }
    
        /// <summary>
        /// 
        /// </summary>
        /// <param name="element"></param>
        /// <param name="mealDefinitionID"></param>
        protected AbstractMealCharge(XmlElement element, int mealDefinitionID)
            : this()
        {
            // The meal definition ID comes from the caller and is never read from the element.
            this.mealDefinitionID.Value = mealDefinitionID;

            // The startDate attribute must be present; a missing one gives a null here, and
            // reading its Value throws.
            XmlAttribute startDateAttribute = element.Attributes["startDate"];
			// Parsing uses the exact pattern year-month-day with a four-digit year, for example
			// 2021-03-15; any other layout throws a FormatException.
			startDate.Value = XmlConvert.ToDateTime(startDateAttribute.Value, 
                "yyyy-MM-dd");

            // The endDate attribute is optional.
            XmlAttribute endDateAttribute = element.Attributes["endDate"];
            // When endDate is absent, the end date is left as the constructor set it, giving an
            // open-ended range.
            if (endDateAttribute != null)
            {
                // This uses the same exact date pattern as the start date.
                endDate.Value = XmlConvert.ToDateTime(endDateAttribute.Value,
                    "yyyy-MM-dd");
            }

            // The charge attribute is required, just as startDate is.
            XmlAttribute chargeAttribute = element.Attributes["charge"];
			// XmlConvert parses with invariant formatting, so the decimal separator is always a
			// dot, as in 12.50.
			charge.Value = XmlConvert.ToDouble(chargeAttribute.Value);
       
            // Marking the charge New means BuildMealChargeSaveXML, which skips only Unchanged
            // rows, will include it.
            status = StatusEnum.New;
        }


        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private bool startDate_ValidationDelegate()
        {
            // This is the validator for startDate, wired up in the parameterless constructor.
            return Validation.DateInAnyAcademicYear(startDate);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private bool endDate_ValidationDelegate()
        {
            // This is the validator for endDate, wired up in the parameterless constructor.
            return Validation.DateInAnyAcademicYear(endDate);
        }


		#region Attribute properties

        /// <summary>
		/// 
		/// </summary>
		public DoubleAttribute ChargeAttribute
		{
			get { return charge ; }
        }

		/// <summary>
		/// 
		/// </summary>
		public IntegerAttribute MealDefinitionIDAttribute
		{
			get { return mealDefinitionID ; }
		}

        /// <summary>
		/// 
		/// </summary>
		public int MealDefinitionID
		{
			get { return mealDefinitionID.Value ; }
		}



		/// <summary>
		/// 
		/// </summary>
		public double Charge
		{
			get { return charge.Value ; }
			set { charge.Value = value ; }
		}

		#endregion


		#region Overridden methods

        /// <summary>
		/// 
		/// </summary>
		/// <param name="domain"></param>
		protected override void setInformationDomain( InformationDomainEnum domain )
		{
            // Each attribute that this class adds is moved into the same domain as the base
            // attributes.
            base.setInformationDomain( domain ) ;

            mealDefinitionID.InformationDomain = domain ;

            charge.InformationDomain = domain ;
        }

		/// <summary>
		/// 
		/// </summary>
		/// <param name="dataRow"></param>
		protected override void populate( DataRow dataRow )
		{
			// The base binds its own columns first, which includes lastUsedDate, so the business
			// rule below can see it.
			base.populate ( dataRow ) ;

			// bind the data from the row to the attributes
            SqlBinding.BindAttribute(dataRow, MealDefinitionIDColumnName, mealDefinitionID);
			// The ID column name varies by subclass, but the charge column is always named charge.
			SqlBinding.BindAttribute(dataRow, "charge", charge);

			// after the data has been bound apply business rules
			applyBusinessRules() ;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="usableDateRange"></param>
        public override void AssignTypeSpecific(AbstractUsableDateRange usableDateRange)
        {
            // Null is rejected before the type test.
            if (usableDateRange == null)
            {
                throw new System.ArgumentNullException("usableDateRange");
            }
            else if (!(usableDateRange is AbstractMealCharge))
            {
                // Any other date range type is rejected, because its fields could not be read as a
                // meal charge.
                throw new System.ArgumentException("Argument must be of type AbstractMealCharge.", "usableDateRange");
            }

            // cast to get access to the typespecific attributes of the incoming UsableDateRange
            AbstractMealCharge abstractMealCharge = usableDateRange as AbstractMealCharge;
            
      
            // Duplicate the attribute
            mealDefinitionID.Value = abstractMealCharge.mealDefinitionID.Value;
            // Copying IsNull as well as Value keeps a null source attribute null in the copy.
            mealDefinitionID.IsNull = abstractMealCharge.mealDefinitionID.IsNull;
           
            charge.Value = abstractMealCharge.charge.Value;
            // The null state of the charge is copied the same way.
            charge.IsNull = abstractMealCharge.charge.IsNull;

            // This re-runs the read-only rule after copying. Assign calls base.Assign before this
            // method, so any lastUsedDate copied there is already in place.
            applyBusinessRules();
        }

        /// <summary>
        /// 
        /// </summary>
        public void Assign(AbstractMealCharge that)
        {
            // A null argument is rejected before anything is copied.
            if (that == null)
            {
                throw new System.ArgumentNullException("that");
            }
            
            // The base state is copied first, so the type-specific step and its business rule see
            // the copied dates.
            base.Assign(that);
            AssignTypeSpecific(that);
        }
        
		#endregion

        /// <summary>
        /// 
        /// </summary>
        private void applyBusinessRules()
        {
			// The compound OR only ever sets ReadOnly to true. A charge that has been used stays
			// locked even if lastUsedDate is later cleared, and a lock set elsewhere is never
			// removed here.
			charge.ReadOnly |= ! lastUsedDate.IsNull  ;
        }

		#region Database access

        /// <summary>
        /// 
        /// </summary>
        /// <param name="xmlParameter"></param>
        public void BuildMealChargeSaveXML(DatabaseXMLParameter xmlParameter)
        {
            // Charges that are Unchanged write no row, so the XML holds only new, changed or
            // deleted charges.
            if ( status == StatusEnum.Unchanged ) return ;

            // Make sure that the lastusedDate attribute is populated
            EndDate = EndDate;

            // make sure the order of these parameters matches the order in GetMealChargeSaveXMLColumnNames 
            xmlParameter.AppendData
                (
                    dateRangeID ,
                    (Status != StatusEnum.Deleted) ? mealDefinitionID : null ,
                    (Status != StatusEnum.Deleted) ? startDate : null ,
                    (Status != StatusEnum.Deleted) ? endDate : null ,
                    (Status != StatusEnum.Deleted) ? charge : null ,
                    // Always update last so that if there is a constraint violation the transaction is rolled back
                    // before the status is set to unchanged
					(byte) Status
                );
        }

		/// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
		public static string[] GetMealChargeSaveXMLColumnNames(string mealChargeIDColumnName, string mealDefinitionIDColumnName)
        {
            // The order here must match the AppendData order: ID, meal definition, start, end,
            // charge, status. A deleted row sends null for the four middle columns.
            string[] columnsNames = { mealChargeIDColumnName,
                                      mealDefinitionIDColumnName,
                                      "start_date",
                                      "end_date",
                                      "charge",
                                      "status"
                                  };
            // A new array is built on each call from the two column names the caller passes in.
            return columnsNames;
        }
        #endregion
    }
}
