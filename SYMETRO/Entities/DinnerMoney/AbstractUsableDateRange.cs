using System;
using System.Collections.Generic;
using System.Data;
namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// Represents a date range containing optional <see cref="SYMETRO.Entities.AbstractAttribute.Description"/>,
	/// <see cref="StartDate"/>, an <see cref="EndDate"/>, a <see cref="DateRangeID"/> and a <see cref="LastUsedDate"/>. At most one
	/// date range (is current) will have its end date <see cref="AbstractAttribute.IsNull"/> and it must be the one with the latest
	/// <see cref="StartDate"/>.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("StartDate={startDate}, EndDate={endDate}, LastUsedDate={lastUsedDate}")]
	public abstract class AbstractUsableDateRange: DateRange, IValidateable
	{
		#region Fields (5) 

		/// <summary>
		/// List of validation errors after calling <see cref="Valid"/> which were not associated with
		/// any <see cref="AbstractAttribute"/>. Valid must be called before checking for validation errors.
		/// </summary>
		public ValidationErrors ValidationErrors = new ValidationErrors();
		/// <summary>
		/// Contains all the related date attributes.
		/// </summary>
		private AttributesCollection dateAttributes = new AttributesCollection();
		/// <summary>
		/// The ID of the date range.
		/// </summary>
		protected readonly IntegerAttribute dateRangeID = new IntegerAttribute();
		/// <summary>
		/// Date and time that the date range was last used.
		/// </summary>
		protected readonly DateAttribute lastUsedDate
			= new DateAttribute(Entities.Cache.DBMinDate, Entities.Cache.DBMaxDate);
		/// <summary>
		/// Tracks whether the range is new, changed or deleted; save XML is skipped while it is
		/// Unchanged, and populate and UndoChanges reset it.
		/// </summary>
		protected StatusEnum status = StatusEnum.Unchanged;
		/// <summary>
		/// Used to track new (unsaved) date ranges.
		/// </summary>
		private static int lastNewID = 0;
		#endregion Fields 

		#region Constructors (1) 

		/// <summary>
		/// Initialises a new instance of the <see cref="AbstractUsableDateRange"/> class.
		/// </summary>
		/// <param name="domain"></param>
		protected AbstractUsableDateRange(InformationDomainEnum domain)
			: base(domain)
		{
			// The last used date is set from the database only and cannot be edited through the
			// attribute.
			lastUsedDate.ReadOnly = true;
			lastUsedDate.Description = Entities.Cache.UserInterfaceLabel("Last Used Date");
			// Only these three dates are checked by DatesValid, which runs without their
			// validation delegates.
			dateAttributes.Add(startDate);
			dateAttributes.Add(endDate);
			dateAttributes.Add(lastUsedDate);
			// New unsaved ranges get negative IDs (-1, -2, ...), so they cannot collide with
			// positive database IDs until saved.
			dateRangeID.Value = nextNewID;
		}

		#endregion Constructors 

		#region Properties (9) 

		/// <summary>
		/// Gets the underlying <see cref="IntegerAttribute"/> representing the <see cref="DateRangeID"/>.
		/// </summary>
		/// <returns></returns>
        public IntegerAttribute DateRangeIDAttribute
        {
            get { return dateRangeID; }
        }
		/// <summary>
		/// Gets the underlying <see cref="DateAttribute"/> representing the <see cref="AbstractUsableDateRange.LastUsedDate"/>.
		/// </summary>
		/// <returns></returns>
		public DateAttribute LastUsedDateAttribute
		{
			get { return lastUsedDate; }
		}

		/// <summary>
		/// Gets the database generated unique ID for the date range.
		/// </summary>
		/// <returns></returns>
		public int DateRangeID
		{
			get { return dateRangeID.Value; }
		}

		/// <summary>
		/// Gets the date and time that the date range was last used, or <see cref="DateRange.DBMaxDate"/> if its not been used.
		/// </summary>
		/// <returns></returns>
		public DateTime LastUsedDate
		{
			get
			{
				if (!lastUsedDate.IsNull)
					return lastUsedDate.Value;
                return DateRange.DBMaxDate;
            }
		}

		/// <summary>
		/// Indicates whether the date range has been used.
		/// </summary>
		/// <value><lang cref="true"/> if the date range has been used; otherwise <c>false</c>.</value>
		public bool IsUsed
		{
			get { return !lastUsedDate.IsNull; }
		}

		public StatusEnum Status
		{
			get { return status; }
			set { status = value; }
		}

		#endregion Properties 

		#region Methods (21) 

		// Protected Methods (7) 

		protected override void setInformationDomain(
            InformationDomainEnum domain)
		{
			// Call the base first so the start and end dates get the domain too; then the ID and
			// last used date follow.
			base.setInformationDomain(domain);
			dateRangeID.InformationDomain = domain;
			lastUsedDate.InformationDomain = domain;
		}

		/// <summary>
		/// Populates the class from a database data row.
		/// </summary>
		/// <param name="dataRow">A row of data from a database table.</param>
		protected override void populate(DataRow dataRow)
		{
			base.populate(dataRow);

			// The ID column name comes from the derived class, so each range type binds its own
			// key column.
			SqlBinding.BindAttribute(dataRow, DateRangeIDColumnName, dateRangeID);
			SqlBinding.BindAttribute(dataRow, "last_used_date", lastUsedDate);
			// Once a range has been used, its end date may not be earlier than the day it was last
			// used.
			if (!lastUsedDate.IsNull)
				endDate.MinValue = lastUsedDate.Value.Date; // Date so it resets the effective start data.
			// The |= keeps the start date read-only if it already was, even when the range is
			// unused.
			startDate.ReadOnly |= !lastUsedDate.IsNull; // Prevent changing the start date once the date range has been used.
			// A freshly loaded row has no pending changes to save.
			status = StatusEnum.Unchanged;
		}

		/// <summary>
		/// Assigns this date range to the given date range.
		/// </summary>
		/// <param name="that">The date range to assign from.</param>
		public void Assign(AbstractUsableDateRange that)
		{
			if (that == null)
				throw new ArgumentNullException("that");
			// Value and IsNull are copied separately because the attribute holds both; copying
			// only Value would lose a null.
			startDate.Value = that.startDate.Value;
			startDate.IsNull = that.startDate.IsNull;
			startDate.ReadOnly = that.startDate.ReadOnly;
			startDate.MinValue = that.startDate.MinValue;
			startDate.MaxValue = that.startDate.MaxValue;
			endDate.Value = that.endDate.Value;
			endDate.IsNull = that.endDate.IsNull;
			endDate.ReadOnly = that.endDate.ReadOnly;
			endDate.MinValue = that.endDate.MinValue;
			endDate.MaxValue = that.endDate.MaxValue;
			endDate.Required = that.endDate.Required;
			dateRangeID.Value = that.dateRangeID.Value;
			dateRangeID.IsNull = that.dateRangeID.IsNull;
			lastUsedDate.Value = that.lastUsedDate.Value;
			lastUsedDate.IsNull = that.lastUsedDate.IsNull;
			// Status is copied too, so the copy is saved the same way as the source.
			status = that.status;
		}

        /// <summary>
        /// Get the displayname for the attribute.  Uses the Description property of the attribute if its
        /// assigned, otherwise obtains the name from the attribute's owning object.
        /// </summary>
        /// <param name="attribute">The date attribute that needs to be named.</param>
        /// <param name="owner">The class that owns the attribute.</param>
        /// <returns>The name/description that is appropriate for the attribute.
        /// </returns>
        private string attributeDisplayName(AbstractAttribute attribute, object owner)
        {
            // An empty Description falls back to the attribute's name on its owner.
            if (attribute.Description.Length > 0)
                return attribute.Description;
            else
            {
                AttributesCollection attributes = new AttributesCollection(owner);
                return attributes.GetName(attribute);
            }
        }

        /// <summary>
        /// Validates that the end date is after both the start date and the last used date.
        /// </summary>
        private void validCommon()
        {
            string dateRangeErrorTemplate 
                = Entities.Cache.UserInterfaceLabel("{0} must be after {1}.");
            // Both checks use <=, so an end date equal to the start or last used date is an error
            // too.
            if (!startDate.IsNull && !endDate.IsNull && endDate.Value <= startDate.Value)
            {
                string error = String.Format(
                    dateRangeErrorTemplate,
                    attributeDisplayName(endDate, this),
                    attributeDisplayName(startDate, this));
                ValidationErrors.Add(new ValidationError(error, "", null));
            }

            if (!lastUsedDate.IsNull && !endDate.IsNull && endDate.Value <= lastUsedDate.Value)
            {
                string error = String.Format(
                    dateRangeErrorTemplate,
                    attributeDisplayName(endDate, this),
                    attributeDisplayName(lastUsedDate, this));
                ValidationErrors.Add(new ValidationError(error, "", null));
            }
        }

		/// <summary>
		/// Validates the dates for the attributes.
		/// </summary>
		/// <returns></returns>
        internal bool DatesValid()
        {
            // Errors from an earlier call are cleared first so the count reflects only this check.
            ValidationErrors.Clear();
            //Temporarily disable the validation delegates of the date attributes
            AttributesCollection attributes = dateAttributes;
            Dictionary<DateAttribute, Valid> tempValidationDelegates
                = new Dictionary<DateAttribute, Valid>(attributes.Count);
            // Custom validation delegates are detached so only the built-in date checks run; they
            // are put back in finally even if validation throws.
            foreach (DateAttribute dateAttribute in attributes)
            {
                tempValidationDelegates.Add
                    (dateAttribute, dateAttribute.ValidationDelegate);
                dateAttribute.ValidationDelegate = null;
            }
            try
            {
                dateAttributes.Valid(this.ValidationErrors);
            }
            finally
            {
                // Re-enable validation delegates
                foreach (DateAttribute dateAttribute in attributes)
                {
                    dateAttribute.ValidationDelegate 
                        = tempValidationDelegates[dateAttribute];
                }
            }
            // The ordering rules run after the attribute checks and add to the same error list.
            validCommon();
            return ValidationErrors.Count == 0;
        }

		/// <summary>
		/// The derived class must override this method, not calling the base.Valid() and
		/// implementing its own validation for the derived class details.
		/// </summary>
		/// <returns></returns>
		public virtual bool Valid()
		{
			// Unlike DatesValid, this checks all attributes of the object, including their
			// delegates.
			ValidationErrors.Clear();
			AbstractAttribute.Valid(
                this, this.ValidationErrors);
			validCommon();
			return (ValidationErrors.Count == 0);
		}

		/// <summary>
		/// Indicates whether any of the <see cref="AbstractAttribute"/>s have changes.
		/// </summary>
		/// <returns><lang cref="true"/> if any of the <see cref="AbstractAttribute"/>s have changes; otherwise <c>false</c>.</returns>
		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		/// <summary>
		/// Clears any changes.
		/// </summary>
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>
		/// Undoes any changes made to the data.
		/// </summary>
		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
			// Undoing the attributes also puts the range back to Unchanged, so it will not be
			// saved.
			status = StatusEnum.Unchanged;
		}

		internal abstract AbstractUsableDateRange NewInstance();
		public abstract void AssignTypeSpecific(
            AbstractUsableDateRange that);
		internal abstract string DateRangeIDColumnName { get; }
		/// <summary>
		/// Each read decrements the shared counter: first call gives -1, the next -2. It is static
		/// and not thread-safe.
		/// </summary>
		private static int nextNewID { get { return --lastNewID; } }
		#endregion Methods 
	}
}
