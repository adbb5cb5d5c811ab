/*
 * Holds one dated balance amount for an owner, kept as three attributes that bind to a data row's
 * "owner_id", "date" and "balance" columns. A balance made with no arguments starts at amount 0,
 * the current date and owner -1, with change flags cleared. A balance built from a row takes its
 * values only from Populate. Owner and date are read-only through the properties, and only the
 * amount can be set.
 */
namespace SYMETRO.Entities
{
	using System;

	public class Balance : ExtendedAbstractEntity
	{
		#region Fields
		
		private IntegerAttribute ownerId = new IntegerAttribute(InformationDomainEnum.EditsRest);
		private DateAttribute balanceDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.EditsRest);
		private DoubleAttribute balance = new DoubleAttribute(0, 9999999.99, 2, InformationDomainEnum.EditsRest);

		#endregion

		#region Constructors

		public Balance()
		{
			initialiseAttributes();
		}

		private void initialiseAttributes()
		{
			balance.Value = 0;
			balanceDate.Value = DateTime.Now;
			ownerId.Value = -1;

			// Clearing after the defaults are set keeps them from being reported as changes.
			ClearChangeFlags();
		}

		public Balance(System.Data.DataRow dataRow)
		{
			Populate(dataRow);
		}

		#endregion
		public int OwnerId
		{
			get{return ownerId.Value;}
		}
		public DateTime BalanceDate
		{
			get{return balanceDate.Value;}
		}
		public double BalanceAmount
		{
			get{return balance.Value;}
			set{balance.Value = value;}
		}

		#region Attribute Accessors

		public IntegerAttribute OwnerIdAttribute
		{
			get{return ownerId;}			
		}
		public DateAttribute BalanceDateAttribute
		{
			get{return balanceDate;}			
		}
		public DoubleAttribute BalanceAttribute
		{
			get{return balance;}			
		}
		#endregion

		#region BO Processing
		public override void Populate(System.Data.DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "owner_id", ownerId );
			SqlBinding.BindAttribute(dataRow, "date", balanceDate );
			SqlBinding.BindAttribute(dataRow, "balance", balance );
		}
		#endregion
	}

	
}
