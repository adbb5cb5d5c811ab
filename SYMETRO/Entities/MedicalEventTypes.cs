/*
 * Holds MedicalEventType entries, filled from a data table or copied from another collection, and
 * looks up a type by its ID.
 */
using System.Data;

namespace SYMETRO.Entities
{
	// MedicalEventTypes - Summary description for MedicalEventTypes.
	public  class MedicalEventTypes : AbstractCollection
	{
		#region Constructors
		public MedicalEventTypes() : base()
		{}
		
		public MedicalEventTypes(DataTable table) : base()
		{
			this.Populate(table);
		}
		
		public MedicalEventTypes(MedicalEventTypes met)
		{
			// The copy shares the same instances.
			foreach(MedicalEventType medicalEventType in met)
			{
				Add(medicalEventType);
			}
		}
		#endregion
		
		public MedicalEventType GetMedicalEventTypeById(int EventTypeId)
		{
			// Linear scan that returns the first match, or null when no type has that ID.
			foreach(MedicalEventType met in this.List)
			{
				if(met.ID == EventTypeId)
					return met;
			}
			return null;
		}
		
		#region Public Methods
		public void Populate(DataTable dtTable)
		{
			foreach (DataRow dr in dtTable.Rows)
			{
				MedicalEventType met = new MedicalEventType(dr);
				Add(met);
			}
		}
		#endregion
	}
}
