using System;
using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Published)]
	public sealed class EditSuspense : AbstractProcess
	{
		/// <summary>
		/// This runs once, before the first instance or static member is used, so both exception
		/// types are in the registered list before any Load or Update runs.
		/// </summary>
		static EditSuspense()
		{
			// Register exceptions
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseSuspenseUpdateException));
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseBusinessRuleException));
		}

		/// <summary>
		/// This holds only the message of the last DatabaseBusinessRuleException. Other failures do
		/// not change it.
		/// </summary>
		private String errorMessgage = "";
		private static readonly String NO_CHANGE_ERROR_MESSAGE = "There are no changes to save";

		private B2BEmployee b2bInEmployee;

		private B2BEmployee cacheB2BInEmployeeComments;

		/// <summary>
		/// Each unmatched/new pair stays null until the caller sets it. They are cleared again
		/// after Load, Clear and a successful Update, so a pairing is sent at most once.
		/// </summary>
		private IntegerAttribute unmatchedB2BContractID = new IntegerAttribute(InformationDomainEnum.idUnknown);
		private IntegerAttribute newContractID = new IntegerAttribute(InformationDomainEnum.idUnknown);
		private IntegerAttribute unmatchedB2BAbsenceID = new IntegerAttribute(InformationDomainEnum.idUnknown);
		private IntegerAttribute newAbsenceID = new IntegerAttribute(InformationDomainEnum.idUnknown);
		private IntegerAttribute unmatchedB2BQualificationID = new IntegerAttribute(InformationDomainEnum.idUnknown);
		private IntegerAttribute newQualificationID = new IntegerAttribute(InformationDomainEnum.idUnknown);

		/// <summary>
		/// These states are written by the XML builders while they run, and read afterwards in
		/// Update.
		/// </summary>
		private int contractState;
		private int scaleState;
		private int roleState;
		private int allowanceState;
		private int suspensionState;
		private int absenceState;
		private int qualificationstate;
		
		/// <summary>
		/// Dates are accepted only between 1900-01-01 and DateTime.MaxValue.
		/// </summary>
		private DateAttribute empEndDate = new DateAttribute(new DateTime(1900,1,1), System.DateTime.MaxValue, InformationDomainEnum.idUnknown);

		/// <summary>	Default constructor for the EditSuspense process class. </summary>
		public EditSuspense()
		{
			// Populate the person cache
			// The cache is used for loading the supporting information provided by the person entity
			PersonCache.Populate();
			// Populate the P7 B2B employee cache
			// The cache is used for loading the supporting information provided by the p7 employee entity
			P7B2BEmployeeCache.Populate();

			// Initialise the unmated and brought in records attributes to be null
			unmatchedB2BContractID.IsNull = true;
			// The new IDs are nulled with the unmatched IDs, because Update sends each pair
			// together.
			newContractID.IsNull = true;
			unmatchedB2BAbsenceID.IsNull = true;
			newAbsenceID.IsNull = true;
			unmatchedB2BQualificationID.IsNull = true;
			newQualificationID.IsNull = true;
		}

		/// <summary>	Clears the stored b2b employee. </summary>
		public void Clear()
		{
			// After Clear, Update and UpdateDateOfLeaving need a new Load before use, because both
			// dereference b2bInEmployee.
			b2bInEmployee = null;
			cacheB2BInEmployeeComments = null;

			// Initialise the unmated and brought in records attributes to be null
			unmatchedB2BContractID.IsNull = true;
			newContractID.IsNull = true;
			unmatchedB2BAbsenceID.IsNull = true;
			newAbsenceID.IsNull = true;
			unmatchedB2BQualificationID.IsNull = true;
			newQualificationID.IsNull = true;
		}

		/// <value>	Gets the b2b employee. </value>
		public B2BEmployee B2BInEmployee
		{
			get { return b2bInEmployee;}
		}

		/// <value>	Gets or sets the error message of the last business rule failure. </value>
		public string ErrorMessage
		{
			// ErrorMessage is filled by Update and can also be set by the caller.
			get { return errorMessgage; }
			set { errorMessgage = value; }
		}

		/// <value>	Sets the unmatched b2b contract identifier. </value>
		public int UnmatchedB2BContractID
		{
			set { unmatchedB2BContractID.Value = value; }
		}

		/// <value>	Sets the brought in contract identifier. </value>
		public int NewContractID
		{
			set { newContractID.Value = value; }
		}

		/// <value>	Sets the unmatched b2b absence identifier. </value>
		public int UnmatchedB2BAbsenceID
		{
			set { unmatchedB2BAbsenceID.Value = value; }
		}

		/// <value>	Sets the brought in absence identifier. </value>
		public int NewAbsenceID
		{
			set { newAbsenceID.Value = value; }
		}

		/// <value>	Sets the unmatched b2b qualification identifier. </value>
		public int UnmatchedB2BQualificationID
		{
			set { unmatchedB2BQualificationID.Value = value; }
		}

		/// <value>	Sets the brought in qualification identifier. </value>
		public int NewQualificationID
		{
			set { newQualificationID.Value = value; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandCreator.DatabaseCommandAttribute("symetro.per_pix_EditSuspense_Load")]
		/// <summary>	Load the process with the data for the supplied person. </summary>
		/// <param name="personID">	The P7 numeric person identifier representing the employee. </param>
		public void Load(int personID)
		{
			// The stored procedure name comes from the DatabaseCommandAttribute on this method.
			// The NoInlining attribute keeps the method's own frame, so that attribute can be
			// found.
			IDbCommand DBCommandWrapper = createDatabaseCommandFromAttribute();
			DBCommandWrapper.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@person_id", personID);

			DataSet results = Cache.CurrentDatabase.RetrieveDataSet(DBCommandWrapper);

			// Deal with "comment in process" requirement
			if (b2bInEmployee != null && cacheB2BInEmployeeComments != null && b2bInEmployee.BasePerson.P7Id == personID)
			{
				cacheComment();
				b2bInEmployee = new B2BEmployee(true);
				b2bInEmployee.Populate(results.Tables);
				b2bInEmployee.ClearChangeFlag();
				loadCachedComment();
			}
			else
			{
				b2bInEmployee = new B2BEmployee(true);
				b2bInEmployee.Populate(results.Tables);
				b2bInEmployee.ClearChangeFlag();
			}

			// new copy to be used to derive comments for processing 
			cacheB2BInEmployeeComments = new B2BEmployee(true);
			cacheB2BInEmployeeComments.Populate(results.Tables);
			cacheB2BInEmployeeComments.ClearChangeFlag();

			// Initialise the unmated and brought in records attributes to be null
			unmatchedB2BContractID.IsNull = true;
			newContractID.IsNull = true;
			unmatchedB2BAbsenceID.IsNull = true;
			newAbsenceID.IsNull = true;
			unmatchedB2BQualificationID.IsNull = true;
			newQualificationID.IsNull = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandCreator.DatabaseCommandAttribute("symetro.per_pix_EditSuspense_Update")]
		/// <summary>	Saves the P7B2BEmployee. </summary>
		public bool Update()
		{
			// When the process is read only, this stays false and no validation error is added.
			bool result = false;

			// Check if read only
			if (!ReadOnly)
			{
				// clear validation errors
				b2bInEmployee.ValidationErrors.Clear();

				// Check that any changes have been made
				if(B2BInEmployee.SuspenseChanged() == false && unmatchedB2BContractID.IsNull && unmatchedB2BAbsenceID.IsNull && unmatchedB2BQualificationID.IsNull)
				{
					// An empty save is reported as a validation error and not as an exception.
					b2bInEmployee.ValidationErrors.Add(new ValidationError(NO_CHANGE_ERROR_MESSAGE, "", null));
					return false;
				}

				try
				{
					IDbCommand DBCommandWrapper = createDatabaseCommandFromAttribute();
                	DBCommandWrapper.CommandType = CommandType.StoredProcedure;

					// Set b2b person details
					DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_person_id", b2bInEmployee.BasePerson.ID);
					// The row version is sent with every save, whatever else changed.
					DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_base_person_rowversion", b2bInEmployee.BasePerson.RowVersion);
					// Check for an unmatched b2b contract
					if (!unmatchedB2BContractID.IsNull)
					{
						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@unmatched_b2b_contract_id", unmatchedB2BContractID.Value); 
						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@new_contract_id", newContractID.Value); 
					}

					// Check if b2b person needs updating
					if(b2bInEmployee.BasePerson.UserActionEnum != UserActionEnum.NoChange)
					{
						BaseB2BEntity entity = b2bInEmployee.BasePerson;
						int state;
						// Deleted maps to Modified, Create to Inserted and Update to Original. Any
						// other action, such as Delete, is sent as -1. Every switch on
						// UserActionEnum in this class uses the same mapping, except the
						// suspension builder.
						switch (entity.UserActionEnum)
						{
							case UserActionEnum.Deleted:
								state = (int)B2BSuspenseMessageStateEnum.Modified;
								break;
							case UserActionEnum.Create:
								state = (int)B2BSuspenseMessageStateEnum.Inserted;
								break;
							case UserActionEnum.Update:
								state = (int)B2BSuspenseMessageStateEnum.Original;
								break;
							default:
								state = -1;
								break;
						};

						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_base_person_state", state);
                        DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_base_person_comment", entity.Comment);
					}

					// Check if b2b basic details need updating
					if (b2bInEmployee.BasicDetails.UserActionEnum != UserActionEnum.NoChange)
					{
						BaseB2BEntity entity = b2bInEmployee.BasicDetails;
						int state;
						switch (entity.UserActionEnum)
						{
							case UserActionEnum.Deleted:
								state = (int)B2BSuspenseMessageStateEnum.Modified;
								break;
							case UserActionEnum.Create:
								state = (int)B2BSuspenseMessageStateEnum.Inserted;
								break;
							case UserActionEnum.Update:
								state = (int)B2BSuspenseMessageStateEnum.Original;
								break;
							default:
								state = -1;
								break;
						};

						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_basic_details_state", state);
                        DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_basic_details_comment", entity.Comment);
					}

					// Check if b2b employment details need updating
					if (b2bInEmployee.EmploymentDetail.UserActionEnum != UserActionEnum.NoChange)
					{
						BaseB2BEntity entity = b2bInEmployee.EmploymentDetail;
						int state;
                        switch (entity.UserActionEnum)
                        {
                            case UserActionEnum.Deleted:
                                state = (int)B2BSuspenseMessageStateEnum.Modified;
                                break;
                            case UserActionEnum.Create:
                                state = (int)B2BSuspenseMessageStateEnum.Inserted;
                                break;
                            case UserActionEnum.Update:
                                state = (int)B2BSuspenseMessageStateEnum.Original;
                                break;
                            default:
                                state = -1;
                                break;
                        };


						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_employment_detail_state", state);
                        DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_employment_detail_comment", entity.Comment);
					}

					// Check if b2b payee information need updating
					if (b2bInEmployee.PayeeInformation.UserActionEnum != UserActionEnum.NoChange)
					{
						BaseB2BEntity entity = b2bInEmployee.PayeeInformation;
						int state;
                        switch (entity.UserActionEnum)
                        {
                            case UserActionEnum.Deleted:
                                state = (int)B2BSuspenseMessageStateEnum.Modified;
                                break;
                            case UserActionEnum.Create:
                                state = (int)B2BSuspenseMessageStateEnum.Inserted;
                                break;
                            case UserActionEnum.Update:
                                state = (int)B2BSuspenseMessageStateEnum.Original;
                                break;
                            default:
                                state = -1;
                                break;
                        };

						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_payee_information_state", state);
                        DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_payee_information_comment", entity.Comment);
					}

					// Check if b2b addresses need updating
					if (b2bInEmployee.Addresss.Count > 0 && b2bInEmployee.Addresss[0].UserActionEnum != UserActionEnum.NoChange)
					{
                        B2BAddress entity = b2bInEmployee.Addresss[0];
                        int state;
                        switch (entity.UserActionEnum)
                        {
                            case UserActionEnum.Deleted:
                                state = (int)B2BSuspenseMessageStateEnum.Modified;
                                break;
                            case UserActionEnum.Create:
                                state = (int)B2BSuspenseMessageStateEnum.Inserted;
                                break;
                            case UserActionEnum.Update:
                                state = (int)B2BSuspenseMessageStateEnum.Original;
                                break;
                            default:
                                state = -1;
                                break;
                        };


                        // The P7 address ID is added only when the address is linked to an
                        // existing P7 record. Otherwise the parameter is left out.
                        if (!entity.P7IdAttribute.IsNull)
                        {
                            DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@p7_address_id", entity.P7Id);
                        }

						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_address_state", state);
                        DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_address_comment", entity.Comment);
					}

					// Check if b2b previous name need updating
					if (b2bInEmployee.PreviousNames.Count > 0 && b2bInEmployee.PreviousNames[0].UserActionEnum != UserActionEnum.NoChange)
					{
                        BaseB2BEntity entity = b2bInEmployee.PreviousNames[0];
                        int state;
                        switch (entity.UserActionEnum)
                        {
                            case UserActionEnum.Deleted:
                                state = (int)B2BSuspenseMessageStateEnum.Modified;
                                break;
                            case UserActionEnum.Create:
                                state = (int)B2BSuspenseMessageStateEnum.Inserted;
                                break;
                            case UserActionEnum.Update:
                                state = (int)B2BSuspenseMessageStateEnum.Original;
                                break;
                            default:
                                state = -1;
                                break;
                        };

						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_previous_name_state", state);
                        DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_previous_name_comment", entity.Comment);
					}

					// Check if b2b telephone need updating
					if (b2bInEmployee.Telephones.Count > 0 && b2bInEmployee.Telephones[0].UserActionEnum != UserActionEnum.NoChange)
					{
						BaseB2BEntity entity = b2bInEmployee.Telephones[0];
                        int state;
                        switch (entity.UserActionEnum)
                        {
                            case UserActionEnum.Deleted:
                                state = (int)B2BSuspenseMessageStateEnum.Modified;
                                break;
                            case UserActionEnum.Create:
                                state = (int)B2BSuspenseMessageStateEnum.Inserted;
                                break;
                            case UserActionEnum.Update:
                                state = (int)B2BSuspenseMessageStateEnum.Original;
                                break;
                            default:
                                state = -1;
                                break;
                        };

						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_telephone_state", state);
                        DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_telephone_comment", entity.Comment);
					}

					// Check if b2b contracts need updating
					if (b2bInEmployee.Contracts.SuspenseChanged())
					{					
						// All five states are reset to Original here because the XML builders only
						// ever move a state from Original to Finished. Without the reset, a
						// Finished state left over from an earlier save would be sent again.
						contractState = (int)B2BContractState.Original;
						scaleState = (int)B2BContractScaleState.Original;
						roleState = (int)B2BContractRoleState.Original;
						allowanceState = (int)B2BContractAllowanceState.Original;
						suspensionState = (int)B2BContractSuspensionState.Original;	

						// The contract XML must be built before the scale, role, allowance and
						// suspension XML below. Building it copies an orphaned contract's user
						// action onto its scales, allowances and suspensions, and the later
						// builders read those copied actions.
						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_contract_xml", getSuspenseB2BContractsSaveXML());
						// This state is read only after getSuspenseB2BContractsSaveXML has run,
						// because that builder may have changed contractState from Original to
						// Finished. The same holds for each state parameter that follows its XML
						// parameter.
						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_contract_state", contractState);
						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_contract_scale_xml", getSuspenseB2BContractScalesSaveXML());
						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_contract_scale_state", scaleState);	
						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_contract_role_xml", getSuspenseB2BContractRolesSaveXML());
						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_contract_role_state", roleState);
						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_contract_allowance_xml", getSuspenseB2BContractAllowancesSaveXML());
						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_contract_allowance_state", allowanceState);	
						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_contract_suspension_xml", getSuspenseB2BContractSuspensionsSaveXML());
						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_contract_suspension_state", suspensionState);	
						// empEndDate is whatever EmpEndDate last held, normally set by
						// findMaxContractEndDate. It is sent only when contracts changed.
						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_emp_end_date", empEndDate);						
					}

					// Check for an unmatched b2b absence
					if (!unmatchedB2BAbsenceID.IsNull)
					{
						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@unmatched_b2b_absence_id", unmatchedB2BAbsenceID.Value); 
						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@new_absence_id", newAbsenceID.Value); 
					}

					// Check if b2b absences need updating
					if (b2bInEmployee.Absences.SuspenseChanged())
					{					
						absenceState = (int)B2BAbsenceState.Original;

						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_absence_xml", getSuspenseB2BAbsencesSaveXML());
						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_absence_state", absenceState);				
					}
					
					// Check for an unmatched b2b qualification
					if (!unmatchedB2BQualificationID.IsNull)
					{
						// Qualification pairing works like contract and absence pairing: the new
						// ID is sent only when the unmatched ID is set, so both must be set
						// together before Update.
						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@unmatched_b2b_qualification_id", unmatchedB2BQualificationID.Value); 
						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@new_qualification_id", newQualificationID.Value); 
					}

					// Check if b2b qualifications need updating
					if (b2bInEmployee.Qualifications.SuspenseChanged())
					{					
						qualificationstate = (int)B2BQualificationState.Original;

						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_qualification_xml", getSuspenseB2BQualificationsSaveXML());
						DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_qualification_state", qualificationstate);				
					}

					// Submit the data to the database
					using (DatabaseTransaction t = new DatabaseTransaction())
					{
						// Passing false to RetrieveDataSet runs the command under the enclosing
						// transaction.
						DataSet results = Cache.CurrentDatabase.RetrieveDataSet(DBCommandWrapper, false);

						// Commit the transaction
						t.Commit();

						// Deal with "comment in process" requirement
						cacheComment();

						// Populate the business entity and clear the user action flags.
						b2bInEmployee.Populate(results.Tables);

						// Deal with "comment in process" requirement
						loadCachedComment();

						// Clear the unmatched and brought in records ids
						unmatchedB2BContractID.IsNull = true;
						newContractID.IsNull = true;
						unmatchedB2BAbsenceID.IsNull = true;
						newAbsenceID.IsNull = true;
						unmatchedB2BQualificationID.IsNull = true;
						newQualificationID.IsNull = true;

						result = true;
					}
				}
					// Catch an database suspense update excpetion
				catch (DatabaseSuspenseUpdateException e)
				{
					Cache.StatusMessage(e.ErrorMessage, UserMessageEventEnum.Error);
					b2bInEmployee.ValidationErrors.Add(new ValidationError(e.ErrorMessage, "", null));
				}
					// Catch database buisness rule exception
				catch (DatabaseBusinessRuleException e)
				{
					errorMessgage = e.ErrorMessage;
					b2bInEmployee.ValidationErrors.Add(new ValidationError(e.ErrorMessage, "", null));
				}
				catch (SYMETRO.Entities.DatabaseException e)
				{
					// Database error
					Cache.StatusMessage(e.Message, UserMessageEventEnum.Error);
					b2bInEmployee.ValidationErrors.Add(new ValidationError(e.Message, "", null));
				}
			}
			return result;
		}

		/// <value>	Gets the cache b2b employee comments. </value>
		public B2BEmployee CacheB2BInEmployeeComments
		{
			get { return cacheB2BInEmployeeComments;}
		}

		/// <summary>	Loads the cached comment. </summary>
		private void loadCachedComment()
		{
			// load person comment
			this.b2bInEmployee.BasePerson.Comment = this.cacheB2BInEmployeeComments.BasePerson.Comment;

			// load basic details comment
			if (this.b2bInEmployee.BasicDetails.ID != 0)
				this.b2bInEmployee.BasicDetails.Comment= cacheB2BInEmployeeComments.BasicDetails.Comment;

			// load payee details comment
			if (this.b2bInEmployee.PayeeInformation.ID != 0)
				this.b2bInEmployee.PayeeInformation.Comment = cacheB2BInEmployeeComments.PayeeInformation.Comment;

			// load address comment
			if (this.b2bInEmployee.Addresss.Count > 0)
				this.b2bInEmployee.Addresss[0].Comment = cacheB2BInEmployeeComments.Addresss[0].Comment;

			// load employment details comment
			if (this.b2bInEmployee.EmploymentDetail.ID != 0)
				this.b2bInEmployee.EmploymentDetail.Comment = cacheB2BInEmployeeComments.EmploymentDetail.Comment;

			// load contracts, scales and allowances comment
			foreach (B2BContract contract in b2bInEmployee.Contracts)
			{
				// Contracts are paired by ID, not by position, so records can come back in a
				// different order. A contract with no match keeps the comment Populate gave it.
				foreach (B2BContract cacheContract in cacheB2BInEmployeeComments.Contracts)
				{
					if (cacheContract.ID == contract.ID)
					{
						contract.Comment = cacheContract.Comment;

						foreach (B2BScale scale in contract.B2BScales)
						{
							foreach (B2BScale cacheScale in cacheContract.B2BScales)
							{
								if (cacheScale.ID == scale.ID)
									scale.Comment = cacheScale.Comment;
							}
						}

						foreach (B2BAllowance allowance in contract.B2BAllowances)
						{
							foreach (B2BAllowance cacheAllowance in cacheContract.B2BAllowances)
							{
								if (cacheAllowance.ID == allowance.ID)
									allowance.Comment = cacheAllowance.Comment;
							}
						}
							
					}
				}
			}

			// load telephone comment
			if (this.b2bInEmployee.Telephones.Count > 0)
				this.b2bInEmployee.Telephones[0].Comment = cacheB2BInEmployeeComments.Telephones[0].Comment;

			// load name comment
			if (this.b2bInEmployee.PreviousNames.Count > 0)
				this.b2bInEmployee.PreviousNames[0].Comment = cacheB2BInEmployeeComments.PreviousNames[0].Comment;

		}

		/// <summary>	Caches the comment. </summary>
		private void cacheComment()
		{
			// cache person comment
			if (this.b2bInEmployee.BasePerson.UserActionEnum != UserActionEnum.NoChange)
			{
				// Once an entity has been saved, its comment is emptied in the copy and the copy's
				// change flag is cleared. The empty comment then counts as unchanged, and the
				// saved comment is not offered again after reload.
				this.cacheB2BInEmployeeComments.BasePerson.Comment = "";
				this.cacheB2BInEmployeeComments.BasePerson.CommentAttribute.ClearChangeFlag();
			}
			else
				this.cacheB2BInEmployeeComments.BasePerson.Comment = this.b2bInEmployee.BasePerson.Comment;

			// cache basic details comment
			if (this.b2bInEmployee.BasicDetails.UserActionEnum != UserActionEnum.NoChange)
			{
				this.cacheB2BInEmployeeComments.BasicDetails.Comment = "";
				this.cacheB2BInEmployeeComments.BasicDetails.CommentAttribute.ClearChangeFlag();
			}
			else
				this.cacheB2BInEmployeeComments.BasicDetails.Comment = this.b2bInEmployee.BasicDetails.Comment;

			// cache payee details comment
			if (this.b2bInEmployee.PayeeInformation.UserActionEnum != UserActionEnum.NoChange)
			{
				this.cacheB2BInEmployeeComments.PayeeInformation.Comment = "";
				this.cacheB2BInEmployeeComments.PayeeInformation.CommentAttribute.ClearChangeFlag();
			}
			else
				this.cacheB2BInEmployeeComments.PayeeInformation.Comment = this.b2bInEmployee.PayeeInformation.Comment;

			// cache address comment
			if (this.b2bInEmployee.Addresss.Count > 0)
			{
				if (this.b2bInEmployee.Addresss[0].UserActionEnum != UserActionEnum.NoChange)
				{
					this.cacheB2BInEmployeeComments.Addresss[0].Comment = "";
					this.cacheB2BInEmployeeComments.Addresss[0].CommentAttribute.ClearChangeFlag();
				}
				else
					this.cacheB2BInEmployeeComments.Addresss[0].Comment = this.b2bInEmployee.Addresss[0].Comment;
			}

			// cache employment details comment
			if (this.b2bInEmployee.EmploymentDetail.UserActionEnum != UserActionEnum.NoChange)
			{
				this.cacheB2BInEmployeeComments.EmploymentDetail.Comment = "";
				this.cacheB2BInEmployeeComments.EmploymentDetail.CommentAttribute.ClearChangeFlag();
			}
			else
				this.cacheB2BInEmployeeComments.EmploymentDetail.Comment = this.b2bInEmployee.EmploymentDetail.Comment;

			// cache contracts, scales and allowances comment
			foreach (B2BContract contract in b2bInEmployee.Contracts)
			{
				// Contracts, scales and allowances are matched by ID. Roles and suspensions are
				// never cached, so their comments come only from Populate.
				foreach (B2BContract cacheContract in cacheB2BInEmployeeComments.Contracts)
				{
					if (cacheContract.ID == contract.ID)
					{
						if (contract.UserActionEnum != UserActionEnum.NoChange)
						{
							cacheContract.Comment = "";
							cacheContract.CommentAttribute.ClearChangeFlag();
						}
						else
							cacheContract.Comment = contract.Comment;

						foreach (B2BScale scale in contract.B2BScales)
						{
							foreach (B2BScale cacheScale in cacheContract.B2BScales)
							{
								if (cacheScale.ID == scale.ID)
								{
									if (scale.UserActionEnum != UserActionEnum.NoChange)
									{
										cacheScale.Comment = "";
										cacheScale.CommentAttribute.ClearChangeFlag();
									}
									else
										cacheScale.Comment = scale.Comment;
								}
							}
						}

						foreach (B2BAllowance allowance in contract.B2BAllowances)
						{
							foreach (B2BAllowance cacheAllowance in cacheContract.B2BAllowances)
							{
								if (cacheAllowance.ID == allowance.ID)
								{
									if (allowance.UserActionEnum != UserActionEnum.NoChange)
									{
										cacheAllowance.Comment = "";
										cacheAllowance.CommentAttribute.ClearChangeFlag();
									}
									else
										cacheAllowance.Comment = allowance.Comment;
								}
							}
						}
							
					}
				}
			}

			// cache telephone comment
			if (this.b2bInEmployee.Telephones.Count > 0)
			{
				if (this.b2bInEmployee.Telephones[0].UserActionEnum != UserActionEnum.NoChange)
				{
					this.cacheB2BInEmployeeComments.Telephones[0].Comment = "";
					this.cacheB2BInEmployeeComments.Telephones[0].CommentAttribute.ClearChangeFlag();
				}
				else
					this.cacheB2BInEmployeeComments.Telephones[0].Comment = this.b2bInEmployee.Telephones[0].Comment;
			}

			// cache name comment
			if (this.b2bInEmployee.PreviousNames.Count > 0)
			{
				if (this.b2bInEmployee.PreviousNames[0].UserActionEnum != UserActionEnum.NoChange)
				{
					this.cacheB2BInEmployeeComments.PreviousNames[0].Comment = "";
					this.cacheB2BInEmployeeComments.PreviousNames[0].CommentAttribute.ClearChangeFlag();
				}
				else
					this.cacheB2BInEmployeeComments.PreviousNames[0].Comment = this.b2bInEmployee.PreviousNames[0].Comment;
			}
		}

		/// <summary>
		/// The procedure name is taken from the attribute on this method, so the method is kept
		/// from being inlined.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandCreator.DatabaseCommandAttribute("symetro.per_pix_UpdateDateOfLeaving")]
		/// <summary>	Updates the date of leaving from the maximum contract end date. Returns false when
		/// 			the database reports that the update was applied. </summary>
		public bool UpdateDateOfLeaving()
		{

			try
			{
				IDbCommand DBCommandWrapper = createDatabaseCommandFromAttribute();
				DBCommandWrapper.CommandType = CommandType.StoredProcedure;
				// The contract XML builder also sets contractState and may rewrite the child
				// actions of orphaned contracts, so calling this method changes that state.
				DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@b2b_contract_xml", getSuspenseB2BContractsSaveXML());
				DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@person_id", b2bInEmployee.BasePerson.P7Id);
				DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@maxenddate", this.EmpEndDate);
				// The @update flag is returned as a string of up to 4 characters.
				IDbDataParameter param =DatabaseCommandCreator.addCommandParameter(DBCommandWrapper, "@update");
                param.DbType = DbType.String;
                param.Direction = ParameterDirection.Output;
                param.Size = 4;
				
				Cache.CurrentDatabase.ExecuteNoResult(DBCommandWrapper);
				string valid = (string)param.Value;
				// Only the exact string "1" gives false. Any other value gives true.
				if (valid == "1")
				{
					return false;
				}
				return true;
			}
			catch (DatabaseException e)
			{
				// Database error
				Cache.StatusMessage(e.Message, UserMessageEventEnum.Error);
			}
			// After a database error, true is returned, the same as when no update was reported,
			// and a status message is shown.
			return true;
		}
        
		/// <value>	Gets or sets the employment end date. </value>
		public DateTime EmpEndDate
		{
			set { empEndDate.Value = value; }
			get { return empEndDate.Value; }
		}

        
        /// <summary>	Find the Max date. </summary>
        public bool findMaxContractEndDate()
        {

            int diff;
            // 1/1/0001 is DateTime.MinValue, so any later end date of a changed contract replaces
            // it. Contracts with NoChange are ignored. For example, if changed contracts end
            // 2010-03-31 and 2011-06-30, EmpEndDate becomes 2011-06-30.
            EmpEndDate = Convert.ToDateTime("1/1/0001");
            foreach (B2BContract b2bContract in b2bInEmployee.Contracts)
            {
                if (b2bContract.UserActionEnum != UserActionEnum.NoChange)
                {
                    diff = b2bContract.ProcessingData.ContractEndDate.CompareTo(EmpEndDate);
                    
                    // CompareTo returns 1 when the end date is later. An equal date does not
                    // replace the current maximum.
                    if(diff == 1)
                    {
                        EmpEndDate = b2bContract.ProcessingData.ContractEndDate;
                    }
                }
            }

            // If nothing was found, the result is false and EmpEndDate is left at
            // DateTime.MinValue.
            if (EmpEndDate.Equals(Convert.ToDateTime("1/1/0001")))
            {
                EmpEndDate = Convert.ToDateTime("1/1/1");
                return false;
            }
            return true;

        }

		/// <summary>	Gets the suspense b2b contracts save xml. This method generates the XML for the 
		/// 			Contract records that will be persisted to the database </summary>
		private string getSuspenseB2BContractsSaveXML()
		{
			// make sure there's some work to be done
			bool found = false;
			// The first pass only checks that at least one changed contract exists, so an empty
			// list or an all-NoChange list gives null rather than empty XML.
			foreach (B2BContract b2bContract in b2bInEmployee.Contracts)
			{
				if (b2bContract.UserActionEnum != UserActionEnum.NoChange)
				{
					found = true;
					break;
				}
			}

			// return null if none requiring updates
			if (!found)
				return null;

			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

			// add details for contracts requiring updates
			foreach (B2BContract b2bContract in b2bInEmployee.Contracts)
			{
				if (b2bContract.UserActionEnum != UserActionEnum.NoChange)
				{
					buildSuspenseB2BContractDataSaveXML(b2bContract, xmlParameter); 

					// Check if this is an orphaned contract coming in from emperative
					if (b2bContract.P7IdAttribute.IsNull)
					{
						// The b2b contract will not have a p7 id as it is an orphaned contract
						// therefore need to check the suspense state of its parent which is the
						// b2b contract record
						if (b2bContract.SuspenseState == B2BSuspenseMessageStateEnum.Inserted
						|| b2bContract.SuspenseState == B2BSuspenseMessageStateEnum.Deleted
						|| b2bContract.SuspenseState == B2BSuspenseMessageStateEnum.Error
						|| b2bContract.SuspenseState == B2BSuspenseMessageStateEnum.NotImported)
						{
							// Need to override the child records user action enum
							// so that they are marked for insertion i same as the parent entity

							// Check the b2b contract scales
							foreach (B2BScale b2bScale in b2bContract.B2BScales)
								b2bScale.UserActionEnum = b2bContract.UserActionEnum;

							// Check the b2b contract allowances
							foreach (B2BAllowance b2bAllowance in b2bContract.B2BAllowances)
								b2bAllowance.UserActionEnum = b2bContract.UserActionEnum;

							// Check the b2b suspensions
							foreach (B2BContractSuspension b2bContractSuspension in b2bContract.B2BContractSuspensions)
								b2bContractSuspension.UserActionEnum = b2bContract.UserActionEnum;
						}
					}
				}
			}	

			// These column names follow the positions in the data array: record ID, state, comment
			// and P7 ID.
			return xmlParameter.XMLContent("bb_per_suspense_contract_id", "user_action", "comment", "p7_id");
		}

		/// <summary>	Builds suspense b2b contract data save xml. </summary>
		private void buildSuspenseB2BContractDataSaveXML(B2BContract b2bContract, DatabaseXMLParameter xmlParameter)
		{
			// Position 3 stays null when the record has no P7 ID.
			Object[] data = new Object[4];

			// add in b2b contract record id
			data[0] = b2bContract.ID;

			// add in the user action enum
			switch(b2bContract.UserActionEnum)
			{
				case UserActionEnum.Deleted:
					data[1] = (int)B2BSuspenseMessageStateEnum.Modified;
					break;
				case UserActionEnum.Create:
					data[1] = (int)B2BSuspenseMessageStateEnum.Inserted;
					break;
				case UserActionEnum.Update:
                    data[1] = (int)B2BSuspenseMessageStateEnum.Original;
					break;
				default:
					data[1] = -1;
					break;
			}

			// Check if the contract is being deleted then the state to be applied is
			// finished where no other state has been applied to the contracts thus far.
			if ((int)data[1] == (int)B2BSuspenseMessageStateEnum.Modified && contractState == (int)B2BContractState.Original)
				contractState = (int)B2BContractState.Finished;

			// add in the comment
			data[2] = b2bContract.Comment;

			// Check if there is a p7 contract identifier linked to this record
			if (!b2bContract.P7IdAttribute.IsNull)
			{
				data[3] = b2bContract.P7Id;
			}

			// append the data to the xml
			xmlParameter.AppendData(data);
		}

		/// <summary>	Gets the suspense b2b absences save xml. This method generates the Absence XML 
		/// 			for records that need updating</summary>
		private string getSuspenseB2BAbsencesSaveXML()
		{
			// make sure there is something to do
			bool found = false;
			foreach (B2BAbsence b2bAbsence in b2bInEmployee.Absences)
			{
				if (b2bAbsence.UserActionEnum != UserActionEnum.NoChange)
				{
					found = true;
					break;
				}
			}

			// return null if none requiring updates
			if (!found)
				return null;

			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

			// add details for absences requiring updates
			foreach (B2BAbsence b2bAbsence in b2bInEmployee.Absences)
			{
				if (b2bAbsence.UserActionEnum != UserActionEnum.NoChange)
				{
					buildSuspenseB2BAbsenceDataSaveXML(b2bAbsence, xmlParameter);
				}
			}	

			return xmlParameter.XMLContent("bb_per_suspense_absence_id", "user_action", "comment", "p7_id");

		}
		
		/// <summary>	Builds suspense b2b absence data save xml. </summary>
		private void buildSuspenseB2BAbsenceDataSaveXML(B2BAbsence b2bAbsence, DatabaseXMLParameter xmlParameter)
		{
			Object[] data = new Object[4];

			// add in b2b absence record id
			data[0] = b2bAbsence.ID;

			// add in the user action enum
			switch(b2bAbsence.UserActionEnum)
			{
				case UserActionEnum.Deleted:
					data[1] = (int)B2BSuspenseMessageStateEnum.Modified;
					break;
				case UserActionEnum.Create:
					data[1] = (int)B2BSuspenseMessageStateEnum.Inserted;
					break;
				case UserActionEnum.Update:
                    data[1] = (int)B2BSuspenseMessageStateEnum.Original;
					break;
				default:
					data[1] = -1;
					break;
			}

			// Check if the Absence is being deleted then the state to be applied is
			// finished where no other state has been applied to the absences thus far.
			if ((int)data[1] == (int)B2BSuspenseMessageStateEnum.Modified && absenceState == (int)B2BAbsenceState.Original)
				absenceState = (int)B2BAbsenceState.Finished;

			// add in the comment
			data[2] = b2bAbsence.Comment;

			// Check if there is a p7 absence identifier linked to this record
			if (!b2bAbsence.P7IdAttribute.IsNull)
			{
				data[3] = b2bAbsence.P7Id;
			}

			// append the data to the xml
			xmlParameter.AppendData(data);

		}

		/// <summary>	Gets the suspense b2b qualifications save xml. </summary>
		private string getSuspenseB2BQualificationsSaveXML()
		{
			// make sure there is something to do
			bool found = false;
			foreach (B2BQualification b2bQualification in b2bInEmployee.Qualifications)
			{
				if (b2bQualification.UserActionEnum != UserActionEnum.NoChange)
				{
					found = true;
					break;
				}
			}

			// return null if none requiring updates
			if (!found)
				return null;

			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

			// add details for Qualifications requiring updates
			foreach (B2BQualification b2bQualification in b2bInEmployee.Qualifications)
			{
				if (b2bQualification.UserActionEnum != UserActionEnum.NoChange)
				{
					buildSuspenseB2BQualificationDataSaveXML(b2bQualification, xmlParameter);
				}
			}	

			return xmlParameter.XMLContent("bb_per_suspense_qualification_id", "user_action", "comment", "p7_id");
		}

		/// <summary>	Builds suspense b2b Qualification data save xml. </summary>
		private void buildSuspenseB2BQualificationDataSaveXML(B2BQualification b2bQualification, DatabaseXMLParameter xmlParameter)
		{
			Object[] data = new Object[4];

			// add in b2b Qualification record id
			data[0] = b2bQualification.ID;

			// add in the user action enum
			switch(b2bQualification.UserActionEnum)
			{
				case UserActionEnum.Deleted:
					data[1] = (int)B2BSuspenseMessageStateEnum.Modified;
					break;
				case UserActionEnum.Create:
					data[1] = (int)B2BSuspenseMessageStateEnum.Inserted;
					break;
				case UserActionEnum.Update:
                    data[1] = (int)B2BSuspenseMessageStateEnum.Original;
					break;
				default:
					data[1] = -1;
					break;
			}

			// Check if the Qualification is being deleted then the state to be applied is
			// finished where no other state has been applied to the qualifications thus far.
			if ((int)data[1] == (int)B2BSuspenseMessageStateEnum.Modified && qualificationstate == (int)B2BQualificationState.Original)
				qualificationstate = (int)B2BQualificationState.Finished;

			// add in the comment
			data[2] = b2bQualification.Comment;

			// Check if there is a p7 Qualification identifier linked to this record
			if (!b2bQualification.P7IdAttribute.IsNull)
			{
				data[3] = b2bQualification.P7Id;
			}

			// append the data to the xml
			xmlParameter.AppendData(data);

		}

		/// <summary>	Gets the suspense b2b contract scales save xml. This method generates the Contract
		/// 			Scale XML for records that need updating</summary>
		private string getSuspenseB2BContractScalesSaveXML()
		{
			// make sure there is something to do
			bool found = false;
			foreach (B2BContract b2bContract in b2bInEmployee.Contracts)
			{
				// Three kinds of contract are skipped: orphaned contracts with Update, orphaned
				// contracts with Deleted, and any contract with Delete. Their children are not
				// sent in this XML. The scale, role, allowance and suspension builders use the
				// same filter.
				if (!(b2bContract.UserActionEnum == UserActionEnum.Update && b2bContract.P7IdAttribute.IsNull)
					&& !(b2bContract.UserActionEnum == UserActionEnum.Deleted && b2bContract.P7IdAttribute.IsNull)
					&& b2bContract.UserActionEnum != UserActionEnum.Delete)
				{
					foreach (B2BScale b2bScale in b2bContract.B2BScales)
					{
						if (b2bScale.UserActionEnum != UserActionEnum.NoChange)
						{
							found = true;
							break;
						}
					}
					// The inner break leaves only the scale loop, so found is checked again here
					// to stop the contract loop as well.
					if (found)
						break;
				}
			}

			// return null if none requiring updates
			if (!found)
				return null;

			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

			// add details for contracts requiring updates
			foreach (B2BContract b2bContract in b2bInEmployee.Contracts)
			{
				// Orphaned contracts from emperative need to be inserted or deleted when the parent 
				// record is created rather than passed down explicitly from the data access as 
				// there is no scale xml content received therefore the
				// parent records user action enum needs to be linked to the child records
				// user action enum
				if (!(b2bContract.UserActionEnum == UserActionEnum.Update && b2bContract.P7IdAttribute.IsNull)
					&& !(b2bContract.UserActionEnum == UserActionEnum.Deleted && b2bContract.P7IdAttribute.IsNull)
					&& b2bContract.UserActionEnum != UserActionEnum.Delete)
				{
					foreach (B2BScale b2bScale in b2bContract.B2BScales)
					{
						// Pass down changed scales and all scales of a deleted contract
						if (b2bScale.UserActionEnum != UserActionEnum.NoChange || b2bContract.UserActionEnum == UserActionEnum.Deleted)
							buildSuspenseB2BScaleDataSaveXML(b2bScale, xmlParameter); 
					}
				}
			}	

			return xmlParameter.XMLContent("bb_per_suspense_contract_scale_id", "user_action", "comment", "p7_id");
		}

		/// <summary>	Builds suspense b2b scale data save xml. </summary>
		private void buildSuspenseB2BScaleDataSaveXML(B2BScale b2bScale, DatabaseXMLParameter xmlParameter)
		{
			Object[] data = new Object[4];

			// add in b2b scale record id
			data[0] = b2bScale.ID;

			// add in the user action enum
			switch(b2bScale.UserActionEnum)
			{
				case UserActionEnum.Deleted:
					data[1] = (int)B2BSuspenseMessageStateEnum.Modified;
					break;
				case UserActionEnum.Create:
					data[1] = (int)B2BSuspenseMessageStateEnum.Inserted;
					break;
				case UserActionEnum.Update:
                    data[1] = (int)B2BSuspenseMessageStateEnum.Original;
					break;
				default:
					data[1] = -1;
					break;
			}

			// Check if the scale is being deleted then the state to be applied is
			// finished where no other state has been applied to the scales thus far.
			if ((int)data[1] == (int)B2BSuspenseMessageStateEnum.Modified && scaleState == (int)B2BContractScaleState.Original)
				scaleState = (int)B2BContractScaleState.Finished;

			// add in the comment
			data[2] = b2bScale.Comment;

			// Check if there is a p7 scale identifier linked to this record
			if (!b2bScale.P7IdAttribute.IsNull)
			{
				data[3] = b2bScale.P7Id;
			}

			// append the data to the xml
			xmlParameter.AppendData(data);

		}

		/// <summary>	Gets the suspense b2b contract roles save xml. This method generates the Contract
		/// 			Role XML for records that need updating</summary>
		private string getSuspenseB2BContractRolesSaveXML()
		{
			// make sure there is something to do
			bool found = false;
			foreach (B2BContract b2bContract in b2bInEmployee.Contracts)
			{
				if (!(b2bContract.UserActionEnum == UserActionEnum.Update && b2bContract.P7IdAttribute.IsNull)
					&& !(b2bContract.UserActionEnum == UserActionEnum.Deleted && b2bContract.P7IdAttribute.IsNull)
					&& b2bContract.UserActionEnum != UserActionEnum.Delete)
				{
					foreach (B2BRole b2bRole in b2bContract.B2BRoles)
					{
						if (b2bRole.UserActionEnum != UserActionEnum.NoChange)
						{
							found = true;
							break;
						}
					}
					if (found)
						break;
				}
			}

			// return null if none requiring updates
			if (!found)
				return null;

			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

			// add details for contracts requiring updates
			foreach (B2BContract b2bContract in b2bInEmployee.Contracts)
			{
				// Orphaned contracts from emperative need to be inserted or deleted when the parent 
				// record is created rather than passed down explicitly from the data access as 
				// there is no role xml content received therefore the
				// parent records user action enum needs to be linked to the child records
				// user action enum
				if (!(b2bContract.UserActionEnum == UserActionEnum.Update && b2bContract.P7IdAttribute.IsNull)
					&& !(b2bContract.UserActionEnum == UserActionEnum.Deleted && b2bContract.P7IdAttribute.IsNull)
					&& b2bContract.UserActionEnum != UserActionEnum.Delete)
				{
					foreach (B2BRole b2bRole in b2bContract.B2BRoles)
					{
						// Pass down changed roles and all roles of a deleted contract
						if (b2bRole.UserActionEnum != UserActionEnum.NoChange || b2bContract.UserActionEnum == UserActionEnum.Deleted)
							buildSuspenseB2BRoleDataSaveXML(b2bRole, xmlParameter); 
					}
				}
			}	

			return xmlParameter.XMLContent("bb_per_suspense_contract_role_id", "user_action", "comment", "p7_id");
		}

		/// <summary>	Builds suspense b2b role data save xml. </summary>
		private void buildSuspenseB2BRoleDataSaveXML(B2BRole b2bRole, DatabaseXMLParameter xmlParameter)
		{
			Object[] data = new Object[4];

			// add in b2b role record id
			data[0] = b2bRole.ID;

			// add in the user action enum
			switch(b2bRole.UserActionEnum)
			{
				case UserActionEnum.Deleted:
					data[1] = (int)B2BSuspenseMessageStateEnum.Modified;
					break;
				case UserActionEnum.Create:
					data[1] = (int)B2BSuspenseMessageStateEnum.Inserted;
					break;
				case UserActionEnum.Update:
                    data[1] = (int)B2BSuspenseMessageStateEnum.Original;
					break;
				default:
					data[1] = -1;
					break;
			}

			// Check if the role is being deleted then the state to be applied is
			// finished where no other state has been applied to the roles thus far.
			if ((int)data[1] == (int)B2BSuspenseMessageStateEnum.Modified && roleState == (int)B2BContractRoleState.Original)
				roleState = (int)B2BContractRoleState.Finished;

			// add in the comment
			data[2] = b2bRole.Comment;

			// Check if there is a p7 role identifier linked to this record
			if (!b2bRole.P7IdAttribute.IsNull)
			{
				data[3] = b2bRole.P7Id;
			}

			// append the data to the xml
			xmlParameter.AppendData(data);

		}

		/// <summary>	Gets the suspense b2b contract allowances save xml. This method generates the Contract
		/// 			Allowance XML for records that need updating</summary>
		private string getSuspenseB2BContractAllowancesSaveXML()
		{
			// make sure there is something to do
			bool found = false;
			foreach (B2BContract b2bContract in b2bInEmployee.Contracts)
			{
				if (!(b2bContract.UserActionEnum == UserActionEnum.Update && b2bContract.P7IdAttribute.IsNull)
					&& !(b2bContract.UserActionEnum == UserActionEnum.Deleted && b2bContract.P7IdAttribute.IsNull)
					&& b2bContract.UserActionEnum != UserActionEnum.Delete)
				{
					foreach (B2BAllowance b2bAllowance in b2bContract.B2BAllowances)
					{
						if (b2bAllowance.UserActionEnum != UserActionEnum.NoChange)
						{
							found = true;
							break;
						}
					}
					if (found)
						break;
				}
			}

			// return null if none requiring updates
			if (!found)
				return null;

			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

			// add details for contracts requiring updates
			foreach (B2BContract b2bContract in b2bInEmployee.Contracts)
			{
				// Orphaned contracts from emperative need to be inserted or deleted when the parent 
				// record is created rather than passed down explicitly from the data access as 
				// there is no allowance xml content received therefore the
				// parent records user action enum needs to be linked to the child records
				// user action enum
				if (!(b2bContract.UserActionEnum == UserActionEnum.Update && b2bContract.P7IdAttribute.IsNull)
					&& !(b2bContract.UserActionEnum == UserActionEnum.Deleted && b2bContract.P7IdAttribute.IsNull)
					&& b2bContract.UserActionEnum != UserActionEnum.Delete)
				{
					foreach (B2BAllowance b2bAllowance in b2bContract.B2BAllowances)
					{
						// Unlike scales and roles, only changed allowances are sent, even for a
						// Deleted contract.
						if (b2bAllowance.UserActionEnum != UserActionEnum.NoChange)
							buildSuspenseB2BAllowanceDataSaveXML(b2bAllowance, xmlParameter); 
					}
				}
			}	

			return xmlParameter.XMLContent("bb_per_suspense_contract_allowance_id", "user_action", "comment", "p7_id");
		}

		/// <summary>	Builds suspense b2b allowance data save xml. </summary>
		private void buildSuspenseB2BAllowanceDataSaveXML(B2BAllowance b2bAllowance, DatabaseXMLParameter xmlParameter)
		{
			Object[] data = new Object[4];

			// add in b2b allowance record id
			data[0] = b2bAllowance.ID;

			// add in the user action enum
			switch(b2bAllowance.UserActionEnum)
			{
				case UserActionEnum.Deleted:
					data[1] = (int)B2BSuspenseMessageStateEnum.Modified;
					break;
				case UserActionEnum.Create:
					data[1] = (int)B2BSuspenseMessageStateEnum.Inserted;
					break;
				case UserActionEnum.Update:
                    data[1] = (int)B2BSuspenseMessageStateEnum.Original;
					break;
				default:
					data[1] = -1;
					break;
			}

			// Check if the allowance is being deleted then the state to be applied is
			// finished where no other state has been applied to the allowances thus far.
			if ((int)data[1] == (int)B2BSuspenseMessageStateEnum.Modified && allowanceState == (int)B2BContractAllowanceState.Original)
				allowanceState = (int)B2BContractAllowanceState.Finished;

			// add in the comment
			data[2] = b2bAllowance.Comment;

			// Check if there is a p7 allowance identifier linked to this record
			if (!b2bAllowance.P7IdAttribute.IsNull)
			{
				data[3] = b2bAllowance.P7Id;
			}

			// append the data to the xml
			xmlParameter.AppendData(data);

		}

		/// <summary>	Gets the suspense b2b contract suspensions save xml. </summary>
		private string getSuspenseB2BContractSuspensionsSaveXML()
		{
			// make sure there is something to do
			bool found = false;
			foreach (B2BContract b2bContract in b2bInEmployee.Contracts)
			{
				if (!(b2bContract.UserActionEnum == UserActionEnum.Update && b2bContract.P7IdAttribute.IsNull)
					&& !(b2bContract.UserActionEnum == UserActionEnum.Deleted && b2bContract.P7IdAttribute.IsNull)
					&& b2bContract.UserActionEnum != UserActionEnum.Delete)
				{
					foreach (B2BContractSuspension b2bContractSuspension in b2bContract.B2BContractSuspensions)
					{
						if (b2bContractSuspension.UserActionEnum != UserActionEnum.NoChange)
						{
							found = true;
							break;
						}
					}
					if (found)
						break;
				}
			}
			
			// return null if none requiring updates
			if (!found)
				return null;

			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

			// add details for contracts requiring updates
			foreach (B2BContract b2bContract in b2bInEmployee.Contracts)
			{
				// Orphaned contracts from emperative need to be inserted or deleted when the parent 
				// record is created rather than passed down explicitly from the data access as 
				// there is no suspension xml content received therefore the
				// parent records user action enum needs to be linked to the child records
				// user action enum
				if (!(b2bContract.UserActionEnum == UserActionEnum.Update && b2bContract.P7IdAttribute.IsNull)
					&& !(b2bContract.UserActionEnum == UserActionEnum.Deleted && b2bContract.P7IdAttribute.IsNull)
					&& b2bContract.UserActionEnum != UserActionEnum.Delete)
				{

					foreach (B2BContractSuspension b2bContractSuspension in b2bContract.B2BContractSuspensions)
					{
						// Only changed suspensions are sent, even for a Deleted contract.
						if (b2bContractSuspension.UserActionEnum != UserActionEnum.NoChange)
							buildSuspenseB2SuspensionDataSaveXML(b2bContractSuspension, xmlParameter); 
					}
				}
			}	

			return xmlParameter.XMLContent("bb_per_suspense_contract_suspension_id", "user_action", "comment", "p7_id");
		}

		/// <summary>	Builds suspense b2 suspension data save xml. </summary>
		private void buildSuspenseB2SuspensionDataSaveXML(B2BContractSuspension b2bContractSuspension, DatabaseXMLParameter xmlParameter)
		{
			Object[] data = new Object[4];

			// add in b2b suspension record id
			data[0] = b2bContractSuspension.ID;

			// add in the user action enum
			switch(b2bContractSuspension.UserActionEnum)
			{
				// Here Update is also mapped to Modified. Because of this, an updated suspension
				// moves suspensionState to Finished, just as a deleted one does.
				case UserActionEnum.Deleted:
                case UserActionEnum.Update:
					data[1] = (int)B2BSuspenseMessageStateEnum.Modified;
					break;
				case UserActionEnum.Create:
					data[1] = (int)B2BSuspenseMessageStateEnum.Inserted;
					break;
				default:
					data[1] = -1;
					break;
			}

			// Check if the suspension is being deleted or updated then the state to be applied is
			// finished where no other state has been applied to the suspensions thus far.
			if ((int)data[1] == (int)B2BSuspenseMessageStateEnum.Modified && suspensionState == (int)B2BContractSuspensionState.Original)
				suspensionState = (int)B2BContractSuspensionState.Finished;			
			
			// add in the comment
			data[2] = b2bContractSuspension.Comment;

			// Check if there is a p7 suspension identifier linked to this record
			if (!b2bContractSuspension.P7IdAttribute.IsNull)
			{
				data[3] = b2bContractSuspension.P7Id;
			}

			// append the data to the xml
			xmlParameter.AppendData(data);
		}
        /// <summary>	Checks whether the current user may update suspense records. </summary>
        public static bool CanUpdateSuspension()
        {
            // Check the edit suspense process
            ProcessPermission permission = Cache.ProcessPermissions.Item("EditSuspense");

            // A missing or read-only permission, or an unavailable process, refuses access before
            // the information domain is checked.
            if (permission == null || permission.ReadOnly || !Cache.ProcessAvailable("EditSuspense"))
                return false;

            // Check if user has permission
            if (Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.domEditB2BSuspension))
                return true;
            else
                return false;
                                    
        }


	}
}
