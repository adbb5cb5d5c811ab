using System.Data;


namespace SYMETRO.Entities
{
	/// <summary>
	/// This class contains custom report type's attributes.
	/// </summary>
	[DataDictionary("")]
	public class FeesCustomReportType : IIDCodeDescriptionEntity
	{
		[DataDictionary("")]
		private IntegerAttribute	iD					= new IntegerAttribute(1, InformationDomainEnum.General);
		[DataDictionary("")]
		private StringAttribute		description			= new StringAttribute(0, 100, InformationDomainEnum.General);
		[DataDictionary("")]
		private StringAttribute		code				= new StringAttribute(0, 100, InformationDomainEnum.General);

		/// <summary>
		/// CustomReportType
		/// </summary>
		public FeesCustomReportType()
		{
		}

		/// <summary>
		/// This class is populated according to the passed data row. 
		/// </summary>
		/// <param name="dataRow">A SQL DataRow containing attributes of a customer report instance.</param>
		/// <param name="dataColumns">Columns of DataTable which contains DataRow.</param>
		public FeesCustomReportType(DataRow dataRow, DataColumnCollection dataColumns)
		{
			Populate(dataRow, dataColumns);
		}

		/// <summary>
		/// Overrides ToString.
		/// </summary>
		/// <returns>Description of this instance.</returns>
		public override string ToString()
		{
			return this.description.Value;
		}

		/// <summary>
		/// This method fills up this entity.
		/// </summary>
		/// <param name="dataRow">Datarow that contains entity data.</param>
		/// <param name="dataColumns">Columns of DataTable which contains DataRow.</param>
		public void Populate(DataRow dataRow, DataColumnCollection dataColumns)
		{
			SqlBinding.BindAttribute(dataRow, dataColumns["report_type_id"],	this.iD);
			SqlBinding.BindAttribute(dataRow, dataColumns["report_type_name"],	this.description);
			// Code and description are both loaded from report_type_name, so Code equals the
			// display name. GetReportTypes compares Code against literal names.
			SqlBinding.BindAttribute(dataRow, dataColumns["report_type_name"],	this.code);
		}

		/// <summary>
		/// This property represents the Identifier of this CustomReportType.
		/// </summary>
		public int ID
		{
			get
			{
				return iD.Value;
			}
			set
			{
				iD.Value = value;
			}
		}

		/// <summary>
		/// This property represents the short description of this instance.
		/// </summary>
		public string Description
		{
			get
			{
				return description.Value;
			}
			set
			{
				description.Value = value;
			}
		}
		
		/// <summary>
		/// This property represents the code of this CustomReportType.
		/// </summary>
		public string Code
		{
			get
			{
				return code.Value;
			}
		}

		/// <summary>
		/// This property gets access to the IntegerAttribute IDAttribute.
		/// </summary>
		public IntegerAttribute IDAttribute
		{
			get
			{
				return iD;
			}
		}
	}
}
