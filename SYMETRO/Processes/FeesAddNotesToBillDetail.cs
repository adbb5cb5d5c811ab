/*
 * Adds a note to the bills of selected students through one stored procedure. The call can be
 * narrowed by payment type and can target interim bills or delete existing interim or main bill
 * notes. The notes, the update-existing flag and the students come from a wrapped
 * FeesAddNotesToBill. The payment type and the three bool flags are held here as attributes. Save
 * sends all of them, reads back the number of bills updated into NoOfBillsUpdated and posts a
 * status message. The payment-type choices are an "<Any>" entry with ID -1 followed by the cached
 * fee payment types.
 */
using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Process)]
	public sealed class FeesAddNotesToBillDetail : ProcessBase
	{

		/// <summary>
		/// The choice list is produced by GetPaymentTypes through the collection reference.
		/// </summary>
		private EntityAttribute paymentTypes = new EntityAttribute(InformationDomainEnum.StudentAdmin,new AbstractCollectionReference(GetPaymentTypes));
		private BoolAttribute	interimBill = new BoolAttribute(InformationDomainEnum.StudentAdmin);
		private BoolAttribute	deleteInterimBillNotes = new BoolAttribute(InformationDomainEnum.StudentAdmin);
		private BoolAttribute	deleteMainBillNotes = new BoolAttribute(InformationDomainEnum.StudentAdmin);

		#region Public properties

		private FeesAddNotesToBill addNotes;

		private int noOfBillsUpdated;
		public int NoOfBillsUpdated
		{
			get {return  noOfBillsUpdated;}
			set {noOfBillsUpdated = value;}
		}

		public FeesAddNotesToBill AddNotes
		{
			get{return addNotes;}
			set{addNotes=value;}
		}

		public EntityAttribute PaymentTypesAttribute
		{
			get{return paymentTypes;}
		}

		public bool InterimBill
		{
			get{return (bool)interimBill;}
			set{interimBill.Value = value;}
		}

		public bool DeleteInterimBillNotes
		{
			get{return (bool)deleteInterimBillNotes;}
			set{deleteInterimBillNotes.Value = value;}
		}

		public bool DeleteMainBillNotes
		{
			get{return (bool)deleteMainBillNotes;}
			set{deleteMainBillNotes.Value = value;}
		}

		public BoolAttribute InterimBillAttribute
		{
			get{return interimBill;}
		}

		public BoolAttribute DeleteMainBillNotesAttribute
		{
			get{return deleteMainBillNotes;}
		}
		public BoolAttribute DeleteInterimBillNotesAttribute
		{
			get{return deleteInterimBillNotes;}
		}

		#endregion
		#region Constructors

		public FeesAddNotesToBillDetail()
		{
			FeesCache.Populate();

			addNotes = new FeesAddNotesToBill();

			// All three flags start false so Save always sends defined values, even when the
			// caller never sets them.
			interimBill.Value = false;
			deleteInterimBillNotes.Value = false;
			deleteMainBillNotes.Value = false;

		}

		#endregion
		#region Save methods

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[DatabaseCommandAttribute("symetro.Fees_pix_FeesAddNotesToBillDetail_Save")]
		public bool Save()
		{

			bool success = false;

			DatabaseXMLParameter dbStudents = new DatabaseXMLParameter();

			IDbCommand dbCommand = this.createDatabaseCommandFromAttribute();

			// Stored procedure - as you can see there is not administartion
			dbCommand.CommandType = CommandType.StoredProcedure;
			
			// command parameters:
			addCommandParameter(dbCommand, "@notes", addNotes.NotesAttribute);
			addCommandParameter(dbCommand, "@update_existing_note", addNotes.UpdateExistingNotes);	
			// The attribute itself is passed, so choosing the "<Any>" entry sends its ID of -1.
			addCommandParameter(dbCommand, "@payment_type_id", paymentTypes);
			addNotes.Students.GenerateXML(dbStudents);
			addCommandParameter(dbCommand, "@student_xml", dbStudents.XMLContent("ID"));
			// These three flags are sent as plain bool values, not as attributes.
			addCommandParameter(dbCommand, "@isInterimBill", interimBill.Value);
			addCommandParameter(dbCommand, "@deleteInterimBillNotes", deleteInterimBillNotes.Value);
			addCommandParameter(dbCommand, "@deleteMainBillNotes", deleteMainBillNotes.Value);

			int billsUpdates=0;
			// This local only seeds the output parameter; the count is read from the parameter
			// after the call.
			addCommandParameter(dbCommand, "@billsUpdates", billsUpdates, ParameterDirection.Output);
			DatabaseTransaction trans = new DatabaseTransaction();
			try
			{
				Cache.CurrentDatabase.ExecuteNoResult(dbCommand);
				
				// If execution throws, Commit is skipped, the finally block disposes the
				// transaction and the exception propagates instead of a false return.
				trans.Commit();

				System.Data.SqlClient.SqlParameter sParam = new System.Data.SqlClient.SqlParameter();

				sParam= dbCommand.Parameters["@billsUpdates"] as System.Data.SqlClient.SqlParameter;
				// The output is parsed through its string form; a returned 3 sets NoOfBillsUpdated
				// to 3 and shows "3 bill(s) Updated".
				NoOfBillsUpdated = int.Parse(sParam.Value.ToString());
				Cache.StatusMessage(NoOfBillsUpdated + " bill(s) Updated", UserMessageEventEnum.Complete);

				success=true;
			}
			finally
			{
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
			return addNotes.Valid();
		}
	
        /// <summary>
        /// Clear Change Flags
        /// </summary>
		public void ClearChangeFlags()
		{
			// Only the wrapped notes object's flags are cleared; the payment-type and flag
			// attributes held here keep theirs.
			addNotes.ClearChangeFlags();
		}

        /// <summary>
        /// Changed
        /// </summary>
		public bool Changed()
		{
			// Reports a change from the notes object, the payment type or either delete flag;
			// InterimBill is not part of this check, so toggling it alone leaves the result false.
			return addNotes.Changed() || paymentTypes.Changed() || this.deleteInterimBillNotes.Changed() || this.deleteMainBillNotes.Changed();
		}

		#region Implementation

		/// <summary>
		/// Static because a field initializer refers to it, and instance members cannot be used
		/// there.
		/// </summary>
		private static AbstractCollection GetPaymentTypes()
		{
			AbstractCollection paymentTypes = new AbstractCollection();
			FeesPaymentType any = new FeesPaymentType();

			// The "<Any>" entry is added first, so it leads the list ahead of every cached type.
			any.Description = "<Any>";
			any.ID = -1;
			paymentTypes.Add(any);

			// The cached payment types follow in the order the cache yields them.
			foreach(FeesPaymentType s in SYMETRO.Entities.FeesCache.PaymentTypes.Value)
			{
				paymentTypes.Add(s);
			}
			return(paymentTypes);

		}

		#endregion
	}

}
