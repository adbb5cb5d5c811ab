/*
 * Holds one ServiceTerm being edited, fills it from a load procedure, and saves it through a
 * single update procedure. On save, the update procedure receives the term's scalar fields and one
 * XML string for each child collection: posts, scales, scale awards, single-spine awards,
 * allowances, allowance awards, superannuation schemas, financial subgroups, salary range types
 * and salary range awards. Only children whose State is not UNCHANGED are written to that XML.
 * After a successful save, the edited term is replaced by a new one built from the rows the
 * procedure returns. Separate check methods ask the database whether a scale, salary range type or
 * subgroup is still in use. The active-scale helpers read the contract details that
 * PopulateOpenContractDetails stores, so that call has to come first. Create and edit permission
 * flags are worked out once from Cache and kept in static fields shared by every instance.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Data.SqlClient;
using SYMETRO.Entities;


namespace SYMETRO.Processes
{
    /// <summary>
    /// This class provides a programming interface to the data retrieved and stored as result 
    /// of working with a Service Term.
    /// </summary>
    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.ScriptingOnly)]
    sealed public class EditServiceTerm : AbstractProcess
    {
        /// <summary>
        /// This is a static constructor. 
        /// </summary>
        static EditServiceTerm()
        {
            // Runs once, before the class is first used, and registers the concurrency exception
            // type with DatabaseException; update catches that type separately from SqlException.
            DatabaseException.RegisteredDatabaseExceptions.Add(
                typeof(DatabaseExceptionConcurrenceUpdateServiceTerm));
        }

        /// <summary>
        /// Stored procedure names. The DatabaseCommand attributes on the methods below spell the
        /// same names out as literals rather than using these constants.
        /// </summary>
        private const string STR_CHECK_FINANCIAL_SUB_GROUP_DELETE = "symetro.per_pix_EditServiceTerm_CheckFinancialSubGroupDelete";
        private const string STR_CHECK_PAY_SCALE_DELETE = "symetro.per_pix_EditServiceTerm_CheckPayScaleDelete";
        private const string STR_CHECK_PAY_SCALE_VALIDITY = "symetro.per_pix_EditServiceTerm_CheckPayScaleValidity";
        private const string STR_CHECK_SALARY_RANGE_AWARD_DELETE = "symetro.per_pix_EditServiceTerm_CheckSalaryRangeAwardDelete";
        private const string STR_CHECK_SALARY_RANGE_TYPE_DELETE = "symetro.per_pix_EditServiceTerm_CheckSalaryRangeTypeDelete";
        private const string STR_GET_OPEN_CONTRACT_DETAILS = "symetro.per_pix_ServiceTerm_OpenContractDetails_Get";

        /// <summary>
        /// Added as a validation error by Save and SaveImport when the term reports no changes,
        /// instead of calling the database.
        /// </summary>
        private const string CHANGES_TO_SAVE = "There are no changes to save";
        
        /// <summary>
        /// Column names, in order, passed to XMLContent for allowances; they line up one for one
        /// with the seven values buildAllowanceSaveXML appends.
        /// </summary>
        private readonly string[] allowanceSaveXMLColumnNames = { "allowance_id", "code", "description", "status", "hidden", "category_of_additional_payment_id", "payroll_allowance_id" };
        /// <summary>
        /// Six columns matching the six values buildAllowanceAwardsSaveXML appends; for a deleted
        /// award the four middle columns are null.
        /// </summary>
        private readonly string[] allowanceAwardSaveXMLColumnNames = { "allowance_award_id", "allowance_id", "allowance_code", "award_date", "amount", "status" };
        /// <summary>
        /// Shared by scale awards and single-spine awards: both are written by buildAwardSaveXML,
        /// which appends seven values in this order.
        /// </summary>
        private readonly string[] awardSaveXMLColumnNames = { "award_id", "scale_id", "scale_code", "award_date", "scale_point", "scale_amount", "status" };
        /// <summary>
        /// Column list used by getSalaryRangeTypesSaveXML, whose rows are produced by
        /// buildScaleSaveXML with rangeType set to true.
        /// </summary>
        private readonly string[] salaryRangeTypeSaveXMLColumnNames = { "scale_id", "code", "description", "minimum_point", "maximum_point", "hidden", "status", "pay_scale_scale_id", "regional_pay_spine_id", "range_type" };
        /// <summary>
        /// Eight columns matching buildSalaryRangeAwardSaveXML; range_type receives the constant 1
        /// for every non-deleted salary range award.
        /// </summary>
        private readonly string[] salaryRangeAwardSaveXMLColumnNames = { "award_id", "scale_id", "scale_code", "award_date", "minimum_amount", "maximum_amount", "range_type", "status" };
        /// <summary>
        /// Four columns matching buildFinancialSubgroupSaveXML; code and description are null for a
        /// deleted subgroup.
        /// </summary>
        private readonly string[] financialSubGroupSaveXMLColumnNames = { "financial_subgroup_id", "code", "description", "status" };
        /// <summary>
        /// Seven columns matching buildPostSaveXML; post_category_id takes either CategoryId or
        /// CategoryIDXML, as chosen there.
        /// </summary>
        private readonly string[] postSaveXMLColumnNames = { "post_id", "reference", "description", "post_category_id", "status", "swr_post_id", "payroll_post_id" };
        /// <summary>
        /// Eleven columns matching the eleven values buildScaleSaveXML appends, ending with
        /// mapped_pay_scale_code from MappedRangeCode.
        /// </summary>
        private readonly string[] scaleSaveXMLColumnNames = { "scale_id", "code", "description", "minimum_point", "maximum_point", "hidden", "status", "pay_scale_scale_id", "regional_pay_spine_id", "range_type", "mapped_pay_scale_code"};
        /// <summary>
        /// Two columns, id and status; buildSuperannuationSchemaSaveXML sends nothing else for a
        /// schema.
        /// </summary>
        private readonly string[] superannuationSchemaSaveXMLColumnNames = { "superannuation_id", "status" };

        /// <summary>
        /// The one term every load, save, XML and helper method works on. It stays null until
        /// CreateServiceTerm, Clear, Load or the setter assigns it, and Save and SaveImport
        /// dereference it without a null check.
        /// </summary>
        private ServiceTerm serviceTerm = null;
        /// <summary>
        /// Filled by PopulateOpenContractDetails. IsScaleActive, IsActiveScalesExists,
        /// GetCountofActiveScales, GetActiveScales and GetsScalePointsThatFallOutsideSalaryRange
        /// read this field directly rather than through the lazily creating property.
        /// </summary>
        private ContractScaleDetails contractScaleDetails;

        /// <summary>
        /// Constructs a new <code>EditServiceTerm</code> object with the configuration specified by the server.
        /// </summary>
        public EditServiceTerm()
        {
            // Fills the shared ServiceTermCache when the process is built; Save sets DataChanged
            // and calls Populate again after each successful update.
            ServiceTermCache.Populate();
        }

        /// <summary>
        /// Gets or sets the service term being edited
        /// </summary>
        public ServiceTerm ServiceTerm
        {
            get
            {
                return serviceTerm;
            }
            set
            {
                // The setter stores the caller's object unchanged, so its current change flags and
                // State decide what a later Save sends.
                serviceTerm = value;
            }
        }

        /// <summary>
        /// Gets the contract scale details, creating an empty collection if none are loaded
        /// </summary>
        public ContractScaleDetails ContractScaleDetails
        {
            get
            {
                // Creates an empty collection on first read, so this property never returns null.
                // The field itself stays null until this getter or PopulateOpenContractDetails
                // runs.
                if (contractScaleDetails == null)
                {
                    contractScaleDetails = new ContractScaleDetails();
                }

                return contractScaleDetails;
            }
        }

        /// <summary>
        /// Prepares the service term data area for entering a new service term
        /// </summary>
        public void CreateServiceTerm(ServiceTerm serviceTerm)
        {
            this.serviceTerm = null;
            // Keeps a reference to the caller's object, so edits made through either reference are
            // what update later reads and sends.
            this.serviceTerm = serviceTerm;
        }

        /// <summary>
        /// This clears all data created so far and makes them ready for
        /// more input.
        /// </summary>
        public void Clear(bool insertMode)
        {
            serviceTerm = null;
            // Replaces the term with a fresh ServiceTerm built with insertMode; Load calls this
            // with false before it queries the database.
            serviceTerm = new ServiceTerm(insertMode);
        }
        /// <summary>
        /// Retrieves details for a specific service term.
        /// </summary>
        /// <param name="serviceTermId">The service term id</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.per_pix_EditServiceTerm_LoadServiceTerm")]
        public void Load(int serviceTermId)
        {
            // A zero or negative id returns at once, leaving the current term and the database
            // untouched.
            if (serviceTermId <= 0)
                return;

            // The current term is replaced before the query runs. If RetrieveDataSet throws, the
            // process is left holding this empty non-insert term rather than the previous one.
            Clear(false);
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(cmd, "@service_term_id", serviceTermId);
            System.Data.DataSet resultDataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd);
            // ServiceTerm builds itself from every table of the result set. ClearChangeFlags then
            // resets its change tracking, so the loaded values are not treated as edits by
            // Changed() or State.
            serviceTerm = new ServiceTerm(resultDataSet.Tables);
            serviceTerm.ClearChangeFlags();
        }

        /// <summary>
        /// Saves the service term being edited.
        /// </summary>
        /// <returns>True if successful otherwise false</returns>
        public bool Save()
        {
            bool result = false;
            // Both conditions must hold: a read-only process or an invalid term returns false, and
            // this method adds no message of its own in either case.
            if (!ReadOnly && serviceTerm.Valid())
            {
                // With nothing changed, no database call is made; the user gets CHANGES_TO_SAVE in
                // ValidationErrors and false is returned.
                if (!serviceTerm.Changed())
                {
                    serviceTerm.ValidationErrors.Add(new ValidationError(CHANGES_TO_SAVE, "", null));
                    return false;
                }
                // update returns false, without an exception, for permission refusals, an empty
                // result set, concurrency failures and SqlExceptions; only the last two add a
                // validation error.
                result = update();
                // need to refresh scales associated with the service term, when update is successfull
                // as the user may change the scales here too.
                if (result)
                {
                    // DataChanged is set before Populate is called, so the shared cache is
                    // refilled with the scales just saved.
                    SYMETRO.Entities.ServiceTermCache.DataChanged = true;
                    ServiceTermCache.Populate();
                }
            }

            return result;
        }

        /// <summary>
        /// Same flow as Save but skips the Valid() check and does not repopulate ServiceTermCache;
        /// it only sets DataChanged, leaving the refresh to later code.
        /// </summary>
        public bool SaveImport()
        {
            bool result = false;
            if (!ReadOnly)
            {
                if (!serviceTerm.Changed())
                {
                    serviceTerm.ValidationErrors.Add(new ValidationError(CHANGES_TO_SAVE, "", null));
                    return false;
                }
                result = update();
                // need to refresh scales associated with the service term, when update is successfull
                // as the user may change the scales here too.
                if (result)
                {
                    SYMETRO.Entities.ServiceTermCache.DataChanged = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Checks State against the matching permission, builds every parameter, runs the update
        /// procedure in a transaction and replaces the term with what comes back. UNCHANGED returns
        /// false, NEW needs CanCreateServiceTerm and MODIFIED needs CanEditServiceTerm. These
        /// refusals add no validation error, and any other state goes on to the save.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.per_pix_EditServiceTerm_UpdateServiceTerm")]
        bool update()
        {
            bool updateSuccessful = false;
            // Check the correct permissions have been assigned.
            if (serviceTerm.State.Equals(ServiceTermStateEnum.UNCHANGED))
            {
                return false;
            }
            else if (serviceTerm.State.Equals(ServiceTermStateEnum.NEW) && !CanCreateServiceTerm())
            {
                return false;
            }
            else if (serviceTerm.State.Equals(ServiceTermStateEnum.MODIFIED) && !CanEditServiceTerm())
            {
                return false;
            }
            
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(cmd, "@service_term_id", ServiceTerm.IdAttribute.Value);
            // The code is upper-cased using the current culture before saving, so a term loaded
            // back shows the upper-case form.
            DatabaseCommandCreator.addCommandParameter(cmd, "@code", ServiceTerm.CodeAttribute.Value.ToUpper());
            DatabaseCommandCreator.addCommandParameter(cmd, "@description", ServiceTerm.DescriptionAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@spinal_progression", ServiceTerm.SpinalProgressionAttribute.Value);

            // A null month is sent as DBNull. Otherwise IncrementMonthIDXML takes priority
            // whenever it is not -1; for example, a value of 5 sends 5 whatever month the
            // attribute holds. Only -1 falls back to the attribute's ID.
            if (serviceTerm.IncrementMonthAttribute.IsNull)
            {
                DatabaseCommandCreator.addCommandParameter(cmd, "@increment_month", System.DBNull.Value);
            }
            else
            {
                // It may not be possible to look ConvertCodeToId, e.g. May may be both Italian and Catalan
                // Therefore, we check and override it the value set on the underlying data model
                if (serviceTerm.IncrementMonthIDXML != -1)
                {
                    DatabaseCommandCreator.addCommandParameter(cmd, "@increment_month", serviceTerm.IncrementMonthIDXML);
                }
                else
                {
                    DatabaseCommandCreator.addCommandParameter(cmd, "@increment_month", ServiceTerm.IncrementMonthAttribute.Value.ID);
                }
            }

            DatabaseCommandCreator.addCommandParameter(cmd, "@single_pay_spine", ServiceTerm.SinglePaySpineAttribute.Value);

            // For a multi-spine term with minimum above maximum, both points are sent as 0; for
            // example, min 10 and max 4 become 0 and 0. A single-pay-spine term sends its points
            // unchanged even when min exceeds max.
            if (!ServiceTerm.SinglePaySpineAttribute.Value && (ServiceTerm.MinPointAttribute.Value > ServiceTerm.MaxPointAttribute.Value))
            {
                DatabaseCommandCreator.addCommandParameter(cmd, "@minimum_point", 0);
              	DatabaseCommandCreator.addCommandParameter(cmd, "@maximum_point", 0);
            }
            else
            {
              	DatabaseCommandCreator.addCommandParameter(cmd, "@minimum_point", ServiceTerm.MinPointAttribute.Value);
              	DatabaseCommandCreator.addCommandParameter(cmd, "@maximum_point", ServiceTerm.MaxPointAttribute.Value);             
            }            
              			
            DatabaseCommandCreator.addCommandParameter(cmd, "@interval", ServiceTerm.IntervalAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@salaried", ServiceTerm.SalariedAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@hours_worked_per_week", ServiceTerm.HoursWorkedPerWeekAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@term_time_only", ServiceTerm.TermTimeOnlyPossibleAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@maximum_weeks_worked_year", ServiceTerm.MaxWeeksWorkedPerYearAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@teacher", ServiceTerm.IsTeacherAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@hidden", ServiceTerm.IsHiddenAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@monthly_reconciliation", ServiceTerm.MonthlyReconcilationAttribute.Value);
            // For a salaried term every month pattern is sent as 0; otherwise each month sends its
            // own attribute value. The same rule repeats for all twelve months below.
            DatabaseCommandCreator.addCommandParameter(cmd, "@jan_pattern", ServiceTerm.SalariedAttribute.Value ? 0 : ServiceTerm.JanuaryAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@feb_pattern", ServiceTerm.SalariedAttribute.Value ? 0 : ServiceTerm.FebruaryAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@mar_pattern", ServiceTerm.SalariedAttribute.Value ? 0 : ServiceTerm.MarchAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@apr_pattern", ServiceTerm.SalariedAttribute.Value ? 0 : ServiceTerm.AprilAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@may_pattern", ServiceTerm.SalariedAttribute.Value ? 0 : ServiceTerm.MayAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@jun_pattern", ServiceTerm.SalariedAttribute.Value ? 0 : ServiceTerm.JuneAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@jul_pattern", ServiceTerm.SalariedAttribute.Value ? 0 : ServiceTerm.JulyAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@aug_pattern", ServiceTerm.SalariedAttribute.Value ? 0 : ServiceTerm.AugustAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@sep_pattern", ServiceTerm.SalariedAttribute.Value ? 0 : ServiceTerm.SeptemberAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@oct_pattern", ServiceTerm.SalariedAttribute.Value ? 0 : ServiceTerm.OctoberAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@nov_pattern", ServiceTerm.SalariedAttribute.Value ? 0 : ServiceTerm.NovemberAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@dec_pattern", ServiceTerm.SalariedAttribute.Value ? 0 : ServiceTerm.DecemberAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@imported", ServiceTerm.ImportedAttribute.Value);
            DatabaseCommandCreator.addCommandParameter(cmd, "@by_salary_range", ServiceTerm.AwardBySalaryRangeAttribute.Value);

            //Only supply the values if we are paying people on salary range
            if (ServiceTerm.AwardBySalaryRange)
            {
                if (serviceTerm.SalaryRangeEffectiveDateAttribute.IsNull)
                {
                    DatabaseCommandCreator.addCommandParameter(cmd, "@salary_range_effective_date", System.DBNull.Value);
                }
                else
                {
                    DatabaseCommandCreator.addCommandParameter(cmd, "@salary_range_effective_date", ServiceTerm.SalaryRangeEffectiveDate);
                }
            }

            // The state string and the row version read at load time go back with the row; a
            // concurrency failure is reported through
            // DatabaseExceptionConcurrenceUpdateServiceTerm, caught below.
            DatabaseCommandCreator.addCommandParameter(cmd, "@state", serviceTerm.StateToString());
            DatabaseCommandCreator.addCommandParameter(cmd, "@rowversion", serviceTerm.TimestampAttribute.Value);
            // All ten XML builders run here, before the database call. getScaleAwardsSaveXML and
            // getSalaryRangeAwardsSaveXML also write ScaleId onto each changed award as a side
            // effect, even if the save then fails.
            DatabaseCommandCreator.addCommandParameter(cmd, "@posts_XML", getPostsSaveXML());
            DatabaseCommandCreator.addCommandParameter(cmd, "@scales_XML", getScalesSaveXML());
            DatabaseCommandCreator.addCommandParameter(cmd, "@scale_awards_XML", getScaleAwardsSaveXML());
            DatabaseCommandCreator.addCommandParameter(cmd, "@single_spine_awards_XML", getSingleSpineAwardsSaveXML());
            DatabaseCommandCreator.addCommandParameter(cmd, "@allowances_XML", getAllowancesSaveXML());
            DatabaseCommandCreator.addCommandParameter(cmd, "@allowance_awards_XML", getAllowanceAwardsSaveXML());
            DatabaseCommandCreator.addCommandParameter(cmd, "@superannuation_schemas_XML", getSuperannuationSchemaSaveXML());
            DatabaseCommandCreator.addCommandParameter(cmd, "@financialSubgroups_XML", getFinancialSubgroupsSaveXML());
            DatabaseCommandCreator.addCommandParameter(cmd, "@salary_range_types_XML", getSalaryRangeTypesSaveXML());
            DatabaseCommandCreator.addCommandParameter(cmd, "@salary_range_awards_XML", getSalaryRangeAwardsSaveXML());
            // Built as "<", the login, a space, local time in dd/MM/yy HH:mm:ss, then ">", using
            // the machine's clock and culture.
            string loginInfo = "<" + Cache.CurrentUser.Login + " " + DateTime.Now.ToString("dd/MM/yy HH:mm:ss") + ">";
            DatabaseCommandCreator.addCommandParameter(cmd, "@login_datetime", loginInfo);
            DatabaseCommandCreator.addCommandParameter(cmd, "@user_id", Cache.CurrentUser.UserID);

            try
            {
                using (DatabaseTransaction t = new DatabaseTransaction())
                {
                    // The procedure runs inside a DatabaseTransaction that is committed straight
                    // after the result set returns, before the result is inspected. Unlike the
                    // other calls in this class, RetrieveDataSet gets false as a second argument.
                    DataSet resultDataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd, false);
                    // InTransaction with return
                    t.Commit();

                    // An empty first table leaves updateSuccessful false even though the
                    // transaction was committed. The old term, with its change flags, is then
                    // kept.
                    if (resultDataSet.Tables[0].Rows.Count > 0)
                    {
                        // The edited term becomes a new object built from the returned tables. Any
                        // reference a caller took earlier through the ServiceTerm property now
                        // points to the old, unsaved instance.
                        serviceTerm = new ServiceTerm(resultDataSet.Tables);
                        serviceTerm.ClearChangeFlags();
                        updateSuccessful = true;
                    }
                }
            }
            // Catch any concurrency violation 
            catch (DatabaseExceptionConcurrenceUpdateServiceTerm ex)
            {
                // The concurrency message is shown through Cache.StatusMessage and also added to
                // the term's ValidationErrors; the method returns false. Exceptions other than
                // these two types propagate to the caller.
                Cache.StatusMessage(ex.ErrorMessage, UserMessageEventEnum.PROCESSFAILURE);
                ValidationError invalidTimestamp = new ValidationError(ex.ErrorMessage,
                "DatabaseExceptionConcurrenceUpdateServiceTerm", serviceTerm);
                serviceTerm.ValidationErrors.Add(invalidTimestamp);
            }
            catch (SqlException ex)
            {
                // Any SqlException becomes a validation error carrying the database message,
                // tagged "DatabaseException", and the method returns false.
                ValidationError invalidTimestamp = new ValidationError(ex.Message,
                "DatabaseException", serviceTerm);
                serviceTerm.ValidationErrors.Add(invalidTimestamp);
            }

            return updateSuccessful;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.per_pix_EditServiceTerm_CheckPayScaleValidity")]
        public bool CheckPayScaleValidity(Scale payScaleToCheck)
        {
            bool checkSuccessful = false;

            // A null scale returns false without a database call, the same result as a scale found
            // invalid.
            if (payScaleToCheck == null)
            {
                return checkSuccessful;
            }

            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;

            // The check is made against the scale's proposed new minimum and maximum points, not
            // the ones stored in the database.
            DatabaseCommandCreator.addCommandParameter(cmd, "@pay_scale_id", payScaleToCheck.ID);
            DatabaseCommandCreator.addCommandParameter(cmd, "@new_min_point", payScaleToCheck.MinPoint);
            DatabaseCommandCreator.addCommandParameter(cmd, "@new_max_point", payScaleToCheck.MaxPoint);

            // Get the results
            DataSet resultDataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd);

            // Valid only when the first table comes back with no rows. Any returned row, a null
            // DataSet or a result with no tables all count as failure.
            checkSuccessful = resultDataSet != null && resultDataSet.Tables.Count > 0 && resultDataSet.Tables[0].Rows.Count == 0;

            return checkSuccessful;
        }

        /// <summary>
        /// Retrieve all scales with current contracts attached
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.per_pix_ServiceTerm_OpenContractDetails_Get")]
        public void PopulateOpenContractDetails(int serviceTermId, DateTime effectiveDate)
        {
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            // The service term id is passed in by the caller rather than taken from the loaded
            // term, so the details can describe a different term from the one in serviceTerm.
            DatabaseCommandCreator.addCommandParameter(cmd, "@service_term_id", serviceTermId);
            DatabaseCommandCreator.addCommandParameter(cmd, "@effective_date", effectiveDate);
            System.Data.DataSet resultDataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd);
            // Replaces any earlier details with the rows of the first table; later tables, if any,
            // are ignored.
            contractScaleDetails = new ContractScaleDetails(resultDataSet.Tables[0].Rows);
        }
        
        public bool IsScaleActive(Scale scale)
        {
            // True when any contract detail carries this scale's ID. The scale's own State is not
            // checked here, unlike the other helpers, which skip deleted scales.
            return (contractScaleDetails.FirstOrDefault(c => c.ScaleId == scale.ID) != null);
        }

        public bool IsActiveScalesExists()
        {
            bool ansActiveScaleExists = false;
            // Only scales not marked DELETED are considered, and the loop stops at the first one
            // that has a contract detail.
            foreach (Scale scale in serviceTerm.Scales.Value.Cast<Scale>().Where(s => s.State != ServiceTermStateEnum.DELETED))
            {
                if (contractScaleDetails.FirstOrDefault(c => c.ScaleId == scale.ID)
                    != null)
                {
                    ansActiveScaleExists = true;
                    break;
                }
            }
            return ansActiveScaleExists;
        }

        public int GetCountofActiveScales()
        {
            int iTotActiveScales = 0;
            // Counts non-deleted scales that have at least one contract detail. A scale with three
            // details still adds only 1.
            foreach (Scale scale in serviceTerm.Scales.Value.Cast<Scale>().Where(s => s.State != ServiceTermStateEnum.DELETED))
            {
                if (contractScaleDetails.FirstOrDefault(c => c.ScaleId == scale.ID)
                    != null)
                {
                    iTotActiveScales = iTotActiveScales +1;
                }
            }
            return iTotActiveScales;
        }

        /// <summary>
        /// Returns the codes of active scales that have a contract amount outside the salary range
        /// in force, or an empty string when none do. Each scale is matched to the salary range
        /// type whose Code equals its MappedRangeCode. From that type, the award with the latest
        /// AwardDate on or before the term's SalaryRangeEffectiveDate is taken. Scales with no
        /// matching type or award are skipped.
        /// </summary>
        public String GetsScalePointsThatFallOutsideSalaryRange()
        {
            StringBuilder sb = new StringBuilder();
            Scales scales = GetActiveScales();
            SalaryRangeType srType;
            SalaryRangeAward srAward;
            string scaleCode;

            foreach (Scale scale in scales.Value)
            {
                foreach (ContractScaleDetail detail in contractScaleDetails.Where(c => c.ScaleId == scale.ID))
                {
                    srType = serviceTerm.SalaryRangeTypes.Value.Cast<SalaryRangeType>().FirstOrDefault
                             (s => s.Code == scale.MappedRangeCode);

                    if (srType != null)
                    {
                        srAward = srType.SalaryRangeAwards.Value.Cast<SalaryRangeAward>()
                                    .Where(s => s.AwardDate <= serviceTerm.SalaryRangeEffectiveDate)
                                    .OrderByDescending(s=>s.AwardDate)
                                    .FirstOrDefault();

                        // A detail is flagged when its minimum or its maximum amount lies outside
                        // the award's range, with both bounds inclusive. For example, a range of
                        // 20000 to 30000 with a detail minimum of 19000 is flagged, while 20000
                        // exactly is not.
                        if (srAward != null
                            && ((detail.MinScaleAmount < srAward.MinimumAmount 
                            || detail.MinScaleAmount > srAward.MaximumAmount)
                            || (detail.MaxScaleAmount < srAward.MinimumAmount 
                            || detail.MaxScaleAmount > srAward.MaximumAmount)))
                        {
                            scaleCode = scale.Code.ToString();

                            // Stringbuilder is great for avoiding large memory allocations when appending
                            // but slower when doing lookups, as a result there is an IndexOf here so there
                            // is less chance of a duplicate code being appended again
                            if (sb.ToString().IndexOf(scaleCode) == -1)
                                sb.Append(sb.ToString() != "" ? "; " + scaleCode : " " + scaleCode);
                        }
                    }
                }
            }

            return sb.ToString();
        }

        public Scales GetActiveScales()
        {
            // A new Scales collection tagged SERVICE_TERM_SAVE_SCALE_AWARD, filled with the term's
            // own Scale objects.
            Scales ansScales = new Scales(InformationDomainEnum.SERVICE_TERM_SAVE_SCALE_AWARD);

            // Same filter as IsActiveScalesExists: non-deleted scales with at least one contract
            // detail, kept in the term's collection order.
            foreach (Scale scale in serviceTerm.Scales.Value.Cast<Scale>().Where(s => s.State != ServiceTermStateEnum.DELETED))
            {
                if (contractScaleDetails.FirstOrDefault(c => c.ScaleId == scale.ID)
                    != null)
                {
                    ansScales.Add(scale);
                }
            }
            return ansScales;
        }
        
        /// <summary>
        /// Verify that a scale is not related to any contracts
        /// </summary>
        /// <returns>True if it is ok to delete the scale otherwise false;</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.per_pix_EditServiceTerm_CheckPayScaleDelete")]
        public bool CheckPayScaleDelete(Scale payScaleToCheck)
        {
            bool checkSuccessful = false;

            // A null scale returns false, meaning "do not delete", without calling the database.
            if (payScaleToCheck == null)
            {
                return checkSuccessful;
            }

            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;

            DatabaseCommandCreator.addCommandParameter(cmd, "@pay_scale_id", payScaleToCheck.ID);

            // Get the results
            DataSet resultDataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd);

            // Deletion is allowed only when the first table is empty; any returned row means the
            // scale is still referenced.
            checkSuccessful = resultDataSet != null && resultDataSet.Tables.Count > 0 && resultDataSet.Tables[0].Rows.Count == 0;

            return checkSuccessful;
        }

        /// <summary>
        /// Verify that a salary range type is not related to any contracts
        /// </summary>
        /// <returns>True if it is ok to delete the salary range type otherwise false;</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.per_pix_EditServiceTerm_CheckSalaryRangeTypeDelete")]
        public bool CheckSalaryRangeTypeDelete(SalaryRangeType salaryRangeTypeToCheck)
        {
            if (salaryRangeTypeToCheck == null)
            {
                return false;
            }

            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;

            // The salary range type's ID is sent under the @pay_scale_id parameter name.
            DatabaseCommandCreator.addCommandParameter(cmd, "@pay_scale_id", salaryRangeTypeToCheck.ID);

            // Get the results
            DataSet resultDataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd);

            // Same rule as CheckPayScaleDelete: allowed only when the first returned table has no
            // rows.
            bool checkSuccessful = resultDataSet != null && resultDataSet.Tables.Count > 0 && resultDataSet.Tables[0].Rows.Count == 0;

            return checkSuccessful;
        }

        /// <summary>
        /// Verify that a financial subgroup is not related to any contracts
        /// </summary>
        /// <returns>True if it is ok to delete the financial subgroup otherwise false;</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.per_pix_EditServiceTerm_CheckFinancialSubGroupDelete")]
        public bool CheckFinancialSubGroupDelete(FinancialSubgroup financialSubGroupToCheck)
        {
            if (financialSubGroupToCheck == null)
            {
                return false;
            }

            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;

            DatabaseCommandCreator.addCommandParameter(cmd, "@financial_subgroup_id", financialSubGroupToCheck.ID);

            // Get the results
            DataSet resultDataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd);

            // Deletion is allowed only when the first returned table has no rows. A null DataSet
            // or a result with no tables gives false.
            bool checkSuccessful = resultDataSet != null && resultDataSet.Tables.Count > 0 && resultDataSet.Tables[0].Rows.Count == 0;

            return checkSuccessful;
        }

        string getAllowancesSaveXML()
        {
            DatabaseXMLParameter xmlParameters = new DatabaseXMLParameter();
            // Every allowance that is not UNCHANGED becomes one XML row, in collection order; with
            // none changed, XMLContent receives no rows.
            foreach (Allowance allowance in serviceTerm.Allowances.Value)
            {
                if (allowance.State != ServiceTermStateEnum.UNCHANGED)
                {
                    buildAllowanceSaveXML(allowance, xmlParameters);
                }
            }

            return xmlParameters.XMLContent(allowanceSaveXMLColumnNames);
        }

        void buildAllowanceSaveXML(Allowance allowance, DatabaseXMLParameter xmlParameter)
        {
            // Repeats the caller's UNCHANGED filter, so nothing unchanged is written even if this
            // method is called from elsewhere.
            if (allowance.State == ServiceTermStateEnum.UNCHANGED)
            {
                return;
            }
            // Unlike awards, a deleted allowance still sends its full data. Hidden is written as 1
            // or 0, and the two attribute objects are passed as they are.
            xmlParameter.AppendData(allowance.AllowanceId,
                                    allowance.Code,
                                    allowance.Description,
                                    ServiceTermUtilities.ConvertStateToString(allowance.State),
                                    allowance.Hidden ? 1 : 0,
                                    allowance.CategoryOfAdditionalPaymentAttribute,
                                    allowance.PayrollAllowanceAttribute);
        }

        string getAllowanceAwardsSaveXML()
        {
            DatabaseXMLParameter xmlParameters = new DatabaseXMLParameter();
            // Awards are collected from every allowance, whatever the allowance's own state; each
            // award is filtered only by its own State.
            foreach (Allowance allowance in serviceTerm.Allowances.Value)
            {
                foreach (AllowanceAward award in allowance.AllowanceAwards.Value)
                {
                    if (award.State != ServiceTermStateEnum.UNCHANGED)
                    {
                        buildAllowanceAwardsSaveXML(award, xmlParameters);
                    }
                }
            }

            return xmlParameters.XMLContent(allowanceAwardSaveXMLColumnNames);
        }

        void buildAllowanceAwardsSaveXML(AllowanceAward award, DatabaseXMLParameter xmlParameter)
        {
            if (award.State != ServiceTermStateEnum.UNCHANGED)
            {
                // A deleted award sends only its id and state, with nulls in between. The (object)
                // casts let each conditional choose between a value and null.
                object[] data = {
                                   award.AllowanceAwardId,
                       award.State != ServiceTermStateEnum.DELETED ? (object)award.AllowanceId : null, 
                       award.State != ServiceTermStateEnum.DELETED ? (object)award.AllowanceCode : null,
                      award.State != ServiceTermStateEnum.DELETED ? (object)award.AwardDate : null, 
                      award.State != ServiceTermStateEnum.DELETED ? (object)award.Amount : null, 
                      ServiceTermUtilities.ConvertStateToString(award.State)
                               }; 
                xmlParameter.AppendData(data);
            }
        }

        private string getSingleSpineAwardsSaveXML()
        {
            DatabaseXMLParameter xmlParameters = new DatabaseXMLParameter();
            // Single-spine awards use the same builder and column list as scale awards, but their
            // ScaleId is not overwritten here the way getScaleAwardsSaveXML does.
            foreach (Award award in ServiceTerm.SingleSpineAwards.Value)
            {
                if (award.State != ServiceTermStateEnum.UNCHANGED)
                {
                    buildAwardSaveXML(award, xmlParameters);
                }
            }

            return xmlParameters.XMLContent(awardSaveXMLColumnNames);
        }

        void buildAwardSaveXML(Award award, DatabaseXMLParameter xmlParameter)
        {
            if (award.State != ServiceTermStateEnum.UNCHANGED)
            {
                object[] data;
                // only populate data if award not deleted
                if (award.State != ServiceTermStateEnum.DELETED)
                {
                    data = new object[] 
                {
                        award.AwardId,
                        award.ScaleId,
                        award.ScaleCode,
                        award.AwardDate,
                        award.ScalePoint,
                        award.ScaleAmount,
                   ServiceTermUtilities.ConvertStateToString(award.State)
                       }; 

                }
                else
                {
                    data = new object[]
                    {
                        award.AwardId,
                        null,
                        null,
                        null,
                        null,
                        null,
                        ServiceTermUtilities.ConvertStateToString(award.State)
                    };
                }
                xmlParameter.AppendData(data);
            }
        }

        /// <summary> 
        /// Gets the salary range types
        /// </summary> 
        string getSalaryRangeTypesSaveXML()
        {
            DatabaseXMLParameter xmlParameters = new DatabaseXMLParameter();

            // Each changed salary range type is written with the scale builder, in collection
            // order.
            foreach (SalaryRangeType srType in ServiceTerm.SalaryRangeTypes.Value)
            {
                if (srType.State != ServiceTermStateEnum.UNCHANGED)
                {
                    buildSalaryRangeTypeSaveXML(srType, xmlParameters);
                }
            }

            return xmlParameters.XMLContent(salaryRangeTypeSaveXMLColumnNames);
        }

        /// <summary> 
        /// Builds the save XML for a salary range type
        /// </summary> 
        void buildSalaryRangeTypeSaveXML(SalaryRangeType srType, DatabaseXMLParameter xmlParameter)
        {
            // Salary range types are written through the scale builder with rangeType true, so
            // range_type is 1 in these rows, against 0 in getScalesSaveXML.
            Scale scale = srType as Scale;
            buildScaleSaveXML(scale, xmlParameter, true);
        }

        string getSalaryRangeAwardsSaveXML()
        {
            DatabaseXMLParameter xmlParameters = new DatabaseXMLParameter();
            foreach (SalaryRangeType srType in serviceTerm.SalaryRangeTypes.Value)
            {
                foreach (SalaryRangeAward award in srType.SalaryRangeAwards.Value)
                {
                    if (award.State != ServiceTermStateEnum.UNCHANGED)
                    {
                        // Before building, each changed award is stamped with its parent type's
                        // ID, so the ScaleId column always names the type it sits under. This
                        // modifies the award object itself.
                        award.ScaleId = srType.ID;
                        buildSalaryRangeAwardSaveXML(award, xmlParameters);
                    }
                }
            }

            return xmlParameters.XMLContent(salaryRangeAwardSaveXMLColumnNames);
        }

        static void buildSalaryRangeAwardSaveXML(SalaryRangeAward award, DatabaseXMLParameter xmlParameter)
        {
            if (award.State == ServiceTermStateEnum.UNCHANGED)
                return;

            object[] data;
            // Non-deleted salary range awards send their full data, with range_type fixed at 1;
            // deleted ones send only the id and state.
            if (award.State != ServiceTermStateEnum.DELETED)
            {
                data = new object[]
                {
                    award.AwardId,
                    award.ScaleId,
                    award.ScaleCode,
                    award.AwardDate,
                    award.MinimumAmount,
                    award.MaximumAmount,
                    1,
                    ServiceTermUtilities.ConvertStateToString(award.State)
                };
            }
            else
            {
                data = new object[]
                {
                    award.AwardId,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    ServiceTermUtilities.ConvertStateToString(award.State)
                };
            }
            xmlParameter.AppendData(data);
        }

        /// <summary>
        /// Gets XML of scale awards to be saved.
        /// </summary>
        string getScaleAwardsSaveXML()
        {
            DatabaseXMLParameter xmlParameters = new DatabaseXMLParameter();
            foreach (Scale scale in serviceTerm.Scales.Value)
            {
                foreach (Award award in scale.Awards.Value)
                {
                    if (award.State != ServiceTermStateEnum.UNCHANGED)
                    {
                        // Each changed scale award is stamped with its parent scale's ID before it
                        // is written, modifying the award object in place.
                        award.ScaleId = scale.ID;
                        buildAwardSaveXML(award, xmlParameters);
                    }
                }
            }

            return xmlParameters.XMLContent(awardSaveXMLColumnNames);
        }

        /// <summary>
        /// Gets the financial subgroups
        /// </summary>
        string getFinancialSubgroupsSaveXML()
        {
            DatabaseXMLParameter xmlParameters = new DatabaseXMLParameter();
            // Only subgroups whose State is not UNCHANGED are written, one row each.
            foreach (FinancialSubgroup group in serviceTerm.FinancialSubgroups.Value)
            {
                if (group.State != ServiceTermStateEnum.UNCHANGED)
                {
                    buildFinancialSubgroupSaveXML(group, xmlParameters);
                }
            }

            return xmlParameters.XMLContent(financialSubGroupSaveXMLColumnNames);
        }

        void buildFinancialSubgroupSaveXML(FinancialSubgroup financialSubGroup, DatabaseXMLParameter xmlParameter)
        {
            if (financialSubGroup.State != ServiceTermStateEnum.UNCHANGED)
            {
                object[] data;

                // only populate data if subgroup not deleted
                if (financialSubGroup.State != ServiceTermStateEnum.DELETED)
                {
                    data = new object[] 
                    {   
                        financialSubGroup.FinancialSubgroupId
                        ,financialSubGroup.Code
                        ,financialSubGroup.Description
                        ,ServiceTermUtilities.ConvertStateToString(financialSubGroup.State)
                    };
                }
                else
                {
                    data = new object[] 
                    {   
                        financialSubGroup.FinancialSubgroupId
                        ,null
                        ,null
                        ,ServiceTermUtilities.ConvertStateToString(financialSubGroup.State)
                    };
                }
   
                xmlParameter.AppendData(data);
            }
        }

        string getPostsSaveXML()
        {
            DatabaseXMLParameter xmlParameters = new DatabaseXMLParameter();
            // Only posts whose State is not UNCHANGED are written, in collection order.
            foreach (Post post in serviceTerm.Posts.Value)
            {
                if (post.State != ServiceTermStateEnum.UNCHANGED)
                {
                    buildPostSaveXML(post, xmlParameters);
                }
            }

            return xmlParameters.XMLContent(postSaveXMLColumnNames);
        }

        void buildPostSaveXML(Post post, DatabaseXMLParameter xmlParameter)
        {
            if (post.State != ServiceTermStateEnum.UNCHANGED)
            {
                object[] data;

                // only populate data if post not deleted
                if (post.State != ServiceTermStateEnum.DELETED)
                {
                    // A non-deleted post sends CategoryIDXML when its CategoryIdAttribute is null,
                    // and CategoryId otherwise.
                    data = new object[] 
                    {   
                        post.PostId
                        ,post.PostReference
                        ,post.Description
                        ,post.CategoryIdAttribute.IsNull?post.CategoryIDXML:post.CategoryId
                        ,ServiceTermUtilities.ConvertStateToString(post.State)
                        ,post.SWRPostAttribute
                        ,post.PayrollPostAttribute
                    };
                }
                else
                {
                    // A deleted post sends nulls for reference, description and category, but
                    // still sends its SWR and payroll post attributes.
                    data = new object[] 
                    {   
                        post.PostId
                        ,null
                        ,null
                        ,null
                        ,ServiceTermUtilities.ConvertStateToString(post.State)
                        ,post.SWRPostAttribute
                        ,post.PayrollPostAttribute
                    };
                }
   
                xmlParameter.AppendData(data);
            }
        }

        /// <summary>
        /// Return XML to save content of changed Scales collection
        /// </summary>
        /// <returns>XML containing the data stored in all changed scales</returns>
        string getScalesSaveXML()
        {
            DatabaseXMLParameter xmlParameters = new DatabaseXMLParameter();

            // Scales written here get range_type 0; salary range types go through the same builder
            // with 1.
            foreach (Scale scale in serviceTerm.Scales.Value)
            {
                if (scale.State != ServiceTermStateEnum.UNCHANGED)
                {
                    buildScaleSaveXML(scale, xmlParameters, false);
                }
            }

            return xmlParameters.XMLContent(scaleSaveXMLColumnNames);
        }

        /// <summary> 
        /// Build the save XML for a specified scale 
        /// </summary> 
        /// <param name="scale">scale to save</param>  
        /// <param name="xmlParameter">structure to save scale into</param> 
        /// <param name="rangeType">indicates whether the scale is a range type on not</param>              
        void buildScaleSaveXML(Scale scale, DatabaseXMLParameter xmlParameter, bool rangeType)
        {
            if (scale.State != ServiceTermStateEnum.UNCHANGED)
            {
                // Hidden and rangeType are written as 1 or 0. The PayScale and RegionalPaySpine
                // attributes are passed as objects, and MappedRangeCode fills the last column.
                xmlParameter.AppendData(scale.ID,
                                        scale.Code,
                                        scale.Description,
                                        scale.MinPoint,
                                        scale.MaxPoint,
                                        scale.Hidden ? 1 : 0,
                                        ServiceTermUtilities.ConvertStateToString(scale.State),
                                        scale.PayScaleAttribute,
                                        scale.RegionalPaySpineAttribute,
                                        rangeType ? 1 : 0,
                                        scale.MappedRangeCode);
            }
        }
		    
	    string getSuperannuationSchemaSaveXML()
        {
            DatabaseXMLParameter xmlParameters = new DatabaseXMLParameter();
            // Only schemas that are not UNCHANGED are written; the builder below has no state
            // check of its own, so it relies on this filter.
            foreach (SuperannuationSchema schema in ServiceTerm.SuperannuationSchemas.Value)
            {
                if (schema.State != ServiceTermStateEnum.UNCHANGED)
                {
                    buildSuperannuationSchemaSaveXML(schema, xmlParameters);
                }
            }

            return xmlParameters.XMLContent(superannuationSchemaSaveXMLColumnNames);
        }

        void buildSuperannuationSchemaSaveXML(SuperannuationSchema schema, DatabaseXMLParameter xmlParameter)
        {
            // Each schema row carries just its ID and state string.
            xmlParameter.AppendData( 
                              schema.ID,
                              ServiceTermUtilities.ConvertStateToString(schema.State));
        }

        /// <summary>
        /// Permission results shared by every instance for the life of the process. They are
        /// computed on the first call to CanCreateServiceTerm or CanEditServiceTerm and not
        /// recomputed afterwards, so later changes in Cache are not picked up.
        /// </summary>
        private static bool initialised = false;
        private static bool canCreateServiceTerm;
        private static bool canEditServiceTerm;

        private static void initialisePermission()
        {
            ProcessPermission permission = Cache.ProcessPermissions.Item("EditServiceTerm");

            // Creating is refused when the EditServiceTerm permission is missing or read-only, or
            // when either the EditServiceTerm or the ManageServiceTerm process is unavailable.
            bool editServiceTermAccessDenied = permission == null || permission.ReadOnly 
                 || !Cache.ProcessAvailable("EditServiceTerm")
                 || !Cache.ProcessAvailable("ManageServiceTerm");


            // Viewing requires view rights on all six service term information domains; this is
            // needed for both create and edit.
            bool viewServiceTermPermission = Cache.InformationDomains.ViewPermitted(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY)
                 && Cache.InformationDomains.ViewPermitted(InformationDomainEnum.SERVICE_TERM_SAVE_ALLOWANCE_AWARD)
                 && Cache.InformationDomains.ViewPermitted(InformationDomainEnum.SERVICE_TERM_SAVE_SCALE_AWARD)
                 && Cache.InformationDomains.ViewPermitted(InformationDomainEnum.SERVICE_TERM_SAVE_SINGLE_SPINE_AWARD)
                 && Cache.InformationDomains.ViewPermitted(InformationDomainEnum.SERVICE_TERM_SAVE_SALARY_RANGE_AWARD)
                 && Cache.InformationDomains.ViewPermitted(InformationDomainEnum.SERVICE_TERM_SAVE_SALARY_RANGE_TYPE);

            // Creating also needs update rights on all six domains, on top of view rights and
            // process access.
            canCreateServiceTerm = !editServiceTermAccessDenied
                 && viewServiceTermPermission
                 && Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY)
                 && Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.SERVICE_TERM_SAVE_ALLOWANCE_AWARD)
                 && Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.SERVICE_TERM_SAVE_SCALE_AWARD)
                 && Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.SERVICE_TERM_SAVE_SINGLE_SPINE_AWARD)
                 && Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.SERVICE_TERM_SAVE_SALARY_RANGE_AWARD)
                 && Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.SERVICE_TERM_SAVE_SALARY_RANGE_TYPE);

            // Editing checks only EditServiceTerm availability, not ManageServiceTerm, so a user
            // may be able to edit without being able to create.
            bool editServiceTermForbidden = permission == null || permission.ReadOnly
                 || !Cache.ProcessAvailable("EditServiceTerm");

            // Editing needs view rights on all six domains but update rights on any one of them; a
            // user who can update only allowance awards still passes.
            canEditServiceTerm = !editServiceTermForbidden
                 && viewServiceTermPermission
                 && (
                Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.SERVICE_TERM_SAVE_HISTORY)
                 || Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.SERVICE_TERM_SAVE_SINGLE_SPINE_AWARD)
                 || Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.SERVICE_TERM_SAVE_SCALE_AWARD)
                 || Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.SERVICE_TERM_SAVE_ALLOWANCE_AWARD)
                 || Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.SERVICE_TERM_SAVE_SALARY_RANGE_AWARD)
                 || Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.SERVICE_TERM_SAVE_SALARY_RANGE_TYPE)
                );

            // Set only after both flags have been computed.
            initialised = true;
        }

        /// <summary>
        /// Indicates whether the current user has permission to save a new Service Term.
        /// </summary>
        /// <returns>True if the user has permission, otherwise false.</returns>
        public static bool CanCreateServiceTerm()
        {
            // The first call to either check computes both flags; later calls return the stored
            // value.
            if (!initialised)
            {
                initialisePermission();
            }
            return canCreateServiceTerm;
        }

        /// <summary>
        /// Indicates whether the current user has permission to update an existing Service Term.
        /// </summary>
        /// <returns>True if the user has permission, otherwise false</returns>
        public static bool CanEditServiceTerm()
        {
            // Shares the same one-time initialisation as CanCreateServiceTerm.
            if (!initialised)
            {
                initialisePermission();
            }
            return canEditServiceTerm;
        }
    }
}
