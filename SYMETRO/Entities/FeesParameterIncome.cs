using System;
using System.Data;
using System.Xml.Serialization;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Entity class for parameter Income
    /// </summary>
    public class FeesParameterIncome : IIDEntity
    {

        #region Field Declarations

        /// <summary>
        /// The contra account is held as a plain object, not an attribute, so its change tracking,
        /// validation and undo are called by hand.
        /// </summary>
        private FeesGeneralLedger contraGlAccount = new FeesGeneralLedger();
        private IntegerAttribute transactionSettingId = new IntegerAttribute(1, 999999, InformationDomainEnum.None);
        private EntityAttribute receiptProcessing = new EntityAttribute(InformationDomainEnum.None, FeesCache.GetIncomeProcessingSettings);
        private EntityAttribute cashAllocation = new EntityAttribute(InformationDomainEnum.None, FeesCache.GetCashAllocationSettings);
        /// <summary>
        /// The batch number runs from 1 to 999999. The receipt number below allows up to 999999999.
        /// </summary>
        private IntegerAttribute nextBatchNumber = new IntegerAttribute(1, 999999, InformationDomainEnum.None);
        private BoolAttribute updateDD = new BoolAttribute(InformationDomainEnum.None);
        private StringAttribute clearanceReference = new StringAttribute(0, 32, InformationDomainEnum.None);
        private EntityAttribute transactionType = new EntityAttribute(InformationDomainEnum.None, FeesCache.GetTransactionTypeSummarys);
        private IntegerAttribute nextReceiptNumber = new IntegerAttribute(1, 999999999, InformationDomainEnum.None);
        private BoolAttribute nextRecNoReadOnly = new BoolAttribute(InformationDomainEnum.None);
        private BoolAttribute monthEndProcessing = new BoolAttribute(InformationDomainEnum.None);
        private BoolAttribute monthToDateAmountExists = new BoolAttribute(InformationDomainEnum.None);

        #endregion Field Declarations

        #region Public Properties

        /// <summary>
        /// contra gl account
        /// </summary>
        public FeesGeneralLedger ContraGLAccount
        {
            get
            {
                return contraGlAccount;
            }
        }

        /// <summary>
        /// Parameter Transaction Setting Id
        /// </summary>
        public int TransactionSettingId
        {
            get
            {
                return transactionSettingId.Value;
            }
        }

        /// <summary>
        /// Receipt Processing
        /// </summary>
        public FeesParametersIncomeProcessingSetting ReceiptProcessing
        {
            get
            {
                return receiptProcessing.Value as FeesParametersIncomeProcessingSetting;
            }
        }

        /// <summary>
        /// Cash Allocation
        /// </summary>
        public FeesParametersCashAllocationSetting CashAllocation
        {
            get
            {
                return cashAllocation.Value as FeesParametersCashAllocationSetting;
            }
        }

        /// <summary>
        /// Update DD
        /// </summary>
        public bool UpdateDD
        {
            get
            {
                return updateDD.Value;
            }
            set
            {
                updateDD.Value = value;
            }
        }

        /// <summary>
        /// Next Batch Number
        /// </summary>
        public int NextBatchNumber
        {
            get
            {
                return nextBatchNumber.Value;
            }
            set
            {
                nextBatchNumber.Value = value;
            }
        }

        /// <summary>
        /// clearance reference
        /// </summary>
        public string ClearanceReference
        {
            get
            {
                return clearanceReference.Value;
            }
            set
            {
                clearanceReference.Value = value;
            }
        }

        /// <summary>
        /// Transaction type to be used.
        /// </summary>
        public FeesTransactionTypeSummary TransactionType
        {
            get
            {
                return transactionType.Value as FeesTransactionTypeSummary;
            }
        }

        /// <summary>
        /// Next receipt number
        /// </summary>
        public int NextReceiptNumber
        {
            get
            {
                return nextReceiptNumber.Value;
            }

            set
            {
                nextReceiptNumber.Value = value;
            }
        }

        /// <summary>
        /// Its a readonly flag which will tell whether Receipt number box is editable in FeesController or not

        /// </summary>
        public bool NextRecNoReadOnly
        {
            get
            {
                return nextRecNoReadOnly.Value;
            }

            set
            {
                nextRecNoReadOnly.Value = value;
            }
        }

        /// <summary>
        /// month end processing flag.
        /// </summary>
        public bool MonthEndProcessing
        {
            get
            {
                return monthEndProcessing.Value;
            }
            set
            {
                monthEndProcessing.Value = value;
            }
        }

        /// <summary>
        /// MonthToDateAmountExists
        /// </summary>
        public bool MonthToDateAmountExists
        {
            get
            {
                return monthToDateAmountExists.Value;
            }
            set
            {
                monthToDateAmountExists.Value = value;
            }
        }

        /// <summary>
        /// Parameter Transaction Setting Id Attribute
        /// </summary>
        public IntegerAttribute TransactionSettingIdAttribute
        {
            get
            {
                return transactionSettingId;
            }
        }

        /// <summary>
        /// Receipt Processing Attribute
        /// </summary>
        public EntityAttribute ReceiptProcessingAttribute
        {
            get
            {
                return receiptProcessing;
            }
        }

        /// <summary>
        /// Cash Allocation Attribute
        /// </summary>
        public EntityAttribute CashAllocationAttribute
        {
            get
            {
                return cashAllocation;
            }
        }

        /// <summary>
        /// UpdateDD Attribute
        /// </summary>
        public BoolAttribute UpdateDDAttribute
        {
            get
            {
                return updateDD;
            }
        }

        /// <summary>
        /// Next Batch Number Attribute
        /// </summary>
        public IntegerAttribute NextBatchNumberAttribute
        {
            get
            {
                return nextBatchNumber;
            }
        }

        /// <summary>
        /// clearance reference Attribute
        /// </summary>
        public StringAttribute ClearanceReferenceAttribute
        {
            get
            {
                return clearanceReference;
            }
        }

        /// <summary>
        /// Transaction type Attribute.
        /// </summary>
        public EntityAttribute TransactionTypeAttribute
        {
            get
            {
                return transactionType;
            }
        }

        /// <summary>
        /// Next receipt number Attribute.
        /// </summary>
        public IntegerAttribute NextReceiptNumberAttribute
        {
            get
            {
                return nextReceiptNumber;
            }
        }

        /// <summary>
        /// NextRecNoReadOnly attribute fot the flag
        /// </summary>
        public BoolAttribute NextRecNoReadOnlyAttribute
        {
            get
            {
                return nextRecNoReadOnly;
            }
        }

        /// <summary>
        /// MonthEndProcessing Attribute.
        /// </summary>
        public BoolAttribute MonthEndProcessingAttribute
        {
            get
            {
                return monthEndProcessing;
            }
        }

        /// <summary>
        /// Income Month Processing Attribute
        /// </summary>
        public BoolAttribute MonthToDateAmountExistsAttribute
        {
            get
            {
                return monthToDateAmountExists;
            }
        }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public FeesParameterIncome()
        {
            initialiseAttributes();
        }

        /// <summary>
        /// Construct from datarow
        /// </summary>
        /// <param name="dataRow">dataRow</param>
        public FeesParameterIncome(DataRow dataRow)
        {
            initialiseAttributes();
            Populate(dataRow);
        }

        #endregion Constructors

        #region Initialisation Methods

        /// <summary>
        /// Initialise readonly, required and length attributes
        /// </summary>
        public void initialiseAttributes()
        {
            transactionSettingId.ReadOnly = true;
            receiptProcessing.Required = true;
            cashAllocation.Required = true;
            nextBatchNumber.Required = true;
            nextReceiptNumber.Required = true;
            // Both counters start at 1, so a new record is valid without the user entering them.
            nextBatchNumber.Value = 1;
            nextReceiptNumber.Value = 1;
        }

        /// <summary>
        /// Populate the entity
        /// </summary>
        /// <param name="dataRow">dataRow</param>
        public void Populate(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "transaction_setting_id", TransactionSettingIdAttribute);
            SqlBinding.BindAttribute(dataRow, "cash_allocation_id", CashAllocationAttribute);
            SqlBinding.BindAttribute(dataRow, "receipt_processing_id", ReceiptProcessingAttribute);
            SqlBinding.BindAttribute(dataRow, "next_batch_number", NextBatchNumberAttribute);
            SqlBinding.BindAttribute(dataRow, "update_dd", UpdateDDAttribute);
            SqlBinding.BindAttribute(dataRow, "clearance_reference", ClearanceReferenceAttribute);
            SqlBinding.BindAttribute(dataRow, "next_receipt_number", NextReceiptNumberAttribute);
            SqlBinding.BindAttribute(dataRow, "NextRecNoReadOnly", NextRecNoReadOnlyAttribute);
            SqlBinding.BindAttribute(dataRow, "month_end_processing", MonthEndProcessingAttribute);
            SqlBinding.BindAttribute(dataRow, "month_to_date_amount_exists", MonthToDateAmountExistsAttribute);
			// Looks up the cached ledger with the same id and copies it into the contra account.
			// Without a match the account stays as it is.
			foreach (FeesGeneralLedger ledger in FeesCache.GeneralLedgers.Value)
			{
                if (contraGlAccount.GlAccountId == ledger.GlAccountId)
                {
                    contraGlAccount.Assign(ledger);
                    break;
                }
			}
			contraGlAccount.ClearChangeFlags();
            // The receipt number can be edited only while it is unset or still 1. For example, 1
            // stays editable but 57 becomes read-only.
            if (nextReceiptNumber.IsNull || nextReceiptNumber.Value == 1)
            {
                nextReceiptNumber.ReadOnly = false;
            }
            else
            {
                nextReceiptNumber.ReadOnly = true;
            }
            // defaulting the value for the next receipt number so it doesnot clash if the value is null.
            if (nextReceiptNumber.IsNull)
            {
                nextReceiptNumber.Value = 1;
            }
            
			// Clearing last makes the defaulted 1 the baseline, so it does not show as a change.
			ClearChangeFlags();
        }

        #endregion Initialisation Methods

        #region Validation Methods

        /// <summary>
        /// Clear any change flags on any attributes
        /// </summary>
        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
			contraGlAccount.ClearChangeFlags();
        }

        /// <summary>
        /// Check whether all set attributes are valid
        /// </summary>
        /// <returns>Whether all set attributes are valid</returns>
        public bool Valid()
        {
			return AbstractAttribute.Valid(this) && contraGlAccount.Valid();
        }

        /// <summary>
        /// Check whether all set attributes are valid
        /// </summary>
        /// <param name="Errors">Current list of validation errors</param>
        /// <returns>Whether all set attributes are valid</returns>
        public bool Valid(ValidationErrors Errors)
        {
            bool valid = true;

            // Check basic attribute validation
            valid = AbstractAttribute.Valid(this, Errors);

            // The new value must not be less than the previous value if there was one.
            if(!nextBatchNumber.PreviousIsNull && nextBatchNumber.Value < nextBatchNumber.PreviousValue)
            {
                valid = false;
                string message = "Next Transaction Batch Number cannot be less than the current value.";
                // These errors are raised with no source entity, unlike the basic attribute
                // errors.
                Errors.Add(new ValidationError(message, "", null));
            }

            // The new value must not be less than the previous value if there was one.
            if(!nextReceiptNumber.PreviousIsNull && nextReceiptNumber.Value < nextReceiptNumber.PreviousValue)
            {
                valid = false;
                string message = "Next Receipt Number cannot be less than the current value.";
                Errors.Add(new ValidationError(message, "", null));
            }



			return valid;
        }

        /// <summary>
        /// Check for any changes
        /// </summary>
        /// <returns>Whether any attributes have changed</returns>
        public bool Changed()
        {
			return AbstractAttribute.Changed(this) || contraGlAccount.Changed();
        }

        /// <summary>
        /// Rollback any changes
        /// </summary>
        public void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
			contraGlAccount.UndoChanges();
        }

        #endregion Validation Methods

        #region IIDEntity implementation.

        /// <summary>
        /// Returns a description for the instance.
        /// </summary>
        /// <returns>description</returns>
        public string Description
        {
            get
            {
                return clearanceReference.Value;
            }
        }

        /// <summary>
        /// Unique identifier for the instance
        /// </summary>
        public int ID
        {
            get
            {
                return transactionSettingId.Value;
            }
            set
            {
                transactionSettingId.Value = value;
            }
        }

        #endregion IIDEntity implementation.

        #region Save Methods

        /// <summary>
        /// Build XML for Save method
        /// </summary>
        /// <param name="xmlParameter">XML build object</param>
        public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
        {
            // The order must match GetSaveXMLColumnNames. NextRecNoReadOnly,
            // MonthToDateAmountExists, TransactionType and the contra account are not saved.
            xmlParameter.AppendData(
                TransactionSettingIdAttribute,
                ReceiptProcessingAttribute,
                CashAllocationAttribute,
                UpdateDD ? 1 : 0,
                NextBatchNumberAttribute,
                ClearanceReferenceAttribute,
                NextReceiptNumberAttribute,
                MonthEndProcessing ? 1 : 0);
        }

        /// <summary>
        /// Return list of column names
        /// </summary>
        /// <returns></returns>
        public static string[] GetSaveXMLColumnNames()
        {
            // The seventh name is "receipt_number", while Populate reads "next_receipt_number".
            return new string[]{"transaction_setting_id", "receipt_processing_id",
                                   "cash_allocation_id", "update_dd", "next_batch_number",
                                   "clearance_reference", "receipt_number", "month_end_processing"};
        }

        #endregion Save Methods

    }
}
