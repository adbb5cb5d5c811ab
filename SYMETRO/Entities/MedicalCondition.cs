/*
 * Builds a condition from a data row whose columns carry the MedicalCondition_ prefix.
 */
using System.Data;

namespace SYMETRO.Entities
{
	// MedicalCondition - Summary description for MedicalCondition.
	public class MedicalCondition : ExtendedDataLookup, IIDCodeDescriptionInactiveEntity
	{
		#region Constructor
		/// <summary>
		/// The base constructor handles the row first, and the prefixed columns are then bound into
		/// the inherited attributes.
		/// </summary>
		public MedicalCondition(DataRow row) : base(row)
		{
			SqlBinding.BindAttribute(row, "MedicalCondition_Id", id);
			SqlBinding.BindAttribute(row, "MedicalCondition_Code", code);
			SqlBinding.BindAttribute(row, "MedicalCondition_Active", active);
			SqlBinding.BindAttribute(row, "MedicalCondition_Description", description);
		}
		#endregion
	}
}
