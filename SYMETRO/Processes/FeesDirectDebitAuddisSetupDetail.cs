/*
 * Records the chosen AUDDIS code against a selection of payers for one payment type. Populate
 * loads the payment type from the first payer's default. Save validates the form and sends the
 * code, payment type and payer XML to a stored procedure inside a transaction. It keeps the
 * returned tables in InvalidPayers and then empties the selection.
 */
namespace SYMETRO.Processes
{
	using System;
	using System.Data;
	using System.Runtime.CompilerServices;
	using SYMETRO.Entities;

	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.MicrosoftC_Sharp_Browse)]
	public sealed class FeesDirectDebitAuddisSetupDetail : ProcessBase
	{       
        #region Constants and Fields

        private FeesPaymentType paymentType = new FeesPaymentType();

        private FeesBillPayerSummarys payers = new FeesBillPayerSummarys();

        /// <summary>
        /// Replaced by the result of each Save, and the returned tables are exposed to the caller
        /// unchanged.
        /// </summary>
        private DataSet invalidPayers = new DataSet();

        private EntityAttribute auddisCode = new EntityAttribute(
            InformationDomainEnum.Unknown, 
            new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetDirectDebitAuddisCodes));

        #endregion
        #region Public properties

		/// <summary>
		/// Gets or sets PaymentType
		/// </summary>
		public FeesPaymentType PaymentType
		{
			get { return this.paymentType; }
			set { this.paymentType = value; }
		}

		/// <summary>
		/// Gets or sets Payers
		/// </summary>
		public FeesBillPayerSummarys Payers
		{
			get { return this.payers; }
			set { this.payers = value; }
		}

		/// <summary>
		/// Gets InvalidPayers
		/// </summary>
		public DataSet InvalidPayers
		{
			get { return this.invalidPayers; }
		}

		/// <summary>
		/// Gets or sets AuddisCode
		/// </summary>
		public FeesDirectDebitAuddisCode AuddisCode
		{
            get { return this.auddisCode.Value as FeesDirectDebitAuddisCode; }
			set { this.auddisCode.Value = value; }
		}

		/// <summary>
		/// Gets AuddisCodeAttribute
		/// </summary>
		public EntityAttribute AuddisCodeAttribute
		{
			get { return this.auddisCode; }
		}

        #endregion

		/// <summary>
		/// Caches are filled first so the AUDDIS code list can resolve. Only the code is marked
		/// required.
		/// </summary>
		public FeesDirectDebitAuddisSetupDetail()
		{
			GroupCache.Populate();
			LookupCache.Populate();
			FeesCache.Populate();
			paymentType.descriptionAttribute.ReadOnly = true;
			auddisCode.Required = true;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandCreator.DatabaseCommand("symetro.Fees_pix_FeesDirectDebitAuddisSetupDetail_Populate")]
		public void Populate()
		{
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;

            int paymentTypeId = 0;

            // The query always runs: with no payers the ID stays 0, and the procedure is asked for
            // payment type 0.
            if (this.Payers.Value.Count > 0)
            {
                FeesBillPayerSummary firstPayer = this.Payers.Value[0] as FeesBillPayerSummary;
                paymentTypeId = firstPayer.DefaultPaymentTypeAttribute.Value.ID;
            }

            DatabaseCommandCreator.addCommandParameter(command, "@paymentTypeId", paymentTypeId);

            Database database = Cache.CurrentDatabase;
            DataSet dataSetReceiptNumber = database.RetrieveDataSet(command);

            // An empty first table leaves paymentType unchanged, but the change flags are still
            // cleared.
            if (dataSetReceiptNumber.Tables[0].Rows.Count > 0)
            {
                this.paymentType.Populate(dataSetReceiptNumber.Tables[0].Rows[0]);
            }

			ClearChangeFlags(); 
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandCreator.DatabaseCommand("symetro.Fees_pix_FeesDirectDebitAuddisSetupDetail_Save")]
		public bool Save()
		{
            bool isOk = false;
			if (Valid().Equals(false))
			{
				return isOk;
			}

            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;

            DatabaseCommandCreator.addCommandParameter(command, "@auddisCodeId", this.AuddisCodeAttribute.Value.ID);
            DatabaseCommandCreator.addCommandParameter(command, "@paymentTypeId", this.paymentType.ID);
            DatabaseCommandCreator.addCommandParameter(command, "@payer_XML", this.payers.GetSaveXMLContent());

            // New Connection, Begin Transaction
            using (DatabaseTransaction transation = new DatabaseTransaction())
            {
                // Commit directly follows the retrieval. If the query throws, Commit is skipped
                // and the exception leaves the using block, which disposes the transaction.
                Database database = Cache.CurrentDatabase;
                invalidPayers = database.RetrieveDataSet(command);

                transation.Commit();
                // After a committed save the payer selection is emptied and the change flags are
                // cleared.
                this.payers = new FeesBillPayerSummarys();
                this.ClearChangeFlags();
                isOk = true;
            }

            return isOk;
		}

		/// <summary>
		/// Valid
		/// </summary>
		public bool Valid()
		{
            // Only attribute validation runs here, and no error list is kept.
            bool bIsValid = false;
            bIsValid = AbstractAttribute.Valid(this);

			return bIsValid;
		}
		
		public void ClearChangeFlags()
		{                               
			AbstractAttribute.ClearChangeFlags(this);
		}

		public bool Changed()
		{         
			return AbstractAttribute.Changed(this);
		}
	}

    
}
