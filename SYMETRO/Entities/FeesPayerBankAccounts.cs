/*
 * Holds a list of payer bank accounts in a ListAttribute backed by an ArrayList. It can be filled
 * from a table with one account per row, filtered by payer, and turned into one save XML document
 * to which each account adds its values under the shared column names. Change tracking covers both
 * the list itself and each account in it.
 */
using System.Data;
using System.Collections;

namespace SYMETRO.Entities
{
	public class FeesPayerBankAccounts:ListAttribute
	{
		public FeesPayerBankAccounts():base(InformationDomainEnum.Database)
		{

		}
        public FeesPayerBankAccounts(DataTable table):base(InformationDomainEnum.Database)
        {
            foreach(DataRow row in table.Rows)
            {
                this.Add(new FeesPayerBankAccount(row));
            }
        }
        #region Class Methods

		public void Add(FeesPayerBankAccount item)
		{
			this.Value.Add(item);
		}

		/// <summary>
		/// Returns the FeesPayerBankAccount stored at the given index.
		/// </summary>
		public FeesPayerBankAccount Item(int index)
		{
			return Value[index] as FeesPayerBankAccount;
		}


		/// <summary>
		/// Returns the Bank accounts for the the payer
		/// </summary>
		/// <param name="payerid"></param>
		/// <returns></returns>
		public FeesPayerBankAccounts GetBankAccountsForPayer(int payerid)
		{
			// The filtered list holds the same account objects, not copies, so edits through it
			// show up in this list too.
			FeesPayerBankAccounts accounts = new FeesPayerBankAccounts();
			foreach(FeesPayerBankAccount account in this.Value)
			{
				if(account.PayerID == payerid)
				{
					accounts.Add(account);
				}
			}
			return accounts;
		}

        public void Remove(FeesPayerBankAccount account)
        {
            this.Value.Remove(account);
        }
		public string	GetSaveXMLContent()
		{
			DatabaseXMLParameter xmlparameter = new DatabaseXMLParameter();
			foreach(FeesPayerBankAccount account in this.Value)
			{
				account.GenerateXML(xmlparameter);
			}
			return xmlparameter.XMLContent(FeesPayerBankAccount.GetXMLColumnNames());	
		}
		#endregion

		#region "Overrides"
		override protected	IList createEmptyList()
		{
			return new ArrayList();
		}


		override protected bool isChanged()
		{
			bool changed = false;
			foreach(FeesPayerBankAccount account in this.Value)
			{
				// Once one account reports a change, || stops calling Changed on the remaining
				// accounts.
				changed = changed || account.Changed();
			}
			return changed || base.isChanged();
		}

		public override void ClearChangeFlag()
		{
			// Clears each account's flags before the list's own flag, so the whole collection is
			// reset together.
			foreach(FeesPayerBankAccount account in this.Value)
			{
				account.ClearChangeFlags();
			}
			base.ClearChangeFlag ();
		}
		#endregion
	}
}
