
/*
 * Holds a bill payer's direct debit settings for a student as five tracked attributes: a
 * calculation type, an AUDDIS code, a payment type, a payment indicator and an on-hold flag. Each
 * setting is reachable both as its attribute object and as a typed value property that reads and
 * writes the attribute's Value. Populate fills the attributes from a data row and then clears
 * change flags, so loaded values become the baseline. UndoChanges, ClearChangeFlags, Valid and
 * Changed each pass this object to a shared AbstractAttribute helper.
 */
namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesBillPayerStudentDirectDebit.
	/// </summary>
	public class FeesBillPayerStudentDirectDebit
	{
		/// <summary>
		/// Filled by Valid, which passes this collection to AbstractAttribute.Valid.
		/// </summary>
		public ValidationErrors				Errors							= new ValidationErrors();
		/// <summary>
		/// The three entity attributes take their allowed values from FeesCache lookups, passed in
		/// as method groups wrapped in AbstractCollectionReference.
		/// </summary>
		private EntityAttribute				directDebitCalculationType		= new EntityAttribute(InformationDomainEnum.CORE, new AbstractCollectionReference(FeesCache.GetDirectDebitCalculationTypes));
		private EntityAttribute				auddisCode						= new EntityAttribute(InformationDomainEnum.CORE, new AbstractCollectionReference(FeesCache.GetDirectDebitAuddisCodes));
		private EntityAttribute				directDebitType					= new EntityAttribute(InformationDomainEnum.CORE, new AbstractCollectionReference(FeesCache.GetDirectDebitPaymentTypes));
		/// <summary>
		/// Accepts strings of length 0 to 60.
		/// </summary>
		private StringAttribute				paymentIndicator				= new StringAttribute(0, 60, InformationDomainEnum.CORE);
		private BoolAttribute				directDebitOnHold				= new BoolAttribute(InformationDomainEnum.CORE);

		public EntityAttribute DirectDebitCalculationTypeAttribute
		{
			get{ return this.directDebitCalculationType;}
		}
		
		public EntityAttribute AuddisCodeAttribute
		{
			get{ return this.auddisCode;}
		}
		
		public EntityAttribute DirectDebitTypeAttribute
		{
			get{ return this.directDebitType;}
		}
		
		public StringAttribute PaymentIndicatorAttribute
		{
			get{ return this.paymentIndicator;}
		}
		
		public BoolAttribute DirectDebitOnHoldAttribute
		{
			get{ return this.directDebitOnHold;}
		}

		/// <summary>
		/// Reads through "as", so a stored value of another type comes back as null instead of
		/// throwing.
		/// </summary>
		public FeesDirectDebitCalculationType DirectDebitCalculationType
		{
			get{ return this.directDebitCalculationType.Value as FeesDirectDebitCalculationType;}
			set{ this.directDebitCalculationType.Value = value;}
		}

		public FeesDirectDebitAuddisCode AuddisCode
		{
			get{ return this.auddisCode.Value as FeesDirectDebitAuddisCode;}
			set{ this.auddisCode.Value = value;}
		}

		public FeesPaymentType DirectDebitType
		{
			get{ return this.directDebitType.Value as FeesPaymentType;}
			set{ this.directDebitType.Value = value;}
		}

		public string PaymentIndicator
		{
			get{ return this.paymentIndicator.Value;}
			set{ this.paymentIndicator.Value = value;}
		}

		public bool DirectDebitOnHold
		{
			get{ return this.directDebitOnHold.Value;}
			set{ this.directDebitOnHold.Value = value;}
		}

		/// <summary>
		/// On hold defaults to false; flags are cleared afterwards so this default is not reported
		/// by Changed as an edit.
		/// </summary>
		public FeesBillPayerStudentDirectDebit()
		{
			this.directDebitOnHold.Value = false;
			ClearChangeFlags();
		}

		/// <summary>
		/// Binds Sql data to fields in this message.
		/// </summary>
		/// <param name="dr">Sql data.</param>
		public void Populate(System.Data.DataRow dr)
		{
			// Each call maps one column of the row onto the matching attribute; the column names
			// must match the query that produced the row.
			SqlBinding.BindAttribute(dr, "calculation_type_id", this.directDebitCalculationType);
			SqlBinding.BindAttribute(dr, "auddis_code_id", this.auddisCode);
			SqlBinding.BindAttribute(dr, "payment_type_id", this.directDebitType);
			SqlBinding.BindAttribute(dr, "payment_indicator", this.paymentIndicator);
			SqlBinding.BindAttribute(dr, "direct_debit_on_hold", this.directDebitOnHold);			
			// Clearing after binding makes the loaded values the baseline for Changed and
			// UndoChanges.
			ClearChangeFlags();
		}
		
		/// <summary>
		/// Undo changes to all message attributes.
		/// </summary>
		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}

		/// <summary>
		/// Removes changed flag from all message attributes.
		/// </summary>
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>
		/// Is message valid.
		/// </summary>
		/// <returns>True if valid.</returns>
		public bool Valid()
		{
			return AbstractAttribute.Valid(this, this.Errors);
		}

		/// <summary>
		/// Checks if any message attributes changed.
		/// </summary>
		/// <returns>True if at least one has changed.</returns>
		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}
	}
}
