/*
 * Represents one entry header of a transaction batch. It links the batch, the way entries are
 * entered, the transaction type, a general ledger account, a date and a reference, plus a status
 * used when saving. The default constructor sets today's date and a NotInitialized status. The
 * second constructor also sets the IDs, and the DataRow constructor binds stored values.
 * Valid(ValidationErrors) adds ledger account and reference rules once Status is Initialized.
 * GenerateXML writes the values in the order named by GetXMLColumnNames.
 */
using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities
{
	public class FeesTransactionBatchEntryHeader : IValidateable
	{
		private IntegerAttribute  payerTransactionEntryHeaderId = new IntegerAttribute( InformationDomainEnum.Internal);
		private EntityAttribute   transactionEntryType = new EntityAttribute(InformationDomainEnum.Internal,new AbstractCollectionReference(FeesCache.GetTransactionBatchEnterBys));
		private IntegerAttribute   payerTransactionBatchId = new IntegerAttribute( InformationDomainEnum.Internal);
		private EntityAttribute   transactionType = new EntityAttribute(InformationDomainEnum.Internal,new AbstractCollectionReference(FeesCache.GetTransactionTypeSummarys));
		private EntityAttribute	  glAccount = new EntityAttribute(InformationDomainEnum.Internal, new AbstractCollectionReference(FeesCache.GetGeneralLedgers));
		private DateAttribute	  transactionDate = new DateAttribute(Cache.DBMinDate,Cache.DBMaxDate, InformationDomainEnum.Internal);
		private StringAttribute   reference = new StringAttribute(0,30,InformationDomainEnum.Internal);

		public FeesChargeBatchEntryHeaderStatusEnum Status;

		/// <summary>
		/// default constuctor
		/// </summary>
		public FeesTransactionBatchEntryHeader()
		{
			initialiseAttributes();
		}

		public FeesTransactionBatchEntryHeader( int batchID, FeesBatchEnterBy enterBy, int entryHeaderId)
		:this()
		{
			// this() has already run, so the default date and status are in place before the IDs
			// and entry type are set.
			this.PayerTransactionBatchIdAttribute.Value = batchID;
			this.transactionEntryType.Value = enterBy;
			this.payerTransactionEntryHeaderId.Value = entryHeaderId;
		}

		public FeesTransactionBatchEntryHeader( DataRow dataRow)
		{
			Populate( dataRow);
		}

		public void initialiseAttributes()
		{
			this.payerTransactionEntryHeaderId.ReadOnly = true;
			this.transactionEntryType.ReadOnly = true;
			this.transactionDate.Value = System.DateTime.Today;
			// With this status, Valid(ValidationErrors) applies only the attribute checks until
			// the caller sets Status to Initialized.
			this.Status = FeesChargeBatchEntryHeaderStatusEnum.NotInitialized;
			
		}

		public void Populate ( DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow,"payer_transaction_entry_header_id", PayerTransactionEntryHeaderIdAttribute);
			SqlBinding.BindAttribute(dataRow,"transaction_entry_type_id", TransactionEntryTypeAttribute);
			SqlBinding.BindAttribute(dataRow,"transaction_type_id", TransactionTypeAttribute);
			SqlBinding.BindAttribute(dataRow,"payer_transaction_batch_id", PayerTransactionBatchIdAttribute);
			SqlBinding.BindAttribute(dataRow,"gl_account_id", glAccount);
			SqlBinding.BindAttribute(dataRow,"reference", ReferenceAttribute);
			SqlBinding.BindAttribute(dataRow,"transaction_date", TransactionDateAttribute);
			// Clears the flags after binding, so the loaded values become the baseline for Changed
			// and UndoChanges.
			this.ClearChangeFlags();
		}

		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges( this);
			this.glAccount.UndoChanges();   // since it is an entity attribute
		}

		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags( this);
			this.glAccount.ClearChangeFlag();
		}

		public bool Valid()
		{
			// Only the attribute checks run here; the ledger account and reference rules live only
			// in the overload that takes an error list.
			return AbstractAttribute.Valid( this );
		}

		public bool Valid(ValidationErrors Errors)
		{

			bool valid = true;
			valid = AbstractAttribute.Valid( this, Errors);
			// Each rule below runs only while valid is still true, so at most one extra message is
			// added. For example, entry type "4" with no ledger account and a blank reference gets
			// only the ledger account message.
			if (this.Status == FeesChargeBatchEntryHeaderStatusEnum.Initialized)
			{
				if ((this.transactionEntryType.Value.Code != "1") && (this.transactionEntryType.Value.Code != "-1"))
				{
                    // payment and bill do not need gl accounts
					if (valid)  
					{
						// An account that is present but has ID 0 is also treated as missing.
						if (this.glAccount.IsNull || this.glAccount.Value.ID == 0)
						{
							valid = false;
							string message = "General Ledger Code is required.";
							Errors.Add(new ValidationError( message,"",null));
						}
					}
				}
				// Entry types "4" and "5" also need a reference, and they need a ledger account
				// because neither is "1" or "-1".
				if ((this.transactionEntryType.Value.Code == "4") || (this.transactionEntryType.Value.Code == "5"))
				{
					// A reference made only of spaces trims to length 0, so it is rejected the
					// same as an empty one.
					if (valid && (this.reference.Value.Trim().Length == 0))  // trim leading and traling spaces
					{
						valid = false;
						string message = "Transaction Reference is required.";
						Errors.Add(new ValidationError( message,"",null));
					}
				}
			}
			return valid;
		}


		public bool Changed()
		{
			bool isChanged = false;
			isChanged = AbstractAttribute.Changed(this);
			// The ledger account's own change flag is checked as well, matching the extra calls in
			// UndoChanges and ClearChangeFlags.
			isChanged = isChanged || this.glAccount.Changed();
			return isChanged;
		}

		#region Properties

		public int PayerTransactionEntryHeaderId 
		{
			get
			{
				return this.payerTransactionEntryHeaderId.Value;
			}
		}

		public FeesBatchEnterBy TransactionEntryType
		{
			get
			{
				return this.transactionEntryType.Value as FeesBatchEnterBy;
			}
		}

		public int PayerTransactionBatchId
		{
			get
			{
				return this.payerTransactionBatchId.Value;
			}
		}
		public FeesTransactionType TransactionType
		{
			get
			{
				return this.transactionType.Value as FeesTransactionType;
			}
			set
			{
				this.transactionType.Value = value;
			}
		}

		public FeesGeneralLedger GlAccount
		{
			get
			{
				return this.glAccount.Value as FeesGeneralLedger;
			}
			set
			{
				this.glAccount.Value = value;
			}
		}
		
		public DateTime TransactionDate
		{
			get
			{
				return this.transactionDate.Value ;
			}
			set
			{
				this.transactionDate.Value = value ;
			}
		}
		public string Reference
		{
			get
			{
				return this.reference.Value ;
			}
			set
			{
				this.reference.Value = value ;
			}
		}
		#endregion
		#region Attribute Properties

		public IntegerAttribute PayerTransactionEntryHeaderIdAttribute 
		{
			get
			{
				return this.payerTransactionEntryHeaderId;
			}
		}

		public EntityAttribute TransactionEntryTypeAttribute
		{
			get
			{
				return this.transactionEntryType;
			}
		}

		public IntegerAttribute PayerTransactionBatchIdAttribute
		{
			get
			{
				return this.payerTransactionBatchId;
			}
		}

		public EntityAttribute TransactionTypeAttribute
		{
			get
			{
				return this.transactionType;
			}
		}

		
		public DateAttribute TransactionDateAttribute
		{
			get
			{
				return this.transactionDate ;
			}
		}
		public StringAttribute ReferenceAttribute
		{
			get
			{
				return this.reference ;
			}
		}

		public EntityAttribute GLAccountAttribute 
		{
			get
			{
				return this.glAccount;
			}
		}


		#endregion
		#region XML Save methods

		/// <summary>
		/// Generates an XML element that represents the FeesTransactionBatchEntryHeader.
		/// </summary>
		/// <param name="xmlParameter">DatabaseXMLParameter object.</param>
		public void GenerateXML(DatabaseXMLParameter xmlParameter)
		{
			// The eight values must stay in the same order as the names in GetXMLColumnNames.
			// Status is cast to int and goes last.
			xmlParameter.AppendData(
				this.PayerTransactionEntryHeaderIdAttribute,
				this.TransactionEntryTypeAttribute,
				this.PayerTransactionBatchIdAttribute,
				this.TransactionTypeAttribute,
				this.GLAccountAttribute,
				this.TransactionDateAttribute,
				this.ReferenceAttribute,
				(int)this.Status
				) ;
		}

		/// <summary>
		/// Returns a list of column names that match the DatabaseXMLParameter object.
		/// </summary>
		static public string[] GetXMLColumnNames()
		{
			// Each position here names the column for the value at the same position in
			// GenerateXML.
			return new string[] { "payer_transaction_entry_header_id", "transaction_entry_type_id", "payer_transaction_batch_id", "transaction_type_id", "gl_account_id", "transaction_date", "reference", "status" } ;
		}

		#endregion

	}
}
