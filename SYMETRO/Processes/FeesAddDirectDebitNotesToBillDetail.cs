/*
 * Saves a direct-debit note onto the bills of a set of students with one stored procedure call.
 * The notes, the update-existing flag, the direct-debit type and the selected students are all
 * taken from a wrapped FeesAddDirectDebitNotesToBill. Save reads the procedure's output count into
 * BillsUpdates and posts a status message. Valid, Changed and ClearChangeFlags pass straight
 * through to the wrapped object, which the constructor creates after loading the fees cache.
 */
using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// Summary description for FeesAddDirectDebitNotesToBill.

	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Process)]
	public sealed class FeesAddDirectDebitNotesToBillDetail : ProcessBase
	{

		#region Public Properties

		private FeesAddDirectDebitNotesToBill addDDNotes;
		public FeesAddDirectDebitNotesToBill AddDDNotes
		{
			get{return addDDNotes;}
			set{addDDNotes=value;}
		}

		private int	billsUpdates;
		public int BillsUpdates
		{
			get {return billsUpdates;}
			set {billsUpdates = value;}
		}

		#endregion

		#region Constructors

		public FeesAddDirectDebitNotesToBillDetail()
		{
			FeesCache.Populate();

			addDDNotes = new FeesAddDirectDebitNotesToBill();
		}

		#endregion
		#region Save methods

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[DatabaseCommandAttribute("symetro.Fees_pix_FeesAddDirectDebitNotesToBillDetail_Save")]
		public bool Save()
		{

			bool success = false;
			DatabaseXMLParameter dbStudents = new DatabaseXMLParameter();

			IDbCommand dbCommand = this.createDatabaseCommandFromAttribute();

			// Stored procedure - as you can see there is not administartion
			dbCommand.CommandType = CommandType.StoredProcedure;
			
			// command parameters:
			addCommandParameter(dbCommand, "@notes", this.addDDNotes.NotesAttribute);
			addCommandParameter(dbCommand, "@update_existing_note", this.addDDNotes.UpdateExistingNotes);	
			addCommandParameter(dbCommand, "@directdebitType", this.addDDNotes.DirectDebitTypeAttribute);

			addDDNotes.Students.GenerateXML(dbStudents);
			// The student selection is serialised into one XML parameter built from each student's
			// ID, so the procedure receives the whole set in a single call.
			addCommandParameter(dbCommand, "@student_xml", dbStudents.XMLContent("ID"));

			// This local only supplies the initial value of the output parameter; the real count
			// is read back from the parameter after execution.
			int billsUpdates=0;
			addCommandParameter(dbCommand, "@billsUpdates", billsUpdates, ParameterDirection.Output);
			DatabaseTransaction trans = new DatabaseTransaction();
			try
			{
				Cache.CurrentDatabase.ExecuteNoResult(dbCommand);

				// If the procedure throws, Commit is skipped and the exception leaves Save, so
				// Save either returns true or throws.
				trans.Commit();

				System.Data.SqlClient.SqlParameter sParam = new System.Data.SqlClient.SqlParameter();

				sParam= dbCommand.Parameters["@billsUpdates"] as System.Data.SqlClient.SqlParameter;
				// The output value is parsed through its string form; a returned 12 gives
				// BillsUpdates 12 and the message "12 bill(s) Updated".
				BillsUpdates = int.Parse(sParam.Value.ToString());
				success=true;
				Cache.StatusMessage(BillsUpdates + " bill(s) Updated", UserMessageEventEnum.Complete);

			}
			finally
			{
				// Runs on success and on failure, so the transaction is disposed either way.
				trans.Dispose();
			}
			return success;
		}


		#endregion
	
        /// <summary>
        /// Valid
        /// </summary>
		public bool Valid()
		{
			return addDDNotes.Valid();
		}

        /// <summary>
        /// Clear Change Flags
        /// </summary>
		public void ClearChangeFlags()
		{
			addDDNotes.ClearChangeFlags();
		}

        /// <summary>
        /// Changed
        /// </summary>
		public bool Changed()
		{
			return addDDNotes.Changed();
		}
	}
}
