using System;
using System.Text;
using System.Data;
using System.IO;
using System.Reflection;
using System.Xml;


using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using static SYMETRO.Entities.DatabaseException;

namespace SYMETRO.Processes.Admissions {
    /// <summary>
    /// Process to setup Admissions policies
    /// </summary>
    public class PolicySetup : AdmissionsProcessBase {

        #region Private, readonly data members

        /// <summary>
        /// Message for the exception raised when user has insufficient rights and tries to access the process
        /// </summary>
        private static readonly string m_ProcessExceptionMsg
            = "You do not have rights to setup Admission Policies";

        #endregion

        #region Constants
        /// <summary>
        /// The ID to use to trigger the creation of a new policy.
        /// </summary>
        private const int NEW_POLICY_ID = -1;

        /// <summary>
        /// The encoding used when generating the policy XML.
        /// </summary>
        private const string ENCODING_LATIN1 = "ISO-8859-1";

        #endregion

        #region Public readonly data members

        /// <summary>
        /// The unique name for the process
        /// </summary>
        public readonly string ProcessName = "ADMSetupPolicies";

        #endregion

        #region Private member variables

        /// <summary>The current admissions policy</summary>
        private AdmissionsPolicy m_AdmissionsPolicy;

        /// <summary>
        /// The active criteria.
        /// </summary>
        private Criteria m_ActiveCriteria;

        /// <summary>
        /// Collection of filter rule operators.
        /// </summary>
        private FilterRuleOperators m_filterRuleOperators;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public PolicySetup() {

            // A new policy exists before any load, so the getters and wizard calls never see a
            // null policy; LoadPolicy later populates this same instance.
            m_AdmissionsPolicy = new AdmissionsPolicy();

            // Failures in both lookups are only reported as a status message, so
            // FilterRuleOperators and ActiveCriteria can stay null after construction.
            GetOperatorsFromDatabase();

            GetCriteriaFromDatabase();

            // Registering these exception types lets Save and DeletePolicy catch them by type and
            // report their messages as validation errors.
            RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicatePolicyName));
            RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionPolicyAssociatedIntake));
        }

        #endregion

        /// <summary>
        /// Checks it can access the database to perform the required functions
        /// </summary>
        protected override void CheckProcessPermissions() {
            // Permission is decided by whether the process name is available in the cache; without
            // it the process refuses to run.
            if (!Cache.ProcessAvailable(ProcessName)) {
                throw new ProcessUnavailableException(m_ProcessExceptionMsg);
            }
        }

        #region Public interface

        /// <summary>
        /// Getter for the active criteria.
        /// </summary>
        public Criteria ActiveCriteria {

            get {
                return m_ActiveCriteria;
            }
        }

        /// <summary>
        /// A list of the criteria that are currently active in symetro, without the distance to school criterion.
        /// </summary>
        public Criteria ActiveNonDistanceCriteria {

            get {

                Criteria ret = new Criteria();

                // Throws if the active criteria failed to load, since ActiveCriteria is null in
                // that case.
                foreach (AbstractCriterion x in ActiveCriteria) {
                    if (!x.IsDistanceToSchool) {
                        ret.Add(x);
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// Holds the current admissions policy being used in the symetro application.
        /// </summary>
        public SYMETRO.Entities.Admissions.AdmissionsPolicy AdmissionPolicy {

            get { return m_AdmissionsPolicy; }
            set { m_AdmissionsPolicy = value; }
        }

        /// <summary>
        /// Getter for the filter rule operators.
        /// </summary>
        public SYMETRO.Entities.Admissions.FilterRuleOperators FilterRuleOperators {

            get {
                return m_filterRuleOperators;
            }
        }

        /// <summary>
        /// Retrieve the available filter rule operators available from the database.
        /// </summary>
        [DatabaseCommandAttribute("symetro.adm_pix_GetFilterRuleOperators")]
        private void GetOperatorsFromDatabase() {

            // Set up the filter rule operators
            try {

                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;

                // Only the first table is read; an empty or missing result leaves the operators
                // unset without raising an error.
                DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd);
                if (ds != null && ds.Tables.Count > 0) {
                    m_filterRuleOperators = new FilterRuleOperators(ds.Tables[0]);
                }
            }
            catch (Exception ex) {
                Cache.StatusMessage(ex.Message, UserMessageEventEnum.MessageOnly);
            }
        }

        /// <summary>
        /// Retrieves the active criteria in SYMETRO from the database.
        /// </summary>
        [DatabaseCommandAttribute("symetro.adm_pix_GetActiveCriteria")]
        private void GetCriteriaFromDatabase() {

            try {

                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;

                DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd);
                // When no table comes back, m_ActiveCriteria keeps its previous value, which is
                // null on first construction.
                if (ds != null && ds.Tables.Count > 0) {
                    m_ActiveCriteria = new Criteria(ds.Tables[0]);
                }
            }
            catch (Exception ex) {
                Cache.StatusMessage(ex.Message, UserMessageEventEnum.MessageOnly);
            }
        }

        public void CreateBands()
        {
            // Replaces any existing bands with an empty set, discarding bands already associated
            // with the policy.
            m_AdmissionsPolicy.Bands = new Bands();

        }

        /// <summary>
        /// Used by the policy wizard to create a new filter rule.
        /// </summary>
        /// <returns>The new filter rule.</returns>
        public FilterRule CreateFilterRule() {
            return new FilterRule();
        }

        /// <summary>
        /// Used by the policy wizard to create a new filter rule. 
        /// This includes passing it the values for the default criterion to be used and 
        /// the relevant operators.
        /// </summary>
        /// <returns>The newly created FilterRule object</returns>
        public FilterRule CreatePolicyWizardFilterRule() {

            // Gives the rule the active criteria and operators so the wizard can offer its default
            // choices; either may be null if loading failed.
            FilterRule newFilterRule = new FilterRule(m_ActiveCriteria, m_filterRuleOperators);

            return newFilterRule;
        }

        /// <summary>
        /// Associates a band with the current policy.
        /// </summary>
        /// <param name="band">Band to associate with the policy.</param>
        /// <returns>Always null.</returns>                
        public ValidationError AssociateBandWithPolicy(Band band) {

            ValidationError validationError = null;

            m_AdmissionsPolicy.AssociateBandWithPolicy(band);

            return validationError;
        }

        /// <summary>
        /// Associates the specified filter rule with the specified band within the policy.
        /// </summary>
        /// <param name="rule">The filter rule to associate.</param>
        /// <param name="band">The band to associate with the filter rule.</param>
        /// <returns>Returns null if the process completed with no error. Otherwise a
        /// ValidationError object is returned containing an indication of the error which 
        /// occured during processing.
        /// </returns>
        public ValidationError AssociateRuleWithBand(FilterRule rule, Band band) {

            // The back-reference is set before the band validates the rule, so the band sees the
            // rule already linked to it.
            rule.Band = band;

            return band.AssociateFilterRule(rule);
        }

        /// <summary>
        /// Associates a fair band with a band.
        /// </summary>
        /// <param name="fairBand">Fair band to associate with the band.</param>
        /// <param name="band">Band to receive the newly associated fair band.</param>
        public void AssociateFairBandWithBand(FairBand fairBand, Band band) {

            Bands bands = m_AdmissionsPolicy.Bands;

            // Matching is by reference, so a band that is not in this policy's collection is
            // silently ignored.
            for (int indexBand = 0; indexBand < bands.Count; indexBand++) {

                Band thisBand = bands[indexBand];

                if (thisBand == band) {

                    thisBand.FairBands.Add(fairBand);

                    // Pushing the index to the end stops the loop after the first match, so the
                    // fair band is added once.
                    indexBand = bands.Count;
                }
            }
        }

        /// <summary>
        /// Associates a filter rule with a band.
        /// </summary>
        /// <param name="filterRule">Filter Rule to associate with the band.</param>
        /// <param name="band">Band to receive the newly associated filter rule.</param>
        public void AssociateFilterRuleWithBand(FilterRule filterRule, Band band) {

            Bands bands = m_AdmissionsPolicy.Bands;

            for (int indexBand = 0; indexBand < bands.Count; indexBand++) {

                Band thisBand = bands[indexBand];

                if (thisBand == band) {

                    thisBand.FilterRules.Add(filterRule);

                    // Stops after the first matching band, so the rule is added only once even if
                    // the same band object appears twice.
                    indexBand = bands.Count;
                }
            }
        }   
 
        /// <summary>
        /// Associates a criterion with the admissions oversubscription policy.
        /// </summary>
        /// <param name="criterion">Oversub Criterion to associate with the policy.</param>
        /// <returns>Null if the criterion was added, otherwise the validation error.</returns>                
        public ValidationError AssociateOversubscriptionCriterionWithPolicy(AbstractCriterion criterion) {

            ValidationError validationError = null;

            foreach (AbstractCriterion thisCriterion in m_AdmissionsPolicy.OversubscriptionCriteria) {

                // Duplicates are found by ID, ignoring entries marked for deletion, so a criterion
                // deleted in this session can be added again.
                if (thisCriterion.ID == criterion.ID && thisCriterion.State != enumEntityState.PersistedForDeleting) {

                    validationError = new ValidationError("Cannot add criterion to the admissions oversubscription policy as this has already been added.",
                                            ProcessName, criterion);

                    break;
                }
            }
            if (validationError == null) {
                // The collection is flagged as associated only when something was actually added.
                m_AdmissionsPolicy.OversubscriptionCriteria.Add(criterion);
                m_AdmissionsPolicy.OversubscriptionCriteria.IsAssociatedWithPolicy = true;
            }
            return validationError;
        }

        /// <summary>
        /// Associates a criterion with the admissions tiebreak policy.
        /// </summary>
        /// <param name="criterion">Tiebreak Criterion to associate with the policy.</param>
        /// <returns>Null if the criterion was added, otherwise the validation error.</returns>                
        public ValidationError AssociateTieBreakCriterionWithPolicy(AbstractCriterion criterion) {

            ValidationError validationError = null;

            foreach (AbstractCriterion thisCriterion in m_AdmissionsPolicy.TieBreakCriteria) {

                // Unlike the oversubscription check, this compares references, so a different
                // object with the same ID is not treated as a duplicate here; Save still rejects
                // it if it is also an oversubscription criterion.
                if (thisCriterion == criterion) {

                    validationError = new ValidationError("Cannot add criterion to the admissions tiebreak policy as this has already been added.",
                                            ProcessName, criterion);

                    break;
                }
            }
            if (validationError == null) {
                m_AdmissionsPolicy.TieBreakCriteria.Add(criterion);
                m_AdmissionsPolicy.TieBreakCriteria.IsAssociatedWithPolicy = true;
            }

            return validationError;
        }

        /// <summary>
        /// Finds the next criteria which has not been used.
        /// </summary>
        /// <returns>A lookup-only copy of the unused criterion, or null if there is none.</returns>
        public AbstractCriterion GetNextUnusedCriterion() {

            AbstractCriterion newCriterion = null;

            foreach (AbstractCriterion criterion in m_ActiveCriteria) {

                bool inListAlready = false;

                foreach (AbstractCriterion crit in m_AdmissionsPolicy.OversubscriptionCriteria) {

                    // A distance-to-school entry never counts as used, so that criterion can be
                    // returned again even when already in the list.
                    if (criterion.ID == crit.ID && !crit.IsDistanceToSchool) {
                        inListAlready = true;
                        break;
                    }
                }

                if (!inListAlready) {
                    // A clone is returned so that marking it lookup-only leaves the shared active
                    // criterion unchanged.
                    SYMETRO.Entities.AbstractEntity clone = (SYMETRO.Entities.AbstractEntity)criterion.Clone();
                    newCriterion = (AbstractCriterion) clone;
                    newCriterion.SetForLookupUseOnly();
                    break;
                }
            }

            return newCriterion;
        }

        /// <summary>
        /// Creates a default criterion, using a BooleanCriterion object.
        /// </summary>
        /// <returns>The default criterion.</returns>
        public AbstractCriterion CreateDefaultCriterion() {

            BooleanCriterion defaultCriterion = new BooleanCriterion();
            // The weighting must be given before this default criterion is valid.
            defaultCriterion.WeightingAttribute.Required = true;
            // Marked persisted so it counts as saved data rather than a new change.
            defaultCriterion.SetPersisted();

            return defaultCriterion;
        }

        /// <summary>
        /// Retrieves all of the available AbstractCriterion's which are not currently selected within the 
        /// OversubscriptionCriteria.
        /// </summary>
        /// <returns>The criteria which are not selected.</returns>
        public Criteria GetNonSelectedPolicyCriteria() {

            Criteria nonSelectedCriteria = new Criteria();

            bool found;
            int currentCriterion;
            int count;
            AbstractCriterion policyCrit;

            foreach (AbstractCriterion criterion in m_ActiveCriteria) {

                found = false;
                currentCriterion = criterion.ID;

                // The loop stops on the first live match; entries marked for deletion leave found
                // false and are skipped.
                for (count = 0, found = false; (found == false) &&
                    (count != m_AdmissionsPolicy.OversubscriptionCriteria.Count); count++) {

                    policyCrit = m_AdmissionsPolicy.OversubscriptionCriteria[count];
                    if (policyCrit.State != enumEntityState.PersistedForDeleting) {
                        found = policyCrit.ID == currentCriterion;
                    }
                }

                if (!found) {
                    nonSelectedCriteria.Add(criterion);
                }
            }

            return nonSelectedCriteria;
        }

        /// <summary>
        /// Retrieves all of the available AbstractCriterion's which are not currently selected within the 
        /// TieBreakCriteria.
        /// </summary>
        /// <returns>The criteria which are not selected.</returns>
        public Criteria GetNonSelectedTieBreakCriteria() {

            Criteria nonSelectedCriteria = new Criteria();

            bool found;
            int currentCriterion;
            int count;
            AbstractCriterion policyCrit;

            foreach (AbstractCriterion criterion in m_ActiveCriteria) {

                found = false;
                currentCriterion = criterion.ID;

                // Same search as for the oversubscription list, against the tiebreak criteria
                // instead.
                for (count = 0, found = false; (found == false) &&
                    (count != m_AdmissionsPolicy.TieBreakCriteria.Count); count++) {

                    policyCrit = m_AdmissionsPolicy.TieBreakCriteria[count];
                    if (policyCrit.State != enumEntityState.PersistedForDeleting) {
                        found = policyCrit.ID == currentCriterion;
                    }
                }

                if (!found) {
                    nonSelectedCriteria.Add(criterion);
                }
            }

            // Remove the criteria already used in the oversubscription policy, so they
            // are not offered again in the tiebreak criteria section.
            foreach (AbstractCriterion crit in m_AdmissionsPolicy.OversubscriptionCriteria) {

                int criterionCount = 0;
                int nonSelectedCriteriaCount = nonSelectedCriteria.Count;

                // Get the IDs before we go into the loop - this is for performance.
                int critID = crit.ID;

                // The cached count is decremented after each removal, but the index still
                // advances, so the item shifted into the removed slot is not checked on this pass.
                for (; criterionCount < nonSelectedCriteriaCount; criterionCount++) {

                    AbstractCriterion listedCriterion = nonSelectedCriteria[criterionCount];

                    if (listedCriterion.ID == critID && crit.State != enumEntityState.PersistedForDeleting) {
                        nonSelectedCriteria.Remove(listedCriterion);
                        nonSelectedCriteriaCount--;
                    }
                }
            }

            return nonSelectedCriteria;
        }

        /// <summary>
        /// Called by the policy wizard to saves the admissions policy.
        /// </summary>            
        /// <returns>Returns null, if the save was successful. Otherwise a ValidationError object is returned containing, 
        /// an indication of the error which occured during processing.</returns>
        public ValidationErrors SaveWizard() {

            // Forcing the new-policy ID makes the wizard always save as a new policy rather than
            // overwrite the loaded one.
            AdmissionPolicy.ID = NEW_POLICY_ID;

            ValidationErrors saveError = Save();

            return saveError;
        }

        /// <summary>
        /// Called when the user wants to save the admissions policy.
        /// </summary>            
        /// <returns>Returns null, if the save was successful. Otherwise a ValidationError object is returned containing, 
        /// an indication of the error which occured during processing.</returns>
        [DatabaseCommandAttribute("symetro.adm_pix_save_admission_policy")]
        public ValidationErrors Save() {

            ValidationErrors validationErrors = new ValidationErrors();

            // The overlap check runs first and returns on its own, so the policy's own validation
            // errors are not reported alongside it.
            ValidationError duplicationValidationError = DuplicateCriteriaInOverSubscriptionAndTieBreak();
            if (duplicationValidationError != null)
            {
                validationErrors.Add(duplicationValidationError);
                return validationErrors;
            }

            AdmissionPolicy.ValidationErrors(validationErrors);

            if (validationErrors != null && validationErrors.Count > 0) {
                return validationErrors;
            }

            // Generate the XML representing the policy.
            System.Text.Encoding encodingUsed = System.Text.Encoding.GetEncoding(ENCODING_LATIN1);
            // The stream is closed before ToArray, which still returns the written bytes of a
            // closed MemoryStream.
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter xmlWriter = new XmlTextWriter(memoryStream, encodingUsed);
            xmlWriter.WriteStartDocument(true);
            AdmissionPolicy.GenerateXml(xmlWriter);
            xmlWriter.WriteEndDocument();
            xmlWriter.Close();
            memoryStream.Close();
            // Decoding with the same Latin-1 encoding used by the writer gives a string matching
            // the declared encoding of the document.
            string xmlToSave = encodingUsed.GetString(memoryStream.ToArray());

            // Create the command.
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = System.Data.CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(command, "@xml", xmlToSave);

            try {

                // New policies must return the ID as they need to populate the 
                // Admissions Policy Entity.
                using (DatabaseTransaction databaseTransaction = new DatabaseTransaction()) {

                    // The procedure must return a row with an "id" column; it is the new ID for a
                    // new policy and is used to reload the policy.
                    DataSet results = Cache.CurrentDatabase.RetrieveDataSet(command);

                    int newID = (int) results.Tables[0].Rows[0]["id"];
                    // The reload runs inside the transaction so the saved policy is read back
                    // before the commit.
                    LoadPolicy(newID);

                    // it's a data update so have to commit the transaction.
                    databaseTransaction.Commit();
                }
            }
            catch (DatabaseExceptionDuplicatePolicyName ex) {
                validationErrors.Add(new ValidationError("Unable to save: " + ex.Message, ProcessName, null));
            }
            catch (DatabaseExceptionPolicyAssociatedIntake ex) {
                validationErrors.Add(new ValidationError("Unable to save: " + ex.Message, ProcessName, null));
            }
            catch (Exception ex) {
                // Any other failure, including a missing result row, is reported as a validation
                // error instead of being thrown.
                validationErrors.Add(new ValidationError("Unable to save: " + ex.Message, ProcessName, null));
            }

            if (validationErrors.Count == 0) {
                // Null, not an empty collection, tells the caller that the save succeeded.
                validationErrors = null;
            }

            return validationErrors;
        }

        /// <summary>
        /// Function used to validate that the oversubscribe criteria does not contain anything already
        /// in the tiebreak criteria.
        /// </summary>
        /// <returns>Null if there is no duplicate, otherwise the validation error.</returns>
        private ValidationError DuplicateCriteriaInOverSubscriptionAndTieBreak() {
            foreach(AbstractCriterion crit in AdmissionPolicy.OversubscriptionCriteria)
            {
                // Criteria marked for deletion are left out on both sides, so a criterion may move
                // from one list to the other in the same edit.
                if (crit.State != enumEntityState.PersistedForDeleting)
                {
                    foreach(AbstractCriterion crip in AdmissionPolicy.TieBreakCriteria)
                    {
                        if (    crip.State != enumEntityState.PersistedForDeleting &&
                                crit.ID == crip.ID)
                        {
                            string msg = "Oversubscription and Tie-break criteria cannot contain the same criterion.";
                            // Only the first overlap found is reported.
                            return new ValidationError(msg, ProcessName, this);                            
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Called when the user wants to delete a admissions policy.
        /// </summary>
        /// <param name="policy_id">policy to delete</param>
        /// <returns>Returns null, if the delete was successful. Otherwise a ValidationError object is returned containing, 
        /// an indication of the error which occured during processing.</returns>            
        [DatabaseCommandAttribute("symetro.adm_pix_delete_admission_policy")]
        public ValidationErrors DeletePolicy(int policy_id) {

            ValidationErrors validationErrors = new ValidationErrors();

            // Create the command.
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = System.Data.CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(command, "@policy_id", policy_id);

            try {
                using (DatabaseTransaction databaseTransaction = new DatabaseTransaction()) {

                    // The returned data set is not used; the call is made only for its side effect
                    // of deleting the policy.
                    Cache.CurrentDatabase.RetrieveDataSet(command);

                    // it's a data update so have to commit the transaction.
                    databaseTransaction.Commit();
                }
            }
            catch (DatabaseExceptionPolicyAssociatedIntake ex) {
                validationErrors.Add(new ValidationError("Unable to delete: " + ex.Message, ProcessName, null));
            }
            catch (Exception ex) {
                string errMessage = string.Format("Unable to delete: {0}", ex.Message);
                validationErrors.Add(new ValidationError(errMessage, ProcessName, null));
            }

            if (validationErrors.Count == 0) {
                // Null means the delete succeeded, matching the Save convention.
                validationErrors = null;
            }

            return validationErrors;
        }

        /// <summary>
        /// Returns whether the system is operating in basic or advanced ASL mode.
        /// </summary>
        public bool BasicAslImpl {

            get {
                return false;
            }
        }

        /// <summary>
        /// Loads the specified admissions policy from the database.
        /// </summary>
        /// <param name="iPolicy">The ID of the policy to load.</param>
        /// <returns>Always true.</returns>   
        [DatabaseCommandAttribute("symetro.adm_pix_get_admission_policy")]
        public bool LoadPolicy(int iPolicy) {

            // Create the command
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = System.Data.CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(command, "@policy_id", iPolicy);

            // Execute the command.
            DataSet results = Cache.CurrentDatabase.RetrieveDataSet(command);

            // Populate the entity.
            // This will fire the events to populate the rest of the object model.
            m_AdmissionsPolicy.Populate(results);

            // Populate each of the fair band criterion.
            foreach (SYMETRO.Entities.Admissions.Band band in m_AdmissionsPolicy.Bands) {

                // Each loaded band is linked back to its policy before its fair banding criteria
                // are set from the active criteria.
                band.Policy = m_AdmissionsPolicy;
                band.InitialiseFairBandingCriterion(ActiveCriteria);
            }

            // Clear the change flags to mark as Persisted.
            m_AdmissionsPolicy.ClearChangeFlags();

            return true;
        }

        /// <summary>
        /// Used to setup a new Admissions policy
        /// </summary>
        /// <returns>Returns true, if the create was successful.</returns>
        public bool CreateNewPolicy() {

            m_AdmissionsPolicy = new AdmissionsPolicy();

            // The new-policy ID makes the stored procedure insert rather than update when saved.
            m_AdmissionsPolicy.ID = NEW_POLICY_ID;

            m_AdmissionsPolicy.ClearChangeFlags();

            return true;
        }

        /// <summary>
        /// Used by the policy wizard to create a blank criterion.
        /// </summary>
        /// <returns>The newly created AbstractCriterion object.</returns>
        public AbstractCriterion CreateCriterion() {

            HoldingCriterion newCriterion = new HoldingCriterion();
            return newCriterion;
        }

        /// <summary>
        /// Used to delete an oversubscription criterion.
        /// </summary>
        /// <param name="criterion">The criterion to delete.</param>
        public void DeleteOversubscriptionCriterion(AbstractCriterion criterion) {
            // The criterion is only marked for deletion and stays in the list; the other methods
            // skip such entries.
            criterion.SetDeleted();

            // Re-order the priority criteria to ensure that the deleted item is removed from
            // the display.
            if (m_AdmissionsPolicy.OversubscriptionCriteria.IsPriorityCriteria) {

                // Remaining live criteria are renumbered from 1 with no gaps; for example deleting
                // priority 2 of 3 leaves priorities 1 and 2.
                int i = 0;
                // Loop through the list of criteria.
                foreach (AbstractCriterion cr in m_AdmissionsPolicy.OversubscriptionCriteria) {
                    if (cr.State != enumEntityState.PersistedForDeleting) {
                        i++;
                        cr.Priority = i;
                    }
                }
            }
        }

        /// <summary>
        /// Used to delete an tiebreaking criterion.
        /// </summary>
        /// <param name="criterion">The criterion to delete.</param>
        public void DeleteTiebreakCriterion(AbstractCriterion criterion) {

            criterion.SetDeleted();
        }

        /// <summary>
        /// Called by the policy wizard to create a new band.
        /// </summary>
        /// <returns>Returns a Band object containing an indication of
        /// Created band.</returns>
        public Band CreateBand() {

            Band newBand = new Band();
            newBand.Policy = AdmissionPolicy;

            // Retries the load if the constructor failed to fetch the criteria.
            if (ActiveCriteria == null) {
                GetCriteriaFromDatabase();
            }

            newBand.InitialiseFairBandingCriterion(ActiveCriteria);

            return newBand;
        }

        /// <summary>
        /// Returns the next available Priority Value.
        /// </summary>
        /// <returns>The next priority value, starting at 1.</returns>
        public int GetNextPriorityValue() {

            // Get the priority value - MUST start on 1
            int priorityNo = 1;
            // One more than the count of live criteria; with three, one marked for deletion, the
            // result is 3.
            foreach (AbstractCriterion criterion in AdmissionPolicy.OversubscriptionCriteria) {
                if (criterion.State != enumEntityState.PersistedForDeleting) {
                    priorityNo++;
                }
            }

            return priorityNo;
        }


        #endregion

        /// <summary>
        /// Class to represent a criterion which will be replaced with the actual
        /// selected one. By having this there is no chance that the business
        /// logic will be seeing the base AbstractCriterion object as well as the
        /// derived classes. This should NOT be used for anything but a
        /// criterion that is to be replaced in the near future.
        /// </summary>
        private class HoldingCriterion : AbstractCriterion {

            #region Constructors

            public HoldingCriterion() {
            }
            #endregion

            #region Abstract class stubs

            /// <summary>
            /// Class is a "Holding" class only. Populate likely NOT to be called.
            /// </summary>
            public override void Populate(DataRow dataRow) {
            }
            #endregion

            /// <summary>
            /// Create the XML representation of this object.
            /// 
            /// Making this a holding criterion means that we do not need to 
            /// differentiate when we create the policy, so using this object
            /// as a generic AbstractCriterion which populates the XML
            /// </summary>
            /// <param name="xmlWriter">Contains the XmlWriter to which we should write our representation.</param>
            /// <param name="elementTag">The outer element for this section.</param>
            public override void GenerateXml(XmlTextWriter xmlWriter, string elementTag) {

                // Start this element.
                xmlWriter.WriteStartElement(elementTag);

                // Writes the same attributes by name for every criterion, so the policy XML is
                // built without knowing the selected criterion type.
                PropertyInfo aPInfo = this.GetType().GetProperty("IDAttribute");
                SetXmlContent(xmlWriter, aPInfo);

                aPInfo = this.GetType().GetProperty("PriorityAttribute");
                SetXmlContent(xmlWriter, aPInfo);

                aPInfo = this.GetType().GetProperty("WeightingAttribute");
                SetXmlContent(xmlWriter, aPInfo);

                aPInfo = this.GetType().GetProperty("PolicyCriterionIDAttribute");
                SetXmlContent(xmlWriter, aPInfo);

                // State is written as its numeric value so the save procedure can tell new,
                // changed and deleted entries apart.
                xmlWriter.WriteAttributeString("State", ((int) State).ToString());

                // End this element.
                xmlWriter.WriteEndElement();
            }
        }
    }
}
