/*
 * Represents one VAT code with an id, code, description, rate, system and active flags, and a link
 * to a general ledger account, each held in an attribute. initialiseAttributes sets the required
 * fields, the rate's decimal places, the active default and the ledger's placeholder object. Both
 * constructors call it first, so the ledger getter has its FakeNull set before any read. Populate
 * binds a DataRow's columns and locks the code once the record has a non-zero id. Assign copies
 * another VAT code into this one, and Clear nulls the id, code, description and rate.
 */
#region

using System.Data;
using System;

#endregion

namespace SYMETRO.Entities
{
    /// <summary>
    /// Summary description for FeesVATCode.
    /// </summary>
    public class FeesVATCode : ExtendedAbstractEntity, IAssignable, IIDCodeDescriptionInactiveEntity
    {
        #region Private Attributes

        private IntegerAttribute vATId = new IntegerAttribute(
            0,
            9999);

        private StringAttribute vATCode = new StringAttribute(
            0,
            8);

        private StringAttribute vATDescription = new StringAttribute(
            0,
            32);

        private DoubleAttribute vATRate = new DoubleAttribute(0d, 100d);

        private BoolAttribute system = new BoolAttribute();

        private BoolAttribute active = new BoolAttribute();

        /// <summary>
        /// Choices for the ledger come from FeesCache.GetGeneralLedgers.
        /// </summary>
        private EntityAttribute glAccount = new EntityAttribute(
            InformationDomainEnum.InformationFees,
            new AbstractCollectionReference(
                new AbstractCollectionReference(
                    FeesCache.GetGeneralLedgers
                    )
                ),
            true
            );

        #endregion Private Attributes

        #region Public Properties

        public int VATId
        {
            get { return vATId.Value; }
        }

        public string VATCode
        {
            get { return vATCode.Value; }
        }

        public string VATDescription
        {
            get { return vATDescription.Value; }
        }

        public double VATRate
        {
            get { return vATRate.Value; }
        }

        public FeesGeneralLedger GlAccount
        {
            // When no ledger is set, this returns the placeholder taken from
            // FeesCache.FeesGeneralLedgerFakeNull instead of the attribute's value.
            get { return glAccount.IsNull ? glAccount.FakeNull as FeesGeneralLedger : glAccount.Value as FeesGeneralLedger; }
            set { glAccount.Value = value; }
        }

        public bool Active
        {
            get { return active.Value; }
            set { active.Value = value; }
        }

        #endregion Public Properties

        #region Attribute Properties

        public IntegerAttribute VATIdAttribute
        {
            get { return vATId; }
        }

        public StringAttribute VATCodeAttribute
        {
            get { return vATCode; }
        }

        public StringAttribute VATDescriptionAttribute
        {
            get { return vATDescription; }
        }

        public DoubleAttribute VATRateAttribute
        {
            get { return vATRate; }
        }

        public BoolAttribute SystemAttribute
        {
            get { return system; }
        }

        public BoolAttribute ActiveAttribute
        {
            get { return active; }
        }

        public EntityAttribute GlAccountAttribute
        {
            get { return glAccount; }
        }

        #endregion Attribute Properties

        public FeesVATCode()
        {
            initialiseAttributes();
        }

        #region Implementation of IInitialisable

        public void initialiseAttributes()
        {
            VATCodeAttribute.Required = true;
            VATDescriptionAttribute.Required = true;
            VATRateAttribute.Required = true;
            vATRate.DecimalPlaces = 2;
            // New VAT codes start active; Populate then overwrites this with the row's active
            // column.
            active.Value = true;
            // The placeholder is set here because the GlAccount getter reads FakeNull whenever the
            // attribute is null.
            glAccount.FakeNull = FeesCache.FeesGeneralLedgerFakeNull;
            glAccount.Description = "General Ledger Account";
        }
        #endregion Implementation of IInitialisable

        #region Implementation of IPopulateable

        public FeesVATCode(DataRow dataRow)
        {
            // initialiseAttributes runs before Populate, so the required flags and the placeholder
            // are in place when the row's values arrive.
            initialiseAttributes();
            this.Populate(dataRow);
        }

        #endregion Implementation of IPopulateable

        #region IIDEntity Members

        public override void Populate(DataRow dataRow)
        {
            // set binding type to often as lots of these will be cached and picked for
            // include and exclude fields in autocompletes for reports etc and these do not 
            // get resolved when class is cached, so better to slow this class in initial
            // creation to save problems later, these do not change often, so the code is
            // seldom called
            glAccount.TypeOfBindingUsedWhenReading = EntityAttribute.enumEntityAttributeBinding.bindOften;
            SqlBinding.BindAttribute(dataRow, "vat_code_id", VATIdAttribute);
            SqlBinding.BindAttribute(dataRow, "code", VATCodeAttribute);
            SqlBinding.BindAttribute(dataRow, "description", VATDescriptionAttribute);
            SqlBinding.BindAttribute(dataRow, "rate", VATRateAttribute);
            SqlBinding.BindAttribute(dataRow, "active", ActiveAttribute);
            SqlBinding.BindAttribute(dataRow, "system", SystemAttribute);
            SqlBinding.BindAttribute(dataRow, "gl_account_id", GlAccountAttribute);

            // A non-zero id locks the code: a row with vat_code_id 5 makes the code read-only,
            // while 0 leaves it editable.
            if (vATId.Value != 0)
            {
                VATCodeAttribute.ReadOnly = true;
            }
        }

        #endregion IIDEntity Members

        #region IIDCodeDescriptionEntity Members

        public int ID
        {
            get { return vATId.Value; }
            set { vATId.Value = value; }
        }

        public string Description
        {
            get { return VATDescriptionAttribute.Value; }
            set { VATDescriptionAttribute.Value = value; }
        }

        public string Code
        {
            get { return vATCode.Value; }
            set { vATCode.Value = value; }
        }
        #endregion IIDCodeDescriptionEntity Members

        public void Assign(IAssignable source)
        {
            // The source must be a FeesVATCode; any other type makes p null, and the next line
            // throws.
            FeesVATCode p = source as FeesVATCode;
            this.ID = p.ID;
            this.VATCodeAttribute.Value = p.Code;
            this.VATDescriptionAttribute.Value = p.Description;
            // Active and System are not copied, so this object keeps its own values for them.
            this.VATRateAttribute.Value = p.VATRate;
            // Takes the source's ledger reference, or clears the ledger when the source has none.
            if (p.GlAccountAttribute.IsNull)
            {
                glAccount.IsNull = true;
            }
            else
            {
                glAccount.Value = p.GlAccountAttribute.Value;
            }
        }

        public void Clear()
        {
            // Only the id, code, description and rate are reset; Active, System and the ledger are
            // left as they are.
            VATIdAttribute.Value = 0;
            VATIdAttribute.IsNull = true;
            VATCodeAttribute.IsNull = true;
            vATDescription.IsNull = true;
            VATRateAttribute.IsNull = true;

        }
    }
}
