using System;
using System.Data;
using System.Xml.Serialization;
using SYMETRO.Plugins;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Entity class for parameter GL
    /// </summary>
    public class FeesParameterGLAccountSetting : IIDEntity
    {
        /// <summary>
        /// plugin for gl interface
        /// </summary>
        public IGLInterface PlugInForGLInterface;

        /// <summary>
        /// The id is read-only and limited to 1 to 999999; it is only ever filled from the database
        /// row, never by the ID setter.
        /// </summary>
        private IntegerAttribute feesGlAccSettingId = new IntegerAttribute(1, 999999, InformationDomainEnum.None);
        private BoolAttribute updateFromGlReport = new BoolAttribute(InformationDomainEnum.None);
        /// <summary>
        /// The control account and both VAT codes pick their values from the cached lists passed
        /// here, so only entries in those lists can be chosen.
        /// </summary>
        private EntityAttribute feeControlAccount = new EntityAttribute(InformationDomainEnum.None, FeesCache.GetGeneralLedgers);
        private EntityAttribute inVATCode = new EntityAttribute(InformationDomainEnum.None, FeesCache.GetVatCodes);
        private EntityAttribute outVATCode = new EntityAttribute(InformationDomainEnum.None, FeesCache.GetVatCodes);

        /// <summary>
        /// Plugin info for GL Interface
        /// </summary>
        public PluginInfo plugInInfoForGLInterface = new PluginInfo();

        /// <summary>
        /// Parameter gl Account Setting Id
        /// </summary>
        public int FeesGlAccSettingId
        {
            get
            {
                return feesGlAccSettingId.Value;
            }
        }

        /// <summary>
        /// The fees generaal ledger account
        /// </summary>
        public FeesGeneralLedger FeeControlAccount
        {
            get
            {
                return feeControlAccount.Value as FeesGeneralLedger;
            }
            set
            {
                feeControlAccount.Value = value;
            }
        }

        /// <summary>
        /// InVatCode
        /// </summary>
        public FeesVATCode InVatCode
        {
            get
            {
                return inVATCode.Value as FeesVATCode;
            }
            set
            {
                inVATCode.Value = value;
            }
        }

        /// <summary>
        /// OutVatCode
        /// </summary>
        public FeesVATCode OutVatCode
        {
            get
            {
                return outVATCode.Value as FeesVATCode;
            }
            set
            {
                outVATCode.Value = value;
            }
        }

        /// <summary>
        /// Update from Gl Report
        /// </summary>
        public bool UpdateFromGLReport
        {
            get
            {
                return updateFromGlReport.Value;
            }
            set
            {
                updateFromGlReport.Value = value;
            }
        }


        /// <summary>
        /// Parameter gl Account Setting Id Attribute
        /// </summary>
        public IntegerAttribute FeesGlAccSettingIdAttribute
        {
            get
            {
                return feesGlAccSettingId;
            }
        }

        /// <summary>
        /// Update from gl report attribute
        /// </summary>
        public BoolAttribute UpdateFromGlReportAttribute
        {
            get
            {
                return updateFromGlReport;
            }
        }

        /// <summary>
        /// Fee control account attribute
        /// </summary>
        public EntityAttribute FeeControlAccountAttribute
        {
            get
            {
                return feeControlAccount;
            }
        }

        /// <summary>
        /// InVatCode attribute
        /// </summary>
        public EntityAttribute InVATCodeAttribute
        {
            get
            {
                return inVATCode;
            }
        }

        /// <summary>
        /// OutVatCode attribute
        /// </summary>
        public EntityAttribute OutVATCodeAttribute
        {
            get
            {
                return outVATCode;
            }
        }

        /// <summary>
        /// default constructor
        /// </summary>
        public FeesParameterGLAccountSetting()
        {
            initialiseAttributes();
        }

        /// <summary>
        /// Construct from datarow
        /// </summary>
        /// <param name="dataRow">dataRow</param>
        public FeesParameterGLAccountSetting(DataRow dataRow)
        {
            initialiseAttributes();
            Populate(dataRow);
        }

        /// <summary>
        /// Construct from datatables
        /// </summary>
        /// <param name="dataTable1">dataTable1</param>
        /// <param name="dataTable2">dataTable2</param>
        /// <param name="dataTable3">dataTable3</param>
        /// <param name="dataTable4">dataTable4</param>
        public FeesParameterGLAccountSetting(DataTable dataTable1, DataTable dataTable2, DataTable dataTable3, DataTable dataTable4, DataTable dataTable5)
        {
            initialiseAttributes();
            Populate(dataTable1, dataTable2, dataTable3, dataTable4, dataTable5);
        }

        /// <summary>
        /// Construct from datarow
        /// </summary>
        /// <param name="dataRow">dataRow</param>
        public FeesParameterGLAccountSetting(DataRow dataRow, bool populatePluginForGLInterface)
        {
            initialiseAttributes();
            Populate(dataRow, populatePluginForGLInterface);
        }

        /// <summary>
        /// Initialise Readonly, Required and Length attributes
        /// </summary>
        public void initialiseAttributes()
        {
            feesGlAccSettingId.ReadOnly = true;
            // Starts as false rather than null, so a new setting saves 0 for the flag.
            updateFromGlReport.Value = false;
        }

        /// <summary>
        /// Initialise Required attributes
        /// </summary>
        private void SetRequiredAttributes()
        {
            // Making the flag required only once something has changed means an untouched setting
            // is not rejected for it.
            updateFromGlReport.Required = true;
        }

        /// <summary>
        /// Populate from datatables
        /// </summary>
        /// <param name="dataTable1">dataTable1</param>
        /// <param name="dataTable2">dataTable2</param>
        /// <param name="dataTable3">dataTable3</param>
        /// <param name="dataTable4">dataTable4</param>
        public void Populate(DataTable dataTable1, DataTable dataTable2, DataTable dataTable3, DataTable dataTable4, DataTable dataTable5)
        {
            // Each table is optional: an empty table leaves its attribute as it was. Only the
            // first row of each table is read, and dataTable5 is never read.
            if (dataTable1.Rows.Count > 0)
                Populate(dataTable1.Rows[0]);
            if (dataTable2.Rows.Count > 0)
                SqlBinding.BindAttribute(dataTable2.Rows[0], "gl_account_id", feeControlAccount);
            if (dataTable3.Rows.Count > 0)
                SqlBinding.BindAttribute(dataTable3.Rows[0], "vat_code_id", inVATCode);
            if (dataTable4.Rows.Count > 0)
                SqlBinding.BindAttribute(dataTable4.Rows[0], "vat_code_id", outVATCode);

            // Clearing last makes the loaded state the baseline, so loading does not count as a
            // user change.
            ClearChangeFlags();
        }

        /// <summary>
        /// Populate from data row
        /// </summary>
        /// <param name="dataRow">dataRow</param>
        public void Populate(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "gl_account_setting_id", FeesGlAccSettingIdAttribute);
            SqlBinding.BindAttribute(dataRow, "fee_control_account_id", feeControlAccount);
            SqlBinding.BindAttribute(dataRow, "in_vat_code_id", inVATCode);
            SqlBinding.BindAttribute(dataRow, "out_vat_code_id", outVATCode);
            SqlBinding.BindAttribute(dataRow, "update_from_gl_report", UpdateFromGlReportAttribute);
            ClearChangeFlags();
        }

        /// <summary>
        /// Populate from data row
        /// </summary>
        /// <param name="dataRow">dataRow</param>
        public void Populate(DataRow dataRow, bool populatePluginForGLInterface)
        {
            // This overload reads only the plugin columns and leaves every attribute untouched;
            // the flag argument is not read. A missing column makes the DataRow indexer throw.
            plugInInfoForGLInterface.PluginType = dataRow["class_full_name"].ToString();
            plugInInfoForGLInterface.ContainingAssembly = dataRow["assembly_full_name"].ToString();
            plugInInfoForGLInterface.PluginiType = dataRow["interface"].ToString();
        }

        /// <summary>
        /// Clear any change flags on any attributes
        /// </summary>
        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
            // The entity attributes have their flags cleared one by one after the general clear,
            // so none is left flagged as changed.
            feeControlAccount.ClearChangeFlag();
            inVATCode.ClearChangeFlag();
            outVATCode.ClearChangeFlag();
        }

        /// <summary>
        /// Check whether all set attributes are valid
        /// </summary>
        /// <returns>Whether all set attributes are valid</returns>
        public bool Valid()
        {
            return AbstractAttribute.Valid(this);
        }

        /// <summary>
        /// Check whether all set attributes are valid
        /// </summary>
        /// <param name="Errors">Current list of validation errors</param>
        /// <returns>Whether all err attributes are valid</returns>
        public bool Valid(ValidationErrors Errors)
        {
            bool valid = true;

            // The list passed in is emptied first, so it holds only this entity's errors
            // afterwards.
            Errors.Clear();

            // Check basic attribute validation
            valid = AbstractAttribute.Valid(this, Errors);

            bool FeeControlAccountRequired = true;
            // With no general ledgers cached there is nothing to choose from, so the control
            // account becomes optional.
            if (FeesCache.GetGeneralLedgers().Count == 0)
                FeeControlAccountRequired = false;

            // The control account check runs only when basic validation passed, so at most one
            // extra error is added.
            if (valid)
            {

                // Add additional validation  here
                if (valid && feeControlAccount.IsNull == true)
                {
                    if (FeeControlAccountRequired)
                    {
                        Errors.Add(new ValidationError("Fee control account is required", "", this));
                        valid = false;
                    }
                }

            }
            return valid;
        }

        /// <summary>
        /// Check for any changes
        /// </summary>
        /// <returns>Whether any attributes have changed</returns>
        public bool Changed()
        {
            bool changed = false;

            // Check for changes on attributes or object
            changed = AbstractAttribute.Changed(this) || feeControlAccount.Changed();
            // These null checks cover only the attribute objects, which the field initialisers
            // always create.
            if (inVATCode == null) return changed;

            changed = changed || inVATCode.Changed();
            if (outVATCode == null) return changed;

            changed = changed || outVATCode.Changed();
            // Marking the flag required after a change means the next Valid call also demands it.
            if (changed) SetRequiredAttributes();
            return changed;
        }

        /// <summary>
        /// Rollback any changes
        /// </summary>
        public void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
            feeControlAccount.UndoChanges();
            inVATCode.UndoChanges();
            outVATCode.UndoChanges();
        }
        /// <summary>
        /// Returns a description for the instance.
        /// </summary>
        /// <returns>Description for the instance.</returns>
        public string Description
        {
            get
            {
                return FeesGlAccSettingIdAttribute.ToString();
            }
        }

        /// <summary>
        /// Unique Identifier for the instance
        /// </summary>
        public int ID
        {
            get
            {
                // The setter ignores its value; the id comes only from the database.
                return feesGlAccSettingId.Value;
            }
            set
            {
            }
        }

        /// <summary>
        /// Build XML for Save method
        /// </summary>
        /// <param name="xmlParameter">XML build object</param>
        public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
        {
            // Null entities are written as 0. The order of the values must match
            // GetSaveXMLColumnNames.
            xmlParameter.AppendData(
                FeesGlAccSettingIdAttribute,
                !feeControlAccount.IsNull ? FeeControlAccount.GlAccountIdAttribute.Value : 0,
                !inVATCode.IsNull ? inVATCode.Value.ID : 0,
                !outVATCode.IsNull ? outVATCode.Value.ID : 0,
                UpdateFromGLReport ? 1 : 0);
        }

        /// <summary>
        /// Return list of column names
        /// </summary>
        /// <returns></returns>
        public static string[] GetSaveXMLColumnNames()
        {
            // These names line up one for one with the values that BuildSaveXML appends.
            return new string[]{"gl_account_setting_id", "fee_control_account_id",
                                   "in_vat_code_id", "out_vat_code_id", "update_from_gl_report"};
        }
    }
}
