using System;



namespace SYMETRO.Entities
{
	/// <summary>
	/// This class summarises the attributes of a FeesCustomReport.
	/// </summary>
	[DataDictionary("")]
	public class FeesCustomReportSummary : IIDEntity
	{
	
		/// <summary>
		/// This property represents the FeesCustomReport Identifier of a summary.
		/// </summary>
		/// <returns>An integer that is the identifier of this instance.</returns>
		public int ID
		{
			get
			{
				return this.customReportId.Value;
			}
			set
			{
				this.customReportId.Value = value;
			}
		}

		/// <summary>
		/// This property represents the FeesCustomReport description of a summary.
		/// </summary>
		/// <returns>A string that is the Name/Description of this instance.</returns>
		public string Description
		{
			get
			{
				return this.name.Value;
			}
			set
			{
				this.name.Value = value;
			}
		}

        public string Name
        {
            get
            {
                return this.name.Value;
            }
        }

		/// <summary>
		/// This property represents the FeesCustomReport ReportTypeID of a summary.
		/// </summary>
		/// <returns>An integer that is the ReportTypeID of this instance.</returns>
		public int ReportTypeID
		{
			get
			{
				return this.reporttypeId.Value;
			}
			set
			{
				this.reporttypeId.Value = value;
			}
		}

		/// <summary>
		/// This property represents the FeesCustomReport report type of a summary.
		/// </summary>
		/// <returns>A string that is the report type of this instance.</returns>
		public string Type
		{
			get
			{
				return this.type.Value;
			}
			set
			{
				this.type.Value = value;
			}
		}

		/// <summary>
		/// This property represents the FeesCustomReport CreateDate of a summary.
		/// </summary>
		/// <returns>A DateTime that is the CreateDate of this instance.</returns>
		public DateTime CreateDate
		{
			get
			{
				return this.createdate.Value;
			}
			set
			{
				this.createdate.Value = value;
			}
		}

		/// <summary>
		/// This property represents the FeesCustomReport StationaryType of a summary.
		/// </summary>
		/// <returns>A string that is the StationaryType of this instance.</returns>
		public string StationaryType
		{
			get
			{
				return this.stationaryType.Value;
			}
			set
			{
				this.stationaryType.Value = value;
			}
		}

		/// <summary>
		/// This property represents the FeesCustomReport StationaryTypeId of a summary.
		/// </summary>
		/// <returns>An integer that is the StationaryTypeId of this instance.</returns>
		public int StationaryTypeId
		{
			get
			{
				return this.stationaryTypeId.Value;
			}
			set
			{
				this.stationaryTypeId.Value = value;
			}
		}

		/// <summary>
		/// This property gets access to the IntegerAttribute IDAttribute
		/// </summary>
		public IntegerAttribute IDAttribute
		{
			get
			{
				return customReportId;
			}
		}

		/// <summary>
		/// This property gets access to the StringAttribute NameAttribute
		/// </summary>
		public StringAttribute NameAttribute
		{
			get
			{
				return this.name;
			}
		}

		/// <summary>
		/// This property gets access to the StringAttribute TypeAttribute
		/// </summary>
		public StringAttribute TypeAttribute
		{
			get
			{
				return this.type;
			}
		}

		/// <summary>
		/// This property gets access to the IntegerAttribute TypeIDAttribute
		/// </summary>
		public IntegerAttribute TypeIDAttribute
		{
			get
			{
				return this.reporttypeId;
			}
		}

		/// <summary>
		/// This property gets access to the DateAttribute CreateDateAttribute
		/// </summary>
		public DateAttribute CreateDateAttribute
		{
			get
			{
				return this.createdate;
			}
		}

		/// <summary>
		/// This property gets access to the StringAttribute StationaryTypeAttribute
		/// </summary>
		public StringAttribute StationaryTypeAttribute
		{
			get
			{
				return stationaryType;
			}
		}

		/// <summary>
		/// This property gets access to the IntegerAttribute StationaryTypeIdAttribute
		/// </summary>
		public IntegerAttribute StationaryTypeIdAttribute
		{
			get
			{
				return stationaryTypeId;
			}
		}

        private IntegerAttribute customReportId = new IntegerAttribute(1, InformationDomainEnum.General);
        /// <summary>
        /// Name holds at most 40 characters here, against 50 on FeesCustomReport. The type and
        /// stationery text fields are also capped at 40.
        /// </summary>
        protected StringAttribute name = new StringAttribute(0, 40, InformationDomainEnum.General);
        protected IntegerAttribute reporttypeId = new IntegerAttribute(1, InformationDomainEnum.General);
		protected StringAttribute type = new StringAttribute(0,40, InformationDomainEnum.General);
		protected IntegerAttribute stationaryTypeId = new IntegerAttribute(1, InformationDomainEnum.General);
		protected StringAttribute stationaryType = new StringAttribute(0,40, InformationDomainEnum.General);

		[DataDictionary	("")]
		private DateAttribute createdate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.General);

		/// <summary>
		/// This constructor constructs a summary instance.
		/// </summary>
		public FeesCustomReportSummary() 
        {
			// Only this constructor marks type as read-only and name as required. Summaries built
			// from a data row do not get these flags.
			this.type.ReadOnly=true;
			this.name.Required=true;
		}

		/// <summary>
		/// This constructor constructs a summary instance. 
		/// </summary>
		/// <param name="dataRow">A DataRow from a data set.</param>
		/// <param name="dataColumns">Columns of DataTable which contains DataRow.</param>      
		public FeesCustomReportSummary(System.Data.DataRow dataRow, System.Data.DataColumnCollection dataColumns)
		{
			Populate(dataRow, dataColumns);
		}

		/// <summary>
		/// This method fills up this Summary instance.
		/// </summary>
		/// <param name="dataRow">A Datarow from a data set.</param>
		/// <param name="dataColumns">Columns of DataTable which contains DataRow.</param>
		public void Populate(System.Data.DataRow dataRow, System.Data.DataColumnCollection dataColumns)
		{
			// Each column must exist in dataColumns. The stationery name comes from the
			// "description" column and the type id from "fees_report_type".
			SqlBinding.BindAttribute(dataRow, dataColumns["fees_custom_report_id"], this.customReportId);
            SqlBinding.BindAttribute(dataRow, dataColumns["name"], this.name);
			SqlBinding.BindAttribute(dataRow, dataColumns["create_date"], this.createdate);
			SqlBinding.BindAttribute(dataRow, dataColumns["fees_report_type"], this.reporttypeId);
			SqlBinding.BindAttribute(dataRow, dataColumns["report_type"], this.type);
			SqlBinding.BindAttribute(dataRow, dataColumns["fees_report_stationary_type"], this.stationaryTypeId);
			SqlBinding.BindAttribute(dataRow, dataColumns["description"], this.stationaryType);
			// Change flags are cleared so freshly loaded values do not count as edits.
			ClearChangeFlags();
		}

		/// <summary>
		/// This method clears the change flag of this entity.
		/// </summary>
		public void ClearChangeFlags() 
		{	
			AbstractAttribute.ClearChangeFlags(this);
		}
	}
}
