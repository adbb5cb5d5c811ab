/*
 * Holds MedicalEvent entries and answers two questions over them: which events belong to an event
 * type, and which type an event belongs to.
 */
using System.Data;

namespace SYMETRO.Entities
{
	// MedicalEvents - Summary description for MedicalEvents.
	public  class MedicalEvents : AbstractCollection
	{
		#region Constructors
		public MedicalEvents() : base()
		{}
		
		public MedicalEvents(DataTable table) : base()
		{
			this.Populate(table);
		}
		
		public MedicalEvents(MedicalEvents me)
		{
			foreach(MedicalEvent medicalEvent in me)
			{
				Add(medicalEvent);
			}
		}
		#endregion
		
		#region Public Methods
		public void Populate(DataTable dtTable)
		{
			foreach (DataRow dr in dtTable.Rows)
			{
				MedicalEvent me = new MedicalEvent(dr);
				Add(me);
			}
		}
		
		public MedicalEvents GetMedicalEventsByEventType(int EventTypeId)
		{
            // The result is a new collection that shares the matching instances, and it is empty
            // when none match.
            MedicalEvents me = new MedicalEvents();
			foreach (MedicalEvent medicalEvent in this.List)
			{
				if(medicalEvent.MedicalEventTypeId == EventTypeId)
				{
					me.Add(medicalEvent);
				}
			}
			return me;
        }
		
		public int GetMedicalEventTypeIdByEvent(int EventId)
		{
			foreach (MedicalEvent me in this.List)
			{
				if(me.ID == EventId)
				{
					return me.MedicalEventTypeId;
				}
			}
			// A result of 0 means no event with that ID was found, which cannot be told apart from
			// an event whose type ID is 0.
			return 0;
		}
		#endregion
	}
}
