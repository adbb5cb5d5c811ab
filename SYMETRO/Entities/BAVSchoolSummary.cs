using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A school (another school than the user's own), plus the address being validated for it.
	/// </summary>
	public class BAVSchoolSummary
	{
		private IntegerAttribute schoolID = new IntegerAttribute(InformationDomainEnum.ToolsDatabase);
		private StringAttribute schoolName = new StringAttribute(InformationDomainEnum.ToolsDatabase);
		private BAVAddress bavAddress = new BAVAddress();

		public IntegerAttribute SchoolIDAttribute
		{
			get{ return schoolID; }
		}

		public StringAttribute SchoolNameAttribute
		{
			get{ return schoolName; }
		}

		public BAVAddress BAVAddress
		{
			get{ return bavAddress; }
			set{ bavAddress = value; }
		}

		public BAVSchoolSummary(DataRow row)
		{
			SqlBinding.BindAttribute(row, "school_id", schoolID);
			SqlBinding.BindAttribute(row, "school_name", schoolName);
			//Load the info related to bav address.
			bavAddress.Load(row);
		}
	}
}
