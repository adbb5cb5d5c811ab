namespace SYMETRO.Processes
{
    using System.Data;
	using SYMETRO.Entities;

	/// <summary>
	/// Class to populate, validate and save the FeesBillingTerm Entity for the
	/// Fees Billing Terms screen.
	/// </summary>
	public sealed class FeesBillingTermDetail : ProcessBase
	{
		/// <summary>
		/// Holds the saved billing term as loaded from the database; never null after construction,
		/// and Valid and ClearChangeFlags rely on that.
		/// </summary>
		private FeesBillingTerm currentFeesBillingTerm;
		/// <summary>
		/// Set only by SetNewTerm and cleared after Load or a save that returns data; when set,
		/// Save writes this term instead of the current one.
		/// </summary>
		private FeesBillingTerm newFeesBillingTerm;

        /// <summary>
        /// Registering the duplicate check exception once per type lets Save catch it as a typed
        /// exception instead of a generic database error.
        /// </summary>
        static FeesBillingTermDetail()
        {
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionDuplicateCheck));
        }

		#region Class properties
		public FeesBillingTerm CurrentFeesBilligTerm
        {
            get { return currentFeesBillingTerm; }
            set { currentFeesBillingTerm = value; }
        }

		public FeesBillingTerm NewFeesBilligTerm
        {
            get { return newFeesBillingTerm; }
            set { newFeesBillingTerm = value; }
        }

        #region Dropdown lists
		public EntityAttribute GLYearsAttribute
		{
			get { return this.glYears; }
		}

		public EntityAttribute GLPeriodsAttribute
		{
			get { return this.glPeriods; }
		}

		public EntityAttribute EndOptionsAttribute
		{
			get { return this.endOptions; }
		}
        #endregion

        public ValidationErrors Errors = new ValidationErrors();

        #region attribute declarations
        private EntityAttribute glYears = new EntityAttribute(InformationDomainEnum.ReferenceData,
                new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetFiscalYears));

		private EntityAttribute endOptions = new EntityAttribute(InformationDomainEnum.ReferenceData,
					new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetEndOptions));

        private EntityAttribute glPeriods = new EntityAttribute(InformationDomainEnum.ReferenceData);
        #endregion
        #endregion

        #region Constructor

		/// <summary>
		/// FeesCache.Populate must run before the dropdown attributes read the fiscal years and end
		/// options from the shared cache.
		/// </summary>
		public FeesBillingTermDetail()
		{
			// Populate feesCache once to refer to the resultSet
			FeesCache.Populate();
            
			currentFeesBillingTerm = new FeesBillingTerm();
		}
        #endregion

        #region Private and protected methods

        /// <summary>
        /// Runs after every load and save because the term entity is replaced, which drops the
        /// Required flag, and the end option must start empty so it only counts as changed when the
        /// user picks one.
        /// </summary>
        private void initializeAttributes()
        {
            currentFeesBillingTerm.TermNameAttribute.Required = true;
            this.endOptions.Value = null;
        }

        #region Load
        [DatabaseCommand("symetro.Fees_pix_FeesTermEndDetail_Populate")]
		public void Load()
		{
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure; 

			Database database = Cache.CurrentDatabase;
			DataSet data = database.RetrieveDataSet(command);

			// An empty result leaves the term with its default values rather than failing.
			if( data.Tables[0].Rows.Count > 0 )
			{
				currentFeesBillingTerm.Populate (data.Tables[0].Rows[0]);
			}

            // Loading discards any pending new term so a later Save writes the loaded one.
            newFeesBillingTerm = null;

            initializeAttributes();

			// Must come after initializeAttributes, otherwise resetting the end option would show
			// as an unsaved change.
			ClearChangeFlags ();
        }
        #endregion

        #region Save
        [DatabaseCommand("symetro.Fees_pix_FeesTermEndDetail_Save")]
        public bool Save()
        {
            // Assume save fail
            bool result = false;

            // Validate the objects and if invalid don't save
            if( ! Valid() )
            {
                return false;
            }
            // find out which objects to save
            FeesBillingTerm saveObject;
            // Only one term is saved per call; a pending new term takes priority over edits to the
            // current one.
            if( newFeesBillingTerm != null )
            {
                saveObject = newFeesBillingTerm;
            }
            else
            {
                saveObject = currentFeesBillingTerm;
            }

            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;

            addCommandParameter (command, "@termId", saveObject.BillingTermIdAttribute);
            addCommandParameter (command, "@termName", saveObject.TermNameAttribute);
            // The end option is a screen level choice, so it comes from this process rather than
            // from the term being saved.
            addCommandParameter (command, "@termEndOption", this.EndOptionsAttribute);
            addCommandParameter(command, "@userId", Cache.CurrentUser.UserID);

			// Now save the data
			try
			{
				using( DatabaseTransaction tran = new DatabaseTransaction() )
				{
					Database database = Cache.CurrentDatabase;
                    DataSet data = database.RetrieveDataSet(command);

                    // With no result tables the in-memory state is kept as it was, yet the save
                    // still counts as successful.
                    if (data.Tables.Count > 0)
                    {
                        // Repopulate the objects with the retrieved data
                        this.currentFeesBillingTerm = new FeesBillingTerm();
                        if (data.Tables[0].Rows.Count > 0)
                        {
                            this.currentFeesBillingTerm.Populate(data.Tables[0].Rows[0]);
                        }
                        newFeesBillingTerm = null;
                        initializeAttributes();
                    }

                    // All BillingTerms includ the new one are saved. Now repopulate the Cache
                    FeesCache.Repopulate();
                    tran.Commit();

					result = true;
				}
			}
		    catch( FeesDatabaseExceptionDuplicateCheck e )
			{
                Cache.StatusMessage(e.Message, UserMessageEventEnum.ErrorMessage);
                result = false;
			}

			return result;
        }
        #endregion
        #region User tasks

        public void SetNewTerm()
        {
            newFeesBillingTerm = new FeesBillingTerm();
            // A term id of -1 marks a term not yet in the database, so the minimum is lowered to
            // let validation accept it.
            newFeesBillingTerm.BillingTermIdAttribute.MinValue = -1;
            newFeesBillingTerm.BillingTermIdAttribute.Value = -1;
            newFeesBillingTerm.TermNameAttribute.Required = true;
        }
        #endregion


        #endregion

        #region Public methods
		public bool Valid()
		{
			Errors.Clear();
			bool valid = true;

			// The current term is always validated, even when only a new term will be saved.
			valid = AbstractAttribute.Valid (currentFeesBillingTerm, Errors);

			if(newFeesBillingTerm != null)
			{
                // Short-circuits, so once the current term fails the new term's errors are not
                // added to Errors.
                valid = valid && AbstractAttribute.Valid(newFeesBillingTerm, Errors);
			}

			return valid;
		}


		/// <summary>
		/// This Changed() method does not consider subtypes of HOBDataItem in this class. If structure
        /// changed it has been needed to add Changed() comparisons for other HOBDataItems 
		/// </summary>
		/// <returns>bool</returns>
		public bool Changed()
		{
            bool result = false;

            if( currentFeesBillingTerm != null )
            {
                result = currentFeesBillingTerm.Changed();
            }
            if( newFeesBillingTerm != null )
            {
                result = result || newFeesBillingTerm.Changed ();
            }
            // The end option is checked separately because it is not part of either term entity.
            if( endOptions != null ) 
            {
                result = result || this.endOptions.Changed();
            }
			return result;
		}

		/// <summary>
		/// Undo all changes made to the detail by reloading from the database
		/// </summary>
		public void UnDo()
		{
			Load();
		}
        
		
		/// <summary>
		/// Clear the changed flags of this object. This should be done after details have been loaded
		/// from the database to avoid the case where the user unintentionally initiates a save on an
		/// unchanged object
		/// </summary>
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
			currentFeesBillingTerm.ClearChangeFlags();
            if ( newFeesBillingTerm != null )
            {
                newFeesBillingTerm.ClearChangeFlags();
            }
            this.endOptions.ClearChangeFlag();
		}
	    #endregion
    }
}
