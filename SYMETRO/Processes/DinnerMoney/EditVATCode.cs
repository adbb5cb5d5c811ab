/*
 * Loads, edits and saves one VAT code together with its dated VAT rates, keeping the shared VAT
 * code cache in step. Load reads the code by ID into a data set, or for a negative ID builds a new
 * active code holding one starting rate. Rate edits go through the add, update and delete methods,
 * which first adjust neighbouring rates and keep the collection sorted. Save sends the code
 * fields, the rates as XML and the current user's ID inside a transaction, rebuilds the code from
 * the returned data set, and turns duplicate and ever-used errors into validation errors.
 */
namespace SYMETRO.Processes.DinnerMoney
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Runtime.CompilerServices;
	using SYMETRO.Entities;
	using SYMETRO.Entities.DinnerMoney;

	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Public)]
	public sealed class EditVATCode: AbstractProcess
	{
		#region fields

        public const string PROCESS_NAME = "DinnerMoney.EditVATCode";

		#endregion

		#region constructors

		/// <summary>
		/// Registers the three exception types that Save catches, including the ever-used deletion
		/// error, once before the class is first used.
		/// </summary>
		static EditVATCode()
		{
            SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicateCode));
            SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicateDescription));
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDeleteEverUsed));
		}

		public EditVATCode()
			: base()
		{
			Cache.Populate();
		}

		#endregion

		#region properties

		/// <summary>
		///  Whether the current user may update VAT codes.
		/// </summary>
		public bool CanUpdate
		{
			get
			{
				return SYMETRO.Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.DNC_ContractControl);
			}
		}

		/// <summary>
		/// Access the VATCode.
		/// </summary>
		public VATCode VATCode
		{
			get
			{
				return this.vatCode;
			}
		}

		#endregion

		#region load and save methods

		/// <summary>
		/// Load the VATCode associated with the given iidEntity or create a new
		/// VATCode if the given iidEntity is null or has a negative id.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.dyn_pix_EditVATCode_Load")]
        public bool Load(SYMETRO.Entities.IIDEntity iidEntity)
		{
			bool loadOK = false;

			// As in the banking code process: a positive ID loads, a negative ID creates, and a
			// null entity or zero ID returns false with a blank code.
			if ((iidEntity != null) && (iidEntity.ID > 0))
			{
				IDbCommand myCommand =
					this.createDatabaseCommandFromAttribute();
				myCommand.CommandType = CommandType.StoredProcedure;
				DatabaseCommandCreator.addCommandParameter(myCommand, "@vat_code_id", iidEntity.ID);

				DataSet vatCodeDataSet = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(myCommand);

				this.vatCode = new VATCode(vatCodeDataSet);
				this.ClearChangeFlags();

				loadOK = true;
			}
			else if ((iidEntity != null) && (iidEntity.ID < 0))
			{
				// The new code must be assigned before CreateNewVATRate is called, because that
				// method reads this code's rates.
				this.vatCode = new VATCode();
				this.vatCode.Active = true;
				this.vatCode.VATRates.Add(this.CreateNewVATRate());

				this.ClearChangeFlags();
				loadOK = true;
			}

			if (!loadOK)
			{
				this.vatCode = new VATCode();
			}

			return loadOK;
		}

		/// <summary>
		/// If all new and changed data checks valid, then save the changes to the database
		/// and clear the change flags.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.dyn_pix_EditVATCode_Save")]
		public bool Save()
		{
			bool saveOK = false;
			if (! this.ReadOnly && this.CanUpdate && Valid())
			{
				IDbCommand myCommand =
					this.createDatabaseCommandFromAttribute();
				myCommand.CommandType = CommandType.StoredProcedure;

				//Inputs
				DatabaseCommandCreator.addCommandParameter(myCommand, "@vat_code_id", this.vatCode.VATCodeIDAttribute);
				
				DatabaseCommandCreator.addCommandParameter(myCommand, "@code", this.vatCode.CodeAttribute);
				DatabaseCommandCreator.addCommandParameter(myCommand, "@description", this.vatCode.DescriptionAttribute);
				DatabaseCommandCreator.addCommandParameter(myCommand, "@active", this.vatCode.ActiveAttribute);

				// All rates go in one XML parameter, so rate edits made through the methods below
				// are saved together with the code.
				DatabaseCommandCreator.addCommandParameter(myCommand, "@vat_rates_XML", this.vatCode.VATRates.GetVATRatesSaveXMLContent());

				DatabaseCommandCreator.addCommandParameter(myCommand, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);

				try
				{
					using (DatabaseTransaction transaction = new DatabaseTransaction())
					{
						DataSet vatCodeDataSet = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(myCommand);
						// Commit comes before the code is rebuilt and cached; if the procedure
						// throws, neither happens and the held code keeps its edits.
						transaction.Commit();

						//Populate the VATCode
						this.vatCode = new VATCode(vatCodeDataSet);

						this.ClearChangeFlags();
						SYMETRO.Entities.DinnerMoney.Cache.VATCodes.Update(this.vatCode);

						saveOK = true;
					}
				}
                catch (DatabaseExceptionDuplicateCode exDupCode)
                {
                    this.vatCode.ValidationErrors.Add(new ValidationError(exDupCode.Message, string.Empty, null));
                }
                catch (DatabaseExceptionDuplicateDescription exDupDesc)
                {
                    this.vatCode.ValidationErrors.Add(new ValidationError(exDupDesc.Message, string.Empty, null));
                }
                catch (DatabaseExceptionDeleteEverUsed exEverUsed)
                {
                    // Each caught error is added to the held pre-save code and saveOK stays false;
                    // any other exception propagates.
                    this.vatCode.ValidationErrors.Add(new ValidationError(exEverUsed.Message, string.Empty, null));
                }
			}

			return saveOK;
		}

		/// <summary>
		/// Reload the VATCode discarding the changes.
		/// </summary>
		public bool Undo()
		{
			bool undoOK = false;

			if (this.vatCode != null)
			{
				// Reloads by the held code's ID, dropping unsaved rate edits as well; a new code
				// is rebuilt with a fresh starting rate.
				undoOK = this.Load(this.vatCode);
			}

			return undoOK;
		}

		/// <summary>
		/// Return the boolean value of whether the VATCode is valid.
		/// </summary>
		public bool Valid()
		{
			return ((this.vatCode != null) && this.vatCode.Valid());
		}

		/// <summary>
		/// Return the boolean value of whether the VATCode has changed.
		/// </summary>
		public bool Changed()
		{
			return ((this.vatCode != null) && this.vatCode.Changed());
		}

		public void ClearChangeFlags()
		{
			if (this.vatCode != null)
			{
				this.vatCode.ClearChangeFlags();
			}
		}
		#endregion

        #region methods relating to VATRates

        /// <summary>
        /// Requires a loaded code. The start date is today, unless the greatest last used date of
        /// the rates is today or later, in which case it is the day after that date. With today the
        /// 10th: no date or the 8th gives the 10th, the 10th gives the 11th, and the 12th gives the
        /// 13th.
        /// </summary>
        public VATRate CreateNewVATRate()
        {
            VATRate vatRate = new VATRate();
            DateTime? dateNull = this.vatCode.VATRates.GreatestLastUsedDate;
            vatRate.StartDate = (dateNull == null || dateNull.Value.Date < DateTime.Today) ? DateTime.Today : dateNull.Value.Date.AddDays(1);
            vatRate.Rate = 0.0D;
            // Status is set to New after the change flags are cleared, so the rate leaves here
            // marked New with a zero rate.
            vatRate.ClearChangeFlags();
            vatRate.Status = StatusEnum.New;
            return vatRate;
        }
        public void AddVATRate(VATRate newVATRate)
        {
            if (newVATRate == null)
            {
                throw new ArgumentNullException("newVATRate");
            }

            string errorMessage = string.Empty;

            //Fix consequential changes that can occur using the original data object properties 
            vatCode.VATRates.ConsequentialChangesAddUpdate(newVATRate, VATRate.ENTITY_NAME, false, out errorMessage);

            vatCode.VATRates.Add(newVATRate);

            vatCode.VATRates.Sort();
        }
        public void UpdateVATRate(VATRate existingVATRate, VATRate newVATRate)
        {
            if (existingVATRate == null)
            {
                throw new ArgumentNullException("existingVATRate");
            }

            if (newVATRate == null)
            {
                throw new ArgumentNullException("newVATRate");
            }

            string errorMessage = string.Empty;

            //Fix consequential changes that can occur using the original data object properties 
            vatCode.VATRates.ConsequentialChangesAddUpdate(newVATRate, VATRate.ENTITY_NAME, false, out errorMessage);
         
            // Neighbours are adjusted before the existing rate takes the new values, then the list
            // is re-sorted because the start date may have moved.
            existingVATRate.Assign(newVATRate);
            vatCode.VATRates.Sort();

            // An unchanged status after Assign is set to Updated so the rate is still sent with
            // the save.
            if (existingVATRate.Status == StatusEnum.Unchanged)
            {
                existingVATRate.Status = StatusEnum.Updated;
            }
        }

        public void DeleteVATRate(VATRate existingVATRate)
        {
            if (existingVATRate == null)
            {
                throw new ArgumentNullException("existingVATRate");
            }

            //Fix consequential changes that can occur 
            vatCode.VATRates.ConsequentialChangesDelete(existingVATRate, VATRate.ENTITY_NAME);

            // A rate never saved is removed outright; any other rate stays in the list marked
            // Deleted, after neighbouring rates have been adjusted.
            if (existingVATRate.Status == StatusEnum.New)
            {
                vatCode.VATRates.Remove(existingVATRate);
            }
            else
            {
                existingVATRate.Status = StatusEnum.Deleted;
            }
        }

        #endregion

        #region private fields

        /// <summary>
        /// Null until Load runs; CreateNewVATRate and the rate methods dereference it without a
        /// check.
        /// </summary>
        private VATCode vatCode;

        #endregion
    }
}
