using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A student relationship carrying the fees bill payer details.
	/// </summary>
	public class StudentFinancialRelationship : StudentRelationshipExt
	{

		#region private members
		/// <summary>
		/// Always initialised, so FeesBillPayerStudent is never null unless a caller assigns null
		/// through the setter.
		/// </summary>
		private FeesBillPayerStudent feesBillPayerStudent = new FeesBillPayerStudent();
		#endregion

		#region constructor
		/// <summary>
		/// Create a StudentFinancialRelationship from a DataRow
		/// </summary>
		/// <param name="row">the DataRow from which to construct the relationship</param>
		public StudentFinancialRelationship(DataRow row) 
			: base(row) 
		{ 
			// fire its Social relationship
			feesBillPayerStudent.AssignSocialRelationship(this);
		}

		/// <summary>
		/// Constructs a new StudentFinancialRelationship, giving it
		/// a FeesBillPayerStudentID value.
		/// </summary>
		/// <param name="personID">Uses the Person ID to help populate the 
		/// feesBillPayerStudent
		/// </param>
		public StudentFinancialRelationship(int personID) : base(personID)
		{
			// The bill payer student takes the same person id as the relationship.
			feesBillPayerStudent.PayerID = personID;

			// fire its Social relationship
			feesBillPayerStudent.AssignSocialRelationship(this);
		}
		#endregion

		#region member Properties


		/// <summary>
		/// Property to get or set the fees bill payer student.
		/// </summary>
		public FeesBillPayerStudent FeesBillPayerStudent
		{
			get
			{
				return feesBillPayerStudent;
			}
			set
			{
				// Assigning a new payer student re-links it to this relationship, so the back
				// reference always matches the owner.
				feesBillPayerStudent = value;

				// fire its Social relationship
				feesBillPayerStudent.AssignSocialRelationship(this);
			}
		}
		#endregion

		#region public methods
		/// <summary>
		/// Populates the corresponding FeesBillPayerStudent from a DataRow
		/// </summary>
		/// <param name="dataRow"></param>
		public override void Populate(DataRow dataRow)
		{
			base.Populate(dataRow);
			// The same row fills both the base relationship and the bill payer fields, so it must
			// carry the columns for both.
			feesBillPayerStudent.Populate(dataRow);
		}

		/// <summary>
		/// Assigns the member fields of a StudentFinancialRelationship
		/// to the respective member fields contained within this StudentFinancialRelationship.
		/// </summary>
		/// <param name="studentRelationship">A previously-made StudentRelationship,
		/// from which the member vars are copied to a StudentFinancialRelationship 
		/// </param>
		public void Assign(StudentRelationship studentRelationship)
		{
            // Plain StudentRelationship instances are silently ignored; only the Ext type carries
            // the fields that can be copied.
            StudentRelationshipExt mtmp1 = studentRelationship as StudentRelationshipExt;
			if (mtmp1 != null)
			{
				assign(mtmp1);
			}
		}

		/// <summary>
		/// Assigns the member fields of a StudentFinancialRelationship
		/// to the respective member fields contained within this StudentFinancialRelationship
		/// </summary>
		/// <param name="studentRelationshipExt">A StudentFinancialRelationship from
		/// which to copy the member vars to this one</param>
		public override void Assign(StudentRelationshipExt studentRelationshipExt)
		{
			assign(studentRelationshipExt);
		}

		private void assign(StudentRelationshipExt studentRelationshipExt)
		{
			// do the base StudentRelationshipExt class assignment.
			base.Assign(studentRelationshipExt);
			// do the StudentFinancialRelationship specific assignment if the passed object
			// is also a StudentFinancialRelationship.
			StudentFinancialRelationship studentFinancialRelationship = studentRelationshipExt as StudentFinancialRelationship;
			// Bill payer details are copied only from another StudentFinancialRelationship; the
			// fields from base.Assign are copied in either case.
			if (studentFinancialRelationship != null)
			{
				feesBillPayerStudent.Assign(studentFinancialRelationship.feesBillPayerStudent);
			}
		}

		/// <summary>
		/// Indicates whether all data is valid within this relationship.
		/// </summary>
		public override bool Valid()
		{
			bool valid = base.Valid();

			// Bill payer details are validated only when this relationship is a bill payer, so
			// incomplete payer data on a non-payer does not fail.
			if (BillPayerAttribute.Value == true)
			{
				valid = valid && FeesBillPayerStudent.Valid();
			}
			return valid;
		}

        public void BuildStudentFinancialRelationshipSaveXML(DatabaseXMLParameter xmlParameter)
		{
            feesBillPayerStudent.GenerateXML(xmlParameter);
		}

		public static string[] GetFinancialXMLColumnNames()
		{
			return (FeesBillPayerStudent.GetXMLColumnNames());
		}
		#endregion
	}
}
