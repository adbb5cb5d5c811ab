/*
 * Holds one direct debit payment type (id, code, description and category) together with a
 * selection flag, each kept as an attribute object. Populate binds four columns from a DataRow,
 * marks the type checked and then clears change flags. The payer link list compares its lines
 * against these ids, the IsChecked flag and the descriptions "Refund" and "ADHOC". Valid, Changed,
 * UndoChanges and ClearChangeFlags pass the whole entity to AbstractAttribute.
 */
using System.Data;


using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Proxies;



using System.Configuration.Assemblies;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A direct debit payment type that can be selected for a run.
	/// </summary>
	public class FeesDirectDebitPaymentType : IValidateable
	{
		// variants
		private IntegerAttribute paymentTypeId = new IntegerAttribute( 0, 999999, InformationDomainEnum.NONE );
        private StringAttribute code = new StringAttribute( 0, 120, InformationDomainEnum.NONE );
        private StringAttribute description = new StringAttribute( 0, 120, InformationDomainEnum.NONE );
        /// <summary>
        /// This field is protected, unlike the others, so subclasses can reach the category
        /// directly.
        /// </summary>
        protected IntegerAttribute categoryId = new IntegerAttribute( 0, 999999, InformationDomainEnum.NONE );
		private BoolAttribute isChecked = new BoolAttribute( InformationDomainEnum.NONE );  
		
		// ctors
		public FeesDirectDebitPaymentType()
		{
		}
		public FeesDirectDebitPaymentType( DataRow dataRow, DataTable tableInstalments )
		{
			// Loads through the two-table Populate, which ends by clearing change flags.
			Populate( dataRow, tableInstalments );
		}
		public FeesDirectDebitPaymentType( DataRow dataRow )
		{
			Populate( dataRow );
		}
		public void Populate( DataRow dataRow, DataTable tableInstalments )
		{
			// Runs the one-argument Populate, which already clears change flags, and then calls
			// ClearChangeFlags once more.
			Populate( dataRow );
			ClearChangeFlags();
		}
		public void Populate( DataRow dataRow )
		{
            // Column names are used exactly as written, including the mixed case in "category_Id".
            SqlBinding.BindAttribute(dataRow, "payment_type_id", paymentTypeId);
			SqlBinding.BindAttribute(dataRow, "code", code);
            SqlBinding.BindAttribute(dataRow, "description", description);
			SqlBinding.BindAttribute(dataRow, "category_Id", categoryId);
            // Every loaded type starts checked, so all types count as selected until the list's
            // Update clears one.
            this.isChecked.Value = true;
			ClearChangeFlags();

		}

		public void Assign( FeesDirectDebitPaymentType pay )
		{
			this.paymentTypeId	= pay.paymentTypeId;
			this.code			= pay.code;
            this.description     = pay.description;
            this.categoryId = pay.categoryId;
			this.IsChecked      = pay.IsChecked;
		}
		// properties
		public int PaymentTypeId
		{
			get { return paymentTypeId.Value; }
			set { paymentTypeId.Value = value; }
		}

		public string Code
		{
			get { return code.Value; }
			set { code.Value = value; }
		}

		public string Description
		{
			// FeesDirectDebitPayerLinks.GetInstalment and FeesDirectDebitPaymentTypes.Update
			// compare this exactly and case-sensitively, including against "Refund" and "ADHOC".
			get { return description.Value; }
			set { description.Value = value; }
		}

        public int CategoryId
		{
			get { return categoryId.Value; }
			set { categoryId.Value = value; }
		}

		public bool IsChecked
		{
			// GetInstalment only considers types with this set.
			get { return isChecked.Value; }
			set { isChecked.Value = value; }
		}
		
		// expose attributes
		public IntegerAttribute PaymentTypeIdAttribute
		{
			// These properties return the live attribute objects, so changes made through them
			// show in the plain properties.
			get { return this.paymentTypeId; }
		}
		public StringAttribute CodeAttribute
		{
			get { return this.code; }
		}
		public StringAttribute DescriptionAttribute
		{
			get { return this.description; }
        }
        public IntegerAttribute CategoryIdAttribute
        {
            get { return this.categoryId; }
        }
		public BoolAttribute IsCheckedAttribute
		{
			get { return this.isChecked; }
        }
        // methods
		public virtual void ClearChangeFlags()
		{
			// Populate calls this last, after the flag has been set.
			AbstractAttribute.ClearChangeFlags(this);
		}

		public virtual bool Valid()
		{
			return AbstractAttribute.Valid(this);
		}

		public virtual bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		public virtual void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}
	}
}
