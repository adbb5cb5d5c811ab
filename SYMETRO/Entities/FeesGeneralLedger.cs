/*
 * Represents one general ledger account as tracked attribute objects. Each has a typed property
 * and a raw ...Attribute accessor. A new record gets its Required flags and an Active default from
 * initialiseAttributes. A loaded record comes from Populate, which binds DataRow columns, clears
 * change flags, locks the code of rows with an ID and derives UseStatus. For saving, GenerateXML
 * appends twelve values to a shared DatabaseXMLParameter in the order of GetSaveXMLColumnNames.
 * Code, Description and ID read and write the same attributes as GlCode, GlDescription and
 * GlAccountId.
 */
using System.Data;
using SYMETRO.Entities;
using AttributeDomains = SYMETRO.Entities.InformationDomainEnum;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A General Ledger record (FeesGeneralLedger)
    /// </summary>
    public class FeesGeneralLedger : ExtendedAbstractEntity, IIDEntity, IIDCodeDescriptionInactiveEntity, IAssignable, IIDCodeDescriptionEntity
    {

        #region Entity Attributes

        /// <summary>
        /// Values live in attribute objects rather than plain fields because Populate, Clear and
        /// GenerateXML work on the attribute itself, using its IsNull, Required and ReadOnly
        /// settings as well as its value. Numeric constructor arguments go to the attribute as
        /// given, such as 1 and 42 for glCode.
        /// </summary>
        private IntegerAttribute glAccountId    = new IntegerAttribute(AttributeDomains.PrimaryKey);
        private StringAttribute  glCode         = new StringAttribute(1, 42, AttributeDomains.ReferenceData);
        private StringAttribute  glDescription  = new StringAttribute(1, 80, AttributeDomains.Description);
        private BoolAttribute    active         = new BoolAttribute(AttributeDomains.ReferenceData);
        private StringAttribute  glType         = new StringAttribute(0, 10, AttributeDomains.Description);
        private StringAttribute  costCentreCode = new StringAttribute(0, 10, AttributeDomains.Description);
        private StringAttribute  ledgerCode     = new StringAttribute(0, 10, AttributeDomains.Description);
        private StringAttribute  fundCode       = new StringAttribute(0, 10, AttributeDomains.Description);
        private StringAttribute costCentreDescription = new StringAttribute(0, 40, AttributeDomains.Description);
        private StringAttribute ledgerDescription = new StringAttribute(0, 40, AttributeDomains.Description);
        /// <summary>
        /// Constructed with 0 and 3. FeesGeneralLedgers.GetSaveXML writes only records whose Status
        /// is 0 or 2, and FeesGeneralLedgers.Changed treats 2 as changed. Populate reads no column
        /// into it.
        /// </summary>
        private IntegerAttribute status = new IntegerAttribute(0, 3, AttributeDomains.Size50);
        private IntegerAttribute defaultVatCodeIndex = new IntegerAttribute();
        private StringAttribute defaultVatCode = new StringAttribute(0, 42, AttributeDomains.ReferenceData);
        private IntegerAttribute defaultVatCodeGLId = new IntegerAttribute();
        private BoolAttribute inUse = new BoolAttribute();
        private BoolAttribute used = new BoolAttribute();
        private BoolAttribute isVatGL = new BoolAttribute();
        private StringAttribute useStatus = new StringAttribute(0, 10);
        /// <summary>
        /// Refers to a VAT code from the FeesCache.GetVatCodes collection. Populate fills it from
        /// vat_code_id only when FeesCache.VatCodes is not null.
        /// </summary>
        private EntityAttribute vatCode = new EntityAttribute(AttributeDomains.ReferenceData, new AbstractCollectionReference(FeesCache.GetVatCodes), false);

        public ValidationErrors                 Errors       = new ValidationErrors();

        public int GlAccountId
        {
            get { return glAccountId.Value; }
            set { glAccountId.Value = value; }
        }

        public string GlCode
        {
            get { return glCode.Value; }
            set { glCode.Value = value; }
        }

        public string GlDescription
        {
            get { return glDescription.Value; }
            set { glDescription.Value = value; }
        }

        public bool Active
        {
            get { return active.Value; }
            set { active.Value = value; }
        }

        public string GlType
        {
            get { return glType.Value; }
            set { glType.Value = value; }
        }

        public string CostCentreCode
        {
            get { return costCentreCode.Value; }
            set { costCentreCode.Value = value; }
        }

        public string LedgerCode
        {
            get { return ledgerCode.Value; }
            set { ledgerCode.Value = value; }
        }

        public string FundCode
        {
            get { return fundCode.Value; }
            set { fundCode.Value = value; }
        }

         public string CostCentreDescription
        {
            get { return costCentreDescription.Value; }
            set { costCentreDescription.Value = value; }
        }

        public string LedgerDescription
        {
            get { return ledgerDescription.Value; }
            set { ledgerDescription.Value = value; }
        }

        public int Status
        {
            get { return status.Value; }
            set { status.Value = value; }
        }

        public int DefaultVatCodeIndex
        {
            get { return defaultVatCodeIndex.Value; }
            set { defaultVatCodeIndex.Value = value; }
        }

        public string DefaultVatCode
        {
            get { return defaultVatCode.Value; }
            set { defaultVatCode.Value = value; }
        }

        public int DefaultVatCodeGLId
        {
            get { return defaultVatCodeGLId.Value; }
            set { defaultVatCodeGLId.Value = value; }
        }

        public bool InUse
        {
            get { return inUse.Value; }
            set { inUse.Value = value; }
        }

        public bool Used
        {
            get { return used.Value; }
            set { used.Value = value; }
        }

        public bool IsVatGL
        {
            get { return isVatGL.Value; }
            set { isVatGL.Value = value; }
        }

        public string UseStatus
        {
            get { return useStatus.Value; }
            set { useStatus.Value = value; }
        }

        public FeesVATCode VatCode
        {
            // When the attribute is null the getter returns the attribute's FakeNull object
            // instead of Value. In both branches the as cast yields null if the stored object is
            // not a FeesVATCode.
            get { if (vatCode.IsNull)
                      return vatCode.FakeNull as FeesVATCode;
                  return vatCode.Value as FeesVATCode; }
            set { vatCode.Value = value; }
        }

        #endregion

        #region Constructor Methods

        /// <summary>
        /// Only this constructor runs initialiseAttributes.
        /// </summary>
        public FeesGeneralLedger()
        {
            initialiseAttributes();

        }

        /// <summary>
        /// Goes straight to Populate without initialiseAttributes, so GlCode and GlDescription are
        /// not marked Required. Active takes the bound active column instead of the default true.
        /// </summary>
        public FeesGeneralLedger(DataRow dataRow)
        {
            Populate(dataRow);
        }

        /// <summary>
        /// Marks code and description Required and sets Active to true. Calling it after Populate
        /// would overwrite the loaded Active value.
        /// </summary>
        public void initialiseAttributes()
        {
            glCode.Required = true;
            glDescription.Required = true;
            active.Value = true;

        }
        #endregion

        #region Database Binding Methods

        /// <summary>
        /// Binds each listed column into its attribute. Status, defaultVatCodeIndex, defaultVatCode
        /// and isVatGL are not read from the row, so they keep whatever they held before the call.
        /// </summary>
        public override void Populate(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "gl_account_id", glAccountId);
            SqlBinding.BindAttribute(dataRow, "Code", glCode);
            SqlBinding.BindAttribute(dataRow, "Description", glDescription);
            SqlBinding.BindAttribute(dataRow, "active", active);
            SqlBinding.BindAttribute(dataRow, "gl_type", glType);
            SqlBinding.BindAttribute(dataRow, "default_vat_gl_code_id", defaultVatCodeGLId);
            SqlBinding.BindAttribute(dataRow, "in_use", inUse);
            SqlBinding.BindAttribute(dataRow, "used", used);
            SqlBinding.BindAttribute(dataRow, "cost_centre_code", costCentreCode);
            SqlBinding.BindAttribute(dataRow, "fund_code", fundCode);
            SqlBinding.BindAttribute(dataRow, "ledger_code", ledgerCode);
            SqlBinding.BindAttribute(dataRow, "cost_centre_description", costCentreDescription);
            SqlBinding.BindAttribute(dataRow, "ledger_description", ledgerDescription);
            // The VAT code is bound only when the cache list exists, and then by ID, so the
            // vat_code_id column value is what the attribute reads. Otherwise vatCode stays as it
            // was.
            if (FeesCache.VatCodes != null)
            {
                vatCode.TypeOfBindingUsedWhenReading = EntityAttribute.enumEntityAttributeBinding.ID;
                SqlBinding.BindAttribute(dataRow, "vat_code_id", vatCode);
            }
            // Clearing flags right after binding keeps the values just read from counting as
            // changes.
            ClearChangeFlags();
            // A nonzero gl_account_id makes the code attribute read-only. A row with ID 0 keeps an
            // editable code.
            if (glAccountId.Value != 0)
                GlCodeAttribute.ReadOnly = true;

            // In use takes precedence over used. in_use true with used true gives "In Use", in_use
            // false with used true gives "Used", and both false give an empty string.
            if (inUse.Value)
                UseStatus = "In Use";
            else if (used.Value)
                UseStatus = "Used";
            else
                UseStatus = "";
        }

        #endregion

        #region IIdentifier

        /// <summary>
        /// These interface members share attributes with GlDescription, GlCode and GlAccountId, so
        /// setting either name changes both.
        /// </summary>
        public string Description
        {
            get { return glDescription.Value; }
            set { glDescription.Value = value; }
        }

        public string Code
        {
            get { return glCode.Value; }
            set { glCode.Value = value; }
        }

        public int ID
        {
            get { return glAccountId.Value; }
            set { glAccountId.Value = value; }
        }

        #endregion

        #region IAssignable Members

        /// <summary>
        /// Copies only description, ID, code and type, and the other attributes keep their values.
        /// A source that is not a FeesGeneralLedger makes glItem null, and the first property read
        /// throws NullReferenceException.
        /// </summary>
        public void Assign(IAssignable source)
        {
            FeesGeneralLedger glItem = source as FeesGeneralLedger;
            GlDescription  = glItem.GlDescription;
            GlAccountId    = glItem.GlAccountId;
            GlCode         = glItem.GlCode;
            GlType         = glItem.GlType;
        }
        #endregion

        #region Utility Methods

        /// <summary>
        /// Resets the same four attributes that Assign copies, marking each null and also setting
        /// the ID value to 0. All other attributes are left as they were.
        /// </summary>
        public void Clear()
        {
            glDescription.IsNull = true;
            glAccountId.IsNull = true;
            glAccountId.Value = 0;
            glCode.IsNull = true;
            glType.IsNull = true;
        }

        #endregion

        #region XML Methods

        /// <summary>
        /// Values are positional: the sixth element is written under the sixth name from
        /// GetSaveXMLColumnNames. So DefaultVatCodeAttribute lands in defaultVatGlCode, and the two
        /// arrays must change together. Active is passed as its bool value, while the others are
        /// passed as attribute objects.
        /// </summary>
        public void GenerateXML(DatabaseXMLParameter xmlParameter)
        {
            xmlParameter.AppendData(new object[] { GlAccountIdAttribute,
                                                   GlCodeAttribute,
                                                   GlDescriptionAttribute,
                                                   ActiveAttribute.Value,
                                                   GlTypeAttribute,
                                                   DefaultVatCodeAttribute,
                                                   status,
                                                   CostCentreCodeAttribute,
                                                   FundCodeAttribute,
                                                   LedgerCodeAttribute,
                                                   CostCentreDescriptionAttribute,
                                                   LedgerDescriptionAttribute
            });
        }

        /// <summary>
        /// The order must match the array in GenerateXML element for element.
        /// FeesGeneralLedgers.GetSaveXML uses this same list for a whole collection.
        /// </summary>
        public static string[] GetSaveXMLColumnNames()
        {
            return new string[] { "glAccountId",
                                  "glCode",
                                  "glDescription",
                                  "active",
                                  "glType",
                                  "defaultVatGlCode",
                                  "status",
                                  "cost_centre_code",
                                  "fund_code",
                                  "ledger_code",
                                  "cost_centre_description",
                                  "ledger_description"
            };
        }

        /// <summary>
        /// Appends this record to xmlParameter first, then asks the parameter for its XML under the
        /// shared column names.
        /// </summary>
        public string BuildSaveXML(DatabaseXMLParameter xmlParameter)
        {
            GenerateXML(xmlParameter);
            return xmlParameter.XMLContent(GetSaveXMLColumnNames());
        }

        #endregion

        #region Attributes Accessors
        /// <summary>
        /// Raw accessors let callers reach flags such as ReadOnly and IsNull, as Populate does
        /// through GlCodeAttribute. They also let GenerateXML pass attributes rather than plain
        /// values.
        /// </summary>
        public IntegerAttribute GlAccountIdAttribute
        {
            get { return glAccountId; }
        }

        public StringAttribute GlCodeAttribute
        {
            get { return glCode; }
        }

        public StringAttribute GlDescriptionAttribute
        {
            get { return glDescription; }
        }

        public BoolAttribute ActiveAttribute
        {
            get { return active; }
        }

        public StringAttribute GlTypeAttribute
        {
            get { return glType; }
        }

        public StringAttribute CostCentreCodeAttribute
        {
            get { return costCentreCode; }
        }

        public StringAttribute LedgerCodeAttribute
        {
            get { return ledgerCode; }
        }

        public StringAttribute FundCodeAttribute
        {
            get { return fundCode; }
        }

        public StringAttribute CostCentreDescriptionAttribute
        {
            get { return costCentreDescription; }
        }

        public StringAttribute LedgerDescriptionAttribute
        {
            get { return ledgerDescription; }
        }

        public IntegerAttribute DefaultVatCodeIndexAttribute
        {
            get { return defaultVatCodeIndex; }
        }

        public StringAttribute DefaultVatCodeAttribute
        {
            get { return defaultVatCode; }
        }

        public IntegerAttribute DefaultVatCodeGlIdAttribute
        {
            get { return defaultVatCodeGLId; }
        }

        public BoolAttribute InUseAttribute
        {
            get { return inUse; }
        }

        public BoolAttribute UsedAttribute
        {
            get { return used; }
        }

        public BoolAttribute IsVatGlAttribute
        {
            get { return isVatGL; }
        }


        public StringAttribute UseStatusAttribute
        {
            get { return useStatus; }
        }

        public EntityAttribute VatCodeAttribute
        {
            get { return vatCode; }
        }
        #endregion
    }
}
