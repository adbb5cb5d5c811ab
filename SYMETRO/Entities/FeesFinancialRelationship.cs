/*
 * Holds one payer-to-pupil fees relationship: its bill amounts, names, references and flags, each
 * in a validating attribute object, plus a collection of instalments that spread an amount over
 * schedule collection dates. A Populate overload fills it from a DataRow and then clears change
 * flags, so only later edits count as changes. PopulateInstalments builds one instalment per
 * usable schedule date. The RecalculateInstalmentValue overloads rework the amounts still to be
 * collected after some instalments have been processed, and calcluateInstalmentAmounts moves any
 * remainder onto the first unprocessed instalment. An instalment whose ProcessedDate equals
 * DateTime(1,1,1) counts as unprocessed throughout, and most calculation methods finish by
 * re-summing TotalAmount from the instalments.
 */
using System;
using System.Data;
using System.Xml;

namespace SYMETRO.Entities
{
	///<summary>
	/// Entity object for Fees module
	/// This entity contains only fields that are common to AS and HE
	///</summary>
	public class FeesFinancialRelationship : IValidateable
	{
		/// <summary>
		/// Each value lives in an attribute object rather than a plain field. The plain properties
		/// below read and write its Value, while the matching ...Attribute properties hand out the
		/// object itself so that SqlBinding, AbstractAttribute and the XML builders can work on it
		/// directly.
		/// </summary>
		private IntegerAttribute instalmentId = new IntegerAttribute(0, 999999);
		private IntegerAttribute payerPayforLinkId = new IntegerAttribute(0, 999999);
		private StringAttribute pupilName = new	StringAttribute(0,120);
		private StringAttribute payerName = new	StringAttribute(0,120);
		/// <summary>
		/// The bill amounts are protected so a derived entity can use them. PopulateInstalments and
		/// RecalculateInstalmentValue overwrite several of them in place when they clamp negatives
		/// or deduct processed instalments, so after those calls they may no longer hold the loaded
		/// figures.
		/// </summary>
		protected DoubleAttribute totalAmount = new DoubleAttribute(-999999.99,999999.99,2);
		protected DoubleAttribute outstandingBalance = new DoubleAttribute(-999999.99,999999.99,2);
		protected DoubleAttribute nextBillFees = new DoubleAttribute(-999999.99,999999.99,2);
		protected DoubleAttribute nextBillExtras = new DoubleAttribute(-999999.99,999999.99,2);
		protected DoubleAttribute lastBillFees = new DoubleAttribute(-999999.99,999999.99,2);
		protected DoubleAttribute lastBillExtras = new DoubleAttribute(-999999.99,999999.99,2);
		/// <summary>
		/// Starts as Unchanged. The parameterless constructor switches it to New, the DataRow
		/// constructors leave it Unchanged, and GenerateXML writes it out as its integer value.
		/// </summary>
		private FeesEntityStatusEnum status = FeesEntityStatusEnum.Unchanged;
		/// <summary>
		/// Built with 0 as its first argument, unlike the other money attributes.
		/// CalculateHandlingCharge sets it, and RecalculateInstalmentValue subtracts it from the
		/// outstanding balance when Posted is true.
		/// </summary>
		private DoubleAttribute handlingChargeAmount = new DoubleAttribute(0, 9999999.99, 2);
		/// <summary>
		/// Bound only by Populate(DataRow). Through the Posted property it decides whether
		/// RecalculateInstalmentValue takes the handling charge off the outstanding balance.
		/// </summary>
		private BoolAttribute posted = new BoolAttribute();
		private StringAttribute pupilRef = new StringAttribute(0,120);
		private StringAttribute payerRef = new StringAttribute(0,120);
		private StringAttribute currentSchedule = new StringAttribute();
		private StringAttribute auddisStatus = new StringAttribute();
		private StringAttribute billingName = new	StringAttribute(0,100);
		private BoolAttribute isACompanyPayer = new BoolAttribute() ;
		/// <summary>
		/// Filled only by PopulateForCreditRefund, through its Attribute property.
		/// PopulateInstalmentsForCreditRefund then uses the whole value as the amount of a single
		/// refund instalment.
		/// </summary>
		protected DoubleAttribute totalCreditRefundAmount = new DoubleAttribute(-999999.99,999999.99,2);

		public int InstalmentId
		{
			get { return this.instalmentId.Value; }
			set { this.instalmentId.Value = value; }
		}
		
		public int PayerPayForLinkId
		{
			get { return this.payerPayforLinkId.Value; }
			set { this.payerPayforLinkId.Value = value; }
		}

		public String PayerName
		{
			get { return this.payerName.Value; }
			set { this.payerName.Value = value; }
		}

		public String PupilName
		{
			get { return this.pupilName.Value; }
			set { this.pupilName.Value = value; }
		}

		public Double TotalAmount
		{
			get { return this.totalAmount.Value; }
			set { this.totalAmount.Value = value; }
		}

		public Double OutstandingBalance
		{
			get { return this.outstandingBalance.Value; }
			set { this.outstandingBalance.Value = value; }
		}
		
		public Double NextBillFees
		{
			get { return this.nextBillFees.Value; }
			set { this.nextBillFees.Value = value; }
		}
		
		public Double NextBillExtras
		{
			get { return this.nextBillExtras.Value; }
			set{ this.nextBillExtras.Value = value; }
		}
		
		public Double LastBillFees
		{
			get { return this.lastBillFees.Value; }
			set { this.lastBillFees.Value = value; }
		}
		
		public Double LastBillExtras
		{
			get { return this.lastBillExtras.Value; }
			set { this.lastBillExtras.Value = value; }
		}

		public FeesEntityStatusEnum Status
		{
			set { this.status = value; }
			get { return this.status; }
		}

		/// <summary>
		/// Static, so one counter is shared by every instance in the process rather than kept per
		/// relationship.
		/// </summary>
		public static int LastNewArrangementID = 0; 
		public static int NextNewArrangementID
		{
			// Reading this property changes state: it decrements LastNewArrangementID and returns
			// the new value. From 0 the first read gives -1 and the next gives -2, so every read
			// hands out a fresh negative number.
			get{ return LastNewArrangementID = LastNewArrangementID - 1; }
		}

		public Double HandlingChargeAmount
		{
			get { return this.handlingChargeAmount.Value; }
			set { this.handlingChargeAmount.Value = value; }
		}
		

		public Boolean Posted
		{
			get { return this.posted.Value; }
			set { this.posted.Value = value; }
		}

		public String PayerRef
		{
			get{ return this.payerRef.Value; }
			set{ this.payerRef.Value = value; }
		}

		public String PupilRef
		{
			get{ return this.pupilRef.Value; }
			set{ this.pupilRef.Value = value; }
		}

		public String CurrentSchedule
		{
			get { return this.currentSchedule.Value; }
			set { this.currentSchedule.Value = value; }
		}

		public String AuddisStatus
		{
			get { return this.auddisStatus.Value; }
            set { this.auddisStatus.Value = value; }
		}

		public String BillingName
		{
			get { return this.billingName.Value; }
			set { this.billingName.Value = value; }
		}

		/// <summary>
		/// Unlike the other properties, this returns and replaces the BoolAttribute object itself
		/// rather than its bool Value. Assigning here swaps the object that Populate binds into and
		/// that IsACompanyPayerAttribute returns.
		/// </summary>
		public BoolAttribute IsACompanyPayer
		{
			get { return this.isACompanyPayer; }
			set { this.isACompanyPayer = value; }
		}

		public Double TotalCreditRefundAmount
		{
			get { return this.totalCreditRefundAmount.Value; }
			set { this.totalCreditRefundAmount.Value = value; }
		}

		/// <summary>
		/// These accessors return the same objects the plain properties wrap. Writing .Value
		/// through one of them is the same as setting the property, which is how Populate,
		/// PopulateForCreditRefund and GenerateXML reach the attributes.
		/// </summary>
		public IntegerAttribute InstalmentIdAttribute
		{
			get{return this.instalmentId;}
		}

		public IntegerAttribute PayerPayForLinkIdAttribute
		{
			get{return this.payerPayforLinkId;}
		}

		public DoubleAttribute TotalAmountAttribute
		{
			get{return this.totalAmount;}
		}
 
		public DoubleAttribute OutstandingBalanceAttribute
		{
			get{return this.outstandingBalance;}
		}

		public DoubleAttribute NextBillFeesAttribute
		{
			get{return this.nextBillFees;}
		}

		public DoubleAttribute NextBillExtrasAttribute
		{
			get{return this.nextBillExtras;}
		}

		public DoubleAttribute LastBillFeesAttribute
		{
			get{return this.lastBillFees;}
		}

		public DoubleAttribute LastBillExtrasAttribute
		{
			get{return this.lastBillExtras;}
		}

		public StringAttribute PayerNameAttribute
		{
			get{return this.payerName;}
		}

		public StringAttribute PupilNameAttribute
		{
			get{return this.pupilName;}
		}

		public DoubleAttribute HandlingChargeAmountAttribute
		{
			get{return this.handlingChargeAmount;}
		}

		public BoolAttribute PostedAttribute
		{
			get{return this.posted;}
		}

		public StringAttribute PayerRefAttribute
		{
			get{return this.payerRef;}
		}

		public StringAttribute PupilRefAttribute
		{
			get{return this.pupilRef;}
		}

		public StringAttribute CurrentScheduleAttribute
		{
			get{return this.currentSchedule;}
		}

		public StringAttribute AuddisStatusAttribute
		{
			get{return this.auddisStatus;}
		}

		public StringAttribute BillingNameAttribute
		{
			get{return this.billingName;}
		}

		public BoolAttribute IsACompanyPayerAttribute
		{
			get{return this.isACompanyPayer;}
		}

		public DoubleAttribute TotalCreditRefundAmountAttribute
		{
			get{return this.totalCreditRefundAmount;}
		}
	
		//create a collections for the instalments and schedule collection dates
		public FeesInstalments Instalments = new FeesInstalments();
		/// <summary>
		/// ScheduleDates is filled in this class only by Assign. PopulateInstalments and the
		/// RecalculateInstalmentValue overloads take their dates as a parameter instead of reading
		/// this field.
		/// </summary>
		public FeesScheduleCollectionDates ScheduleDates = new FeesScheduleCollectionDates();
		
		///<summary>
		/// Constructor for a new financial relationship
		///</summary>
		public FeesFinancialRelationship()
		{
			// Marks the object as not yet saved, so GenerateXML reports New instead of the field's
			// default Unchanged.
			this.Status = FeesEntityStatusEnum.New;
		}

		///<summary>
		/// This version of the constructor loads its data from a database row.
		/// and a table containing instalments
		///</summary>
		///<param name="dataRow">The database row to use when filling the object</param>
		///<param name="tableInstalments">The table of instalments</param>
		public FeesFinancialRelationship(DataRow dataRow, DataTable tableInstalments)
		{
			// The relationship's instalments are pulled out of tableInstalments by matching
			// payer_payfor_link_id, so one table can serve many relationships.
			Populate(dataRow, tableInstalments);
		}
		
		///<summary>
		/// This version of the constructor loads its data from a database row.
		/// and a boolean to indicate whether the schedule dates should be generated
		///</summary>
		///<param name="dataRow">The database row to use when filling the object</param>
		///<param name="populateDates">boolean indicating if the schedule dates should be generated (used for future payings)</param>
		public FeesFinancialRelationship(DataRow dataRow, Boolean populateDates)
		{
			// Uses the column set with outstanding and next/last bill amounts, and loads no
			// instalments.
			Populate(dataRow,populateDates);
		}
		
		///<summary>
		/// This version of the constructor loads its data from a database row
		/// when credit refunding.
		///</summary>
		///<param name="dataRow">The database row to use when filling the object</param>
		public FeesFinancialRelationship(DataRow dataRow)
		{
			// Loads the credit-refund column set, including total_credit_refund_amount.
			// Instalments stay empty until PopulateInstalmentsForCreditRefund is called.
			PopulateForCreditRefund(dataRow);
		}

		///<summary>
		/// Populates object with data from database.
		///</summary>
		///<param name="dataRow">The database row to use when filling the object</param>
		public void Populate(DataRow dataRow, DataTable tableInstalments)
		{
			// This overload expects column names such as payername, pupilname, bill_payer_ref and
			// reference, which differ from the payer_name/pupil_name/payer_ref/pupil_ref set used
			// by the other Populate overloads, so each needs a query of the matching shape.
			SqlBinding.BindAttribute(dataRow, "payer_payfor_link_id", payerPayforLinkId);
			SqlBinding.BindAttribute(dataRow, "instalment_id", instalmentId);
			SqlBinding.BindAttribute(dataRow, "payername", payerName);
			SqlBinding.BindAttribute(dataRow, "pupilname", pupilName);
			SqlBinding.BindAttribute(dataRow, "bill_payer_ref", payerRef); 
			SqlBinding.BindAttribute(dataRow, "reference", pupilRef);		
			SqlBinding.BindAttribute(dataRow, "handling_charge_amount", handlingChargeAmount);
			SqlBinding.BindAttribute(dataRow, "current_schedule", currentSchedule);
			SqlBinding.BindAttribute(dataRow, "auddis_indicator", auddisStatus);
			SqlBinding.BindAttribute(dataRow, "is_a_company_payer", isACompanyPayer);
			SqlBinding.BindAttribute(dataRow, "billing_name", billingName);


			// Must run after the link id is bound above, because the Select filter is built from
			// it. The DataTable filter quotes the number, so only rows with the same
			// payer_payfor_link_id are passed to Instalments.Populate.
			Instalments.Populate(tableInstalments.Select(
				"payer_payfor_link_id = '" + payerPayforLinkId.Value + "'"));
			
			// Here TotalAmount is not read from a column; it is the sum computed from the
			// instalments just loaded.
			TotalAmountAttribute.Value = Instalments.CalclulateTotalInstalments();

			// Cleared last, so every value bound above, and the loaded instalments, count as the
			// saved state. Without it, Changed would report the freshly loaded object as modified.
			ClearChangeFlags();
		}
		
		///<summary>
		/// Populates object with data from database.
		///</summary>
		///<param name="dataRow">The database row to use when filling the object</param>
		///<param name="populateDates">Indicates if the schedule dates should be generated automatically for future payments</param>
		public void Populate(DataRow dataRow, Boolean populateDates)
		{
			SqlBinding.BindAttribute(dataRow, "payer_payfor_link_id", payerPayforLinkId);
			// Reads outstanding_balance and the next/last bill fees and extras, which
			// PopulateInstalments divides up. Instalment id, handling charge and posted are not
			// read here.
			SqlBinding.BindAttribute(dataRow, "outstanding_balance", outstandingBalance);
			SqlBinding.BindAttribute(dataRow, "payer_name", payerName);
			SqlBinding.BindAttribute(dataRow, "pupil_name", pupilName);
			SqlBinding.BindAttribute(dataRow, "payer_ref", payerRef); 
			SqlBinding.BindAttribute(dataRow, "pupil_ref", pupilRef); 
			SqlBinding.BindAttribute(dataRow, "next_bill_fees", nextBillFees); 
			SqlBinding.BindAttribute(dataRow, "next_bill_extras", nextBillExtras);
			SqlBinding.BindAttribute(dataRow, "last_bill_fees", lastBillFees); 
			SqlBinding.BindAttribute(dataRow, "last_bill_extras", lastBillExtras);
			SqlBinding.BindAttribute(dataRow, "current_schedule", currentSchedule);
			SqlBinding.BindAttribute(dataRow, "auddis_indicator", auddisStatus);
			SqlBinding.BindAttribute(dataRow, "is_a_company_payer", isACompanyPayer);
			SqlBinding.BindAttribute(dataRow, "billing_name", billingName);

			ClearChangeFlags();
		}

		///<summary>
		/// Populates object with data from database.
		///</summary>
		///<param name="dataRow">The database row to use when filling the object</param>
		public void Populate(DataRow dataRow)
		{
			// Not called by any constructor in this class. Unlike Populate(DataRow, Boolean) it
			// also binds posted and reads the handling charge from a column named handling_charge,
			// but it skips current_schedule, is_a_company_payer and billing_name.
			SqlBinding.BindAttribute(dataRow, "payer_payfor_link_id", payerPayforLinkId);
			SqlBinding.BindAttribute(dataRow, "outstanding_balance", outstandingBalance);
			SqlBinding.BindAttribute(dataRow, "payer_name", payerName);
			SqlBinding.BindAttribute(dataRow, "pupil_name", pupilName);
			SqlBinding.BindAttribute(dataRow, "payer_ref", payerRef); 
			SqlBinding.BindAttribute(dataRow, "pupil_ref", pupilRef); 
			SqlBinding.BindAttribute(dataRow, "next_bill_fees", nextBillFees); 
			SqlBinding.BindAttribute(dataRow, "next_bill_extras", nextBillExtras);
			SqlBinding.BindAttribute(dataRow, "last_bill_fees", lastBillFees); 
			SqlBinding.BindAttribute(dataRow, "last_bill_extras", lastBillExtras);
			SqlBinding.BindAttribute(dataRow, "posted",posted);
			SqlBinding.BindAttribute(dataRow, "handling_charge",handlingChargeAmount);
			SqlBinding.BindAttribute(dataRow, "auddis_indicator", auddisStatus);
			ClearChangeFlags();
		}

		///<summary>
		/// Used when credit refunding. Populates object with data from database.
		///</summary>
		///<param name="dataRow">The database row to use when filling the object</param>
		public void PopulateForCreditRefund(DataRow dataRow)
		{
			// Same columns as Populate(DataRow, DataTable) plus the refund total, but no
			// instalments are loaded.
			SqlBinding.BindAttribute(dataRow, "payer_payfor_link_id", payerPayforLinkId);
			SqlBinding.BindAttribute(dataRow, "instalment_id", instalmentId);
			SqlBinding.BindAttribute(dataRow, "payername", payerName);
			SqlBinding.BindAttribute(dataRow, "pupilname", pupilName);
			SqlBinding.BindAttribute(dataRow, "bill_payer_ref", payerRef); 
			SqlBinding.BindAttribute(dataRow, "reference", pupilRef);
			SqlBinding.BindAttribute(dataRow, "handling_charge_amount", handlingChargeAmount);
			SqlBinding.BindAttribute(dataRow, "current_schedule", currentSchedule);
			SqlBinding.BindAttribute(dataRow, "auddis_indicator", auddisStatus);
			SqlBinding.BindAttribute(dataRow, "is_a_company_payer", isACompanyPayer);
			SqlBinding.BindAttribute(dataRow, "billing_name", billingName);
			// Binds through the Attribute property, which returns the same totalCreditRefundAmount
			// object as the field.
			SqlBinding.BindAttribute(dataRow, "total_credit_refund_amount", TotalCreditRefundAmountAttribute);

			ClearChangeFlags();
		}

		///<summary>
		/// Used only when credit refunding. Adds a single refund instalment for the credit refund amount
		///</summary>
		public void PopulateInstalmentsForCreditRefund(FeesScheduleCollectionDate paymentDate, IIDCodeDescriptionEntity instalmentsFor, IIDCodeDescriptionEntity billContent)
		{
			// Appends one refund instalment to whatever Instalments already holds, so calling this
			// twice adds two. TotalAmount is not recalculated afterwards.
			FeesInstalment instalment = new FeesInstalment();
			// The id comes from FeesInstalment's own counter property, so each call takes a new id
			// from it.
			instalment.InstalmentId = FeesInstalment.NextNewInstalmentID;
			instalment.Amount = totalCreditRefundAmount.Value;
			instalment.CollectionDate = paymentDate.StartDate;
			instalment.BillContentAttribute.Value = billContent;
			instalment.InstalmentsForAttribute.Value = instalmentsFor;
			instalment.PayerPayForLinkId = this.PayerPayForLinkId;
			// Unlike the instalments built by PopulateInstalments, this one is flagged as a refund
			// and is explicitly given New status.
			instalment.Refund = true;
			instalment.Status = FeesEntityStatusEnum.New;
			this.Instalments.Add(instalment);
		}

		///<summary>
		/// Populates the instalments (not within the LM XML) collection with instalment
		///objects that are calculated based on the amounts within the FinRel object
		///</summary>
		public void PopulateInstalments(FeesScheduleCollectionDates scheduleDates, IIDCodeDescriptionEntity instalmentsFor, IIDCodeDescriptionEntity billContent, Boolean includeExtrasInFirst)
		{
			// Overwritten by each date rather than added up. Every date in a branch computes the
			// same total from fields that were already clamped on the first pass, so the value
			// left after the loop is the amount calcluateInstalmentAmounts reconciles to. With no
			// usable dates it stays 0.
			double totalInstalments = 0.00;
			// When true, extras are collected up front on the first new instalment and only the
			// fees are spread evenly. Otherwise fees and extras are summed and every instalment
			// gets an equal share.
			if(includeExtrasInFirst)
			{
				// Dates that are Deleted, or whose StartDate attribute is read-only, get no
				// instalment.
				foreach (FeesScheduleCollectionDate date in scheduleDates.Value)
				{
					// Every division below uses scheduleDates.CollectionCountOfUnprocessed() as
					// the divisor. These are double divisions, so a count of 0 gives Infinity, or
					// NaN for 0/0, rather than an exception.
					if (date.Status != FeesEntityStatusEnum.Deleted && !date.StartDateAttribute.ReadOnly)
					{
						FeesInstalment instalment = new FeesInstalment();
						// Codes are compared with ==, so matching is exact and case-sensitive. An
						// unrecognised instalmentsFor code still adds an instalment, with Amount
						// left at FeesInstalment's default, and leaves totalInstalments at 0.
						if (instalmentsFor.Code == "NB")
						{
							if (billContent.Code == "Both")
							{
								// Clamping writes back into the entity's fields. For example, fees
								// -50 and extras 30 become fees 0 and extras 30, because the sum
								// is no longer negative when the second test runs.
								if (nextBillFees.Value < 0)
								{
									nextBillFees.Value = 0;
								}

								// Extras are zeroed only when they would pull the combined bill
								// below zero. For example, fees 20 and extras -80 give a sum of
								// -60, so extras become 0.
								if (nextBillExtras.Value + nextBillFees.Value < 0)
								{
									nextBillExtras.Value = 0;
								}
								if (Instalments.Value.Count == 0)
								{
									// Operator precedence divides only the fees. With extras 60,
									// fees 900 and a divisor of 3, the first instalment is 60 +
									// 300 = 360 and each later one is 300, for a total of 960. The
									// test is Instalments.Value.Count == 0, so only an initially
									// empty collection gets the extras on a new instalment.
									instalment.Amount = nextBillExtras.Value + nextBillFees.Value/scheduleDates.CollectionCountOfUnprocessed();
								}
								else
								{
									instalment.Amount = nextBillFees.Value/scheduleDates.CollectionCountOfUnprocessed();
								}
								totalInstalments = nextBillFees.Value + nextBillExtras.Value;
							}
							else if (billContent.Code == "FEES")
							{
								if (nextBillFees.Value < 0)
								{
									nextBillFees.Value = 0;
								}

								instalment.Amount =  nextBillFees.Value/scheduleDates.CollectionCountOfUnprocessed();
								totalInstalments = nextBillFees.Value;
							}
							else if (billContent.Code == "Extras") 
							{
								// In the Extras case only the instalment created while the
								// collection is empty gets an amount. Later dates keep
								// FeesInstalment's default Amount, and calcluateInstalmentAmounts
								// then moves any shortfall onto the first unprocessed instalment.
								if (nextBillExtras.Value + nextBillFees.Value < 0)
								{
									nextBillExtras.Value = 0;
								}

								if (Instalments.Value.Count == 0)
								{
									instalment.Amount =nextBillExtras.Value;
								}
								totalInstalments = nextBillExtras.Value;
							}
						}
						else if (instalmentsFor.Code == "LB") 
						{
						
							if (billContent.Code == "Both")
							{
								if (lastBillFees.Value < 0)
								{
									lastBillFees.Value = 0;
								}

								if (lastBillExtras.Value + lastBillFees.Value < 0)
								{
									lastBillExtras.Value = 0;
								}
								if (Instalments.Value.Count == 0)
								{
									// Same arithmetic as the next-bill Both case, applied to the
									// last-bill fields.
									instalment.Amount = lastBillExtras.Value + lastBillFees.Value/scheduleDates.CollectionCountOfUnprocessed();
								}
								else
								{
									instalment.Amount = lastBillFees.Value/scheduleDates.CollectionCountOfUnprocessed();
								}
								totalInstalments = lastBillFees.Value + lastBillExtras.Value;
							}
							else if (billContent.Code == "FEES")
							{
								if (lastBillFees.Value < 0)
								{
									lastBillFees.Value = 0;
								}

								instalment.Amount = lastBillFees.Value/scheduleDates.CollectionCountOfUnprocessed();
								totalInstalments = lastBillFees.Value;
							}
							else if (billContent.Code == "Extras")
							{
								if (lastBillExtras.Value + lastBillFees.Value < 0)
								{
									lastBillExtras.Value = 0;
								}

								if (Instalments.Value.Count == 0)
								{
									instalment.Amount =lastBillExtras.Value;
								}
								totalInstalments = lastBillExtras.Value;
							}
						}
						else if (instalmentsFor.Code == "OB") 
						{
							// The outstanding balance is clamped at zero in place and then split
							// evenly. For example, a balance of 450 over a divisor of 3 gives 150
							// per instalment.
							if (outstandingBalance.Value < 0)
							{
								outstandingBalance.Value = 0;
							}

							instalment.Amount = outstandingBalance.Value/scheduleDates.CollectionCountOfUnprocessed();
							totalInstalments = outstandingBalance.Value;
						}
						else if (instalmentsFor.Code == "NOB") 
						{

							// In this extras-first branch the FEES and Extras sums for NOB are not
							// clamped, so a negative combined balance produces negative instalment
							// amounts.
							if (billContent.Code == "FEES")
							{
								double totalOuts = outstandingBalance.Value + nextBillFees.Value;

								instalment.Amount = totalOuts / scheduleDates.CollectionCountOfUnprocessed();
								totalInstalments = totalOuts;
							}
							else if (billContent.Code == "Extras")
							{
								double totalOuts = outstandingBalance.Value + nextBillExtras.Value;

								instalment.Amount = totalOuts / scheduleDates.CollectionCountOfUnprocessed();
								totalInstalments = totalOuts;
							}
							else
							{
								// For Both, outstanding balance and next-bill fees form the part
								// that is spread; extras are added separately on the first
								// instalment.
								double totalOuts = outstandingBalance.Value + nextBillFees.Value;

								if (totalOuts < 0)
								{
									totalOuts = 0;
								}

								if (nextBillExtras.Value + totalOuts < 0)
								{
									nextBillExtras.Value = 0;
								}
								if (Instalments.Value.Count == 0)
								{
									// The first instalment is extras + (totalOuts - extras) /
									// divisor. With OB 100, fees 500, extras 60 and a divisor of
									// 3, totalOuts is 600, the first instalment is 60 + 180 = 240
									// and the later ones are 200 each, a sum of 640. The target
									// below is 660, so calcluateInstalmentAmounts adds the 20
									// difference to the first unprocessed instalment.
									instalment.Amount = nextBillExtras.Value + (totalOuts-nextBillExtras.Value) / scheduleDates.CollectionCountOfUnprocessed();
								}
								else
								{
									instalment.Amount = totalOuts / scheduleDates.CollectionCountOfUnprocessed();
								}

								totalInstalments = totalOuts + nextBillExtras.Value;
							}
						}
						else if (instalmentsFor.Code == "AN") 
						{
							// Annual mode multiplies the bill by
							// FeesCache.ParameterDirectDebit.BillingTerms before dividing. With
							// fees 1000, BillingTerms 3 and a divisor of 10, each instalment is
							// 300 and the total is 3000.
							if (billContent.Code == "FEES")
							{
								if (nextBillFees.Value < 0)
								{
									nextBillFees.Value = 0;
								}

								instalment.Amount = (nextBillFees.Value*	FeesCache.ParameterDirectDebit.BillingTerms) /scheduleDates.CollectionCountOfUnprocessed();
								totalInstalments = nextBillFees.Value * FeesCache.ParameterDirectDebit.BillingTerms;
							}
							else if (billContent.Code == "Extras")
							{
								if (nextBillExtras.Value + nextBillFees.Value < 0)
								{
									nextBillExtras.Value = 0;
								}

								instalment.Amount = ((nextBillExtras.Value * FeesCache.ParameterDirectDebit.BillingTerms) /scheduleDates.CollectionCountOfUnprocessed());
								totalInstalments = nextBillExtras.Value * FeesCache.ParameterDirectDebit.BillingTerms;
							}
							else
							{
								// Negative fees are clamped only in this local copy, so
								// nextBillFees itself keeps its negative value here, unlike the
								// FEES branch above.
								double billValue = nextBillFees.Value;

								if (billValue < 0)
								{
									billValue = 0;
								}

								if (nextBillExtras.Value + nextBillFees.Value < 0)
								{
									nextBillExtras.Value = 0;
								}
								if (Instalments.Value.Count == 0)
								{
									// The first instalment's formula does not multiply by
									// BillingTerms, but the later ones and the total do. Whatever
									// gap this leaves between the sum and totalInstalments is
									// moved onto the first unprocessed instalment by
									// calcluateInstalmentAmounts.
									instalment.Amount = nextBillExtras.Value + ((billValue - nextBillExtras.Value) / scheduleDates.CollectionCountOfUnprocessed());
								}
								else
								{
									instalment.Amount = (billValue*FeesCache.ParameterDirectDebit.BillingTerms)/scheduleDates.CollectionCountOfUnprocessed();
								}

								totalInstalments = (billValue * FeesCache.ParameterDirectDebit.BillingTerms) + (nextBillExtras.Value * FeesCache.ParameterDirectDebit.BillingTerms);
							}
						}
						// Shared tail for every date: the collection date, both selection entities
						// and the link id are stamped on the instalment before it is added.
						// InstalmentId and Status are not set here, so they keep FeesInstalment's
						// defaults.
						instalment.CollectionDate = date.StartDate;
						instalment.BillContentAttribute.Value = billContent;
						instalment.InstalmentsForAttribute.Value = instalmentsFor;
						instalment.PayerPayForLinkId = this.PayerPayForLinkId;
						Instalments.Add(instalment);
					}
				}
			}
			else
			{

				// Equal-split mode: any billContent code other than FEES or Extras is treated as
				// the combined case, and every instalment gets the same share.
				foreach (FeesScheduleCollectionDate date in scheduleDates.Value)
				{
					if (date.Status != FeesEntityStatusEnum.Deleted && !date.StartDateAttribute.ReadOnly)
					{
						FeesInstalment instalment = new FeesInstalment();	
						if (instalmentsFor.Code == "OB") 
						{
							if (outstandingBalance.Value < 0)
							{
								outstandingBalance.Value = 0;
							}

							instalment.Amount = outstandingBalance.Value / scheduleDates.CollectionCountOfUnprocessed();
							totalInstalments = outstandingBalance.Value;
						}
						else if (instalmentsFor.Code == "NOB") 
						{


							if (billContent.Code == "FEES")
							{
								if (nextBillFees.Value < 0)
								{
									nextBillFees.Value = 0;
								}

								// The FEES figure for NOB is outstanding balance plus fees. It is
								// clamped at zero only in this local value; a negative
								// outstandingBalance field is not changed.
								double totalOuts = outstandingBalance.Value + nextBillFees.Value;
								if (totalOuts < 0)
								{
									totalOuts = 0;
								}

								instalment.Amount = totalOuts / scheduleDates.CollectionCountOfUnprocessed();
								totalInstalments = totalOuts;
							}
							else if (billContent.Code == "Extras")
							{
								// Extras are zeroed when fees plus extras are negative, before
								// being added to the outstanding balance.
								if (nextBillExtras.Value + nextBillFees.Value < 0)
								{
									nextBillExtras.Value = 0;
								}

								double totalOuts = outstandingBalance.Value + nextBillExtras.Value;
								if (totalOuts < 0)
								{
									totalOuts = 0;
								}

								instalment.Amount = totalOuts / scheduleDates.CollectionCountOfUnprocessed();
								totalInstalments = totalOuts;
							}
							else
							{
								// The combined NOB case adds all three figures. For example, OB
								// 120, extras 30 and fees 450 over a divisor of 4 give 150 each.
								double totalOuts = outstandingBalance.Value + nextBillExtras.Value + nextBillFees.Value;
								if (totalOuts < 0)
								{ 
									totalOuts = 0;
								}

								instalment.Amount = totalOuts / scheduleDates.CollectionCountOfUnprocessed();
								totalInstalments = totalOuts;
							}
						}
						else if (instalmentsFor.Code == "NB") 
						{

							if (billContent.Code == "FEES")
							{
								if (nextBillFees.Value < 0)
								{
									nextBillFees.Value = 0;
								}

								instalment.Amount = nextBillFees.Value / scheduleDates.CollectionCountOfUnprocessed();
								totalInstalments = nextBillFees.Value;
							}
							else if (billContent.Code == "Extras")
							{
								if (nextBillExtras.Value + nextBillFees.Value < 0)
								{
									nextBillExtras.Value = 0;
								}

								instalment.Amount = nextBillExtras.Value / scheduleDates.CollectionCountOfUnprocessed();
								totalInstalments = nextBillExtras.Value;
							}
							else
							{
								// The combined next-bill case sums fees and extras and clamps only
								// the local total, so neither field is rewritten in this branch.
								double totalOuts = nextBillExtras.Value + nextBillFees.Value;

								if (totalOuts < 0)
								{ 
									totalOuts =0;
								}

								instalment.Amount = totalOuts / scheduleDates.CollectionCountOfUnprocessed();
								totalInstalments = totalOuts;
							}
						}
						else if (instalmentsFor.Code == "LB") 
						{

							if (billContent.Code == "FEES")
							{
								if (lastBillFees.Value < 0)
								{
									lastBillFees.Value = 0;
								}

								instalment.Amount = lastBillFees.Value / scheduleDates.CollectionCountOfUnprocessed();
								totalInstalments = lastBillFees.Value;
							}
							else if (billContent.Code == "Extras")
							{
								if (lastBillExtras.Value + lastBillFees.Value < 0)
								{
									lastBillExtras.Value = 0;
								}

								instalment.Amount = lastBillExtras.Value / scheduleDates.CollectionCountOfUnprocessed();
								totalInstalments = lastBillExtras.Value;
							}
							else
							{
								double totalOuts = lastBillExtras.Value + lastBillFees.Value;
								if (totalOuts < 0)
								{
									totalOuts = 0;
								}  

								instalment.Amount = totalOuts / scheduleDates.CollectionCountOfUnprocessed();
								totalInstalments = totalOuts;
							}
						}
						else if (instalmentsFor.Code == "AN") 
						{
							// Same annual arithmetic as the extras-first branch, but the Both case
							// below multiplies the combined figure for every instalment, so all
							// shares are equal.
							if (billContent.Code == "FEES")
							{
								if (nextBillFees.Value < 0)
								{
									nextBillFees.Value = 0;
								}

								instalment.Amount = (nextBillFees.Value * FeesCache.ParameterDirectDebit.BillingTerms) /scheduleDates.CollectionCountOfUnprocessed();
								totalInstalments = nextBillFees.Value * FeesCache.ParameterDirectDebit.BillingTerms;
							}
							else if (billContent.Code == "Extras")
							{
								if (nextBillExtras.Value + nextBillFees.Value < 0)
								{
									nextBillExtras.Value = 0;
								}

								instalment.Amount = (nextBillExtras.Value * FeesCache.ParameterDirectDebit.BillingTerms) /scheduleDates.CollectionCountOfUnprocessed();
								totalInstalments = nextBillExtras.Value * FeesCache.ParameterDirectDebit.BillingTerms;
							}
							else
							{
								double totalOuts = nextBillExtras.Value + nextBillFees.Value;
								if (totalOuts < 0)
								{ 
									totalOuts = 0;
								}

								instalment.Amount = (totalOuts * FeesCache.ParameterDirectDebit.BillingTerms) /scheduleDates.CollectionCountOfUnprocessed();
								totalInstalments = totalOuts * FeesCache.ParameterDirectDebit.BillingTerms;
							}
						}
						instalment.CollectionDate = date.StartDate;
						instalment.BillContentAttribute.Value = billContent;
						instalment.InstalmentsForAttribute.Value = instalmentsFor;
						instalment.PayerPayForLinkId = this.PayerPayForLinkId;
						Instalments.Add(instalment);
					}
				}
			}															 
			// Moves the rounding remainder from dividing by the date count onto the first
			// unprocessed instalment, so the new amounts add up to totalInstalments.
			this.calcluateInstalmentAmounts(totalInstalments);
			// Re-summed from the instalment collection rather than taken from totalInstalments, so
			// any instalments that were already present are included.
			this.TotalAmountAttribute.Value = this.Instalments.CalclulateTotalInstalments();
		}

		///<summary>
		/// Calculates the handling charge amount based on the sundries entity passed in
		///</summary>
		public void CalculateHandlingCharge(IIDCodeDescriptionEntity handlingChargeType, double handlingValue)
		{
			// PER treats handlingValue as a percentage of the current TotalAmount; for example,
			// 2.5 on 1200 gives 30. Any other code leaves the stored charge unchanged, but it is
			// still added to the first instalment below.
			if (handlingChargeType.Code == "PER")
			{
				this.HandlingChargeAmount = (handlingValue/100) * this.TotalAmount;
			}
			else if (handlingChargeType.Code == "AMT")
			{
				this.HandlingChargeAmount = handlingValue;
			}

            // The charge goes only onto the instalment at index 0, and only if that one is
            // unprocessed. Each call adds it again, and on a second PER call TotalAmount already
            // includes the first charge.
            if (this.Instalments.Value.Count > 0 && ((FeesInstalment)this.Instalments.Value[0]).ProcessedDate == new System.DateTime(1,1,1))
			{
				((FeesInstalment)this.Instalments.Value[0]).Amount = ((FeesInstalment)this.Instalments.Value[0]).Amount + this.HandlingChargeAmount;
			}

			// Recomputed so that TotalAmount includes the handling charge just added to the first
			// instalment.
			this.TotalAmountAttribute.Value = this.Instalments.CalclulateTotalInstalments();
		}

		///<summary>
		/// Recalculates the unprocessed instalment amounts from the amounts within the FinRel object,
		/// after taking off what the processed instalments have already collected
		///</summary>
		public void RecalculateInstalmentValue(IIDCodeDescriptionEntity instalmentsFor, IIDCodeDescriptionEntity billContent, Boolean includeExtrasInFirst)
		{
			// Counts unprocessed instalments in collection order, so the extras-first branch can
			// tell when it reaches the first one.
			int unprocessedCounter = 0;
			double totalInstalments = 0.00;
			// Makes sure the handling charge comes off the outstanding balance at most once per
			// call, however many unprocessed instalments are visited. A second call subtracts it
			// again, because the field itself was changed.
			Boolean handlingChargeDeducted = false;
			// Collects what processed instalments have already taken in annual mode. Those amounts
			// are subtracted from the annual total instead of from the bill fields.
			double processedAnnualAmount = 0.00;

			//take the processed instalments off the amounts still to be collected
			foreach (FeesInstalment fi in Instalments.Value)
			{
				// First pass: every processed instalment is deducted from the bill fields for the
				// chosen mode, so the second pass spreads only what is left.
				if (fi.ProcessedDate != new DateTime(1,1,1))
				{
					if (instalmentsFor.Code == "NB")
					{
						if (billContent.Code == "Both")
						{
							// Both mode takes the processed amount from fees if it fits, otherwise
							// from extras if it fits, otherwise from fees with any negative
							// remainder pushed into extras. For example, fees 100, extras 50 and a
							// processed 120 give fees -20, then extras 30 and fees 0.
							if (fi.Amount <= nextBillFees.Value)
							{
								nextBillFees.Value = nextBillFees.Value - fi.Amount;
							}
							else if (fi.Amount <= nextBillExtras.Value)
							{
								nextBillExtras.Value = nextBillExtras.Value - fi.Amount;
							}
							else
							{
								nextBillFees.Value = nextBillFees.Value - fi.Amount;
								if (nextBillFees.Value < 0 && nextBillExtras.Value > 0)
								{
									nextBillExtras.Value = nextBillExtras.Value + nextBillFees.Value;
									nextBillFees.Value = 0;
								}
							}
						}
						else if (billContent.Code == "FEES")
						{
							// FEES and Extras deduct with no floor; a negative result is clamped
							// in the second pass.
							nextBillFees.Value = nextBillFees.Value - fi.Amount;
						}
						else if (billContent.Code == "Extras")
						{
							nextBillExtras.Value = nextBillExtras.Value - fi.Amount;
						}
					}
					else if (instalmentsFor.Code == "LB")
					{
						if (billContent.Code == "Both")
						{
							if (fi.Amount <= lastBillFees.Value)
							{
								lastBillFees.Value = lastBillFees.Value - fi.Amount;
							}
							else if (fi.Amount <= lastBillExtras.Value)
							{
								lastBillExtras.Value = lastBillExtras.Value - fi.Amount;
							}
							else
							{
								lastBillFees.Value = lastBillFees.Value - fi.Amount;
								if (lastBillFees.Value < 0 && lastBillExtras.Value > 0)
								{
									lastBillExtras.Value = lastBillExtras.Value + lastBillFees.Value;
									lastBillFees.Value = 0;
								}
							}
						}
						else if (billContent.Code == "FEES")
						{
							lastBillFees.Value = lastBillFees.Value - fi.Amount;
						}
						else if (billContent.Code == "Extras")
						{
							lastBillExtras.Value = lastBillExtras.Value - fi.Amount;
						}
					}
					else if (instalmentsFor.Code == "OB")
					{
						// For OB only processed instalments that are not Posted reduce the
						// balance.
						if (!fi.Posted)
						{
							outstandingBalance.Value = outstandingBalance.Value - fi.Amount;
						}
					}
					else if (instalmentsFor.Code == "NOB")
					{
						// NOB follows the same order as NB Both, but with a third pot: fees, then
						// extras, then outstanding balance, with each negative remainder carried
						// down the chain.
						if (!fi.Posted)
						{
							if (billContent.Code == "Both")
							{
								if (fi.Amount <= nextBillFees.Value)
								{
									nextBillFees.Value = nextBillFees.Value - fi.Amount;
								}
								else if (fi.Amount <= nextBillExtras.Value)
								{
									nextBillExtras.Value = nextBillExtras.Value - fi.Amount;
								}
								else if (fi.Amount <= outstandingBalance.Value)
								{
									outstandingBalance.Value = outstandingBalance.Value - fi.Amount;
								}
								else
								{
									nextBillFees.Value = nextBillFees.Value - fi.Amount;
									if (nextBillFees.Value < 0 && nextBillExtras.Value > 0)
									{
										nextBillExtras.Value = nextBillExtras.Value + nextBillFees.Value;
										nextBillFees.Value = 0;
									}
									// Runs after the fees-to-extras carry, so a shortfall that has
									// already pushed extras negative is taken from the outstanding
									// balance.
									if (nextBillExtras.Value < 0 && outstandingBalance.Value > 0)
									{
										outstandingBalance.Value = outstandingBalance.Value + nextBillExtras.Value;
										nextBillExtras.Value = 0;
									}
								}
							}
							else if (billContent.Code == "FEES")
							{
								nextBillFees.Value = nextBillFees.Value - fi.Amount;
							}
							else if (billContent.Code == "Extras")
							{
								nextBillExtras.Value = nextBillExtras.Value - fi.Amount;
							}
						}
					}
					else if (instalmentsFor.Code == "AN")
					{
						// Processed amounts are counted only while the matching bill figure is
						// positive.
						if (billContent.Code == "FEES")
						{
							if (nextBillFees.Value > 0)
							{
								processedAnnualAmount = processedAnnualAmount + fi.Amount;
							}
						}
						else if (billContent.Code == "Extras")
						{
							if (nextBillExtras.Value > 0)
							{
								processedAnnualAmount = processedAnnualAmount + fi.Amount;
							}
						}
						else if (billContent.Code == "Both")
						{
							if (nextBillFees.Value > 0 || nextBillExtras.Value > 0)
							{
								processedAnnualAmount = processedAnnualAmount + fi.Amount;
							}
						}
					}
				}
			}

			//if the processed instalments already cover the annual amount there is nothing left to collect
			if (instalmentsFor.Code == "AN")
			{
				// If the processed instalments already exceed the annual figure (bill ×
				// BillingTerms), the bill and the processed sum are zeroed so nothing more is
				// spread. For example, fees 100 with BillingTerms 3 against 350 processed gives
				// 300 < 350, so fees become 0. An exact match does not trigger this, because the
				// test is strict.
				if (billContent.Code == "FEES")
				{
					if (nextBillFees.Value > 0 && nextBillFees.Value * FeesCache.ParameterDirectDebit.BillingTerms < processedAnnualAmount)
					{
						processedAnnualAmount = 0;
						nextBillFees.Value = 0;
					}
				}
				else if (billContent.Code == "Extras")
				{
					if (nextBillExtras.Value > 0 && nextBillExtras.Value * FeesCache.ParameterDirectDebit.BillingTerms < processedAnnualAmount)
					{
						processedAnnualAmount = 0;
						nextBillExtras.Value = 0;
					}
				}
				else if (billContent.Code == "Both")
				{
					if (nextBillFees.Value > 0 || nextBillExtras.Value > 0)
					{
						// Both mode compares the combined annual figure of fees and extras against
						// the processed sum and zeroes all three together.
						if ((nextBillExtras.Value * FeesCache.ParameterDirectDebit.BillingTerms) + (nextBillFees.Value * FeesCache.ParameterDirectDebit.BillingTerms) < processedAnnualAmount)
						{
							processedAnnualAmount = 0;
							nextBillExtras.Value = 0;
							nextBillFees.Value = 0;
						}
					}
				}
			}

			// Second pass: only unprocessed instalments get new amounts, each divided by
			// Instalments.InstalmentCountOfUnprocessed(). With a count of 0 the double division
			// gives Infinity or NaN.
			if (includeExtrasInFirst)
			{
				foreach (FeesInstalment instalment in Instalments.Value)
				{
					if (instalment.ProcessedDate == new DateTime(1,1,1))
					{
						unprocessedCounter++;
						if (instalmentsFor.Code == "NB")
						{
							if (billContent.Code == "Both")
							{
								// Here extras are tested against the sum before fees are clamped,
								// the reverse of PopulateInstalments. For example, fees -50 and
								// extras 30 give extras 0 and then fees 0.
								if (nextBillExtras.Value + nextBillFees.Value < 0)
								{
									nextBillExtras.Value = 0;
								}

								if (nextBillFees.Value < 0)
								{
									nextBillFees.Value = 0;
								}
								if (unprocessedCounter == 1)
								{
									// Only the first unprocessed instalment in collection order
									// gets all the remaining extras on top of its fee share, for
									// example extras 60 + 900/3 = 360, then 300 for the rest.
									instalment.Amount = nextBillExtras.Value + nextBillFees.Value / Instalments.InstalmentCountOfUnprocessed();
								}
								else
								{
									instalment.Amount = nextBillFees.Value / Instalments.InstalmentCountOfUnprocessed();
								}
								totalInstalments = nextBillFees.Value + nextBillExtras.Value;
							}
							else if (billContent.Code == "FEES")
							{
								if (nextBillFees.Value < 0)
								{
									nextBillFees.Value = 0;
								}

								instalment.Amount = nextBillFees.Value / Instalments.InstalmentCountOfUnprocessed();
								totalInstalments = nextBillFees.Value;
							}
							else if (billContent.Code == "Extras")
							{
								if (nextBillExtras.Value + nextBillFees.Value < 0)
								{
									nextBillExtras.Value = 0;
								}

								if (Instalments.Value.Count == 0)
								{
									instalment.Amount = nextBillExtras.Value;
								}
								totalInstalments = nextBillExtras.Value;
							}
						}
						else if (instalmentsFor.Code == "LB")
						{
							if (billContent.Code == "Both")
							{
								if (lastBillExtras.Value + lastBillFees.Value < 0)
								{
									lastBillExtras.Value = 0;
								}

								if (lastBillFees.Value < 0)
								{
									lastBillFees.Value = 0;
								}
								if (unprocessedCounter == 1)
								{
									instalment.Amount = lastBillExtras.Value + lastBillFees.Value / Instalments.InstalmentCountOfUnprocessed();
								}
								else
								{
									instalment.Amount = lastBillFees.Value / Instalments.InstalmentCountOfUnprocessed();
								}
								totalInstalments = lastBillFees.Value + lastBillExtras.Value;
							}
							else if (billContent.Code == "FEES")
							{
								if (lastBillFees.Value < 0)
								{
									lastBillFees.Value = 0;
								}

								instalment.Amount = lastBillFees.Value / Instalments.InstalmentCountOfUnprocessed();
								totalInstalments = lastBillFees.Value;
							}
							else if (billContent.Code == "Extras")
							{
								if (lastBillExtras.Value + lastBillFees.Value < 0)
								{
									lastBillExtras.Value = 0;
								}

								if (Instalments.Value.Count == 0)
								{
									instalment.Amount = lastBillExtras.Value;
								}
								totalInstalments = lastBillExtras.Value;
							}
						}
						else if (instalmentsFor.Code == "OB")
						{
							// With a posted relationship the handling charge is taken off the
							// balance before it is spread. The change is written to
							// outstandingBalance itself.
							if (Posted && !handlingChargeDeducted)
							{
								outstandingBalance.Value = outstandingBalance.Value - handlingChargeAmount.Value;
								handlingChargeDeducted = true;
							}

							if (outstandingBalance.Value < 0)
							{
								outstandingBalance.Value = 0;
							}

							instalment.Amount = outstandingBalance.Value / Instalments.InstalmentCountOfUnprocessed();
							totalInstalments = outstandingBalance.Value;
						}
						else if (instalmentsFor.Code == "NOB")
						{
							if (Posted && !handlingChargeDeducted)
							{
								outstandingBalance.Value = outstandingBalance.Value - handlingChargeAmount.Value;
								handlingChargeDeducted = true;
							}

							if (billContent.Code == "FEES")
							{
								double totalOuts = outstandingBalance.Value + nextBillFees.Value;

								instalment.Amount = totalOuts / Instalments.InstalmentCountOfUnprocessed();
								totalInstalments = totalOuts;
							}
							else if (billContent.Code == "Extras")
							{
								double totalOuts = outstandingBalance.Value + nextBillExtras.Value;

								instalment.Amount = totalOuts / Instalments.InstalmentCountOfUnprocessed();
								totalInstalments = totalOuts;
							}
							else
							{
								// Combined NOB: outstanding balance plus fees, clamped at zero, is
								// spread, and extras are added on top in the total.
								double totalOuts = outstandingBalance.Value + nextBillFees.Value;

								if (totalOuts < 0)
								{
									totalOuts = 0;
								}

								if (Instalments.Value.Count == 0)
								{
									instalment.Amount = nextBillExtras.Value + (totalOuts - nextBillExtras.Value) / Instalments.InstalmentCountOfUnprocessed();
								}
								else
								{
									instalment.Amount = totalOuts / Instalments.InstalmentCountOfUnprocessed();
								}

								totalInstalments = totalOuts + nextBillExtras.Value;
							}
						}
						else if (instalmentsFor.Code == "AN")
						{
							if (billContent.Code == "FEES")
							{
								if (nextBillFees.Value < 0)
								{
									nextBillFees.Value = 0;
								}

								instalment.Amount = (nextBillFees.Value * FeesCache.ParameterDirectDebit.BillingTerms) / Instalments.InstalmentCountOfUnprocessed();
								totalInstalments = nextBillFees.Value * FeesCache.ParameterDirectDebit.BillingTerms;
							}
							else if (billContent.Code == "Extras")
							{
								if (nextBillExtras.Value + nextBillFees.Value < 0)
								{
									nextBillExtras.Value = 0;
								}

								instalment.Amount = (nextBillExtras.Value * FeesCache.ParameterDirectDebit.BillingTerms) / Instalments.InstalmentCountOfUnprocessed();
								totalInstalments = nextBillExtras.Value * FeesCache.ParameterDirectDebit.BillingTerms;
							}
							else
							{
								double billValue = nextBillFees.Value;

								if (billValue < 0)
								{
									billValue = 0;
								}

								if (Instalments.Value.Count == 0)
								{
									instalment.Amount = nextBillExtras.Value + ((billValue - nextBillExtras.Value) / Instalments.InstalmentCountOfUnprocessed());
								}
								else
								{
									// Later annual instalments share the annual figure minus what
									// processed instalments already collected. For example, (1000
									// × 3 - 600) / 4 gives 600 each.
									instalment.Amount = ((billValue * FeesCache.ParameterDirectDebit.BillingTerms) - processedAnnualAmount) / Instalments.InstalmentCountOfUnprocessed();
								}

								// The target includes extras times BillingTerms as well, less the
								// processed sum; calcluateInstalmentAmounts moves any difference
								// onto the first unprocessed instalment.
								totalInstalments = (billValue * FeesCache.ParameterDirectDebit.BillingTerms) + (nextBillExtras.Value * FeesCache.ParameterDirectDebit.BillingTerms) - processedAnnualAmount;
							}
						}
					}

					// This sits outside the unprocessed test, so processed instalments are also
					// marked Updated. New and Deleted statuses are kept, so they are still saved
					// as inserts or removals.
					if (instalment.Status != FeesEntityStatusEnum.New && instalment.Status != FeesEntityStatusEnum.Deleted)
					{instalment.Status = FeesEntityStatusEnum.Updated;}
				}
			}
			else
			{
				// Equal-split mode for the remaining amount; no instalment is given extras
				// separately.
				foreach (FeesInstalment instalment in Instalments.Value)
				{
					if (instalment.ProcessedDate == new DateTime(1,1,1))
					{
						if (instalmentsFor.Code == "OB")
						{
							// The handling charge comes off the balance only once, even though the
							// test runs for every unprocessed instalment.
							if (Posted && !handlingChargeDeducted)
							{
								outstandingBalance.Value = outstandingBalance.Value - handlingChargeAmount.Value;
								handlingChargeDeducted = true;
							}

							if (outstandingBalance.Value < 0)
							{
								outstandingBalance.Value = 0;
							}

							instalment.Amount = outstandingBalance.Value / Instalments.InstalmentCountOfUnprocessed();
							totalInstalments = outstandingBalance.Value;
						}
						else if (instalmentsFor.Code == "NOB")
						{
							if (Posted && !handlingChargeDeducted)
							{
								outstandingBalance.Value = outstandingBalance.Value - handlingChargeAmount.Value;
								handlingChargeDeducted = true;
							}

							// Each billContent case picks its own sum, and a single zero floor
							// below applies to all of them.
							double totalOuts;
							if (billContent.Code == "FEES")
							{
								totalOuts = outstandingBalance.Value + nextBillFees.Value;
							}
							else if (billContent.Code == "Extras")
							{
								totalOuts = outstandingBalance.Value + nextBillExtras.Value;
							}
							else
							{
								totalOuts = outstandingBalance.Value + nextBillExtras.Value + nextBillFees.Value;
							}

							if (totalOuts < 0)
							{
								totalOuts = 0;
							}

							instalment.Amount = totalOuts / Instalments.InstalmentCountOfUnprocessed();
							totalInstalments = totalOuts;
						}
						else if (instalmentsFor.Code == "NB")
						{
							if (billContent.Code == "FEES")
							{
								if (nextBillFees.Value < 0)
								{
									nextBillFees.Value = 0;
								}

								instalment.Amount = nextBillFees.Value / Instalments.InstalmentCountOfUnprocessed();
								totalInstalments = nextBillFees.Value;
							}
							else if (billContent.Code == "Extras")
							{
								if (nextBillExtras.Value + nextBillFees.Value < 0)
								{
									nextBillExtras.Value = 0;
								}

								instalment.Amount = nextBillExtras.Value / Instalments.InstalmentCountOfUnprocessed();
								totalInstalments = nextBillExtras.Value;
							}
							else
							{
								double totalOuts = nextBillExtras.Value + nextBillFees.Value;

								if (totalOuts < 0)
								{
									totalOuts = 0;
								}

								instalment.Amount = totalOuts / Instalments.InstalmentCountOfUnprocessed();
								totalInstalments = totalOuts;
							}
						}
						else if (instalmentsFor.Code == "LB")
						{
							if (billContent.Code == "FEES")
							{
								if (lastBillFees.Value < 0)
								{
									lastBillFees.Value = 0;
								}

								instalment.Amount = lastBillFees.Value / Instalments.InstalmentCountOfUnprocessed();
								totalInstalments = lastBillFees.Value;
							}
							else if (billContent.Code == "Extras")
							{
								if (lastBillExtras.Value + lastBillFees.Value < 0)
								{
									lastBillExtras.Value = 0;
								}

								instalment.Amount = lastBillExtras.Value / Instalments.InstalmentCountOfUnprocessed();
								totalInstalments = lastBillExtras.Value;
							}
							else
							{
								double totalOuts = lastBillExtras.Value + lastBillFees.Value;

								if (totalOuts < 0)
								{
									totalOuts = 0;
								}

								instalment.Amount = totalOuts / Instalments.InstalmentCountOfUnprocessed();
								totalInstalments = totalOuts;
							}
						}
						else if (instalmentsFor.Code == "AN")
						{
							if (billContent.Code == "FEES")
							{
								if (nextBillFees.Value < 0)
								{
									nextBillFees.Value = 0;
								}

								instalment.Amount = (nextBillFees.Value * FeesCache.ParameterDirectDebit.BillingTerms) / Instalments.InstalmentCountOfUnprocessed();
								totalInstalments = nextBillFees.Value * FeesCache.ParameterDirectDebit.BillingTerms;
							}
							else if (billContent.Code == "Extras")
							{
								if (nextBillExtras.Value + nextBillFees.Value < 0)
								{
									nextBillExtras.Value = 0;
								}

								instalment.Amount = (nextBillExtras.Value * FeesCache.ParameterDirectDebit.BillingTerms) / Instalments.InstalmentCountOfUnprocessed();
								totalInstalments = nextBillExtras.Value * FeesCache.ParameterDirectDebit.BillingTerms;
							}
							else
							{
								double totalOuts = nextBillExtras.Value + nextBillFees.Value;

								if (totalOuts < 0)
								{
									totalOuts = 0;
								}

								// Subtracting processedAnnualAmount makes later instalments
								// collect only what the annual figure still needs after the
								// processed ones.
								instalment.Amount = ((totalOuts * FeesCache.ParameterDirectDebit.BillingTerms) - processedAnnualAmount) / Instalments.InstalmentCountOfUnprocessed();
								totalInstalments = (totalOuts * FeesCache.ParameterDirectDebit.BillingTerms) - processedAnnualAmount;
							}
						}
					}

					// As in the other branch, every instalment not New or Deleted is marked
					// Updated, processed or not.
					if (instalment.Status != FeesEntityStatusEnum.New && instalment.Status != FeesEntityStatusEnum.Deleted)
					{instalment.Status = FeesEntityStatusEnum.Updated;}
				}
			}
			// Reconciles the rounding so the unprocessed instalments add up to totalInstalments,
			// then TotalAmount is re-summed over the whole collection.
			this.calcluateInstalmentAmounts(totalInstalments);
			this.TotalAmountAttribute.Value = this.Instalments.CalclulateTotalInstalments();
		}
		
		///<summary>
		/// This method makes the instalments collection total up to the instalmentValue parameter by adjusting an individual
		/// instalments value. This allows us to deal with instalment values showing remainders after dividing by the number of dates within the schedule
		///</summary>
		private void calcluateInstalmentAmounts(double totalInstalmentAmount)
		{
			// Only unprocessed, non-deleted instalments count; processed amounts are fixed and
			// never adjusted here.
			double totalValue = 0.00;
			foreach (FeesInstalment fi in Instalments.Value)
			{
				if (fi.Status != FeesEntityStatusEnum.Deleted && fi.ProcessedDate == new DateTime(1,1,1))
				{
					totalValue = totalValue + fi.Amount;
				}
			}

			// The whole difference goes onto the first unprocessed, non-deleted instalment in
			// collection order. For example, a target of 1000 with three shares of 333.33 sums to
			// 999.99, so the first becomes 333.34. The comparison is exact, so tiny floating-point
			// differences also cause an adjustment, while a NaN target changes nothing.
			if (totalValue > totalInstalmentAmount)
			{
				foreach (FeesInstalment fi in Instalments.Value)
				{
					if (fi.Status != FeesEntityStatusEnum.Deleted && fi.ProcessedDate == new DateTime(1,1,1))
					{
						fi.Amount = fi.Amount - (totalValue - totalInstalmentAmount);
						break;
					}
				}
			}
			else if (totalValue < totalInstalmentAmount)
			{
				foreach (FeesInstalment fi in Instalments.Value)
				{
					if (fi.Status != FeesEntityStatusEnum.Deleted && fi.ProcessedDate == new DateTime(1,1,1))
					{
						fi.Amount = fi.Amount + (totalInstalmentAmount - totalValue);
						break;
					}
				}
			}
		}

		///<summary>
		/// Populates the instalments (not within the LM XML) collection with instalment
		///objects that are calculated based on the amount passed in
		///</summary>
		public void PopulateInstalments(FeesScheduleCollectionDates scheduleDates, double amount)
		{
			// Gives every usable date the same fixed amount. Unlike the other overload it sets
			// neither bill content nor the instalmentsFor entity, and it does not reconcile
			// totals.
			foreach (FeesScheduleCollectionDate date in scheduleDates.Value)
			{
				// Skips Deleted dates and those whose StartDate attribute is read-only, the same
				// filter PopulateInstalments uses.
				if (date.Status != FeesEntityStatusEnum.Deleted && !date.StartDateAttribute.ReadOnly)
				{
					FeesInstalment instalment = new FeesInstalment();
					instalment.Amount = amount;
					instalment.CollectionDate = date.StartDate;
					instalment.PayerPayForLinkId = this.PayerPayForLinkId;
					Instalments.Add(instalment);
				}
			}
			// TotalAmount becomes the sum over the whole collection, including any instalments
			// present before this call.
			this.TotalAmountAttribute.Value = this.Instalments.CalclulateTotalInstalments();
		}

		///<summary>
		/// Recalculates the instalment amounts in the instalments collection based on the amount
		///passed in
		///</summary>
		public void RecalculateInstalmentValue(FeesScheduleCollectionDates scheduleDates, double amount)
		{
            // Only the instalment count is matched to the schedule here. The amount is given to
            // newly added instalments and existing amounts are left unchanged.
            if (this.Instalments.InstalmentCount() != scheduleDates.CollectionCount())
            {
                //we need to recalculate and either add or remove instalments to match the number of dates in the schedule
                if (this.Instalments.InstalmentCount() < scheduleDates.CollectionCount())
                {
                    // Each added instalment copies the instalmentsFor and bill-content entities of
                    // the instalment at index 0 and is added straight to Instalments.Value rather
                    // than through Instalments.Add.
                    int loopTimes = scheduleDates.CollectionCount() - this.Instalments.InstalmentCount();
                    for (int i = 0; i < loopTimes; ++i)
                    {
                        // With an empty collection there is nothing to copy from, so no
                        // instalments are added and the count stays short of the schedule.
                        if (this.Instalments.InstalmentCount() > 0)
                        {
                            FeesInstalment instalment = new FeesInstalment();
                            instalment.InstalmentsForAttribute.Value = ((FeesInstalment)this.Instalments.Value[0]).InstalmentsForAttribute.Value;
                            instalment.BillContentAttribute.Value = ((FeesInstalment)this.Instalments.Value[0]).BillContentAttribute.Value;
                            instalment.PayerPayForLinkId = this.PayerPayForLinkId;
                            instalment.Amount = amount;
                            this.Instalments.Value.Add(instalment);
                        }
                    }
                }
                else if (this.Instalments.InstalmentCount() > scheduleDates.CollectionCount())
                {

                    // Each pass marks one instalment Deleted, scanning from the end of the
                    // collection. Only unprocessed ones can be removed, so if there are too few,
                    // fewer are deleted.
                    int toDelete = this.Instalments.InstalmentCount() - scheduleDates.CollectionCount();
                    for (int i = 1; i <= toDelete; ++i)
                    {
                        // With no schedule dates at all, nothing is marked Deleted.
                        if (scheduleDates.CollectionCount() > 0)
                        {
                            for (int j = this.Instalments.Value.Count - 1; j >= 0; --j)
                            {
                                FeesInstalment thisInstalment = (FeesInstalment)this.Instalments.Value[j];
                                if (thisInstalment.ProcessedDate == new DateTime(1, 1, 1) && thisInstalment.Status != FeesEntityStatusEnum.Deleted)
                                {
                                    thisInstalment.Status = FeesEntityStatusEnum.Deleted;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            //loop through the instalments and update the dates
			FeesScheduleCollectionDates copiedScheduleDates = new FeesScheduleCollectionDates();
			// Dates are matched to instalments by position, so deleted dates are dropped first to
			// keep the two sequences aligned.
			foreach (FeesScheduleCollectionDate date in scheduleDates.Value)
			{
				if (date.Status != FeesEntityStatusEnum.Deleted)
				{copiedScheduleDates.Value.Add(date);}
			}
			int counter = 0;
			// Every non-deleted instalment, processed or not, takes the date at its position. This
			// needs at least as many non-deleted dates as non-deleted instalments, or the indexer
			// below runs past the end of the copied list.
			foreach (FeesInstalment fi in Instalments.Value)
			{
				if (fi.Status != FeesEntityStatusEnum.Deleted)
				{
					fi.CollectionDate = ((FeesScheduleCollectionDate)copiedScheduleDates.Value[counter]).StartDate;
									
					// The status check keeps new instalments as inserts while marking existing
					// ones Updated, so the save XML writes their new dates.
					if (fi.Status != FeesEntityStatusEnum.New && fi.Status != FeesEntityStatusEnum.Deleted)
					{fi.Status = FeesEntityStatusEnum.Updated;}

					counter++;
				}

			}
			this.TotalAmountAttribute.Value = this.Instalments.CalclulateTotalInstalments();
		}

		///<summary>
		/// Recalculates the instalment amounts in the instalments collection based on the 
		///schedule dates object passed in. Used when a schedule changes
		///</summary>
		public void RecalculateInstalmentValue(FeesScheduleCollectionDates scheduleDates, Boolean includeExtras)
		{
			double instalmentAmount = 0.00;
			// This local hides the field of the same name. Here it holds the extra carried by the
			// first instalment, not the stored handling charge.
			double handlingChargeAmount = 0.00;
			int processedInstalments = 0;

            //see if the front end has sent a different amount of instalments within the schedule collection
            //dates. If so, we need to add or remove instalments so that it matches
            if (this.Instalments.InstalmentCount() != scheduleDates.CollectionCount())
            {
                //we need to recalculate and either add or remove instalments to match the number of dates in the schedule
                if (this.Instalments.InstalmentCount() < scheduleDates.CollectionCount())
                {
                    int loopTimes = scheduleDates.CollectionCount() - this.Instalments.InstalmentCount();
                    for (int i = 0; i < loopTimes; ++i)
                    {
                        if (this.Instalments.InstalmentCount() > 0)
                        {
                            FeesInstalment instalment = new FeesInstalment();
                            instalment.InstalmentsForAttribute.Value = ((FeesInstalment)this.Instalments.Value[0]).InstalmentsForAttribute.Value;
                            instalment.BillContentAttribute.Value = ((FeesInstalment)this.Instalments.Value[0]).BillContentAttribute.Value;
                            instalment.PayerPayForLinkId = this.PayerPayForLinkId;
                            // New instalments get no amount here; the loop below sets it if they
                            // count as unprocessed.
                            this.Instalments.Value.Add(instalment);
                        }
                    }
                }
                else if (this.Instalments.InstalmentCount() > scheduleDates.CollectionCount())
                {

                    int toDelete = this.Instalments.InstalmentCount() - scheduleDates.CollectionCount();
                    for (int i = 1; i <= toDelete; ++i)
                    {
                        if (scheduleDates.CollectionCount() > 0)
                        {
                            for (int j = this.Instalments.Value.Count - 1; j >= 0; --j)
                            {
                                FeesInstalment thisInstalment = (FeesInstalment)this.Instalments.Value[j];
                                if (thisInstalment.ProcessedDate == new DateTime(1, 1, 1) && thisInstalment.Status != FeesEntityStatusEnum.Deleted)
                                {
                                    thisInstalment.Status = FeesEntityStatusEnum.Deleted;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
			// instalmentAmount becomes the sum already collected, and processedInstalments the
			// number of processed instalments. Both shrink what is spread: at the end,
			// calcluateInstalmentAmounts is called with totalAmount minus this sum.
			foreach (FeesInstalment fi in Instalments.Value)
			{
				if (fi.ProcessedDate != new DateTime(1,1,1))
				{
					instalmentAmount = instalmentAmount + fi.Amount;
					processedInstalments++;
				}
			}

			// The first non-deleted instalment after index 0 sets the normal share. If there is
			// none, firstValue stays 0 and the whole amount of instalment 0 is treated as extra.
			double firstValue = 0;
			for (int i = 1; i < this.Instalments.Value.Count; i++)
			{
				if (((FeesInstalment)Instalments.Value[i]).Status != FeesEntityStatusEnum.Deleted)
				{
					// This takes the amount of the first non-deleted instalment after instalment 0
					// as the reference for a normal instalment.
					firstValue = ((FeesInstalment)Instalments.Value[i]).Amount;
					break;
				}
			}
			//take the extra amount on the first unprocessed instalment out of the total
			if (this.Instalments.Value.Count > 1 && ((FeesInstalment)Instalments.Value[0]).ProcessedDate == new DateTime(1,1,1))
			{
				handlingChargeAmount = ((FeesInstalment)Instalments.Value[0]).Amount - firstValue;
				totalAmount.Value = totalAmount.Value - handlingChargeAmount;   
			}
			//loop through the unprocessed instalments to recalculate new values
			foreach (FeesInstalment fi in Instalments.Value)
			{
				if (fi.Status != FeesEntityStatusEnum.Deleted && fi.ProcessedDate == new DateTime(1,1,1))
				{
					// The test is on the processed amount, not the count, so processed instalments
					// worth 0 fall through to the plain division.
					if (instalmentAmount > 0)
					{
						// Divides what is left by the dates not yet processed. For example, (900 -
						// 300) / (3 - 1) gives 300. If every date is processed, this divides by
						// zero and gives Infinity or NaN.
						fi.Amount = (totalAmount.Value - instalmentAmount) / (scheduleDates.CollectionCount() - processedInstalments);
					}
					else
					{
						// With nothing collected yet, the total is shared over every schedule
						// date.
						fi.Amount = totalAmount.Value / scheduleDates.CollectionCount();
					}
				}
			}
			// Instalment 0 was given a normal share in the loop above, so adding the extra back
			// restores its earlier surplus and the original total.
			if (this.Instalments.Value.Count > 1 && ((FeesInstalment)Instalments.Value[0]).ProcessedDate == new DateTime(1,1,1))
			{
				//add the extra amount back onto the first instalment and the total
				((FeesInstalment)Instalments.Value[0]).Amount = ((FeesInstalment)Instalments.Value[0]).Amount + handlingChargeAmount;
				totalAmount.Value = totalAmount.Value + handlingChargeAmount;
			}

			//we need to reference a copy of the schedule dates without the deleted ones
			FeesScheduleCollectionDates copiedScheduleDates = new FeesScheduleCollectionDates();
			// Dates are again matched by position after dropping deleted ones. This needs at least
			// as many non-deleted dates as non-deleted instalments.
			foreach (FeesScheduleCollectionDate date in scheduleDates.Value)
			{
				if (date.Status != FeesEntityStatusEnum.Deleted)
				{copiedScheduleDates.Value.Add(date);}
			}
			int counter = 0;
			foreach (FeesInstalment fi in Instalments.Value)
			{
				if (fi.Status != FeesEntityStatusEnum.Deleted)
				{
					fi.CollectionDate = ((FeesScheduleCollectionDate)copiedScheduleDates.Value[counter]).StartDate;
									
					if (fi.Status != FeesEntityStatusEnum.New && fi.Status != FeesEntityStatusEnum.Deleted)
					{fi.Status = FeesEntityStatusEnum.Updated;}

					counter++;
				}

			}
			//make sure total instalments works out properly
			this.calcluateInstalmentAmounts(this.totalAmount.Value - instalmentAmount);
		}

		///<summary>
		/// Updates all instalments with new dates based on scheduleDates
		///</summary>
		public void UpdateDates(FeesScheduleCollectionDates scheduleDates)
		{
			//we need to reference a copy of the schedule dates without the deleted ones
			FeesScheduleCollectionDates copiedScheduleDates = new FeesScheduleCollectionDates();
			// Reassigns collection dates only; amounts are untouched. Deleted dates are dropped
			// first so that positions line up with the non-deleted instalments.
			foreach (FeesScheduleCollectionDate date in scheduleDates.Value)
			{
				if (date.Status != FeesEntityStatusEnum.Deleted)
				{copiedScheduleDates.Value.Add(date);}
			}
			int counter = 0;
			foreach (FeesInstalment fi in Instalments.Value)
			{
				if (fi.Status != FeesEntityStatusEnum.Deleted)
				{
					// Indexing assumes there are at least as many non-deleted dates as non-deleted
					// instalments.
					fi.CollectionDate = ((FeesScheduleCollectionDate)copiedScheduleDates.Value[counter]).StartDate;
									
					if (fi.Status != FeesEntityStatusEnum.New && fi.Status != FeesEntityStatusEnum.Deleted)
					{fi.Status = FeesEntityStatusEnum.Updated;}

					counter++;
				}

			}
		}
		///<summary>
		/// This method assigns the data from a copy to an existing object
		///</summary>
		public void Assign(FeesFinancialRelationship rel)
		{
			// Copies only the core amounts, names, ids and total. Status, handling charge,
			// references, schedule, posted and flags keep this object's values.
			this.InstalmentId = rel.InstalmentId;
			this.NextBillExtras = rel.NextBillExtras;
			this.NextBillFees = rel.NextBillFees;
			this.LastBillExtras = rel.LastBillExtras;
			this.LastBillFees = rel.LastBillFees;	
			this.OutstandingBalance = rel.OutstandingBalance;
			this.PayerName = rel.PayerName;
			this.PayerPayForLinkId = rel.PayerPayForLinkId;
			this.PupilName = rel.PupilName;
			this.TotalAmount = rel.TotalAmount;

			// The instalments and dates of rel are copied into new objects through their own
			// Assign methods, so later edits to rel do not reach these entries. They are appended,
			// so anything already in this object's collections stays.
			foreach (FeesInstalment fInstalment in rel.Instalments.Value)
			{
				FeesInstalment newInstalment = new FeesInstalment();
				newInstalment.Assign(fInstalment);
				this.Instalments.Add(newInstalment);
			}
			foreach (FeesScheduleCollectionDate fDate in rel.ScheduleDates.Value)
			{
				FeesScheduleCollectionDate newDates = new FeesScheduleCollectionDate();
				newDates.Assign(fDate);
				this.ScheduleDates.Add(newDates);
			}
		}

		///<summary>
		/// Method to build all instalment saveXML
		///</summary>
		///<param name="xmlDoc">The XML document holding all of the XML</param>
		public void BuildSaveXMLforInstalments(XmlDocument xmlDoc)
		{
			// The instalment collection writes its own rows into the XmlDocument; the
			// relationship's fields are not included.
			this.Instalments.GetSaveXMLForInstalments(xmlDoc);
		}

		///<summary>
		///Builds the saveXML for the instalments of the object
		///</summary>
		///<param name="xmlParameter">The parameter to append the saveXML to</param>
		public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
		{
			// Only the instalments are appended to xmlParameter; GenerateXML handles the
			// relationship's own row.
			this.Instalments.GetSaveXML(xmlParameter);
		}

		///<summary>
		/// Main method to build saveXML for an object
		///</summary>
		///<param name="xmlParameter">The parameter to append changes to</param>
		public void GenerateXML(DatabaseXMLParameter xmlParameter)
		{
			// The order here must match the order of GetSaveXMLColumnNames: link id, handling
			// charge, then the status as an integer.
			xmlParameter.AppendData(new object[] {this.PayerPayForLinkIdAttribute, this.HandlingChargeAmountAttribute, (int)this.Status});
		}

		///<summary>
		/// Returns the column names of the saveXML for an object
		///</summary>
		public static string[] GetSaveXMLColumnNames()
		{
			// The names line up by position with the values in GenerateXML, so adding a column
			// means changing both together.
			return new string[] {"payer_payfor_link_id", "handling_charge", "status"};
		}

		///<summary>
		/// Builds the payer saveXML for an object and returns its content
		///</summary>
		///<param name="xmlParameter">The parameter to append changes to</param>
		public string BuildPayerIdXML(DatabaseXMLParameter xmlParameter)
		{
			GenerateXML(xmlParameter);
			// The values are appended first so that XMLContent includes this object's row under
			// these column names.
			return xmlParameter.XMLContent(GetSaveXMLColumnNames());
		}

		///<summary>
		///Builds the payer saveXML for the instalments of the object
		///</summary>
		///<param name="xmlDoc">The XML document to save into</param>
		public void BuildPayerIdXMLForInstalments(XmlDocument xmlDoc)
		{
			GeneratePayerIdXMLForInstalments(xmlDoc);
		}

		///<summary>
		/// Main method to build saveXML for an object
		///</summary>
		///<param name="xmlDoc">The XmlDocument to append changes to</param>
		public void GeneratePayerIdXMLForInstalments(XmlDocument xmlDoc)
		{
			// Requires xmlDoc to already have a root element, because the row is appended to
			// DocumentElement.
			XmlElement payerIDNode = xmlDoc.CreateElement("row");
			xmlDoc.DocumentElement.AppendChild(payerIDNode);

			payerIDNode.SetAttribute("payer_payfor_link_id",this.PayerPayForLinkId.ToString());
			// InvariantCulture keeps a '.' decimal separator whatever the machine's locale, so the
			// database side reads the number the same way everywhere.
			payerIDNode.SetAttribute("handling_charge", this.HandlingChargeAmount.ToString(System.Globalization.CultureInfo.InvariantCulture));
			// The status is written as its integer value, the same form GenerateXML uses.
			payerIDNode.SetAttribute("status", Convert.ToInt32(Status).ToString());
		}

		///<summary>
		/// Clears the change flag on each attribute
		///</summary>
		public virtual void ClearChangeFlags()
		{
			// Clears the flags on both the entity's attributes and its instalments, so Changed
			// reports false until the next edit.
			AbstractAttribute.ClearChangeFlags(this);
			Instalments.ClearChangeFlags();
		}

		///<summary>
		/// Checks each attribute for validity
		///</summary>
		///<return>Whether this object is valid</return>
		public virtual Boolean Valid()
		{
			// Only this entity's attributes are checked; the instalments in the collection are not
			// validated here.
			return AbstractAttribute.Valid(this);
		}

		///<summary>
		///This method is used to check if there are any un-saved changes to this entity
		///</summary>
		///<return>True if there are un-saved changes</return>
		public virtual Boolean Changed()
		{
			// Either an edited attribute or a changed instalment collection counts as an unsaved
			// change.
			Boolean changed = AbstractAttribute.Changed(this);
			changed = changed || Instalments.Changed();
			return changed;
		}

		///<summary>
		/// This method resets all attributes to their values at the 
		/// point of the last save operation.
		///</summary>
		public virtual void UndoChanges()
		{
			// Only this entity's attributes are rolled back; instalment amounts and statuses set
			// by the calculation methods stay as they are.
			AbstractAttribute.UndoChanges(this);
		}
	}
}
