/*
 * Loads an intake group's applications with their recorded criterion results, lets them be edited
 * through generated proxy objects, and saves them back as XML through a stored procedure.
 * LoadFromSQL must run first: from one result set it fills the standard and tie-break criteria,
 * the applications, the status list and the admissions policy, then clears change flags. A single
 * tie-break flag switches Items and Criteria between the standard and tie-break sets, so the
 * proxies and the report follow whichever set DisplayResults selected. Save validates and writes
 * only the standard item set, and GenerateXml with the embedded stylesheet produces the printable
 * report.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Data;
using System.Collections;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using SYMETRO.Entities.Admissions.Statutory;
using SYMETRO.Utilities.Admissions.Statutory;
using SYMETRO.XMLServices;

namespace SYMETRO.Processes.Admissions.Statutory
{
    public sealed class RecordCriteriaResult : AdmissionsProcessBase, IXmlReport
    {
        public static String BASICOAAPROCESS = "ADMRoutinesFinaliseOffersBasic";
        public static String FULLOAAPROCESS = "ADMRoutinesFinaliseOffersFull";
        public static String RECORDCRITERIARESULTPROCESS = "ADMRoutinesRecordApplicationCriteria";
        public static readonly string m_ProcessException = "You do not have rights to Record Application Criteria";

        public RecordCriteriaResult()
        {
            // Runs the permission check before the lookup and group caches are populated, so a
            // user without rights gets ProcessUnavailableException and no cache work is done.
            CheckProcessPermission();  

            LookupCache.Populate();
            GroupCache.Populate();
        }

        /// <summary>
        /// Throws with the user-facing rights message, whereas the constructor's private
        /// CheckProcessPermission puts the process name in its exception.
        /// </summary>
        protected override void CheckProcessPermissions()
        {
            if (!Cache.ProcessAvailable(RECORDCRITERIARESULTPROCESS))
            {
                throw new ProcessUnavailableException(m_ProcessException);
            }
        }

        /// <summary>
        /// Collects validation and database errors; DataValid replaces it with a fresh collection
        /// on each call, so after Save it holds only that call's errors.
        /// </summary>
        public ValidationErrors Errors = new ValidationErrors ();

        #region MemberVariables
        /// <summary>
        /// When true, Items and Criteria read and write the tie-break fields instead of the
        /// standard ones; LoadFromSQL resets it to false and DisplayResults sets it.
        /// </summary>
        private bool m_RecordForTieBreak;
        private ArrayList m_Results;
        /// <summary>
        /// Intake group description, set by Load and written into the report header.
        /// </summary>
        private string m_IntakeGroup = string.Empty;
        private string m_SortBy = string.Empty;
        private string m_OrderBy = string.Empty;
        private Criteria m_AllCriteria;
        private ApplicationStatusCollection m_ApplicationStatusCollection;
        private Criteria m_StdCriteria;
        private ApplicationCriteriaResultCollection m_TieItems;
        private ApplicationCriteriaResultCollection m_Items;
        private ArrayToClassProxyHost m_ProxyHost;
        private Criteria m_TieCriteria;
        private AdmissionsPolicy m_Policy;
        #endregion
        #region ReadWriteProperties
        public string SortBy
        {
            get { return m_SortBy; }
            set { m_SortBy = value; }
        }

        public string OrderBy
        {
            get { return m_OrderBy; }
            set { m_OrderBy = value; }
        }

        public bool RecordForTieBreak
        {
            get { return m_RecordForTieBreak; }
            set { m_RecordForTieBreak = value; }
        }

        public ArrayToClassProxyHost ProxyHost
        {
            get { return m_ProxyHost; }
        }

        public ArrayList Results
        {
            get { return m_Results; }
            set { m_Results = value; }
        }

        /// <summary>
        /// Picks the tie-break or standard criteria by the current flag, so RecordForTieBreak must
        /// be set before assigning this to decide which field is replaced.
        /// </summary>
        public Criteria Criteria
        {
            get
            {
                if (m_RecordForTieBreak)
                    return m_TieCriteria;
                return m_StdCriteria;
            }
            set
            {
                if (m_RecordForTieBreak)
                    m_TieCriteria = value;
                else
                    m_StdCriteria = value;
            }
        }

        public Criteria TieBreakCriteria
        {
            get { return m_TieCriteria; }
            set { m_TieCriteria = value; }
        }

        public AdmissionsPolicy Policy
        {
            get { return m_Policy; }
            set { m_Policy = value; }
        }

        public SYMETRO.Entities.Admissions.ApplicationStatusCollection ApplicationStatusCollection
        {
            get { return m_ApplicationStatusCollection; }
        }

        /// <summary>
        /// Like Criteria, routes to the tie-break or standard result collection; after a load the
        /// flag is false, so this is the standard set.
        /// </summary>
        public ApplicationCriteriaResultCollection Items
        {
            get
            {
                if (m_RecordForTieBreak)
                    return m_TieItems;
                return m_Items;
            }
            set
            {
                if (m_RecordForTieBreak)
                    m_TieItems = value;
                else
                    m_Items = value;
            }
        }

        #endregion

        public object ProxyGetHandler(string propertyName)
        {

            return null;
        }

        public AbstractCollection GetApplicationStatusCollection()
        {
            return m_ApplicationStatusCollection;
        }

        /// <summary>
        /// Copies m_AllCriteria into a new collection on every call; it needs a prior load, since
        /// with m_AllCriteria still null the foreach throws.
        /// </summary>
        public AbstractCollection GetAllCriteria()
        {
            AbstractCollection collection = new AbstractCollection();
            foreach (AbstractCriterion criterion in m_AllCriteria)
                collection.Add(criterion);
            
            return collection;
        }  

        /// <summary>
        /// Keeps the group's description for the report header and loads the group by its ID.
        /// </summary>
        public bool Load(IIDEntity iid)
        {
            m_IntakeGroup = iid.Description;
            return LoadFromSQL(iid.ID);
        }

        #region LoadFromSQL

        private const string m_constSaveProcedure = "symetro.adm_pix_RecordApplicationCriteria_Save";
        private const string m_constLoadProcedureOnIntake = "symetro.adm_pix_RecordApplicationCriteria_LoadResults";

        #region Load

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommandAttribute(m_constLoadProcedureOnIntake)]
        bool LoadFromSQL(int iIntakeGroup)
        {
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            addCommandParameter(cmd, "@intake_group", iIntakeGroup);

            // The procedure returns twelve tables that are read by position through the TABLE_
            // constants, so its result order must match them.
            DataSet dsResults = Cache.CurrentDatabase.RetrieveDataSet(cmd);



            // The status collection and the all-criteria list are built before the items because
            // the items receive delegates that return them.
            m_ApplicationStatusCollection = new ApplicationStatusCollection();
            m_ApplicationStatusCollection.Populate(dsResults.Tables[TABLE_APP_STATUS]);

            m_AllCriteria = new Criteria(dsResults.Tables[TABLE_POLICY_ALLCRITERIA]);

            m_Items = new ApplicationCriteriaResultCollection(dsResults.Tables[TABLE_APPLICATIONS], dsResults.Tables[TABLE_RESULTS], new AbstractCollectionReference(this.GetApplicationStatusCollection), new AbstractCollectionReference(this.GetAllCriteria));

            m_StdCriteria = new Criteria(dsResults.Tables[TABLE_STD_CRITERIA]);
            m_TieCriteria = new Criteria(dsResults.Tables[TABLE_TIE_CRITERIA]);
            // Reset so that Items below, and later callers, see the standard set after every load.
            m_RecordForTieBreak = false;         

            // Proxies are created only when there is at least one application; with none,
            // ProxyHost keeps its previous value, which is null on a first load.
            if (Items.Count > 0)
                CreateProxies();

            // Create a data set for the additional tables to load into.
            DataSet additionalTables = new DataSet();
            // Each table is copied because a DataTable can belong to only one DataSet, and the
            // originals still belong to dsResults.
            additionalTables.Tables.Add(dsResults.Tables[TABLE_POLICY].Copy());
            additionalTables.Tables.Add(dsResults.Tables[TABLE_POLICY_CRITERIA].Copy());
            additionalTables.Tables.Add(dsResults.Tables[TABLE_POLICY_BANDS].Copy());
            additionalTables.Tables.Add(dsResults.Tables[TABLE_POLICY_FILTERS].Copy());
            additionalTables.Tables.Add(dsResults.Tables[TABLE_POLICY_FAIRBANDS].Copy());
            additionalTables.Tables.Add(dsResults.Tables[TABLE_POLICY_FILTER_OPERATORS].Copy());
            additionalTables.Tables.Add(dsResults.Tables[TABLE_POLICY_ALLCRITERIA].Copy());
      
            Criteria policyCriteria;
            // Index 6 here is the seventh table added above, the all-criteria copy, not
            // TABLE_POLICY_BANDS.
            policyCriteria = new Criteria(additionalTables.Tables[6]);

            m_Policy = new AdmissionsPolicy();
            m_Policy.Populate(additionalTables);
            // Clearing flags last means Changed reports only edits made after the load, not the
            // population itself.
            ClearChangeFlags();

            return true;
        }

        #endregion
        #endregion

        /// <summary>
        /// Positions of the tables in the load procedure's result set; reordering the procedure's
        /// result sets requires changing these.
        /// </summary>
        const int TABLE_STD_CRITERIA = 0;
        const int TABLE_TIE_CRITERIA = 1;
        const int TABLE_APPLICATIONS = 2;
        const int TABLE_RESULTS = 3;
        const int TABLE_POLICY = 4;
        const int TABLE_POLICY_CRITERIA = 5;
        const int TABLE_POLICY_BANDS = 6;
        const int TABLE_POLICY_FILTERS = 7;
        const int TABLE_POLICY_FAIRBANDS = 8;
        const int TABLE_POLICY_FILTER_OPERATORS = 9;
        const int TABLE_POLICY_ALLCRITERIA = 10;
        const int TABLE_APP_STATUS = 11;


        /// <summary>
        /// Builds proxies over the current Items with Surname, Forename and one property per
        /// criterion result; the handlers below parse the property name as an integer criterion ID.
        /// </summary>
        private void CreateProxies()
        {
            // The host and its handlers are set up once and reused, so later calls only rebuild
            // proxies for whichever Items set is current; ResetProxyHostToNull forces a fresh
            // host.
            if (m_ProxyHost == null)
            {
                m_ProxyHost = new ArrayToClassProxyHost();
                m_ProxyHost.ProxyGet += new ArrayToClassProxyHost.ProxyGetDelegate(m_ProxyHost_ProxyGet);
                m_ProxyHost.ProxySet += new ArrayToClassProxyHost.ProxySetDelegate(m_ProxyHost_ProxySet);
                m_ProxyHost.AddProperty(typeof(ApplicationCriteriaResult).GetProperty("Surname"));
                m_ProxyHost.AddProperty(typeof(ApplicationCriteriaResult).GetProperty("Forename"));
            }

            m_ProxyHost.CreateProxies("ApplicationCriteriaResultProxy", this.Items, typeof(ApplicationCriteriaResult).GetProperty("CriterionResults"), typeof(CriterionResult).GetProperty("CriterionID"));
        }

        /// <summary>
        /// Reads a criterion value for a proxy property: the name "7", for example, finds the
        /// applicant's result for criterion 7, and the returned type depends on the criterion kind.
        /// </summary>
        object m_ProxyHost_ProxyGet(ArrayToClassProxyHost source, object proxiedObject, string propertyName)
        {
            ApplicationCriteriaResult applicant = (ApplicationCriteriaResult)proxiedObject;
            CriterionResult result = applicant.ResultFromFieldId(Int32.Parse(propertyName));

            AbstractCriterion criterion =  result.Criterion;
          
                if ((criterion is DecimalCriterion) || (criterion is NegativeCriterion))
                    return ((DoubleAttribute)result.CastedAttribute).Value;

                if (criterion is BooleanCriterion)
                    return ((BoolAttribute)result.CastedAttribute).Value;

                // A lookup is exposed as the entity's integer ID, or 0 when no entity is chosen,
                // which ProxySet turns back into an entity.
                if (criterion is LookupCriterion)
                {
                   IIDCodeDescriptionEntity id = ((EntityAttribute)result.CastedAttribute).Value;
                   return (null != id) ?  id.ID : 0;
                }

                if (criterion is AspectCriterion)
                    return ((StringAttribute)result.CastedAttribute).Value;


            // Any other criterion kind yields null.
            return null;
        }

        /// <summary>
        /// Writes an edited proxy value back into the matching criterion result, converting it
        /// according to the criterion kind.
        /// </summary>
        void m_ProxyHost_ProxySet(ArrayToClassProxyHost source, object proxiedObject, string propertyName, object value)
        {
            ApplicationCriteriaResult applicant = (ApplicationCriteriaResult)proxiedObject;
            CriterionResult result = applicant.ResultFromFieldId(Int32.Parse(propertyName));

            AbstractCriterion criterion =  result.Criterion;
          
                if ((criterion is DecimalCriterion) || (criterion is NegativeCriterion))
                {
                    // Any value that fails to parse, including null because ToString then throws,
                    // stores 0: "12.5" gives 12.5 and "abc" gives 0.
                    try
                    {
                        ((DoubleAttribute)result.CastedAttribute).Value = Double.Parse(value.ToString());
                    }
                    catch
                    {
                        ((DoubleAttribute)result.CastedAttribute).Value = 0;
                    }
                }

                if (criterion is BooleanCriterion)
                {
                    BoolAttribute attr = (BoolAttribute)result.CastedAttribute;
                    // Null is passed on to FromString unchanged, leaving its handling to
                    // BoolAttribute.
                    if (value != null)
                        attr.FromString(value.ToString());
                    else
    	                attr.FromString(null);    

                }
                if (criterion is LookupCriterion)
                {
                    EntityAttribute attr = (EntityAttribute)result.CastedAttribute;

                    // The entity is resolved from the attribute's list of valid values; when that
                    // list is null the attribute is left unchanged.
                    AbstractCollection collection = attr.ValidValuesDelegate();
                    if (null != collection)
                    {
                        // Null or DBNull clears the selection; otherwise value must be a boxed
                        // Int32, the form ProxyGet returns, for the cast to succeed.
                        IIDCodeDescriptionEntity entity = (value == null || value is DBNull) ? null : collection.ItemByID((Int32)value);
                        attr.Value = entity;
                    }
                }
                
        }

        /// <summary>
        /// Remove the references to the property get/sets so that the proxies can be garbage collected.
        /// </summary>
        public void ResetProxyHostToNull()
        {
            m_ProxyHost = null;
        }

        /// <summary>
        /// Switches between standard and tie-break recording; it needs a prior load, because
        /// tie-break items are ranked from m_Items using m_Policy.
        /// </summary>
        public void DisplayResults(bool tieBreak, IntakeGroup intake)
        {
            if (tieBreak)
            {
                m_RecordForTieBreak = true;
                m_TieItems = null;

                RankApplications ranker = new RankApplications();

                // Tie-break items are recomputed on every call with tieBreak true, replacing any
                // earlier set.
                m_TieItems = ranker.GetApplicationsForTieBreak(intake, m_Policy, m_Items);

         
            }
            else
                m_RecordForTieBreak = false;

            // Proxies are rebuilt for the newly selected set so their properties match its
            // results.
            if (Items.Count > 0)
                CreateProxies();
        }

        private void CheckProcessPermission()
        {
            if (!Cache.ProcessAvailable(RECORDCRITERIARESULTPROCESS))
            {
                throw new ProcessUnavailableException(RECORDCRITERIARESULTPROCESS);
            }
        }

        #region Public Methods

        /// <summary>
        /// Validates only the standard results, starting from a fresh Errors collection; the result
        /// is false as soon as any criterion result has reported an error.
        /// </summary>
        public bool DataValid()
        {
            bool valid = true;

            Errors = new ValidationErrors();
            foreach (ApplicationCriteriaResult applicant in m_Items)
            {
                foreach (CriterionResult result in applicant.CriterionResults)
                {
                    result.ValidationErrors(Errors);

                    if (Errors.Count > 0)
                    {
                        valid = false;
                        break;
                    }
                }
            }
            return valid;
        }

        /// <summary>
        /// Only the standard item set is checked, and a null set, as before any load, counts as
        /// unchanged.
        /// </summary>
        public bool Changed()
        {
            bool changed = false;

            if ((null != m_Items) && (m_Items.Changed()))
                changed = true;

            return changed;
        }

        #region SaveData
        const string PROCESS_READ_ONLY = "Unable to save details as process is read only.";
        const String MSG_ERROR_IS_INVALID = "{0} is invalid.";

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommandAttribute(m_constSaveProcedure)]
        public bool Save()
        {
            // Stays false when validation fails, so nothing reaches the database.
            bool bResult = false;

            if (DataValid())
            {
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;
               
                // All standard results go as one XML parameter, so the procedure saves them in a
                // single call inside the transaction.
                string XMLContent = m_Items.GetSaveXMLContent();

                addCommandParameter(cmd, "@CriterionScoreData_XML", XMLContent);
                                
                using (DatabaseTransaction trans = new DatabaseTransaction())
                {
                    try
                    {
                        Cache.CurrentDatabase.RetrieveDataSet(cmd);

                        // Commits only after the procedure returns; a DatabaseException rolls back
                        // and its message becomes a validation error, while any other exception
                        // type propagates out of the using block.
                        trans.Commit();

                        bResult = true;
                    }
                    catch (DatabaseException dbex)
                    {
                        trans.RollBack();

                        bResult = false;

                        Errors.Add(new ValidationError(dbex.Message, "", null));
                    }
                }
            }

            // Only the first error is shown as a status message, whether it came from validation
            // or from the database.
            if (Errors.Count > 0)
                Cache.StatusMessage(Errors.Item(0).Message, UserMessageEventEnum.STATUS);

            return bResult;
        }
        #endregion

        /// <summary>
        /// Clears flags on the standard items and on this object's own attributes; m_Items must
        /// already be loaded, otherwise this throws.
        /// </summary>
        public void ClearChangeFlags()
        {
            m_Items.ClearChangeFlags();

            AbstractAttribute.ClearChangeFlags(this);
        }

        #endregion

        /// <summary>
        /// Writes the report XML: a Header element holding the current criteria kind, the intake
        /// group, the sort setting, the lowercased order setting, one Applicant per current item
        /// and finally the column headers.
        /// </summary>
        public void GenerateXml(XmlTextWriter writer)
        {
            writer.WriteStartElement("Header");

            writer.WriteStartElement("CurrentCriteria");
            if (m_RecordForTieBreak)
                writer.WriteString("Tie-break Criteria");
            else
                writer.WriteString("Standard Criteria");

            writer.WriteEndElement();
            writer.WriteStartElement("IntakeGroup");
            writer.WriteString(m_IntakeGroup);
            writer.WriteEndElement();
            writer.WriteStartElement("SortBy");
            writer.WriteString(m_SortBy);
            writer.WriteEndElement();
            writer.WriteStartElement("OrderBy");
            writer.WriteString(m_OrderBy.ToLower());
            writer.WriteEndElement();

            writer.WriteStartElement("Applicants");

            foreach (ApplicationCriteriaResult applicant in this.Items)
            {
                writer.WriteStartElement("Applicant");

                writer.WriteStartElement("Name");
                writer.WriteString(applicant.Name);
                writer.WriteEndElement();

                writer.WriteStartElement("LateString");
                writer.WriteString(applicant.LateString);
                writer.WriteEndElement();

                writer.WriteStartElement("DOB");
                // A fixed year-month-day format keeps the value independent of the current
                // culture.
                writer.WriteString(applicant.DOB.ToString("yyyy-MM-dd"));
                writer.WriteEndElement();
                writer.WriteStartElement("Gender");
                writer.WriteString((applicant.Gender).ToString());
                writer.WriteEndElement();

                writer.WriteStartElement("CriterionDetails");
                // Results are written in the order of the current criteria, matched by comparing
                // each result's criterion text with the criterion name, so the Criterion elements
                // line up with the ColumnHeaders; results whose criterion is not in the current
                // set are left out.
                foreach (AbstractCriterion criterionName in this.Criteria)
                {
                    foreach (CriterionResult criterionResult in applicant.CriterionResults)
                    {
                        if (criterionResult.Criterion.ToString() == criterionName.Name)
                        {
                            writer.WriteStartElement("Criterion");
                            writeCriteriaResultsForApplicants(criterionResult, writer);
                            writer.WriteEndElement();
                        }
                    }
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            writer.WriteEndElement();


            writeDynamicColumnHeadersForReport(writer);

            writer.WriteEndElement();
        }


        /// <summary>
        /// Writes the type, name and value of one result; a criterion of any other kind writes
        /// nothing, leaving its Criterion element empty.
        /// </summary>
        private void writeCriteriaResultsForApplicants(CriterionResult criterionResult, XmlTextWriter writer)
        {
            AbstractCriterion criterion = criterionResult.Criterion;
            String criterionName = criterionResult.Criterion.ToString();
            if ((criterion is DecimalCriterion) || (criterion is NegativeCriterion))
            {
                writer.WriteStartElement("CriterionType");
                writer.WriteString(DECIMALNEGATIVE);
                writer.WriteEndElement();
                writer.WriteStartElement("CriterionName");
                writer.WriteString(criterionName);
                writer.WriteEndElement();
                writer.WriteStartElement("CriterionValue");
                writer.WriteString((((DoubleAttribute)criterionResult.CastedAttribute).Value).ToString());
                writer.WriteEndElement();
            }

            if (criterion is BooleanCriterion)
            {
                BoolAttribute attr = (BoolAttribute)criterionResult.CastedAttribute;
                writer.WriteStartElement("CriterionType");
                writer.WriteString(BOOLEAN);
                writer.WriteEndElement();
                writer.WriteStartElement("CriterionName");
                writer.WriteString(criterionName);
                writer.WriteEndElement();
                writer.WriteStartElement("CriterionValue");
                writer.WriteString((attr.Value).ToString());
                writer.WriteEndElement();
            }

            if (criterion is LookupCriterion)
            {
                EntityAttribute attr = (EntityAttribute)criterionResult.CastedAttribute;
                writer.WriteStartElement("CriterionType");
                writer.WriteString(LOOKUP);
                writer.WriteEndElement();
                writer.WriteStartElement("CriterionName");
                writer.WriteString(criterionName);
                writer.WriteEndElement();
                writer.WriteStartElement("CriterionValue");
                // The lookup value is the attribute's string form, not the entity ID used by the
                // proxies.
                writer.WriteString((attr.ToString()));
                writer.WriteEndElement();
            }

            if (criterion is AspectCriterion)
            {
                writer.WriteStartElement("CriterionType");
                writer.WriteString(ASPECT);
                writer.WriteEndElement();
                writer.WriteStartElement("CriterionName");
                writer.WriteString(criterionName);
                writer.WriteEndElement();
                writer.WriteStartElement("CriterionValue");
                writer.WriteString(((StringAttribute)criterionResult.CastedAttribute).Value);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes one header per current criterion, in the same order used for each applicant's
        /// CriterionDetails.
        /// </summary>
        private void writeDynamicColumnHeadersForReport(XmlTextWriter writer)
        {
            writer.WriteStartElement("ColumnHeaders");

            foreach (AbstractCriterion criterion in this.Criteria)
            {
                writer.WriteStartElement("ColumnHeader");

                writer.WriteStartElement("ColumnHeaderID");
                writer.WriteString((criterion.ID).ToString());
                writer.WriteEndElement();

                writer.WriteStartElement("ColumnHeaderName");
                writer.WriteString(criterion.Name);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Offers a single report and also sets m_Reports, which PredefinedReport reads, so this
        /// must be called first.
        /// </summary>
        public String[] PredefinedReports()
        {
            String[] strResult = null;

            m_ReportNames = REPORT_NAME;
            m_Reports = XSL_NAME;

            strResult = new String[] { m_ReportNames };
            return strResult;
        }

        private string m_ReportNames;
        private string m_Reports;

        private const String REPORT_NAME = "Record Application Criteria";
        private const String XSL_NAME = "RecordApplicationCriteria.xsl";
        private const String DECIMALNEGATIVE = "Decimal/Negative";
        private const String LOOKUP = "Lookup";
        private const String BOOLEAN = "Boolean";
        private const String ASPECT = "Aspect";

        /// <summary>
        /// Ignores iIndex and loads the one stylesheet embedded in this assembly under the
        /// AdmissionsReports resource prefix.
        /// </summary>
        public XslTransform PredefinedReport(int iIndex)
        {
            System.Reflection.Assembly processAssembly = this.GetType().Assembly;
            System.IO.Stream reportFileStream = processAssembly.GetManifestResourceStream(@"SYMETRO.Processes.Admissions.AdmissionsReports." + m_Reports);

            XslTransform xsl = new XslTransform();
            xsl.Load(new XmlTextReader(reportFileStream), null, (System.Security.Policy.Evidence)processAssembly.Evidence);
            return xsl;
        }
    }
}
