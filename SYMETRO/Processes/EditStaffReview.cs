/*
 * Loads one staff review, the people who can appraise it and the pay details of the employee's
 * contracts, then saves the edited review through one stored procedure. PopulatePayScaleDetails
 * fills the contract and pay scale fields that GetContractPayScaleDetails filters by review date,
 * and Load uses that filter, so the contracts Load hands to the review are empty unless
 * PopulatePayScaleDetails ran first. LoadStandardsAspects fills the grading structure of whatever
 * review is held, and Load replaces that review, so it belongs after Load. Save checks rights and
 * validity, uploads documents, sends one XML parameter per section with null for sections with
 * nothing to save, and keeps the returned summary. Failures during Save are added to the review's
 * validation errors rather than thrown.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using SYMETRO.Entities;
using System.Runtime.CompilerServices;

namespace SYMETRO.Processes {
    /// <summary>
    /// Process 'SPEditStaffReview'.
    /// </summary>
    public sealed class EditStaffReview : ProcessBase {  // this class is sealed since it must not override Save methods in derived classes
        #region Constants

        /// <summary>
        /// Role passed to the person search in GetCurrentStaff when building the appraiser list.
        /// </summary>
        private const int TEACHER_EMPLOYEE_ROLE = 65544;
        /// <summary>
        /// Validation error text added by Save when the document upload reports failure, in which
        /// case the stored procedure is not called.
        /// </summary>
        private const string DOCUMENTS_FAILED_TO_SAVE = "Documents failed to save.";

        #endregion

        #region Fields

        /// <summary>The API name for this process.</summary>
        public const string PROCESS_NAME = "SPEditStaffReview";

        /// <summary>
        /// Employee whose edit rights gate the permission properties and whose contracts
        /// PopulatePayScaleDetails checks for deletion; only the one-argument constructor sets it.
        /// </summary>
        private Employee m_Employee;

        /// <summary>
        /// Review being edited; Load replaces it, and the StaffReview property and
        /// LoadStandardsAspects create a blank one when it is null.
        /// </summary>
        private StaffReview staffReview;
        /// <summary>
        /// Pay scales loaded by PopulatePayScaleDetails and searched by contract ID and date in
        /// GetContractPayScaleDetails.
        /// </summary>
        private SPPayScales spPayScales;
        /// <summary>
        /// Starts as an empty list so that GetContractPayScaleDetails finds no contracts, and never
        /// reads the pay scales, when PopulatePayScaleDetails has not run.
        /// </summary>
        private SPCodeDescriptionContracts spCodeDescriptionContracts = new SPCodeDescriptionContracts();
        /// <summary>
        /// Set only by a successful Save, from the first row the save procedure returns.
        /// </summary>
        private StaffReviewSummary staffReviewSummary;

        #endregion  // Fields

        #region Constructors

        /// <summary>Default constructor.</summary>
        public EditStaffReview() {
        }

        /// <summary>
        /// The permission properties and PopulatePayScaleDetails read the employee given here, so
        /// they need this constructor rather than the default one.
        /// </summary>
        public EditStaffReview(Employee employee) {
            m_Employee = employee;
        }

        #endregion  // Constructors

        #region Properties

        /// <summary>
        /// This property checks if the record can be updated and edited
        /// </summary>
        /// <returns>True if the logged-in employee has the privilege to edit this review record</returns>
        public bool CanUpdateRecord {
            // Grants the details section; getReviewSaveXML sends nothing without it.
            get { return m_Employee.CanEditReview; }
        }

        /// <summary>
        /// Determines if the review comments can be edited.
        /// </summary>
        /// <returns>True if the logged in employee has the privilege to edit the review comments in this review.</returns>
        public bool CanUpdateReviewComments {
            // Grants the comments section; getReviewCommentsSaveXML returns null without it.
            get { return m_Employee.CanEditReviewComments; }
        }

        /// <summary>
        /// Determines if the review self evaluation can be edited.
        /// </summary>
        /// <returns>True if the logged in employee has the privilege to edit the review self evaluation in this review.</returns>
        public bool CanUpdateReviewSelfEvaluation {
            // Any one of the three rights is enough for Save to go ahead.
            get { return m_Employee.CanEditReviewSelfEvaluation; }
        }
        /// <summary>
        /// Creates a blank review on first read when neither Load nor LoadStandardsAspects has set
        /// one.
        /// </summary>
        public StaffReview StaffReview {
            get {
                if (staffReview == null) {
                    staffReview = new StaffReview();
                }
                return staffReview;
            }
        }

        /// <summary>
        /// This property returns a collection which gets contains the list of contracts for the staff member
        /// </summary>
        public SPCodeDescriptionContracts SpCodeDescriptionContracts {
            // Returns the list stored by PopulatePayScaleDetails, or the empty list the field
            // starts with.
            get {
                if (spCodeDescriptionContracts == null) {
                    spCodeDescriptionContracts = new SPCodeDescriptionContracts();
                }
                return spCodeDescriptionContracts;
            }
        }

        /// <summary>
        /// Created empty on first read when PopulatePayScaleDetails has not run.
        /// </summary>
        public SPPayScales SPPayScales {
            get {
                if (spPayScales == null) {
                    spPayScales = new SPPayScales();
                }
                return spPayScales;
            }
        }

        /// <summary>
        /// This property returns a collection which gets loaded with the summary 
        /// details of the saved record
        /// </summary>
        public StaffReviewSummary StaffReviewSummary {
            // Unlike the other properties this is not created on demand, so it stays null until a
            // Save succeeds.
            get {
                return staffReviewSummary;
            }
        }

        #endregion  // Properties

        #region Methods

        #region StaffReview

        /// <summary>Loads the details of the review</summary>
        [DatabaseCommand("symetro.per_pix_StaffReview_Get")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Load(int reviewId, int person_id, AbstractCollection appraisers) {
            // An ID of zero or below skips the database and leaves a blank review with a false
            // result.
            bool success = false;
            if (reviewId > 0) {
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;
                DatabaseCommandCreator.addCommandParameter(cmd, "@review_id", reviewId);

                DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd);
                // Reads the first row of the first table, so the procedure is expected to return a
                // row for any positive ID; reviewer_id must be non-null to cast to int.
                int reviewerPersonnel = (int)ds.Tables[0].Rows[0]["reviewer_id"];
                // A null review date falls back to today, so contracts and pay are then chosen as
                // at today.
                DateTime reviewDate = DateTime.Today;
                if (ds.Tables[0].Rows[0]["review_date"] != System.DBNull.Value)
                {
                    reviewDate = (DateTime)ds.Tables[0].Rows[0]["review_date"];
                }
                // Picks the contracts active on the review date, with an awarded salary worked out
                // from the pay scale active on that date.
                SPCodeDescriptionContracts contracts = GetContractPayScaleDetails(reviewDate);

                // The review gets both the appraisers passed in and the reviewer-based list from
                // GetCurrentStaff.
                staffReview = new StaffReview(ds, GetCurrentStaff(reviewerPersonnel, person_id), appraisers, contracts);
                success = true;
            }
            if (!success) {
                staffReview = new StaffReview();
            }
            return success;
        }

        /// <summary>Populates the pay scale details</summary>
        [DatabaseCommand("symetro.per_pix_StaffReview_PayScaleDetails")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PopulatePayScaleDetails(int person_id) {
            // The procedure returns contracts in its first table and pay scales in its second.
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(cmd, "@person_id", person_id);
            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd);
            spCodeDescriptionContracts = new SPCodeDescriptionContracts(ds.Tables[0].Rows);
            spPayScales = new SPPayScales(ds.Tables[1].Rows);

            // Pay details of deleted contracts are not offered.
            foreach (var contract in m_Employee.Contracts.Value.Cast<Contract>().Where(c => c.State == EmployeeState.Deleted))
            {
                var contractDetails = spCodeDescriptionContracts.Cast<SPCodeDescriptionContract>().FirstOrDefault(c => c.ID == contract.ID);
                // A deleted contract that the procedure did not return is skipped.
                if (contractDetails != null)
                {
                    spCodeDescriptionContracts.Remove(contractDetails);
                    spPayScales.RemoveAll(s => s.ContractId == contractDetails.ID);
                }
            }
        }

        #region Save

        /// <summary>
        /// Saves all the details of the review
        /// </summary>
        [DatabaseCommand("symetro.per_pix_StaffReviewEdit_Save")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Save() {
            // Each failed gate below returns false; only the upload failure and exceptions add an
            // error message here.
            bool success = false;
            if (!ReadOnly) {
                if (CanUpdateRecord || CanUpdateReviewComments || CanUpdateReviewSelfEvaluation) {
                    // Valid returns false when no review has been loaded or created.
                    if (Valid()) {
                        try {
                            // Documents are uploaded before the database call, so a failed upload
                            // stops the review from being saved at all.
                            if (!uploadReviewDocuments()) {
                                staffReview.ValidationErrors.Add(new ValidationError(DOCUMENTS_FAILED_TO_SAVE, string.Empty, null));
                            }
                            else {
                                IDbCommand cmd = createDatabaseCommandFromAttribute();
                                cmd.CommandType = CommandType.StoredProcedure;
                                // Each XML builder below returns null when its section has nothing
                                // to save or the user lacks the right for it.
                                DatabaseCommandCreator.addCommandParameter(cmd, "@review_id", staffReview.ID);
                                DatabaseCommandCreator.addCommandParameter(cmd, "@person_id", staffReview.PersonID);
                                DatabaseCommandCreator.addCommandParameter(cmd, "@review_details_XML", getReviewSaveXML());
                                DatabaseCommandCreator.addCommandParameter(cmd, "@review_results_XML", getReviewResultsSaveXML());
                                DatabaseCommandCreator.addCommandParameter(cmd, "@review_comments_XML", getReviewCommentsSaveXML());
                                DatabaseCommandCreator.addCommandParameter(cmd, "@review_self_evaluation_XML", getReviewSelfEvaluationSaveXML());
                                DatabaseCommandCreator.addCommandParameter(cmd, "@user_id", Cache.CurrentUser.UserID);
                                // The documents parameter is added only when the documents
                                // changed; otherwise the procedure gets no value for it.
                                if (staffReview.Documents.Changed()) {
                                    DatabaseXMLParameter xml = new DatabaseXMLParameter();
                                    staffReview.Documents.GetSaveXMLContent(xml);
                                    DatabaseCommandCreator.addCommandParameter(cmd, "@staff_review_documents_XML", xml.XMLContent(Document.GetXMLColumnNames()));
                                }

                                // The transaction is committed right after the procedure runs; if
                                // building the summary then throws, the save stays committed but
                                // the catch records an error and Save returns false.
                                using (DatabaseTransaction transaction = new DatabaseTransaction()) {
                                    DataSet reviewSummaryDS = Cache.CurrentDatabase.RetrieveDataSet(cmd);
                                    transaction.Commit();
                                    // The summary comes from the first row of the first returned
                                    // table.
                                    staffReviewSummary = new StaffReviewSummary(reviewSummaryDS.Tables[0].Rows[0]);
                                    success = true; // row count of 0 is not a failure						
                                }
                            }
                        }
                        catch (Exception e) {
                            // Any exception, including one from the upload or the XML builders,
                            // becomes a validation error with its message, and Save returns false
                            // instead of throwing.
                            staffReview.ValidationErrors.Add(new ValidationError(e.Message, string.Empty, null));
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Searches people holding the teacher role as at today, passing the first argument as the
        /// search's last argument, and leaves out the person whose ID equals person_id.
        /// </summary>
        public AbstractCollection GetCurrentStaff(int exemployee_person_id, int person_id) {
            PersonBrowse personBrowse = new PersonBrowse();
            Role role = new Role("<Any suitable>", TEACHER_EMPLOYEE_ROLE);
            PersonSummaryCollection logEvents = new PersonSummaryCollection();
            logEvents = personBrowse.GetPersons("", "", role, DateTime.Today, exemployee_person_id);
            AbstractCollection appraisers = new AbstractCollection();
            foreach (PersonSummary logEvent in logEvents) {
                // Skips the person under review, so they never appear as their own appraiser.
                if (person_id != logEvent.ID) {
                    // Each entry uses the person ID as both ID and code, with the chosen list name
                    // as the text, and is marked active.
                    appraisers.Add(new SPCodeDescription {
                        ID = logEvent.ID,
                        Code = logEvent.ID.ToString(),
                        Description = logEvent.ChosenListName,
                        Active = true
                    });
                }
            }
            return appraisers;
        }

        /// <summary>Loads the standards and aspects</summary>
        [DatabaseCommand("symetro.spm_pix_GetStandardsAspects")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadStandardsAspects(int standard_Type) {
            // Returns true whenever no exception occurs; database errors propagate to the caller.
            bool success = false;

            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(cmd, "@standard_type", standard_Type);

            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd);
            // A blank review is made if none is held, so this can run before Load, but a later
            // Load replaces the review and drops what was filled here.
            if (staffReview == null)
            {
                staffReview = new StaffReview();
            }
            // Fills the review's standards and aspects from the rows of the first two tables, with
            // the cached performance grades for their grade lookups.
            staffReview.StandardObservations.Populate(ds.Tables[0].Select(), ds.Tables[1].Select(),
                                                                                       SYMETRO.Entities.SPCache.GetPerformanceGrades());

            success = true;
            return success;
        }

        /// <summary>Is the process read only?</summary>
        public bool ReadOnly {
            get {
                // Always false, so Save's read-only gate never blocks.
                return false; // for now only standard privilege based security is applied
            }
        }

        /// <summary>
        /// Starting from true, the &amp;= makes the result exactly what the upload returns.
        /// </summary>
        private bool uploadReviewDocuments() {
            bool success = true;
            // The label is looked up before the upload and shown as an error status only when the
            // upload fails.
            string logEntry = Cache.UserInterfaceLabel("Could not upload review documents, save failed");
            success &= DocumentManagement.UploadDocuments(staffReview.Documents);
            if (!success) {
                Cache.StatusMessage(logEntry, UserMessageEventEnum.Error);
            }
            return success;
        }

        /// <summary>Is the state of the system valid for Save?</summary>
        public bool Valid() {
            // A null review is invalid; otherwise the review's own validation decides.
            return staffReview != null && staffReview.Valid();
        }

        #region getReviewSaveXML

        // gets the details of the review
        private string getReviewSaveXML() {
            DatabaseXMLParameter xml = new DatabaseXMLParameter();
            // Details are sent only if the user holds the record edit right, and only for a new,
            // deleted or otherwise non-current review, or when it has changed. A null return means
            // the procedure gets no details to save.
            if (CanUpdateRecord && (staffReview.State != EmployeeState.Current || staffReview.Changed()))
            {
                // The seventeen values must stay in the same order as the seventeen column names
                // below; optional IDs and dates become null, and the pay progression flag becomes
                // 1 or 0.
                object[] objs = {
                    staffReview.AppraisalPeriodAttribute.Value.ID,
                    staffReview.ReviewTypeAttribute.Value.ID,
                    staffReview.ReviewerAttribute.Value.ID,
                    // this object has to be null since line_manager_id is optional
                    (staffReview.LineManagerIdAttribute.Value > 0) ? (object)staffReview.LineManagerIdAttribute.Value : null,
                    // this object has to be null since appraiser_id is optional
                    staffReview.AppraiserAttribute.Value != null ? staffReview.AppraiserAttribute.Value.ID : (object)null,
                    // this object has to be null since review_date is optional
                    (staffReview.ReviewDateAttribute.Value != DateTime.MinValue) ? (object)staffReview.ReviewDateAttribute.Value : null,
                    staffReview.StaffRoleAttribute.Value,
                    // this object has to be null since pay_scale_point is optional
                    !staffReview.PayScalePointAttribute.IsNull ? staffReview.PayScalePointAttribute.Value : (object)null,
                    staffReview.ContractAttribute.Value != null ? staffReview.ContractAttribute.Value.ID : (object)null,
                    staffReview.PayProgressionRecommendedAttribute.Value ? 1 : 0,
                    staffReview.PayProgressionAttribute.Value,
                    staffReview.reviewSummaryAttribute.Value,
                    staffReview.ReviewStatusAttribute.Value.ID,
                    staffReview.StandardTypeIdAttribute.Value,
                    staffReview.ExternalIdAttribute.Value,
                    EmployeeUtilities.ConvertStateToString(staffReview.State),
                    staffReview.OverallGradeAttribute.Value != null ? staffReview.OverallGradeAttribute.Value.ID : (object)null
                };
                // The details go as one XML row.
                xml.AppendData(objs);

                return xml.XMLContent(new string[]{"appraisal_period_id", "review_type_id", "reviewer_id", "line_manager_id", "appraiser_id", "review_date", 
                    "staff_role", "pay_scale_point", "contract_id", "pay_progression_recommended", "pay_progression", "review_summary", "review_status_id", 
                    "standard_type_id", "external_id", "status", "overall_grade_id"});
            }
            return null;
        }

        #endregion

        #region getReviewResultsSaveXML

        // gets the standards and aspects
        private string getReviewResultsSaveXML() {
            // Returns null, sending no results, when neither the review nor any standard or aspect
            // has changed.
            if (!isReviewResultSummaryChanged())
            {
                return null;
            }

            DatabaseXMLParameter xml = new DatabaseXMLParameter();
            // A standard row is written when the standard is not current or the review is new, and
            // each aspect is checked on its own, so a current standard can still send its changed
            // aspects.
            foreach (StandardObservation standard in staffReview.StandardObservations)
            {
                object[] objs = new object[5];
                if (standard.State != SYMETRO.Entities.EmployeeState.Current || staffReview.State == SYMETRO.Entities.EmployeeState.New)
                {
                    // The status column carries the review's state, not the standard's.
                    objs[0] = standard.EntityIDAttribute.Value;
                    objs[1] = standard.IDAttribute.Value;
                    objs[2] = 0; // Standard, not an aspect
                    if (standard.PerformanceGradeAttribute.Value != null)
                    {
                        objs[3] = standard.PerformanceGradeAttribute.Value.ID;
                    }
                    else
                    {
                        // An ungraded standard sends a null grade ID.
                        objs[3] = null;
                    }
                    objs[4] = EmployeeUtilities.ConvertStateToString(staffReview.State);
                    xml.AppendData(objs);
                }
                foreach (AspectObservation aspectObs in standard.AspectObservations)
                {
                    if (aspectObs.State != SYMETRO.Entities.EmployeeState.Current || staffReview.State == SYMETRO.Entities.EmployeeState.New)
                    {
                        // A new array is built for each aspect row.
                        objs = new object[5];
                        objs[0] = aspectObs.EntityIDAttribute.Value;
                        // The standard ID comes from the aspect's own attribute and the aspect ID
                        // from its ID.
                        objs[1] = aspectObs.StandardIdAttribute.Value;
                        objs[2] = aspectObs.IDAttribute.Value;
                        if (aspectObs.PerformanceGradeAttribute.Value != null)
                        {
                            objs[3] = aspectObs.PerformanceGradeAttribute.Value.ID;
                        }
                        else
                        {
                            objs[3] = null;
                        }
                        objs[4] = EmployeeUtilities.ConvertStateToString(staffReview.State);
                        xml.AppendData(objs);
                    }
                }
            }

            // Column order matches the five values placed in each row.
            return xml.XMLContent(new string[]{"entity_id", "standard_id", "aspect_id", "grade_id", "status" });
        }

        #endregion

        #region getReviewSelfEvaluationSaveXML

        // gets the standards and aspects
        private string getReviewSelfEvaluationSaveXML() {
            // Returns null for a new review too, since isReviewSelfEvalChanged is false for it.
            if (!isReviewSelfEvalChanged())
            {
                return null;
            }

            // Same row shape as the results XML, but graded with the self grade instead of the
            // reviewer's grade.
            DatabaseXMLParameter xml = new DatabaseXMLParameter();
            foreach (StandardObservation standard in staffReview.StandardObservations)
            {
                object[] objs = new object[5];
                if (standard.State != SYMETRO.Entities.EmployeeState.Current || staffReview.State == SYMETRO.Entities.EmployeeState.New)
                {
                    objs[0] = standard.EntityIDAttribute.Value;
                    objs[1] = standard.IDAttribute.Value;
                    objs[2] = 0; // Standard, not an aspect
                    // An ungraded standard sends a null self grade ID.
                    if (standard.PerformanceSelfGradeAttribute.Value != null)
                    {
                        objs[3] = standard.PerformanceSelfGradeAttribute.Value.ID;
                    }
                    else
                    {
                        objs[3] = null;
                    }
                    objs[4] = EmployeeUtilities.ConvertStateToString(staffReview.State);
                    xml.AppendData(objs);
                }
                foreach (AspectObservation aspectObs in standard.AspectObservations)
                {
                    if (aspectObs.State != SYMETRO.Entities.EmployeeState.Current || staffReview.State == SYMETRO.Entities.EmployeeState.New)
                    {
                        objs = new object[5];
                        objs[0] = aspectObs.EntityIDAttribute.Value;
                        objs[1] = aspectObs.StandardIdAttribute.Value;
                        objs[2] = aspectObs.IDAttribute.Value;
                        // An aspect without a self grade sends null for self_grade_id.
                        if (aspectObs.PerformanceSelfGradeAttribute.Value != null)
                        {
                            objs[3] = aspectObs.PerformanceSelfGradeAttribute.Value.ID;
                        }
                        else
                        {
                            objs[3] = null;
                        }
                        objs[4] = EmployeeUtilities.ConvertStateToString(staffReview.State);
                        xml.AppendData(objs);
                    }
                }
            }

            // Column order matches the five values, with self_grade_id in fourth place.
            return xml.XMLContent(new string[] { "entity_id", "standard_id", "aspect_id", "self_grade_id", "status" });
        }

        #endregion

        #region getReviewCommentsSaveXML

        /// <summary>
        /// Sends one row of comment text and review state only when the review is not current or
        /// has changed, and only with the comments right; otherwise null.
        /// </summary>
        private string getReviewCommentsSaveXML() {
            DatabaseXMLParameter xml = new DatabaseXMLParameter();
            if (staffReview.State != EmployeeState.Current || staffReview.Changed())
            {
                if (CanUpdateReviewComments)
                {
                    object[] objs = {
                    staffReview.ReviewCommentsAttribute.Value,
                    EmployeeUtilities.ConvertStateToString(staffReview.State)
                };
                    xml.AppendData(objs);

                    // Both values go in the order of these two column names.
                    return xml.XMLContent(new string[] { "staff_review_comments", "status" });
                }
            }
            return null;
        }
        #endregion

        #region isReviewResultSummaryChanged

        /// <summary>        
        /// checks if the StaffReviewResults summary has any changes since last save        
        /// </summary>        
        /// <returns>
        /// True, if the Result summary has changed and needs to be saved
        /// False if there is no changes and it doesnt need to be saved
        /// </returns>        
        private bool isReviewResultSummaryChanged() {
            // A new review, or a standards collection that is not current as a whole, counts as
            // changed without checking each item.
            if (staffReview.State == SYMETRO.Entities.EmployeeState.New ||
               staffReview.StandardObservations.State != EmployeeState.Current)
            {
                return true;
            }
            else
            {
                // Otherwise the first standard or aspect found that is not current makes the
                // result true; all current gives false.
                foreach (StandardObservation ss in staffReview.StandardObservations)
                {
                    if (ss.State != EmployeeState.Current)
                    {
                        return true;
                    }
                    else
                    {
                        foreach (AspectObservation aspObs in ss.AspectObservations)
                        {
                            if (aspObs.State != EmployeeState.Current)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }
        #endregion

        #region isReviewSelfEvalChanged

        /// <summary>        
        /// checks if the StaffReviewSelfEvaluation summary has any changes since last save        
        /// </summary>        
        /// <returns>
        /// True, if the StaffReviewSelfEvaluation has changed and needs to be saved
        /// False if there is no changes and it doesnt need to be saved
        /// </returns>        
        private bool isReviewSelfEvalChanged() {
            // Returns false for a new review, so a new review never sends self evaluation XML.
            if (staffReview.State == SYMETRO.Entities.EmployeeState.New)
            {
                //review self evaluations can only be added when the review record is saved
                return false;
            }
            else if (staffReview.StandardObservations.State != EmployeeState.Current)
            {
                // Apart from the new review case, the checks match isReviewResultSummaryChanged.
                return true;
            }
            else
            {
                // The first standard or aspect that is not current makes this true.
                foreach (StandardObservation ss in staffReview.StandardObservations)
                {
                    if (ss.State != EmployeeState.Current)
                    {
                        return true;
                    }
                    else
                    {
                        foreach (AspectObservation aspObs in ss.AspectObservations)
                        {
                            if (aspObs.State != EmployeeState.Current)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }
        #endregion
        /// <summary>
        /// This method gets contract pay scale details for the given review date
        /// </summary>
        /// <returns>SPCodeDescriptionContracts</returns>
        public SPCodeDescriptionContracts GetContractPayScaleDetails(DateTime reviewDate)
        {
            // Builds a new collection each call, so the stored contract list is never changed
            // here.
            SPCodeDescriptionContracts contracts = new SPCodeDescriptionContracts();
            // A review date of DateTime.MinValue yields an empty list.
            if (reviewDate == DateTime.MinValue)
            {
                return contracts;
            }
            // A contract counts when it starts on or before the review date and ends on or after
            // it, with an end date of DateTime.MinValue read as open-ended; both bounds include
            // the date itself.
            var filteredContracts = spCodeDescriptionContracts.Cast<SPCodeDescriptionContract>().Where(c => reviewDate >= c.ContractStartDate && (reviewDate <= c.ContractEndDate || c.ContractEndDate == DateTime.MinValue));

            foreach (var contract in filteredContracts)
            {
                // Takes the first pay scale for the contract that is active on the review date,
                // using the same open-ended rule; a contract without one is left out.
                var pay = spPayScales.FirstOrDefault(s => s.ContractId == contract.ID && reviewDate >= s.ScaleStartDate && (reviewDate <= s.ScaleEndDate || s.ScaleEndDate == DateTime.MinValue));
                if (pay != null)
                {
                    // HoursWeeks / HoursWorkedPerWeek * WeeksYear / WeeksWorkedYear * PayProgression.AnnualSalary
                    var awardedSalary = Math.Round(Math.Round(Math.Round(contract.HoursWeeks / contract.HoursWorkedPerWeek, 8, MidpointRounding.AwayFromZero)
                                       * Math.Round(contract.WeeksYear / contract.WeeksWorkedYear, 8, MidpointRounding.AwayFromZero), 8, MidpointRounding.AwayFromZero)
                                       * pay.AnnualSalary, 2, MidpointRounding.AwayFromZero);

                    // The entry takes its identity and staff role from the contract, the range,
                    // point and annual salary from the pay scale, and is marked active.
                    contracts.Add(new SPCodeDescriptionContract
                    {
                        ID = contract.ID,
                        Code = contract.Code,
                        Description = contract.Description,
                        StaffRole = contract.StaffRole,
                        RangeType = pay.RangeType,
                        PayScalePoint = pay.PayScalePoint,
                        AnnualSalary = pay.AnnualSalary,
                        AwardedSalary = awardedSalary,
                        Active = true
                    });
                }
            }

            // Only contracts with a pay scale active on the review date are returned.
            return contracts;
        }
        #endregion
        #endregion
        #endregion  // Methods
    }
}
