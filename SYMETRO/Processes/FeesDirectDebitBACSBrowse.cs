/*
 * Lists direct-debit payment schedules for one processing date and payment type. Populate runs a
 * stored procedure with both values and replaces PaymentSchedules with a collection built from the
 * first result table. Valid checks the two inputs separately and records a message for each one
 * that fails.
 */
namespace SYMETRO.Processes
{
	using System;
	using System.Data;
	using System.Runtime.CompilerServices;
	using SYMETRO.Entities;
	
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.MicrosoftC_Sharp_Browse)]
	public sealed class FeesDirectDebitBACSBrowse : ProcessBase
	{        
        #region Constants and Fields

        /// <summary>
        /// Replaced by a new collection on every Populate, so results never build up across calls.
        /// </summary>
        private FeesDirectDebitPaymentSchedules paymentSchedules = new FeesDirectDebitPaymentSchedules();

        private ValidationErrors errors = new ValidationErrors();

        private DateAttribute processingDate = new DateAttribute(
            Cache.DBMinDate, 
            Cache.DBMaxDate, 
            InformationDomainEnum.Unknown);
        
        /// <summary>
        /// Payment type chosen from FeesCache.GetDirectDebitPaymentTypes. It is read through
        /// PaymentType and set only through PaymentTypeAttribute.
        /// </summary>
        private EntityAttribute paymentType = new EntityAttribute(
            InformationDomainEnum.Unknown, 
            new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetDirectDebitPaymentTypes));

        #endregion

        #region Public properties

		/// <summary>
		/// Gets or sets PaymentSchedules
		/// </summary>
		public FeesDirectDebitPaymentSchedules PaymentSchedules
		{
			get { return this.paymentSchedules; }
			set { this.paymentSchedules = value; }
		}
		
		/// <summary>
		/// Gets Errors
		/// </summary>
		public ValidationErrors Errors
		{
			get { return this.errors; }
		}

		/// <summary>
		/// Gets or sets ProcessingDate
		/// </summary>
		public DateTime ProcessingDate
		{
			get { return this.processingDate.Value; }
			set { this.processingDate.Value = value; }
		}

		/// <summary>
		/// Gets PaymentType
		/// </summary>
		public FeesPaymentType PaymentType
		{
            get { return this.paymentType.Value as FeesPaymentType; }
		}

		/// <summary>
		/// Gets ProcessingDateAttribute
		/// </summary>
		public DateAttribute ProcessingDateAttribute
		{
			get { return this.processingDate; }
		}

		/// <summary>
		/// Gets PaymentTypeAttribute
		/// </summary>
		public EntityAttribute PaymentTypeAttribute
		{
			get { return this.paymentType; }
		}

        #endregion
		/// <summary>
		/// Both inputs are marked required, so their own Valid calls fail while they are unset.
		/// </summary>
		public FeesDirectDebitBACSBrowse()
		{
			LookupCache.Populate();
			FeesCache.Populate();
			processingDate.Required = true;
			paymentType.Required = true;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandCreator.DatabaseCommand("symetro.Fees_pix_FeesDirectDebitBACSBrowse_Populate")]
		public void Populate()
		{
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;

            // Both values are read straight from the attributes, and Valid reports when either is
            // missing.
            DatabaseCommandCreator.addCommandParameter(command, "@processingDate", this.ProcessingDateAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(command, "@paymentTypeId", this.paymentType.Value.ID);

            Database database = Cache.CurrentDatabase;
            DataSet dataSetReceiptNumber = database.RetrieveDataSet(command);
            // An empty first table leaves an empty schedule collection, not the previous results.
            this.paymentSchedules = new FeesDirectDebitPaymentSchedules();

            if (dataSetReceiptNumber.Tables[0].Rows.Count > 0)
            {
                this.paymentSchedules.Populate(dataSetReceiptNumber.Tables[0]);
            }
            
		}

        public bool Valid()
        {
            bool isValid = true;

            // Both checks run even when the first fails, so the caller gets both messages at once.
            this.errors.Clear();

            if (this.paymentType.Valid().Equals(false))
            {
                this.Errors.Add(new ValidationError(
                    "Payment Type is required",
                    "",
                    this));

                isValid = false;
            }

            if (this.processingDate.Valid().Equals(false))
            {
                this.Errors.Add(new ValidationError(
                    Cache.UserInterfaceLabel(this.processingDate.Description) + " is required",
                    "",
                    this));

                isValid = false;
            }

            return isValid;
        }
	}
}
