/*
 * Collects MedicalCondition entries. Populate adds one per data table row to whatever the
 * collection already holds.
 */
using System.Data;

namespace SYMETRO.Entities
{
	// MedicalConditions - Summary description for MedicalConditions.
	public  class MedicalConditions : ExtendedDataLookups
	{
		#region Constructor
		public MedicalConditions() : base()
		{}
		public MedicalConditions(DataTable table) : base()
		{
			this.Populate(table);
		}
		#endregion
		#region Public Methods
		public void Populate(DataTable dtTable)
		{
			foreach (DataRow dr in dtTable.Rows)
			{
				Add(new MedicalCondition(dr));
			}
		}
		#endregion
	}
}
