namespace SYMETRO.Entities
{
	using System.Data;
	using System.Collections;

	public class BillPayerSummarys : ListAttribute
	{
		public BillPayerSummarys() : base(InformationDomainEnum.EditsRest)
		{
		}

		public void Populate( DataTable table )
		{
			// Clears any existing payers before loading, so repeated calls do not add duplicates.
			Value.Clear();

			foreach ( DataRow row in table.Rows )
			{
				this.Add( new BillPayerSummary( row ) );
			}
		}

		private BillPayerSummary getById(int id)
		{
			foreach(BillPayerSummary aBillPayer in Value)
			{
				// Matches on PersonID and returns the first match, or null when none is found.
				if(aBillPayer.PersonID == id)
					return aBillPayer;
			}
			return null;
		}

		/// <summary>
		/// Match any financial relationships that
		/// are applicable to bill payers in this collection and take
		/// a reference to them.
		/// </summary>
		/// <param name="allRelationships">Collection of all financial relationships</param>
		public void AssignRelationships(FinancialRelationshipSummarys allRelationships)
		{
			// Each payer builds its own list by scanning the full set of relationships, so the
			// work grows with payers times relationships.
			foreach(BillPayerSummary billPayer in this.Value)
				billPayer.AssignRelationships(allRelationships);
		}

		/// <summary>
		/// Match any balances that are applicable to bill payers in this collection and take
		/// a reference to them.
		/// </summary>
		/// <param name="allBalances">Collection of all balances</param>
		public void AssignBalances(Balances allBalances)
		{
			foreach(BillPayerSummary billPayer in this.Value)
				billPayer.AssignBalances(allBalances);
		}

		public void Add( BillPayerSummary aPayer)
		{
			Value.Add( aPayer );
		}

		public void Remove ( BillPayerSummary aPayer )
		{
			Value.Remove( aPayer);
		}

		protected override System.Collections.IList createEmptyList()
		{
			return new ArrayList();
		}
	}
}
