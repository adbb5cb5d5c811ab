/*
 * Models one interest rate, with a start date and a rate, as tracked attributes, and
 * FeesInterestRates holds a list of them loaded from data rows. Both constructors run
 * initialiseAttributes. The DataRow one then calls Populate, which binds columns, clears change
 * flags and locks the start date of rows that have an ID. Valid, Changed, ClearChangeFlags and
 * UndoChanges pass the whole object to static AbstractAttribute helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using SYMETRO.Entities;
using AttributeDomains = SYMETRO.Entities.InformationDomainEnum;

namespace SYMETRO.Entities
{
    public class FeesInterestRate : IIDEntity
    {
        /// <summary>
        /// The ID is constructed with 1 and int.MaxValue, and the rate below with 0.00 and 100.00.
        /// </summary>
        private IntegerAttribute interestRateId = new IntegerAttribute(1, int.MaxValue);
        private DateAttribute interestRateStartDate = new DateAttribute();
        private DoubleAttribute interestRate = new DoubleAttribute(0.00, 100.00);
        public ValidationErrors Errors = new ValidationErrors();

        #region Attribute accessors

        public int InterestRateId
        {
            get { return interestRateId.Value; }
            set { interestRateId.Value = value; }
        }

        public DateTime InterestRateStartDate
        {
            get { return interestRateStartDate.Value; }
            set { interestRateStartDate.Value = value; }
        }

        public double InterestRate
        {
            get { return interestRate.Value; }
            set { interestRate.Value = value; }
        }

        #endregion

        #region Attributes Accessors

        public IntegerAttribute InterestRateIdAttribute
        {
            get { return interestRateId; }
        }

        public DateAttribute InterestRateStartDateAttribute
        {
            get { return interestRateStartDate; }
        }

        public DoubleAttribute InterestRateAttribute
        {
            get { return interestRate; }
        }

        #endregion

        #region Constructors

        public FeesInterestRate()
        {
            this.initialiseAttributes();
        }

        public void initialiseAttributes()
        {
            interestRateStartDate.Required = true;
            interestRate.Required = true;
            interestRate.DecimalPlaces = 2;
        }

        /// <summary>
        /// Required flags and decimal places are set for loaded rows as well.
        /// </summary>
        public FeesInterestRate(DataRow dataRow)
        {
            this.initialiseAttributes();
            this.Populate(dataRow);
        }

        public void Populate(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "interest_rate_id", this.InterestRateIdAttribute);
            SqlBinding.BindAttribute(dataRow, "interest_rate", this.InterestRateAttribute);
            SqlBinding.BindAttribute(dataRow, "start_date", this.InterestRateStartDateAttribute);
            // Flags are cleared straight after binding so the values just read do not count as
            // changes. A nonzero interest_rate_id then makes the start date read-only.
            ClearChangeFlags();

            if (this.interestRateId.Value != 0)
                InterestRateStartDateAttribute.ReadOnly = true;
        }

        #endregion

        #region Change Tracking Methods

        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        public bool Valid()
        {
            bool valid = true;
            // The result comes solely from AbstractAttribute.Valid, which is handed this record's
            // Errors.
            valid = AbstractAttribute.Valid(this, this.Errors);
            return valid;
        }

        /// <summary>
        /// If interestRate.Valid() is false, the record reports changed even when no value was
        /// edited.
        /// </summary>
        public bool Changed()
        {
            bool changed = false;
            changed = !interestRate.Valid();
            changed = (changed || AbstractAttribute.Changed(this));
            return changed;
        }

        public void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
        }
        #endregion


        #region IIJDCodeDescriptionEntity
        
        /// <summary>
        /// Read-only text form of the ID, so ID 7 gives "7".
        /// </summary>
        public string Description
        {
            get { return interestRateId.Value.ToString(); }
        }

        public int ID
        {
            get { return interestRateId.Value; }
            set { interestRateId.Value = value; }
        }

        #endregion
    }

    public class FeesInterestRates : ListAttribute
    {
        protected override IList createEmptyList() { return new ArrayList(); }

        public FeesInterestRates()
            : base(AttributeDomains.PersonalInfo)
        {

        }

        public FeesInterestRates(DataRowCollection dataRows)
            : base(AttributeDomains.PersonalInfo)
        {
            Populate(dataRows);
        }

        /// <summary>
        /// Adds one rate per row in row order, each already initialised and with its own flags
        /// cleared. It then clears the list's change flag.
        /// </summary>
        public void Populate(DataRowCollection dataRows)
        {
            foreach(DataRow dataRow in dataRows)
            {
                this.Add(new FeesInterestRate(dataRow));
            }
            base.ClearChangeFlag();
        }

        public void Add(FeesInterestRate instance)
        {
            this.Value.Add(instance);
        }
    }
}
