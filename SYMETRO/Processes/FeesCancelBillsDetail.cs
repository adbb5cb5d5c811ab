/*
 * Cancels a chosen set of bills and loads the matching student rows. Bills reach the stored
 * procedures as an XML list of bill IDs built from student summaries. CancelBills uses the
 * summaries held in StudentSummarys together with CancelReason, while GetStudents uses whatever
 * list it is given. GetBillsFromDocumentServer fetches the bill document for each held summary
 * into the ProcessBills object's downloaded documents.
 */
using System.Collections.Generic;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
     [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Export)]
    public sealed class FeesCancelBillsDetail : ProcessBase
    {
        private StringAttribute cancelReason = new StringAttribute(1, 500, InformationDomainEnum.Student_Id);
        private List<FeesCancelBillsStudentsSummary> studentSummarys = new List<FeesCancelBillsStudentsSummary>();
        private FeesCustomReportDetailNew processBills = new FeesCustomReportDetailNew();

        public FeesCancelBillsDetail()
        {
        }

        public StringAttribute CancelReasonAttribute
        {
            get { return cancelReason; }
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

        public string CancelReason
        {
            get { return cancelReason.Value; }
            set { cancelReason.Value = value; }
        }

        [DatabaseCommand("symetro.fees_pix_Bills_Cancel")]
        public bool CancelBills(bool cancel)
        {
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;

            addCommandParameter(cmd, "@bills_xml", createBillsXML(studentSummarys));
            // The boolean goes to the procedure as 1 or 0, and the reason comes from the string
            // attribute behind CancelReason.
            addCommandParameter(cmd, "@cancel", cancel ? 1 : 0);
            addCommandParameter(cmd, "@user_id", Cache.CurrentUser.UserID);
            addCommandParameter(cmd, "@cancel_reason", CancelReason); 

            // The commit runs only after the procedure succeeds. On any exception the method
            // returns false without committing, and the using block disposes the transaction.
            using (DatabaseTransaction transaction = new DatabaseTransaction())
            {
                try
                {
                    Cache.CurrentDatabase.ExecuteNoResult(cmd);
                    transaction.Commit();
                    return true;
                }
                catch 
                {
                    return false;
                }
            }
        }

        [DatabaseCommand("symetro.fees_pix_FeesStudentDetailCancelBills_GetStudents")]
        public List<FeesCancelBillsStudentsSummary> GetStudents(List<FeesCancelBillsStudentsSummary> studentSummarys)
        {
            List<FeesCancelBillsStudentsSummary> students = new List<FeesCancelBillsStudentsSummary>();
            // A null list gives an empty result without a database call.
            if (studentSummarys == null)
                return students;
            

            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            // The parameter hides the field of the same name, so the XML is built from the list
            // passed in, not from StudentSummarys.
            addCommandParameter(cmd, "@bills_xml", createBillsXML(studentSummarys));

            Database db = Cache.CurrentDatabase;

            DataSet ds = db.RetrieveDataSet(cmd);
            if (ds.Tables[0].Rows.Count > 0 )
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    students.Add(new FeesCancelBillsStudentsSummary(dr));
                }
            }

            return students;
        }

        private string createBillsXML(List<FeesCancelBillsStudentsSummary> studentSummarys)
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

            // Every summary writes into the one shared XML parameter, and XMLContent then renders
            // the collected rows using the single bill_id column name.
            studentSummarys.ForEach(delegate(FeesCancelBillsStudentsSummary studentSummary)
            {
                 studentSummary.GenerateXML(xmlParameter);
            });

            return xmlParameter.XMLContent(getXMLColumnNames());
        }

         private string[] getXMLColumnNames()
        {
            return new string[] { "bill_id"};
        }

        public void GetBillsFromDocumentServer()
        {
            studentSummarys.ForEach(delegate(FeesCancelBillsStudentsSummary studentSummary)
            {
                // Each bill is requested by its file name and bill number, with the ProcessBills
                // object's own downloadedDocuments collection passed as the target.
                processBills.DownLoadXMLDocument( studentSummary.BillFileName, studentSummary.BillNumber,  processBills.downloadedDocuments);
            });
        }

    }
}
