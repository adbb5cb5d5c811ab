/*
 * Summary of a fiscal calendar: ID, year, description, number of periods, start and end dates, and
 * three flags read from the data source. A row fills these attributes and becomes the unchanged
 * baseline, and the year is locked once the ID is non-zero. FeesFiscalCalendar derives from this
 * class and overrides the virtual Changed so that its periods are counted. It hides
 * ClearChangeFlags, Valid and UndoChanges, so which version runs depends on the reference type.
 */
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities
{
    public class FeesFiscalCalendarSummary : IIDCodeDescriptionEntity, IIDEntity
    {
        #region initialisation

        private readonly IntegerAttribute fiscalId = new IntegerAttribute(0, 9999, InformationDomainEnum.DomainString);

        /// <summary>
        /// The year is bounded by the years of Cache.DBMinDate and Cache.DBMaxDate, and the two
        /// dates below by those dates themselves.
        /// </summary>
        private readonly IntegerAttribute fiscalYear = new IntegerAttribute(Cache.DBMinDate.Year, Cache.DBMaxDate.Year, InformationDomainEnum.DomainString);
        private readonly StringAttribute fiscalDescription = new StringAttribute(0,32, InformationDomainEnum.DomainString);
        private readonly IntegerAttribute noOfPeriods = new IntegerAttribute(1, 18, InformationDomainEnum.DomainString);
        private readonly DateAttribute startDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.DomainString);
        private readonly DateAttribute endDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.DomainString);
        private readonly BoolAttribute isEndDateEditable = new BoolAttribute(InformationDomainEnum.DomainString);
        private readonly BoolAttribute isDeleteEnabled = new BoolAttribute(InformationDomainEnum.DomainString);
        private readonly BoolAttribute isImported = new BoolAttribute(InformationDomainEnum.DomainString);
       

        public FeesFiscalCalendarSummary()
        {
            initialiseAttributes();
        }

        /// <summary>
        /// Marks year, description and number of periods as required.
        /// </summary>
        public void initialiseAttributes()
        {
            fiscalYear.Required = true;
            fiscalDescription.Required = true;
            noOfPeriods.Required = true;
        }

        /// <summary>
        /// This constructor does not call initialiseAttributes, so summaries loaded from a row do
        /// not mark year, description or period count as required.
        /// </summary>
        public FeesFiscalCalendarSummary(DataRow dataRow)
        {
            Populate(dataRow);

        }

        public void Populate(DataRow dataRow)
        {

            SqlBinding.BindAttribute(dataRow, "fiscal_calendar_id", fiscalId);
            SqlBinding.BindAttribute(dataRow, "year", fiscalYear);
            SqlBinding.BindAttribute(dataRow, "description", fiscalDescription);
            // The "period" column fills the number of periods.
            SqlBinding.BindAttribute(dataRow, "period", noOfPeriods);
            SqlBinding.BindAttribute(dataRow, "start_date", startDate);
            SqlBinding.BindAttribute(dataRow, "end_date", endDate);
            SqlBinding.BindAttribute(dataRow, "isEndDateEditable", isEndDateEditable);
            SqlBinding.BindAttribute(dataRow, "isDeleteEnabled", isDeleteEnabled);
            SqlBinding.BindAttribute(dataRow, "is_imported", isImported);

            // Flags are cleared before the year is locked, so the loaded values are the baseline
            // for Changed and UndoChanges.
            ClearChangeFlags();

            // A non-zero ID marks a saved calendar whose year may no longer be edited. With ID 0
            // the year stays editable, and nothing here unlocks it later.
            if (fiscalId.Value != 0)
            {
                FiscalYearAttribute.ReadOnly = true;
            }
            
      
        }
        #endregion

        #region properties

        public int FiscalId
        {
            get { return fiscalId.Value; }
        }

        /// <summary>
        /// Fiscal year attribute
        /// </summary>
        public int FiscalYear
        {
            get { return fiscalYear.Value; }
        }

        /// <summary>
        /// Fiscal year Description
        /// </summary>
        public string FiscalDescription
        {
            get { return fiscalDescription.Value; }
        }

        /// <summary>
        /// No of Periods
        /// </summary>
        public int NoOfPeriods
        {
            set { noOfPeriods.Value = value; }
            get { return noOfPeriods.Value; }
        }

        /// <summary>
        /// Start Date
        /// </summary>
        public System.DateTime StartDate
        {
            set { startDate.Value = value; }
            get { return startDate.Value; }
        }

        /// <summary>
        /// End Date
        /// </summary>
        public System.DateTime EndDate
        {
            set { endDate.Value = value; }
            get { return endDate.Value; }
        }

        public IntegerAttribute FiscalIdAttribute
        {
            get { return fiscalId; }
        }

        public IntegerAttribute FiscalYearAttribute
        {
            get { return fiscalYear; }
        }
        public StringAttribute FiscalDescriptionAttribute
        {
            get { return fiscalDescription; }
        }
        public IntegerAttribute NoOfPeriodsAttribute
        {
            get { return noOfPeriods; }
        }
        public DateAttribute StartDateAttribute
        {
            get { return startDate; }
        }
        public DateAttribute EndDateAttribute
        {
            get { return endDate; }
        }
        
        public BoolAttribute IsEndDateEditableAttribute
        {
            get { return isEndDateEditable; }
        }
        public BoolAttribute IsDeleteEnabledAttribute
        {
            get { return isDeleteEnabled; }
        }

        public BoolAttribute IsImportedAttribute
        {
            get { return isImported; }
        }

        /// <summary>
        /// FiscalDescription is read-only, so this setter is the way to change the description;
        /// Code also returns it.
        /// </summary>
        public string Description
        {
            get { return FiscalDescription; }
            set { fiscalDescription.Value = value; }
        }

        public string Code
        {
            get { return FiscalDescription; }
        }

        #endregion

        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }
        public override string ToString()
        {
            return fiscalYear.ToString();
        }

        /// <summary>
        /// Virtual so that FeesFiscalCalendar's override, which also checks Periods, runs even
        /// through a base reference.
        /// </summary>
        public virtual bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }

        public bool Valid()
        {
            return AbstractAttribute.Valid(this);
        }
        public void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
        }

        /// <summary>
        /// Setting the ID does not re-run the year lock; only Populate applies it.
        /// </summary>
        public int ID
        {
            get { return fiscalId.Value; }
            set { fiscalId.Value = value; }
        }
    }
}
