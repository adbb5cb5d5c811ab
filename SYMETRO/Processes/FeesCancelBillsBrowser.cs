/*
 * Runs the student search for bill cancellation: the browser entity's filters become stored
 * procedure parameters, and the returned rows replace its list of student summaries. The
 * SearchCancelledBills flag decides which procedure is used, chosen by ID from the two
 * DatabaseCommand attributes. The same flag decides whether a billing term filter is sent. The
 * constructor fills the group and fees caches before it creates an empty browser entity.
 */
using System.Collections.Generic;
using SYMETRO.Entities;
using System.Data;

namespace SYMETRO.Processes
{
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Export)]
    public sealed class FeesCancelBillsBrowser : ProcessBase
    {
        /// <summary>
        /// These IDs tie each createDatabaseCommandFromAttribute call to one of the two
        /// DatabaseCommand attributes on GetStudents, so they must match the ID values given there.
        /// </summary>
        private const string ID_CANCEL_BILLS_BROWSER = "1";
        private const string ID_CANCEL_BILLS_REPORT_BROWSER = "2";

        private SYMETRO.Entities.FeesCancelBillsBrowser cancelBillsBrowser;

        public FeesCancelBillsBrowser()
        {
            GroupCache.Populate();
            FeesCache.Populate();

            cancelBillsBrowser = new SYMETRO.Entities.FeesCancelBillsBrowser();
        }
        
        public SYMETRO.Entities.FeesCancelBillsBrowser CancelBillsBrowser
        {
            get { return cancelBillsBrowser; }

            set { cancelBillsBrowser = value; }
        }

        [DatabaseCommand("symetro.fees_pix_FeesStudentBrowseCancelBills_GetStudents", ID = ID_CANCEL_BILLS_BROWSER)]
        [DatabaseCommand("symetro.fees_pix_FeesStudentBrowseCancelBillsReport_GetStudents", ID = ID_CANCEL_BILLS_REPORT_BROWSER)]
        public void GetStudents()
        {
            IDbCommand cmd;

            if (cancelBillsBrowser.SearchCancelledBills)
                cmd = this.createDatabaseCommandFromAttribute(ID_CANCEL_BILLS_REPORT_BROWSER);
            else
                cmd = this.createDatabaseCommandFromAttribute(ID_CANCEL_BILLS_BROWSER);
            cmd.CommandType = CommandType.StoredProcedure;

            addCommandParameter(cmd, "@surname", cancelBillsBrowser.Surname);
            addCommandParameter(cmd, "@forename", cancelBillsBrowser.Forename);
            // The group filters send the ID of the selected lookup entry, while the bill number
            // range passes the attribute objects themselves.
            addCommandParameter(cmd, "@year_group", cancelBillsBrowser.YearGroupAttribute.Value.ID);
            addCommandParameter(cmd, "@reg_group", cancelBillsBrowser.RegGroupAttribute.Value.ID);
            addCommandParameter(cmd, "@house", cancelBillsBrowser.HouseAttribute.Value.ID);
            addCommandParameter(cmd, "@tier", cancelBillsBrowser.TierAttribute.Value.ID);
            addCommandParameter(cmd, "@user", cancelBillsBrowser.UserDefinedGroupsAttribute.Value.ID);
            addCommandParameter(cmd, "@pupil_status", cancelBillsBrowser.PupilStatusAttribute.Value.ID);
            addCommandParameter(cmd, "@pupil_Ref", cancelBillsBrowser.PupilRef);
            addCommandParameter(cmd, "@payer_Ref", cancelBillsBrowser.PayerRef);
            addCommandParameter(cmd, "@bill_no_from", cancelBillsBrowser.BillNoFromAttribute);
            addCommandParameter(cmd, "@bill_no_to", cancelBillsBrowser.BillNoToAttribute);
            // Only the cancelled-bills report procedure takes a billing term, so this parameter is
            // added on that path alone.
            if (cancelBillsBrowser.SearchCancelledBills)
            {
                addCommandParameter(cmd, "@billing_term", cancelBillsBrowser.BillingTermsAttribute.Value.ID);
            }

            Database db = Cache.CurrentDatabase;

            DataSet ds = db.RetrieveDataSet(cmd);

            // The list is reset before the rows are read, so a search that returns nothing leaves
            // an empty list rather than the previous results.
            cancelBillsBrowser.StudentSummarys = new List<FeesCancelBillsStudentsSummary>();

            if (ds.Tables[0].Rows.Count > 0)
            {
                cancelBillsBrowser.PopulateStudents(ds.Tables[0]);
            }
        }
    }
}
