/*
 * Builds a fees transaction list report and exports it as CSV. The constructor fills the fees
 * cache and sets a default date range, which later feeds the stored procedure. Preview sends the
 * payer selection as XML, together with both dates, to a stored procedure. It keeps the result in
 * Data and then adds a per payer and pupil running total to its first table.
 * ExportTransactionListsToCSV expects a table shaped like that result, including the running_total
 * column that Preview adds. It inserts a brought-forward balance row ahead of each payer and pupil
 * group, then writes headers and values to the given writer.
 */
using System;
using System.IO;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Summary description for FeesTransactionListDetail.
	/// </summary>
	public sealed class FeesTransactionListDetail : ProcessBase
	{
		#region constants
		/// <summary>
		/// Result set column names. setColumnCaptions compares them with the lower-cased column
		/// name, so the ones used there are written in lower case.
		/// </summary>
		private const string PAYER_REF					  = "payer_ref";
		private const string PAYER_NAME				  = "payer_name";
		private const string PUPIL_REF					  = "pupil_ref";
		private const string PUPIL_NAME				  = "pupil_name";
		private const string PAYMENT_TYPE				  = "payment_type";
		private const string BATCH_NUMBER				  = "batch_number";
		private const string SEQ_NO						  = "sequence_no";
		private const string TRANSACTION_TYPE			  = "transaction_type";
		private const string TRANSACTION_DATE			  = "transaction_date";
		private const string TRANSACTION_REF			  = "transaction_reference";
		private const string AMOUNT					        = "amount";
		private const string OUTSTANDING_AMOUNT		=	"outstandingamount";
		private const string AMOUNT_ALLOCATED			  = "allocamount";
		private const string RUNNING_TOTAL				  = "running_total";
		private const string BALANCE						  = "payerbalance";
		private const string VAT_AMOUNT             = "vat_amount";
        /// <summary>
        /// The payer and pupil ids together form the grouping key for running totals and
        /// brought-forward rows. Because they end in "_id", the export drops them from the output.
        /// </summary>
        private const string PAYER_ID               = "payer_id";
        private const string PUPIL_ID               = "pupil_id";
        /// <summary>
        /// Brought-forward balance figures repeat on each row of a group. The export uses them to
        /// build the "B/F Balance" row but never writes them as columns.
        /// </summary>
        private const string BF_BALANCE = "bfBalance";
        private const string BF_BALANCE_ALLOC_AMOUNT = "bfBalanceAllocAmount";
        private const string BF_BALANCE_UNALLOC_AMOUNT = "bfBalanceUnAllocAmount";

        /// <summary>
        /// Friendly header texts, applied as column captions and written as the CSV header line.
        /// </summary>
        private const string PAYER_REF_COL_CAPTION = "Payer Ref";
        private const string PAYER_NAME_COL_CAPTION = "Payer Name";
        private const string PUPIL_REF_COL_CAPTION = "Pupil Ref";
        private const string PUPIL_NAME_COL_CAPTION = "Pupil Name";
        private const string PAYMENT_TYPE_COL_CAPTION = "Payment Type";
        private const string BATCH_NUMBER_COL_CAPTION = "Batch No.";
        private const string SEQ_NO_COL_CAPTION = "Seq. No";
        private const string TRANSACTION_TYPE_COL_CAPTION = "Type";
        private const string TRANSACTION_DATE_COL_CAPTION = "Date";
        private const string TRANSACTION_REF_COL_CAPTION = "Ref";
        private const string AMOUNT_COL_CAPTION = "Amount";
        private const string AMOUNT_ALLOCATED_COL_CAPTION = "Allocated";
        private const string RUNNING_TOTAL_COL_CAPTION = "RunningTotal";
        private const string BALANCE_COL_CAPTION = "Current Payer Balance";
        private const string VAT_AMOUNT_COL_CAPTION = "VAT Amount";
        private const string UNALLOCATED_AMOUNT_COL_CAPTION = "Unallocated";
        #endregion

		#region attributes
		/// <summary>
		/// Transactions this apply to
		/// </summary>
		public SYMETRO.Entities.DateAttribute TransactionFromAttribute { get { return transactionFrom; } }

		/// <summary>
		/// Transactions this apply to
		/// </summary>
		public SYMETRO.Entities.DateAttribute TransactionToAttribute { get { return transactionTo; } }
		#endregion

		#region Properties
		/// <summary>
		/// Transactions this apply to
		/// </summary>
		public DateTime TransactionFrom { get { return transactionFrom.Value; } set { transactionFrom.Value = value; } }

		/// <summary>
		/// Transactions this apply to
		/// </summary>
		public DateTime TransactionTo { get { return transactionTo.Value; } set { transactionTo.Value = value; } }
		#endregion
        
        #region Constants
        /// <summary>
        /// Stored procedure parameter names used by Preview.
        /// </summary>
        private const string PAYER_XML = "@payer_xml";
        private const string TRANSACTION_FROM = "@transaction_from";
        private const string TRANSACTION_TO = "@transaction_to";
        /// <summary>
        /// Transaction type text placed on the synthetic brought-forward rows in the export.
        /// </summary>
        private const string BF_BALANCE_TEXT = "B/F Balance";
        #endregion
        
		/// <summary>
		/// Serialised to XML and passed as the payer selection for Preview.
		/// </summary>
		public FeesBillPayerSummarys PayerSummarys = new FeesBillPayerSummarys();
		/// <summary>
		/// Replaced by each Preview call with the stored procedure result plus the running_total
		/// column.
		/// </summary>
		public DataSet Data = new DataSet();
		/// <summary>
		/// Backing attributes for the date range. The public properties read and write their Value.
		/// </summary>
		SYMETRO.Entities.DateAttribute transactionFrom = new SYMETRO.Entities.DateAttribute(InformationDomainEnum.Integer);
		SYMETRO.Entities.DateAttribute transactionTo = new SYMETRO.Entities.DateAttribute(InformationDomainEnum.Integer);
        public bool ShowBFBalance = true;

		/// <summary>
		/// Create the report
		/// </summary>
		public FeesTransactionListDetail()
		{
			//ensure cache is populated
			FeesCache.Populate();
            // Runs after FeesCache.Populate because the default start date is read from the cached
            // billing terms.
            initialiseTransactionDates();
		}

		/// <summary>
		/// Produces the transaction list report data with running totals
		/// </summary>
		/// <returns>Data used for the report</returns>
		[DatabaseCommandAttribute("symetro.Fees_pix_FeesTransactionList_Preview")]
		public DataSet Preview()
		{
			// The command text comes from the DatabaseCommandAttribute on Preview.
			IDbCommand command = base.createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;
			//save flags
			DatabaseCommandCreator.addCommandParameter(command, PAYER_XML, PayerSummarys.GetSaveXMLContent());
			DatabaseCommandCreator.addCommandParameter(command, TRANSACTION_FROM, transactionFrom);
			DatabaseCommandCreator.addCommandParameter(command, TRANSACTION_TO, transactionTo);

			//create report data
			using (DatabaseTransaction trans = new DatabaseTransaction())
			{				
				// Data is replaced wholesale, so any earlier result and its running totals are
				// discarded.
				Data = Cache.CurrentDatabase.RetrieveDataSet(command);
				trans.Commit();
			}
			// Running totals are computed in memory after the commit, on the retrieved DataSet
			// only.
			calculateRunningTotal();
			return Data;
		}

		private void calculateRunningTotal()
		{
			// With no tables or no rows, returns without adding the running_total column.
			if(Data.Tables.Count > 0 && Data.Tables[0].Rows.Count > 0)
			{
				// The column is created without a type, and the totals are stored as their
				// ToString text.
				DataColumn dataColumn = new DataColumn(RUNNING_TOTAL);
				Data.Tables[0].Columns.Add(dataColumn);

				double totalAmount = 0.0;
                bool isBFAddedInTotal = false;
                // "0" marks that no group has been seen yet. The first row then adopts its own
                // ids, so it does not count as a change of group.
                string currentPayerId = "0";
                string currentPupilId = "0";

                totalAmount = 0.0;
                isBFAddedInTotal = false;

				foreach(DataRow dataRow in Data.Tables[0].Rows)
				{
                    if (currentPayerId == "0" && currentPupilId == "0")
                    {
                        currentPayerId = dataRow[PAYER_ID].ToString();
                        currentPupilId = dataRow[PUPIL_ID].ToString();
                    }
                    // The total restarts whenever the payer or the pupil id differs from the
                    // previous row.
                    if (currentPayerId != dataRow[PAYER_ID].ToString() || currentPupilId != dataRow[PUPIL_ID].ToString())
                    {
                        totalAmount = 0.0;
                        isBFAddedInTotal = false;
                    }
                    // The brought-forward balance is folded in once per group, on the first row
                    // after a reset, and only when it is non-null and non-zero. For example,
                    // bfBalance 100 with amounts 20 and -50 gives running totals 120 and 70.
                    // isBFAddedInTotal stops the balance being added again if the total later
                    // returns to zero within the same group.
                    if (totalAmount == 0.0 && dataRow[BF_BALANCE] != DBNull.Value && Convert.ToDouble(dataRow[BF_BALANCE]) != 0.0 && !isBFAddedInTotal)
                    {
                        totalAmount += (Convert.ToDouble(dataRow[BF_BALANCE]) + Convert.ToDouble(dataRow[AMOUNT]));
                        isBFAddedInTotal = true;
                    }
                    else
                    {
					    totalAmount += Convert.ToDouble(dataRow[AMOUNT]);
                    }
					// Stored as text using the current culture's number format.
					dataRow[RUNNING_TOTAL] = totalAmount.ToString();

                    // Remembered so the next row can detect a change of payer or pupil.
                    currentPayerId = dataRow[PAYER_ID].ToString();
                    currentPupilId = dataRow[PUPIL_ID].ToString();
				}
			}
		}

		/// <summary>
		/// Changes dt in place: its captions are replaced and the VAT column may be removed. Rows
		/// are written in table order, so each payer and pupil group must be contiguous for one
		/// brought-forward row per group.
		/// </summary>
		public void ExportTransactionListsToCSV(DataTable dt, StreamWriter sr)
		{
            //Replace the existing col headers with the friendly names
            setColumnCaptions(dt);
            
            string strDelim = ",";
			string strQuote = "\"";
			string strReplace = " ";
			string strCrLf = "\r\n";
			int iFirstCol = 0;
            
            //Remove VAT column if VAT is not applied
            if (!(SYMETRO.Entities.FeesCache.ParameterSetting.VatAppliedAttribute.IsNull) && !SYMETRO.Entities.FeesCache.ParameterSetting.VatAppliedAttribute.Value)
			{
				dt.Columns.Remove(VAT_AMOUNT);
			}

            DataTable dtExtended = new DataTable();
            // Clone copies the schema without rows, so dtExtended has the same columns, including
            // running_total.
            dtExtended = dt.Clone();
            // Holds the ids of the last group that received a brought-forward row. Groups with no
            // balance leave these unchanged.
            int payerId = 0, pupilId = 0;
            DataRow dr;
            foreach (DataRow dataRow in dt.Rows)
            {
                // A "B/F Balance" row goes before the first row of a group whose balance is
                // non-zero. For example, rows for ids (1,1) with balance 50, (1,1) with 50, then
                // (2,3) with 0 produce one B/F row, placed ahead of the first (1,1) row.
                if (dataRow[BF_BALANCE] != DBNull.Value && Convert.ToDouble(dataRow[BF_BALANCE]) != 0.0)
                {
                    if (Convert.ToInt32(dataRow[PAYER_ID]) != payerId || Convert.ToInt32(dataRow[PUPIL_ID]) != pupilId)
                    {
                        dr = dtExtended.NewRow();
                        dr[PAYER_REF] = dataRow[PAYER_REF].ToString();
                        dr[PAYER_NAME] = dataRow[PAYER_NAME].ToString();
                        dr[PUPIL_REF] = dataRow[PUPIL_REF].ToString();
                        dr[PUPIL_NAME] = dataRow[PUPIL_NAME].ToString();
                        dr[TRANSACTION_TYPE] = BF_BALANCE_TEXT;
                        // The synthetic row shows the balance as both its amount and its running
                        // total, with allocated and unallocated parts taken from the matching
                        // brought-forward columns.
                        dr[AMOUNT] = dataRow[BF_BALANCE].ToString();
                        dr[AMOUNT_ALLOCATED] = dataRow[BF_BALANCE_ALLOC_AMOUNT].ToString();
                        dr[RUNNING_TOTAL] = dataRow[BF_BALANCE].ToString();
                        dr[OUTSTANDING_AMOUNT] = dataRow[BF_BALANCE_UNALLOC_AMOUNT].ToString();
                        dtExtended.Rows.Add(dr);

                        payerId = Convert.ToInt32(dataRow[PAYER_ID]);
                        pupilId = Convert.ToInt32(dataRow[PUPIL_ID]);
                    }
                }
                // The original row always follows any inserted brought-forward row.
                dtExtended.ImportRow(dataRow);
            }
            
            //Remove the id columns and write the headers, skipping the b/f balance amounts
            foreach (DataColumn dc in dt.Columns)
            {
                // Iterates dt but removes from dtExtended, so the row loop below never sees the id
                // columns. Each header is followed by a space and a comma, which leaves a trailing
                // comma on the header line.
                if (dc.ColumnName.ToLower().EndsWith("_id")) { dtExtended.Columns.Remove(dc.ColumnName.ToString()); }
                else
                {
                    if (dc.ColumnName != BF_BALANCE
                        && dc.ColumnName != BF_BALANCE_ALLOC_AMOUNT
                        && dc.ColumnName != BF_BALANCE_UNALLOC_AMOUNT) 
                    {
                        sr.Write(dc.Caption + strReplace + strDelim);
                    }
                }
            }
			sr.Write(strCrLf);

            string sHeader;
			foreach (DataRow dataRow in dtExtended.Rows)
			{
				// Column indexes refer to dtExtended after the id columns are removed. A comma is
				// written before each emitted value except the one at index 0.
				for (int i = iFirstCol; i < dataRow.ItemArray.Length; i++)
				{
                    if (dataRow.Table.Columns[i].ColumnName != BF_BALANCE
                        && dataRow.Table.Columns[i].ColumnName != BF_BALANCE_ALLOC_AMOUNT
                        && dataRow.Table.Columns[i].ColumnName != BF_BALANCE_UNALLOC_AMOUNT)    
                    {
                        if (i > iFirstCol) { sr.Write(strDelim); }
                        object cellValue = dataRow.ItemArray[i];
                        sHeader = "";
                        // Nulls become a single space. Strings are quoted, and an empty string
                        // becomes a quoted space. Dates are quoted in "dd MMMM yyyy" form. Other
                        // values, such as numbers, are written unquoted using ToString.
                        if (cellValue is System.DBNull) { sHeader = strReplace; }
                        else if (cellValue is string)
                        {
                            string strTemp = cellValue.ToString();
                            if (strTemp.Length == 0)
                                strTemp = strReplace;
                            sHeader = strQuote + strTemp + strQuote;
                        }
                        else if (cellValue is DateTime)
                        {
                            DateTime dateTemp = (DateTime)cellValue;
                            sHeader = strQuote + dateTemp.ToString("dd MMMM yyyy") + strQuote;
                        }
                        else { sHeader = cellValue.ToString(); }
                        sr.Write(sHeader);
                    }
				}
				sr.Write(strCrLf);
            }
		}
        /// <summary>
        /// Matches on the lower-cased column name. Columns with no match keep their existing
        /// caption.
        /// </summary>
        private void setColumnCaptions(DataTable dt)
        {
            foreach (DataColumn dc in dt.Columns)
            {
                switch (dc.ColumnName.ToLower())
                {
                    case PAYER_REF: dc.Caption = PAYER_REF_COL_CAPTION;
                        break;
                    case PAYER_NAME: dc.Caption = PAYER_NAME_COL_CAPTION;
                        break;
                    case PUPIL_REF: dc.Caption = PUPIL_REF_COL_CAPTION;
                        break;
                    case PUPIL_NAME: dc.Caption = PUPIL_NAME_COL_CAPTION;
                        break;
                    case PAYMENT_TYPE: dc.Caption = PAYMENT_TYPE_COL_CAPTION;
                        break;
                    case BATCH_NUMBER: dc.Caption = BATCH_NUMBER_COL_CAPTION;
                        break;
                    case SEQ_NO: dc.Caption = SEQ_NO_COL_CAPTION;
                        break;
                    case TRANSACTION_TYPE: dc.Caption = TRANSACTION_TYPE_COL_CAPTION;
                        break;
                    case TRANSACTION_DATE: dc.Caption = TRANSACTION_DATE_COL_CAPTION;
                        break;
                    case TRANSACTION_REF: dc.Caption = TRANSACTION_REF_COL_CAPTION;
                        break;
                    case AMOUNT: dc.Caption = AMOUNT_COL_CAPTION;
                        break;
                    case OUTSTANDING_AMOUNT: dc.Caption = UNALLOCATED_AMOUNT_COL_CAPTION;
                        break;
                    case AMOUNT_ALLOCATED: dc.Caption = AMOUNT_ALLOCATED_COL_CAPTION;
                        break;
                    case RUNNING_TOTAL: dc.Caption = RUNNING_TOTAL_COL_CAPTION;
                        break;
                    case BALANCE: dc.Caption = BALANCE_COL_CAPTION;
                        break;
                    case VAT_AMOUNT: dc.Caption = VAT_AMOUNT_COL_CAPTION;
                        break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// The end date defaults to now, and the start date to the creation date of the billing
        /// term at index 0, when any exist. Otherwise the start keeps the attribute's initial
        /// value. Both dates are then marked required.
        /// </summary>
        private void initialiseTransactionDates()
        {
            TransactionTo = DateTime.Now;
            if (SYMETRO.Entities.FeesCache.GetParametersBillingTerms().Count > 0)
            {
                TransactionFrom =
                    ((FeesBillingTerm)SYMETRO.Entities.FeesCache.GetParametersBillingTerms().ItemByIndex(0)).DateCreated;
            }
            transactionFrom.Required = true;
            transactionTo.Required = true;
        }

	}
}
