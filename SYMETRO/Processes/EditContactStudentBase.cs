/*
 * Pairs a contact with a student relationship for editing, after loading the lookup and contact
 * caches. UpdateRelationship copies a chosen student's names, gender initial and person ID onto
 * the relationship and marks it as not for an applicant. Validation is left to the relationship
 * itself.
 */
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	public class EditContactStudentBase : AbstractProcess
	{
		protected Contact contact;
		protected StudentRelationshipExt studentRelationshipExt;

		public Contact Contact
		{
			get
			{
				return contact;
			}
		}

		public StudentRelationshipExt StudentRelationshipExt
		{
			get
			{
				return studentRelationshipExt;
			}
		}

		public EditContactStudentBase( StudentRelationshipExt studentRelationshipExt, Contact contact )
		{
			LookupCache.Populate();
			ContactCache.Populate();

			this.studentRelationshipExt = studentRelationshipExt;
			this.contact = contact;
		}

		// This method fills the extra required attributes of a studentrelationship.
		public virtual void UpdateRelationship( StudentSummary student )
		{
			StudentRelationshipExt.Student = student;

			StudentRelationshipExt.Forename = StudentRelationshipExt.Student.Forename;
			StudentRelationshipExt.Surname = StudentRelationshipExt.Student.Surname;
			// Takes the first letter of the gender description, so a description of Female gives
			// F; an empty description makes Substring throw.
			StudentRelationshipExt.Gender = StudentRelationshipExt.Student.Gender.Description.Substring( 0, 1 );

			StudentRelationshipExt.StudentIDAttribute.Value = StudentRelationshipExt.Student.PersonIDAttribute.Value;

			StudentRelationshipExt.IsApplicant = "F";
		}

		public virtual bool ValidateStudentRelationship()
		{
			return StudentRelationshipExt.Valid();
		}
	}
}
