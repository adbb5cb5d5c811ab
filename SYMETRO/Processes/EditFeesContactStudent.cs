/*
 * Edits a contact's relationship to a student for fees. After the base update, it reloads the
 * contact's bill-payer record for that student from a stored procedure. UpdateRelationship and
 * LoadPayerStudent both get that record through loadFinancialRelationship. It calls the populate
 * procedure with the contact and student IDs and builds a FeesBillPayerStudent from the first
 * returned row, or an empty instance when there is none. The constructor populates the fees cache
 * before any of this runs.
 */
using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	public class EditFeesContactStudent : EditContactStudentBase
	{
		private const string PARAM_PAYER_ID = "@Payer_id";
		private const string PARAM_STUDENT_ID = "@student_id";
				
		private const string POPULATE_PROCEDURE = "symetro.Fees_pix_FeesBillPayerStudent_Populate";

		/// <summary>
		/// The base constructor takes the relationship and contact, and the contact field is then
		/// assigned again here.
		/// </summary>
		public EditFeesContactStudent( SYMETRO.Entities.StudentRelationshipExt studentRelationshipExt, SYMETRO.Entities.Contact contact ) : base(studentRelationshipExt, contact)
		{
			FeesCache.Populate();
			this.contact = contact;
		}

		public override void UpdateRelationship(StudentSummary student)
		{
			// Update relationship
			base.UpdateRelationship(student);

			// Only a financial relationship carries a payer-student record; any other relationship
			// type gets just the base update.
			if(this.studentRelationshipExt is StudentFinancialRelationship)
			{
				StudentFinancialRelationship relation = this.studentRelationshipExt as StudentFinancialRelationship;
				relation.FeesBillPayerStudent = loadFinancialRelationship(this.studentRelationshipExt.PersonID, this.studentRelationshipExt.StudentIDAttribute.Value);

				// A positive ID marks a record loaded from a row; when the procedure found
				// nothing, the default instance is kept and the payer flag is left as it was.
				if(relation.FeesBillPayerStudent.ID > 0)
				{
					relation.BillPayerAttribute.Value = true; // upgrade from credit flag to payer flag.
					// Clearing the change flag right after setting it keeps this load-time
					// promotion from being treated as an edit.
					relation.BillPayerAttribute.ClearChangeFlag();
				}
			}

		}

		/// <summary>
		/// Loads the payer-student record for the selected contact and student
		/// and links it to the contact relationship.
		/// </summary>
		/// <param name="studentContact"></param>
		/// <returns></returns>
		public FeesBillPayerStudent LoadPayerStudent(IContactRelation studentContact)
		{

			// The contact person's ID is sent as the payer ID, so the record is looked up per
			// contact and student pair.
			FeesBillPayerStudent payerStudent  = loadFinancialRelationship(studentContact.ContactPerson.ID, studentContact.StudentId);

			// Update identity
			payerStudent.AssignSocialRelationship(studentContact);

			return payerStudent;
		}

		/// <summary>
		/// Loads an instance of a FeesPayerStudent.
		/// </summary>
		/// <param name="contactId"></param>
		/// <param name="studentId"></param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[DatabaseCommandAttribute(POPULATE_PROCEDURE)]
		private FeesBillPayerStudent loadFinancialRelationship(int contactId, int studentId)
		{
			// The command text comes from the DatabaseCommand attribute on this method; NoInlining
			// keeps the method as its own frame, separate from its callers.
			IDbCommand dbCommand = this.createDatabaseCommandFromAttribute();

			dbCommand.CommandType = CommandType.StoredProcedure;

			// Fill in params
			addCommandParameter(dbCommand, PARAM_PAYER_ID, contactId);
			addCommandParameter(dbCommand, PARAM_STUDENT_ID, studentId);

			DataSet payerStudentDataSet = Cache.CurrentDatabase.RetrieveDataSet(dbCommand, false);

			// Only the first row of the first table is used; any further rows are ignored.
			if(payerStudentDataSet.Tables[0].Rows.Count > 0)
			{
				return (new FeesBillPayerStudent(payerStudentDataSet.Tables[0].Rows[0], FeesBillPayerStudentEnum.BillPayer));
			}

			// No row yields an empty instance rather than null, so callers can read its ID
			// directly.
			return (new FeesBillPayerStudent());
		}

		/// <summary>
		/// Is the whole concept valid.
		/// </summary>
		/// <returns></returns>
		public override bool ValidateStudentRelationship()
		{
			StudentRelationshipExt relate = this.studentRelationshipExt;

			if(relate.BillPayer) 
			{
				return (this.StudentRelationshipExt.Valid());
			}
			
			return (relate.Valid());
		}
	}
}
