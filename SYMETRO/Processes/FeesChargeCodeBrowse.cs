using System;
using System.Data;
using System.Data.SqlClient;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{	
	/// <summary>
	/// Fee chargecode browser model
	/// </summary>
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.Public)]
	public sealed class FeesChargeCodeBrowse : ProcessBase
	{
		#region Attributes

        /// <summary>
        /// Dataset returned by the report search.
        /// </summary>
        public DataSet DSChargeCode
        {
            get { return dsChargeCode; }
        }

        /// <summary>
        /// Starts as an empty dataset, so DSChargeCode is never null before the first search.
        /// </summary>
        private DataSet dsChargeCode = new DataSet();

		public FeesChargeCodeSummarys  ChargeCodeSummarys = new FeesChargeCodeSummarys(); 

		private StringAttribute code = new StringAttribute(0, 6, InformationDomainEnum.DataInput);
		/// <summary>
		/// Returns string attribute containing the charge code.
		/// </summary>
		public StringAttribute CodeAttribute
		{
			get { return code; }
		}

		private StringAttribute description = new StringAttribute(0, 30, InformationDomainEnum.DataInput);
		/// <summary>
		/// Returns string attribute containing the charge description.
		/// </summary>
		public StringAttribute DescriptionAttribute
		{
			get { return description; }
		}

		private EntityAttribute type = new EntityAttribute(InformationDomainEnum.DataInput, new AbstractCollectionReference(GetChargeCodeType));
		/// <summary>
		/// Returns entity attribute containing the charge code type.
		/// </summary>
		public EntityAttribute TypeAttribute
		{
			get { return type; }
		}
		/// <summary>
		/// Returns the charge code type.
		/// </summary>
		public FeesChargeCodeType Type
		{
			get { return type.Value as FeesChargeCodeType; }
		}

		private EntityAttribute calculationMethod = new EntityAttribute(InformationDomainEnum.DataInput, new AbstractCollectionReference(GetChargeCalculationMethod));
		/// <summary>
		/// Returns entity attribute containing the charge code calculation method.
		/// </summary>
		public EntityAttribute CalculationMethodAttribute
		{
			get { return calculationMethod; }
		}
		/// <summary>
		/// Returns charge code calculation method.
		/// </summary>
		public FeesChargeCalculationMethod CalculationMethod
		{
			get { return calculationMethod.Value as FeesChargeCalculationMethod; }
		}

		/// <summary>
		/// The range is -1 to 1, and the browse passes the on-hold value straight to the procedure
		/// as a filter.
		/// </summary>
		private IntegerAttribute onHold = new IntegerAttribute(-1, 1);
		/// <summary>
		/// Returns integer attribute containing whether charge code have been put on hold.
		/// </summary>
		public IntegerAttribute OnHoldAttribute
		{
			get { return onHold; }
		}
		/// <summary>
		/// Returns the on hold status    
		/// </summary>
		public int OnHold
		{
			get { return onHold.Value; }
		}

		private BoolAttribute interim = new BoolAttribute();
		/// <summary>
		/// Returned whether charge code is of type interim charge code.
		/// </summary>
		public BoolAttribute InterimAttribute
		{
			get { return interim; }
		}

		#endregion Attributes

		#region Constructors
		/// <summary>
		/// Instantiate charge code browser object.
		/// </summary>
		public FeesChargeCodeBrowse()
		{
            //Populate the cache with the reference tables.
            FeesCache.Populate();
		}
		#endregion
        
        #region Methods

        #region Public
        /// <summary>
		/// Populates the charge code summaries with a searchable (on reference lookup table columns) set of values.
		/// </summary>
		[DatabaseCommandAttribute("symetro.Fees_pix_FeesChargeCodeBrowse_Populate")]
        public void Search(int onHold, int interim, FeesChargeCodeBrowserEnum browerType)
		{
			//Trim spaces to handle when any criteria is left blank.
			CodeAttribute.Value = CodeAttribute.Value.Trim();
			DescriptionAttribute.Value = DescriptionAttribute.Value.Trim();		

			// The procedure name comes from the DatabaseCommandAttribute on this method, so
			// renaming the attribute changes which procedure runs.
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(command, "@code", CodeAttribute);
			DatabaseCommandCreator.addCommandParameter(command, "@description", DescriptionAttribute);
			DatabaseCommandCreator.addCommandParameter(command, "@type", TypeAttribute);
			DatabaseCommandCreator.addCommandParameter(command, "@calculationMethod", CalculationMethodAttribute);
			DatabaseCommandCreator.addCommandParameter(command, "@onHold", onHold);
			DatabaseCommandCreator.addCommandParameter(command, "@interim", interim);
            
			Database database = Cache.CurrentDatabase;
            DataSet dataset = database.RetrieveDataSet(command);

            // Both result holders are replaced before the row check, so a search that returns no
            // rows leaves an empty summary list and an empty report dataset rather than the
            // results of the previous search.
            ChargeCodeSummarys = new FeesChargeCodeSummarys();
            dsChargeCode = new DataSet();

			// Table 0 is indexed without a check, so the procedure must always return at least one
			// result set, even when it is empty.
			if (dataset.Tables[0].Rows.Count > 0)
			{
				ChargeCodeSummarys.Populate(dataset.Tables[0]);

                // The report procedure runs only when the summary search found rows; a report
                // browse with no matches leaves DSChargeCode empty.
                if (browerType == FeesChargeCodeBrowserEnum.ChargeCodeReport)
                {
                    // The report query reuses the same filter attributes and on-hold and interim
                    // values, so the report rows follow the same criteria as the summary list.
                    generateRecordsForReport(onHold, interim);
                }
			}
		}

        /// <summary>
		/// Retrieves the set of charge codes based on chosen filter - Specifically for Report.
		/// </summary>
		[DatabaseCommandAttribute("symetro.fees_pix_ChargeCodes_report")]
        private void generateRecordsForReport(int onHold, int interim)
		{
			//Trim spaces to handle when any criteria is left blank.
			CodeAttribute.Value = CodeAttribute.Value.Trim();
			DescriptionAttribute.Value = DescriptionAttribute.Value.Trim();		

			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(command, "@code", CodeAttribute);
			DatabaseCommandCreator.addCommandParameter(command, "@description", DescriptionAttribute);
			DatabaseCommandCreator.addCommandParameter(command, "@type", TypeAttribute);
			DatabaseCommandCreator.addCommandParameter(command, "@calculationMethod", CalculationMethodAttribute);
			DatabaseCommandCreator.addCommandParameter(command, "@onHold", onHold);
			DatabaseCommandCreator.addCommandParameter(command, "@interim", interim);
            
			Database database = Cache.CurrentDatabase;
            dsChargeCode = database.RetrieveDataSet(command);

		}

        /// <summary>
        /// Deleting chargecode where chargecodeid exists in any of the tables - chargecode, chargeapplicability, chargecodebreakdown, financialrelationshipcharge 
        /// </summary>
        /// <param name="chargeCodeId">Chargecodeid need to be deleted agaist</param>
        /// <returns>True if chargecode is deleted, else False if it could not be deleted</returns>
		[DatabaseCommandAttribute("symetro.Fees_pix_FeesChargeCodeBrowse_Delete")]
		public bool Delete(int chargeCodeId)
		{
            // Stays false unless the delete and commit both complete; a caller sees false for any
            // SqlException.
            bool status = false;

			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(command, "@chargeCodeId", chargeCodeId);
            DatabaseCommandCreator.addCommandParameter(command, "@userid", Cache.CurrentUser.UserID);

            try
            {
                // The cache is refreshed only after the commit succeeds, so a failed delete leaves
                // the cached reference data untouched.
                using (DatabaseTransaction transaction = new DatabaseTransaction())
                {
                    Cache.CurrentDatabase.ExecuteNoResult(command);

                    transaction.Commit();

                    status = true;
                    FeesCache.Repopulate();
                }
            }
            catch (SqlException ex)
            {
                Console.Write(ex.Message);
                // Every SqlException gets the "in use" message, whatever its actual cause.
                Cache.StatusMessage("Charge Code can not be deleted, since it is in use.", UserMessageEventEnum.WarningMessage);
            }

            return status;
		}

        #endregion Public

        #region Private
		/// <summary>
		/// Get charge code types for a entity attribute
		/// </summary>
		/// <returns>collection of Charge code types</returns>
		private static AbstractCollection GetChargeCodeType()
		{			
			AbstractCollection results = new AbstractCollection();

			FeesChargeCodeType aoAny = new FeesChargeCodeType();
			// An ID of -1 marks the "<Any>" entry, which lets the type filter match every type; it
			// is added first so it heads the list.
			aoAny.IDAttribute.Value = -1;
			aoAny.CodeAttribute.Value = "<Any>";
			aoAny.DescriptionAttribute.Value = "<Any>";
			aoAny.ActiveAttribute.Value = true;

			// The collection is new and empty at this point, so this check always passes.
			if (!results.Exists(aoAny))
			{
				results.Add(aoAny);
			}

			foreach (FeesChargeCodeType feesChargeCodeType in SYMETRO.Entities.FeesCache.GetChargeCodeTypes() as FeesChargeCodeTypes)
			{  
                // Existence checks keep a cached type that matches an entry already in the list
                // from being listed twice.
                if (!results.Exists(feesChargeCodeType))
				{
					results.Add(feesChargeCodeType);
				}
			}
			return results;
		}

		/// <summary>
		/// Get charge calculation methods for a entity attribute
		/// </summary>
		/// <returns>collection of Charge calculation methods</returns>
		private static AbstractCollection GetChargeCalculationMethod()
		{			
			AbstractCollection results = new AbstractCollection();

			FeesChargeCalculationMethod aoAny = new FeesChargeCalculationMethod();
			// Like the type list, -1 is the "<Any>" entry for the calculation method filter.
			aoAny.IDAttribute.Value = -1;
			aoAny.CodeAttribute.Value = "<Any>";
			aoAny.DescriptionAttribute.Value = "<Any>";
			aoAny.ActiveAttribute.Value = true;

			if (!results.Exists(aoAny))
			{
				results.Add(aoAny);
			}

			foreach (FeesChargeCalculationMethod feesChargeCalcMethod in SYMETRO.Entities.FeesCache.GetChargeCalculationMethods() as FeesChargeCalculationMethods)
			{  
				if (!results.Exists(feesChargeCalcMethod))
				{
					results.Add(feesChargeCalcMethod);
				}
			}
			return results;
		}
        #endregion Private
        #endregion Methods
    }
}
