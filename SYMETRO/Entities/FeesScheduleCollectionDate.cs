/*
 * Represents one collection date of an instalment schedule: the schedule id, its own date id, a
 * start date, a description and a save status. A date is either created new or loaded from a
 * database row. A new date gets a negative temporary id from a static counter and the status New.
 * A loaded date keeps the status Unchanged. In both cases its change flags end up cleared. For
 * saving, GenerateXML appends the date id, schedule id, start date and status to a
 * DatabaseXMLParameter. GetSaveXMLColumnNames lists the matching column names in the same order,
 * so a list can add many dates to one parameter before producing the XML.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// This class holds Schedule Collecton date attributes.
	/// </summary>
	public class FeesScheduleCollectionDate : EntityDataSetMapper.IGetAttributes
	{
		#region Attributes
		private IntegerAttribute instalmentScheduleId = new IntegerAttribute(0, 999999, InformationDomainEnum.Write);
		protected StringAttribute description = new StringAttribute(0, 100, InformationDomainEnum.Write);		
		private IntegerAttribute instalmentDateId = new IntegerAttribute(0, 999999, InformationDomainEnum.Write);
		protected DateAttribute startDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Write);		
		/// <summary>
		/// A plain enum rather than an attribute. It defaults to Unchanged for rows loaded from the
		/// database and is written into the save XML as its integer value.
		/// </summary>
		FeesEntityStatusEnum status = FeesEntityStatusEnum.Unchanged;
		#endregion
		
		#region Constructors

		//Added for creating a default date for the new date
		public FeesScheduleCollectionDate()
		{
            // Each read of NextNewDateID lowers the shared counter, so the first three new dates
            // get -1, -2 and -3, and each unsaved date has a distinct id below zero.
            this.instalmentDateId.Value = NextNewDateID;
            this.Status = FeesEntityStatusEnum.New;
            setDescriptions();
			// Cleared last, so the id just assigned does not count as a change.
			ClearChangeFlags();
		}

        /// <summary>
        /// Rows from the database keep the default Unchanged status.
        /// </summary>
        public FeesScheduleCollectionDate(DataRow dataRow)
		{
			Populate(dataRow);
            setDescriptions();
		}        

        /// <summary>
        /// Copies the ids, start date, status and description from another date. The description's
        /// null flag is copied before its value.
        /// </summary>
        public void Assign(FeesScheduleCollectionDate date)
        {
            InstalmentScheduleId = date.InstalmentScheduleId;
            InstalmentDateId = date.InstalmentDateId;
            StartDate = date.StartDate;
            Status = date.Status;
            this.DescriptionAttribute.IsNull = date.DescriptionAttribute.IsNull;
            this.DescriptionAttribute.Value = date.DescriptionAttribute.Value;
        }
        
        /// <summary>
        /// Public and static, so the run of temporary ids spans every new date in the process and
        /// can be reset from outside.
        /// </summary>
        public static int LastNewDateID = 0;
        public static int NextNewDateID
        {
            get
            {
                // Pre-decrement: with LastNewDateID at 0, the first read returns -1 and leaves the
                // counter at -1. Every read changes the counter, so read it once per new date.
                return --LastNewDateID;
            }
        }
		#endregion Constructors


		#region Properties

		public int InstalmentScheduleId
        {
			get{return instalmentScheduleId.Value;}
            set { instalmentScheduleId.Value = value; }
		}

        public string Description
        {
            get { return description.Value; }
            set { description.Value = value; }
        }
        		
		public int InstalmentDateId
		{
			get{return instalmentDateId.Value;}
            set { instalmentDateId.Value = value; }
		}

		public DateTime StartDate
		{
			get{return startDate.Value;}
            set { startDate.Value = value; }
		}

		public FeesEntityStatusEnum Status
		{
			get{return status;}
            set { status = value; }
		}
        #endregion Properties

        #region AttributeProperties
        public IntegerAttribute InstalmentScheduleIdAttribute
        {
            get
            {
                return instalmentScheduleId;
            }
        }        
        public StringAttribute DescriptionAttribute
        {
            get
            {
                return description;
            }
        }        
        public DateAttribute StartDateAttribute
        {
            get
            {
                return startDate;
            }
        }
        public IntegerAttribute InstalmentDateIdAttribute
        {
            get
            {
                return instalmentDateId;
            }
        }
        #endregion AttributeProperties

        #region Methods
		/// <summary>
		/// Binds the schedule id, the start date from the "Collection Date" column, the date id and
		/// the description. It then clears change flags, so a freshly loaded date reports no
		/// changes.
		/// </summary>
		public void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "instalment_schedule_id", this.InstalmentScheduleIdAttribute);			
			SqlBinding.BindAttribute(dataRow, "Collection Date", StartDateAttribute);
			SqlBinding.BindAttribute(dataRow, "instalment_schedule_collection_date_id", this.InstalmentDateIdAttribute);            
            SqlBinding.BindAttribute(dataRow, "description", this.DescriptionAttribute);
			ClearChangeFlags();
		}

        /// <summary>
        /// Gives the start date and date id attributes descriptions equal to their source column
        /// names. Both constructors call this after their values are in place.
        /// </summary>
        private void setDescriptions()
        {         
            this.startDate.Description = "Collection Date";
			this.instalmentDateId.Description = "instalment_schedule_collection_date_id";
        }
		

		#region IChangeable Members

		public virtual void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		public virtual bool Valid()
		{
			return AbstractAttribute.Valid(this);
		}

		public virtual bool Changed()
		{
			bool changed = AbstractAttribute.Changed(this);			

			return changed;
		}

		public virtual void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}

		#endregion
        /// <summary>
        /// Appends this date as one record to a parameter that may already hold other dates. The
        /// four values must stay in the order of GetSaveXMLColumnNames. The description is not part
        /// of the saved record.
        /// </summary>
        public void GenerateXML(DatabaseXMLParameter xmlParameter)
        {
            xmlParameter.AppendData(InstalmentDateIdAttribute,
                                         InstalmentScheduleIdAttribute,
                                         StartDateAttribute, (int)this.Status);
        }

        public static string[] GetSaveXMLColumnNames()
        {
            return new string[]{
				"instalment_collection_date_id",
				"instalment_schedule_id",
				"default_collection_date",
                "status"};
        }

        /// <summary>
        /// Builds save XML for this date alone. Pass an empty parameter unless earlier records are
        /// meant to share the same XML.
        /// </summary>
        public string BuildSaveXML(DatabaseXMLParameter xmlParameter)
        {
            GenerateXML(xmlParameter);
            return xmlParameter.XMLContent(GetSaveXMLColumnNames());
        }        
        #endregion Methods

        /// <summary>
        /// This method is to get all attributes in order to check their validity a better solution for this would be to implement if (AbstractAttribute.Valid(this.schedule) && AbstractAttribute.Valid(date)) etc. but this is a temporary fix
        /// </summary>
        /// <returns></returns>
        public AbstractAttribute[] Attributes()
        {
            // Only the date id and start date are listed; the schedule id and description are left
            // out of this set.
            return new AbstractAttribute[]{
				this.InstalmentDateIdAttribute,	
				this.StartDateAttribute};
        }
    }
}
