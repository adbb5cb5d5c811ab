using System;
using System.Data;
using System.Data.SqlClient;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Fee chargecode detail viewing and updating.
	/// </summary>
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.Public)]
	public sealed class FeesChargeCodeDetail : ProcessBase
	{
		#region Private Constants
        /// <summary>
        /// These are result-set positions in the save procedure's output when it also updates
        /// existing charges; the refreshed charge row follows them at index 4.
        /// </summary>
        const int STUDENTDATA = 0;
        const int FINANCIALRELATIONSHIPS = 1;
        const int CHARGESTABLE = 2;
        const int SIBLINGSTABLE = 3;
		#endregion Private Constants;	
        
		#region Attributes
        /// <summary>
        /// A collection of students involved with the changed charge with the current and recalculted charges and breakdowns.
        /// </summary>
		private FinancialRelationshipSummarys financialSummarys = new FinancialRelationshipSummarys();
        private FeesChargeableStudents students = new FeesChargeableStudents();

        
        /// <summary>
        /// Flag to determine if changes to the charge should be applied to existing students.
        /// </summary>
		private BoolAttribute updateExistingCharges = new BoolAttribute();
		/// <summary>
		/// Returns a boolean attribute exposing flag that shows whether the changes to the charge code are to be applied to existing students.
		/// </summary>
		public BoolAttribute UpdateExistingCharges
		{
			get { return updateExistingCharges; }
        }
        /// <summary>
        /// Holds the number of students updated as part of an update existing.
        /// </summary>
        private int studentsUpdated;
        /// <summary>
        /// Returns a read only integer value for the number of students have been updated. 
        /// </summary>
        public int StudentsUpdated
        {
            get { return studentsUpdated; }
        }
        
        /// <summary>
        /// Charge code model used to view existing or add new charge code.
        /// </summary>
		public ChargeCode chargeCode = new ChargeCode();

		/// <summary>
		/// List of validation errors.
		/// </summary>
		public ValidationErrors ValidErrors = new ValidationErrors();
		#endregion attributes;

		#region constructors
		/// <summary>
		/// Registers for duplicate record exceptions.
		/// </summary>
		static FeesChargeCodeDetail()
		{
			// Registering this type lets a duplicate-key failure in Save surface as
			// FeesDatabaseExceptionDuplicateCheck, which Save catches and turns into a validation
			// error.
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionDuplicateCheck));
		}  
        /// <summary>
        /// Creates a new charge code detail maintenance object.
        /// </summary>
		public FeesChargeCodeDetail()
		{
            //Populate the cache with the reference tables.
            FeesCache.Populate();
		}
		#endregion Constructors

		#region Methods

		#region Public
		/// <summary>
		/// Populates the charge code chargeEntity from  the database.
		/// </summary>
		/// <param name="chargeCodeId">charge code id</param>
		[DatabaseCommandAttribute("symetro.Fees_pix_FeesChargecodeDetail_Populate")]
		public void Load(int chargeCodeId)
		{
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(command, "@chargeCodeId", chargeCodeId);

			Database database = Cache.CurrentDatabase;
			DataSet dataset = database.RetrieveDataSet(command);
            populateChargeEntity(dataset.Tables[0]);
		}
        /// <summary>
        /// Populates the charge entity from a datatable
        /// </summary>
        /// <param name="dataTable">the datatable used to populate the charge entity</param>
        private void populateChargeEntity(DataTable dataTable)
        {
            chargeCode = new ChargeCode();
            // Empty ledger and VAT objects are set before populating so that a missing row still
            // leaves these references non-null.
            chargeCode.GlAccount = new FeesGeneralLedger();
            chargeCode.VatCode = new FeesVATCode();
            if (dataTable.Rows.Count > 0)
            {
                chargeCode.Populate(dataTable.Rows[0]);
            }
            chargeCode.ClearChangeFlags();
            // An ID of 0 means a new charge code, so interim can be set only before the first save
            // and is locked after it.
            chargeCode.InterimAttribute.ReadOnly = chargeCode.ID == 0 ? false : true;
        }
        /// <summary>
        /// Checks the chargecode for unauthorised lines.
        /// </summary>
        [DatabaseCommandAttribute("symetro.Fees_pix_FeesUnAuthorisedLines_Populate")]
        public void CheckUnAuthorisedLines()
        {
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(command, "@chargeCodeId", chargeCode.ChargeCodeID);
            using (DatabaseTransaction transaction = new DatabaseTransaction())
            {
                Database database = Cache.CurrentDatabase;
                DataSet dataset = database.RetrieveDataSet(command);
                transaction.Commit();
                // Reads row 0 without checking, so the procedure must always return one row.
                SqlBinding.BindAttribute(dataset.Tables[0].Rows[0], "@is_authorised", chargeCode.IsauthorisedAttribute);
            }
        }

        /// <summary>
        /// Saves charge code.
        /// </summary>
        /// <returns>Boolean specifiying whether the save was a success.</returns> 
		[DatabaseCommandAttribute("symetro.Fees_pix_FeesChargecodeDetail_Save")]
		public bool Save(int update)
		{
            bool status = false;
            //Check to see if valid.
            if (!Valid())
            {
                return status;
            }            
            //If the charge is for maths or english set the general ledger account to that of the child charge.
            if (chargeCode.CalculationMethod.CodeAttribute.Value == "ME")
            {
                ChargeCode childCharge = new ChargeCode();
                childCharge = chargeCode.Associations.GetItem(0).ChildChargeCode;
                chargeCode.GlAccount.Assign((FeesGeneralLedger)SYMETRO.Entities.FeesCache.GetGeneralLedgers().ItemByID(childCharge.GlAccount.ID));
            }

            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(command, "@ChargeCodeXML", chargeCode.BuildSaveXML());
            DatabaseCommandCreator.addCommandParameter(command, "@chargeCodeBreakDownXML", chargeCode.Associations.GetSaveXMLContent());
            DatabaseCommandCreator.addCommandParameter(command, "@userId", Cache.CurrentUser.UserID);
            DatabaseCommandCreator.addCommandParameter(command, "@updateExistingCharges", updateExistingCharges.Value);
            try
            {
                using (DatabaseTransaction transaction = new DatabaseTransaction())
                {
                    Database database = Cache.CurrentDatabase;
                    DataSet dataset = database.RetrieveDataSet(command);
                    FeesCache.Repopulate();
                    //If there is more than 4 then the update existing routine must have been executed and new rows returned
                    if (dataset.Tables.Count > 4 && updateExistingCharges.Value)
                    {
                        if (dataset.Tables[STUDENTDATA].Rows.Count > 0)
                        {
                            students.Populate(dataset.Tables[STUDENTDATA]);
                            financialSummarys.Populate(dataset.Tables[FINANCIALRELATIONSHIPS]);
                            ChargeSummarys tempCSs = new ChargeSummarys();
                            tempCSs.Populate(dataset.Tables[CHARGESTABLE]);
                            // Siblings, then relationships, then charges must all be attached
                            // before recalculate, which reads payers, their charges and the
                            // sibling position.
                            students.AssignSiblings(dataset.Tables[SIBLINGSTABLE]);

                            students.AssignRelationships(financialSummarys);
                            financialSummarys.AssignCharges(tempCSs);
                            recalculate();       
                            if (!saveRecalculated())
                            {
                                return status;
                            }
                        }                        
                        // Index 4 is the refreshed charge row that follows the four student
                        // tables.
                        populateChargeEntity(dataset.Tables[SIBLINGSTABLE + 1]);
                    }
                    else
                    {
                        populateChargeEntity(dataset.Tables[STUDENTDATA]);
                    }
                    // saveRecalculated opens its own transaction inside this one, and the outer
                    // commit happens only after both the charge and the recalculated lines are
                    // written.
                    transaction.Commit();
                    status = true;
                }
            }
            catch (FeesDatabaseExceptionDuplicateCheck ex)
            {
                Cache.StatusMessage(ex.Message, UserMessageEventEnum.WarningMessage);

                ValidationError error = new ValidationError(ex.Message, "Save Charge Code Details", this);
                chargeCode.Errors.Add(error);
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Saves recalculated when updating the charge code.
        /// </summary>
        /// <returns>Boolean specifiying whether the save was a success.</returns> 
        [DatabaseCommandAttribute("symetro.Fees_pix_FeesUpdateBillDetail_SaveRecalculated")]
        private bool saveRecalculated()
        {
            // This value is set to true only once the lines are committed; errors appear as status
            // messages and leave it false.
            bool status = false;

            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(command, "@chargeBillLine_XML", students.BuildBillLineSaveXML());
            DatabaseCommandCreator.addCommandParameter(command, "@user_Id", Cache.CurrentUser.UserID);
            Database database = Cache.CurrentDatabase;
            try
            {
                using (DatabaseTransaction transaction = new DatabaseTransaction())
                {
                    Cache.CurrentDatabase.ExecuteNoResult(command);
                    transaction.Commit();
                    status = true;
                }
            }
            catch (DatabaseException ex)
            {
                Cache.StatusMessage(ex.Message, UserMessageEventEnum.WarningMessage);
            }
            catch (SqlException ex)
            {
                Cache.StatusMessage(ex.Message, UserMessageEventEnum.WarningMessage);
            }

            return status;
        }

        /// <summary>
        /// Updates the breakdown where the sole calculation method chosen is maths english.
        /// </summary>
        /// <param name="existingAssociation"> The existing breakdown set on the charge being updated.</param>
        /// <param name="newAssociation">The new breakdown entered by the user.</param>
        public void UpdateBreakdown(ChargeCodeAssociation existingAssociation, ChargeCodeAssociation newAssociation)
        {
            existingAssociation.Assign(newAssociation);
            existingAssociation.Status = (int)ChargeCodeAssocationStatusEnum.Update;
        }

        /// <summary>
        ///  Adds a new breakdown to the charge code.
        /// </summary>
        /// <param name="chargeCodeAssociation">The new associated charge code to be added</param>
        public void AddBreakdown(ChargeCodeAssociation chargeCodeAssociation)
        {
            chargeCodeAssociation.Status = (int)ChargeCodeAssocationStatusEnum.Create;
            chargeCode.Associations.Add(chargeCodeAssociation);
        }

        /// <summary>
        /// Removes a newly added breakdown, otherwise sets the charge code association status to hidden.
        /// </summary>
        /// <param name="chargeCodeAssociation">The charge code associataion in question.</param>
        public void DeleteBreakdown(ChargeCodeAssociation chargeCodeAssociation)
        {
            // An association that was never saved is dropped outright; a saved one is marked
            // hidden so the save XML can carry its removal.
            if (chargeCodeAssociation.Status == (int)ChargeCodeAssocationStatusEnum.Create)
            {
                chargeCode.Associations.Remove(chargeCodeAssociation);
            }
            else
            {
                chargeCodeAssociation.Status = (int)ChargeCodeAssocationStatusEnum.Hidden;
            }
        }
        /// <summary>
        /// Check to see if the entity is valid.
        /// </summary>
        /// <returns>returns true if valid, false otherwise.
        /// </returns>
        public bool Valid()
        {
            bool valid = false;
            valid = chargeCode.Valid();

            return valid;
        }
        /// <summary>
        /// Resets the changed flags (sets the state to False) so it matches the database state.
        /// </summary>
        public void ClearChangeFlags()
        {
            chargeCode.ClearChangeFlags();
        }
        
        /// <summary>
        /// Returns true if the loaded model has changed.
        /// </summary>
        /// <returns>Boolean indicating status.</returns>
        public bool Changed()
        {
            if (chargeCode == null)
            {
                return false;
            }
            return chargeCode.Changed();
        }
        /// <summary>
        /// Undoes changes made to the current model by reloading from the database.
        /// </summary>
        public void UndoChanges()
        {
            // Reloads using the current ID; for an unsaved charge this is 0, which gives an empty
            // charge code.
            Load(chargeCode.ChargeCodeID);
        }
        #endregion public
	
		#region private

        /// <summary>
        /// Recalculates the students charges with the changed charge and attaches the recalculated bill lines.
        /// </summary>
        private void recalculate()
        {
            foreach (FeesChargeableStudent student in students.Value)
            {
                foreach (FinancialRelationshipSummary payer in student.Payers)
                {
                    // Recalculates using only the first charge summary for each payer, which is
                    // the changed charge returned by the save procedure.
                    payer.Recalculate(payer.ChargeSummarys[0].ChargeCode.ID);
                    //Need to do this because we need the sibling discount set as well.
                    payer.RecalculateDiscount(0, student.SiblingDiscountPosition);
                }
            }
        }
		#endregion private
		#endregion methods
	}
}
