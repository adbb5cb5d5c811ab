/*
 * Holds the settings of a direct-debit calculation run for a set of bill payers and sends them to
 * the database. Populate loads the payment type named as the first payer's default, and the Get
 * methods filter the cached calculation bases and types by that payment type's equal-instalment
 * and schedule flags and by Refund. Save validates and may override the calculation method. It
 * then passes every setting, plus the payers as XML, to one stored procedure inside a transaction.
 * It keeps the returned invalid payers and empties the payer list, so payers must be set again
 * before another Save or Populate.
 */
using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// FeesDirectDebitCalculationDetail business process.
	/// </summary>
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.NoSupport)]
	public sealed class FeesDirectDebitCalculationDetail : ProcessBase
	{

		#region Attributes

		/// <summary>
		/// Payment type loaded by Populate; its equal-instalment and schedule flags steer Valid,
		/// Save and both Get methods.
		/// </summary>
		private FeesPaymentType paymentType = new FeesPaymentType();
		private FeesBillPayerSummarys payers = new FeesBillPayerSummarys();
		/// <summary>
		/// Filled by Valid, which clears it at the start of every call.
		/// </summary>
		private ValidationErrors errors = new ValidationErrors();
		/// <summary>
		/// Replaced by the DataSet the save procedure returns; empty until a Save succeeds.
		/// </summary>
		private DataSet invalidPayers = new DataSet();			
		private EntityAttribute calculationType = new EntityAttribute(InformationDomainEnum.Public, new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetDirectDebitCalculationTypes));
		private BoolAttribute annualCalculation = new BoolAttribute(InformationDomainEnum.Public);
		private EntityAttribute calculationBase = new EntityAttribute(InformationDomainEnum.Public, new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetDirectDebitCalculationBases));
		private EntityAttribute calculationMethod = new EntityAttribute(InformationDomainEnum.Public, new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetDirectDebitCalculationMethods));
		/// <summary>
		/// Dates are bounded by the database minimum and maximum held in Cache.
		/// </summary>
		private DateAttribute processingDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Public);
		/// <summary>
		/// Two decimal places, from 0.00 to 999999999.99; Valid also rejects 0 when the method code
		/// is FIXAMT.
		/// </summary>
		private DoubleAttribute amount = new DoubleAttribute(0.00, 999999999.99, 2, InformationDomainEnum.Public);
		private BoolAttribute refund = new BoolAttribute(InformationDomainEnum.Public);
		private DateAttribute paymentDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Public);
		/// <summary>
		/// Range 0 to 255.
		/// </summary>
		private IntegerAttribute noOfInstalments = new IntegerAttribute(0, 255, InformationDomainEnum.Public);
		#endregion

		public FeesPaymentType PaymentType{get{return paymentType;} set{paymentType=value;}}
		public FeesBillPayerSummarys Payers{get{return payers;} set{payers=value;}}
		public ValidationErrors Errors {get{return errors;} }
		public DataSet InvalidPayers {get{return invalidPayers;} }
		/// <summary>
		/// The typed properties read and write the attribute values; the as-cast yields null when
		/// no entity, or one of another type, is held.
		/// </summary>
		public FeesDirectDebitCalculationType CalculationType{get{return this.calculationType.Value as FeesDirectDebitCalculationType;} set{this.calculationType.Value = value;}}
		public bool AnnualCalculation{get{return this.annualCalculation.Value;} set{this.annualCalculation.Value = value;}}
		public FeesDirectDebitCalculationBase CalculationBase{get{return this.calculationBase.Value as FeesDirectDebitCalculationBase;} set{this.calculationBase.Value = value;}}
		public FeesDirectDebitCalculationMethod CalculationMethod{get{return this.calculationMethod.Value as FeesDirectDebitCalculationMethod;} set{this.calculationMethod.Value = value;}}
		public DateTime ProcessingDate{get{return this.processingDate.Value;} set{this.processingDate.Value = value;}}
		public double Amount{get{return this.amount.Value;} set{this.amount.Value = value;}}
		public bool Refund{get{return this.refund.Value;} set{this.refund.Value = value;}}
		public DateTime PaymentDate{get{return this.paymentDate.Value;} set{this.paymentDate.Value = value;}}
		public int NoOfInstalments{get{return this.noOfInstalments.Value;} set{this.noOfInstalments.Value = value;}}

		/// <summary>
		/// The attribute objects are exposed so callers can reach flags such as Required and
		/// ReadOnly; Save passes several of them directly as command parameters.
		/// </summary>
		public EntityAttribute CalculationTypeAttribute{get{return this.calculationType;}}
		public BoolAttribute AnnualCalculationAttribute{get{return this.annualCalculation;}}
		public EntityAttribute CalculationBaseAttribute{get{return this.calculationBase;}}
		public EntityAttribute CalculationMethodAttribute{get{return this.calculationMethod;}}
		public DateAttribute ProcessingDateAttribute{get{return this.processingDate;}}
		public DoubleAttribute AmountAttribute{get{return this.amount;}}
		public BoolAttribute RefundAttribute{get{return this.refund;}}
		public DateAttribute PaymentDateAttribute{get{return this.paymentDate;}}
		public IntegerAttribute NoOfInstalmentsAttribute{get{return this.noOfInstalments;}}

		/// <summary>
		/// Constructor.
		/// </summary>
		public FeesDirectDebitCalculationDetail() 
		{
			// Caches are populated before use, since Save and the Get methods look up codes in
			// FeesCache.
			GroupCache.Populate();
			LookupCache.Populate();
			FeesCache.Populate();
			// These read-only flags sit on the payment type created by the field initializer; a
			// PaymentType assigned later through the setter keeps whatever flags it has.
			PaymentType.NoOfInstalmentsAttribute.ReadOnly = true;
			PaymentType.descriptionAttribute.ReadOnly = true; 
			
			calculationType.Required = true;
			calculationBase.Required = true;
			calculationMethod.Required = true;
			processingDate.Required = true;
			paymentDate.Required = true;
			noOfInstalments.Required = true;
		}

		[DatabaseCommandAttribute(StoredProcedure="symetro.Fees_pix_FeesDirectDebitCalculationDetail_Populate")]
		public void Populate()
		{
			IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;
			// Nothing is queried when there are no payers; the payment type and the change flags
			// then stay as they were.
			int paymentTypeId = 0;
			if (this.Payers.Value.Count>0)
			{
				FeesBillPayerSummary payer = this.payers.Value[0] as FeesBillPayerSummary;
				// Only the first payer's default payment type is used: with three payers, payer
				// 0's type ID is sent.
				paymentTypeId = payer.DefaultPaymentTypeAttribute.Value.ID;
				DatabaseCommandCreator.addCommandParameter(dbCommand, "@paymentTypeId", paymentTypeId);
				Database database = Cache.CurrentDatabase;
				DataSet ds = database.RetrieveDataSet(dbCommand);
				// With no row returned, paymentType keeps its previous values.
				if (ds.Tables[0].Rows.Count>0)
					paymentType.Populate(ds.Tables[0].Rows[0]);
				// Clears the flags so that the loaded state counts as unchanged for Changed.
				this.ClearChangeFlags();
			}
		}

		[DatabaseCommandAttribute(StoredProcedure="symetro.Fees_pix_FeesDirectDebitCalculationDetail_Save")]
		public bool Save()
		{
			bool saved = false;

			// Validation sees the method the user chose; the overrides below run after it, so the
			// FIXAMT amount check in Valid never sees the forced CALCULATION method.
			if (!Valid())
				return saved;

			// When the payment type is neither equal-instalment nor scheduled, or (next check) the
			// run is a refund, the method is forced to the cached entry with code CALCULATION.
			if (!this.paymentType.EqualInstalmentAttribute.Value && !this.paymentType.ScheduleOfPaymentAttribute.Value)
				this.CalculationMethodAttribute.Value = SYMETRO.Entities.FeesCache.DirectDebitCalculationMethods.ItemByCode("CALCULATION") as FeesDirectDebitCalculationMethod;

			if (this.RefundAttribute.Value)
				this.CalculationMethodAttribute.Value = SYMETRO.Entities.FeesCache.DirectDebitCalculationMethods.ItemByCode("CALCULATION") as FeesDirectDebitCalculationMethod;
			
			IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;
			// Most settings go in as attribute objects; the two booleans become 1 or 0, and the
			// payment type and user are passed as plain IDs.
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@calculationTypeId", this.CalculationTypeAttribute);
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@calBaseId", this.CalculationBaseAttribute);
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@annual", this.AnnualCalculationAttribute.Value?1:0);
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@calTypeId", this.CalculationMethodAttribute);
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@paymentTypeId", this.PaymentType.ID);       
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@amount", this.AmountAttribute);
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@refund", this.RefundAttribute.Value?1:0);
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@processingDate", this.ProcessingDateAttribute);
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@paymentDate", this.PaymentDateAttribute);
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@noOfInstallment", this.NoOfInstalmentsAttribute);
			// All payers travel as one XML parameter built from the current collection.
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@payer_XML", payers.GetSaveXMLContent());
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@userId", Cache.CurrentUser.UserID);			       
			
			using (DatabaseTransaction transaction = new DatabaseTransaction())
			{
				Database database = Cache.CurrentDatabase;
				// The procedure's result set becomes InvalidPayers.
				invalidPayers = database.RetrieveDataSet(dbCommand);
				// Payers are emptied here, so a later Populate does nothing and a later Save sends
				// no payers until the caller sets them again.
				payers= new FeesBillPayerSummarys();
				// If RetrieveDataSet throws, Commit is never reached and the exception leaves Save
				// instead of a false result.
				transaction.Commit();
				this.ClearChangeFlags();
				saved = true;
			}
			return saved;
		}


		/// <summary>
		/// Returns calculation bases from the cache, chosen by the payment type flags and Refund. A
		/// refund gets only CURRENTBAL, and an equal-instalment type gets every base except
		/// CURRENTBAL. A scheduled type, or one with neither flag, gets all bases. The blocks are
		/// independent, so a type with both flags set receives the entries of both.
		/// </summary>
		public AbstractCollection GetCalculationMthods()
		{
			AbstractCollection calculationMethods = new AbstractCollection();

			if (this.paymentType.EqualInstalmentAttribute.Value && !refund.Value)
			{
				foreach (FeesDirectDebitCalculationBase calculationBase in SYMETRO.Entities.FeesCache.DirectDebitCalculationBases)
				{
					if (calculationBase.CodeAttribute.Value != "CURRENTBAL")
						calculationMethods.Add(calculationBase);
				}
			}

			if (this.paymentType.ScheduleOfPaymentAttribute.Value && !refund.Value)
			{
				foreach (FeesDirectDebitCalculationBase calculationBase in SYMETRO.Entities.FeesCache.DirectDebitCalculationBases)
				{
					calculationMethods.Add(calculationBase);
				}
			}

			if (!this.paymentType.EqualInstalmentAttribute.Value && !this.paymentType.ScheduleOfPaymentAttribute.Value && !refund.Value)
			{
				foreach (FeesDirectDebitCalculationBase calculationBase in SYMETRO.Entities.FeesCache.DirectDebitCalculationBases)
				{
					calculationMethods.Add(calculationBase);
				}
			}

			if (refund.Value)
			{
				foreach (FeesDirectDebitCalculationBase calculationBase in SYMETRO.Entities.FeesCache.DirectDebitCalculationBases)
				{
					if (calculationBase.CodeAttribute.Value == "CURRENTBAL")
						calculationMethods.Add(calculationBase);
				}
			}

			return calculationMethods;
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
		/// Errors is cleared, then filled by attribute validation. Each of the two extra checks
		/// adds one message and returns false at once, so at most one of them is reported. When
		/// neither fails, the attribute result is returned unchanged.
		/// </summary>
		public bool Valid()
		{
			bool isValid = false;
			this.Errors.Clear();
			isValid = AbstractAttribute.Valid(this, errors);

			// Only for equal-instalment types: a processing date one day after the payment date
			// fails, while equal dates pass.
			if (this.paymentType.EqualInstalment && this.processingDate.Value > this.paymentDate.Value)
			{
				Errors.Add(new ValidationError("Procesing date should always be less than or equal to payment date", "", null));
				return false;
			}
			// A null method skips this check; with FIXAMT only an amount of exactly 0 is rejected,
			// so 0.01 passes.
			if (this.CalculationMethod != null && this.CalculationMethod.CodeAttribute.Value == "FIXAMT" && this.amount.Value == 0)
			{
				Errors.Add(new ValidationError("Amount must be at least 1", "", null));
				return false;
			}
			return isValid;
		}

		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>
		/// True when any attribute has changed since the flags were last cleared by Populate or
		/// Save.
		/// </summary>
		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		public void UndoChanges()
		{
			// The edited values go back to those last loaded or saved, and the payment type is
			// reloaded from the database for the current first payer.
			AbstractAttribute.UndoChanges(this);
			this.Populate();
		}		

	}
}
