/*
 * Builds a printed aged-debtors report from the first table of the data held by a
 * FeesAgedDebtorsDetail object, and lays it out according to that object's option flags. The
 * constructor loads the layout, binds every section and control, and stamps the operator's login
 * into the header. When the engine starts, DataInitialize registers one report field per table
 * column plus caption fields, then shows or hides sections and columns from the pupil-details,
 * group-by, address, telephone and special-arrangements flags. FetchData is then called once per
 * record and copies the row at rowCount into those fields until reading a row throws, which ends
 * the data.
 */
using System;
using System.ComponentModel;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using SYMETRO.Entities;
using SYMETRO.Processes;
namespace SYMETRO.UserInterfaces.Reports
{
	public class ActiveReportAgedDebtors : ActiveReport
	{
        /// <summary>
        /// Supplies both the data table read by FetchData and the option flags that DataInitialize
        /// and FetchData use to choose layout and columns.
        /// </summary>
        private FeesAgedDebtorsDetail hostedProcess;
        /// <summary>
        /// Index of the next row of Tables[0] that FetchData will copy. It starts at 0 in the
        /// constructor and only ever increases, by one per row that was read without error.
        /// </summary>
        private int rowCount;
        /// <summary>
        /// Set to the local date with no time part when DataInitialize runs.
        /// </summary>
        private System.DateTime screenDate;

		/// <summary>
		/// InitializeReport has to run before textBoxOperator is touched, because that field stays
		/// null until the layout is loaded and its controls are bound.
		/// </summary>
		public ActiveReportAgedDebtors(FeesAgedDebtorsDetail hostedProcess)
		{
            InitializeReport();
            this.hostedProcess = hostedProcess;
            rowCount = 0;
            // Prints the login of the user held in the application cache in the page header. It is
            // set once per report instance, not per page.
            textBoxOperator.Text = SYMETRO.Entities.Cache.CurrentUser.Login;
        }
        /// <summary>
        /// Runs once before the first FetchData call. Fields are named exactly after the table's
        /// columns, so FetchData can address them by column name. The extra fields carry captions
        /// and the print date and time, which are not part of the data.
        /// </summary>
        private void ActiveReportAgedDebtors_DataInitialize(object sender, System.EventArgs eArgs)
        {			
            // Registers a field for every column, whatever the flags are. A column that FetchData
            // skips because of a flag still has a field; that field just keeps no value.
            for (int colnum = 0; colnum < hostedProcess.Data.Tables[0].Columns.Count; colnum++)
            {   
                this.Fields.Add(hostedProcess.Data.Tables[0].Columns[colnum].ColumnName);       
            }

            // These seven fields have no matching column; their values are set below, once for the
            // whole report, rather than per row.
            this.Fields.Add("date");
            this.Fields.Add("time");
            this.Fields.Add("var1");
            this.Fields.Add("var2");
            this.Fields.Add("var3");
            this.Fields.Add("var4");
            this.Fields.Add("var5");
           
            // Two-digit day, two-digit month and four-digit year, joined by hyphens. This is the
            // same pattern the period captions below use, so all dates on the report look alike.
            this.Fields["date"].Value = System.DateTime.Now.ToString("dd-MM-yyyy");
            // The short time follows the current culture, so its layout (12 or 24 hour) depends on
            // the machine that runs the report.
            this.Fields["time"].Value = System.DateTime.Now.ToShortTimeString();

            // Without pupil details the report prints one line per payer. The pupil column labels,
            // the pupil-level footer (GroupFooter3) and the payer headers (GroupHeader2 and
            // GroupHeader4) are hidden, and the payer's identity is printed in GroupFooter2 and
            // GroupFooter4 instead.
            if(hostedProcess.PupilDetailsAttribute.Value == false)
            {
                labelPupilName.Visible = false;
                labelPupilRef.Visible = false;                
                GroupFooter3.Visible = false;
                GroupFooter2.Visible = true;
                GroupFooter4.Visible = true;
                LabelTotalForPayer.Visible = false;
                GroupHeader2.Visible = false;
                GroupHeader4.Visible = false;
            }
            else
            {
                // With pupil details every payer section is shown, together with the
                // total-for-payer label. The pupil column labels are not touched here, so they
                // keep the visibility set in the layout.
                LabelTotalForPayer.Visible = true;
                GroupFooter3.Visible = true;
                GroupFooter2.Visible = true;
                GroupFooter4.Visible = true;
                GroupHeader2.Visible = true;
                GroupHeader4.Visible = true;
            }

            // The "_f" controls repeat payer data in the footers. They are shown only in
            // payer-only mode, because there GroupHeader2 is hidden and the footer is the only
            // place the payer appears. Each optional column also needs its own flag; for example,
            // address_f shows only when pupil details are off and the address flag is on.
            payer_ref_f.Visible = !hostedProcess.PupilDetailsAttribute.Value;
            payer_name_f.Visible = !hostedProcess.PupilDetailsAttribute.Value;
            // The payment type is left out of the footer line when grouping by payment type,
            // because the group sections then carry it.
            payment_type_f.Visible = (!hostedProcess.PupilDetailsAttribute.Value && !hostedProcess.GroupByAttribute.Value);
            telephoneNo_f.Visible = (!hostedProcess.PupilDetailsAttribute.Value && hostedProcess.TelephoneNoAttribute.Value);
            address_f.Visible = (!hostedProcess.PupilDetailsAttribute.Value && hostedProcess.AddressAttribute.Value);
            label_address_f.Visible = (!hostedProcess.PupilDetailsAttribute.Value && hostedProcess.AddressAttribute.Value);
            spl_arr_f.Visible = (!hostedProcess.PupilDetailsAttribute.Value && hostedProcess.SpecialArrangementsAttribute.Value);
            label_spl_arr_f.Visible = (!hostedProcess.PupilDetailsAttribute.Value && hostedProcess.SpecialArrangementsAttribute.Value);

            // Without grouping, the payment-type group sections (GroupHeader1 and GroupFooter1)
            // are hidden, and the payment type is printed as a column in the payer header instead.
            if (hostedProcess.GroupByAttribute.Value == false)
            {
                GroupHeader1.Visible = false;
                GroupFooter1.Visible = false;
                Labelpayment_type2.Visible = true;
                payment_type2.Visible = true;
            }
            else
            {
                // When grouping, the per-payer payment type column is hidden because the group
                // sections already show it.
                Labelpayment_type2.Visible = false;
                payment_type2.Visible = false;
                // Each payment-type group's footer forces a page break after it, so every payment
                // type starts on a fresh page.
                GroupFooter1.NewPage = NewPage.After;
            }
           
            // These follow their flag alone. labelAddress, address, labelSplArr and
            // spl_arrangements sit in GroupHeader2 and GroupHeader4, so in practice they print
            // only when pupil details are on. labelTelephoneNo sits in the page header and prints
            // in both modes.
            labelAddress.Visible = hostedProcess.AddressAttribute.Value;
            address.Visible = hostedProcess.AddressAttribute.Value;

            labelSplArr.Visible = hostedProcess.SpecialArrangementsAttribute.Value;
            spl_arrangements.Visible = hostedProcess.SpecialArrangementsAttribute.Value;
                
            labelTelephoneNo.Visible = hostedProcess.TelephoneNoAttribute.Value;                      

            // Builds the four age-band captions. Band 1 runs from FromDate1 up to the as-of date.
            // Each older band ends on the day before the next newer band starts, so the bands do
            // not overlap. For example, if FromDate1 is the first of a month, band 2 ends on the
            // last day of the month before it. The captions only read correctly when FromDate1 is
            // after FromDate2, which is after FromDate3; this code does not check that.
            this.Fields["var1"].Value = hostedProcess.FromDate1.ToString("dd-MM-yyyy") + "-" + hostedProcess.ReportAsOfDate.ToString("dd-MM-yyyy");
            this.Fields["var2"].Value = hostedProcess.FromDate2.ToString("dd-MM-yyyy") + "-" + hostedProcess.FromDate1.AddDays(-1).ToString("dd-MM-yyyy");
            this.Fields["var3"].Value = hostedProcess.FromDate3.ToString("dd-MM-yyyy") + "-" + hostedProcess.FromDate2.AddDays(-1).ToString("dd-MM-yyyy");
            // The oldest band is open-ended, so its caption only names its upper limit.
            this.Fields["var4"].Value = "Period before " + hostedProcess.FromDate3.ToString("dd-MM-yyyy");
            this.Fields["var5"].Value = "UnAllocated Amount";
            screenDate = DateTime.Today;
        }

        /// <summary>
        /// Called by the engine for each record. It returns the row at rowCount through the report
        /// fields and sets EOF to false. Once rowCount passes the last row, indexing Rows throws
        /// and the catch sets EOF to true, which ends the data. An empty table therefore ends at
        /// the first call and prints no rows.
        /// </summary>
        private void ActiveReportAgedDebtors_FetchData(object sender, DataDynamics.ActiveReports.ActiveReport.FetchEventArgs eArgs)
        {
            // The catch takes any exception, not only the one from running past the last row. A
            // column the code reads that is missing from the table also ends the data at that row.
            try
            {
                // Every value is stored as text. A null database value becomes an empty string,
                // because DBNull's ToString returns an empty string.
                this.Fields["payment_type" ].Value = hostedProcess.Data.Tables[ 0 ].Rows[ rowCount ][ "payment_type" ].ToString();
                this.Fields[ "payer_id" ].Value = hostedProcess.Data.Tables[ 0 ].Rows[ rowCount ][ "payer_id" ].ToString();

                this.Fields[ "payer_ref" ].Value = hostedProcess.Data.Tables[ 0 ].Rows[ rowCount ][ "payer_ref" ].ToString();
                this.Fields[ "payer_name" ].Value = hostedProcess.Data.Tables[ 0 ].Rows[ rowCount ][ "payer_name" ].ToString();

                this.Fields[ "outstandingAmount" ].Value = hostedProcess.Data.Tables[ 0 ].Rows[ rowCount ][ "outstandingAmount" ].ToString();
                this.Fields[ "period1_amount" ].Value = hostedProcess.Data.Tables[ 0 ].Rows[ rowCount ][ "period1_amount" ].ToString();
                this.Fields[ "period2_amount" ].Value = hostedProcess.Data.Tables[ 0 ].Rows[ rowCount ][ "period2_amount" ].ToString();
                this.Fields[ "period3_amount" ].Value = hostedProcess.Data.Tables[ 0 ].Rows[ rowCount ][ "period3_amount" ].ToString();
                this.Fields[ "period4_amount" ].Value = hostedProcess.Data.Tables[ 0 ].Rows[ rowCount ][ "period4_amount" ].ToString();
                this.Fields[ "unallocated_amount" ].Value = hostedProcess.Data.Tables[ 0 ].Rows[ rowCount ][ "unallocated_amount" ].ToString();
                this.Fields[ "next_bill" ].Value = hostedProcess.Data.Tables[ 0 ].Rows[ rowCount ][ "next_bill" ].ToString();

                // Pupil columns are read only when the pupil-details flag is on. When it is off,
                // the table does not need to contain them.
                if(hostedProcess.PupilDetailsAttribute.Value) // End user wants to see details of Pupils
                {
                    this.Fields[ "payer_student_link_id" ].Value = hostedProcess.Data.Tables[ 0 ].Rows[ rowCount ][ "payer_student_link_id" ].ToString();
                    this.Fields[ "pupil_ref" ].Value = hostedProcess.Data.Tables[ 0 ].Rows[ rowCount ][ "pupil_ref" ].ToString();
                    this.Fields[ "pupil_name" ].Value = hostedProcess.Data.Tables[ 0 ].Rows[ rowCount ][ "pupil_name" ].ToString();
                }
                // Address, telephone and special-arrangements columns are likewise read only when
                // their flags are set. When a flag is off, that field keeps no value and the table
                // does not need that column.
                if(hostedProcess.AddressAttribute.Value) // End user wants to see Address of Payer
                {
                    this.Fields[ "address" ].Value = hostedProcess.Data.Tables[ 0 ].Rows[ rowCount ][ "address" ].ToString();
                }
                if(hostedProcess.TelephoneNoAttribute.Value) // End user wants to see Telephone No of Payer
                {
                    this.Fields[ "telephoneNo" ].Value = hostedProcess.Data.Tables[ 0 ].Rows[ rowCount ][ "telephoneNo" ].ToString();
                }

                if(hostedProcess.SpecialArrangementsAttribute.Value) // End user wants to see Comments of Payer
                {
                    this.Fields[ "spl_arrangements" ].Value = hostedProcess.Data.Tables[ 0 ].Rows[ rowCount ][ "spl_arrangements" ].ToString();
                }
                
                // The cursor moves only after the whole row has been read. If a read fails partway
                // through, rowCount stays put and the catch ends the data.
                rowCount = rowCount + 1;
                // Setting EOF to false tells the engine a record was supplied, so it calls
                // FetchData again for the next one.
                eArgs.EOF = false;
            }

            catch
            {
                // Reached both at the normal end of the rows and on any failed read. From here the
                // engine stops fetching and prints the group and report footers.
                eArgs.EOF = true;
            }
        }

        #region ActiveReport Designer generated code

        /// <summary>
        /// Loads the layout resource named below from the assembly of this type. It then binds
        /// sections by name and controls by their position inside each section. The positions must
        /// match the order in the layout file. If the layout is reordered, a field gets the wrong
        /// control or the cast throws InvalidCastException. Both event handlers are hooked last.
        /// </summary>
        public void InitializeReport()
        {
			this.LoadLayout( this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportAgedDebtors.rpx" );

            // Section names must match the layout exactly. The cast fails if a section of that
            // name is of another kind, for example a header bound as a footer.
            this.ReportHeader = ( (DataDynamics.ActiveReports.ReportHeader)( this.Sections[ "ReportHeader" ] ) );
            this.PageHeader = ( (DataDynamics.ActiveReports.PageHeader)( this.Sections[ "PageHeader" ] ) );
            this.GroupHeader1 = ( (DataDynamics.ActiveReports.GroupHeader)( this.Sections[ "GroupHeader1" ] ) );
            this.GroupHeader2 = ( (DataDynamics.ActiveReports.GroupHeader)( this.Sections[ "GroupHeader2" ] ) );
            this.GroupHeader3 = ( (DataDynamics.ActiveReports.GroupHeader)( this.Sections[ "GroupHeader3" ] ) );
            this.GroupHeader4 = ( (DataDynamics.ActiveReports.GroupHeader)( this.Sections[ "GroupHeader4" ] ) );
            this.Detail = ( (DataDynamics.ActiveReports.Detail)( this.Sections[ "Detail" ] ) );
            this.GroupFooter3 = ( (DataDynamics.ActiveReports.GroupFooter)( this.Sections[ "GroupFooter3" ] ) );
            this.GroupFooter2 = ( (DataDynamics.ActiveReports.GroupFooter)( this.Sections[ "GroupFooter2" ] ) );
            this.GroupFooter1 = ( (DataDynamics.ActiveReports.GroupFooter)( this.Sections[ "GroupFooter1" ] ) );
            this.GroupFooter4 = ( (DataDynamics.ActiveReports.GroupFooter)( this.Sections[ "GroupFooter4" ] ) );
            this.PageFooter = ( (DataDynamics.ActiveReports.PageFooter)( this.Sections[ "PageFooter" ] ) );
            this.ReportFooter = ( (DataDynamics.ActiveReports.ReportFooter)( this.Sections[ "ReportFooter" ] ) );
            // Page header controls are bound by index from 0 to 20. Insert any new control in the
            // layout and in this list at the same position.
            this.textBoxHeader = ( (DataDynamics.ActiveReports.TextBox)( this.PageHeader.Controls[ 0 ] ) );
            this.labelPage = ( (DataDynamics.ActiveReports.Label)( this.PageHeader.Controls[ 1 ] ) );
            this.textBoxPageCount = ( (DataDynamics.ActiveReports.TextBox)( this.PageHeader.Controls[ 2 ] ) );
            this.textBoxDate = ( (DataDynamics.ActiveReports.TextBox)( this.PageHeader.Controls[ 3 ] ) );
            this.textBoxTime = ( (DataDynamics.ActiveReports.TextBox)( this.PageHeader.Controls[ 4 ] ) );
            this.labelOperator = ( (DataDynamics.ActiveReports.Label)( this.PageHeader.Controls[ 5 ] ) );
            this.textBoxOperator = ( (DataDynamics.ActiveReports.TextBox)( this.PageHeader.Controls[ 6 ] ) );
            this.labelPupilRef = ( (DataDynamics.ActiveReports.Label)( this.PageHeader.Controls[ 7 ] ) );
            this.labelPupilName = ( (DataDynamics.ActiveReports.Label)( this.PageHeader.Controls[ 8 ] ) );
            this.Label6 = ( (DataDynamics.ActiveReports.Label)( this.PageHeader.Controls[ 9 ] ) );
            this.labelvar1 = ( (DataDynamics.ActiveReports.Label)( this.PageHeader.Controls[ 10 ] ) );
            this.labelvar2 = ( (DataDynamics.ActiveReports.Label)( this.PageHeader.Controls[ 11 ] ) );
            this.labelvar3 = ( (DataDynamics.ActiveReports.Label)( this.PageHeader.Controls[ 12 ] ) );
            this.labelvar4 = ( (DataDynamics.ActiveReports.Label)( this.PageHeader.Controls[ 13 ] ) );
            this.Label7 = ( (DataDynamics.ActiveReports.Label)( this.PageHeader.Controls[ 14 ] ) );
            this.Line4 = ( (DataDynamics.ActiveReports.Line)( this.PageHeader.Controls[ 15 ] ) );
            this.labelPayerName = ( (DataDynamics.ActiveReports.Label)( this.PageHeader.Controls[ 16 ] ) );
            this.Labelpayment_type2 = ( (DataDynamics.ActiveReports.Label)( this.PageHeader.Controls[ 17 ] ) );
            this.labelTelephoneNo = ( (DataDynamics.ActiveReports.Label)( this.PageHeader.Controls[ 18 ] ) );
            this.Label8 = ( (DataDynamics.ActiveReports.Label)( this.PageHeader.Controls[ 19 ] ) );
            this.Labelvar5 = ( (DataDynamics.ActiveReports.Label)( this.PageHeader.Controls[ 20 ] ) );
            this.Line1 = ( (DataDynamics.ActiveReports.Line)( GroupHeader1.Controls[ 0 ] ) );
            this.labelPaymentType = ( (DataDynamics.ActiveReports.Label)( GroupHeader1.Controls[ 1 ] ) );
            this.TextBox1 = ( (DataDynamics.ActiveReports.TextBox)( GroupHeader1.Controls[ 2 ] ) );
            this.Line3 = ( (DataDynamics.ActiveReports.Line)( GroupHeader1.Controls[ 3 ] ) );
            // The GroupHeader2 indices are not assigned in order (0, 2, 4, 5, 1, 3). Only the
            // index decides which control a field gets, not where the line sits.
            this.payer_name = ( (DataDynamics.ActiveReports.TextBox)( GroupHeader2.Controls[ 0 ] ) );
            this.payment_type2 = ( (DataDynamics.ActiveReports.TextBox)( GroupHeader2.Controls[ 2 ] ) );
            this.payer_name1 = ( (DataDynamics.ActiveReports.TextBox)( GroupHeader2.Controls[ 4 ] ) );
            this.payer_ref = ( (DataDynamics.ActiveReports.TextBox)( GroupHeader2.Controls[ 5 ] ) );
            this.labelAddress = ( (DataDynamics.ActiveReports.Label)( GroupHeader2.Controls[ 1 ] ) );
            this.address = ( (DataDynamics.ActiveReports.TextBox)( GroupHeader2.Controls[ 3 ] ) );
            // GroupHeader4 holds only the special-arrangements label and text. DataInitialize
            // hides the whole section in payer-only mode.
            this.labelSplArr = ( (DataDynamics.ActiveReports.Label)( GroupHeader4.Controls[ 0 ] ) );
            this.spl_arrangements = ( (DataDynamics.ActiveReports.TextBox)( GroupHeader4.Controls[ 1 ] ) );
            // Detail controls print once per fetched record, so the values shown here come
            // straight from the fields set in FetchData.
            this.textBoxoa1 = ( (DataDynamics.ActiveReports.TextBox)( Detail.Controls[ 0 ] ) );
            this.textBoxoa2 = ( (DataDynamics.ActiveReports.TextBox)( Detail.Controls[ 1 ] ) );
            this.textBoxoa3 = ( (DataDynamics.ActiveReports.TextBox)( Detail.Controls[ 2 ] ) );
            this.textBoxoa4 = ( (DataDynamics.ActiveReports.TextBox)( Detail.Controls[ 3 ] ) );
            this.oa11 = ( (DataDynamics.ActiveReports.TextBox)( Detail.Controls[ 4 ] ) );
            this.oa12 = ( (DataDynamics.ActiveReports.TextBox)( Detail.Controls[ 5 ] ) );
            // GroupFooter3 holds the pupil-level totals. It is shown only when pupil details are
            // on.
            this.TextBox4 = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter3.Controls[ 0 ] ) );
            this.TextBox5 = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter3.Controls[ 1 ] ) );
            this.OS_balance4 = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter3.Controls[ 2 ] ) );
            this.period1_amount1 = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter3.Controls[ 3 ] ) );
            this.period2_amount1 = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter3.Controls[ 4 ] ) );
            this.period3_amount1 = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter3.Controls[ 5 ] ) );
            this.period4_amount1 = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter3.Controls[ 6 ] ) );
            this.next_bill4 = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter3.Controls[ 7 ] ) );
            this.unallocated_amount = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter3.Controls[ 8 ] ) );
            // GroupFooter2 holds the payer line or payer totals. It is shown in both modes, and
            // its "_f" controls are switched on only in payer-only mode.
            this.payer_ref_f = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter2.Controls[ 0 ] ) );
            this.oa13 = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter2.Controls[ 1 ] ) );
            this.oa21 = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter2.Controls[ 2 ] ) );
            this.oa31 = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter2.Controls[ 3 ] ) );
            this.oa41 = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter2.Controls[ 4 ] ) );
            this.next_bill1 = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter2.Controls[ 5 ] ) );
            this.OS_balance1 = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter2.Controls[ 6 ] ) );
            this.LabelTotalForPayer = ( (DataDynamics.ActiveReports.Label)( GroupFooter2.Controls[ 7 ] ) );
            this.telephoneNo_f = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter2.Controls[ 8 ] ) );
            this.payment_type_f = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter2.Controls[ 9 ] ) );
            this.payer_name_f = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter2.Controls[ 10 ] ) );
            // Index 13 is bound before 11 and 12. As above, only the index matters.
            this.oa51 = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter2.Controls[ 13 ] ) );
            this.label_address_f = ( (DataDynamics.ActiveReports.Label)( GroupFooter2.Controls[ 11 ] ) );
            this.address_f = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter2.Controls[ 12 ] ) );
            this.label_spl_arr_f = ( (DataDynamics.ActiveReports.Label)( GroupFooter4.Controls[ 0 ] ) );
            this.spl_arr_f = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter4.Controls[ 1 ] ) );
            // GroupFooter1 carries the payment-type subtotals. It is hidden when not grouping by
            // payment type, and it breaks the page after itself when grouping.
            this.textBoxTotal1 = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter1.Controls[ 0 ] ) );
            this.textBoxTotal2 = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter1.Controls[ 1 ] ) );
            this.textBoxTotal3 = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter1.Controls[ 2 ] ) );
            this.textBoxTotal4 = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter1.Controls[ 3 ] ) );
            this.Label4 = ( (DataDynamics.ActiveReports.Label)( GroupFooter1.Controls[ 4 ] ) );
            this.payment_type1 = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter1.Controls[ 5 ] ) );
            this.OS_balance2 = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter1.Controls[ 6 ] ) );
            this.next_bill2 = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter1.Controls[ 7 ] ) );
            this.Line5 = ( (DataDynamics.ActiveReports.Line)( GroupFooter1.Controls[ 8 ] ) );
            this.TextBoxUnallocatedAmount = ( (DataDynamics.ActiveReports.TextBox)( GroupFooter1.Controls[ 9 ] ) );
            this.Line7 = ( (DataDynamics.ActiveReports.Line)( this.PageFooter.Controls[ 0 ] ) );
            this.TextBoxNote = ( (DataDynamics.ActiveReports.TextBox)( this.PageFooter.Controls[ 1 ] ) );
            // Report footer controls print once, after FetchData has signalled EOF.
            this.Label5 = ( (DataDynamics.ActiveReports.Label)( this.ReportFooter.Controls[ 0 ] ) );
            this.OS_balance3 = ( (DataDynamics.ActiveReports.TextBox)( this.ReportFooter.Controls[ 1 ] ) );
            this.textBoxGrandTotal1 = ( (DataDynamics.ActiveReports.TextBox)( this.ReportFooter.Controls[ 2 ] ) );
            this.textBoxGrandTotal2 = ( (DataDynamics.ActiveReports.TextBox)( this.ReportFooter.Controls[ 3 ] ) );
            this.textBoxGrandTotal3 = ( (DataDynamics.ActiveReports.TextBox)( this.ReportFooter.Controls[ 4 ] ) );
            this.textBoxGrandTotal4 = ( (DataDynamics.ActiveReports.TextBox)( this.ReportFooter.Controls[ 5 ] ) );
            this.next_bill3 = ( (DataDynamics.ActiveReports.TextBox)( this.ReportFooter.Controls[ 6 ] ) );
            this.Line8 = ( (DataDynamics.ActiveReports.Line)( this.ReportFooter.Controls[ 7 ] ) );
            this.TextBoxTotalUnallocatedAmt = ( (DataDynamics.ActiveReports.TextBox)( this.ReportFooter.Controls[ 8 ] ) );

            // The handlers are attached after every control is bound, because DataInitialize
            // changes the visibility of those controls. If they were attached before binding, the
            // handler would find null fields.
            this.DataInitialize += new System.EventHandler(this.ActiveReportAgedDebtors_DataInitialize);
            this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportAgedDebtors_FetchData);
        }

        /// <summary>
        /// Every field below is null until InitializeReport binds it from the loaded layout.
        /// </summary>
        private DataDynamics.ActiveReports.ReportHeader ReportHeader;
        private DataDynamics.ActiveReports.PageHeader PageHeader;
        private DataDynamics.ActiveReports.TextBox textBoxHeader;
        private DataDynamics.ActiveReports.Label labelPage;
        private DataDynamics.ActiveReports.TextBox textBoxPageCount;
        private DataDynamics.ActiveReports.TextBox textBoxDate;
        private DataDynamics.ActiveReports.TextBox textBoxTime;
        private DataDynamics.ActiveReports.Label labelOperator;
        private DataDynamics.ActiveReports.TextBox textBoxOperator;
        private DataDynamics.ActiveReports.Label labelPupilRef;
        private DataDynamics.ActiveReports.Label labelPupilName;
        private DataDynamics.ActiveReports.Label Label6;
        private DataDynamics.ActiveReports.Label labelvar1;
        private DataDynamics.ActiveReports.Label labelvar2;
        private DataDynamics.ActiveReports.Label labelvar3;
        private DataDynamics.ActiveReports.Label labelvar4;
        private DataDynamics.ActiveReports.Label Label7;
        private DataDynamics.ActiveReports.Line Line4;
        private DataDynamics.ActiveReports.Label labelPayerName;
        private DataDynamics.ActiveReports.Label Labelpayment_type2;
        private DataDynamics.ActiveReports.Label labelTelephoneNo;
        private DataDynamics.ActiveReports.Label Label8;
        private DataDynamics.ActiveReports.Label Labelvar5;
        /// <summary>
        /// Payment-type group header; DataInitialize hides it when not grouping by payment type.
        /// </summary>
        private DataDynamics.ActiveReports.GroupHeader GroupHeader1;
        private DataDynamics.ActiveReports.Line Line1;
        private DataDynamics.ActiveReports.Label labelPaymentType;
        private DataDynamics.ActiveReports.TextBox TextBox1;
        private DataDynamics.ActiveReports.Line Line3;
        /// <summary>
        /// Payer header; DataInitialize hides it in payer-only mode.
        /// </summary>
        private DataDynamics.ActiveReports.GroupHeader GroupHeader2;
        private DataDynamics.ActiveReports.TextBox payer_name;
        private DataDynamics.ActiveReports.Label labelAddress;
        private DataDynamics.ActiveReports.TextBox payment_type2;
        private DataDynamics.ActiveReports.TextBox address;
        private DataDynamics.ActiveReports.TextBox payer_name1;
        private DataDynamics.ActiveReports.TextBox payer_ref;
        private DataDynamics.ActiveReports.Label labelSplArr;
        private DataDynamics.ActiveReports.TextBox spl_arrangements;
        /// <summary>
        /// Bound from the layout, but DataInitialize never changes its visibility.
        /// </summary>
        private DataDynamics.ActiveReports.GroupHeader GroupHeader3;
        private DataDynamics.ActiveReports.Detail Detail;
        private DataDynamics.ActiveReports.TextBox textBoxoa1;
        private DataDynamics.ActiveReports.TextBox textBoxoa2;
        private DataDynamics.ActiveReports.TextBox textBoxoa3;
        private DataDynamics.ActiveReports.TextBox textBoxoa4;
        private DataDynamics.ActiveReports.TextBox oa11;
        private DataDynamics.ActiveReports.TextBox oa12;
        /// <summary>
        /// Pupil-level footer; DataInitialize shows it only when pupil details are on.
        /// </summary>
        private DataDynamics.ActiveReports.GroupFooter GroupFooter3;
        private DataDynamics.ActiveReports.TextBox TextBox4;
        private DataDynamics.ActiveReports.TextBox TextBox5;
        private DataDynamics.ActiveReports.TextBox OS_balance4;
        private DataDynamics.ActiveReports.TextBox period1_amount1;
        private DataDynamics.ActiveReports.TextBox period2_amount1;
        private DataDynamics.ActiveReports.TextBox period3_amount1;
        private DataDynamics.ActiveReports.TextBox period4_amount1;
        private DataDynamics.ActiveReports.TextBox next_bill4;
        private DataDynamics.ActiveReports.TextBox unallocated_amount;
        /// <summary>
        /// Payer footer; DataInitialize sets it visible in both modes.
        /// </summary>
        private DataDynamics.ActiveReports.GroupFooter GroupFooter2;
        private DataDynamics.ActiveReports.TextBox payer_ref_f;
        private DataDynamics.ActiveReports.TextBox oa13;
        private DataDynamics.ActiveReports.TextBox oa21;
        private DataDynamics.ActiveReports.TextBox oa31;
        private DataDynamics.ActiveReports.TextBox oa41;
        private DataDynamics.ActiveReports.TextBox next_bill1;
        private DataDynamics.ActiveReports.TextBox OS_balance1;
        private DataDynamics.ActiveReports.Label LabelTotalForPayer;
        private DataDynamics.ActiveReports.TextBox telephoneNo_f;
        private DataDynamics.ActiveReports.TextBox payment_type_f;
        private DataDynamics.ActiveReports.TextBox payer_name_f;
        private DataDynamics.ActiveReports.Label label_address_f;
        private DataDynamics.ActiveReports.TextBox address_f;
        private DataDynamics.ActiveReports.TextBox oa51;
        private DataDynamics.ActiveReports.Label label_spl_arr_f;
        private DataDynamics.ActiveReports.TextBox spl_arr_f;
        /// <summary>
        /// Payment-type group footer; it is hidden without grouping and forces a new page after
        /// itself with grouping.
        /// </summary>
        private DataDynamics.ActiveReports.GroupFooter GroupFooter1;
        private DataDynamics.ActiveReports.TextBox textBoxTotal1;
        private DataDynamics.ActiveReports.TextBox textBoxTotal2;
        private DataDynamics.ActiveReports.TextBox textBoxTotal3;
        private DataDynamics.ActiveReports.TextBox textBoxTotal4;
        private DataDynamics.ActiveReports.Label Label4;
        private DataDynamics.ActiveReports.TextBox payment_type1;
        private DataDynamics.ActiveReports.TextBox OS_balance2;
        private DataDynamics.ActiveReports.TextBox next_bill2;
        private DataDynamics.ActiveReports.Line Line5;
        private DataDynamics.ActiveReports.TextBox TextBoxUnallocatedAmount;
        private DataDynamics.ActiveReports.PageFooter PageFooter;
        private DataDynamics.ActiveReports.Line Line7;
        private DataDynamics.ActiveReports.ReportFooter ReportFooter;
        private DataDynamics.ActiveReports.Label Label5;
        private DataDynamics.ActiveReports.TextBox OS_balance3;
        private DataDynamics.ActiveReports.TextBox textBoxGrandTotal1;
        private DataDynamics.ActiveReports.TextBox textBoxGrandTotal2;
        private DataDynamics.ActiveReports.TextBox textBoxGrandTotal3;
        private DataDynamics.ActiveReports.TextBox textBoxGrandTotal4;
        private DataDynamics.ActiveReports.TextBox next_bill3;
        private DataDynamics.ActiveReports.Line Line8;
        private DataDynamics.ActiveReports.TextBox TextBoxTotalUnallocatedAmt;
        private DataDynamics.ActiveReports.TextBox TextBoxNote;
        /// <summary>
        /// Special-arrangements header; DataInitialize hides it in payer-only mode.
        /// </summary>
        private DataDynamics.ActiveReports.GroupHeader GroupHeader4;
        /// <summary>
        /// Special-arrangements footer; DataInitialize sets it visible in both modes, and spl_arr_f
        /// inside it shows only in payer-only mode with the flag on.
        /// </summary>
        private DataDynamics.ActiveReports.GroupFooter GroupFooter4;
        #endregion
    }
}
