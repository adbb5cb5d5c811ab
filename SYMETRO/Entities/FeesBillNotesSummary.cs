/*
 * Holds the notes for one student's bill as three database-bound attributes, filled from a DataRow
 * or copied from another summary. Change tracking, validation and undo are passed to
 * AbstractAttribute helpers acting on this object. The save XML carries only the bill number and
 * notes.
 */
namespace SYMETRO.Entities
{
	using System.Data;

	public class FeesBillNotesSummary
	{
		// bill notes summary attributes
		private IntegerAttribute studentID = new IntegerAttribute(InformationDomainEnum.Database);
		private IntegerAttribute billNumber = new IntegerAttribute(InformationDomainEnum.Database);
		private StringAttribute billNotes = new StringAttribute(0, 500, InformationDomainEnum.Database);
		
		public IntegerAttribute StudentIDAttribute 
		{ 
			get{ return studentID; } 
		}
		public IntegerAttribute BillNumberAttribute 
		{ 
			get{ return billNumber; } 
		}
		public StringAttribute BillNotesAttribute 
		{ 
			get{ return billNotes; } 
		}
		public int StudentID 
		{ 
			get{ return studentID.Value; } 
			set { studentID.Value = value;}
		}
		public int BillNumber 
		{ 
			get{ return billNumber.Value; } 
			set{ billNumber.Value = value; } 
		}
		public string BillNotes 
		{ 
			get{ return billNotes.Value; } 
			set{ billNotes.Value = value; } 
		}

		public FeesBillNotesSummary()
		{
		}
		public FeesBillNotesSummary(DataRow dataRow)
		{
			Populate(dataRow);
		}

		private void Populate(DataRow dataRow)
		{
            SqlBinding.BindAttribute(dataRow, "student_id", studentID);
			SqlBinding.BindAttribute(dataRow, "bill_number", billNumber);
            SqlBinding.BindAttribute(dataRow, "note", billNotes);
			// Clearing flags after binding makes a freshly loaded summary report Changed() as
			// false until it is edited.
			ClearChangeFlags();
		}

		public void Assign(FeesBillNotesSummary billNote)
		{
			// Values are copied through each attribute's Value setter, and change flags are not
			// cleared afterwards, unlike in Populate.
			studentID.Value = billNote.studentID.Value;
			billNumber.Value = billNote.billNumber.Value;
			billNotes.Value = billNote.billNotes.Value;
		}

		public static string [] GetSaveXMLColumnNames() 
		{
			// The student id has no save column. These two names pair by position with the two
			// attributes appended in BuildBillNoteSummarySaveXML, so the two lists must keep the
			// same order.
			return new string [] {"bill_number", "bill_notes" };
		}

		/// <summary>
		/// Saves an item into the 'data' element of the XML file.
		/// </summary>
		/// <param name="xmlParameter">The XML file to save into.</param>
		public void BuildBillNoteSummarySaveXML(DatabaseXMLParameter xmlParameter)
		{
			xmlParameter.AppendData(	
				billNumber, 
				billNotes);
		}

		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		public bool Valid()
		{
			return AbstractAttribute.Valid(this);
		}

		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}

	}
}
