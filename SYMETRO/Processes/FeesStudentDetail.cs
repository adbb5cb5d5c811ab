/*
 * Loads, validates and saves a student's or applicant's fees and registration-deposit details,
 * running in one of three modes chosen from the current user's process access. The constructor
 * sets the mode; Populate then reads from the matching stored procedure into the shared
 * FeesStudentDetail entity and the process's own attributes. Save runs Valid first and then writes
 * everything in one stored-procedure call inside a database transaction. ClearChangeFlags, Changed
 * and Undo act on the same entity, the process attributes and the registration deposits, so that
 * edits made after a populate can be detected or rolled back.
 */
using System;
using System.Data;
using System.Xml;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;

namespace SYMETRO.Processes
{
	/// <summary>
	/// FeeStudentDetail Process.
	/// </summary>
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.IncludeInSDK)]
	public sealed class FeesStudentDetail : ProcessBase, IValidateable
	{

		/// <summary>
		/// Filled from a different result-set table depending on mode: table 7 in
		/// fees-and-registration mode, table 2 in registration-only mode.
		/// </summary>
		PersonSummary selectedApplicant = new PersonSummary();
		ApplicationIds applicationIds = new ApplicationIds();
		/// <summary>
		/// Its valid values come from regTypes, which is wired up on the first registration
		/// populate; the RegistrationTypes getter defaults it to the "ALL" item.
		/// </summary>
		EntityAttribute registrationTypes = new EntityAttribute( InformationDomainEnum.Constant );
		FeesRegistrationDeposits feesRegistrationDeposits = new FeesRegistrationDeposits();
		/// <summary>
		/// Replaced with a new collection on each registration populate, and read through
		/// getAssociatedContacts, so the contacts list always reflects the latest load.
		/// </summary>
		FeesPersons associatedContactsWithPerson = new FeesPersons();
		EntityAttribute associatedContactsForPerson = new EntityAttribute( InformationDomainEnum.Constant );
		public SYMETRO.Entities.FeesStudentDetail feesStudentDetail = new SYMETRO.Entities.FeesStudentDetail();
		public SYMETRO.Entities.FeesStudentDetail.StudentDetailProcessMode Mode = SYMETRO.Entities.FeesStudentDetail.StudentDetailProcessMode.NONE;
		public ValidationErrors validationErrors = new ValidationErrors();
		/// <summary>
		/// The four date range attributes are only given validation delegates outside
		/// registration-only mode, and fillDates sets their defaults after each fees populate.
		/// </summary>
		DateAttribute transactionFromDate = new DateAttribute(InformationDomainEnum.Constant);
		DateAttribute transactionToDate = new DateAttribute(InformationDomainEnum.Constant);
		DateAttribute billsFromDate = new DateAttribute(InformationDomainEnum.Constant);
		DateAttribute billsToDate = new DateAttribute(InformationDomainEnum.Constant);
		private const string FEES_PROCESS = "FeesDetailsView";
		private const string REG_PROCESS_VIEW = "FeesViewRegistrationDetails";
		private const string REG_PROCESS_EDIT = "FeesEditRegistrationDetails";
		private SYMETRO.Entities.ApplicationId applicationId;		
		private RegistrationFeesDepositTypes regTypes;
		private bool raAccessible_View;
		private bool raAccessible_Edit;
		private bool feesAccessible;
		private const string FEES_COMMUNICATION = "Regarding Fees Communication for ";
		public RegFeeDepositDefault RegFeeDepositDefault = new RegFeeDepositDefault();
		/// <summary>
		/// Refund type codes that bill lines are matched against when summing unposted refunds.
		/// </summary>
		private const string DEPOSITREFUND = "DEPREF";
        private const string ADVPAYREFUND = "ADVPAYREF";
		
		/// <summary>
		/// Registers the two fees-specific database exception types, the same two that Save catches
		/// and shows as warnings.
		/// </summary>
		static FeesStudentDetail() 
		{
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionDuplicateCheck));
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionSplitPercentageCheck));
		}

		/// <summary>
		/// Mode is known only after checkPermissions; the caches are loaded and the date validators
		/// hooked up only for modes that show data, and the validators are skipped in
		/// registration-only mode.
		/// </summary>
		public FeesStudentDetail() 
		{
			checkPermissions();
			if ( this.Mode != SYMETRO.Entities.FeesStudentDetail.StudentDetailProcessMode.NONE)
			{
				GroupCache.Populate();
				FeesCache.Populate();
				if (this.Mode != SYMETRO.Entities.FeesStudentDetail.StudentDetailProcessMode.RA_ONLY)
				{
					setDelegates();
				}
			}		
		}

		/// <summary>
		/// Maps access to the fees view and registration view/edit processes onto a mode, e.g. fees
		/// available with only edit access gives FEES_AND_RA, fees unavailable with view access
		/// gives RA_ONLY. With no access at all it throws ProcessUnavailableException, so a
		/// constructed instance always has a mode other than NONE unless Mode is later assigned.
		/// </summary>
		private void checkPermissions() 
		{
			this.feesAccessible = Cache.ProcessAvailable( FEES_PROCESS );
			this.raAccessible_View = Cache.ProcessAvailable( REG_PROCESS_VIEW );
			this.raAccessible_Edit = Cache.ProcessAvailable( REG_PROCESS_EDIT );
			bool raAccessible = false;
			// Registration access counts as granted if either the view or the edit process is
			// available.
			raAccessible = this.raAccessible_View || this.raAccessible_Edit;
			if (this.feesAccessible == true)
			{
				if ( raAccessible == true)
				{
					this.Mode = SYMETRO.Entities.FeesStudentDetail.StudentDetailProcessMode.FEES_AND_RA;
					return;
				}
			}

			if ( this.feesAccessible == true)
			{
				this.Mode = SYMETRO.Entities.FeesStudentDetail.StudentDetailProcessMode.FEES_ONLY;
				return;
			}
			if ( raAccessible == true)
			{
				this.Mode = SYMETRO.Entities.FeesStudentDetail.StudentDetailProcessMode.RA_ONLY;
				return;
			}
			throw new ProcessUnavailableException( this.GetType().Name );
		}

		/// <summary>
		/// True only when the registration edit process is available; view-only access leaves this
		/// false.
		/// </summary>
		public bool RA_Edittable
		{
			get
			{
				return this.raAccessible_Edit;
			}
		}

		public bool FEESAccessible
		{
			get
			{
				return this.feesAccessible;
			}
		}

		/// <summary>
		/// Sums the amounts of bill lines that are authorised, not yet posted (null post date) and
		/// of deposit refund type. For example, unposted authorised DEPREF lines of 100 and 50 plus
		/// a posted one of 30 give 150.
		/// </summary>
		public double GetDepRefundsOnCurrentBill()
		{
			double totalRefunds = 0;
			foreach (FeesApplyChargeBillLine feesBillLine in this.feesStudentDetail.FeesApplyChargeBillLines.Value)
			{
				if (feesBillLine.PostDateAttribute.IsNull && feesBillLine.Authorised  && feesBillLine.RefundType == DEPOSITREFUND)
				{
					totalRefunds = totalRefunds + feesBillLine.Amount ;
				}
			}
			return totalRefunds;
		}

        /// <summary>
        /// Same filter as GetDepRefundsOnCurrentBill but for advance payment refund lines.
        /// </summary>
        public double GetAdvPayRefundsOnCurrentBill()
        {
            double totalRefunds = 0;
            foreach (FeesApplyChargeBillLine feesBillLine in this.feesStudentDetail.FeesApplyChargeBillLines.Value)
            {
                if (feesBillLine.PostDateAttribute.IsNull && feesBillLine.Authorised && feesBillLine.RefundType == ADVPAYREFUND)
                {
                    totalRefunds = totalRefunds + feesBillLine.Amount;
                }
            }
            return totalRefunds;
        }
        /// <summary>
        /// Adds deposit refunds and advance payment refunds, each of which walks the bill lines
        /// separately.
        /// </summary>
        public double GetTotalRefundsOnCurrentBill()
        {
            return GetDepRefundsOnCurrentBill() + GetAdvPayRefundsOnCurrentBill();    
        }

		/// <summary>
		/// The from and to attributes of each range share one check, so changing either end
		/// re-tests the whole range.
		/// </summary>
		private void setDelegates() 
		{
			TransactionFromDateAttribute.ValidationDelegate = new Valid(validTransactionFromToDates);
			TransactionToDateAttribute.ValidationDelegate = new Valid(validTransactionFromToDates);
			BillsFromDateAttribute.ValidationDelegate = new Valid(validBillsFromToDates);
			BillsToDateAttribute.ValidationDelegate = new Valid(validBillsFromToDates);
		}
		/// <summary>
		/// Posts an error status message when the from date is after the to date, and only when
		/// both dates are set (DateTime.MinValue counts as unset).
		/// </summary>
		private bool validTransactionFromToDates() 
		{
			bool valid = true;
			if ( (TransactionFromDateAttribute.Value > TransactionToDateAttribute.Value)
				&& (TransactionFromDateAttribute.Value != DateTime.MinValue)
				&& (TransactionToDateAttribute.Value != DateTime.MinValue))
			{
				Cache.StatusMessage("From Date cannot be greater than To Date.", UserMessageEventEnum.Error);				
			}
			return valid;
		}
		/// <summary>
		/// Same range check as validTransactionFromToDates, applied to the bills date pair.
		/// </summary>
		private bool validBillsFromToDates() 
		{
			bool valid = true;
			if ( (BillsFromDateAttribute.Value > BillsToDateAttribute.Value)
				&& (BillsFromDateAttribute.Value != DateTime.MinValue)
				&& (BillsToDateAttribute.Value != DateTime.MinValue))
			{
				Cache.StatusMessage("From Date cannot be greater than To Date.", UserMessageEventEnum.Error);	
			}
			return valid;
		}
		/// <summary>
		/// Dispatches on Mode; with NONE nothing is loaded.
		/// </summary>
		public void Populate( IIDEntity iid )
		{			
			if (this.Mode == SYMETRO.Entities.FeesStudentDetail.StudentDetailProcessMode.FEES_ONLY)
			{
				populateFeesInformation(iid);
			}
			else if (this.Mode == SYMETRO.Entities.FeesStudentDetail.StudentDetailProcessMode.RA_ONLY)
			{
				populateRAInformation(iid);
			}
			else if (this.Mode == SYMETRO.Entities.FeesStudentDetail.StudentDetailProcessMode.FEES_AND_RA)
			{
				populateFeesRAInformation(iid);
			}
		}

		[DatabaseCommandAttribute("symetro.fees_pix_FeesStudentDetail_Registration_Populate")]
		private void populateFeesRAInformation( IIDEntity iid )
		{
			if ( iid != null  )
			{
				if ( iid.ID != 0 )
				{
					DataSet ds = GetDataSet(iid);
					// The entity is given the mode so it can read the fees part of the same data
					// set.
					this.feesStudentDetail.Populate(iid , ds, Mode );
					this.selectedApplicant.Populate( ds.Tables[7].Rows[0] );
					this.applicationIds.Populate( ds.Tables[ 5]);
					this.feesRegistrationDeposits.Populate( ds.Tables[6] );
									    				
					this.associatedContactsWithPerson = new FeesPersons();
					this.associatedContactsWithPerson.Populate(ds.Tables[8].Rows, ds.Tables[8].Columns);
					this.associatedContactsForPerson.ValidValuesDelegate = new AbstractCollectionReference( this.getAssociatedContacts );

					// Registration types are built only from the first populate on this instance;
					// later populates reuse them.
					if (this.regTypes == null)
					{
						this.regTypes = new RegistrationFeesDepositTypes( ds.Tables[9] );
						this.registrationTypes.ValidValuesDelegate = new AbstractCollectionReference( this.regTypes.GetTypesOfRegistration );				
					}
					fillDates();
				}
			}
			// Runs whether or not a student was loaded, so the defaults are always present.
			this.populateDefaultRegFeeDeposit();
			this.validationErrors.Clear();
			// Cleared last so that the values just loaded are not reported as user changes.
			this.ClearChangeFlags();
		}

		[DatabaseCommandAttribute( "symetro.Fees_pix_FeesStudentDetail_RegistrationDeposit_Populate" )]
		private void populateRAInformation ( IIDEntity iid )
		{
			if ( iid != null  )
			{
				if ( iid.ID != 0 )
				{
					DataSet ds = GetDataSet(iid);

					this.feesStudentDetail.FeesStudentSummary.Populate( ds.Tables[2].Rows[0] );
					this.selectedApplicant.Populate( ds.Tables[2].Rows[0] );
					this.applicationIds.Populate( ds.Tables[ 0]);
					this.feesRegistrationDeposits.Populate( ds.Tables[1] );
				
					this.associatedContactsWithPerson = new FeesPersons();
					this.associatedContactsWithPerson.Populate(ds.Tables[3].Rows, ds.Tables[3].Columns);
					this.associatedContactsForPerson.ValidValuesDelegate = new AbstractCollectionReference( this.getAssociatedContacts );

					if (this.regTypes == null)
					{
						this.regTypes = new RegistrationFeesDepositTypes( ds.Tables[4] );
						this.registrationTypes.ValidValuesDelegate = new AbstractCollectionReference( this.regTypes.GetTypesOfRegistration );				
					}
					// Communications are reset to an empty collection first, so a student with no
					// rows in table 5 does not keep the previous student's list.
					this.feesStudentDetail.LinkedCommunications = new CommunicationSummaries();
					if (ds.Tables[5] != null && ds.Tables[5].Rows.Count > 0)
					{
						this.feesStudentDetail.LinkedCommunications.Populate(ds.Tables[5]);
					}
					
					ClearChangeFlags();
				}
			}
			this.populateDefaultRegFeeDeposit();
		}

		/// <summary>
		/// Shared by the two registration populates; the person kind is sent as "A" for an
		/// Applicant instance and "S" for anything else.
		/// </summary>
		private DataSet GetDataSet( IIDEntity iid)
		{
			IDbCommand cmd = base.createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter( cmd , "@student_id", iid.ID);
			DatabaseCommandCreator.addCommandParameter( cmd, "@student_or_applicant", (iid is Applicant ? "A" : "S"));
			Database db = Cache.CurrentDatabase;
			return db.RetrieveDataSet(cmd);
		}

		[DatabaseCommandAttribute("symetro.fees_pix_FeesStudentDetail_Populate")]
		private void populateFeesInformation( IIDEntity iid )
		{
			if ( iid != null  )
			{
				if ( iid.ID != 0 )
				{
					IDbCommand cmd = base.createDatabaseCommandFromAttribute();
					cmd.CommandType = CommandType.StoredProcedure;
					DatabaseCommandCreator.addCommandParameter( cmd, "@student_id", iid.ID);
					
					Database db = Cache.CurrentDatabase;
					DataSet ds = db.RetrieveDataSet(cmd);

					this.feesStudentDetail.Populate(iid , ds, Mode );
					fillDates();
				}
			}			
			this.validationErrors.Clear();
			this.ClearChangeFlags();
		}

		[DatabaseCommandAttribute("symetro.fees_pix_Default_RegFee_Deposit_Populate")]
		private void populateDefaultRegFeeDeposit()
		{
			IDbCommand cmd = base.createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			Database db = Cache.CurrentDatabase;
			DataSet ds = db.RetrieveDataSet(cmd);
			this.RegFeeDepositDefault.Populate(ds.Tables[0].Rows[0]);
		}

		/// <summary>
		/// Builds a fresh collection on each call from the current contacts, acting as the
		/// valid-values source of the associated persons attribute.
		/// </summary>
		private AbstractCollection getAssociatedContacts()
		{
			AbstractCollection associatedContacts = new AbstractCollection();

			foreach( FeesPerson associatedContactWithPerson in this.associatedContactsWithPerson.Value )
			{
				associatedContacts.Add( associatedContactWithPerson );
			}

			return associatedContacts;
		}

		[DatabaseCommandAttribute( "symetro.fees_pix_FeesStudentDetail_Save" )]
		public bool Save() 
		{            
            bool valid = false;
			
			if (this.Valid() == false)
			{
				return valid;
			}

			using ( IDbCommand cmd = base.createDatabaseCommandFromAttribute() )
			{
				cmd.CommandType = CommandType.StoredProcedure;
				// The mode is sent as its integer value so the procedure can tell which parts of
				// the data to save.
				DatabaseCommandCreator.addCommandParameter( cmd, "@Mode", ((int)Mode));
				DatabaseCommandCreator.addCommandParameter( cmd, "@student_id", this.feesStudentDetail.FeesStudentSummary.PersonIDAttribute );
				DatabaseCommandCreator.addCommandParameter( cmd, "@pupil_ref", this.feesStudentDetail.FeesStudentSummary.PupilRefAttribute );
				DatabaseCommandCreator.addCommandParameter( cmd, "@family_income",this.feesStudentDetail.FeesStudentSummary.FamilyIncomeAttribute);
				DatabaseCommandCreator.addCommandParameter( cmd, "@fees_payer_student_link_xml", this.feesStudentDetail.FeesBillPayerStudents.GetSaveXMLContent() );
				DatabaseCommandCreator.addCommandParameter( cmd, "@direct_debits_xml", this.feesStudentDetail.Instalments.GetSaveXML() );
				// Deposits XML and cost group are only added when present; otherwise those
				// parameters are left out of the call.
				if (this.RegistrationDeposits != null)
				{
					DatabaseCommandCreator.addCommandParameter( cmd, "@Payments_XML", this.RegistrationDeposits.GetSaveXmlContent() );
				}
				if (this.feesStudentDetail.FeesStudentSummary.CostCode != null)
				{
					DatabaseCommandCreator.addCommandParameter( cmd, "@cost_group_id", this.feesStudentDetail.FeesStudentSummary.CostCodeAttribute.Value.ID );
				}
				DatabaseCommandCreator.addCommandParameter( cmd, "@userId", Cache.CurrentUser.UserID );
				// Only communications marked Deleted are sent, wrapped in a data root element.
				DatabaseCommandCreator.addCommandParameter( cmd, "@deleted_communications_xml", getDeletedCommunicationsXML());
				DatabaseCommandCreator.addCommandParameter( cmd, "@disputed_transactions_xml", this.feesStudentDetail.FeesTransactions.GetSaveXMLContent());
				DatabaseCommandCreator.addCommandParameter( cmd, "@bank_accounts_xml", this.feesStudentDetail.PayerBankAccounts.GetSaveXMLContent());
				DatabaseCommandCreator.addCommandParameter( cmd, "@SiblingXML", this.feesStudentDetail.Siblings.GetSaveXMLContent());
                try
                {
                    // Change flags are cleared and success reported only after Commit, so a failed
                    // execute leaves the edits marked as changed.
                    using (DatabaseTransaction trappedTransGroup = new DatabaseTransaction())
                    {
                        Cache.CurrentDatabase.ExecuteNoResult(cmd);
                        trappedTransGroup.Commit();

                        valid = true;
                        this.ClearChangeFlags();
                        // An empty information message replaces any earlier status text.
                        Cache.StatusMessage("", UserMessageEventEnum.Information);
                    }
                }
                catch (FeesDatabaseExceptionSplitPercentageCheck ex)
                {
                    Cache.StatusMessage(ex.Message, UserMessageEventEnum.Warning);
                    valid = false;
                }
                catch (FeesDatabaseExceptionDuplicateCheck ex)
                {
                    Cache.StatusMessage(ex.Message, UserMessageEventEnum.Warning);
                    valid = false;
                }
			}
			return valid;
		}

		/// <summary>
		/// Sets the from dates to the creation date of the current billing term from the fees
		/// cache, or to today when that term has no creation date. If no current term is set or no
		/// billing terms exist, today is used and an error message is shown. The to dates are
		/// always today.
		/// </summary>
		private void fillDates()
		{
			if (!SYMETRO.Entities.FeesCache.ParameterSetting.CurrentTermAttribute.IsNull)
			{
				if (SYMETRO.Entities.FeesCache.ParametersBillingTerms.Count  > 0)
				{
					// The current term code is looked up in the billing terms; a code not found
					// there is not handled separately before DateCreatedAttribute is read.
					FeesBillingTerm defaultBillingTerm = (FeesBillingTerm)SYMETRO.Entities.FeesCache.ParametersBillingTerms.ItemByCode(SYMETRO.Entities.FeesCache.ParameterSetting.CurrentTermAttribute.Value);
					if ( !(defaultBillingTerm.DateCreatedAttribute.IsNull))
					{
						TransactionFromDateAttribute.Value = defaultBillingTerm.DateCreated;
						BillsFromDateAttribute.Value = defaultBillingTerm.DateCreated;
					}
					else
					{
						TransactionFromDateAttribute.Value = DateTime.Today;
						BillsFromDateAttribute.Value = DateTime.Today;
					}
				}
				else
				{
					TransactionFromDateAttribute.Value = DateTime.Today;
					BillsFromDateAttribute.Value = DateTime.Today;
					Cache.StatusMessage("Default billing term not available.", UserMessageEventEnum.Error);
				}
			}
			else
			{
				TransactionFromDateAttribute.Value = DateTime.Today;
				BillsFromDateAttribute.Value = DateTime.Today;
				Cache.StatusMessage("Default billing term not available.", UserMessageEventEnum.Error);
			}
		
			TransactionToDateAttribute.Value = DateTime.Today;
			BillsToDateAttribute.Value = DateTime.Today;
		}

		[DatabaseCommandAttribute("symetro.fees_pix_GetStudentSiblingsFromFamilyLinks")]
		public void populateDefaultSiblings() 
		{		
			IDbCommand cmd = base.createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter( cmd, "@from_payer", "0");
			DatabaseCommandCreator.addCommandParameter( cmd, "@Person_id", this.feesStudentDetail.FeesStudentSummary.ID);
			Database db = Cache.CurrentDatabase;
			DataSet ds = db.RetrieveDataSet(cmd);
			this.feesStudentDetail.Siblings.Populate(ds.Tables[0], this.feesStudentDetail.FeesStudentSummary.ID, true);
		}
		[DatabaseCommandAttribute("symetro.fees_pix_EditStudentInformation_GetStudentSiblings")]
		public void populateSiblings( FeesSibling sibling) 
		{			
			IDbCommand cmd = base.createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			string personIdXml = "<row person_id='" + sibling.SiblingPerson.ID.ToString() + "'/>"; 
			DatabaseCommandCreator.addCommandParameter (cmd, "@Person_id_xml", personIdXml );
			DatabaseCommandCreator.addCommandParameter (cmd, "@forSDCalculation", "0" );
			Database db = Cache.CurrentDatabase;
			DataSet ds = db.RetrieveDataSet(cmd);
			this.feesStudentDetail.Siblings.Populate(ds.Tables[0],true);
		}
		[DatabaseCommandAttribute("symetro.fees_pix_GetStudentSiblingsForDeletion")]
		public DataTable deleteSiblings ( FeesSibling sibling )
		{
			IDbCommand cmd = base.createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter (cmd, "@Person_id", sibling.SiblingPerson.ID );
			DatabaseCommandCreator.addCommandParameter (cmd, "@Main_person_id", sibling.MainPersonId );
			Database db = Cache.CurrentDatabase;
			DataSet ds = db.RetrieveDataSet(cmd);
			return ds.Tables[0];
		}
		/// <summary>
		/// Starts by clearing earlier errors. Outside registration-only mode the fees entity is
		/// checked first and its errors copied; outside fees-only mode the process's own attributes
		/// are checked. In FEES_AND_RA both run, and a fees failure returns before the attributes
		/// are checked. Mode NONE returns false.
		/// </summary>
		public bool Valid() 
		{
			this.validationErrors.Clear();
			bool valid = false;
			if (this.Mode != SYMETRO.Entities.FeesStudentDetail.StudentDetailProcessMode.NONE)
			{
				if (this.Mode != SYMETRO.Entities.FeesStudentDetail.StudentDetailProcessMode.RA_ONLY)
				{
					valid = this.feesStudentDetail.Valid();
					if ( valid == false )
					{
						validationErrors.Add( feesStudentDetail.Errors );
						valid = false;
						return valid;
					}
				}
				if (this.Mode != SYMETRO.Entities.FeesStudentDetail.StudentDetailProcessMode.FEES_ONLY)
				{
					valid = AbstractAttribute.Valid(this,this.validationErrors);
					// Failure is decided by the collected error count rather than only by the
					// returned flag.
					if ( this.validationErrors.Count > 0 )
					{
						valid = false;
						return valid;
					}
				}
			}
			return valid;
		}

		/// <summary>
		/// Clears the process attributes, the entity and the deposits together so that Changed
		/// reports false right after a populate or save.
		/// </summary>
		public void ClearChangeFlags() 
		{
			AbstractAttribute.ClearChangeFlags(this);
			this.feesStudentDetail.ClearChangeFlags();
			if (this.RegistrationDeposits != null)
			{
				this.RegistrationDeposits.ClearChangeFlag();
			}
		}
		/// <summary>
		/// Checks the entity, then its instalments, and asks the deposits only when neither of
		/// those has changed.
		/// </summary>
		public bool Changed() 
		{
			bool changed;
			changed = this.feesStudentDetail.Changed();
			changed = changed || this.feesStudentDetail.Instalments.Changed();
			if (changed == false)
			{
				if (this.RegistrationDeposits != null)
				{
					changed = this.RegistrationDeposits.Changed();
				}
			}
			return changed;
		}
		/// <summary>
		/// Rolls back the entity, then the process's own attributes, then the deposits.
		/// </summary>
		public void Undo() 
		{
			this.feesStudentDetail.UndoChanges();
			AbstractAttribute.UndoChanges(this);
			if (this.RegistrationDeposits != null)
			{
				this.RegistrationDeposits.UndoChanges();
			}
		}

		public SYMETRO.Entities.ApplicationId ApplicationID
		{
			get
			{
				return this.applicationId;
			}
			set
			{
				this.applicationId = value;
			}
		}
		public PersonSummary SelectedApplicant
		{
			get
			{
				return this.selectedApplicant;
			}
			set
			{
				this.selectedApplicant = value;
			}
		}			

		public ApplicationIds ApplicationIds
		{
			get
			{
				return this.applicationIds;
			}
		}

		/// <summary>
		/// On first read after registration types are loaded, an unset value is defaulted to the
		/// "ALL" item; before then it is returned unset.
		/// </summary>
		public EntityAttribute RegistrationTypes
		{
			get
			{
				if (this.registrationTypes.Value == null)
				{
					if (this.regTypes != null)
					{
						this.registrationTypes.Value = this.regTypes.ItemByCode("ALL");
					}
				}
				return this.registrationTypes;
			}
		}
		public EntityAttribute AssociatedPersonsAttribute
		{
			get
			{
				return this.associatedContactsForPerson;
			}
		}

		public FeesRegistrationDeposits RegistrationDeposits
		{
			get
			{
				return this.feesRegistrationDeposits;
			}
		}
		public DateAttribute TransactionFromDateAttribute
		{
			get
			{
                return this.transactionFromDate;
			}
			set
			{
				this.transactionFromDate = value;
			}
		}
		public DateAttribute TransactionToDateAttribute
		{
			get
			{
				return this.transactionToDate;
			}
			set
			{
				this.transactionToDate = value;
			}
		}
		public DateAttribute BillsFromDateAttribute
		{
			get
			{
				return this.billsFromDate;
			}
			set
			{
				this.billsFromDate = value;
			}
		}
		public DateAttribute BillsToDateAttribute
		{
			get
			{
				return this.billsToDate;
			}
			set
			{
				this.billsToDate = value;
			}
		}
		/// <summary>
		/// Builds a new communication linked to the current student, noted as a fees communication
		/// with the student's legal full name and listing the student as its subject. A null
		/// communicatee leaves that field as the new communication set it.
		/// </summary>
		public SYMETRO.Entities.Admissions.Communication CreateCommunication (CommunicationPerson communicatee)
		{
			SYMETRO.Entities.Admissions.Communication communication = new SYMETRO.Entities.Admissions.Communication();
			if ( communicatee != null)
			{
				communication.Communicatee = communicatee;
			}
			communication.LinkedEntities.Add(this.feesStudentDetail.ToCommunicationLinkedEntity());
			communication.Notes = FEES_COMMUNICATION + this.feesStudentDetail.FeesStudentSummary.LegalFullName;
			communication.About.Add(new CommunicationPerson(this.feesStudentDetail.FeesStudentSummary));
			return communication;
		}			

		/// <summary>
		/// Yields a data root holding the XML of each deleted linked communication; with none
		/// deleted it is just the empty data element.
		/// </summary>
		private string getDeletedCommunicationsXML()
		{			
			SYMETROXmlDocument xmlDocument = new SYMETROXmlDocument();
			XmlNode xmlDataNode = xmlDocument.CreateElement("data");
			xmlDocument.AppendChild(xmlDataNode);
			
            foreach (CommunicationSummary communicationSummary in this.feesStudentDetail.LinkedCommunications)
			{
				if ( communicationSummary.State == enumEntityState.Deleted )
				{
					xmlDocument.DocumentElement.AppendChild(communicationSummary.GenerateXml(xmlDocument));
				}
			}
	
			return xmlDocument.OuterXml;
		}
	}
}
