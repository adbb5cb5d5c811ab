/*
 * Holds a person's dinner-money account: opening and current balances, plus collections of
 * payments and additional transactions, all loaded from one five-table data set. Populate checks
 * the set's shape and links each transaction table to its line table. It then fills both
 * collections, makes their non-boolean attributes read-only, binds the balances and passes the
 * single basic-details row to the person base. Valid, Changed, ClearChangeFlags and UndoChanges
 * each cover the base, both collections and this object's own attributes, so the record is edited
 * as one unit.
 */
using System;
using System.Data;
using SYMETRO.Entities;
using SCD = System.Collections.Specialized;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// The debugger view shows both balances and how many payments and additional transactions are
	/// held.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("PersonID={personID}, OpeningBalance={openingBalance}, CurrentBalance={currentBalance}, Payments={payments.Value.Count}, AdditionalTransactions={additionalTransactions.Value.Count}")] 
	public abstract class AbstractFinancial: PersonSummary, IValidateable
	{
		/// <summary>
		/// Indexes of the tables within the populating data set
		/// </summary>
		private const int TABLE_BASIC_DETAILS = 0;
		/// <summary>
		/// The data set must hold its tables in this order: basic details, payments, payment lines,
		/// additional transactions, additional transaction lines. TABLE_COUNT is matched exactly,
		/// so an extra or missing table is rejected.
		/// </summary>
		private const int TABLE_PAYMENTS = 1;
		private const int TABLE_PAYMENTS_TRANSACTION_LINES = 2;
		private const int TABLE_ADDITIONAL_TRANSACTIONS = 3;
		private const int TABLE_ADDITIONAL_TRANSACTION_LINES = 4;
		private const int TABLE_COUNT = 5;

		protected readonly Payments payments = new Payments();
		protected readonly AdditionalTransactions additionalTransactions = new AdditionalTransactions();
		/// <summary>
		/// Balances accept values from -999999.99 to 999999.99, with two decimal places.
		/// </summary>
		protected readonly DoubleAttribute openingBalance = new DoubleAttribute(-999999.99, 999999.99, 2, InformationDomainEnum.ApproximateCatering);
		protected readonly DoubleAttribute currentBalance = new DoubleAttribute(-999999.99, 999999.99, 2, InformationDomainEnum.ApproximateCatering);

		public ValidationErrors ValidationErrors = new ValidationErrors();


		/// <summary>
		/// Initializes a new instance of the AbstractFinancial class.
		/// </summary>
		protected AbstractFinancial(InformationDomainEnum domain)
		{
			setInformationDomain(domain);
			openingBalance.ReadOnly = true;
			currentBalance.ReadOnly = true;
			
		}

		#region Attributes


		public DoubleAttribute OpeningBalanceAttribute
		{
			get	{	return openingBalance;	}
		}
		public DoubleAttribute CurrentBalanceAttribute
		{
			get	{	return currentBalance;	}
		}
		#endregion

		public Payments Payments
		{
			get	{	return  payments;	}
		}
		public AdditionalTransactions AdditionalTransactions
		{
			get	{	return  additionalTransactions;	}
		}
		public double OpeningBalance
		{
			get	{	return openingBalance.Value;	}
			set	{	openingBalance.Value = value;	}
		}
		public double CurrentBalance
		{
			get	{	return currentBalance.Value;	}
			set	{	currentBalance.Value = value;	}
		}

		public DiscriminatorEnum Discriminator
		{
			get 
			{
				// The kind of person is read from the forename's information domain, which the
				// constructor sets. For example, StaffRecord gives Employee, while
				// PersonFinancial's PersonalRecord falls to Unknown.
				switch (forename.InformationDomain)
				{
					case InformationDomainEnum.StudentRecordAll:
						return DiscriminatorEnum.Student;

					case InformationDomainEnum.StaffRecord:
						return DiscriminatorEnum.Employee;

					default:
						return DiscriminatorEnum.Unknown;
				}
			}
		}
			

		/// <summary>
		/// Populate object's attributes from a dataset
		/// </summary>
		/// <param name="dataSet">dataset hopefully containing suitable values</param>
		public void Populate(DataSet dataSet)
		{
            if (dataSet == null)
            {
                throw new ArgumentNullException("dataSet");
            }
			if (dataSet.Tables.Count != TABLE_COUNT)
			{
				throw new ArgumentException(string.Format("Table count should be {0} (not {1}) within set", TABLE_COUNT, dataSet.Tables.Count), "dataSet");
			}
			// Exactly one basic-details row is required, because the balances and the person
			// fields are all read from row 0.
			if (dataSet.Tables[TABLE_BASIC_DETAILS].Rows.Count != 1)
			{
				throw new ArgumentException(string.Format("Row count should be {0} (not {1}) within table #{2} for set", 1, dataSet.Tables[TABLE_BASIC_DETAILS].Rows.Count, TABLE_BASIC_DETAILS), "dataSet");
			}

			const string PAYMENT_TRANS_RELATION_NAME = "Payment2TransactionLines";
			// Each relation joins a transaction table to its lines on financial_transaction_id, so
			// the collections can reach child rows. Relations.Add rejects a duplicate relation
			// name, so the data set must not already hold these relations.
			DataRelation paymentTransactionRelation = new DataRelation(PAYMENT_TRANS_RELATION_NAME, 
				dataSet.Tables[TABLE_PAYMENTS].Columns["financial_transaction_id"],
				dataSet.Tables[TABLE_PAYMENTS_TRANSACTION_LINES].Columns["financial_transaction_id"]);
			dataSet.Relations.Add(paymentTransactionRelation);

			const string ADDITIONAL_TRANS_RELATION_NAME = "AdditionalTransaction2TransactionLines";
			DataRelation additionalTransactionRelation = new DataRelation(ADDITIONAL_TRANS_RELATION_NAME, 
				dataSet.Tables[TABLE_ADDITIONAL_TRANSACTIONS].Columns["financial_transaction_id"],
				dataSet.Tables[TABLE_ADDITIONAL_TRANSACTION_LINES].Columns["financial_transaction_id"]);
			dataSet.Relations.Add(additionalTransactionRelation);

			// Each collection is filled first and its items made read-only afterwards, so the
			// flags apply to the newly loaded entries.
			payments.Populate(dataSet.Tables[TABLE_PAYMENTS], paymentTransactionRelation);
			foreach (Payment payment in payments.Value)
			{
				makeAttributesReadOnly(new AttributesCollection(payment));
			}

			additionalTransactions.Populate(dataSet.Tables[TABLE_ADDITIONAL_TRANSACTIONS], additionalTransactionRelation);
			foreach (AdditionalTransaction additionalTransaction in additionalTransactions.Value)
			{
				makeAttributesReadOnly(new AttributesCollection(additionalTransaction));
			}

			// The balances come from the opening_balance and current_balance columns of the
			// basic-details row, the same row the base then reads person fields from.
			SqlBinding.BindAttribute(dataSet.Tables[TABLE_BASIC_DETAILS].Rows[0], "opening_balance", openingBalance);
			SqlBinding.BindAttribute(dataSet.Tables[TABLE_BASIC_DETAILS].Rows[0], "current_balance", currentBalance);
			base.Populate(dataSet.Tables[TABLE_BASIC_DETAILS].Rows[0]);
		}
		private void makeAttributesReadOnly(AttributesCollection attributes)
		{
			foreach (AbstractAttribute attribute in attributes)
			{
				// Boolean attributes stay writable on loaded payments and transactions, while
				// every other attribute becomes read-only.
				if (! (attribute is BoolAttribute))
				{
					attribute.ReadOnly = true;
				}
			}
		}

		protected void setInformationDomain(InformationDomainEnum domain)
		{
			personID.InformationDomain = domain;
			surname.InformationDomain = domain;
			forename.InformationDomain = domain;
			middleName.InformationDomain = domain;
			chosenName.InformationDomain = domain;
			legalSurname.InformationDomain = domain;
			title.InformationDomain = domain;
			gender.InformationDomain = domain;
			role.InformationDomain = domain;
		}
		/// <summary>
		/// The parameterless override has no body. Information domains are set through the overload
		/// above, which the constructor calls with its argument.
		/// </summary>
		protected override void setInformationDomain()
		{
		}
		/// <summary>
		/// Errors are rebuilt on every call. Only the first error of each failing collection is
		/// copied, and then this object's own attribute errors are appended.
		/// </summary>
		public override bool Valid()
		{
			ValidationErrors.Clear();
			if (! payments.Valid())
			{
				ValidationErrors.Add(payments.ValidationErrors[0]);
			}
			if (! additionalTransactions.Valid())
			{
				ValidationErrors.Add(additionalTransactions.ValidationErrors[0]);
			}
			AbstractAttribute.Valid(this, ValidationErrors);
			return ValidationErrors.Count == 0;
		}



		public override bool Changed()
		{			
			// The checks short-circuit, so later parts are examined only when no earlier part
			// reports a change.
			return base.Changed() ||payments.Changed() ||additionalTransactions.Changed() || AbstractAttribute.Changed(this);
		}

		public override void ClearChangeFlags()
		{
			base.ClearChangeFlags();
			payments.ClearChangeFlag();
			additionalTransactions.ClearChangeFlag();
			AbstractAttribute.ClearChangeFlags(this);
		}

		public override void UndoChanges()
		{
			base.UndoChanges();
			payments.UndoChanges();
			additionalTransactions.UndoChanges();
			AbstractAttribute.UndoChanges(this);
		}
	}
}
