/*
 * Holds the filter values for browsing fee schedules: a description of up to 100 characters, a
 * payment type chosen from a list, and an effective date bounded by Cache.DBMinDate and
 * Cache.DBMaxDate. The payment-type choices come from GetPaymentTypes, which is handed to the
 * payment type attribute as a collection reference. Its result depends on the static
 * IsStandingOrder flag, so set that flag before the choices are built. Validation, change tracking
 * and undo go through AbstractAttribute helpers that receive the whole object.
 */
using System;

namespace SYMETRO.Entities
{
	public class FeesScheduleBrowseCriteria : IValidateable
	{
		private StringAttribute description = new StringAttribute(0, 100, InformationDomainEnum.Write);
		private EntityAttribute paymentType = new EntityAttribute(InformationDomainEnum.Write, new AbstractCollectionReference(GetPaymentTypes));
        private DateAttribute effectiveDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Write);
        /// <summary>
        /// Static, so one value is shared by every criteria object and switches the payment-type
        /// list for all of them at once.
        /// </summary>
        public static bool IsStandingOrder = false;        
        public FeesScheduleBrowseCriteria() { }

        public static AbstractCollection GetPaymentTypes()
        {                        
            AbstractCollection lstPaymentTypes = new AbstractCollection();
            // The first entry is a synthetic <Any> type with ID -1 and code U, placed ahead of the
            // cached types. Its category code follows the current mode, SO or DD, so it agrees
            // with the list it heads.
            FeesPaymentType defaultPaymentType = new FeesPaymentType();            
            defaultPaymentType.codeAttribute.Value = "U";
            defaultPaymentType.ID = -1;
            defaultPaymentType.descriptionAttribute.Value = "<Any>";
            defaultPaymentType.Activettribute.Value = true;
            defaultPaymentType.PaymentTypeCategory = new FeesPaymentTypeCategory();
            if (IsStandingOrder)
                defaultPaymentType.PaymentTypeCategory.CodeAttribute.Value = "SO";
            else
                defaultPaymentType.PaymentTypeCategory.CodeAttribute.Value = "DD";
            lstPaymentTypes.Add(defaultPaymentType);
            if (IsStandingOrder)
            {
                // Standing-order mode keeps only cached types whose category code is SO.
                foreach (FeesPaymentType paymenttypeitem in FeesCache.DirectDebitPaymentTypes.Value)
                    if (paymenttypeitem.PaymentTypeCategory.CodeAttribute.Value == "SO")                    
                        lstPaymentTypes.Add(paymenttypeitem);
            }
            else
            {
                // Otherwise both DD and EQDD categories are kept, so this list draws on two
                // category codes while the standing-order list draws on one.
                foreach (FeesPaymentType paymenttypeitem in FeesCache.DirectDebitPaymentTypes.Value)
                    if (paymenttypeitem.PaymentTypeCategory.CodeAttribute.Value == "DD" || paymenttypeitem.PaymentTypeCategory.CodeAttribute.Value == "EQDD")                    
                        lstPaymentTypes.Add(paymenttypeitem);
            }
            return lstPaymentTypes;
        }                

        public string Description
		{
			get { return description.Value; }
            set { description.Value = value; }
		}

        /// <summary>
        /// Read-only here; the choice is made through PaymentTypeAttribute. The as cast yields null
        /// when the attribute holds nothing or something other than a FeesPaymentType.
        /// </summary>
        public FeesPaymentType PaymentType
		{
            get { return paymentType.Value as FeesPaymentType; }			
		}

		/// <summary>
		/// Also read-only; the date is set through EffectiveDateAttribute.
		/// </summary>
		public DateTime EffectiveDate
		{
			get{return effectiveDate.Value;}			
			
		}

        public StringAttribute DescriptionAttribute
        {
            get {
                return description;
            }
        }
        public EntityAttribute PaymentTypeAttribute
        {
            get {
                return paymentType;
            }
        }
        
        public DateAttribute EffectiveDateAttribute
        {
            get {
                return effectiveDate;
            }
        }

        /// <summary>
        /// These four methods pass the whole criteria object to AbstractAttribute's static helpers.
        /// </summary>
        public virtual void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        public virtual bool Valid()
        {
            return AbstractAttribute.Valid(this);
        }

        public virtual bool Changed()
        {
            bool changed = AbstractAttribute.Changed(this);

            return changed;
        }

        public virtual void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
        }
    }
}
