/*
 * Loads, edits and saves one banking code through stored procedures, keeping the shared banking
 * code cache in step. Load picks the record by ID, or builds a new active code for a negative ID,
 * and clears change flags so the fresh object reports no changes. Save sends every field with the
 * current user's ID inside a transaction and rebuilds the object from the returned table, turning
 * duplicate code or description errors into validation errors. Undo reloads by the code's own ID.
 */
namespace SYMETRO.Processes.DinnerMoney
{
	using System.Data;
	using System.Runtime.CompilerServices;
    using SYMETRO.Entities;
    using SYMETRO.Entities.DinnerMoney;

	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Public)]
	public sealed class EditBankingCode: AbstractProcess
	{
		#region fields

		public const string PROCESS_NAME = "DinnerMoney.EditBankingCode";

		#endregion

		#region constructors

		/// <summary>
		/// Runs once before the class is first used, adding to the shared registered list the two
		/// duplicate exception types that Save catches.
		/// </summary>
		static EditBankingCode()
		{
            SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicateCode));
            SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicateDescription));
		}

		#endregion

		#region constructors

		public EditBankingCode()
			: base()
		{
			// Populates the cache when the process is built, before any Load or Save.
			Cache.Populate();
		}

		#endregion

		#region properties

		/// <summary>
		///  Whether the current user may update banking codes.
		/// </summary>
		public bool CanUpdate
		{
			get
			{
				return SYMETRO.Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.DNC_ContractControl);
			}
		}

		/// <summary>
		/// Access the BankingCode.
		/// </summary>
		public BankingCode BankingCode
		{
			get
			{
				return this.bankingCode;
			}
		}
		#endregion

		#region load and save methods

		/// <summary>
		/// Load the BankingCode associated with the given iidEntity or create a new
		/// BankingCode if the given iidEntity is null or has a negative id.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.dyn_pix_EditBankingCode_Load")]
        public bool Load(SYMETRO.Entities.IIDEntity iidEntity)
		{
			bool loadOK = false;

			// Three cases: a positive ID is read from the database, a negative ID gives a new
			// unsaved code, and a null entity or zero ID returns false with a blank code that has
			// neither Active set nor flags cleared.
			if ((iidEntity != null) && (iidEntity.ID > 0))
			{
				IDbCommand myCommand =
					this.createDatabaseCommandFromAttribute();
				myCommand.CommandType = CommandType.StoredProcedure;

				DatabaseCommandCreator.addCommandParameter(myCommand, "@banking_code_id", iidEntity.ID);

				DataTable BankingCodeDataTable = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable(myCommand);

				this.bankingCode = new BankingCode(BankingCodeDataTable);
				this.ClearChangeFlags();
				loadOK = true;
			}
			else if ((iidEntity != null) && (iidEntity.ID < 0))
			{
				this.bankingCode = new BankingCode();
				this.bankingCode.Active = true;
				// Clearing flags after setting Active keeps the new code from counting as changed
				// before the user edits it.
				this.ClearChangeFlags();

                loadOK = true;
			}

			if (!loadOK)
			{
				this.bankingCode = new BankingCode();
			}

			return loadOK;
		}

		/// <summary>
		/// If all new and changed data checks valid, then save the changes to the database
		/// and clear the change flags.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.dyn_pix_EditBankingCode_Save")]
		public bool Save()
		{
			bool saveOK = false;
			// Checks short-circuit left to right; Valid is false when no code is loaded, so a Save
			// before any Load returns false.
			if (! this.ReadOnly && this.CanUpdate && Valid())
			{
				IDbCommand myCommand =
					this.createDatabaseCommandFromAttribute();
				myCommand.CommandType = CommandType.StoredProcedure;

				//Inputs
				DatabaseCommandCreator.addCommandParameter(myCommand, "@banking_code_id", this.bankingCode.BankingCodeIDAttribute);
				
				DatabaseCommandCreator.addCommandParameter(myCommand, "@bank_code", this.bankingCode.BankCodeAttribute);
				DatabaseCommandCreator.addCommandParameter(myCommand, "@description", this.bankingCode.DescriptionAttribute);
				DatabaseCommandCreator.addCommandParameter(myCommand, "@cost_code", this.bankingCode.CostCodeAttribute);
				DatabaseCommandCreator.addCommandParameter(myCommand, "@detail", this.bankingCode.DetailAttribute);
				DatabaseCommandCreator.addCommandParameter(myCommand, "@active", this.bankingCode.ActiveAttribute);

				DatabaseCommandCreator.addCommandParameter(myCommand, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);

				try
				{
					using (DatabaseTransaction transaction = new DatabaseTransaction())
					{
						DataTable BankingCodeDataTable = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable(myCommand);
						// If the procedure throws, Commit is skipped and the using block still
						// disposes the transaction.
						transaction.Commit();

						//Populate the BankingCode
						this.bankingCode = new BankingCode(BankingCodeDataTable);

						this.ClearChangeFlags();
						SYMETRO.Entities.DinnerMoney.Cache.BankingCodes.Update(this.bankingCode);

						saveOK = true;
					}
				}
                catch (DatabaseExceptionDuplicateCode exDupCode)
                {
                    // The held code is still the pre-save object here, so the message lands on
                    // what the user is editing and saveOK stays false; any other exception
                    // propagates.
                    this.bankingCode.ValidationErrors.Add(new ValidationError(exDupCode.Message, string.Empty, null));
                }
                catch (DatabaseExceptionDuplicateDescription exDupDesc)
                {
                    this.bankingCode.ValidationErrors.Add(new ValidationError(exDupDesc.Message, string.Empty, null));
                }
			}

			return saveOK;
		}

		/// <summary>
		/// Reload the BankingCode discarding the changes.
		/// </summary>
		public bool Undo()
		{
			bool undoOK = false;

			if (this.bankingCode != null)
			{
				// Reloads by the held code's own ID: a negative ID gives a fresh new code, and ID
				// zero returns false.
				undoOK = this.Load(this.bankingCode);
			}

			return undoOK;
		}

		/// <summary>
		/// Return the boolean value of whether the BankingCode is valid.
		/// </summary>
		public bool Valid()
		{
			return ((this.bankingCode != null) && this.bankingCode.Valid());
		}

		/// <summary>
		/// Return the boolean value of whether the BankingCode has changed.
		/// </summary>
		public bool Changed()
		{
			return ((this.bankingCode != null) && this.bankingCode.Changed());
		}

		public void ClearChangeFlags()
		{
			if (this.bankingCode != null)
			{
				this.bankingCode.ClearChangeFlags();
			}
		}
        #endregion

        #region private fields

        private BankingCode bankingCode;

        #endregion
    }
}
