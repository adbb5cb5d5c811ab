/*
 * Loads, edits and saves how a bill payer's credit transactions are allocated against their debit
 * transactions. Populate fetches the outstanding balance, every transaction and the debit-credit
 * links for one payer, then splits the transactions into debit and credit collections; Save sends
 * the links as XML and refreshes the same state from the result. In between, windows call
 * LoadDebitTransactions for a chosen credit and SetAllocation after each edited amount, and both
 * work on the shared TransactionLinks collection, from which SetProperTransactions recomputes
 * allocated and outstanding amounts. Save and UndoChanges take the payer from Payer.PersonID, not
 * from the Id passed to Populate.
 */
namespace SYMETRO.Processes
{
	using System;
	using System.Security.Principal;
	using System.Data;
	using SYMETRO.Entities;

	/// <summary>
	/// 	<para>FeesTransactionAllocation detail process.</para>
	/// </summary>
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Permitted)]
	public sealed class FeesTransactionAllocationDetail : ProcessBase,IValidateable
	{
		private StringAttribute cashAllocationSetting = new StringAttribute(1, 100, AbstractAttribute.noDomain);

		private DoubleAttribute currentOSBalance = new DoubleAttribute(-9.99999999999999e+12,
			-9.99999999999999e+12,
			2,
			AbstractAttribute.noDomain);

		/// <summary>
		/// AllTransactions holds every row for the payer; AllDebitTransactions and
		/// CreditTransactions are split from it by type, while DebitTransactions holds only the
		/// debits that LoadDebitTransactions picked for one credit.
		/// </summary>
		public SYMETRO.Entities.FeesTransactions AllTransactions;
		public SYMETRO.Entities.FeesTransactions AllDebitTransactions;
		public SYMETRO.Entities.FeesTransactions DebitTransactions;
		public SYMETRO.Entities.FeesTransactions CreditTransactions;
		/// <summary>
		/// Each link records an amount allocated between one debit and one credit; allocated and
		/// outstanding amounts on the transactions are recalculated from these links.
		/// </summary>
		public SYMETRO.Entities.FeesDebitCreditTransactionLinks TransactionLinks;
		public SYMETRO.Entities.FeesBillPayerSummary Payer;
		private const string allocationMessage = "The Allocation does not balance";

		public string CashAllocationSetting
		{
			get{ return cashAllocationSetting.Value; }
			set{ cashAllocationSetting.Value = value; }
		}


		public double CurrentOutstandingBalance
		{
			get{ return currentOSBalance.Value; }
		}


		public StringAttribute CashAllocationSettingAttribute
		{
			get{ return cashAllocationSetting; }
		}

		public DoubleAttribute CurrentOSBalanceAttribute
		{
			get{ return currentOSBalance;	}
		}


		/// <summary>
		/// Fills the fees and person caches, then creates empty collections so every public
		/// collection is non-null before Populate runs.
		/// </summary>
		public FeesTransactionAllocationDetail()
		{
			FeesCache.Populate();
			PersonCache.Populate();
			
			Payer = new SYMETRO.Entities.FeesBillPayerSummary();
		
			initialiseAttributes();
		}

		/// <summary>
		/// Also runs at the start of each Populate, discarding the previous payer's collections and
		/// links before reloading.
		/// </summary>
		private void initialiseAttributes()
		{
			AllTransactions = new FeesTransactions(AbstractAttribute.noDomain);
			AllDebitTransactions = new FeesTransactions(AbstractAttribute.noDomain);
			DebitTransactions = new FeesTransactions(AbstractAttribute.noDomain);
			CreditTransactions = new FeesTransactions(AbstractAttribute.noDomain);
			TransactionLinks = new FeesDebitCreditTransactionLinks();
			cashAllocationSetting.ReadOnly = true;
			currentOSBalance.ReadOnly = true;
		}


		[DatabaseCommandCreator.DatabaseCommand("symetro.fees_pix_FeesTransactionAllocationDetail_Populate")]
		public void Populate(int Id)
		{
			initialiseAttributes();

			// An Id of zero or less skips the query, leaving the collections empty and the balance
			// at its previous value.
			if (Id > 0)
			{
				IDbCommand selectCommand = createDatabaseCommandFromAttribute();
				selectCommand.CommandType = CommandType.StoredProcedure;							
				DatabaseCommandCreator.addCommandParameter(selectCommand,"@payer_id",Id);
				
				Database database = Cache.CurrentDatabase;
				DataSet resultDataset = database.RetrieveDataSet(selectCommand);
				
				// The first result table holds the balance row; with no row the balance is set to
				// 0.
				if (resultDataset.Tables[0].Rows.Count > 0)
				{
					SqlBinding.BindAttribute(resultDataset.Tables[0].Rows[0],"current_balance",CurrentOSBalanceAttribute);
				}
				else
				{
					currentOSBalance.Value = 0.000;
				}

				// Table 1 holds the transactions and table 2 the links, and both are read only
				// when more than one table comes back.
				if (resultDataset.Tables.Count > 1)
				{
					AllTransactions.Populate(resultDataset.Tables[1]);
					TransactionLinks.Populate(resultDataset.Tables[2]);
					// LoadTransactions returns the DEBIT and CREDIT rows as new collections;
					// DebitTransactions stays empty until LoadDebitTransactions is called.
					AllDebitTransactions = AllTransactions.LoadTransactions("DEBIT");
					CreditTransactions = AllTransactions.LoadTransactions("CREDIT");
				}
			}
			ClearChangeFlags();
		}
   
		
		[DatabaseCommandCreator.DatabaseCommand("symetro.fees_pix_FeesTransactionAllocationDetail_Save")]
		public bool Save()
		{

			bool saved = false;
			// Save does not call Valid itself.
			IDbCommand updateCommand = createDatabaseCommandFromAttribute();
			updateCommand.CommandType = CommandType.StoredProcedure;
	
			DatabaseCommandCreator.addCommandParameter(updateCommand, "@payer_id", Payer.PersonID);
			DatabaseCommandCreator.addCommandParameter(updateCommand, "@allocation_xml",TransactionLinks.GeSaveXMLContent());
			DatabaseCommandCreator.addCommandParameter(updateCommand, "@user_id", Cache.CurrentUser.UserID);
			
			
			Database database = Cache.CurrentDatabase;
			try
			{
				using (DatabaseTransaction transaction = new DatabaseTransaction())
				{
					// The commit happens as soon as the procedure returns; the returned tables
					// then refresh the balance and collections the same way Populate does.
					DataSet resultDataset = database.RetrieveDataSet(updateCommand);
					transaction.Commit();

					if (resultDataset.Tables[0].Rows.Count > 0)
					{
						SqlBinding.BindAttribute(resultDataset.Tables[0].Rows[0],"current_balance",CurrentOSBalanceAttribute);
					}
					else
					{
						currentOSBalance.Value = 0.000;
					}

					// saved becomes true only when the result includes transaction tables; a call
					// that returns just the balance table yields false.
					if (resultDataset.Tables.Count > 1)
					{
						AllTransactions = new FeesTransactions(AbstractAttribute.noDomain, resultDataset.Tables[1]);
						TransactionLinks = new FeesDebitCreditTransactionLinks(resultDataset.Tables[2]);
						AllDebitTransactions = new FeesTransactions(AbstractAttribute.noDomain);
						DebitTransactions = new FeesTransactions(AbstractAttribute.noDomain);
						CreditTransactions = new FeesTransactions(AbstractAttribute.noDomain);
						AllDebitTransactions = AllTransactions.LoadTransactions("DEBIT");						
						CreditTransactions = AllTransactions.LoadTransactions("CREDIT");
						ClearChangeFlags();
						saved = true;
					}
				}

			}
			catch (Exception ex)
			{
				// Any exception is shown as a status message and Save returns false.
				Cache.StatusMessage(ex.Message,UserMessageEventEnum.Error);
				return false;
			}
				

			return saved;
		}


		public void UpdateCreditTransaction(FeesTransaction existingCredit, FeesTransaction newCredit)
		{
			// Copies newCredit's values into existingCredit through Assign, so the existing object
			// stays in place.
			existingCredit.Assign(newCredit);
		}

		//This method is used by windows. It loads the DebitTransactions collection property based on the selected credit.
		public void LoadDebitTransactions(FeesTransaction credit)
		{
			// Rebuilt on each call, so it only holds the debits for the last credit passed in.
			DebitTransactions = new FeesTransactions(AbstractAttribute.noDomain);
			double currentOSBalance;

			foreach (FeesTransaction debit in AllDebitTransactions.Value)
			{
				// Only debits sharing the credit's PayerStudentLinkId are kept.
				if (debit.PayerStudentLinkId == credit.PayerStudentLinkId)
				{
					currentOSBalance = 0.000;
					currentOSBalance = debit.AmountOutstanding;
					// AmountAllocated is overwritten with the amount linked between this debit and
					// this credit only; when that is 0, the outstanding amount read before the
					// assignment is written back, so a debit with 80 outstanding and no link to
					// this credit still shows 80.
					debit.AmountAllocated = TransactionLinks.GetAllocatedAmount(debit.PayerTransactionId,credit.PayerTransactionId);
					if (debit.AmountAllocated == 0)
					{
						debit.AmountOutstandingAttribute.Value = currentOSBalance;
					}

					DebitTransactions.Add(debit);
				}
			}
		}

		/// <summary>
		/// This method is invoked from windows as apossible workaround for the binding issues.
		/// </summary>
		public void SetAllocation(FeesTransaction credit, FeesTransaction debit)
		{
			TransactionLinks.GetAllocatedAmount(debit.PayerTransactionId, credit.PayerTransactionId);
			int LinkId = 0;
			// CheckIfLinkExists gives the existing link's DebitAllocationId, or 0 when the pair
			// has no link.
			LinkId = TransactionLinks.CheckIfLinkExists(debit.PayerTransactionId, credit.PayerTransactionId);
			//No link exists, so create a new one;
			if (LinkId == 0)
			{
				int NewLinkId = 0;
				// The new link takes its id from GetNewLinkId and its amount from the debit's
				// edited AmountAllocated.
				NewLinkId = TransactionLinks.GetNewLinkId();
				FeesDebitCreditTransactionLink tempLink = new FeesDebitCreditTransactionLink();
				tempLink.DebitAllocationId = NewLinkId;
				tempLink.DebitTransactionId = debit.PayerTransactionId;
				tempLink.CreditTransactionId = credit.PayerTransactionId;
				tempLink.AmountAllocated = debit.AmountAllocated;
				TransactionLinks.Add(tempLink);

				// The credit's allocated total is summed over all its links: a credit of 100
				// linked at 30 and 45 gets AmountAllocated 75 and outstanding 25.
				credit.AmountAllocated = TransactionLinks.GetCreditAllocatedAmount(credit.PayerTransactionId);
				credit.AmountOutstandingAttribute.Value = credit.Amount - credit.AmountAllocated;
			}
				//just change the amount
			else
			{
				// Finds the link by its DebitAllocationId and overwrites only its amount.
				foreach (FeesDebitCreditTransactionLink tempLink in TransactionLinks)
				{
					if (tempLink.DebitAllocationId == LinkId)
					{
						tempLink.AmountAllocated = debit.AmountAllocated;
						break;
					}
				}
				credit.AmountAllocated = TransactionLinks.GetCreditAllocatedAmount(credit.PayerTransactionId);
				credit.AmountOutstandingAttribute.Value = credit.Amount - credit.AmountAllocated;
			}

			// The matching debit in AllDebitTransactions is recalculated from
			// GetDebitAllocatedAmount over all of its links.
			foreach(FeesTransaction tempDebit in AllDebitTransactions.Value)
			{
				if(tempDebit.PayerTransactionId == debit.PayerTransactionId)
				{
					double newAllocatedAmount = TransactionLinks.GetDebitAllocatedAmount(debit.PayerTransactionId);
					tempDebit.AmountAllocated = newAllocatedAmount;
					tempDebit.AmountOutstandingAttribute.Value = tempDebit.Amount - tempDebit.AmountAllocated;
					break;
				}
			}
			// Every debit and credit is then recomputed from the links, so rows outside the edited
			// pair reflect the change too.
			SetProperTransactions();
		}

		public void UndoChanges()
		{
			// Reloads from the database, discarding all in-memory links and amounts.
			Populate(Payer.PersonID);
		}
        
		public void ClearChangeFlags()
		{
			AllTransactions.ClearChangeFlag();
			DebitTransactions.ClearChangeFlag();
			CreditTransactions.ClearChangeFlag();
			DebitTransactions.ClearChangeFlag();		
		}

		/// <summary>
		/// Outstanding is always Amount minus the linked total; a debit of 120 with 50 linked shows
		/// 70 outstanding.
		/// </summary>
		public void SetProperTransactions()
		{
			double allocationAmount = 0;

			foreach (FeesTransaction tempDebit in AllDebitTransactions.Value)
			{
				allocationAmount = TransactionLinks.GetDebitAllocatedAmount(tempDebit.PayerTransactionId);
				tempDebit.AmountAllocated = allocationAmount;
				tempDebit.AmountOutstandingAttribute.Value = tempDebit.Amount - tempDebit.AmountAllocated;
			}
			
			foreach (FeesTransaction tempCredit in CreditTransactions.Value)
			{
				allocationAmount = TransactionLinks.GetCreditAllocatedAmount(tempCredit.PayerTransactionId);
				tempCredit.AmountAllocated = allocationAmount;
				tempCredit.AmountOutstandingAttribute.Value = tempCredit.Amount - tempCredit.AmountAllocated;
			}

		}

		public bool Valid()
		{
			return AbstractAttribute.Valid(this);
		}


		/// <summary>
		/// Each collection's own Valid runs first and stops at the first failure; the amount checks
		/// below run only if all three pass.
		/// </summary>
		public bool Valid(ref string message)
		{
			bool isValid = true;
			double totalAllocated =	0;
			double totalCreditAllocated = 0;
			double totalDebitAllocated = 0;
			isValid = isValid && this.CreditTransactions.Valid();
			if (isValid) isValid = isValid && this.AllDebitTransactions.Valid();
			if (isValid) isValid = isValid && this.TransactionLinks.Valid();
			
			if (isValid)
			{
				// For each debit with a positive linked total, Amount minus that total, rounded to
				// 2 places, must equal AmountOutstanding exactly: 120 minus 50 passes only if 70
				// is stored. The first mismatch posts the status message and ends the loop.
				foreach (FeesTransaction debit in AllDebitTransactions.Value)
				{
					totalAllocated = TransactionLinks.GetDebitAllocatedAmount(debit.PayerTransactionId);
					totalDebitAllocated += totalAllocated;
					if (totalAllocated > 0)
					{
						double testCalc = 0;
						testCalc = debit.Amount - totalAllocated;
						testCalc = System.Math.Round(testCalc, 2);
						if (testCalc != debit.AmountOutstanding)
						{
							Cache.StatusMessage(allocationMessage,UserMessageEventEnum.Error); 
							isValid = false;
							break;
						}
					}
				}
			}

			if (isValid)
			{
				// Credits get the same check against their own linked totals.
				foreach (FeesTransaction credit in CreditTransactions.Value)
				{
					
					totalAllocated = TransactionLinks.GetCreditAllocatedAmount(credit.PayerTransactionId);
					totalCreditAllocated += totalAllocated;
					if (totalAllocated > 0)
					{
						double testCalc = 0;
						testCalc = credit.Amount - totalAllocated;
						testCalc = System.Math.Round(testCalc, 2);
						if (testCalc != credit.AmountOutstanding)
						{
							Cache.StatusMessage(allocationMessage, UserMessageEventEnum.Error);
							isValid = false;
							break; 
						}
					}
				}
			}

			// The sums cover only transactions reached before any break; a difference between them
			// sets message without changing the return value.
			if ((totalCreditAllocated - totalDebitAllocated) != 0)
			{
				message =  "Total Debit allocation plus the Total Credit allocation does not equal zero";
			}

			return isValid;
		}


		public bool Changed()
		{
			// Only link changes count; edits to transaction rows alone are not reported.
			if(TransactionLinks == null)
			{
				return false;
			}
			return TransactionLinks.Changed();
		}
	}

	
}
