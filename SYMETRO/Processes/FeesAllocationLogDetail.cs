/*
 * Loads one payer's allocation log, formatted address and current outstanding balance from a
 * single stored procedure that returns three result tables, read in order: log rows, address row,
 * balance row. The address and balance are exposed as read-only attributes. PopulateAllocationLog
 * must run before AllocationLogs, Address or CurrentOSBalance hold anything for a payer.
 */
using System.Data;
using System.Data.SqlClient;
using SYMETRO.Entities;
using System.Runtime.CompilerServices;

namespace SYMETRO.Processes
{
	#region FeesAllocationLogDetail
	/// <summary>
	/// Represents the allocation log of a payer, with the payer's address and current outstanding balance.
	/// </summary>

	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.LocalAndRegional)]
	public sealed class FeesAllocationLogDetail : ProcessBase
	{
		/// <summary>
		/// Stays null until PopulateAllocationLog has run.
		/// </summary>
		public FeesAllocationLogs AllocationLogs;
		private PersonAddressCollection contResidencys = new PersonAddressCollection();
		private StringAttribute address = new StringAttribute(0, 500, InformationDomainEnum.Options);
        private DoubleAttribute currentOSBalance = new DoubleAttribute(-999999999999.99, 999999999999.99, 2, InformationDomainEnum.Options);

		public FeesAllocationLogDetail()
		{
			LookupCache.Populate();
			PersonCache.Populate();
			FeesCache.Populate();
            currentOSBalance.ReadOnly = true;
			address.ReadOnly = true;

		}

		/// <summary>
		/// Address
		/// </summary>
		public string Address { get { return address.Value; } }
	
		/// <summary>
		/// Current outstanding balance
		/// </summary>
	    public double CurrentOSBalance { get { return currentOSBalance.Value; } }

		public StringAttribute AddressAttribute
		{
			get { return address; }
		}

		public DoubleAttribute CurrentOSBalanceAttribute
		{
			get { return currentOSBalance; }
		}

		/// <summary>
		/// Populates the allocation log, address and current outstanding balance of the given person.
		/// </summary>
		[DatabaseCommand("symetro.Fees_pix_FeesAllocationLogDetail_Populate")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PopulateAllocationLog(int personId)
		{
			IDbCommand dbCmd = createDatabaseCommandFromAttribute();
			dbCmd.CommandType = CommandType.StoredProcedure;
			Database.addCommandParameter(dbCmd, "@PersonID", personId);
			// A fresh collection is made before the query, so a payer with no log rows gets an
			// empty collection rather than the previous payer's entries.
			AllocationLogs = new FeesAllocationLogs();
			Database database = Cache.CurrentDatabase;
			DataSet dataSet = database.RetrieveDataSet(dbCmd);
			if (dataSet.Tables[0].Rows.Count > 0)
			{
				AllocationLogs.Populate(dataSet.Tables[0]);
			}

			// Each non-null address line is followed by CRLF, so the text ends with a line break.
			// With no address row it stays empty and still overwrites the previous address.
			string	multiLineAddress = "";
			if (dataSet.Tables[1].Rows.Count > 0)
			{
				Address residency = new Address(dataSet.Tables[1].Rows[0]);
				for (int i = 0; i < (residency.MultiLineAddress.Length); i++)
				{
					if (residency.MultiLineAddress[i] != null)
					{
						multiLineAddress = multiLineAddress + residency.MultiLineAddress[i].ToString() + "\r\n";
					}
				}
			}
			address.Value = multiLineAddress;
			// If the balance table has no row, the balance is reset to zero instead of keeping the
			// last payer's value.
			if (dataSet.Tables[2].Rows.Count > 0)
			{
				SqlBinding.BindAttribute(dataSet.Tables[2].Rows[0],"current_balance", CurrentOSBalanceAttribute); 
			}
			else
			{
				currentOSBalance.Value = 0;
			}
			

		}

	}
	#endregion
}
