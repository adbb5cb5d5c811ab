/*
 * Maintains a surcharge (interest) batch. It loads a batch into ApplyCharge through a stored
 * procedure, searches chargeable payers into Payers, builds one charge line per selected payer
 * from the current entry header, and saves the batch back inside a database transaction.
 * currentEntryHeader is a SurchargeEntry rebuilt from ApplyCharge.BatchId whenever the batch or
 * enter-by changes, and its amount validator is reattached each time. The usual order is AddNew or
 * Load, then GetPayers, then ApplyCharges (which checks the header first), then Save. The
 * masterSequence and sequence counters number generated lines across calls for the life of the
 * instance.
 */
using System;
using System.Data;
using System.Collections;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;
namespace SYMETRO.Processes 
{	
	[ThirdPartyPublicationAttribute( ThirdPartyPublicationAttribute.enumType.EXCLUDE )]
	public sealed class MaintainSurcharge : AbstractProcess
	{
        /// <summary>
        /// Indexes of the result tables from the payer search in GetPayers, in the order the
        /// procedure returns them: payer rows, their financial relationships, then balances.
        /// </summary>
        private const int PAYERDATA = 0;
        private const int FINANCIALRELATIONSHIPS = 1;
        private const int BALANCES = 2;
        private const int CHARGESTABLE = 2;

        /// <summary>
        /// The batch being edited. Load and AddNew replace it with a new instance, and so does Save
        /// when its result has no tables, so callers should re-read this field rather than keep the
        /// old reference.
        /// </summary>
        public FeesApplyCharge ApplyCharge;

        /// <summary>
        /// Lookup attributes bound to cached lists of charge codes and batch enter-by options; each
        /// Value holds the selected item.
        /// </summary>
        private EntityAttribute chargeCodeLookup = new EntityAttribute(InformationDomainEnum.DATABASE, new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetChargeCodes));
        private EntityAttribute currentEnterBy = new EntityAttribute(InformationDomainEnum.DATABASE, new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetBatchEnterBysNew));
        /// <summary>
        /// Created once and exposed read-only through CurrentBillLines; nothing in this class
        /// replaces it.
        /// </summary>
        private FeesApplyChargeBillLines currentBillLines = new FeesApplyChargeBillLines(InformationDomainEnum.DATABASE);
        /// <summary>
        /// Replaced wholesale by setCurrentEntryHeader, so the instance behind CurrentEntryHeader
        /// changes after Load, Save, AddNew or setting CurrentEnterBy.
        /// </summary>
        private SurchargeEntry currentEntryHeader = new SurchargeEntry();

        private FeesStudentSummarys studentSummarys = new FeesStudentSummarys();
		private BillPayerSummarys payers = new BillPayerSummarys();

        /// <summary>
        /// Receives a copy of the header through Assign each time the header is rebuilt.
        /// </summary>
        public ChargeCode SelectedChargeCode = new ChargeCode();
        /// <summary>
        /// Filled by CheckCurrentEntryHeaderValidity; any entry makes Valid return false until
        /// Load, Save, AddNew or the next check clears it.
        /// </summary>
        public ValidationErrors validationErrors = new ValidationErrors();

        /// <summary>
        /// Search filters for GetPayers: text lengths limited to 0–20 and 0–60, and a balance
        /// limited to ±9,999,999.99 with two decimals.
        /// </summary>
        public StringAttribute PayerRefAttribute = new StringAttribute(0, 20, InformationDomainEnum.DATABASE);
        public StringAttribute SurnameAttribute = new StringAttribute(0, 60, InformationDomainEnum.DATABASE);
        public StringAttribute ForenameAttribute = new StringAttribute(0, 60, InformationDomainEnum.DATABASE);
        public DoubleAttribute BalanceAttribute = new DoubleAttribute(-9999999.99, 9999999.99, 2, InformationDomainEnum.DATABASE);

        /// <summary>
        /// Setting the enter-by also rebuilds the entry header from the current batch id, so values
        /// typed into the previous header are dropped.
        /// </summary>
        public FeesBatchEnterBy CurrentEnterBy
		{
			get 
			{
				return currentEnterBy.Value as FeesBatchEnterBy;
			}
			set 
			{
				currentEnterBy.Value = value;
				setCurrentEntryHeader();
			}
		}

		public SurchargeEntry CurrentEntryHeader
		{
			get { return currentEntryHeader; }
		}

        public FeesApplyChargeBillLines CurrentBillLines
        {
            get { return currentBillLines; }
        }

        public FeesStudentSummarys StudentSummarys
        {
            get { return studentSummarys; }
            set { studentSummarys = value; }
        }

		/// <summary>
		/// GetPayers replaces this collection on every search, so earlier results are discarded.
		/// </summary>
		public BillPayerSummarys Payers
		{
			get { return payers; }
			set { payers = value; }
		}

		public EntityAttribute CurrentEnterByAttribute
		{
			get { return currentEnterBy; }
		}

		public EntityAttribute ChargeCodeLooupAttribute
		{
			get { return chargeCodeLookup; }
		}

		/// <summary>
		/// Populates the shared caches first because the lookup attributes, AddNew and Save read
		/// from FeesCache. The blank names and zero balance give GetPayers defined values to append
		/// the wildcard to.
		/// </summary>
		public MaintainSurcharge()
		{
            FeesCache.Populate();
            GroupCache.Populate();
            LookupCache.Populate();
            PersonCache.Populate();
            ApplyCharge = new FeesApplyCharge();
            SurnameAttribute.Value = "";
            ForenameAttribute.Value = "";
            BalanceAttribute.Value = 0.0;
			setDelegates();
		}

        /// <summary>
        /// The delegate belongs to the header instance, so this must run again whenever
        /// currentEntryHeader is replaced; setCurrentEntryHeader does that.
        /// </summary>
        public void setDelegates()
        {
            CurrentEntryHeader.StandardAmountAttribute.ValidationDelegate = new Valid(validateAmount);
        }

        /// <summary>
        /// Accepts 0 to 100 inclusive. For example, 100.0 passes, while 100.01 or -0.5 fail and set
        /// the failure text on the attribute.
        /// </summary>
        private bool validateAmount()
        {
            bool isValid = true;
            if (currentEntryHeader.StandardAmountAttribute.Value < 0.0 || currentEntryHeader.StandardAmountAttribute.Value > 100.0)
            {
                CurrentEntryHeader.StandardAmountAttribute.ValidationFailureDescription = "interest must be between 0 and 100 % ";
                isValid = false;
            }
            return isValid;
        }

		/// <summary>
		/// Replaces ApplyCharge. If given a non-null entity with a non-zero ID, it runs the load
		/// procedure with that ID as the batch id, and success is true only if at least one table
		/// comes back. Whatever the outcome, the header is rebuilt. Change flags and validation
		/// errors are then cleared so the loaded state counts as unchanged.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		[DatabaseCommandAttribute( "symetro.fees_pix_FeesApplyChargeDetail_Load" )]
        public bool Load(IIDEntity iidentity)
		{
            bool success = false;
            ApplyCharge = new FeesApplyCharge();
            if (iidentity != null)
            {
                // An ID of 0 is treated like no batch: ApplyCharge stays new and empty and false
                // is returned.
                if (iidentity.ID != 0)
                {
                    int chargeBatchID = iidentity.ID;

                    IDbCommand databaseCommand = createDatabaseCommandFromAttribute();
                    databaseCommand.CommandType = CommandType.StoredProcedure;
                    addCommandParameter(databaseCommand, "@chargebillbatchid", chargeBatchID);
                    DataSet ds = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(databaseCommand);
                    if (ds.Tables.Count > 0)
                    {
                        ApplyCharge.Populate(ds);
                        success = true;
                    }
                }
            }
            // Rebuilding the header blanks it, which is why the interest code is copied back in
            // from the loaded lines just below.
            setCurrentEntryHeader();
            if (ApplyCharge.StudentChargeSummarys != null && ApplyCharge.StudentChargeSummarys.Count>0)
            {
                ChargeCode chrg = new ChargeCode();
                //grab interest code
                foreach (ChargeSummary item in ApplyCharge.StudentChargeSummarys)
                {
                    // Takes the first line whose charge code uses calculation method IN; the break
                    // means later IN lines do not override it.
                    if (item.ChargeCode != null && item.ChargeCode.CalculationMethodAttribute.Value.Code == "IN")
                    {                    
                        CurrentEntryHeader.Assign(item.ChargeCode);
                        chargeCodeLookup.Value = item.ChargeCode;
                        break;
                    }
                }
             }
            ApplyCharge.ClearChangeFlags();
            currentEntryHeader.ClearChangeFlags();
            validationErrors.Clear();
            return success;
		}

        /// <summary>
        /// Sends the charge-processing code, the batch XML, its lines' XML and the current user to
        /// the save procedure. When tables come back, they are reloaded and the header is restored
        /// as in Load. The two caught exception types become warning messages and a false result;
        /// other exceptions propagate to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.fees_pix_FeesMaintainSurcharge_Save")]
        public bool Save(System.Data.DataSet dsForReport)
        {
            bool success = false;
            IDbCommand databaseCommand = createDatabaseCommandFromAttribute();
            databaseCommand.CommandType = CommandType.StoredProcedure;
            string chargeProcessing = "";
            // Falls back to an empty string when the fees parameters have no charge-processing
            // code.
            if (SYMETRO.Entities.FeesCache.ParameterCharging.ChargeProcessingAttribute.IsNull == false)
            {
                if (SYMETRO.Entities.FeesCache.ParameterCharging.ChargeProcessingAttribute.IsNull == false && SYMETRO.Entities.FeesCache.ParameterCharging.ChargeProcessing.CodeAttribute.IsNull == false)
                {
                    chargeProcessing = SYMETRO.Entities.FeesCache.ParameterCharging.ChargeProcessing.CodeAttribute.Value.ToString();
                }
            }
            addCommandParameter(databaseCommand, "@chargeprocessing", chargeProcessing);
            addCommandParameter(databaseCommand, "@chargeBatch_xml", ApplyCharge.BuildApplyChargeSaveXML());
            addCommandParameter(databaseCommand, "@chargeBatchEntrys_xml", ApplyCharge.StudentChargeSummarys.GetLinesSaveXMLContent(true));
            addCommandParameter(databaseCommand, "@user_id", Cache.CurrentUser.UserID);

            Database currentDatabase = SYMETRO.Entities.Cache.CurrentDatabase;
            DataSet ds;
            try
            {
                using (DatabaseTransaction transaction = new DatabaseTransaction())
                {
                    ds = currentDatabase.RetrieveDataSet(databaseCommand);
                    // Commit follows the call directly, before the result is examined, so whatever
                    // the procedure did is committed even when it returns no tables.
                    transaction.Commit();

                    if (ds.Tables.Count > 0)
                    {
                        ApplyCharge.Populate(ds);
                        setCurrentEntryHeader();
                        if (ApplyCharge.StudentChargeSummarys != null && ApplyCharge.StudentChargeSummarys.Count > 0)
                        {
                            ChargeCode chrg = new ChargeCode();
                            //grab interest code
                            foreach (ChargeSummary item in ApplyCharge.StudentChargeSummarys)
                            {
                                if (item.ChargeCode != null && item.ChargeCode.CalculationMethodAttribute.Value.Code == "IN")
                                {                                    
                                    CurrentEntryHeader.Assign(item.ChargeCode);
                                    chargeCodeLookup.Value = item.ChargeCode;
                                    break;
                                }
                            }
                        }
                        ApplyCharge.ClearChangeFlags();
                        validationErrors.Clear();
                        success = true;
                    }
                    else
                    {
                        // An empty result resets ApplyCharge to a new batch and leaves success
                        // false.
                        ApplyCharge = new FeesApplyCharge();
                        ApplyCharge.ClearChangeFlags();
                    }
                }
            }
            catch (FeesEmptyBatchException ex)
            {
                // Returning here skips the flag clearing below, so the batch stays marked as
                // changed after a warned failure.
                Cache.StatusMessage(ex.Message, UserMessageEventEnum.WARNING);
                return false;
            }
            catch (FeesDatabaseExceptionSettingsMissing ex)
            {
                Cache.StatusMessage(ex.Message, UserMessageEventEnum.WARNING);
                return false;
            }
            // Reached on both the success path and the empty-result path.
            ApplyCharge.ClearChangeFlags();
            CurrentEntryHeader.ClearChangeFlags();
            return success;
        }

        /// <summary>
        /// Starts a fresh batch in CREATED status with the first enter-by option selected. It sets
        /// currentEnterBy.Value directly rather than through CurrentEnterBy, then rebuilds the
        /// header once itself.
        /// </summary>
        public void AddNew()
        {
            setDelegates();
            ApplyCharge = new FeesApplyCharge();
            ApplyCharge.BatchStatusAttribute.Value = SYMETRO.Entities.FeesCache.BatchStatuss.ItemByCode("CREATED");
            currentEnterBy.Value = SYMETRO.Entities.FeesCache.BatchEnterBysNew.ItemByIndex(0);

            setCurrentEntryHeader();
            validationErrors.Clear();
            ApplyCharge.ClearChangeFlags();
        }

        /// <summary>
        /// Copies newCharge onto originalCharge via CloneTo, so the line object already held in the
        /// batch takes the new values.
        /// </summary>
        public void AmmendCharge(StudentChargeSummary selectedPerson, ChargeSummary originalCharge, ChargeSummary newCharge)
		{
			newCharge.CloneTo(originalCharge);
		}

		/// <summary>
		/// Builds a new blank header tied to the batch id, reattaches the amount validator and
		/// copies the header into SelectedChargeCode. Earlier header values are lost.
		/// </summary>
		private void setCurrentEntryHeader()
        {
            currentEntryHeader = new SurchargeEntry(ApplyCharge.BatchId);
            setDelegates();
            SelectedChargeCode.Assign(currentEntryHeader);
        }

		/// <summary>
		/// Removes the line from the batch's in-memory list, which Save later serialises.
		/// </summary>
		public void DeleteChargeBatchEntry(StudentChargeSummary studentchargeSummary)
		{
			ApplyCharge.StudentChargeSummarys.Remove(studentchargeSummary);
		}

		/// <summary>
		/// Any error left by the last header check makes the result false without consulting
		/// ApplyCharge; otherwise the batch's own validation decides.
		/// </summary>
		public bool Valid()
		{
            bool returnValue = false;
            if (validationErrors.Count > 0)
            {
                returnValue = false;
                return returnValue;
            }
			returnValue = ApplyCharge.Valid();
			return returnValue;
		}

        /// <summary>
        /// Lists surcharge charge codes from the fees cache; the _byInterim variant below filters
        /// by the interim flag.
        /// </summary>
        public System.Collections.CollectionBase SurchargeCodes()
        {
            return Entities.FeesCache.GetChargeCodesSurcharge().GetList();
        }

        public System.Collections.CollectionBase SurchargeCodes_byInterim(bool interim)
        {
            return Entities.FeesCache.GetChargeCodesSurcharge_byInterim(interim).GetList();
        }

        public void ClearChangeFlags()
        {
            ApplyCharge.ClearChangeFlags();
        }

		/// <summary>
		/// Reports a change when the batch or any line's charges are flagged changed; the header's
		/// own flags are not consulted.
		/// </summary>
		public bool Changed()
		{
			bool returnValue = false;
            if (ApplyCharge == null)
            {
                returnValue = false;
            }
            returnValue = returnValue || ApplyCharge.Changed();

            foreach (SYMETRO.Entities.StudentChargeSummary summary in ApplyCharge.StudentChargeSummarys)
			{
				returnValue = returnValue || summary.Charges.Changed();
			}
			return returnValue;
		}

		/// <summary>
		/// Reloads the batch by its own id and discards unsaved edits; a batch with ID 0 reloads as
		/// an empty new batch.
		/// </summary>
		public void UndoChanges()
		{
			Load(ApplyCharge);
		}

        /// <summary>
        /// Checks the header in a fixed order and stops at the first failure, recording one error
        /// and, except for the date-order check, a warning status message. The order is: balance
        /// filter, charge code set and non-zero, description non-blank, charge, from and to dates
        /// present, amount present, to-date not before from-date unless the interest type is FR,
        /// then the code not on hold. Example: a code with a spaces-only description fails with
        /// "Charge Description is required".
        /// </summary>
        public bool CheckCurrentEntryHeaderValidity()
        {
            bool valid = true;
            validationErrors.Clear();

            if (BalanceAttribute.IsNull)
            {
                valid = false;
                const string text = "Balance amount is required";
                validationErrors.Add(new ValidationError(text, string.Empty, null));
                SYMETRO.Entities.Cache.StatusMessage(text, UserMessageEventEnum.WARNING);
                return valid;
            }


            if (currentEntryHeader.ChargeCodeIDAttribute.IsNull)
            {
                valid = false;
                const string text = "Charge Code is required";
                validationErrors.Add(new ValidationError(text, string.Empty, null));
                SYMETRO.Entities.Cache.StatusMessage(text, UserMessageEventEnum.WARNING);
                return valid;
            }
            if (currentEntryHeader.ChargeCodeID == 0)
            {
                valid = false;
                const string text = "Charge Code is required";
                validationErrors.Add(new ValidationError(text, string.Empty, null));
                SYMETRO.Entities.Cache.StatusMessage(text, UserMessageEventEnum.WARNING);
                return valid;
            }
            if (currentEntryHeader.DescriptionAttribute.IsNull)
            {
                valid = false;
                const string text = "Charge Description is required";
                validationErrors.Add(new ValidationError(text, string.Empty, null));
                SYMETRO.Entities.Cache.StatusMessage(text, UserMessageEventEnum.WARNING);
                return valid;
            }
            // Trim catches a description made only of spaces, which the IsNull check above lets
            // through.
            if (currentEntryHeader.Description.Trim().Length == 0)
            {
                valid = false;
                const string text = "Charge Description is required";
                validationErrors.Add(new ValidationError(text, string.Empty, null));
                SYMETRO.Entities.Cache.StatusMessage(text, UserMessageEventEnum.WARNING);
                return valid;
            }
            if (currentEntryHeader.ChargeDateAttribute.IsNull)
            {
                valid = false;
                const string text = "Charge Date is required";
                validationErrors.Add(new ValidationError(text, string.Empty, null));
                SYMETRO.Entities.Cache.StatusMessage(text, UserMessageEventEnum.WARNING);
                return valid;
            }
            if (currentEntryHeader.DateFromAttribute.IsNull)
            {
                valid = false;
                const string text = "From Date is required";
                validationErrors.Add(new ValidationError(text, string.Empty, null));
                SYMETRO.Entities.Cache.StatusMessage(text, UserMessageEventEnum.WARNING);
                return valid;
            }
            if (currentEntryHeader.DateToAttribute.IsNull)
            {
                valid = false;
                const string text = "To Date is required";
                validationErrors.Add(new ValidationError(text, string.Empty, null));
                SYMETRO.Entities.Cache.StatusMessage(text, UserMessageEventEnum.WARNING);
                return valid;
            }
            if (currentEntryHeader.StandardAmountAttribute.IsNull)
            {
                valid = false;
                const string text = "Amount is required";
                validationErrors.Add(new ValidationError(text, string.Empty, null));
                SYMETRO.Entities.Cache.StatusMessage(text, UserMessageEventEnum.WARNING);
                return valid;
            }
            // For FR, GetPayers uses the from-date as both ends of the range, so the order check
            // is skipped. Equal dates pass because only To < From fails.
            if (currentEntryHeader.InterestTypeAttribute.Value.Code != "FR")
            {
                if (currentEntryHeader.DateTo < currentEntryHeader.DateFrom)
                {
                    valid = false;
                    // Unlike the other checks, this failure posts no status message.
                    string text = Cache.UserInterfaceLabel(currentEntryHeader.DateToAttribute.Description) + " must be after " + Cache.UserInterfaceLabel(currentEntryHeader.DateFromAttribute.Description);
                    validationErrors.Add(new ValidationError(text, string.Empty, null));
                    return valid;
                }
            }
            if (currentEntryHeader.OnHold)
            {
                valid = false;
                const string text = "The Charge Code currently selected is on hold";
                validationErrors.Add(new ValidationError(text, string.Empty, null));
                SYMETRO.Entities.Cache.StatusMessage(text, UserMessageEventEnum.WARNING);
                return valid;
            }
            return valid;
        }

        /// <summary>
        /// Appends Cache.WildcardAny to each text filter and passes it through ReplaceWildcards. It
        /// then sends the date range, the balance filter and the charge type to the search
        /// procedure. Relationships and balances from the second and third tables are attached to
        /// the payers from the first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.fees_pix_get_surcharge_payers")]
        public void GetPayers()
        {
            string payerRef = this.PayerRefAttribute.Value + SYMETRO.Entities.Cache.WildcardAny;
            string surname = this.SurnameAttribute.Value + SYMETRO.Entities.Cache.WildcardAny;
            string forename = this.ForenameAttribute.Value + SYMETRO.Entities.Cache.WildcardAny;
            IDbCommand databaseCommand = createDatabaseCommandFromAttribute();
            databaseCommand.CommandType = CommandType.StoredProcedure;
            addCommandParameter(databaseCommand, "@payer_Ref", this.ReplaceWildcards(payerRef));
            addCommandParameter(databaseCommand, "@surname", this.ReplaceWildcards(surname));
            addCommandParameter(databaseCommand, "@forename", this.ReplaceWildcards(forename));
            addCommandParameter(databaseCommand, "@start_date", this.CurrentEntryHeader.DateFrom);
            // For FR, the range collapses to the from-date on both ends.
            addCommandParameter(databaseCommand, "@end_date", currentEntryHeader.InterestTypeAttribute.Value.Code == "FR" ? this.CurrentEntryHeader.DateFrom : this.CurrentEntryHeader.DateTo);
            addCommandParameter(databaseCommand, "@balance", this.BalanceAttribute);
            addCommandParameter(databaseCommand, "@ChargeType", this.CurrentEntryHeader.Type.CodeAttribute.Value);
            DataSet surchargePayersDataset = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(databaseCommand, false);
            this.Payers = new BillPayerSummarys();
            this.Payers.Populate(surchargePayersDataset.Tables[PAYERDATA]);

            FinancialRelationshipSummarys financialRelationships = new FinancialRelationshipSummarys();
            financialRelationships.Populate(surchargePayersDataset.Tables[FINANCIALRELATIONSHIPS]);
            this.Payers.AssignRelationships(financialRelationships);

            Balances selectedBalances = new Balances(surchargePayersDataset.Tables[BALANCES]);
            this.Payers.AssignBalances(selectedBalances);
        }

        /// <summary>
        /// Overload for callers with no chosen relationship.
        /// </summary>
        public bool ApplyCharges(BillPayerSummarys selectedChargeablePeople)
        {
            return ApplyCharges(selectedChargeablePeople, null);
        }

        /// <summary>
        /// implied we want at least one.
        /// </summary>
        public bool BatchContainsZeroChargeAmount()
        {
            // True when at least one live charge has a zero amount.
            return CheckForZeroAmount() > 0;
        }

        /// <summary>
        /// Counts charges across all lines whose amount is exactly 0.0, skipping those in DELETE
        /// status. createChargeforPayer produces a zero when the interest fails the minimum test,
        /// so two payers below the minimum give 2.
        /// </summary>
        public int CheckForZeroAmount()
        {
            int returnValue = 0;
            foreach (StudentChargeSummary summary in ApplyCharge.StudentChargeSummarys)
            {
                foreach (ChargeSummary chargeSummary in summary.Charges)
                {
                    if (chargeSummary.Status != (int)ChargeStatus.DELETE && chargeSummary.Amount == 0.0)
                    {
                        returnValue = returnValue + 1;
                    }
                }                
            }

            return returnValue;
        }

        /// <summary>
        /// If the header check fails, nothing is added and false is returned. Otherwise each
        /// selected payer gets one appended line and the result is true, even for an empty
        /// selection. Applying twice to the same payer adds two lines.
        /// </summary>
        public bool ApplyCharges(BillPayerSummarys selectedPeople, FinancialRelationshipSummary selectedRelationship)
        {
            bool success = false;
            if (CheckCurrentEntryHeaderValidity())
            {
                success = true;
                foreach (BillPayerSummary personToCharge in selectedPeople.Value)
                {
                    generateBillLine(personToCharge, selectedRelationship, CurrentEntryHeader);
                }
            }
            return success;
        }

        /// <summary>
        /// Builds one NEW charge for a payer from the header. Payer details come from the payer's
        /// first financial relationship, so the payer must have at least one. Balances.GetInterest
        /// turns the rate into an amount, which is then kept or zeroed by the minimum test.
        /// </summary>
        private ChargeSummary createChargeforPayer(BillPayerSummary payer, SurchargeEntry chargeToApply, ChargeCode subCode)
        {
            FinancialRelationshipSummary relationship = payer.FinancialRelationships[0];

            ChargeSummary charge = new ChargeSummary(ApplyCharge.BatchId, chargeToApply);

            charge.ChargeCode.Assign(subCode);
            charge.Interim = subCode.Interim;
            
            charge.Payer.PayerPayForLinkIDAttribute.Value = relationship.PayerPayForLinkIDAttribute.Value;

            charge.Payer.PayerRefAttribute.Value = relationship.PayerRefAttribute.Value;
            charge.Payer.PupilRef = relationship.PupilRef;
            charge.Payer.PayerNameAttribute.Value = relationship.PayerNameAttribute.Value;
            charge.Payer.ChargeablePersonNameAttribute.Value = relationship.ChargeablePersonNameAttribute.Value;
            charge.Payer.PercentageFeesAttribute.Value = relationship.PercentageFeesAttribute.Value;
            charge.Payer.PercentageExtraAttribute.Value = relationship.PercentageExtraAttribute.Value;
            charge.Payer.ChargeSummarys.Assign(relationship.ChargeSummarys);
      
            double standardAmount = 0.00;

            // The cast requires the interest type value to be a FeesChargeCalculationMethod.
            if (((FeesChargeCalculationMethod) chargeToApply.InterestTypeAttribute.Value).CodeAttribute.Value == "FR")
            {
                standardAmount = chargeToApply.StandardAmount;
            }
            else
            {
                // For non-FR types the rate is divided by 365 to give a daily rate; for example,
                // 7.3 becomes 0.02.
                standardAmount = chargeToApply.StandardAmount / 365.0;
            }
            
            double amountToApply = payer.Balances.GetInterest(standardAmount, chargeToApply.InterestTypeAttribute.Value as FeesChargeCalculationMethod, chargeToApply);

            double amountForCalculation = 0.0;
            if (chargeToApply.Type.CodeAttribute.Value == "FEE"
                || chargeToApply.Type.CodeAttribute.Value == "EXTRA")
            {
                // IF the fee or extra charge is greater than the minimum interest charge then include it
                if (amountToApply > chargeToApply.MinimumInterestAttribute.Value)
                {
                    amountForCalculation = amountToApply;
                }
            }
            else
            {
                // If the seting is EWCA and the charge is less than the minimum charge then include it.
                if (amountToApply < Math.Abs(chargeToApply.MinimumInterestAttribute.Value) * -1.0)
                {
                    amountForCalculation = amountToApply;
                }                
            }
            
            charge.Amount = amountForCalculation;            

            // The charge's master number is the negative value set by its generateBillLine call,
            // while sequence rises across calls: the first payer gets -1/1, the second -2/2.
            charge.MaterSequenceNo = masterSequence;
            charge.SequenceNo = ++sequence;
            charge.NoOfPeriods = this.CurrentEntryHeader.NoOfPeriods;
            charge.Status = (int)ChargeStatus.NEW;

            return charge;
        }

        /// <summary>
        /// Counters that only move in one direction; this class never resets them, not even in Load
        /// or AddNew.
        /// </summary>
        int masterSequence = 0;
        int sequence = 0;

        /// <summary>
        /// Copies the header into a fresh SurchargeEntry for each payer via Assign, then sets
        /// interest type, minimum and charge date explicitly. The single charge produced seeds a
        /// StudentChargeSummary, every relationship of the payer is added as a pupil, and the line
        /// is appended to the batch.
        /// </summary>
        private void generateBillLine(BillPayerSummary personToCharge, FinancialRelationshipSummary selectedRelationship, SurchargeEntry chargeToApplyParam)
        {
            masterSequence--;
            SurchargeEntry chargeToApply = new SurchargeEntry();
            chargeToApply.Assign(chargeToApplyParam);
            chargeToApply.InterestTypeAttribute.Value = chargeToApplyParam.InterestTypeAttribute.Value;
            chargeToApply.MinimumInterestAttribute.Value = chargeToApplyParam.MinimumInterestAttribute.Value;

            // Interim is copied only when set, so a false InterimCharge leaves whatever Assign
            // produced.
            if (chargeToApplyParam.InterimCharge)
            {
                chargeToApply.Interim = chargeToApplyParam.InterimCharge;
            }

            chargeToApply.ChargeDateAttribute.Value = chargeToApplyParam.ChargeDateAttribute.Value;

            ChargeSummarys chargeSummarys = new ChargeSummarys();
            // The entry is passed as both the charge and the code source, so the charge's code and
            // interim flag come from this header copy.
            chargeSummarys.Add(createChargeforPayer(personToCharge, chargeToApply, chargeToApply));
            StudentChargeSummary studentSummary = new StudentChargeSummary(chargeSummarys[0]);
            studentSummary.Populate(chargeSummarys);

            foreach (FinancialRelationshipSummary relationship in personToCharge.FinancialRelationships)
                studentSummary.Pupils.Add(relationship);
            ApplyCharge.StudentChargeSummarys.Add(studentSummary);
        }

        /// <summary>
        /// Returns a new line bound to the current batch id and header; this method does not add it
        /// to the batch.
        /// </summary>
        public FeesApplyChargeBillLine GetNewChargeBatchEntry()
        {
            return new FeesApplyChargeBillLine(ApplyCharge.BatchId, currentEntryHeader);
        }
    }
}
