/*
 * Holds the standing-order fees parameters as change-tracked attributes: handling charge type and
 * value, user reference, minimum bill, SOA form and transaction type. The parameterless
 * constructor applies edit defaults through initialiseAttributes. The DataRow constructor chains
 * to it before Populate overwrites the bound columns and clears change flags. Validation, change
 * detection and undo go through AbstractAttribute, and BuildSaveXML and GetSaveXMLColumnNames list
 * the six saved values in the same order.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
    public class FeesParameterStandingOrder: IIDEntity
    {
        /// <summary>
        /// Identifier accepts 1 up to Int32.MaxValue.
        /// </summary>
        private IntegerAttribute standingOrderSettingId = new IntegerAttribute(1,Int32.MaxValue, InformationDomainEnum.SYMETRO);
        private EntityAttribute handlingChargeType =
            new EntityAttribute(InformationDomainEnum.SYMETRO, 
            new AbstractCollectionReference(FeesCache.GetHandlingChargeSettings));
        /// <summary>
        /// Range 0.00 to 100.0, two decimal places.
        /// </summary>
        private DoubleAttribute handlingChargeValue =
            new DoubleAttribute(0.00, 100.0, 2, InformationDomainEnum.SYMETRO);
        private EntityAttribute userReference = 
            new EntityAttribute(InformationDomainEnum.SYMETRO, 
                                    new AbstractCollectionReference(FeesCache.GetUserReferenceSettings));
        /// <summary>
        /// Range 0.00 to 999.99, two decimal places; initialiseAttributes may default it to 0.01.
        /// </summary>
        private DoubleAttribute minimumBill = 
            new DoubleAttribute(0.00, 999.99, 2, InformationDomainEnum.SYMETRO);

        private EntityAttribute soaForm =
            new EntityAttribute(InformationDomainEnum.SYMETRO,
                    new AbstractCollectionReference(FeesCache.GetSOATemplates));

        /// <summary>
        /// Populate does not bind it and BuildSaveXML does not send it, so it keeps whatever
        /// initialiseAttributes set.
        /// </summary>
        private EntityAttribute transactionType =
            new EntityAttribute(InformationDomainEnum.SYMETRO,
                    new AbstractCollectionReference(FeesCache.GetTransactionTypeSummarys));


        public int StandingOrderSettingId
        {
            get { return standingOrderSettingId.Value; }
        }

        public FeesParametersHandlingChargeSetting HandlingChargeType
        {
            get { return handlingChargeType.Value as FeesParametersHandlingChargeSetting; }
        }

        public double HandlingChargeValue
        {
            get { return handlingChargeValue.Value; }
            set { handlingChargeValue.Value = value; }
        }

        public FeesParametersUserReferenceSetting UserReference
        {
            get { return userReference.Value as FeesParametersUserReferenceSetting; }
        }

        public double MinimumBill
        {
            get { return minimumBill.Value; }
            set { minimumBill.Value = value; }
        }

        public IIDCodeDescriptionEntity SOAForm
        {
            get { return soaForm.Value; }
            set { soaForm.Value = value; }
        }

        public FeesTransactionTypeBasic TransactionType
        {
            get { return transactionType.Value as FeesTransactionTypeBasic; }
        }

        public IntegerAttribute StandingOrderSettingIdAttribute
        {
            get { return standingOrderSettingId; }
        }

        public EntityAttribute HandlingChargeTypeAttribute
        {
            get { return handlingChargeType; }
        }

        public DoubleAttribute HandlingChargeValueAttribute
        {
            get { return handlingChargeValue; }
        }

        public EntityAttribute UserReferenceAttribute
        {
            get { return userReference; }
        }

        public DoubleAttribute MinimumBillAttribute
        {
            get { return minimumBill; }
        }

        public EntityAttribute SOAFormAttribute
        {
            get { return soaForm; }
        }

        public EntityAttribute TransactionTypeAttribute
        {
            get { return transactionType; }
        }

        public FeesParameterStandingOrder()
        {
            initialiseAttributes();
        }

        /// <summary>
        /// Runs only when Cache.ProcessAvailable reports the FeesParameterSOEdit process; otherwise
        /// the attributes keep their field-initializer settings and no defaults are applied. When
        /// it runs, no attribute is required, the ID is read-only, minimum bill starts at 0.01 and
        /// transaction type is the cached entry with code FEESOTT.
        /// </summary>
        public void initialiseAttributes()
        {
            if (Cache.ProcessAvailable("FeesParameterSOEdit"))
            {
                this.standingOrderSettingId.ReadOnly = true;
                this.standingOrderSettingId.Required = false;
                this.handlingChargeType.Required = false;
                this.handlingChargeValue.Required = false;
                this.userReference.Required = false;
                this.minimumBill.Required = false;
                this.minimumBill.Value = 0.01;
                this.soaForm.Required = false;

                transactionType.Value = FeesCache.TransactionTypeSummarys.ItemByCode("FEESOTT");    
            }
        }

        /// <summary>
        /// Chaining to this() applies the edit defaults first, so row values replace them and
        /// Populate's ClearChangeFlags treats the loaded result as unchanged.
        /// </summary>
        public FeesParameterStandingOrder(DataRow dataRow):this()
        { 
            this.Populate(dataRow);
        }

        /// <summary>
        /// Some columns bind through the public *Attribute properties and some through the fields
        /// directly; both refer to the same attribute objects.
        /// </summary>
        public void Populate(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "standing_order_setting_id", this.StandingOrderSettingIdAttribute);
            SqlBinding.BindAttribute(dataRow, "handling_charge_type_id", this.handlingChargeType);
            SqlBinding.BindAttribute(dataRow, "handling_charge_value", this.handlingChargeValue);
            SqlBinding.BindAttribute(dataRow, "user_reference_id", this.UserReferenceAttribute);
            SqlBinding.BindAttribute(dataRow, "minimum_bill", this.MinimumBillAttribute);
            SqlBinding.BindAttribute(dataRow, "soa_form_id", this.soaForm);

            ClearChangeFlags();
        }

        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        public bool Valid(ValidationErrors Errors)
        {
            return AbstractAttribute.Valid(this, Errors);
        }

        public bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }

        public void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
        }

        public string Description
        {
            get { return "Standing Order"; }
        }

        public int ID
        {
            get { return standingOrderSettingId.Value; }
            set { standingOrderSettingId.Value = value; }
        }

        /// <summary>
        /// The six attributes follow the order of the names from GetSaveXMLColumnNames, so change
        /// both together.
        /// </summary>
        public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
        {
            xmlParameter.AppendData(
                this.StandingOrderSettingIdAttribute,
                this.HandlingChargeTypeAttribute,
                this.HandlingChargeValueAttribute,
                this.UserReferenceAttribute,
                this.MinimumBillAttribute,
                this.SOAFormAttribute);
        }

        public static string[] GetSaveXMLColumnNames()
        {
            return new string[] 
            {
                "standing_order_setting_id",
                "handling_charge_type_id", 
                "handling_charge_value", 
                "user_reference_id", 
                "minimum_bill", 
                "soa_form_id"
            };
        }
    }
}
