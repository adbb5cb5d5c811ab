/*
 * Holds Balance entities loaded from a table and works out interest over them. GetInterest chooses
 * the direction from the surcharge type code: FEE and EXTRA add up interest on positive balances,
 * CREDIT adds it up on negative ones, and any other code throws. Only method codes CI, SI and FR
 * produce interest; any other method returns 0.
 */
namespace SYMETRO.Entities
{
	using System;
	using System.Data;

	public class Balances : AbstractCollectionBase
	{
		#region Constructors

		public Balances()
		{
		}

		public Balances(System.Data.DataTable dataTable)
		{
			Populate(dataTable);
		}

		#endregion

		#region Abstract class implementation
		public override InformationDomainEnum InformationDomain
		{
			get{return InformationDomainEnum.EditsRest;}
		}
		protected override Type MemberEntityType
		{
			get{return typeof(Balance);}
		}

		public override void Populate(System.Data.DataTable dataTable)
		{
			foreach (DataRow row in dataTable.Rows)
			{
				this.List.Add(new Balance(row));
			}
			// Cleared after loading so the rows just read do not count as edits.
			ClearChangeFlags();
		}
		#endregion

		public int Add(Balance balance)
		{
			return List.Add(balance);
		}

		public double GetInterest(double dailyRate, FeesChargeCalculationMethod method, SurchargeEntry chargeEntry)
		{
			if ( chargeEntry.Type.CodeAttribute.Value == "FEE" || chargeEntry.Type.CodeAttribute.Value == "EXTRA" )
				return getInterestOnDebit(dailyRate, method);
			else if ( chargeEntry.Type.CodeAttribute.Value == "CREDIT" )
				return getInterestOnCredit(dailyRate, method);
			else
				throw new ArgumentException( "Invalid Surcharge Type" );
		}

		private double getInterestOnDebit(double dailyRate, FeesChargeCalculationMethod method)
		{
			double rollOver = 0;
			string code = method.CodeAttribute.Value;

			if (code == "CI" || code == "SI" || code == "FR")
			{	
				foreach(Balance b in this.List)
				{
					double amount = b.BalanceAmount;

					// CI compounds by adding the interest so far to each positive balance. At rate
					// 1 with balances 100 and 100, CI gives 1 + 1.01 = 2.01, while SI or FR gives
					// 2.00.
					if ( code == "CI" && amount > 0 )
						amount = amount + rollOver;

					if ( amount > 0 )
						rollOver = rollOver + (amount * (dailyRate/100));
				}
			}

			// Debit interest is rounded once at the end, but credit interest is rounded after each
			// balance.
			return Math.Round(rollOver, 2);
		}

		private double getInterestOnCredit(double dailyRate, FeesChargeCalculationMethod method)
		{
			double rollOver = 0;
			string code = method.CodeAttribute.Value;

			if (code == "CI" || code == "SI" || code == "FR")
			{	
				foreach(Balance b in this.List)
				{
					double amount = b.BalanceAmount;

					// This mirrors the debit case for negative balances. At rate 0.5, a balance of
					// -50 adds -0.25, so credit results are zero or negative.
					if ( code == "CI" && amount < 0 )
						amount = amount + rollOver;

					if ( amount < 0 )
					{
						rollOver = rollOver + (amount * (dailyRate/100));
						rollOver = Math.Round(rollOver, 2);
					}
				}
			}

			return rollOver;
		}
	}
}
