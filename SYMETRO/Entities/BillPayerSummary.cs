namespace SYMETRO.Entities
{
	using System;
	using System.Data;

	/// <summary>
	/// Summary entity for fees bill payers.
	/// </summary>
	public class BillPayerSummary : PersonSummary
	{
		#region Fields

		/// <summary>
		/// Holds the balance of the bill payer
		/// </summary>
		protected DoubleAttribute balance = new DoubleAttribute(0, 9999999.99, 2, InformationDomainEnum.EditsRest);
		/// <summary>
		/// Holds the reference for the bill payer
		/// </summary>
		protected StringAttribute payerRef = new StringAttribute(0, 20, InformationDomainEnum.EditsRest);

		/// <summary>
		/// Starts as an empty collection and is replaced, not added to, by AssignRelationships.
		/// </summary>
		private FinancialRelationshipSummarys finacialRealtionships = new FinancialRelationshipSummarys();
		private Balances balances = new Balances();
		#endregion

		#region Constructors

		public BillPayerSummary()
			: base()
		{
		}

		/// <summary>
		/// Calls base.Populate, which is expected to call doPopulate so that payer_ref and balance
		/// are bound as well.
		/// </summary>
		public BillPayerSummary(DataRow dataRow)
		: this()
		{
			base.Populate( dataRow );
		}

		#endregion

		#region Orrides
		protected override void doPopulate(System.Data.DataRow basicRow)
		{
			base.doPopulate(basicRow);
			SqlBinding.BindAttribute( basicRow, "payer_ref", payerRef );
			SqlBinding.BindAttribute( basicRow, "balance", balance );
		}
		public override void UndoChanges()
		{
			base.UndoChanges ();
			AbstractAttribute.UndoChanges(this);
		}
		public override bool  Changed()
		{
			bool result = base.Changed();
			// This combines the base result with changes to this object's own attributes, so either
			// is reported.
			result = AbstractAttribute.Changed(this) | result;
			return result;
		}
		#endregion
		#region Collection Manipulation Methods

		/// <summary>
		/// Match any financial relationships that
		/// are applicable to this bill payer and take
		/// a reference to them.
		/// </summary>
		/// <param name="allFinacialRelationships">Collection of all financial relationships</param>
		public void AssignRelationships(FinancialRelationshipSummarys allFinacialRelationships)
		{
			// A new collection is built on each call, so relationships matched earlier are
			// dropped. Only active relationships for this payer are kept.
			this.finacialRealtionships = new FinancialRelationshipSummarys();
			foreach(FinancialRelationshipSummary relationship in allFinacialRelationships)
			{ 
				if ( relationship.BillPayerId == this.ID && relationship.Active )
				{
					this.finacialRealtionships.Add(relationship);
				}
			}
		}

		/// <summary>
		/// Match any balances that are applicable to this summary and take a reference to them.
		/// </summary>
		/// <param name="allBalances">Collection of all balances</param>
		public void AssignBalances(Balances allBalances)
		{
			// A new collection is built on each call. The matched Balance objects are shared with
			// allBalances, not copied.
			this.balances = new Balances();

			foreach( Balance bal in allBalances )
			{
				if( bal.OwnerId == base.ID )
				{
					this.balances.Add( bal );
				}
			}
		}

		#endregion

		#region Attribute Accessors

		/// <summary>
		/// Collection of links between this bill payer and organisation or groupsummary 
		/// objects.
		/// </summary>
		public FinancialRelationshipSummarys FinancialRelationships
		{
			get{return finacialRealtionships;}
		}

		/// <summary>
		/// Collection of balances belonging to this bill payer.
		/// </summary>
		public Balances Balances
		{
			get{return balances;}
		}

		public DoubleAttribute BalanceAttribute
		{
			get{return balance;}
		}

		public StringAttribute PayerRefAttribute
		{
			get{return payerRef;}
		}

		#endregion Attribute Accessors

		#region Properties

		public double Balance
		{
			get{return balance.Value;}
			set{balance.Value = value;}
		}

		public string PayerRef
		{
			get{return payerRef.Value;}
			set{payerRef.Value = value;}
		}
		#endregion Properties
	}
}
