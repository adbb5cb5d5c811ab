/*
 * Holds FeesChargeableStudent objects in an ArrayList-backed list attribute. Populate clears the
 * list and adds one student per DataTable row. Relationship assignment and sibling numbering are
 * handed to each student in turn, with the same input for all. BuildBillLineSaveXML collects every
 * student's payer lines into one XML parameter.
 */
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesChargeableStudents.
	/// </summary>
	public class FeesChargeableStudents : ListAttribute
	{
		public FeesChargeableStudents():base(InformationDomainEnum.DatabaseAndUser){}
		public void Populate(DataTable table)
		{
			this.Value.Clear();
			foreach(DataRow dataRow in table.Rows)
			{
				this.Add(new FeesChargeableStudent(dataRow));
			}
		}

		/// <summary>
		/// A linear search that returns the first student whose PersonID matches, or null when none
		/// does.
		/// </summary>
		public FeesChargeableStudent GetById(int id)
		{
			foreach(FeesChargeableStudent aStudent in Value)
			{	
				if(aStudent.PersonID == id)
					return aStudent;
			}
			return null;
		}
		
		/// <summary>
		/// Each student filters the full set down to its own active relationships.
		/// </summary>
		public void AssignRelationships(FinancialRelationshipSummarys allRelationships)
		{
			foreach(FeesChargeableStudent aStudent in Value)
			{
				aStudent.AssignRelationships(allRelationships);
			}
		}
		public void Add(FeesChargeableStudent aStudent)
		{
			this.Value.Add(aStudent);
		}
		public void Remove(FeesChargeableStudent aStudent)
		{
			Value.Remove(aStudent);
		}
		
		override protected IList createEmptyList()
		{
			return new ArrayList();
		}

		/// <summary>
		/// Passes the same sibling table to every student, and each student numbers its own
		/// siblings from it.
		/// </summary>
		public void AssignSiblings(DataTable table)
		{
			foreach(FeesChargeableStudent aStudent in Value)
			{
				aStudent.SetSiblingDiscountPosition(table);
			}
		}
		

		/// <summary>
		/// For each row, gathers every row with the same contact_id, numbers those persons from 1
		/// in table order, and writes each position onto the matching students in this list. Rows
		/// that share a contact repeat the same work. When a student appears under several
		/// contacts, the group met last sets its position. Both columns are unboxed straight to
		/// int.
		/// </summary>
		private void setPosition(DataTable table)
		{
			foreach(DataRow row in table.Rows)
			{
				FeesChargeableStudents siblings = new FeesChargeableStudents();
				foreach(DataRow dataRow in table.Rows)
				{
					if((int)row["contact_id"] == (int)dataRow["contact_id"])
					{
						FeesChargeableStudent sibling = new FeesChargeableStudent();
						sibling.PersonIDAttribute.Value = (int) dataRow["person_id"];
						siblings.Add(sibling);
					}
				}
				int pos = 1;
				foreach(FeesChargeableStudent sibling1 in siblings.Value)
				{
					sibling1.SiblingDiscountPosition = pos;
					pos++;
				}
				foreach(FeesChargeableStudent aStudent in Value)
				{
					foreach(FeesChargeableStudent sibling2 in siblings.Value)
					{
						if(sibling2.PersonID == aStudent.PersonID)
							aStudent.SiblingDiscountPosition = sibling2.SiblingDiscountPosition;
					}
				}
			}
		}
		#region Bill Line XML Save Methods

		/// <summary>
		/// Uses one parameter for all students so that their payer lines end up in a single XML
		/// document, with columns named by ChargeSummary.GetSaveXMLColumnNames.
		/// </summary>
		public string BuildBillLineSaveXML()
		{
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			foreach(FeesChargeableStudent feesChargeableStudent in this.Value)
			{
				feesChargeableStudent.BuildLinesSaveXML(xmlParameter);
			}
			return xmlParameter.XMLContent(ChargeSummary.GetSaveXMLColumnNames());
		}


		#endregion
	}
}
