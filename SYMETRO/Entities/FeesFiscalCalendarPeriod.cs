/*
 * One period of a fiscal calendar: record ID, calendar ID, period number, start and end dates,
 * active flag and year description. Periods created as new get a negative temporary ID from a
 * counter shared by every instance. Loading from a row binds the columns and then clears change
 * flags, so only later edits count as changes. GenerateXML and GetXMLColumnNames pair six values
 * with six names by position. Attributes() exposes period, start date and active to
 * EntityDataSetMapper.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
    public class FeesFiscalCalendarPeriod : EntityDataSetMapper.IGetAttributes, IIDEntity, IIDCodeDescriptionEntity
    {
        #region New ID generation
        /// <summary>
        /// Starts at zero and is shared by all instances, so temporary IDs stay distinct across
        /// every period created in the process.
        /// </summary>
        private static int lastNewID;

        private static int nextNewID
        {
            // Pre-decrement hands out -1 on the first call, then -2, -3 and so on.
            get { return --lastNewID; }
        }

        static FeesFiscalCalendarPeriod()
        {
        }
        #endregion

        #region initialisation

        /// <summary>
        /// The bounds cover the whole int range, so the negative temporary IDs fit.
        /// </summary>
        private readonly IntegerAttribute id = new IntegerAttribute(Int32.MinValue, Int32.MaxValue, InformationDomainEnum.DomainString);
        private readonly IntegerAttribute fiscalCalendarId = new IntegerAttribute(1, 9999, InformationDomainEnum.DomainString);
        private readonly IntegerAttribute period = new IntegerAttribute(0, 16, InformationDomainEnum.DomainString);
        private readonly DateAttribute startDate = new DateAttribute(InformationDomainEnum.DomainString);
        private readonly BoolAttribute active = new BoolAttribute(InformationDomainEnum.DomainString);
        private readonly StringAttribute fiscalYearDescription = new StringAttribute(0,100,InformationDomainEnum.DomainString); 
        private readonly DateAttribute endDate = new DateAttribute(InformationDomainEnum.DomainString);

        public FeesFiscalCalendarPeriod()
        {
            
            initialiseAttributes();
        }
        /// <summary>
        /// Period is read-only and active and start date are required. Active starts false, and the
        /// description and failure text supply the start date's validation message.
        /// </summary>
        public void initialiseAttributes()
        {
            period.ReadOnly = true;
            active.Required = true;
            startDate.Required = true;
            ActiveAttribute.Value = false;
            startDate.Description = "Start Date";
            startDate.ValidationFailureDescription = "Start Date is required";
        }

        /// <summary>
        /// With addNew false the ID keeps its default value; only true assigns a temporary negative
        /// ID.
        /// </summary>
        public FeesFiscalCalendarPeriod(bool addNew) : this()
        {
            if (addNew)
            {
                id.Value = nextNewID;
            }
        }

        /// <summary>
        /// this() runs initialiseAttributes first, so Populate then overwrites the default active =
        /// false with the row's value.
        /// </summary>
        public FeesFiscalCalendarPeriod(DataRow dataRow) : this()
        {
            Populate(dataRow);
        }

        public void Populate(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "fiscal_calendar_period_id", id);
            SqlBinding.BindAttribute(dataRow, "fiscal_calendar_id", fiscalCalendarId);
            SqlBinding.BindAttribute(dataRow, "period", period);
            SqlBinding.BindAttribute(dataRow, "start_date", startDate);
            SqlBinding.BindAttribute(dataRow, "active", active);
            SqlBinding.BindAttribute(dataRow, "End_Date", endDate);
            SqlBinding.BindAttribute(dataRow, "year", fiscalYearDescription);

            // Clearing after binding makes the loaded row the baseline, so Changed reports only
            // edits made later.
            ClearChangeFlags();
        }
        #endregion

        #region properties

        public int Id { get { return id.Value; } }

        public int FiscalCalendarId { get { return fiscalCalendarId.Value; } }

        public int Period { get { return period.Value; } }
        /// <summary>
        /// publically available value of attribute startDate
        /// </summary>
        public System.DateTime StartDate
        {
            set { startDate.Value = value; }
            get { return startDate.Value; }
        }
        public System.DateTime EndDate
        {
            get { return endDate.Value; }
            set { endDate.Value = value; }
        }
        public bool Active
        {
            get { return active.Value; }
            set { active.Value = value; }
        }
        public string FiscalYearDescription
        {
            get { return fiscalYearDescription.Value; }
            set { fiscalYearDescription.Value = value; }
        }

        public IntegerAttribute IdAttribute
        {
            get { return id; }
        }

        public IntegerAttribute FiscalCalendarIdAttribute
        {
            get { return fiscalCalendarId; }
        }

        public IntegerAttribute PeriodAttribute
        {
            get { return period; }
        }

        public DateAttribute StartDateAttribute
        {
            get { return startDate; }
        }

        public DateAttribute EndDateAttribute
        {
            get { return endDate; }
        }

        public BoolAttribute ActiveAttribute
        {
            get { return active; }
        }
       
        #endregion

        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        public bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }

        public void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
        }

        public bool Valid(ValidationErrors errors)
        {
            return AbstractAttribute.Valid(this, errors);
        }

        /// <summary>
        /// This public Description is the start date attribute's text. Through
        /// IIDCodeDescriptionEntity the explicit member below returns the period number instead, so
        /// the result depends on the reference type.
        /// </summary>
        public string Description
        {
            get { return startDate.ToString(); }
        }

        public int ID
        {
            get { return id.Value; }
            set { id.Value = value; }
        }

        #region Save XML
        /// <summary>
        /// Values match GetXMLColumnNames by position: ID, calendar ID, period, start date, active
        /// as the string "1" or "0", then the year description. The end date is not written.
        /// </summary>
        public void GenerateXML(DatabaseXMLParameter xmlParameter)
        {
            xmlParameter.AppendData(IdAttribute,
                                    FiscalCalendarIdAttribute,
                                    PeriodAttribute,
                                    StartDateAttribute,
                                    Active ? "1" : "0",
                                    fiscalYearDescription
                                    
                );
        }

        public static string[] GetXMLColumnNames()

        {
            return new[]
                       {
                           
                           "fiscal_calender_period_id",
                           "fiscal_calender_id",
                           "period",
                           "start_date",
                           "active",
                           "fiscalYearDescription"              
                           
                       };

        }
        #endregion


        #region EntityDataMapper.IGetAttributes Members

        /// <summary>
        /// Only period, start date and active are returned, so the mapper sees these three
        /// attributes.
        /// </summary>
        public AbstractAttribute[] Attributes()
        {
            return new AbstractAttribute[] { PeriodAttribute, StartDateAttribute, ActiveAttribute};
        }
        #endregion


        /// <summary>
        /// Callers going through the interface see the period number, and any value assigned is
        /// discarded.
        /// </summary>
        string IIDCodeDescriptionEntity.Description
        {
            get
            {
                return period.ToString();
            }
            set
            {
            }
        }

        /// <summary>
        /// Code and ToString also give the period number.
        /// </summary>
        public string Code
        {
            get
            {
                return period.ToString();
            }
        }

        public override string ToString()
        {
            return period.ToString();
        }

    }
}
