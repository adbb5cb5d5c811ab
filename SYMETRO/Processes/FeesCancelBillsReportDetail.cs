/*
 * Builds the cancelled-bills report. Preview sends the held student summaries as an XML list of
 * bill IDs, with two sort keys and their directions, and returns the first result table.
 * GetSortOrderSettings loads the current user's saved sort keys into the same two attributes
 * Preview sends, so calling it first makes a preview use the saved order. TableToXSVStream writes
 * a result table as comma-separated text after renaming its known columns to display captions.
 * GetBillsFromDocumentServer fetches bill documents for a given list into the ProcessBills object.
 */
using System;
using System.Collections.Generic;
using SYMETRO.Entities;
using System.Data;
using System.IO;

namespace SYMETRO.Processes
{
        [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Export)]
    public class FeesCancelBillsReportDetail : ProcessBase
    {
        
            private List<FeesCancelBillsStudentsSummary> studentSummarys = new List<FeesCancelBillsStudentsSummary>();
            private FeesCustomReportDetailNew processBills = new FeesCustomReportDetailNew();
            private BoolAttribute sortOrderDirection = new BoolAttribute();
            private BoolAttribute thenByDirection = new BoolAttribute();
            /// <summary>
            /// Both sort keys choose from the list made by getSortOrderCancelBills. That method
            /// must be static, because a field initializer cannot refer to an instance method.
            /// </summary>
            private EntityAttribute sortOrder = new EntityAttribute(new AbstractCollectionReference(getSortOrderCancelBills));
            private EntityAttribute thenBy = new EntityAttribute(new AbstractCollectionReference(getSortOrderCancelBills));

            public FeesCancelBillsReportDetail()
            {
            }
            /// <summary>
            /// gets the bill(s) for a pupil(s) XML docs from the DocServer.
            /// </summary>
            public void GetBillsFromDocumentServer(List<FeesCancelBillsStudentsSummary> studentSummarys)
            {
                // This uses the list passed in, not the StudentSummarys field that Preview reads.
                studentSummarys.ForEach(delegate(FeesCancelBillsStudentsSummary studentSummary)
                {
                    processBills.DownLoadXMLDocument(studentSummary.BillFileName, studentSummary.BillNumber, processBills.downloadedDocuments);

                });
            }

            public EntityAttribute SortOrderAttribute
            {
                get { return sortOrder; }
            }
            public EntityAttribute ThenByAttribute
            {
                get { return thenBy; }
            }
            public List<FeesCancelBillsStudentsSummary> StudentSummarys
            {
                get { return studentSummarys; }
                set { studentSummarys = value; }
            }
            public FeesCustomReportDetailNew ProcessBills
            {
                get { return processBills; }
                set { processBills = value; }
            }
            public bool SortOrderDirection
            {
                get { return sortOrderDirection.Value; }
                set { sortOrderDirection.Value = value; }
            }
            public bool ThenByDirection
            {
                get { return thenByDirection.Value; }
                set { thenByDirection.Value = value; }
            }

            [DatabaseCommand("symetro.fees_pix_CancelledBills_Preview")]
            public DataTable Preview()
            {

                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;

                addCommandParameter(cmd, "@bills_xml", createBillsXML(studentSummarys));
                // The sort keys are passed as the attribute objects, while the directions are
                // passed as plain bools.
                addCommandParameter(cmd, "@sort_order", SortOrderAttribute);
                addCommandParameter(cmd, "@then_by", ThenByAttribute);
                addCommandParameter(cmd, "@sort_order_direction", SortOrderDirection);
                addCommandParameter(cmd, "@then_by_direction", ThenByDirection);
                // The user is identified here by PersonID, the same value GetSortOrderSettings
                // uses to load the saved sort order.
                addCommandParameter(cmd, "@user_id", Cache.CurrentUser.PersonID);

                Database db = Cache.CurrentDatabase;

                DataSet ds = db.RetrieveDataSet(cmd);

                // Only the first table of the result set is returned.
                return ds.Tables[0];
            }

            private string createBillsXML(List<FeesCancelBillsStudentsSummary> studentSummarys)
            {
                DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

                // Every summary writes into the one shared XML parameter before XMLContent renders
                // them with the single bill_id column.
                studentSummarys.ForEach(delegate(FeesCancelBillsStudentsSummary studentSummary)
                {
                    studentSummary.GenerateXML(xmlParameter);
                });

                return xmlParameter.XMLContent(getXMLColumnNames());
            }

            private string[] getXMLColumnNames()
            {
                return new string[] { "bill_id" };
            }

            [DatabaseCommand("symetro.fees_pix_CancelledBills_Load_SortOrder")]
            public DataTable GetSortOrderSettings()
            {
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;

                addCommandParameter(cmd, "@user_id", Cache.CurrentUser.PersonID);

                Database db = Cache.CurrentDatabase;

                DataTable sortOrderDetails = db.RetrieveDataTable(cmd);
                // Only the first row is read. With no rows, the sort attributes keep their current
                // values, and the table is returned either way.
                if (sortOrderDetails.Rows.Count > 0)
                {
                    SqlBinding.BindAttribute(sortOrderDetails.Rows[0], "sort_by", sortOrder);
                    SqlBinding.BindAttribute(sortOrderDetails.Rows[0], "then_by", thenBy);
                }
                return sortOrderDetails;
            }

        public void TableToXSVStream(DataTable dt, StreamWriter sr)
        {
        
            // Captions are set on the caller's own table, so the renamed captions stay on it after
            // the export.
            setColumnCaptions(dt);

            string delim = ",";
            string quote = "\"";
            string space = " ";
            String eol = "\r\n";
            int startCol = 0;

            //columns
            foreach (DataColumn cl in dt.Columns)
            {
                // Every caption is followed by a space and a comma, so columns bill_number and
                // pupil_ref give the header line Bill No ,Pupil Ref , which ends in a comma.
                sr.Write(cl.Caption + space + delim);
            }

            sr.Write(eol);

            object ent;
            string cellTxt;
            String s;
            DateTime d;
            foreach (DataRow dr in dt.Rows)
            {
                // startCol is 0, so every column is written. The delimiter goes before each value
                // except the first, so data lines have no trailing comma.
                for (int col = startCol; col < dr.ItemArray.Length; col++)
                {
                    if (col > startCol)
                        sr.Write(delim);

                    ent = dr.ItemArray[col];
                    cellTxt = "";
                    // A database null becomes a single unquoted space, so it is written
                    // differently from an empty string.
                    if (ent is DBNull)
                        cellTxt = space;

                    else if (ent is string)
                    {
                        s = ent.ToString();
                        // An empty string becomes a space before quoting, so it appears as a
                        // quote, a space and a quote.
                        if (s.Length == 0)
                            s = space;
                        // Strings are quoted and inner quotes are doubled, so a value holding
                        // a quote, comma or line break keeps the field layout.
                        cellTxt = quote + s.Replace(quote, quote + quote) + quote;
                    }
                    else if (ent is DateTime)
                    {
                        d = (DateTime)ent;
                        // Dates are quoted and written as a two-digit day, the full month name and
                        // a four-digit year, with no time part.
                        cellTxt = quote + d.ToString("dd MMMM yyyy") + quote;
                    }
                    else
                        cellTxt = ent.ToString();

                    sr.Write(cellTxt);
                }
                // Each row ends with a carriage return and line feed, the same as the header line.
                sr.Write(eol);
            }
        }

        private void setColumnCaptions(DataTable dt)
        {
            foreach (DataColumn cl in dt.Columns)
            {
                // The column name is lower-cased before matching, so Bill_Number and bill_number
                // both get the caption Bill No. Columns not listed keep the caption they already
                // have.
                switch (cl.ColumnName.ToLower())
                {
                    case BILLING_TERM:
                        {
                            cl.Caption = BILLING_TERM_COL_CAPTION;
                            break;
                        }
                    case BILL_NO:
                        {
                            cl.Caption = BILL_NO_COL_CAPTION;
                            break;
                        }
                    case PUPIL_REF:
                        {
                            cl.Caption = PUPIL_REF_COL_CAPTION;
                            break;
                        }
                    case PUPIL_NAME:
                        {
                            cl.Caption = PUPIL_NAME_COL_CAPTION;
                            break;
                        }
                    case PAYER_REF:
                        {
                            cl.Caption = PAYER_REF_COL_CAPTION;
                            break;
                        }
                    case PAYER_NAME:
                        {
                            cl.Caption = PAYER_NAME_COL_CAPTION;
                            break;
                        }
                    case BILL_AMOUNT:
                        {
                            cl.Caption = BILL_AMOUNT_COL_CAPTION;
                            break;
                        }
                    case CANCELLED:
                        {
                            cl.Caption = CANCELLED_COL_CAPTION;
                            break;
                        }
                    case INTERIM:
                        {
                            cl.Caption = INTERIM_COL_CAPTION;
                            break;
                        }
                    case CANCEL_REASON:
                        {
                            cl.Caption = CANCEL_REASON_COL_CAPTION;
                            break;
                        }
                }
            }
        }
       
        /// <summary>
        /// These lower-case names must match the table's column names after lower-casing; otherwise
        /// the column keeps its existing caption in the export.
        /// </summary>
        private const string BILLING_TERM = "billing_term";
        private const string BILL_NO = "bill_number";
        private const string PUPIL_REF = "pupil_ref";
        private const string PUPIL_NAME = "pupil_name";
        private const string PAYER_REF = "payer_ref";
        private const string PAYER_NAME = "payer_name";
        private const string BILL_AMOUNT = "bill_amount";
        private const string CANCELLED = "cancelled_date";
        private const string INTERIM = "interim";
        private const string CANCEL_REASON = "cancel_reason";

        /// <summary>
        /// These display captions are written in the header row in place of the matching column
        /// names.
        /// </summary>
        private const string BILLING_TERM_COL_CAPTION = "Billing Term";
        private const string BILL_NO_COL_CAPTION = "Bill No";
        private const string PUPIL_REF_COL_CAPTION = "Pupil Ref";
        private const string PUPIL_NAME_COL_CAPTION = "Pupil Name";
        private const string PAYER_REF_COL_CAPTION = "Payer Ref";
        private const string PAYER_NAME_COL_CAPTION = "Payer Name";
        private const string BILL_AMOUNT_COL_CAPTION = "Bill Amount";
        private const string CANCELLED_COL_CAPTION = "Cancelled";
        private const string INTERIM_COL_CAPTION = "Interim";
        private const string CANCEL_REASON_COL_CAPTION = "Reason for Cancellation";

        /// <summary>
        /// Returns a new FeesCancelBillsSortOrders collection each time it is called.
        /// </summary>
        public static AbstractCollection getSortOrderCancelBills()
        {
            return new FeesCancelBillsSortOrders();
        }
    }
}
