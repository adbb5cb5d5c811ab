/*
 * Builds printed fee bills from a DataSet, one bill per payer, using the ActiveReports
 * unbound-data model. Table 0 supplies one row per charge line. Tables 1 and 2 are looked up by
 * payer_student_link_id for balance, statement and payment rows. The constructor loads the layout
 * and wires the events. DataInitialize declares the fields, and FetchData then fills them from
 * table 0 one row at a time while keeping per-payer running totals of fees, extras, credits and
 * balance forward. The group footer and detail handlers read that shared state to print totals and
 * force page breaks, with FeesCache settings choosing among the options.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using System.Data;

using SYMETRO.Entities;
using SYMETRO.UserInterfaces;

namespace SYMETRO.UserInterfaces.Reports
{
	public class ActiveReportSingleBillPerPayer : ActiveReport
	{
		/// <summary>
		/// Table 0 holds the charge lines, table 1 the balance or statement rows keyed by
		/// payer_student_link_id, and table 2 the payment rows.
		/// </summary>
		DataSet dataSetPrintBills;
		/// <summary>
		/// Index into table 0 of the row the next FetchData reads; it only moves forward, by one
		/// per successful fetch.
		/// </summary>
		int rowCount;
		/// <summary>
		/// Counts detail lines printed for the current bill page; it starts at 1, is restarted by
		/// GroupFooter1_AfterPrint and is set to 0 after a forced page break.
		/// </summary>
		int lineCount;
		/// <summary>
		/// Running gross totals per charge type for the current payer_ref; they are zeroed when a
		/// row's payer_ref differs from the previous row's.
		/// </summary>
		double feesSum, extraSum, creditSum;
		/// <summary>
		/// Copy of balnceFw taken at the start of each fetch, before any reset for a new payer;
		/// GroupFooter1_Format adds it to the total due and then clears it.
		/// </summary>
		double totalBalanceFW;
		/// <summary>
		/// Despite the names, these hold payer_ref values: the previous row's and the current
		/// row's.
		/// </summary>
		string payername1, payername2;
		/// <summary>
		/// Accumulates tamount values each time the payer_student_link_id changes from one row to
		/// the next within the current payer.
		/// </summary>
		double balnceFw;
		/// <summary>
		/// Previous and current row's payer_student_link_id, compared to detect a change of link.
		/// </summary>
		string payer_student1,payer_student2;
		/// <summary>
		/// Set when the next row has a different payer_ref; it stays false on the last row, which
		/// is compared with itself.
		/// </summary>
		bool payerChanged;

		//GroupHeader1
		private DataDynamics.ActiveReports.PageHeader PageHeader;
		/// <summary>
		/// The section and control variables below are bound by InitializeReport from the loaded
		/// layout.
		/// </summary>
		private DataDynamics.ActiveReports.GroupHeader GroupHeader1;
		private DataDynamics.ActiveReports.TextBox textBoxDate;
		private DataDynamics.ActiveReports.TextBox TextBox12;
		private DataDynamics.ActiveReports.TextBox year1;
		private DataDynamics.ActiveReports.TextBox TextBox11;
		private DataDynamics.ActiveReports.TextBox term1;
		private DataDynamics.ActiveReports.TextBox year3;

		//GroupHeader2
		private DataDynamics.ActiveReports.GroupHeader GroupHeader2;
		private DataDynamics.ActiveReports.TextBox textBoxName;
		private DataDynamics.ActiveReports.TextBox year2;
		private DataDynamics.ActiveReports.TextBox TextBox18;
		private DataDynamics.ActiveReports.TextBox TextBox19;
		private DataDynamics.ActiveReports.TextBox TextBox20;

		//GroupHeader3
		private DataDynamics.ActiveReports.GroupHeader GroupHeader3;

		//Detail
		private DataDynamics.ActiveReports.Detail Detail;
		private DataDynamics.ActiveReports.TextBox textBoxPupilRef;
		private DataDynamics.ActiveReports.TextBox textBoxYear;
		private DataDynamics.ActiveReports.TextBox TextBox13;
		private DataDynamics.ActiveReports.TextBox TextBox14;
		private DataDynamics.ActiveReports.TextBox pupilref1;
		private DataDynamics.ActiveReports.TextBox pupilref4;

		//GroupFooter3
		private DataDynamics.ActiveReports.GroupFooter GroupFooter3;
		private DataDynamics.ActiveReports.TextBox txtTotalWord;
		private DataDynamics.ActiveReports.TextBox TextBox21;

		//GroupFooter2
		private DataDynamics.ActiveReports.GroupFooter GroupFooter2;

		//GroupFooter1
		private DataDynamics.ActiveReports.GroupFooter GroupFooter1;
		private DataDynamics.ActiveReports.TextBox textBoxNetTotal;
		private DataDynamics.ActiveReports.TextBox textBoxTotalDue;
		private DataDynamics.ActiveReports.TextBox textBoxVATTotal;
		private DataDynamics.ActiveReports.TextBox TextBox15;
		private DataDynamics.ActiveReports.Label Label2;
		private DataDynamics.ActiveReports.TextBox TextBox16;
		private DataDynamics.ActiveReports.TextBox TextBox17;
		private DataDynamics.ActiveReports.TextBox payment_date1;
		private DataDynamics.ActiveReports.TextBox chargedate1;
		private DataDynamics.ActiveReports.TextBox chargedate2;
		private DataDynamics.ActiveReports.TextBox chargedate3;
		private DataDynamics.ActiveReports.TextBox chargedate4;
		private DataDynamics.ActiveReports.TextBox chargedate5;
		private DataDynamics.ActiveReports.TextBox chargedate6;
		private DataDynamics.ActiveReports.TextBox vatamount1;
		private DataDynamics.ActiveReports.PageFooter PageFooter;

		public ActiveReportSingleBillPerPayer(DataSet dataSetPrintBills)
		{
			// InitializeReport must run first so the layout and event handlers exist before any
			// data is fetched; lineCount starts at 1, the same value GroupFooter1_AfterPrint
			// restores for each new bill.
			InitializeReport(); 
			rowCount = 0;
			this.dataSetPrintBills = dataSetPrintBills;
			lineCount = 1;
		}

		private void ActiveReportSingleBillPerPayer_DataInitialize(object sender, System.EventArgs eArgs)
		{
			// Declares the unbound fields that FetchData and the footer handlers later set by
			// name; ActiveReports raises this event before the first FetchData.
			Fields.Add("pupilname");
			Fields.Add("payername");

			Fields.Add("address");
			Fields.Add("term");		
		
			Fields.Add("billdate");
			Fields.Add("billno");
			Fields.Add("pupilref");
			
			Fields.Add("payerref");

			Fields.Add("chargedate");

			Fields.Add("chargedescription");
			Fields.Add("amount");

			Fields.Add("vatrate");
			Fields.Add("vatamount");

			Fields.Add("gross");

			Fields.Add("girono");
			Fields.Add("nooflines");

			Fields.Add("fword");
			Fields.Add("cword");
			Fields.Add("eword");
			Fields.Add("fsum");
			Fields.Add("csum");
			Fields.Add("esum");

			Fields.Add("billnotes");
			
			Fields.Add("totaldue");
			Fields.Add("ttype");
			Fields.Add("tdate");
			Fields.Add("tamount");
			Fields.Add("ddinstruction");

			Fields.Add("payment_type");
			Fields.Add("payment_date");
			Fields.Add("payment_amount");
			Fields.Add("payer_student");
			Fields.Add("charge_code_type");
			Fields.Add("payer_student");
			Fields.Add("txtTotalWord");
		}

		private void printBalanceForward()
		{
			//reset b/f
			double b_f=0;
			
			// Takes the first table 1 row for the current row's link id and parses bf_balance;
			// with no match or no table 1, b_f stays 0.
			if(dataSetPrintBills.Tables.Count > 1)
			{
				DataView dView=dataSetPrintBills.Tables[1].DefaultView;
				// The id is inserted unquoted into the filter expression, so it is compared as a
				// number; this filter replaces any earlier filter on the shared DefaultView.
				dView.RowFilter="payer_student_link_id = " + payer_student2;
				if(dView.Count >0)
				{
					if(dView.Count > 0)
						b_f = Double.Parse(dView[0]["bf_balance"].ToString());
					else
						b_f = 0.0;
				}
			}

            // Writes the balance unless it is zero under BFNOZERO; for example, b_f = 0 under
            // BFNOZERO leaves tamount and ttype holding whatever the previous fetch left there.
            if (b_f != 0.0 || FeesCache.ParameterBilling.AdditionalBillSetting.CodeAttribute.Value.ToUpper() != "BFNOZERO")
            {
                // The label is copied only when set, so a null setting keeps the previous ttype.
                if(FeesCache.ParameterBilling.TextOpenBalTotalAttribute.Value != null)
				{
					Fields["ttype"].Value= FeesCache.ParameterBilling.TextOpenBalTotalAttribute.Value;
				}
				

				Fields["tamount"].Value = b_f.ToString();

			}

		}

		private void printStatementDetails()
		{
			// Copies the first table 1 row for the current link into tdate (dd-MM-yyyy), ttype and
			// tamount; with no match, the fields keep earlier values.
			if(dataSetPrintBills.Tables.Count > 1)
			{
				string payerStudent = "";
                payerStudent = Fields["payer_Student"].Value.ToString(); ;
				DataView dView=dataSetPrintBills.Tables[1].DefaultView;
				dView.RowFilter="payer_student_link_id = " + payerStudent;
				if(dView.Count >0)
				{
					Fields["tdate"].Value = ((System.DateTime)dView[0]["transaction_date"]).ToString("dd-MM-yyyy");
					Fields["ttype"].Value = dView[0]["transaction_type"].ToString();
					Fields["tamount"].Value = dView[0]["transaction_amount"].ToString();				
				}
			}
		}

		private void printPayementDetail()
		{
			// Same lookup against table 2, filling payment_date and payment_amount from the first
			// matching row's payment_date and dd_amount.
			if(dataSetPrintBills.Tables.Count > 2)
			{
				string payerStudent = "";
                payerStudent = Fields["payer_Student"].Value.ToString(); ;
				DataView dView=dataSetPrintBills.Tables[2].DefaultView;
				dView.RowFilter="payer_student_link_id = " + payerStudent;
				if(dView.Count >0)
				{
					Fields["payment_date"].Value = ((System.DateTime)dView[0]["payment_date"]).ToString("dd-MM-yyyy");
					Fields["payment_amount"].Value = dView[0]["dd_amount"];				
				}
			}
		}

		private void ActiveReportSingleBillPerPayer_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
		{
            try
            {
                Fields["pupilname"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["student_name"].ToString();
                Fields["payername"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["payer_name"].ToString();

                //PayerName
                payername1 = (rowCount == 0) ? dataSetPrintBills.Tables[0].Rows[rowCount]["payer_ref"].ToString() : dataSetPrintBills.Tables[0].Rows[rowCount - 1]["payer_ref"].ToString();
                payername2 = dataSetPrintBills.Tables[0].Rows[rowCount]["payer_ref"].ToString();

                payerChanged = false;
                // Looks one row ahead; on the last row the current payer_ref is reused, so
                // payerChanged stays false there.
                string payerN = (rowCount == dataSetPrintBills.Tables[0].Rows.Count-1) ? dataSetPrintBills.Tables[0].Rows[rowCount]["payer_ref"].ToString() : dataSetPrintBills.Tables[0].Rows[rowCount+1]["payer_ref"].ToString(); 
                if (payername2 != payerN)
                    payerChanged = true;

                // Captured before the reset below, so after a switch to a new payer it still holds
                // the value built up before this row.
                totalBalanceFW = balnceFw;

                // Rows of one payer must be adjacent for this to work; for example, refs P1, P1,
                // P2 reset the sums only when row 2 is fetched.
                if (payername1 != payername2)
                {
                    feesSum = 0;
                    creditSum = 0;
                    extraSum = 0;
                    balnceFw = 0;
                }

                //payer_student_link_id
                payer_student1 = (rowCount == 0) ? dataSetPrintBills.Tables[0].Rows[rowCount]["payer_student_link_id"].ToString() : dataSetPrintBills.Tables[0].Rows[rowCount - 1]["payer_student_link_id"].ToString();
                payer_student2 = dataSetPrintBills.Tables[0].Rows[rowCount]["payer_student_link_id"].ToString();

                // The tamount added here is the value left by the previous row's fetch, because
                // this row's balance or statement lookup runs further down; blank or
                // whitespace-only text counts as 0.
                if (payer_student1 != payer_student2)
                {
                    if (Fields["tamount"].Value != null)
                    {
                        balnceFw = balnceFw + Double.Parse((Fields["tamount"].Value.ToString().Trim() == "") ? "0" : Fields["tamount"].Value.ToString());
                    }
                }

                Fields["address"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["payer_address"].ToString();
                Fields["term"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["term"].ToString();

                Fields["billno"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["bill_number"].ToString();
                // The cast requires bill_date to hold a DateTime; anything else throws and ends
                // the data through the catch below.
                Fields["billdate"].Value = ((System.DateTime)dataSetPrintBills.Tables[0].Rows[rowCount]["bill_date"]).ToString("dd-MM-yyyy");
                Fields["pupilref"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["pupil_ref"].ToString();
                Fields["payerref"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["payer_ref"].ToString();

                // When the setting is off, the charge date prints as an empty string.
                if (FeesCache.ParameterBilling.PrintChargeDateAttribute.Value)
                {
                    Fields["chargedate"].Value = ((System.DateTime)dataSetPrintBills.Tables[0].Rows[rowCount]["charge_date"]).ToString("dd-MM-yyyy");
                }
                else
                {
                    Fields["chargedate"].Value = "";
                }

                Fields["chargedescription"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["charge_description"].ToString();
                // Notes always come from row 0, so every bill in the run shows the first row's
                // bill_notes.
                Fields["billnotes"].Value = dataSetPrintBills.Tables[0].Rows[0]["bill_notes"].ToString();
                Fields["payer_student"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["payer_student_link_id"].ToString();
                Fields["charge_code_type"].Value = dataSetPrintBills.Tables[0].Rows[rowCount]["charge_code_type"].ToString();
                double amount;
                // A DBNull amount converts to an empty string and is treated as 0.
                if (dataSetPrintBills.Tables[0].Rows[rowCount]["amount"].ToString() != "")
                {
                    amount = System.Convert.ToDouble(dataSetPrintBills.Tables[0].Rows[rowCount]["amount"]);
                    Fields["amount"].Value = amount;
                }
                else
                {
                    amount = 0;
                    Fields["amount"].Value = amount;
                }

                // Runs only when the setting is set and the dataset has more than two tables;
                // NOTHING and any unlisted code leave tamount, ttype and tdate as they were.
                if (FeesCache.ParameterBilling.AdditionalBillSetting.CodeAttribute.Value != null && dataSetPrintBills.Tables.Count > 2)
                {

                    switch (FeesCache.ParameterBilling.AdditionalBillSetting.CodeAttribute.Value.ToUpper())
                    {
                        case "NOTHING": //do nothing
                            break;
                        case "BF":
                            {
                                printBalanceForward();
                            }
                            break;
                        // BFNOZERO shares the BF handler; the skipping of zero balances happens
                        // inside printBalanceForward.
                        case "BFNOZERO":
                            {
                                printBalanceForward();
                            }
                            break;

                        case "STAT":
                            {
                                printStatementDetails();
                            }
                            break;
                        // STATNOZERO calls the same handler as STAT, with no separate zero check
                        // here.
                        case "STATNOZERO":
                            {
                                printStatementDetails();
                            }
                            break;
                    }
                }

                if (FeesCache.ParameterBilling.BillStationery.CodeAttribute.IsNull == false)
                {
                    // The giro number is filled only when incremental giro numbers are on and the
                    // stationery is GIRO or LASERGIRO, and it is always taken from row 0.
                    if (FeesCache.ParameterBilling.IncrementalGiroNoAttribute.Value && (FeesCache.ParameterBilling.BillStationery.CodeAttribute.Value == "GIRO" || FeesCache.ParameterBilling.BillStationery.CodeAttribute.Value == "LASERGIRO"))
                    {
                        Fields["girono"].Value = dataSetPrintBills.Tables[0].Rows[0]["giro_number"].ToString();
                    }
                }

                // With VAT applied, gross is amount plus vat_amount; for example, amount 100 and
                // VAT 17.5 give a gross of 117.5, added to feesSum for a FEE line.
                if (FeesCache.ParameterSetting.VatAppliedAttribute.Value)
                {
                    Fields["vatrate"].Value = (dataSetPrintBills.Tables[0].Rows[rowCount]["vat_rate"].ToString() == "") ? "0.00" : dataSetPrintBills.Tables[0].Rows[rowCount]["vat_rate"];
                    Fields["vatamount"].Value = (dataSetPrintBills.Tables[0].Rows[rowCount]["vat_amount"].ToString() == "") ? "0.00" : dataSetPrintBills.Tables[0].Rows[rowCount]["vat_amount"];

                    double vat;
                    if (dataSetPrintBills.Tables[0].Rows[rowCount]["vat_amount"].ToString() == "")
                    {
                        vat = 0;
                    }
                    else
                    {
                        vat = System.Convert.ToDouble(dataSetPrintBills.Tables[0].Rows[rowCount]["vat_amount"]);
                    }

                    double gross = amount + vat;

                    Fields["gross"].Value = gross;

                    // Charge types other than FEE, EXTRA and CREDIT are added to no sum and leave
                    // txtTotalWord unchanged.
                    if (dataSetPrintBills.Tables[0].Rows[rowCount]["charge_code_type"].ToString().ToUpper() == "FEE")
                    {
                        Fields["txtTotalWord"].Value = FeesCache.ParameterBilling.TextFeesTotalAttribute.Value;
                        feesSum += gross;
                    }
                    else if (dataSetPrintBills.Tables[0].Rows[rowCount]["charge_code_type"].ToString().ToUpper() == "EXTRA")
                    {
                        Fields["txtTotalWord"].Value = FeesCache.ParameterBilling.TextExtrasTotalAttribute.Value;
                        extraSum += gross;
                    }
                    else if (dataSetPrintBills.Tables[0].Rows[rowCount]["charge_code_type"].ToString().ToUpper() == "CREDIT")
                    {
                        Fields["txtTotalWord"].Value = FeesCache.ParameterBilling.TextCreditTotalAttribute.Value;
                        creditSum += gross;
                    }

                    // Subtotal mode: NOTHING blanks all words and sums, SEP shows each sum on its
                    // own, and COMB merges fees with credits.
                    if (FeesCache.ParameterBilling.BillSubTotalSetting.CodeAttribute.Value == "NOTHING")
                    {
                        Fields["fword"].Value = "";
                        Fields["cword"].Value = "";
                        Fields["eword"].Value = "";
                        Fields["fsum"].Value = "";
                        Fields["csum"].Value = "";
                        Fields["esum"].Value = "";
                    }
                    else if (FeesCache.ParameterBilling.BillSubTotalSetting.CodeAttribute.Value == "SEP")
                    {
                        Fields["fword"].Value = FeesCache.ParameterBilling.TextFeesTotalAttribute.Value;
                        Fields["cword"].Value = FeesCache.ParameterBilling.TextCreditTotalAttribute.Value;
                        Fields["eword"].Value = FeesCache.ParameterBilling.TextExtrasTotalAttribute.Value;
                        Fields["fsum"].Value = feesSum;
                        Fields["csum"].Value = creditSum;
                        Fields["esum"].Value = extraSum;
                    }
                    else if (FeesCache.ParameterBilling.BillSubTotalSetting.CodeAttribute.Value == "COMB")
                    {
                        // For example, feesSum 500 and creditSum 50 give fsum 550; cword and csum
                        // are not written in COMB mode, so they keep earlier values.
                        Fields["fword"].Value = FeesCache.ParameterBilling.TextFeesTotalAttribute.Value + " & " + FeesCache.ParameterBilling.TextCreditTotalAttribute.Value;

                        Fields["fsum"].Value = feesSum + creditSum;

                        Fields["eword"].Value = FeesCache.ParameterBilling.TextExtrasTotalAttribute.Value;
                        Fields["esum"].Value = extraSum;
                    }


                }
                else
                {
                    // Without VAT the gross is just the amount, and vatrate, vatamount and the VAT
                    // conversion are skipped; the sums and subtotal fields are handled as in the
                    // VAT branch.
                    double gross = amount;

                    Fields["gross"].Value = gross;

                    if (dataSetPrintBills.Tables[0].Rows[rowCount]["charge_code_type"].ToString().ToUpper() == "FEE")
                    {
                        Fields["txtTotalWord"].Value = FeesCache.ParameterBilling.TextFeesTotalAttribute.Value;
                        feesSum += gross;
                    }
                    else if (dataSetPrintBills.Tables[0].Rows[rowCount]["charge_code_type"].ToString().ToUpper() == "EXTRA")
                    {
                        Fields["txtTotalWord"].Value = FeesCache.ParameterBilling.TextExtrasTotalAttribute.Value;
                        extraSum += gross;
                    }
                    else if (dataSetPrintBills.Tables[0].Rows[rowCount]["charge_code_type"].ToString().ToUpper() == "CREDIT")
                    {
                        Fields["txtTotalWord"].Value = FeesCache.ParameterBilling.TextCreditTotalAttribute.Value;
                        creditSum += gross;
                    }
                    if (FeesCache.ParameterBilling.BillSubTotalSetting.CodeAttribute.Value == "NOTHING")
                    {
                        Fields["fword"].Value = "";
                        Fields["cword"].Value = "";
                        Fields["eword"].Value = "";
                        Fields["fsum"].Value = "";
                        Fields["csum"].Value = "";
                        Fields["esum"].Value = "";
                    }
                    else if (FeesCache.ParameterBilling.BillSubTotalSetting.CodeAttribute.Value == "SEP")
                    {
                        Fields["fword"].Value = FeesCache.ParameterBilling.TextFeesTotalAttribute.Value;
                        Fields["cword"].Value = FeesCache.ParameterBilling.TextCreditTotalAttribute.Value;
                        Fields["eword"].Value = FeesCache.ParameterBilling.TextExtrasTotalAttribute.Value;
                        Fields["fsum"].Value = feesSum;
                        Fields["csum"].Value = creditSum;
                        Fields["esum"].Value = extraSum;
                    }
                    else if (FeesCache.ParameterBilling.BillSubTotalSetting.CodeAttribute.Value == "COMB")
                    {
                        Fields["fword"].Value = FeesCache.ParameterBilling.TextFeesTotalAttribute.Value + " & " + FeesCache.ParameterBilling.TextCreditTotalAttribute.Value;
                        Fields["fsum"].Value = feesSum + creditSum;
                        Fields["eword"].Value = FeesCache.ParameterBilling.TextExtrasTotalAttribute.Value;
                        Fields["esum"].Value = extraSum;
                    }

                }

                // Moves to the next row only after every field was set without an exception.
                rowCount++;
                eArgs.EOF = false;
            }
            catch
            {
                // Any exception in the body ends the data, including the index running past the
                // last row of table 0, a failed date cast or a failed parse.
                eArgs.EOF = true;
            }
		}


		#region ActiveReports Designer generated code

        /// <summary>
        /// Total due of the cuurent payer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eArgs"></param>
		private void GroupFooter1_Format(object sender, System.EventArgs eArgs)
		{
			// Reads the printed net and VAT totals back from their text boxes; for example, net
			// 200 and VAT 35 give 235, and a balance forward of 40 under BF or BFNOZERO gives
			// 275.00.
			double totalDue = 0;

			if(FeesCache.ParameterSetting.VatAppliedAttribute.Value == false)
				{
					// When VAT is off, the VAT box is blanked and only the net total counts.
					textBoxVATTotal.Text = "";
					totalDue = System.Convert.ToDouble(textBoxNetTotal.Text);
				}
				else
				{
					totalDue = System.Convert.ToDouble(textBoxNetTotal.Text) + System.Convert.ToDouble(textBoxVATTotal.Text);
				}
            if (FeesCache.ParameterBilling.AdditionalBillSetting.CodeAttribute.Value.ToUpper() == "BF" || FeesCache.ParameterBilling.AdditionalBillSetting.CodeAttribute.Value.ToUpper() == "BFNOZERO")
			    {
				    totalDue = totalDue + totalBalanceFW;
			    }

			// The format string gives at least one integer digit, no group separators and two
			// decimals.
			textBoxTotalDue.Text = totalDue.ToString("###########0.00");
			// Cleared so a later footer does not add this payer's balance again before the next
			// fetch overwrites it.
			totalBalanceFW=0;
		}

        /// <summary>
        /// Summerize fee,extra and credit sub total
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eArgs"></param>
		private void GroupFooter1_AfterPrint(object sender, System.EventArgs eArgs)
		{
			// Rewrites the subtotal fields with the final sums after the payer's footer prints; in
			// COMB mode only fword and fsum are set here, and eword and esum keep their values.
			if(FeesCache.ParameterBilling.BillSubTotalSetting.CodeAttribute.Value == "NOTHING")
			{
				Fields["fword"].Value = "";
				Fields["cword"].Value = "";
				Fields["eword"].Value = "";						
				Fields["fsum"].Value = "";
				Fields["csum"].Value = "";
				Fields["esum"].Value = "";
			}
			else if (FeesCache.ParameterBilling.BillSubTotalSetting.CodeAttribute.Value == "SEP")
			{
				Fields["fword"].Value = FeesCache.ParameterBilling.TextFeesTotalAttribute.Value;
				Fields["cword"].Value = FeesCache.ParameterBilling.TextCreditTotalAttribute.Value;
				Fields["eword"].Value = FeesCache.ParameterBilling.TextExtrasTotalAttribute.Value;
				Fields["fsum"].Value = feesSum;
				Fields["csum"].Value = creditSum;
				Fields["esum"].Value = extraSum;
			}
			else if (FeesCache.ParameterBilling.BillSubTotalSetting.CodeAttribute.Value =="COMB")
            {
				Fields["fword"].Value =  FeesCache.ParameterBilling.TextFeesTotalAttribute.Value + " & " + FeesCache.ParameterBilling.TextCreditTotalAttribute.Value;
		
				Fields["fsum"].Value = feesSum + creditSum;
			}

			// Restarts the line count for the next bill at the same value the constructor uses.
			lineCount=1;
		}

		private void Detail_AfterPrint(object sender, System.EventArgs eArgs)
		{
			// Clearing NewPage on every line keeps a break set for an earlier line from repeating.
			lineCount++;
			Detail.NewPage=NewPage.None;
			// With BillLinesNumber 10, the count starts at 1, so the first page breaks after 9
			// lines; after the reset to 0, later pages break after 10 lines, and no break is
			// forced on a payer's last line.
			if(lineCount == FeesCache.ParameterBilling.BillLinesNumber && !payerChanged)
			{
				Detail.NewPage=NewPage.After;
				lineCount=0;
			}
		}

		private void ActiveReportSingleBillPerPayer_ReportStart(object sender, System.EventArgs eArgs)
		{
		}

		private void ActiveReportSingleBillPerPayer_ReportEnd(object sender, System.EventArgs eArgs)
		{
			// Records the final page number as the report's page maximum once all pages are
			// generated.
			MaxPages=PageNumber;
		}

		public void InitializeReport()
		{
			// Loads the embedded rpx layout, then binds sections by name and controls by their
			// position in each section's Controls list, so reordering controls in the layout
			// changes which variable each one lands in.
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportSingleBillPerPayer.rpx");
			this.PageHeader = ((DataDynamics.ActiveReports.PageHeader)(this.Sections["PageHeader"]));
			this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader1"]));
			this.textBoxDate = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[0]));
			this.TextBox12 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[1]));
			this.year1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[2]));
			this.TextBox11 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[3]));
			this.term1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[4]));
			this.year3 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader1.Controls[5]));
			this.GroupHeader2 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader2"]));
			this.textBoxName = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[0]));
			this.year2 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[1]));
			this.TextBox18 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[2]));
			this.TextBox19 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[3]));
			this.TextBox20 = ((DataDynamics.ActiveReports.TextBox)(this.GroupHeader2.Controls[4]));
			this.GroupHeader3 = ((DataDynamics.ActiveReports.GroupHeader)(this.Sections["GroupHeader3"]));
			this.Detail = ((DataDynamics.ActiveReports.Detail)(this.Sections["Detail"]));
			this.textBoxPupilRef = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[0]));
			this.textBoxYear = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[1]));
			this.TextBox13 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[2]));
			this.TextBox14 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[3]));
			this.pupilref1 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[4]));
			this.pupilref4 = ((DataDynamics.ActiveReports.TextBox)(this.Detail.Controls[5]));
			this.GroupFooter3 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter3"]));
			this.txtTotalWord = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter3.Controls[0]));
			this.TextBox21 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter3.Controls[1]));
			this.GroupFooter2 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter2"]));
			this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter)(this.Sections["GroupFooter1"]));
			this.textBoxNetTotal = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[0]));
			this.textBoxTotalDue = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[1]));
			this.textBoxVATTotal = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[2]));
			this.TextBox15 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[3]));
			this.Label2 = ((DataDynamics.ActiveReports.Label)(this.GroupFooter1.Controls[4]));
			this.TextBox16 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[5]));
			this.TextBox17 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[6]));
			this.payment_date1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[7]));
			this.chargedate1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[8]));
			this.chargedate2 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[9]));
			this.chargedate3 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[10]));
			this.chargedate4 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[11]));
			this.chargedate5 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[12]));
			this.chargedate6 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[13]));
			this.vatamount1 = ((DataDynamics.ActiveReports.TextBox)(this.GroupFooter1.Controls[14]));
			this.PageFooter = ((DataDynamics.ActiveReports.PageFooter)(this.Sections["PageFooter"]));
			// Attach Report Events
			this.DataInitialize += new System.EventHandler(this.ActiveReportSingleBillPerPayer_DataInitialize);
			this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportSingleBillPerPayer_FetchData);
			this.GroupFooter1.Format += new System.EventHandler(this.GroupFooter1_Format);
			this.GroupFooter1.AfterPrint += new System.EventHandler(this.GroupFooter1_AfterPrint);
			this.Detail.AfterPrint += new System.EventHandler(this.Detail_AfterPrint);
			this.ReportStart += new System.EventHandler(this.ActiveReportSingleBillPerPayer_ReportStart);
			this.ReportEnd += new System.EventHandler(this.ActiveReportSingleBillPerPayer_ReportEnd);
		}

		#endregion		
	}
}
