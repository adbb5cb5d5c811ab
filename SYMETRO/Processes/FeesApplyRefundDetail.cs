/*
 * Applies a refund batch for a set of students through one stored procedure call. It then keeps
 * the per-pupil result table and refreshes the refund entity from the returned header row.
 * Validation, change detection and flag clearing go straight to the FeesApplyRefund held here,
 * which the constructor creates empty after filling the fees cache.
 */
using System;
using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Export)]
    public sealed class FeesApplyRefundDetail : ProcessBase
    {
        private FeesApplyRefund applyRefund;
        public FeesApplyRefund ApplyRefund
        {
            get { return applyRefund; }
            set { applyRefund = value; }
        }
        public DataTable RefundedPupils = new DataTable();

        public FeesApplyRefundDetail()
        {
            applyRefund = new FeesApplyRefund();
            FeesCache.Populate();
        }

        [DatabaseCommand("symetro.Fees_pix_Fees_ApplyRefund")]
        public bool Save()
        {
            bool success = false;

            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;

            // Only the student IDs are serialised to XML; the other parameters come from the
            // refund's current entry header and its type and calculation-method codes.
            addCommandParameter(cmd, "@billable_persons_xml", applyRefund.Students.GetSaveStudentIdOnlyXMLContent());
            addCommandParameter(cmd, "@charge_code_id", applyRefund.CurrentEntryHeader.ChargeCodeID);
            addCommandParameter(cmd, "@batch_description", applyRefund.Description);
            addCommandParameter(cmd, "@interim", applyRefund.CurrentEntryHeader.InterimOverride);
            addCommandParameter(cmd, "@adv_or_dep", applyRefund.TypeAttribute.Value.Code);
            addCommandParameter(cmd, "@calculation_method", applyRefund.CalculationMethodAttribute.Value.Code);
            addCommandParameter(cmd, "@charge_description", applyRefund.CurrentEntryHeader.Description);
            addCommandParameter(cmd, "@charge_date", applyRefund.CurrentEntryHeader.ChargeDate);
            addCommandParameter(cmd, "@user_id", Cache.CurrentUser.UserID);

            // CommandTimeout is in seconds, so the batch may run for up to 30 minutes before the
            // call fails.
            cmd.CommandTimeout = 1800;

            Database db = Cache.CurrentDatabase;

            try
            {
                using (DatabaseTransaction transaction = new DatabaseTransaction())
                {
                    DataSet ds = db.RetrieveDataSet(cmd);
                    // The refund is committed as soon as the procedure returns, and the result
                    // tables are read only after that.
                    transaction.Commit();


                    if (ds.Tables.Count > 0)
                    {
                        this.RefundedPupils = ds.Tables[0];
                        if (ds.Tables[1].Rows.Count > 0)
                            this.ApplyRefund.Populate(ds.Tables[1].Rows[0]);
                        
                        success = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is shown to the user as a critical status message, and Save
                // returns false instead of throwing.
                Cache.StatusMessage(ex.Message, UserMessageEventEnum.Critical);
            }
            
            return success;
        }

		public bool Valid()
		{
            return applyRefund.Valid();
		}

		public void ClearChangeFlags()
		{
			applyRefund.ClearChangeFlags();
		}

        public bool Changed()
        {
            return applyRefund.Changed();
        }
    }
}
