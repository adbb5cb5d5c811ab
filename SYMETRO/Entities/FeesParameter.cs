/*
 * Holds the fee parameter settings as nine sub-objects, one per settings group, and runs loading,
 * change tracking, undo, validation and save-XML building across all of them. Populate rebuilds
 * most of the sub-objects from their data tables, wires the next-number checks onto the new
 * billing and charging attributes, and then clears change flags so the loaded values become the
 * baseline. Callers read the sub-objects through the getters. Each Build...SaveXML method turns
 * one group into a separate XML string, so every group is saved on its own.
 */
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Description of Class FeesParameter.
    /// </summary>
    public class FeesParameter : IValidateable
    {
        #region AttributeAccess
        /// <summary>
        /// Each getter returns whichever sub-object the field holds right now. Populate replaces
        /// most of these, so a reference taken before Populate still points at the old object.
        /// </summary>
        public FeesParameterSetting FeesSettingAttribute
        {
            get
            {
                return feesSetting;
            }
        }
        public FeesParameterBilling FeesBillingAttribute
        {
            get
            {
                return feesBilling;
            }
        }
        public FeesParameterCharging FeesChargingAttribute
        {
            get
            {
                return feesCharging;
            }
        }
        public FeesParameterIncome FeesIncomeAttribute
        {
            get
            {
                return feesIncome;
            }
        }
        public FeesParameterDirectDebit FeesDirectDebitAttribute
        {
            get
            {
                return feesDirectDebit;
            }
        }
        public FeesParameterStandingOrder FeesStandingOrderAttribute
        {
            get
            {
                return feesStandingOrder;
            }
        }
        public FeesParameterBank FeesBankDetailsAttribute
        {
            get
            {
                return feesBankDetails;
            }
        }
        public FeesParameterGLAccountSetting FeesGLAccountSetting
        {
            get
            {
                return feesGLAccountSetting;
            }
        }
        public FeesParameterEmailSetting FeesEmailSetting
        {
            get
            {
                return feesEmailSetting;
            }
        }
        #endregion
        #region private attributes
        /// <summary>
        /// These initialisers mean the getters and the aggregate methods never see a null
        /// sub-object, even before Populate is called.
        /// </summary>
        private FeesParameterSetting feesSetting = new FeesParameterSetting();
        private FeesParameterBilling feesBilling = new FeesParameterBilling();
        private FeesParameterCharging feesCharging = new FeesParameterCharging();
        private FeesParameterIncome feesIncome = new FeesParameterIncome();
        private FeesParameterDirectDebit feesDirectDebit = new FeesParameterDirectDebit();
        private FeesParameterStandingOrder feesStandingOrder = new FeesParameterStandingOrder();
        private FeesParameterBank feesBankDetails = new FeesParameterBank();
        private FeesParameterGLAccountSetting feesGLAccountSetting = new FeesParameterGLAccountSetting();
        private FeesParameterEmailSetting feesEmailSetting = new FeesParameterEmailSetting();
        #endregion
        #region constructor
        /// <summary>
        /// The next-number checks are not wired here; they are attached only when Populate calls
        /// setDelegate.
        /// </summary>
        public FeesParameter()
        {
        }
        #endregion
        #region methods
        //Populate Method
        public void Populate(DataTable dataTableSetting, DataTable dataTableBilling,
                             DataTable dataTableCharging,DataTable dataTableIncome,
                             DataTable dataTableDirectDebit, DataTable dataTableStandingOrder,       
                             DataTable dataTableBank, DataTable dataTableGLSetting1,
                             DataTable dataTableGLSetting2, DataTable dataTableGLSetting3,
                             DataTable dataTableGLSetting4, DataTable dataTableGLSetting5,
                             DataTable dataTableEmailSetting)
        {
            //initialize setting object again so that values reset
            feesSetting = new FeesParameterSetting();
            feesBilling = new FeesParameterBilling();
            feesCharging = new FeesParameterCharging();
            feesIncome = new FeesParameterIncome();
            feesDirectDebit= new FeesParameterDirectDebit();
            feesStandingOrder = new FeesParameterStandingOrder();
            feesBankDetails = new FeesParameterBank();
            feesGLAccountSetting = new FeesParameterGLAccountSetting();
            // This must come after the objects are re-created, because the handlers attach to the
            // new billing and charging attributes. Run earlier, they would attach to the objects
            // that were just thrown away.
            setDelegate();
            // Only the first row of each table is used. An empty table leaves that group at the
            // defaults of its newly created object.
            if (dataTableSetting.Rows.Count > 0)
            {
                feesSetting.Populate(dataTableSetting.Rows[0]);
            }
            if (dataTableBilling.Rows.Count > 0)
            {
                feesBilling.Populate(dataTableBilling.Rows[0]);
            }
            if (dataTableCharging.Rows.Count > 0)
            {
                feesCharging.Populate(dataTableCharging.Rows[0]);
            }
            if (dataTableIncome.Rows.Count > 0)
            {
                feesIncome.Populate(dataTableIncome.Rows[0]);
            }
            if (dataTableDirectDebit.Rows.Count > 0)
            {
                feesDirectDebit.Populate(dataTableDirectDebit.Rows[0]);
            }
            if (dataTableStandingOrder.Rows.Count > 0)
            {
                feesStandingOrder.Populate(dataTableStandingOrder.Rows[0]);
            }
            if (dataTableBank.Rows.Count > 0)
            {
                feesBankDetails.Populate(dataTableBank.Rows[0]);
            }
            // The five GL tables are passed without a row check, so any handling of empty tables
            // is left to the GL settings class.
            feesGLAccountSetting.Populate(dataTableGLSetting1, dataTableGLSetting2, dataTableGLSetting3, dataTableGLSetting4, dataTableGLSetting5);
            // The email object is not re-created above, so an empty email table leaves the values
            // it held before this call.
            if ( dataTableEmailSetting.Rows.Count > 0 )
            {
                feesEmailSetting.Populate(dataTableEmailSetting.Rows[0]);
            }
            // This runs last so the loaded values count as unchanged. Without it, Changed would
            // report true straight after loading.
            ClearChangeFlags();
        }
        /// <summary>
        /// AbstractAttribute clears any attribute fields on this object itself, and then each
        /// sub-object clears its own.
        /// </summary>
        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
            feesSetting.ClearChangeFlags();
            feesBilling.ClearChangeFlags();
            feesCharging.ClearChangeFlags();
            feesIncome.ClearChangeFlags();
            feesDirectDebit.ClearChangeFlags();
            feesStandingOrder.ClearChangeFlags();
            feesBankDetails.ClearChangeFlags();
            feesGLAccountSetting.ClearChangeFlags();
            feesEmailSetting.ClearChangeFlags();
        }
        public bool Valid()
        {
            return AbstractAttribute.Valid(this);
        }
        /// <summary>
        /// Direct debit is checked first and bank details second. The remaining groups are checked
        /// only when both pass, so a failure there stops errors being collected from the others.
        /// </summary>
        public bool Valid(ValidationErrors Errors)
        {
            bool valid = false;
            valid = feesDirectDebit.Valid(Errors);
            if (valid)
            {
                valid = feesBankDetails.Valid(Errors);
            }
            if (valid)
            {
                // The && chain stops at the first group that fails, so later groups add nothing to
                // Errors in that pass.
                valid = Valid()
                    && feesSetting.Valid(Errors)
                    && feesBilling.Valid(Errors)
                    && feesCharging.Valid(Errors)
                    && feesIncome.Valid(Errors)
                    && feesStandingOrder.Valid(Errors)
                    && feesBankDetails.Valid(Errors)
                    && feesGLAccountSetting.Valid(Errors)
                    && feesEmailSetting.Valid(Errors);
            }
            return valid;
        }
        /// <summary>
        /// The || chain stops at the first group that reports a change. The bank details Changed
        /// also resets Required flags as it runs, so it does that only when no earlier group has
        /// already returned true.
        /// </summary>
        public bool Changed()
        {
            return AbstractAttribute.Changed(this)
                    || feesSetting.Changed()
                    || feesBilling.Changed()
                    || feesCharging.Changed()
                    || feesIncome.Changed()
                    || feesDirectDebit.Changed()
                    || feesStandingOrder.Changed()
                    || feesBankDetails.Changed()
                    || feesEmailSetting.Changed()
                    || feesGLAccountSetting.Changed();
        }
        /// <summary>
        /// The whole-object undo is the own-attribute undo plus each sub-object's undo, in the same
        /// order as ClearChangeFlags.
        /// </summary>
        public void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
            feesSetting.UndoChanges();
            feesBilling.UndoChanges();
            feesCharging.UndoChanges();
            feesIncome.UndoChanges();
            feesDirectDebit.UndoChanges();
            feesStandingOrder.UndoChanges();
            feesBankDetails.UndoChanges();
            feesGLAccountSetting.UndoChanges();
            feesEmailSetting.UndoChanges();
        }
        /// <summary>
        /// Each Build method follows the same pattern: a new parameter, the group's values
        /// appended, then XML built with that group's column names. The appended values and the
        /// names must stay in the same order.
        /// </summary>
        public string BuildFeesSaveXML()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            feesSetting.BuildSaveXML(xmlParameter);
            return xmlParameter.XMLContent(FeesParameterSetting.GetSaveXMLColumnNames());
        }
        public string BuildFeesBillingSaveXML()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            feesBilling.BuildSaveXML(xmlParameter);
            return xmlParameter.XMLContent(FeesParameterBilling.GetSaveXMLColumnNames());
        }
        public string BuildFeesChargingSaveXML()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            feesCharging.BuildSaveXML(xmlParameter);
            return xmlParameter.XMLContent(FeesParameterCharging.GetSaveXMLColumnNames());
        }
        public string BuildFeesIncomeSaveXML()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            feesIncome.BuildSaveXML(xmlParameter);
            return xmlParameter.XMLContent(FeesParameterIncome.GetSaveXMLColumnNames());
        }
        public string BuildFeesDirectDebitSaveXML()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            feesDirectDebit.BuildSaveXML(xmlParameter);
            return xmlParameter.XMLContent(FeesParameterDirectDebit.GetSaveXMLColumnNames());
        }
        public string BuildFeesStandingOrderSaveXML()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            feesStandingOrder.BuildSaveXML(xmlParameter);
            return xmlParameter.XMLContent(FeesParameterStandingOrder.GetSaveXMLColumnNames());
        }
        public string BuildFeesBankdetailsSaveXML()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            feesBankDetails.BuildSaveXML(xmlParameter);
            return xmlParameter.XMLContent(FeesParameterBank.GetSaveXMLColumnNames());
        }
        /// <summary>
        /// This writes the bank address through the Address field names. Unlike the bank details'
        /// own BuildSaveXML, it does not check the bank's save flag.
        /// </summary>
        public string BuildFeesBankdetailsAddressSaveXML()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();    
            feesBankDetails.BankAddress.BuildAddressXML(xmlParameter);
            return xmlParameter.XMLContent(Address.GetFieldNames());
        }
        
        public string BuildFeesGLAccountSettingSaveXML()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            feesGLAccountSetting.BuildSaveXML(xmlParameter);
            return xmlParameter.XMLContent(FeesParameterGLAccountSetting.GetSaveXMLColumnNames());
        }

        public string BuildFeesEmailSettingSaveXML()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            feesEmailSetting.BuildSaveXML(xmlParameter);
            return xmlParameter.XMLContent(FeesParameterEmailSetting.GetSaveXMLColumnNames());
        }

        /// <summary>
        /// Uses += on delegates, so calling this twice on the same objects would run each check
        /// twice. Populate avoids that by re-creating the objects first.
        /// </summary>
        private void setDelegate()
        {
            feesBilling.NextBillNumberAttribute.ValidationDelegate += 
                                    new Valid(checkNextBillNo);
            feesCharging.NextBatchNumberAttribute.ValidationDelegate +=
                                    new Valid(checkNextBatchNo);
        }
        /// <summary>
        /// Rejects any lowering of the bill number from its loaded value. For example, with a
        /// previous value of 100, 99 fails and 100 or 101 pass. When there is no previous value,
        /// such as a fresh record, any value passes.
        /// </summary>
        private bool checkNextBillNo()
        {
            bool check = true;
            if (!feesBilling.NextBillNumberAttribute.PreviousIsNull &&
                feesBilling.NextBillNumberAttribute.Value <
                    feesBilling.NextBillNumberAttribute.PreviousValue)
            {
                check = false;
                // The failure text is put on the attribute itself, so the attribute's own
                // validation can report it.
                feesBilling.NextBillNumberAttribute.ValidationFailureDescription =
                    "Next Bill Number cannot be less than the current value.";

            }
            return check;
        }
       /// <summary>
       /// Same rule as checkNextBillNo, applied to the charging batch number. With a previous value
       /// of 50, a new value of 49 fails and sets the message below.
       /// </summary>
       private bool checkNextBatchNo()
        {
            bool check = true;
            if (!feesCharging.NextBatchNumberAttribute.PreviousIsNull &&
                feesCharging.NextBatchNumberAttribute.Value <
                    feesCharging.NextBatchNumberAttribute.PreviousValue)
            {
                check = false;
                feesCharging.NextBatchNumberAttribute.ValidationFailureDescription =
                    "Next Batch Number cannot be less than the current value.";

            }
            return check;
        }
        #endregion
    }
}
