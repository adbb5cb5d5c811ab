/*
 * Runs the fees bill-assignment step. The constructor loads FeesCache and creates an empty
 * FeesAssignBill. Populate fills that entity from the first row of one stored procedure. Save
 * sends the entity's settings, the two sort directions held here and the students as XML to a
 * second procedure inside a DatabaseTransaction. After commit it reads back the return code and
 * two output counts, shows a status message, clears the student list and calls Populate again.
 * GetChargeableStudents separately runs a third procedure over a given student list, and
 * validation and change tracking go to the entity.
 */
using System.Data;

using SYMETRO.Entities;
using System.Data.SqlClient;

namespace SYMETRO.Processes
{
	/// <summary> 
	/// Process for the Fees Assign Bill screen.                                     
	/// </summary>
    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.PDF)]
	public sealed class FeesAssignBillDetail : ProcessBase
	{
		#region Declarations
        /// <summary>
        /// Return value of the save procedure, read only after a committed Save; it stays at the
        /// int default of 0 before that.
        /// </summary>
        int intRetCode;

		// This is what we manage.
		private FeesAssignBill assignBill;

        private int noOfBillsAssigned;
        
        /// <summary>
        /// Holds the number of pupils that already have bills for the assigned term and
        /// were assigned bills
        /// </summary>
        private int noOfPupilsAssigned;

        #region Public Properties

        /// <summary>
        /// Gets or sets a reference to the main assign bill entity.
        /// </summary>
        public FeesAssignBill AssignBill
        {
            set
            {
                assignBill = value;
            }			
            get
            {
                return assignBill;
            }
        }
		public bool SortOrderDirection   // this is persisted
		{
			get{return sortOrderDirection.Value;}
			set{sortOrderDirection.Value = value;}			
		}
		public bool ThenByDirection   // this is persisted
		{
			get
			{
				return thenByDirection.Value;
			}
			set
			{
				thenByDirection.Value = value;
			}			
		}

        public int NoOfBillsAssigned
        {
            get
            {
                return noOfBillsAssigned;
            }
        }

        /// <summary>
        /// Gets the number of pupils that already have bills for the assigned term and
        /// were assigned bills
        /// </summary>
        public int NoOfPupilsAssigned
        {
            get
            {
                return noOfPupilsAssigned;
            }
        }

		public BoolAttribute SortOrderDirectionAttribute
		{
			get
			{
				return sortOrderDirection;
			}
		}

		public BoolAttribute ThenByDirectionAttribute
		{
			get
			{
				return thenByDirection;
			}
		}
        #endregion			

		/// <summary>
		/// Both direction flags are BoolAttributes so they can be bound through the ...Attribute
		/// properties above; the bool properties only wrap their Value.
		/// </summary>
		private BoolAttribute sortOrderDirection = new BoolAttribute(InformationDomainEnum.DataLoad);
		private BoolAttribute thenByDirection = new BoolAttribute(InformationDomainEnum.DataLoad);
        #endregion

        public int GetRetCode
        {
            get
            {
                return intRetCode;
            }
        }

        #region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public FeesAssignBillDetail()
		{
			assignBill = new FeesAssignBill();

            // get the static Fees data loaded automatically
            FeesCache.Populate();
        }

        /// <summary>
        /// Runs once before the type is first used, adding FeesDatabaseExceptionSettingsMissing to
        /// the shared registered list; Save catches exactly this type.
        /// </summary>
        static FeesAssignBillDetail()
        {
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionSettingsMissing));
        }
        #endregion

        #region Database Methods
		/// <summary>
		/// Populates the posting reference.
		/// </summary>
		[DatabaseCommandAttribute("symetro.fees_pix_FeesAssignBillDetail_Populate")] 
        public void Populate()
		{
			// The AssignBill setter accepts null, so the entity is recreated here before it is
			// filled.
			if (assignBill == null)
			{
				assignBill = new FeesAssignBill();
			}
			
			IDbCommand cmd = createDatabaseCommandFromAttribute();

			cmd.CommandType = CommandType.StoredProcedure;

			Database database = Cache.CurrentDatabase;

			DataSet data = database.RetrieveDataSet(cmd);

			// With no table or no rows the entity keeps its current values, yet its change flags
			// are still cleared below.
			if (data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0)
			{
				assignBill.Populate(data.Tables[0].Rows[0]);
			}
			assignBill.ClearChangeFlags();
        }

		/// <summary>
		/// Saves the details. 
		/// </summary>
		[DatabaseCommandAttribute("symetro.fees_pix_FeesAssignBillDetail_Save")] 
        public bool Save()
		{   
            bool result = false;

			IDbCommand cmd = createDatabaseCommandFromAttribute();

			cmd.CommandType = CommandType.StoredProcedure;
			
			DatabaseCommandCreator.addCommandParameter(cmd, "@next_bill_number", assignBill.NextBillNoAttribute);
            DatabaseCommandCreator.addCommandParameter(cmd, "@sort_order", assignBill.SortOrderAttribute);
            DatabaseCommandCreator.addCommandParameter(cmd, "@then_by", assignBill.ThenByAttribute);
            DatabaseCommandCreator.addCommandParameter(cmd, "@interim_only", assignBill.InterimChargesOnly);
            DatabaseCommandCreator.addCommandParameter(cmd, "@sort_order_direction", SortOrderDirection);
            DatabaseCommandCreator.addCommandParameter(cmd, "@then_by_direction", ThenByDirection);
            DatabaseCommandCreator.addCommandParameter(cmd, "@student_xml", assignBill.Students.GetSaveXMLContent());
            // The return and output parameters start from the current field values; the new values
            // are read only after the command runs and commits.
            DatabaseCommandCreator.addCommandParameter(cmd, "@return_code", intRetCode, ParameterDirection.ReturnValue);

            DatabaseCommandCreator.addCommandParameter(cmd, "@NumberOfBillsCreated", noOfBillsAssigned, ParameterDirection.Output);
            DatabaseCommandCreator.addCommandParameter(cmd, "@numberOfPupilsAssigned", noOfPupilsAssigned, ParameterDirection.Output);
            DatabaseCommandCreator.addCommandParameter(cmd, "@user_id", Cache.CurrentUser.UserID);

            // 28800 seconds is 8 hours.
            cmd.CommandTimeout = 28800; // wait for 8 hours to finish, if it's  greater that it'll thru an exception
                  
			try
			{
				using (DatabaseTransaction transaction = new DatabaseTransaction())
				{
					// Execute, then commit, then read results: if the command throws, Commit and
					// the reads below are skipped, and only the settings-missing exception is
					// caught.
					Cache.CurrentDatabase.ExecuteNoResult(cmd);
					transaction.Commit();
					assignBill.ClearChangeFlags();

                    // These casts need the parameters to be SqlParameters holding integers; for
                    // example a created count of 3 gives the message "3 bill(s) generated".
                    intRetCode = (int)((SqlParameter)cmd.Parameters["@return_code"]).Value;
                    noOfBillsAssigned = (int)((SqlParameter)cmd.Parameters["@NumberOfBillsCreated"]).Value;
                    noOfPupilsAssigned = (int)((SqlParameter)cmd.Parameters["@numberOfPupilsAssigned"]).Value;

                    if (noOfBillsAssigned > 0)
                    {
                        Cache.StatusMessage(noOfBillsAssigned + " bill(s) generated");
                    }
                    else
                    {
                        Cache.StatusMessage("No bills generated.");
                    }
                    result = true;
                    // The student selection is emptied, then Populate reloads the entity from the
                    // database, all still inside the transaction block.
                    assignBill.Students = new FeesStudentSummarys();
                    this.Populate();
				}
			}
			catch (FeesDatabaseExceptionSettingsMissing ex)
			{				
                // The settings-missing failure turns into an error status message and a false
                // result; any other exception reaches the caller.
                Cache.StatusMessage(ex.Message, UserMessageEventEnum.Error);
                result = false;
			}

            return result;
		}

        [DatabaseCommandAttribute("symetro.Fees_pix_FeesAssignBillDetail_GetChargeableStudents")] 
        public FeesStudentSummarys GetChargeableStudents(FeesStudentSummarys student)
		{
			// A null list returns this empty collection without touching the database.
			FeesStudentSummarys chargeableStudents = new FeesStudentSummarys();
            if (student == null)
            { return chargeableStudents; }

			IDbCommand cmd = createDatabaseCommandFromAttribute();

			cmd.CommandType = System.Data.CommandType.StoredProcedure;
			
			DatabaseCommandCreator.addCommandParameter(cmd, "@student_xml", student.GetSaveXMLContent());

            Database database = Cache.CurrentDatabase;

			DataSet data = database.RetrieveDataSet(cmd);

            // Unlike Populate, this indexes Tables[0] with no table-count check; an empty result
            // returns the empty collection with no flag clearing.
            if (data.Tables[0].Rows.Count > 0)
            {
                chargeableStudents.Populate(data.Tables[0]);
                chargeableStudents.ClearChangeFlag();
            }

            return chargeableStudents;
		}
        #endregion


		#region IValidateable Methods
		/// <summary>
		/// Validity is whatever the FeesAssignBill entity reports; this process adds no checks of
		/// its own.
		/// </summary>
		public bool Valid()
		{
           return assignBill.Valid();
		}		
		#endregion IValidateable Methods

        #region IDataPersistent members
		/// <summary>
		/// Clear all attributes changed flags.
		/// </summary>
        public void ClearChangeFlags()
        {
            assignBill.ClearChangeFlags();
        }
        
        /// <summary>
		/// Returns true if any single attribute has changed.
		/// </summary>
		/// <returns></returns>
		public bool Changed() 
		{ 
			return assignBill.Changed();
		}

		#endregion
	}
}
