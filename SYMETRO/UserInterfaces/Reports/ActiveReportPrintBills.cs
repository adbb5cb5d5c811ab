/*
 * Fills a bill report from a DataSet, reading one row of its first table per FetchData call and
 * treating consecutive rows with the same payer_student_link_id as one bill. InitializeReport
 * loads the layout, binds sections and controls by index and wires the handlers. DataInitialize
 * then registers unbound fields, and FetchData copies each row into them while keeping running
 * fee, extra and credit sums that restart whenever the id changes. An optional second table
 * supplies balance-forward or statement lines, chosen by the billing settings in FeesCache.
 * Detail_AfterPrint forces page breaks after a set number of lines, and the group footer handlers
 * total each bill and reset the line counter for the next group.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using SYMETRO.Entities;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
namespace SYMETRO.UserInterfaces.Reports
{
	/// <summary>
	/// Summary description for ActiveReportPrintBill.
	/// </summary>
	public class ActiveReportPrintBills : DataDynamics.ActiveReports.ActiveReport
	{
		/// <summary>
		/// To chase student data 
		/// </summary>
		DataSet dataSetPrintBills;

		/// <summary>
		/// to chase number row
		/// </summary>
		int rowCount;
        /// <summary>
        /// NoOfLines
        /// </summary>
        int noOfLines;
        /// <summary>
        /// lineCount
        /// </summary>
        int lineCount;
        /// <summary>
        /// feesSum
        /// </summary>
        double feesSum;
        /// <summary>
        /// extraSum
        /// </summary>
        double extraSum;
        /// <summary>
        /// creditSum
        /// </summary>
        double creditSum;
        /// <summary>
        /// balance B/F
        /// </summary>
        double balancebf;
        /// <summary>
        /// Pyaer_student id
        /// </summary>
        string payer_student1;
        /// <summary>
        /// Payer_student id
        /// </summary>
        string payer_student2;
        /// <summary>
        /// PayerStudent change
        /// </summary>
        bool payerStudentChanged;

        //Designer: Need to be manual change for every change in the designer
        private PageHeader PageHeader;
		/// <summary>
		/// These section and control references are assigned in InitializeReport by section name
		/// and control index, so they must follow the order of controls in the embedded layout.
		/// </summary>
		private TextBox textBoxDate;
		private Label labelYear;
		private TextBox textBoxName;
		private TextBox TextBox12;
		private TextBox year1;
		private TextBox year2;
		private TextBox TextBox11;
		private TextBox term1;
		private TextBox billno1;
		private GroupHeader GroupHeader1;
		private TextBox TextBox18;
		private TextBox TextBox19;
		private TextBox TextBox20;
		private GroupHeader GroupHeader2;
		private Detail Detail;
		private TextBox textBoxPupilRef;
		private TextBox textBoxYear;
		private TextBox textBoxChargeDate;
		private TextBox TextBox14;
		private TextBox pupilref1;
		private TextBox pupilref4;
		private GroupFooter GroupFooter2;
		private TextBox TextBox21;
		private TextBox txtTotalWord;
		private GroupFooter GroupFooter1;
		private TextBox textBoxNetTotal;
		private TextBox textBoxVATTotal;
		private TextBox textBoxTotalDue;
		private TextBox TextBox15;
		private Label Label2;
		private TextBox TextBox16;
		private TextBox TextBox17;
		private TextBox payment_date1;
		private TextBox chargedate1;
		private TextBox chargedate2;
		private TextBox chargedate3;
		private TextBox chargedate4;
		private TextBox chargedate5;
		private TextBox chargedate6;
		private TextBox vatamount1;
		private TextBox pupilref5;
		private PageFooter PageFooter;
		
//End Designer

		/// <summary>
		/// Constructor
		/// </summary>
		public ActiveReportPrintBills(DataSet dataSetPrintBills)
		{
			// InitializeReport runs first so the layout and handlers exist before any state is
			// set; the handlers only fire once the report is run.
			InitializeReport();
			// rowCount is the index of the next Tables[0] row that FetchData reads; starting at 0
			// also lets FetchData recognise the first row.
			rowCount = 0;
			this.dataSetPrintBills = dataSetPrintBills;
            // lineCount starts at 1, the same value GroupFooter1_AfterPrint restores, so every
            // group counts its lines from the same start.
            lineCount = 1;


		}

        /// <summary>
        /// Add balance BF to report
        /// </summary>
        private void printBalanceForward()
        {
            // Stays 0 when there is no second table or no row for the current id.
            double balanceBF = 0;

            //If the number of table in dataset more than 1, it is statement details
            if (dataSetPrintBills.Tables.Count > 1)
            {
                // The table's DefaultView is shared, so its RowFilter is set again to the current
                // id on each call before reading. The id is inserted unquoted; for example, id 42
                // gives the filter payer_student_link_id = 42.
                DataView dataViewStatement = dataSetPrintBills.Tables[1].DefaultView;
                dataViewStatement.RowFilter = "payer_student_link_id = " + payer_student2;

                if (dataViewStatement.Count > 0)
                {
                    if (dataViewStatement.Count > 0)
                    {
                        // Only the first matching row is used; bf_balance is parsed from its
                        // string form, so a null value, which becomes an empty string, makes
                        // double.Parse throw FormatException.
                        balanceBF = double.Parse(dataViewStatement[0]["bf_balance"].ToString());
                    }
                    else
                    {
                        balanceBF = 0;
                    }
                }
            }

            // The fields are written unless the balance is zero under BFNOZERO; in that case ttype
            // and tamount keep whatever an earlier row left. Under BF a zero balance is still
            // printed, as 0.
            if (balanceBF != 0 || FeesCache.ParameterBilling.AdditionalBillSetting.CodeAttribute.Value.ToUpper() != "BFNOZERO")
            {
                // When no opening-balance caption is configured, ttype keeps its earlier value.
                if (FeesCache.ParameterBilling.TextOpenBalTotalAttribute.Value != null)
                {
                    this.Fields["ttype"].Value = FeesCache.ParameterBilling.TextOpenBalTotalAttribute.Value;
                }

                // FetchData reads tamount back into balancebf when the id changes, so this value
                // feeds the total due.
                this.Fields["tamount"].Value = balanceBF.ToString();
            }
        }

        /// <summary>
        /// Print statement details at the end of bill
        /// </summary>
        private void printStatementDetails()
        {
            //If the number of table in dataset more than 1, it is statement details
            if (dataSetPrintBills.Tables.Count > 1)
            {
                // Uses the same shared-view filtering as printBalanceForward; only the first
                // transaction for the id is printed.
                DataView dataViewStatement = dataSetPrintBills.Tables[1].DefaultView;
                dataViewStatement.RowFilter = "payer_student_link_id = " + payer_student2;

                if (dataViewStatement.Count > 0)
                {
                    // The cast requires transaction_date to hold a DateTime; a DBNull there
                    // throws.
                    this.Fields["tdate"].Value = ((DateTime) dataViewStatement[0]["transaction_date"]).ToString("dd-MM-yyyy");
                    this.Fields["ttype"].Value = dataViewStatement[0]["transaction_type"].ToString();
                    this.Fields["tamount"].Value = dataViewStatement[0]["transaction_amount"].ToString();
                }
            }
        }

        /// <summary>
        /// Print payment details at the end of bill (direct debit)
        /// </summary>
        private void printPayementDetail()
        {
            //If the number of table in dataset more than 2, it is statement details
            if (dataSetPrintBills.Tables.Count > 2)
            {
                // Reads the third table, filtered by the current id in the same way, and copies
                // only the first matching row.
                DataView dataViewPayment = dataSetPrintBills.Tables[2].DefaultView;
                dataViewPayment.RowFilter = "payer_student_link_id = " + payer_student2;

                if (dataViewPayment.Count > 0)
                {
                    // payment_date must be a DateTime for the cast; dd_amount is passed through
                    // unconverted.
                    this.Fields["payment_date"].Value = ((DateTime)dataViewPayment[0]["payment_date"]).ToString("dd-MM-yyyy");
                    this.Fields["payment_amount"].Value = dataViewPayment[0]["dd_amount"];
                }
            }
        }

        /// <summary>
        /// Load tag for report
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eArgs"></param>
        private void ActiveReportPrintBills_DataInitialize(object sender, System.EventArgs eArgs)
        {			
			// Registers every unbound field before the first FetchData; each name here must match
			// the names that FetchData and the footer handlers index.
			this.Fields.Add("pupilname");
			this.Fields.Add("payername");
			this.Fields.Add("address");
			this.Fields.Add("term");
			this.Fields.Add("billdate");
			this.Fields.Add("billno");
			this.Fields.Add("pupilref");
			this.Fields.Add("payerref");
			this.Fields.Add("chargedate");
			this.Fields.Add("chargedescription");
			this.Fields.Add("amount");			
			this.Fields.Add("vatrate");			
			this.Fields.Add("vatamount");
			this.Fields.Add("gross");
			this.Fields.Add("girono");
            this.Fields.Add("nooflines");
            this.Fields.Add("fword");
            this.Fields.Add("cword");
            this.Fields.Add("eword");
            this.Fields.Add("fsum");
            this.Fields.Add("csum");
            this.Fields.Add("esum");
            this.Fields.Add("billnotes");
            this.Fields.Add("ttype");
            this.Fields.Add("tdate");
            this.Fields.Add("tamount");
            this.Fields.Add("ddinstruction");
            this.Fields.Add("payment_type");
            this.Fields.Add("payment_date");
            this.Fields.Add("payment_amount");
            this.Fields.Add("payer_student");
            this.Fields.Add("totaldue");
            this.Fields.Add("charge_code_type");
            this.Fields.Add("txtTotalWord");

            // When no line limit is configured, noOfLines stays 0. Because lineCount starts at 1
            // and only grows until it matches, Detail_AfterPrint then never forces a page break.
            if (!FeesCache.ParameterBilling.BillLinesNumberAttribute.IsNull)
            {
                noOfLines = FeesCache.ParameterBilling.BillLinesNumberAttribute.Value;
            }

		}


        /// <summary>
        /// Fecth data
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eArgs"></param>
		private void ActiveReportPrintBills_FetchData(object sender, FetchEventArgs eArgs)
		{
		    // Reading past the last row of Tables[0] ends the report by setting EOF. Any other
		    // exception, from a bad row (wrong date type, unparsable amount), is passed on.
		    try
		    {
                // payer_student1 is the previous row's id, or the current row's id on the first
                // call, so no change of id is seen there. payer_student2 is the current row's id
                // and drives the filters on the other tables.
                payer_student1 = rowCount == 0 ? dataSetPrintBills.Tables[0].Rows[rowCount]["payer_student_link_id"].ToString() : dataSetPrintBills.Tables[0].Rows[rowCount - 1]["payer_student_link_id"].ToString();
                payer_student2 = dataSetPrintBills.Tables[0].Rows[rowCount]["payer_student_link_id"].ToString();
                payerStudentChanged = false;

                // next is the following row's id, or the current id on the last row. As a result,
                // payerStudentChanged is true only on the last row of a group that another group
                // follows. Example: ids A, A, B give false, true, false.
                string next = rowCount == dataSetPrintBills.Tables[0].Rows.Count - 1 ? dataSetPrintBills.Tables[0].Rows[rowCount]["payer_student_link_id"].ToString() : dataSetPrintBills.Tables[0].Rows[rowCount + 1]["payer_student_link_id"].ToString();
                if (payer_student2 != next)
                {
                    payerStudentChanged = true;
                }


                // True on the first row of each new group, such as the third row in the example
                // above. tamount still holds what the previous row's processing left there, so
                // balancebf takes that value before the three sums restart from zero.
                if (payer_student1 != payer_student2)
                {
                    if (this.Fields["tamount"].Value != null)
                    {
                        // double.Parse throws on non-numeric text. Under the STAT settings,
                        // tamount holds a transaction_amount rather than a balance.
                        balancebf = double.Parse(this.Fields["tamount"].Value.ToString());
                    }
                    else
                    {
                        balancebf = 0;
                    }

                    feesSum = 0;
                    creditSum = 0;
                    extraSum = 0;
                }

                //Detail if fields
				
                this.Fields["pupilname"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["student_name"].ToString();
                // Header values are copied as strings; a DBNull becomes an empty string through
                // ToString.
                this.Fields["payername"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["payer_name"].ToString();
                this.Fields["address"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["payer_address"].ToString();
                this.Fields["term"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["term"].ToString();
                this.Fields["billno"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["bill_number"].ToString();
                // bill_date is cast directly, so it must be a non-null DateTime. Any other value
                // throws, and the catch below rethrows it because rowCount is still inside the
                // table.
                this.Fields["billdate"].Value = ((DateTime) dataSetPrintBills.Tables[0].Rows[rowCount]["bill_date"]).ToString("dd-MM-yyyy");
                this.Fields["pupilref"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["pupil_ref"].ToString();
                this.Fields["payerref"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["payer_ref"].ToString();
                this.Fields["ddinstruction"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["direct_debit_instructions"].ToString();
                this.Fields["payment_type"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["payment_type"].ToString();
                this.Fields["billnotes"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["bill_notes"].ToString();
                this.Fields["payer_student"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["payer_student_link_id"].ToString();
                this.Fields["charge_code_type"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["charge_code_type"].ToString();

                // Extra bill lines need a configured code and at least three tables; the helpers
                // themselves read only the second table. NOTHING or any unlisted code adds
                // nothing.
                if (FeesCache.ParameterBilling.AdditionalBillSetting.CodeAttribute.Value != null && dataSetPrintBills.Tables.Count > 2)
                {
                    switch (FeesCache.ParameterBilling.AdditionalBillSetting.CodeAttribute.Value.ToUpper())
                    {
                        case "NOTHING":
                            break;
                        // BF and BFNOZERO share the helper, which checks the setting itself to
                        // skip zero balances under BFNOZERO.
                        case "BF":
                            this.printBalanceForward();
                            break;
                        case "BFNOZERO":
                            this.printBalanceForward();
                            break;
                        // STAT and STATNOZERO both print the first statement row; the helper does
                        // not tell them apart.
                        case "STAT":
                            this.printStatementDetails();
                            break;
                        case "STATNOZERO":
                            this.printStatementDetails();
                            break;
                    }
                }

                //Print giro number
                if (!FeesCache.ParameterBilling.BillStationery.CodeAttribute.IsNull && FeesCache.ParameterBilling.IncrementalGiroNoAttribute.Value)
                {
                    // The stationery codes are compared case-sensitively here, unlike the other
                    // settings, which are upper-cased first.
                    if (FeesCache.ParameterBilling.BillStationery.CodeAttribute.Value == "GIRO" || FeesCache.ParameterBilling.BillStationery.CodeAttribute.Value == "LASERGIRO")
                    {
                        // giro_number is passed through without conversion.
                        this.Fields["girono"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["giro_number"];
                    }
                }

                if (FeesCache.ParameterBilling.PrintChargeDateAttribute.Value)
                {
                    // charge_date must be a DateTime; a null value throws, and the rethrow below
                    // ends the run.
                    this.Fields["chargedate"].Value = ((DateTime) dataSetPrintBills.Tables[0].Rows[rowCount]["charge_date"]).ToString("dd-MM-yyyy");
                }
                else
                {
                    this.Fields["chargedate"].Value = "";
                    // Blanks the detail text box itself as well as its field.
                    this.textBoxChargeDate.Text = "";
                }
				
                this.Fields["chargedescription"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["charge_description"].ToString();
				
                double amount;
                // DBNull.ToString() is empty, so a null amount counts as 0 in gross and in the
                // sums.
                if (dataSetPrintBills.Tables[0].Rows[rowCount]["amount"].ToString() != "")
                {
                    amount = System.Convert.ToDouble(dataSetPrintBills.Tables[0].Rows[rowCount]["amount"]);
                    this.Fields["amount"].Value = amount;
                }
                else
                {
                    amount = 0;
                    this.Fields["amount"].Value = amount;
                }
				
                double vat;
                double gross;

                // With VAT applied, gross = amount + vat_amount; for example, 100 and 17.50 give
                // 117.50. Without VAT, vat_amount is ignored and gross = amount. Empty VAT columns
                // print as the string 0.00, while real values are passed through unconverted.
                if (FeesCache.ParameterSetting.VatAppliedAttribute.Value)
                {
                    this.Fields["vatrate"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["vat_rate"].ToString() == "" ? "0.00" : dataSetPrintBills.Tables[0].Rows[rowCount]["vat_rate"];
                    this.Fields["vatamount"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["vat_amount"].ToString()  == "" ? "0.00" : dataSetPrintBills.Tables[0].Rows[rowCount]["vat_amount"];

                    if (dataSetPrintBills.Tables[0].Rows[rowCount]["vat_amount"].ToString() == "" )
                        vat=0;
                    else
                        vat = System.Convert.ToDouble(dataSetPrintBills.Tables[0].Rows[rowCount]["vat_amount"]);
				
					
                    gross = amount + vat;
                }
                else 
                {
                    gross = amount;
                }
                this.Fields["gross"].Value = gross;

                //Arrange sum in PBS format
                if (dataSetPrintBills.Tables[0].Rows[rowCount]["charge_code_type"].ToString().ToUpper() == "FEE")
                {
                    // Gross is added to the sum for its charge type, compared after upper-casing.
                    // Any other type adds to none of the sums and leaves txtTotalWord as the
                    // previous row set it.
                    this.Fields["txtTotalWord"].Value = FeesCache.ParameterBilling.TextFeesTotalAttribute.Value;
                    feesSum += gross;

                }
                else if (dataSetPrintBills.Tables[0].Rows[rowCount]["charge_code_type"].ToString().ToUpper() == "EXTRA")
                {
                    this.Fields["txtTotalWord"].Value = FeesCache.ParameterBilling.TextExtrasTotalAttribute.Value;
                    extraSum += gross;

                }
                else if (dataSetPrintBills.Tables[0].Rows[rowCount]["charge_code_type"].ToString().ToUpper() == "CREDIT")
                {
                    this.Fields["txtTotalWord"].Value = FeesCache.ParameterBilling.TextCreditTotalAttribute.Value;
                    creditSum += gross;
                }

                // The subtotal fields are rewritten on every row, so they hold the running sums up
                // to this row. A code other than the three listed leaves them unchanged, and the
                // code value must not be null here because ToUpper is called on it.
                if (FeesCache.ParameterBilling.BillSubTotalSetting.CodeAttribute.Value.ToUpper() == "NOTHING")
                {
                    this.Fields["fword"].Value = "";
                    this.Fields["cword"].Value = "";
                    this.Fields["eword"].Value = "";
                    this.Fields["fsum"].Value = "";
                    this.Fields["csum"].Value = "";
                    this.Fields["esum"].Value = "";

                }
                else if (FeesCache.ParameterBilling.BillSubTotalSetting.CodeAttribute.Value.ToUpper() == "SEP")
                {
                    this.Fields["fword"].Value = FeesCache.ParameterBilling.TextFeesTotalAttribute.Value;
                    this.Fields["cword"].Value = FeesCache.ParameterBilling.TextCreditTotalAttribute.Value;
                    this.Fields["eword"].Value = FeesCache.ParameterBilling.TextExtrasTotalAttribute.Value;
                    this.Fields["fsum"].Value = feesSum;
                    this.Fields["csum"].Value = creditSum;
                    this.Fields["esum"].Value = extraSum;

                }
                else if (FeesCache.ParameterBilling.BillSubTotalSetting.CodeAttribute.Value.ToUpper() == "COMB")
                {
                    // COMB folds credits into the fee subtotal; for example, feesSum 300 and
                    // creditSum 50 give fsum 350. cword and csum keep their earlier values.
                    this.Fields["fword"].Value = FeesCache.ParameterBilling.TextFeesTotalAttribute.Value + " & " + FeesCache.ParameterBilling.TextCreditTotalAttribute.Value;
                    this.Fields["fsum"].Value = feesSum + creditSum;
                    this.Fields["eword"].Value = FeesCache.ParameterBilling.TextExtrasTotalAttribute.Value;
                    this.Fields["esum"].Value = extraSum;

                }

                // rowCount advances only after a whole row succeeds, which lets the catch tell a
                // bad row, whose index is still inside the table, from the read past the end.
                rowCount++;
				
                eArgs.EOF=false;
		    }
			catch
            {
                // Example: with 5 rows, the sixth call sees rowCount 5, fails on Rows[5] and sets
                // EOF. An empty table ends the report on the first call.
                if (rowCount < dataSetPrintBills.Tables[0].Rows.Count)
                {
                    throw;
                }
                eArgs.EOF=true;
			}
		}

        /// <summary>
        /// GroupFooter1 format
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eArgs"></param>
		private void GroupFooter1_Format(object sender, System.EventArgs eArgs)
		{
		    // Reads the net and VAT totals as text from this footer's own text boxes, so their
		    // displayed text must parse as numbers in the current culture.
		    double  totalDue = 0;

            if (!FeesCache.ParameterSetting.VatAppliedAttribute.Value)
            {
                this.textBoxVATTotal.Text = "";
                // Without VAT the VAT box is blanked and never parsed.
                totalDue = Convert.ToDouble(this.textBoxNetTotal.Text);
            }
            else 
            {
                totalDue = Convert.ToDouble(this.textBoxNetTotal.Text) + Convert.ToDouble(this.textBoxVATTotal.Text);
            }

            // Under BF or BFNOZERO, the balancebf captured in FetchData at the last change of id
            // is added; for example, net 200, VAT 35 and balance 15 give 250.
            if (FeesCache.ParameterBilling.AdditionalBillSetting.CodeAttribute.Value.ToUpper() == "BF" || FeesCache.ParameterBilling.AdditionalBillSetting.CodeAttribute.Value.ToUpper() == "BFNOZERO")
            {
                totalDue = totalDue + balancebf;
            }
   
            // The format keeps two decimals and at least one integer digit, with no thousands
            // separators; for example, 250 gives 250.00 and 0.456 gives 0.46.
            this.textBoxTotalDue.Text = totalDue.ToString("###########0.00");
		}

        /// <summary>
        /// Detail_AfterPrint
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eArgs"></param>
        private void Detail_AfterPrint(object sender, System.EventArgs eArgs)
        {
            // Counts the detail lines printed in the current group.
            lineCount++;
            // NewPage is reset each time so that a forced break applies only to the one detail
            // line that reached the limit.
            this.Detail.NewPage = DataDynamics.ActiveReports.NewPage.None;

            // A break is forced when the count reaches noOfLines, but not after a row that the
            // FetchData flag marks as the last of its group. Example with noOfLines 3: lineCount
            // goes 2 then 3, so a group's first page holds two lines; after the reset to 0, later
            // pages hold three.
            if (lineCount == noOfLines && !payerStudentChanged)
            {
                this.Detail.NewPage = DataDynamics.ActiveReports.NewPage.After;

                lineCount = 0;
            }
        }

        /// <summary>
        /// GroupFooter1_AfterPrint
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eArgs"></param>
        private void GroupFooter1_AfterPrint(object sender, System.EventArgs eArgs)
        {
            //Designer: Bug in the ActiveReports, with duplication:
            //Need to reassign the fields in the grouperheader if after printing the group newpage is on,
            //will give pseudo null exceptions wrapped in a ApplicationException due to the
            //fact that the fields will be printed twice: once before and once after page change

            if (FeesCache.ParameterBilling.BillSubTotalSetting.CodeAttribute.Value.ToUpper() == "NOTHING")
            {
                this.Fields["fword"].Value = "";
                this.Fields["cword"].Value = "";
                this.Fields["eword"].Value = "";
                this.Fields["fsum"].Value = "";
                this.Fields["csum"].Value = "";
                this.Fields["esum"].Value = "";

            }
            else if (FeesCache.ParameterBilling.BillSubTotalSetting.CodeAttribute.Value.ToUpper() == "SEP")
            {
               this.Fields["fword"].Value = FeesCache.ParameterBilling.TextFeesTotalAttribute.Value;
               this.Fields["cword"].Value = FeesCache.ParameterBilling.TextCreditTotalAttribute.Value;
               this.Fields["eword"].Value = FeesCache.ParameterBilling.TextExtrasTotalAttribute.Value;
               this.Fields["fsum"].Value = feesSum;
               this.Fields["csum"].Value = creditSum;
               this.Fields["esum"].Value = extraSum;

            }
            else if (FeesCache.ParameterBilling.BillSubTotalSetting.CodeAttribute.Value.ToUpper() == "COMB")
            {
                // Unlike FetchData, the COMB branch here leaves eword and esum as they are.
                this.Fields["fword"].Value = FeesCache.ParameterBilling.TextFeesTotalAttribute.Value + " & " + FeesCache.ParameterBilling.TextCreditTotalAttribute.Value;
                this.Fields["fsum"].Value = feesSum + creditSum;
            }

            // Restores the starting count, so the next group's page breaks are counted from 1, as
            // after the constructor.
            lineCount = 1;
        }

		private void ActiveReportPrintBills_ReportStart(object sender, System.EventArgs eArgs)
		{
		} 

		private void ActiveReportPrintBills_ReportEnd(object sender, System.EventArgs eArgs)
		{
			// Sets MaxPages to the page number reached when the run ends.
			this.MaxPages = PageNumber;
		}

        /// <summary>
        /// ActiveReport designer code
        /// </summary>
		public void InitializeReport()
		{
			// Loads the .rpx layout embedded in this assembly under that resource name. The
			// section and control lookups below depend on its section names and control order; for
			// example, Controls[2] of Detail must be the charge date box.
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportPrintBills.rpx");
			this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
			this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
			this.GroupHeader2 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader2"]));
			this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
			this.GroupFooter2 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter2"]));
			this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
			this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
			this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.PageHeader)).Controls[0]));
			this.labelYear = ((DataDynamics.ActiveReports.Label)(((DataDynamics.ActiveReports.Section)(this.PageHeader)).Controls[1]));
			this.textBoxName = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.PageHeader)).Controls[2]));
			this.TextBox12 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.PageHeader)).Controls[3]));
			this.year1 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.PageHeader)).Controls[4]));
			this.year2 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.PageHeader)).Controls[5]));
			this.TextBox11 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.PageHeader)).Controls[6]));
			this.term1 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.PageHeader)).Controls[7]));
			this.billno1 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.PageHeader)).Controls[8]));
			this.TextBox18 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.GroupHeader1)).Controls[0]));
			this.TextBox19 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.GroupHeader1)).Controls[1]));
			this.TextBox20 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.GroupHeader1)).Controls[2]));
			this.textBoxPupilRef = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.Detail)).Controls[0]));
			this.textBoxYear = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.Detail)).Controls[1]));
			this.textBoxChargeDate = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.Detail)).Controls[2]));
			this.TextBox14 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.Detail)).Controls[3]));
			this.pupilref1 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.Detail)).Controls[4]));
			this.pupilref4 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.Detail)).Controls[5]));
			this.TextBox21 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.GroupFooter2)).Controls[0]));
			this.txtTotalWord = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.GroupFooter2)).Controls[1]));
			this.textBoxNetTotal = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.GroupFooter1)).Controls[0]));
			this.textBoxVATTotal = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.GroupFooter1)).Controls[1]));
			this.textBoxTotalDue = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.GroupFooter1)).Controls[2]));
			this.TextBox15 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.GroupFooter1)).Controls[3]));
			this.Label2 = ((DataDynamics.ActiveReports.Label)(((DataDynamics.ActiveReports.Section)(this.GroupFooter1)).Controls[4]));
			this.TextBox16 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.GroupFooter1)).Controls[5]));
			this.TextBox17 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.GroupFooter1)).Controls[6]));
			this.payment_date1 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.GroupFooter1)).Controls[7]));
			this.chargedate1 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.GroupFooter1)).Controls[8]));
			this.chargedate2 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.GroupFooter1)).Controls[9]));
			this.chargedate3 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.GroupFooter1)).Controls[10]));
			this.chargedate4 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.GroupFooter1)).Controls[11]));
			this.chargedate5 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.GroupFooter1)).Controls[12]));
			this.chargedate6 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.GroupFooter1)).Controls[13]));
			this.vatamount1 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.GroupFooter1)).Controls[14]));
			this.pupilref5 = ((DataDynamics.ActiveReports.TextBox)(((DataDynamics.ActiveReports.Section)(this.GroupFooter1)).Controls[15]));
			// The handlers are wired last, after every reference they use has been bound; none of
			// them fires until the report is run.
			this.DataInitialize += new System.EventHandler(this.ActiveReportPrintBills_DataInitialize);
			this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportPrintBills_FetchData);
			this.GroupFooter1.Format += new System.EventHandler(this.GroupFooter1_Format);
			this.Detail.AfterPrint += new System.EventHandler(this.Detail_AfterPrint);
			this.GroupFooter1.AfterPrint += new System.EventHandler(this.GroupFooter1_AfterPrint);
			this.ReportStart += new System.EventHandler(this.ActiveReportPrintBills_ReportStart);
			this.ReportEnd += new System.EventHandler(this.ActiveReportPrintBills_ReportEnd);
			
		}
	}
}
