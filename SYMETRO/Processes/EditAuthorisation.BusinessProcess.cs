/*
 * Loads and saves the authorisation state of one person's B2B export records through two stored
 * procedures. Load runs the load procedure and builds b2bOutEmployee from the returned tables, but
 * only when P7B2BEmployeeCache.EnableB2B is set. Update works on that same object: it checks for
 * changes and sends flags and comments for single-record sections as scalar parameters. It sends
 * multi-row collections as XML parameters built by the private helpers, runs the update procedure
 * inside a DatabaseTransaction, and rebuilds b2bOutEmployee from the returned tables. Load must
 * run before Update, because Update reads the field without a null check.
 * CanUpdateAuthenticatedData answers separately whether the current user may write through this
 * process.
 */
using System.Data;
using System.Data.SqlTypes;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	#region EditAuthorisation Class

	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.WSDL)]
	public sealed class EditAuthorisation : AbstractProcess
	{
		/// <summary>
		/// Holds the employee between Load and Update. It is null before the first Load, after
		/// Clear, and after a Load made while B2B is disabled. A successful Update replaces it with
		/// a new object built from the update procedure's result.
		/// </summary>
		private SYMETRO.Entities.B2BEmployee b2bOutEmployee;
		/// <summary>
		/// Added as a validation error on the loaded employee when Update finds nothing to save,
		/// and Update then returns false.
		/// </summary>
		private static readonly string NO_CHANGE_ERROR_MESSAGE = "There are no changes to save";

		/// <summary>
		/// Returns the same instance as the field, so the helpers below can read through either one
		/// and get the same object.
		/// </summary>
		public SYMETRO.Entities.B2BEmployee B2BOutEmployee
		{
			get { return this.b2bOutEmployee; }
		}

		/// <summary>
		/// Runs once, before the first use of the type. It adds the authorise exception type to the
		/// shared list on DatabaseException and fills PersonCache. Update catches that exception
		/// type apart from other DatabaseException instances.
		/// </summary>
		static EditAuthorisation()
		{
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add( typeof(SYMETRO.Processes.DatabaseAuthoriseUpdateException) );
			PersonCache.Populate();
		}

		/// <summary>
		/// Fills P7B2BEmployeeCache on every construction. Load and Update read its EnableB2B flag.
		/// </summary>
		public EditAuthorisation() : base()
		{
			SYMETRO.Entities.P7B2BEmployeeCache.Populate();
		}

		/// <summary>
		/// After Clear, Load has to be called again before Update, because Update dereferences the
		/// employee when B2B is enabled.
		/// </summary>
		public void Clear()
		{
			this.b2bOutEmployee = null;
		}

		/// <summary>
		/// The procedure name comes from the DatabaseCommand attribute on this method. NoInlining
		/// keeps Load as its own frame at run time, so the attribute stays tied to this method.
		/// </summary>
		[DatabaseCommandCreator.DatabaseCommand( "symetro.per_pix_EditAuthorisation_Load" )]
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public void Load( int personID )
		{

			IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;

			// The person parameter is added even when B2B is disabled. In that case the command is
			// never executed and the field keeps whatever it held before.
			DatabaseCommandCreator.addCommandParameter( dbCommand, "@person_id", personID );

			if(SYMETRO.Entities.P7B2BEmployeeCache.EnableB2B)
			{
				DataSet dataSet = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet( dbCommand );

				// Populate reads all result tables. ClearChangeFlag then marks the fresh data as
				// unchanged, so ExportChanged stays false until the user edits something.
				this.b2bOutEmployee = new SYMETRO.Entities.B2BEmployee( false );
				this.b2bOutEmployee.Populate( dataSet.Tables );
				this.b2bOutEmployee.ClearChangeFlag();
			}
		}

		[DatabaseCommandCreator.DatabaseCommand( "symetro.per_pix_EditAuthorisation_Update" )]
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public bool Update()
		{
            // Stays false for a read-only process, for a caught DatabaseException, and on the
            // early no-change return.
            bool updateSucceded = false;
			// ReadOnly comes from AbstractProcess. When it is true, nothing is sent and false is
			// returned.
			if ( !this.ReadOnly )
			{
                // With B2B enabled and no export change, the error is recorded and no database
                // call is made. With B2B disabled this check is skipped, and the procedure runs
                // with no parameters at all.
                if (SYMETRO.Entities.P7B2BEmployeeCache.EnableB2B && !B2BOutEmployee.ExportChanged())
                {
                    b2bOutEmployee.ValidationErrors.Add(new SYMETRO.Entities.ValidationError(NO_CHANGE_ERROR_MESSAGE, "", null));
                    return false;
                }
				try
                {
					IDbCommand dbCommand = createDatabaseCommandFromAttribute();
					dbCommand.CommandType = CommandType.StoredProcedure;

					if(SYMETRO.Entities.P7B2BEmployeeCache.EnableB2B)
					{
						int i_true = 1;
						int i_false = 0;

						// The ID and row version are sent on every update, whether or not anything
						// in the base person changed.
						DatabaseCommandCreator.addCommandParameter( dbCommand, "@b2b_person_id", this.b2bOutEmployee.BasePerson.ID );
						DatabaseCommandCreator.addCommandParameter( dbCommand, "@b2b_base_person_rowversion", this.b2bOutEmployee.BasePerson.RowVersion );

                        // Each section's issend and comment pair is added only when its action or
                        // its comment changed. issend is 1 when the action changed and 0 when only
                        // the comment changed. For example, a base person with UserActionEnum
                        // Unchanged and an edited comment sends issend 0 plus the comment. With
                        // neither changed, both parameters are left out of the command.
                        if (this.b2bOutEmployee.BasePerson.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged || this.b2bOutEmployee.BasePerson.CommentAttribute.Changed())
                        {
                            DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_base_person_issend", b2bOutEmployee.BasePerson.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged ? i_true : i_false);
                            DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_base_person_comment", this.b2bOutEmployee.BasePerson.Comment);
                        }

                        if (this.b2bOutEmployee.BasicDetails.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged || this.b2bOutEmployee.BasicDetails.CommentAttribute.Changed())
                        {
                            DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_basic_details_issend", b2bOutEmployee.BasicDetails.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged ? i_true : i_false);
                            DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_basic_details_comment", this.b2bOutEmployee.BasicDetails.Comment);
                        }

                        if (this.b2bOutEmployee.EmploymentDetail.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged || this.b2bOutEmployee.EmploymentDetail.CommentAttribute.Changed())
                        {
                            DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_employment_detail_issend", b2bOutEmployee.EmploymentDetail.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged ? i_true : i_false);
                            DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_employment_detail_comment", this.b2bOutEmployee.EmploymentDetail.Comment);
                        }

                        if (this.b2bOutEmployee.PayeeInformation.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged || this.b2bOutEmployee.PayeeInformation.CommentAttribute.Changed())
                        {
                            DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_payee_information_issend", b2bOutEmployee.PayeeInformation.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged ? i_true : i_false);
                            DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_payee_information_comment", this.b2bOutEmployee.PayeeInformation.Comment);
                        }

                        // Each XML helper returns null when nothing in its collection changed.
                        // getExportB2BContractsSaveXML also copies each qualifying contract's
                        // UserActionEnum onto that contract's scales and allowances. The scale and
                        // allowance helpers then read those copied values, so this call must stay
                        // before the next two.
                        DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_contract_xml", getExportB2BContractsSaveXML());

						DatabaseCommandCreator.addCommandParameter( dbCommand, "@b2b_contract_scale_xml", getExportB2BContractScalesSaveXML() );

						DatabaseCommandCreator.addCommandParameter( dbCommand, "@b2b_contract_allowance_xml", getExportB2BContractAllowancesSaveXML() );

						DatabaseCommandCreator.addCommandParameter( dbCommand, "@b2b_contract_suspension_xml", getExportB2BContractSuspensionsSaveXML() );

						DatabaseCommandCreator.addCommandParameter( dbCommand, "@b2b_contract_role_xml", getExportB2BContractRolesSaveXML() );

						DatabaseCommandCreator.addCommandParameter( dbCommand, "@b2b_address_xml", getExportB2BAddresssSaveXML() );

						// Only the first previous name is considered. The Count guard avoids
						// indexing an empty list.
						if(this.b2bOutEmployee.PreviousNames.Count > 0)
						{
							if (this.b2bOutEmployee.PreviousNames[0].UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged || this.b2bOutEmployee.PreviousNames[0].CommentAttribute.Changed())
                            {
                                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_previousname_issend", this.b2bOutEmployee.PreviousNames[0].UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged ? i_true : i_false);
                                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_previousname_comment", this.b2bOutEmployee.PreviousNames[0].Comment);
                            }
						}

						// As with previous names, only the first telephone is examined, and an
						// empty list adds no parameters.
						if(this.b2bOutEmployee.Telephones.Count > 0)
						{
							if (this.b2bOutEmployee.Telephones[0].UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged || this.b2bOutEmployee.Telephones[0].CommentAttribute.Changed())
                            {
                                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_telephone_issend", this.b2bOutEmployee.Telephones[0].UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged ? i_true : i_false);
                                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_telephone_comment", this.b2bOutEmployee.Telephones[0].Comment);
                            }
						}

						DatabaseCommandCreator.addCommandParameter( dbCommand, "@b2b_absence_xml", getExportB2BAbsencesSaveXML() );

						DatabaseCommandCreator.addCommandParameter( dbCommand, "@b2b_qualification_xml", getExportB2BQualificationsSaveXML() );

					}

                    // The command runs inside the transaction scope and is committed explicitly.
                    // Any exception thrown before Commit leaves the block through Dispose and goes
                    // on to the catch handlers below.
                    using (DatabaseTransaction transaction = new DatabaseTransaction())
                    {
                        // Unlike Load, this passes false as the second argument to
                        // RetrieveDataSet.
                        DataSet dataSet = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(dbCommand, false);
                        updateSucceded = true;

                        transaction.Commit();

                        // The employee is rebuilt from the tables the update procedure returns.
                        // The caller then sees the saved state with all change flags cleared, and
                        // the next Update with no further edits meets the no-change check.
                        this.b2bOutEmployee = new SYMETRO.Entities.B2BEmployee(false);
                        this.b2bOutEmployee.Populate(dataSet.Tables);
                        this.b2bOutEmployee.ClearChangeFlag();
                    }
				}
				catch (DatabaseAuthoriseUpdateException exception)
				{
					// This handler comes before the broader DatabaseException handler and reports
					// the exception's ErrorMessage rather than Message. Both handlers clear the
					// change flags on the existing employee and leave the return value false.
					// Exceptions of any other type propagate to the caller.
					SYMETRO.Entities.Cache.StatusMessage( exception.ErrorMessage, SYMETRO.Entities.UserMessageEventEnum.DatabaseDemandsAuthority );
					this.b2bOutEmployee.ClearChangeFlag();					
				}
				catch (SYMETRO.Entities.DatabaseException exception)
				{
					SYMETRO.Entities.Cache.StatusMessage( exception.Message, SYMETRO.Entities.UserMessageEventEnum.DatabaseDemandsAuthority );
					this.b2bOutEmployee.ClearChangeFlag();
				}
			}
            return updateSucceded;
		}

        #region getXML uric aren't comparing properly... ugly hack in place to solve

        /// <summary>
        /// Uses two passes over the absences. The first returns null when no absence has a changed
        /// action or comment, so the parameter is sent as null. The second pass adds an extra
        /// filter on ExportState. For example, an absence whose action changed but whose
        /// ExportState is Unchanged and whose comment is unchanged passes the first test yet adds
        /// no row.
        /// </summary>
        private string getExportB2BAbsencesSaveXML()
        {
            bool existsChange = false;
            foreach (SYMETRO.Entities.B2BAbsence b2bAbsence in this.B2BOutEmployee.Absences)
            {
                if (b2bAbsence.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged ||
                   b2bAbsence.CommentAttribute.Changed())
                {
                    existsChange = true;
                    break;
                }
            }
            if (!existsChange)
            {
                return null;
            }

            SYMETRO.Entities.DatabaseXMLParameter xmlParameter = new SYMETRO.Entities.DatabaseXMLParameter();
            foreach (SYMETRO.Entities.B2BAbsence b2bAbsence in this.B2BOutEmployee.Absences)
            {
                if (b2bAbsence.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged ||
                   b2bAbsence.CommentAttribute.Changed())
                {
                    if (b2bAbsence.ExportState != SYMETRO.Entities.B2BExportMessageStateEnum.Unchanged ||
                        b2bAbsence.CommentAttribute.Changed())
                    {
                        this.buildExportB2BAbsenceDataSaveXML(b2bAbsence, xmlParameter);
                    }
                }
            }

            // The column names follow the order in which buildExportB2BAbsenceDataSaveXML appends
            // the ID, selected state and comment.
            return xmlParameter.XMLContent("bb_per_export_absence_id", "bb_per_queue_message_type_id", "comment");
        }

        /// <summary>
        /// The filter above tests ExportState, but the row carries SelectedExportState.
        /// </summary>
        private void buildExportB2BAbsenceDataSaveXML(
            SYMETRO.Entities.B2BAbsence b2bAbsence, 
            SYMETRO.Entities.DatabaseXMLParameter xmlParameter)
        {
            xmlParameter.AppendData(new object[] { 
				b2bAbsence.ID, 
				b2bAbsence.SelectedExportState,
                b2bAbsence.Comment,
                null });
        }

        /// <summary>
        /// Uses the same two-pass scheme as the absences, including the extra ExportState filter in
        /// the second pass.
        /// </summary>
        private string getExportB2BQualificationsSaveXML()
        {
            bool existsChange = false;
            foreach (SYMETRO.Entities.B2BQualification b2bQualification in this.B2BOutEmployee.Qualifications)
            {
                if (b2bQualification.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged ||
                   b2bQualification.CommentAttribute.Changed())
                {
                    existsChange = true;
                    break;
                }
            }
            if (!existsChange)
            {
                return null;
            }

            SYMETRO.Entities.DatabaseXMLParameter xmlParameter = new SYMETRO.Entities.DatabaseXMLParameter();
            foreach (SYMETRO.Entities.B2BQualification b2bQualification in this.B2BOutEmployee.Qualifications)
            {
                if (b2bQualification.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged ||
                   b2bQualification.CommentAttribute.Changed())
                {
                    if (b2bQualification.ExportState != SYMETRO.Entities.B2BExportMessageStateEnum.Unchanged ||
                        b2bQualification.CommentAttribute.Changed())
                    {
                        this.buildExportB2BQualificationDataSaveXML(b2bQualification, xmlParameter);
                    }
                }
            }

            return xmlParameter.XMLContent("bb_per_export_qualification_id", "bb_per_queue_message_type_id", "comment");
        }

        private void buildExportB2BQualificationDataSaveXML(
            SYMETRO.Entities.B2BQualification b2bQualification, 
            SYMETRO.Entities.DatabaseXMLParameter xmlParameter)
        {
            xmlParameter.AppendData(new object[] { 
				b2bQualification.ID, 
				b2bQualification.SelectedExportState,
                b2bQualification.Comment,
                null });
        }

        /// <summary>
        /// Uses the same two-pass scheme as the absences. For each contract that passes both
        /// filters, it also overwrites the UserActionEnum of that contract's scales and allowances
        /// with the contract's own value. For example, a contract whose action is Unchanged but
        /// whose comment changed gives all its scales and allowances Unchanged. Those children then
        /// drop out of the scale and allowance XML even if they had been edited.
        /// </summary>
        private string getExportB2BContractsSaveXML()
        {
            bool existsChange = false;
            foreach (SYMETRO.Entities.B2BContract b2bContract in this.B2BOutEmployee.Contracts)
            {
                if (b2bContract.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged
                    || b2bContract.CommentAttribute.Changed())
                {
                    existsChange = true;
                    break;
                }
            }
            if (!existsChange)
            {
                return null;
            }

            SYMETRO.Entities.DatabaseXMLParameter xmlParameter = new SYMETRO.Entities.DatabaseXMLParameter();
            foreach (SYMETRO.Entities.B2BContract b2bContract in this.B2BOutEmployee.Contracts)
            {
                if (b2bContract.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged
                    || b2bContract.CommentAttribute.Changed())
                {
                    if (b2bContract.ExportState != SYMETRO.Entities.B2BExportMessageStateEnum.Unchanged
                        || b2bContract.CommentAttribute.Changed())
                    {
                        this.buildExportB2BContractDataSaveXML(b2bContract, xmlParameter);
                        // The copied values stay on the child objects, and the scale and allowance
                        // helpers rely on them when they run afterwards.
                        foreach (SYMETRO.Entities.B2BScale b2bScale in b2bContract.B2BScales)
                        {
							b2bScale.UserActionEnum = b2bContract.UserActionEnum;
                        }

						foreach (SYMETRO.Entities.B2BAllowance b2bAllowance in b2bContract.B2BAllowances)
						{
							b2bAllowance.UserActionEnum = b2bContract.UserActionEnum;
						}
                    }
                }
            }

            return xmlParameter.XMLContent("bb_per_export_contract_id", "bb_per_queue_message_type_id", "comment");
        }

        private void buildExportB2BContractDataSaveXML(
            SYMETRO.Entities.B2BContract b2bContract, 
            SYMETRO.Entities.DatabaseXMLParameter xmlParameter)
        {
            xmlParameter.AppendData(new object[] { 
				b2bContract.ID, 
				b2bContract.SelectedExportState,
                b2bContract.Comment,
                null });
        }

        /// <summary>
        /// Addresses are filtered only on action or comment change. Unlike absences, qualifications
        /// and contracts, there is no ExportState test.
        /// </summary>
        private string getExportB2BAddresssSaveXML()
        {
            bool existsChange = false;
            foreach (SYMETRO.Entities.B2BAddress b2bAddress in this.B2BOutEmployee.Addresss)
            {
                if (b2bAddress.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged ||
                   b2bAddress.CommentAttribute.Changed())
                {
                    existsChange = true;
                    break;
                }
            }
            if (!existsChange)
            {
                return null;
            }

            SYMETRO.Entities.DatabaseXMLParameter xmlParameter = new SYMETRO.Entities.DatabaseXMLParameter();
            foreach (SYMETRO.Entities.B2BAddress b2bAddress in this.B2BOutEmployee.Addresss)
            {
                if (b2bAddress.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged ||
                   b2bAddress.CommentAttribute.Changed())
                {
                    this.buildExportB2BAddressDataSaveXML(b2bAddress, xmlParameter);
                }
            }
            return xmlParameter.XMLContent("bb_per_export_address_id", "bb_per_queue_message_type_id", "comment");
        }

        private void buildExportB2BAddressDataSaveXML(
            SYMETRO.Entities.B2BAddress b2bAddress, 
            SYMETRO.Entities.DatabaseXMLParameter xmlParameter)
        {
            xmlParameter.AppendData(new object[] { 
				b2bAddress.ID, 
				b2bAddress.SelectedExportState,
                b2bAddress.Comment,
                null });
        }

        /// <summary>
        /// Roles from every contract are gathered into one flat XML. The inner break only leaves
        /// the role loop, so the outer check is needed to stop scanning the remaining contracts
        /// once a change is found.
        /// </summary>
        private string getExportB2BContractRolesSaveXML()
        {
            bool existsChange = false;
            foreach (SYMETRO.Entities.B2BContract b2bContract in this.B2BOutEmployee.Contracts)
            {
                foreach (SYMETRO.Entities.B2BRole b2bRole in b2bContract.B2BRoles)
                {
                    if (b2bRole.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged ||
                       b2bRole.CommentAttribute.Changed())
                    {
                        existsChange = true;
                        break;
                    }
                }
                if (existsChange)
                {
                    break;
                }
            }
            if (!existsChange)
            {
                return null;
            }

            SYMETRO.Entities.DatabaseXMLParameter xmlParameter = new SYMETRO.Entities.DatabaseXMLParameter();
            foreach (SYMETRO.Entities.B2BContract b2bContract in this.B2BOutEmployee.Contracts)
            {
                foreach (SYMETRO.Entities.B2BRole b2bRole in b2bContract.B2BRoles)
                {
                    if (b2bRole.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged ||
                       b2bRole.CommentAttribute.Changed())
                    {
                        this.buildExportB2BRoleSaveXML(b2bRole, xmlParameter);
                    }
                }
            }

            return xmlParameter.XMLContent("bb_per_export_contract_role_id", "bb_per_queue_message_type_id", "comment");
        }

        private void buildExportB2BRoleSaveXML(
            SYMETRO.Entities.B2BRole b2bRole, 
            SYMETRO.Entities.DatabaseXMLParameter xmlParameter)
        {
            // Role rows carry three values, matching the three column names used above.
            xmlParameter.AppendData(new object[] { 
				b2bRole.ID, 
				b2bRole.SelectedExportState,
                b2bRole.Comment });
        }

        /// <summary>
        /// Reads scale actions after getExportB2BContractsSaveXML has overwritten them from their
        /// contracts, so the result depends on that earlier call in Update.
        /// </summary>
        private string getExportB2BContractScalesSaveXML()
        {
            bool existsChange = false;
            foreach (SYMETRO.Entities.B2BContract b2bContract in this.B2BOutEmployee.Contracts)
            {
                foreach (SYMETRO.Entities.B2BScale b2bScale in b2bContract.B2BScales)
                {
                    if (b2bScale.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged ||
                       b2bScale.CommentAttribute.Changed())
                    {
                        existsChange = true;
                        break;
                    }
                }
                if (existsChange)
                {
                    break;
                }
            }
            if (!existsChange)
            {
                return null;
            }

            SYMETRO.Entities.DatabaseXMLParameter xmlParameter = new SYMETRO.Entities.DatabaseXMLParameter();
            foreach (SYMETRO.Entities.B2BContract b2bContract in this.B2BOutEmployee.Contracts)
            {
                foreach (SYMETRO.Entities.B2BScale b2bScale in b2bContract.B2BScales)
                {
                    if (b2bScale.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged ||
                       b2bScale.CommentAttribute.Changed())
                    {
                        // Every scale under every contract is considered, whether or not its
                        // contract added a row to the contract XML.
                        this.buildExportB2BScaleSaveXML(b2bScale, xmlParameter);
                    }
                }
            }

            return xmlParameter.XMLContent("bb_per_export_contract_scale_id", "bb_per_queue_message_type_id", "comment");
        }

        private void buildExportB2BScaleSaveXML(
            SYMETRO.Entities.B2BScale b2bScale, 
            SYMETRO.Entities.DatabaseXMLParameter xmlParameter)
        {
            xmlParameter.AppendData(new object[] { 
				b2bScale.ID, 
				b2bScale.SelectedExportState,
                b2bScale.Comment });
        }
		
		/// <summary>
		/// Like the scales, allowance actions here are the values copied from their contracts when
		/// the contract XML was built earlier in Update.
		/// </summary>
		private string getExportB2BContractAllowancesSaveXML()
        {
            bool existsChange = false;
            foreach (SYMETRO.Entities.B2BContract b2bContract in this.B2BOutEmployee.Contracts)
            {
				foreach (SYMETRO.Entities.B2BAllowance b2bAllowance in b2bContract.B2BAllowances)
                {
					if (b2bAllowance.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged ||
					   b2bAllowance.CommentAttribute.Changed())
                    {
                        existsChange = true;
                        break;
                    }
                }
                if (existsChange)
                {
                    break;
                }
            }
            if (!existsChange)
            {
                return null;
            }

            SYMETRO.Entities.DatabaseXMLParameter xmlParameter = new SYMETRO.Entities.DatabaseXMLParameter();
            foreach (SYMETRO.Entities.B2BContract b2bContract in this.B2BOutEmployee.Contracts)
            {
				foreach (SYMETRO.Entities.B2BAllowance b2bAllowance in b2bContract.B2BAllowances)
                {
					if (b2bAllowance.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged ||
					   b2bAllowance.CommentAttribute.Changed())
                    {
						this.buildExportB2BAllowanceDataSaveXML(b2bAllowance, xmlParameter);
                    }
                }
            }

			return xmlParameter.XMLContent("bb_per_export_contract_allowance_id", "bb_per_queue_message_type_id", "comment");
        }

        private void buildExportB2BAllowanceDataSaveXML(
			SYMETRO.Entities.B2BAllowance b2bAllowance, 
            SYMETRO.Entities.DatabaseXMLParameter xmlParameter)
        {
            xmlParameter.AppendData(new object[] { 
				b2bAllowance.ID, 
				b2bAllowance.SelectedExportState,
                b2bAllowance.Comment,
                null });
        }

		/// <summary>
		/// The null test counts comment changes, but rows are added only for suspensions whose
		/// action changed, and the comment is not sent. For example, a suspension with only an
		/// edited comment makes this return non-null XML that holds no rows.
		/// </summary>
		private string getExportB2BContractSuspensionsSaveXML()
		{
			bool existsChange = false;
			foreach (SYMETRO.Entities.B2BContract b2bContract in this.B2BOutEmployee.Contracts)
			{
				foreach (SYMETRO.Entities.B2BContractSuspension b2bContractSuspension in b2bContract.B2BContractSuspensions)
				{
					if (b2bContractSuspension.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged ||
					   b2bContractSuspension.CommentAttribute.Changed())
					{
						existsChange = true;
						break;
					}
				}
				if (existsChange)
				{
					break;
				}
			}
			if (!existsChange)
			{
				return null;
			}

			SYMETRO.Entities.DatabaseXMLParameter xmlParameter = new SYMETRO.Entities.DatabaseXMLParameter();
			foreach (SYMETRO.Entities.B2BContract b2bContract in this.B2BOutEmployee.Contracts)
			{
				foreach (SYMETRO.Entities.B2BContractSuspension b2bContractSuspension in b2bContract.B2BContractSuspensions)
				{
					if (b2bContractSuspension.UserActionEnum != SYMETRO.Entities.UserActionEnum.Unchanged)
					{
						this.buildExportB2BSuspensionDataSaveXML(b2bContractSuspension, xmlParameter);
					}
				}
			}

			// Only two columns are named, because suspension rows carry just the ID and the
			// selected export state.
			return xmlParameter.XMLContent("bb_per_export_contract_suspension_id", "bb_per_queue_message_type_id");
		}

		private void buildExportB2BSuspensionDataSaveXML(
			SYMETRO.Entities.B2BContractSuspension b2bContractSuspension,
			SYMETRO.Entities.DatabaseXMLParameter xmlParameter)
		{
			xmlParameter.AppendData(new object[] { 
				b2bContractSuspension.ID, 
				b2bContractSuspension.SelectedExportState });
		}

		#endregion getXML uric aren't comparing properly... ugly hack in place to solve

        /// <summary>
        /// The answer is false when the EditAuthorisation permission is missing or read-only, or
        /// when the process is not available. Otherwise it depends on whether updates are permitted
        /// in the Authority information domain. It does not read any instance's ReadOnly, so it can
        /// be asked before a process is created.
        /// </summary>
        public static bool CanUpdateAuthenticatedData()
        {
            SYMETRO.Entities.ProcessPermission permission = SYMETRO.Entities.Cache.ProcessPermissions.Item("EditAuthorisation");
            bool readOnly = permission == null || permission.ReadOnly || !SYMETRO.Entities.Cache.ProcessAvailable("EditAuthorisation");
            return !readOnly && SYMETRO.Entities.Cache.InformationDomains.UpdatePermitted(SYMETRO.Entities.InformationDomainEnum.Authority);
        }
	}

	#endregion

}
