/*
 * Builds an event type from a data row, binding id, description, code and active from
 * MedicalEventType_ columns into the inherited attributes.
 */
using System.Data;

namespace SYMETRO.Entities
{
	// MedicalEventType - Summary description for MedicalEventType.
	public class MedicalEventType : AbstractDataLookup, IIDEntity
	{
		#region Constructor
		public MedicalEventType() : base()
		{}
		
		public MedicalEventType(DataRow row)
		{
			SqlBinding.BindAttribute(row, "MedicalEventType_Id", id);
			SqlBinding.BindAttribute(row, "MedicalEventType_Description", description);
			SqlBinding.BindAttribute(row, "MedicalEventType_Code", code);
            SqlBinding.BindAttribute(row, "MedicalEventType_Active", active);
		}
		#endregion
	}
}
