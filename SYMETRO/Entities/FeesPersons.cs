/*
 * Keeps an ordered list of FeesPerson objects inside a database list attribute backed by an
 * ArrayList. The populate methods turn each DataRow into a person through the matching FeesPerson
 * variant and append it in row order. Persons marked Deleted stay in the list so their status can
 * still be saved, but IsInList, ItemCount and the attended count skip them. Change, validity and
 * flag clearing combine each member's own results, and the two XML methods gather one row per
 * qualifying member into a single DatabaseXMLParameter.
 */
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesPersons.
	/// </summary>
	public class FeesPersons : ListAttribute, IEntity, IValidateable
	{
		/// <summary>
		/// Supplies the ArrayList that Add and Remove cast Value to.
		/// </summary>
		protected override IList createEmptyList() 
		{
			return new ArrayList();
		}

		public FeesPersons() : base(InformationDomainEnum.Database)
		{
		}
		public FeesPersons(DataRowCollection rows, DataColumnCollection cols)
			: base(InformationDomainEnum.Database)
		{
			Populate(rows, cols);
		}
		/// <summary>
		/// Uses the row constructor, so each person starts with both Status and previousStatus
		/// Unchanged.
		/// </summary>
		public void Populate(DataRow dataRow, DataColumnCollection dataColumns)
		{
			Add(new FeesPerson(dataRow, dataColumns));
		}
		public void Populate(DataRowCollection dataRows, DataColumnCollection dataColumns)
		{
			for (int i = 0; i < dataRows.Count; i++) 
			{
				DataRow dataRow = dataRows[i];
				Add(new FeesPerson(dataRow, dataColumns));
			}
		}
		public void PopulateContacts(DataRowCollection dataRows, DataColumnCollection dataColumns)
		{
			for (int i = 0; i < dataRows.Count; i++) 
			{
				DataRow dataRow = dataRows[i];
				FeesPerson person = new FeesPerson();
				person.PopulateContacts(dataRow, dataColumns);
				Add(person);
			}
		}
		public void PopulateApplicants(DataRowCollection dataRows, DataColumnCollection dataColumns)
		{
			for (int i = 0; i < dataRows.Count; i++) 
			{
				DataRow dataRow = dataRows[i];
				FeesPerson person = new FeesPerson();
				person.PopulateApplicants(dataRow, dataColumns);
				Add(person);
			}
		}
		public void PopulateIntakeGroupMembers(DataRowCollection dataRows, DataColumnCollection dataColumns)
		{
			for (int i = 0; i < dataRows.Count; i++) 
			{
				DataRow dataRow = dataRows[i];
				FeesPerson person = new FeesPerson();
				person.PopulateIntakeGroupMembers(dataRow, dataColumns);
				Add(person);
			}
		}
		public void PopulateForApplication(DataRowCollection dataRows, DataColumnCollection dataColumns)
		{
			for (int i = 0; i < dataRows.Count; i++) 
			{
				DataRow dataRow = dataRows[i];
				FeesPerson person = new FeesPerson();
				person.PopulateForApplications(dataRow, dataColumns);
				Add(person);
			}
		}
		public void Add(FeesPerson instance)
		{
			((ArrayList)Value).Add(instance);
		}
		/// <summary>
		/// Matches by ID rather than by reference and ignores Deleted entries, so a person is not
		/// reported present while the only entry with its ID is marked Deleted.
		/// </summary>
		public bool IsInList(FeesPerson instance)
		{
			foreach (FeesPerson member in Value)
			{
				if (member.ID == instance.ID && member.Status != FeesPerson.MemberSaveStatus.Deleted)
				{
					return true;
				}
			}
			return false;
		}
        /// <summary>
        /// Takes the entry out of the list entirely rather than marking it Deleted, so it adds no
        /// row to either XML. ArrayList.Remove drops the first element that Equals the argument and
        /// does nothing if none does.
        /// </summary>
        public void Remove(FeesPerson instance)
        {
            ((ArrayList)Value).Remove(instance);
        }
        /// <summary>
        /// Once one member reports a change, the || stops calling Changed on the rest; an empty
        /// list reports false.
        /// </summary>
        public bool Changed() 
		{
			bool changed = false;
			foreach (FeesPerson var in Value)
				changed = changed || var.Changed();
			return changed;
		}
		/// <summary>
		/// The &amp;&amp; stops calling Valid on the remaining members after the first invalid one;
		/// an empty list is valid.
		/// </summary>
		public override bool Valid()
		{
			bool valid = true;
			foreach (FeesPerson person in Value)
			{
				valid = valid && person.Valid();
			}
			return valid; 
		}
		public void ClearChangeFlags()
		{
			foreach (FeesPerson person in Value)
			{
				person.ClearChangeFlags();
			}
		}
		public override void UndoChanges() 
		{
			foreach (FeesPerson var in Value) var.UndoChanges();
		}
		/// <summary>
		/// Unchanged members contribute no rows, so only new, updated and deleted members reach the
		/// save content.
		/// </summary>
		public string GetMembersSaveXMLContent()
		{
			DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
			foreach (FeesPerson person in Value)
			{
				person.BuildPersonSaveXML(xmlParam);
			}
			return xmlParam.XMLContent(FeesPerson.GetSaveXMLColumnNames());
		}
        // Used to deal with live changes to data
        public string GetMembersComparisonXML()
        {
            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
            foreach (FeesPerson person in Value)
            {
                person.BuildPersonComparisonXML(xmlParam);
            }
            return xmlParam.XMLContent(FeesPerson.GetSaveXMLColumnNames());
        }
        /// <summary>
        /// Counts members not marked Deleted, so 5 entries with 2 Deleted gives 3.
        /// </summary>
        public int ItemCount()
		{
			int count = 0;
			foreach (FeesPerson individual in Value)
			{
				if(individual.Status != FeesPerson.MemberSaveStatus.Deleted)count++;
			}
			return count;
		}

		/// <summary>
		/// Counts members that are Selected and not Deleted; Selected is filled from the attended
		/// column.
		/// </summary>
		public int GetAttendedInterviewSubjectCount()
		{
			int _count = 0;
			foreach(FeesPerson individual in Value)
			{
				if( individual.Status != FeesPerson.MemberSaveStatus.Deleted && individual.Selected )
				{
					_count += 1;
				}	
			}

			return _count;
		}
	}
}
