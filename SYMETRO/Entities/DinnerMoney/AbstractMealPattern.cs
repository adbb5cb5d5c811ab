using System;
using System.Data;
namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// Represents a multi-day meal pattern containing optional <see cref="SYMETRO.Entities.AbstractAttribute.Description"/>,
	/// <see cref="StartDate"/>, an <see cref="EndDate"/>, a <see cref="DateRangeID"/>, a <see cref="LastUsedDate"/>, and 7 day-of-week
	/// meal types.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("StartDate={startDate}, EndDate={endDate}, LastUsedDate={lastUsedDate}, Sun={sundayMealType}, Mon={mondayMealType}, Tue={tuesdayMealType}, Wed={wednesdayMealType}, Thu={thursdayMealType}, Fri={fridayMealType}, Sat={saturdayMealType}")]
	public abstract class AbstractMealPattern: AbstractUsableDateRange
	{
		#region Fields (2)
		/// <summary>
		/// Read-only state of the dates as set at construction, restored by undoLastUsedDate when
		/// the range proves unused.
		/// </summary>
		private bool startDateReadOnly;
		private bool endDateReadOnly;
		#endregion Fields

		#region Properties (9) 

		/// <summary>
		/// Gets the underlying <see cref="EntityAttribute"/> representing the <see cref="AbstractMealPattern.SundayMealType"/>.
		/// </summary>
		/// <returns></returns>
		public EntityAttribute SundayMealTypeAttribute
		{
			get { return sundayMealType; }
		}

		/// <summary>
		/// Gets the underlying <see cref="EntityAttribute"/> representing the <see cref="AbstractMealPattern.MondayMealType"/>.
		/// </summary>
		/// <returns></returns>
		public EntityAttribute MondayMealTypeAttribute
		{
			get { return mondayMealType; }
		}

		/// <summary>
		/// Gets the underlying <see cref="EntityAttribute"/> representing the <see cref="AbstractMealPattern.TuesdayMealType"/>.
		/// </summary>
		/// <returns></returns>
		public EntityAttribute TuesdayMealTypeAttribute
		{
			get { return tuesdayMealType; }
		}

		/// <summary>
		/// Gets the underlying <see cref="EntityAttribute"/> representing the <see cref="AbstractMealPattern.WednesdayMealType"/>.
		/// </summary>
		/// <returns></returns>
		public EntityAttribute WednesdayMealTypeAttribute
		{
			get { return wednesdayMealType; }
		}

		/// <summary>
		/// Gets the underlying <see cref="EntityAttribute"/> representing the <see cref="AbstractMealPattern.ThursdayMealType"/>.
		/// </summary>
		/// <returns></returns>
		public EntityAttribute ThursdayMealTypeAttribute
		{
			get { return thursdayMealType; }
		}

		/// <summary>
		/// Gets the underlying <see cref="EntityAttribute"/> representing the <see cref="AbstractMealPattern.FridayMealType"/>.
		/// </summary>
		/// <returns></returns>
		public EntityAttribute FridayMealTypeAttribute
		{
			get { return fridayMealType; }
		}

		/// <summary>
		/// Gets the underlying <see cref="EntityAttribute"/> representing the <see cref="AbstractMealPattern.SaturdayMealType"/>.
		/// </summary>
		/// <returns></returns>
		public EntityAttribute SaturdayMealTypeAttribute
		{
			get { return saturdayMealType; }
		}
		#endregion Properties 

		#region Constructors (2)
		/// <summary>
		/// End date lower bound used when there is no last used date.
		/// </summary>
		private DateTime parentMinValue = DateTime.MinValue;
		/// <summary>
		/// Initialises a new instance of the <see cref="AbstractMealPattern"/> class with
		/// the given information domain.
		/// </summary>
		/// <param name="domain">The domain data according to the current user's permissions.</param>
		protected AbstractMealPattern(InformationDomainEnum domain)
			: base(domain)
		{
			//A meal type is required on each day of the week that a meal is available
			sundayMealType.Required = Cache.DoWMealAvailable(DayOfWeekEnum.Sunday);
			// A day gets a required meal type only when a meal is served on that weekday.
			mondayMealType.Required = Cache.DoWMealAvailable(DayOfWeekEnum.Monday);
			tuesdayMealType.Required = Cache.DoWMealAvailable(DayOfWeekEnum.Tuesday);
			wednesdayMealType.Required = Cache.DoWMealAvailable(DayOfWeekEnum.Wednesday);
			thursdayMealType.Required = Cache.DoWMealAvailable(DayOfWeekEnum.Thursday);
			fridayMealType.Required = Cache.DoWMealAvailable(DayOfWeekEnum.Friday);
			saturdayMealType.Required = Cache.DoWMealAvailable(DayOfWeekEnum.Saturday);

			// One delegate instance is shared by all seven days, so each day offers the same meal
			// types.
			AbstractCollectionReference getMealTypesDelegate = this.getMealTypesDelegate;
			sundayMealType.ValidValuesDelegate = getMealTypesDelegate;
			mondayMealType.ValidValuesDelegate = getMealTypesDelegate;
			tuesdayMealType.ValidValuesDelegate = getMealTypesDelegate;
			wednesdayMealType.ValidValuesDelegate = getMealTypesDelegate;
			thursdayMealType.ValidValuesDelegate = getMealTypesDelegate;
			fridayMealType.ValidValuesDelegate = getMealTypesDelegate;
			saturdayMealType.ValidValuesDelegate = getMealTypesDelegate;

			sundayMealType.Description = "Sunday Meal Type";
			mondayMealType.Description = "Monday Meal Type";
			tuesdayMealType.Description = "Tuesday Meal Type";
			wednesdayMealType.Description = "Wednesday Meal Type";
			thursdayMealType.Description = "Thursday Meal Type";
			fridayMealType.Description = "Friday Meal Type";
			saturdayMealType.Description = "Saturday Meal Type";

			// Captured after base construction and before any populate, so it holds the
			// unused-range state.
			startDateReadOnly = startDate.ReadOnly;
			endDateReadOnly = endDate.ReadOnly;
		}
		protected AbstractMealPattern(
            DataRow dataRow, InformationDomainEnum domain)
			: this(domain)
		{
			populate(dataRow);
		}
        #endregion Constructors

        protected abstract AbstractCollectionReference getMealTypesDelegate { get; }
        protected abstract IIDCodeDescriptionEntity getDefaultMealType { get; }

        #region Fields (9)

        /// <summary>
        /// The meal type for the particular day of the week.
        /// </summary>
        protected readonly EntityAttribute sundayMealType
            = new EntityAttribute();
        /// <summary>
        /// The meal type for the particular day of the week.
        /// </summary>
        protected readonly EntityAttribute mondayMealType
            = new EntityAttribute();
        /// <summary>
        /// The meal type for the particular day of the week.
        /// </summary>
        protected readonly EntityAttribute tuesdayMealType
            = new EntityAttribute();
        /// <summary>
        /// The meal type for the particular day of the week.
        /// </summary>
        protected readonly EntityAttribute wednesdayMealType
            = new EntityAttribute();
        /// <summary>
        /// The meal type for the particular day of the week.
        /// </summary>
        protected readonly EntityAttribute thursdayMealType
            = new EntityAttribute();
        /// <summary>
        /// The meal type for the particular day of the week.
        /// </summary>
        protected readonly EntityAttribute fridayMealType
            = new EntityAttribute();
        /// <summary>
        /// The meal type for the particular day of the week.
        /// </summary>
        protected readonly EntityAttribute saturdayMealType
            = new EntityAttribute();
        #endregion Fields

        #region Methods (7)
        /// <summary>
        /// Validate the date range, checking required fields and other business rules.
        /// </summary>
        /// <returns></returns>
        public override bool Valid()
        {
            string selectAMealTypeError = Entities.Cache.UserInterfaceLabel(
                "Meal Type must be chosen for at least one day.");
            // The base result is not used directly; the error count after both checks decides
            // validity.
            base.Valid();
            // Each day may be optional, but at least one day must have a meal type.
            if (sundayMealType.IsNull
                && mondayMealType.IsNull
                && tuesdayMealType.IsNull
                && wednesdayMealType.IsNull
                && thursdayMealType.IsNull
                && fridayMealType.IsNull
                && saturdayMealType.IsNull)
            {
                ValidationErrors.Add(new ValidationError(selectAMealTypeError, "", null));
            }
            return ValidationErrors.Count == 0;
        }

        /// <summary>
        /// Spreads the domain to the seven day attributes after the date attributes.
        /// </summary>
        protected override void setInformationDomain(
            InformationDomainEnum domain)
        {
            base.setInformationDomain(domain);
            sundayMealType.InformationDomain = domain;
            mondayMealType.InformationDomain = domain;
            tuesdayMealType.InformationDomain = domain;
            wednesdayMealType.InformationDomain = domain;
            thursdayMealType.InformationDomain = domain;
            fridayMealType.InformationDomain = domain;
            saturdayMealType.InformationDomain = domain;
        }

        /// <summary>
        /// Populates the class from a database data row.
        /// </summary>
        /// <param name="dataRow">A row of data from a database table.</param>
        protected override void populate(DataRow dataRow)
        {
            base.populate(dataRow);

            SqlBinding.BindAttribute(dataRow, "sunday_meal_type_id", sundayMealType);
            SqlBinding.BindAttribute(dataRow, "monday_meal_type_id", mondayMealType);
            SqlBinding.BindAttribute(dataRow, "tuesday_meal_type_id", tuesdayMealType);
            SqlBinding.BindAttribute(dataRow, "wednesday_meal_type_id", wednesdayMealType);
            SqlBinding.BindAttribute(dataRow, "thursday_meal_type_id", thursdayMealType);
            SqlBinding.BindAttribute(dataRow, "friday_meal_type_id", fridayMealType);
            SqlBinding.BindAttribute(dataRow, "saturday_meal_type_id", saturdayMealType);
        }

        /// <summary>
        /// Assigns this date range to the values of the given date range.
        /// </summary>
        /// <param name="usableDateRange">The object to assign from.</param>
        public override void AssignTypeSpecific(AbstractUsableDateRange usableDateRange)
        {
            if (usableDateRange == null)
                throw new ArgumentNullException("usableDateRange");
            // Both objects must be meal patterns so their day attributes line up.
            if (!(usableDateRange is AbstractMealPattern))
                throw new ArgumentException(
                    "Argument must be of type AbstractMealPattern.",
                    "usableDateRange");
            AbstractMealPattern mealPattern = (AbstractMealPattern)usableDateRange;
            EntityAttribute[] ourMealTypesAttributes = new EntityAttribute[]
            {
                sundayMealType,
                mondayMealType,
                tuesdayMealType,
                wednesdayMealType,
                thursdayMealType,
                fridayMealType,
                saturdayMealType
            };
            EntityAttribute[] theirMealTypesAttributes = new EntityAttribute[]
            {
                mealPattern.sundayMealType,
                mealPattern.mondayMealType,
                mealPattern.tuesdayMealType,
                mealPattern.wednesdayMealType,
                mealPattern.thursdayMealType,
                mealPattern.fridayMealType,
                mealPattern.saturdayMealType
            };
            // Both arrays list Sunday to Saturday in the same order, so index i pairs the same
            // weekday.
            for (int i = 0; i < theirMealTypesAttributes.Length; i++)
            {
                ourMealTypesAttributes[i].Value = theirMealTypesAttributes[i].Value;
                ourMealTypesAttributes[i].IsNull = theirMealTypesAttributes[i].IsNull;
            }
        }

        /// <summary>
        /// Assign default Meal Type to all weekdays.
        /// </summary>
        public void AssignTypeDefaults()
        {
            IIDCodeDescriptionEntity mealType = getDefaultMealType;
            EntityAttribute[] mealTypes = new EntityAttribute[]
            {
                sundayMealType,
                mondayMealType,
                tuesdayMealType,
                wednesdayMealType,
                thursdayMealType,
                fridayMealType,
                saturdayMealType
            };
            for (int i = 0; i < mealTypes.Length; i++)
            {
                // Days without a meal service are set to null, so only required days get the
                // default.
                mealTypes[i].Value
                    = mealTypes[i].Required ? mealType : null;
            }
        }
        /// <summary>
        /// Assigns this date range to the values of the given date range.
        /// </summary>
        /// <param name="that">The object to assign from.</param>
        public void Assign(AbstractMealPattern that)
        {
            if (that == null)
                throw new ArgumentNullException("that");
            // Dates, ID and status are copied first; the weekday meal types follow.
            base.Assign(that);
            AssignTypeSpecific(that);
        }

        private void undoLastUsedDate(DateTime maxValue)
        {
            lastUsedDate.UndoChanges();
            // An unused range gets back its original start date limits and edit state.
            if (lastUsedDate.IsNull)
            {
                startDate.MaxValue = maxValue;
                startDate.ReadOnly = startDateReadOnly;
                endDate.MinValue = parentMinValue.Date;
            }
            else
            {
                // A used range keeps its end date no earlier than the last used day and its start
                // date fixed.
                endDate.MinValue = lastUsedDate.Value.Date;
                startDate.ReadOnly = true;
            }
        }

        /// <summary>
        /// Build xml representing the data for save
        /// </summary>
        /// <param name="xmlParameter">The XML parameter to append the data to.</param>
        public void BuildMealPatternSaveXml(DatabaseXMLParameter xmlParameter)
        {
            // Unchanged ranges add no row to the save XML.
            if (status == StatusEnum.Unchanged)
                return;
            //Reassign the end date before saving
            EndDate = EndDate;
			// Values must match GetMealPatternXmlColumnNames in order; a deleted range sends only
			// its ID and status, with nulls between.
			xmlParameter.AppendData(new object[]{
				dateRangeID, 
                Status != StatusEnum.Deleted ? startDate : null, // new start date
                Status != StatusEnum.Deleted ? endDate : null, // new end date
				Status != StatusEnum.Deleted ? sundayMealType : null,
				Status != StatusEnum.Deleted ? mondayMealType : null,
				Status != StatusEnum.Deleted ? tuesdayMealType : null,
				Status != StatusEnum.Deleted ? wednesdayMealType : null,
				Status != StatusEnum.Deleted ? thursdayMealType : null,
				Status != StatusEnum.Deleted ? fridayMealType : null,
				Status != StatusEnum.Deleted ? saturdayMealType : null,
                (byte) status});
            return;
        }

        /// <summary>
        /// Returns an array of the XML element names.
        /// </summary>
        /// <returns>An array of XML element names ordered by the columns for the database table.</returns>
        /// <remarks>Use of this method could change and should only be used in by BuildSaveXML.</remarks>
        public static string[] GetMealPatternXmlColumnNames(
            string mealPatternIDColumnName)
        {
            // Order must match the values appended in BuildMealPatternSaveXml, eleven columns in
            // all.
            string[] names = new string[]
            {
                mealPatternIDColumnName,
                "start_date",
                "end_date",
                "sunday_meal_type_id", 
                "monday_meal_type_id",
                "tuesday_meal_type_id",
                "wednesday_meal_type_id", 
                "thursday_meal_type_id",
                "friday_meal_type_id",
                "saturday_meal_type_id",
                "status" 
            };
			return names;
        }
		#endregion Methods
	}
}
