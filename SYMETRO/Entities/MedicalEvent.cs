/*
 * Builds a medical event from a data row, adding the ID of its event type to the inherited id,
 * code, active and description attributes.
 */
using System.Data;

namespace SYMETRO.Entities
{
	// MedicalEvent - Summary description for MedicalEvent.
	public class MedicalEvent : AbstractDataLookup
	{
		#region Attributes
        protected IntegerAttribute medicaleventtype_Id = new IntegerAttribute();
		#endregion

		#region Constructor
		public MedicalEvent() : base()
		{}

		/// <summary>
		/// No row is passed to the base constructor, so all five columns are bound here.
		/// </summary>
		public MedicalEvent(DataRow row)
		{
			SqlBinding.BindAttribute(row, "MedicalEvent_Id", id);
			SqlBinding.BindAttribute(row, "MedicalEventType_Id", medicaleventtype_Id);
			SqlBinding.BindAttribute(row, "MedicalEvent_Code", code);
			SqlBinding.BindAttribute(row, "MedicalEvent_Active", active);
			SqlBinding.BindAttribute(row, "MedicalEvent_Description", description);
		}
        #endregion

		#region Properties
		/// <summary>
		/// The type ID can be read but not set through this property. The attribute itself is
		/// exposed below.
		/// </summary>
		public int MedicalEventTypeId
		{
			get{return medicaleventtype_Id.Value;}
		}
		public IntegerAttribute MedicalEventTypeIdAttribute
		{
			get{return medicaleventtype_Id;}
		}
		#endregion
	}
}
