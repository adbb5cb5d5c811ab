/*
 * Edits the direct-debit payment schedule of a set of bill payers and saves it through a stored
 * procedure. Populate must run first: it uses the first payer's default payment type and loads the
 * schedules and the payment type. It also creates the schedules collection, which Valid, Save and
 * ClearChangeFlags use without a null check. Save validates, then sends the calculation type,
 * instalment count, refund flag, schedules and payers as XML inside a transaction. It keeps the
 * returned invalid payers and empties the payer list.
 */
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// FeesDirectDebitPaymentScheduleDetail business process.
	/// </summary>	
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.NoSupport)]
	public sealed class FeesDirectDebitPaymentScheduleDetail : ProcessBase
	{
		#region Attributes		

		private FeesPaymentType paymentType = new FeesPaymentType();
		private FeesBillPayerSummarys payers = new FeesBillPayerSummarys();
		private DataSet invalidPayers = new DataSet();
		/// <summary>
		/// Null until Populate creates it; Changed is the only member that allows for null here.
		/// </summary>
		private FeesDirectDebitPaymentSchedules paymentSchedules;
		private EntityAttribute calculationType = new EntityAttribute(InformationDomainEnum.Public, new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetDirectDebitCalculationTypes));
		/// <summary>
		/// Range 0 to 999.
		/// </summary>
		private IntegerAttribute noOfInstallment = new IntegerAttribute(0, 999, InformationDomainEnum.Public);
		private BoolAttribute refund = new BoolAttribute(InformationDomainEnum.Public) ;
		#endregion


		public FeesDirectDebitPaymentSchedules PaymentSchedules{get{return paymentSchedules;} set{paymentSchedules=value;}}
		public FeesPaymentType PaymentType{get{return paymentType;} set{paymentType=value;}}
		public FeesBillPayerSummarys Payers{get{return payers;} set{payers=value;}}
		public DataSet InvalidPayers {get{return invalidPayers;} }
		public FeesDirectDebitCalculationType CalculationType{get{return this.calculationType.Value as FeesDirectDebitCalculationType;} set{this.calculationType.Value = value;}}
		public int NoOfInstallment{get{return this.noOfInstallment.Value;} set{this.noOfInstallment.Value = value;}}
		public bool Refund{get{return this.refund.Value;} set{this.refund.Value = value;}}

		public EntityAttribute CalculationTypeAttribute{get{return this.calculationType;}}
		public IntegerAttribute NoOfInstallmentAttribute{get{return this.noOfInstallment;}}
		public BoolAttribute RefundAttribute{get{return this.refund;}}

		public FeesDirectDebitPaymentScheduleDetail() 
		{
			GroupCache.Populate();
			LookupCache.Populate();
			FeesCache.Populate();			
			// These read-only flags apply to the payment type created by the field initializer,
			// not to one assigned later through the setter.
			PaymentType.NoOfInstalmentsAttribute.ReadOnly = true;
			PaymentType.descriptionAttribute.ReadOnly = true; 
			
			calculationType.Required = true;
			noOfInstallment.Required = true;
		}

		[DatabaseCommandAttribute(StoredProcedure="symetro.Fees_pix_FeesDirectDebitPaymentScheduleDetail_Populate")]
		public void Populate (bool refund)
		{
			IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;
			// Without payers, ID 0 is sent and the procedure is still called.
			int paymentTypeId = 0;
			if (payers.Value.Count>0)
			{
				FeesBillPayerSummary payer = payers.Value[0] as FeesBillPayerSummary;
				paymentTypeId = payer.DefaultPaymentTypeAttribute.Value.ID;				
			}
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@paymentTypeId", paymentTypeId);
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@refund", refund?1:0);

			Database database = Cache.CurrentDatabase;
			DataSet ds = database.RetrieveDataSet(dbCommand);
			// A new collection replaces the old one on every call, even when no schedule rows come
			// back.
			this.paymentSchedules = new FeesDirectDebitPaymentSchedules();

			// The first table holds the schedules; the second holds the payment type, of which
			// only the first row is used.
			if (ds.Tables[0].Rows.Count>0)
			{
				this.paymentSchedules.Populate(ds.Tables[0]);
			}
			if (ds.Tables[1].Rows.Count>0)
				this.paymentType.Populate(ds.Tables[1].Rows[0]);
			this.ClearChangeFlags();
		}

		[DatabaseCommandAttribute(StoredProcedure="symetro.Fees_pix_FeesDirectDebitPaymentScheduleDetail_Save")]
		public bool Save()
		{
			bool saved = false;
			
			// Valid reads paymentSchedules, so Populate must have run before Save.
			if (!Valid())
				return saved;

			IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;
			// Reads Value.ID directly, so a calculation type must have been chosen.
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@calculationTypeId", this.CalculationTypeAttribute.Value.ID);
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@paymentTypeId", this.paymentType.ID);
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@noOfInstallment", this.NoOfInstallmentAttribute.Value);
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@refund", this.RefundAttribute.Value?1:0);
			// Schedules and payers are each serialized into their own XML parameter.
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@paymentSchedule_XML", paymentSchedules.GetSaveXMLSchedules());
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@payer_XML", payers.GetSaveXMLContent());
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@userId", Cache.CurrentUser.UserID);			

			using (DatabaseTransaction transaction = new DatabaseTransaction())
			{
				Database database = Cache.CurrentDatabase;
				this.invalidPayers = database.RetrieveDataSet(dbCommand);
				// After Commit the payers are emptied, so another Save sends no payers until new
				// ones are set.
				transaction.Commit();
				payers= new FeesBillPayerSummarys();
				ClearChangeFlags();
				saved = true;
			}
			return saved;
		}

		/// <summary>
		/// Scheduled payment types get every cached calculation type except code EXTRAS; all others
		/// get the whole list.
		/// </summary>
		public AbstractCollection GetCalculationTypes()
		{
			AbstractCollection calculationMethods = new AbstractCollection();

			if (this.paymentType.ScheduleOfPaymentAttribute.Value)
			{
				foreach (FeesDirectDebitCalculationType calculationType in SYMETRO.Entities.FeesCache.DirectDebitCalculationTypes)
				{
					if (calculationType.CodeAttribute.Value != "EXTRAS")
						calculationMethods.Add(calculationType);
				}
			}
			else
			{
				foreach (FeesDirectDebitCalculationType calculationType in SYMETRO.Entities.FeesCache.DirectDebitCalculationTypes)
				{
					calculationMethods.Add(calculationType);
				}
			}

			return calculationMethods;
		}

		/// <summary>
		/// Attribute validation runs without an error list, so no messages are collected. The
		/// &amp;&amp; chain stops at the first failure, so the calculation type and the schedules
		/// are validated only when the earlier steps pass.
		/// </summary>
		public bool Valid()
		{
			bool valid =false;
			valid = AbstractAttribute.Valid(this);
			valid = valid && this.calculationType.Valid();
			valid = valid && this.paymentSchedules.Valid();
			return valid;
		}

		/// <summary>
		/// The schedules and the calculation type are cleared separately from the attribute flags;
		/// paymentSchedules must be non-null, so this needs Populate first.
		/// </summary>
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
			paymentSchedules.ClearChangeFlags();
			calculationType.ClearChangeFlag();
		}

		/// <summary>
		/// Once schedules exist, changes inside that collection also count.
		/// </summary>
		public bool Changed()
		{
			if (this.PaymentSchedules== null)
				return calculationType.Changed() || AbstractAttribute.Changed(this);
			else
				return paymentSchedules.Changed() || calculationType.Changed() || AbstractAttribute.Changed(this);
		}

		public void UndoChanges()
		{
			// The edited values, Refund among them, go back to those last loaded or saved, and
			// the schedules are reloaded for that refund mode.
			AbstractAttribute.UndoChanges(this);
			this.Populate(this.Refund);
		}	
	
	}
}
