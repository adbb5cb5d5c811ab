/*
 * Turns pending changes in an employee's child collections into XML row sets for the employee save
 * stored procedure, and deletes single staff development records. Each XML builder first checks
 * the collection's own state and returns null when it is unchanged. Otherwise it walks the items
 * and skips unchanged ones. For each added, modified or deleted item it appends one
 * DatabaseXMLParameter row ending in a status string from EmployeeUtilities.ConvertStateToString,
 * then names the columns through XMLContent. The delete methods build a stored procedure command
 * from their DatabaseCommandAttribute, pass the record ID, person ID and current user ID, and
 * execute it inside a DatabaseTransaction. A permission helper combines the information-domain
 * check with the view permission that suits the employee being viewed.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Process representing the action of editing an EMPLOYEE object in the persistent store. The process allows all of the data
    /// comprising an EMPLOYEE to be loaded from the database into an EMPLOYEE object, then retrieve the object and save it back into the database.
    /// </summary>
    public sealed partial class EditEmployee : AbstractProcess
    {
        /// <summary>
        ///  Gets XML representing impairments which have had a state of modified, added or deleted.
        /// </summary>
        /// <returns></returns>
        private string getImpairmentNotepadsInXML()
        {
            // Set when at least one impairment's notepad collection is in a state other than
            // unchanged; the scan stops at the first such impairment.
            bool notepadStateChanged = false;

            foreach (Impairment impair in Employee.Impairments.Value)
            {
                if (impair.NotepadAttribute.State != EmployeeState.unchanged)
                {
                    notepadStateChanged = true;
                    break;
                }
            }
            //all impairment notepads are unchanged
            if (false == notepadStateChanged)
            {
                // Null means no impairment has notepad changes at all, which is different from an
                // XML set that holds rows.
                return null;
            }

            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
            // The second pass walks every notepad of every impairment, including impairments whose
            // notepad collection was unchanged, and keeps only notepads whose own state has
            // changed.
            foreach (Impairment impair2 in Employee.Impairments.Value)
            {
                foreach (Notepad notepad in impair2.NotepadAttribute.Value)
                {
                    if (notepad.State != EmployeeState.unchanged)
                    {
                        // A notepad in the deletedNew state sends only its ID and status, with
                        // type, entity and content as null; any other changed state sends all five
                        // values. Example: a deletedNew notepad with ID 7 gives the row 7, null,
                        // null, null and its status string.
                        xmlParam.AppendData(
                            notepad.ID,
                            notepad.State != EmployeeState.deletedNew ? (object)notepad.Type : null,
                            notepad.State != EmployeeState.deletedNew ? (object)notepad.EntityID : null,
                            notepad.State != EmployeeState.deletedNew ? (object)notepad.Content : null,
                            EmployeeUtilities.ConvertStateToString(notepad.State)
                        );
                    }
                }
            }
            // The column names are listed in the same order as the values appended above, so the
            // first value of each row is document_id and the last is status.
            return xmlParam.XMLContent(
                "document_id",
                "document_type_id",
                "entity_id",
                "summary",
                "status");
        }

        /// <summary>
        /// Gets any staff impairment changes and constructs an XML stream for use with the employee stored procedure
        /// </summary>
        /// <returns> If there are no changes, a null value is return. If an exception occurs, an XML header is returned</returns>
        private string getImpairmentSaveXML()
        {
            // The collection-level state is a shortcut: when it is unchanged, no impairment is
            // inspected and null is returned.
            if (employee.Impairments.State == EmployeeState.unchanged)
            {
                return null;
            }

            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
            foreach (Impairment i in employee.Impairments.Value)
            {
                // Only impairments whose own state differs from unchanged become rows; unchanged
                // ones are left out of the XML.
                if (EmployeeState.unchanged != i.State)
                {
                    // Every field is sent whatever the state, deletedNew included. The two flags
                    // go as the strings 1 and 0, and the ninth value is always null.
                    xmlParam.AppendData(
                        i.ID,
                        i.PersonId,
                        i.Category.IDAttribute,
                        i.Description,
                        i.DateAdvised,
                        i.AssistanceRequired,
                        i.AffectsWorkingAbility ? "1" : "0",
                        i.LongTerm ? "1" : "0",
                        null,
                        EmployeeUtilities.ConvertStateToString(i.State)
                        );
                }
            }
            return xmlParam.XMLContent(
                "impairment_id",
                "person_id",
                "category_id",
                "description",
                "date_advised",
                "assistance_required",
                "affects_working_ability",
                "long_term",
                "impairment_effect_id",
                "status");
        }

        /// <summary>
        /// Gets any staff checks changes and construct an XML stream for the user with the employee stored procedure.
        /// </summary>
        /// <returns>If there are no changes, a null value is returned. If an exception occurs, an XML header is returned.</returns>
        private string getChecksSaveXML()
        {
            // When the checks collection is unchanged, null is returned without looking at any
            // check.
            if (employee.Checks.State == EmployeeState.unchanged)
            {
                return null;
            }

            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
            foreach (Check c in employee.Checks.Value)
            {
                if (c.State != EmployeeState.unchanged)
                {
                    // There are eleven slots, one for each column named below. Unset slots stay
                    // null, so a deletedNew check is sent as its ID, nine nulls and its status
                    // string.
                    object[] v = new object[11];
                    v[0] = c.ID;
                    // Type, dates, clearance, reference, document, authenticator and notes are
                    // filled only for states other than deletedNew.
                    if (c.State != EmployeeState.deletedNew)
                    {
                        v[1] = c.CheckType.IDAttribute.Value;
                        // Each optional date is copied only when its attribute is not null;
                        // otherwise its slot stays null.
                        if (false == c.RequestedDateAttribute.IsNull)
                        {
                            v[2] = c.RequestedDate;
                        }
                        if (false == c.ReturnedDateAttribute.IsNull)
                        {
                            v[3] = c.ReturnedDate;
                        }
                        // A clearance level with ID -1 is treated as unset and sent as null.
                        if (false == c.ClearanceLevelAttribute.IsNull && c.ClearanceLevelAttribute.Value.ID != -1)
                        {
                            v[4] = c.ClearanceLevelAttribute.Value.ID;
                        }
                        if (false == c.ExpiresOnAttribute.IsNull)
                        {
                            v[5] = c.ExpiresOnAttribute.Value;
                        }
                        v[6] = c.ReferenceNoAttribue.Value;
                        v[7] = c.DocumentNoAttribute.Value;
                        v[8] = c.AuthenticatedByAttribute.Value;
                        v[9] = c.Notes;
                    }
                    // The status is set outside the deletedNew test, so every changed row carries
                    // it.
                    v[10] = EmployeeUtilities.ConvertStateToString(c.State);
                    xmlParam.AppendData(v);
                }
            }
            return xmlParam.XMLContent(
                "check_id",
                "check_type_id",
                "requested_date",
                "returned_date",
                "clearance_level_id",
                "expires_on",
                "reference_number",
                "document_number",
                "authenticated_by",
                "notes",
                "status");
        }

        /// <summary>
        /// Gets any staff SWAC roles changes and constructs an XML stream for use with the employee stored procedure
        /// </summary>
        /// <returns></returns>
        private string getSwacRolesSaveXML()
        {
            // An unchanged SWAC roles collection returns null without inspecting any role.
            if (employee.SwacRoles.State == EmployeeState.unchanged)
            {
                return null;
            }

            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
            foreach (SWACRole swacRole in employee.SwacRoles.Value)
            {
                if (swacRole.State != EmployeeState.unchanged)
                {
                    // For a deletedNew role, every value except the ID and status is null.
                    // main_role is 1 only when SWACMainRole equals the exact string Yes, so No, an
                    // empty string or different casing all give 0.
                    xmlParam.AppendData(
                        swacRole.ID,
                        swacRole.State != EmployeeState.deletedNew ? (object)swacRole.PersonId : null,
                        swacRole.State != EmployeeState.deletedNew ? (object)swacRole.SwacRole.IDAttribute.Value : null,
                        swacRole.State != EmployeeState.deletedNew ? (object)swacRole.HoursPerWeek : null,
                        swacRole.State != EmployeeState.deletedNew ? swacRole.SWACMainRole == "Yes" ? "1" : "0" : null,
                        swacRole.State != EmployeeState.deletedNew ? (object)swacRole.FTE : null,
                        EmployeeUtilities.ConvertStateToString(swacRole.State)
                    );
                }
            }
            return xmlParam.XMLContent(
                "person_swac_roles_id",
                "person_id",
                "swac_roles_lookup_id",
                "hours_work_per_week",
                "main_role",
                "FTE",
                "status"
            );
        }

        /// <summary>
        /// Gets any staff Passports changes and constructs an XML steam for use with the employee stored procedure
        /// </summary>
        /// <returns></returns>
        private string getPassportsSaveXML()
        {
            // An unchanged passports collection returns null without inspecting any passport.
            if (employee.Passports.State == EmployeeState.unchanged)
            {
                return null;
            }

            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
            foreach (Passport passport in employee.Passports.Value)
            {
                if (passport.State != EmployeeState.unchanged)
                {
                    // Optional dates are read through the IsNull flag of their attribute and sent
                    // as null when unset. No deletedNew test is made, so a deleted passport still
                    // sends all its fields.
                    xmlParam.AppendData(
                        passport.NationalityId,
                        passport.Nationality.NationID,
                        passport.PassportNumberAttribute.Value,
                        passport.IssueDateAttribute.IsNull ? null : (object)passport.IssueDate,
                        passport.ExpiryDateAttribute.IsNull ? null : (object)passport.ExpiryDateAttribute.Value,
                        passport.NameOnPassportAttribute.Value,
                        passport.VisaExpiryDateAttribute.IsNull ? null : (object)passport.VisaExpiryDateAttribute.Value,
                        EmployeeUtilities.ConvertStateToString(passport.State),
                        null
                    );
                }
            }
            return xmlParam.XMLContent(
                "nationality_id",
                "issuing_nation_id",
                "passport_number",
                "issue_date",
                "expiry_date",
                "name_on_passport",
                "visa_expiry_date",
                "status"
            );
        }

        /// <summary>
        /// Gets any PreviousName changes and constructs an XML stream for use with the employee stored procedure.
        /// </summary>
        /// <returns></returns>
        private string getPreviousNameSaveXML()
        {
            // This collection reports its change through Status rather than State, and each
            // previous name below is tested the same way.
            if (employee.PreviousNamesNew.Status == EmployeeState.unchanged)
            {
                return null;
            }

            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();

            foreach (EmployeePreviousName pName in employee.PreviousNamesNew.Value)
            {
                if (pName.Status != EmployeeState.unchanged)
                {
                    // Slot 0 holds the ID and slot 10 the status. For a deletedNew name, every
                    // slot between them stays null.
                    object[] v = new object[12];
                    v[0] = pName.ID;
                    if (pName.Status != EmployeeState.deletedNew)
                    {
                        // Forename, midname, chosen forename and legal surname are copied only
                        // when set, while surname and end date are always copied.
                        v[1] = pName.PersonID;
                        if (false == pName.ForenameAttribute.IsNull)
                        {
                            v[2] = pName.Forename;
                        }
                        if (false == pName.MidnameAttribute.IsNull)
                        {
                            v[3] = pName.Midname;
                        }
                        v[4] = pName.Surname;
                        if (false == pName.ChosenForenameAttribute.IsNull)
                        {
                            v[5] = pName.ChosenForename;
                        }
                        if (false == pName.LegalSurnameAttribute.IsNull)
                        {
                            v[6] = pName.LegalSurname;
                        }
                        v[7] = pName.EndDate;
                        // date_of_entry is stamped with the local clock at the moment the XML is
                        // built, not read from the previous name.
                        v[8] = DateTime.Now;
                        // A change reason with ID -1 is treated as unset, and its slot stays null.
                        if (false == pName.ReasonChangeAttribute.IsNull && pName.ReasonChange.IDAttribute.Value != -1)
                        {
                            v[9] = pName.ReasonChange.IDAttribute.Value;
                        }
                    }
                    v[10] = EmployeeUtilities.ConvertStateToString(pName.Status);
                    xmlParam.AppendData(v);
                }
            }
            return xmlParam.XMLContent(
                "previous_name_id",
                "person_id",
                "forename",
                "midname",
                "surname",
                "chosen_forename",
                "legal_surname",
                "end_date",
                "date_of_entry",
                "change_reason_id",
                "status"
            );
        }

        /// <summary>
        /// Gets any Qualification changes and constructs an XML stream for use with the employee stored procedure
        /// </summary>
        /// <returns></returns>
        private string getQualificationSaveXML()
        {
            //Checks if the qualification state has been changed
            if (Employee.Qualifications.State == EmployeeState.unchanged)
            {
                return null;
            }
            // Reached only when the qualifications collection as a whole has changed.
            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
            foreach (Qualification qualification in Employee.Qualifications.Value)
            {
                if (EmployeeState.unchanged != qualification.State)
                {
                    // Each optional lookup goes as null when its attribute is null. Level and both
                    // subjects are also null when their ID is -1. Verified is sent as the integer
                    // 1 or 0 rather than a string. Example: a qualification whose second subject
                    // has ID -1 sends null for second_subject_id.
                    xmlParam.AppendData(
                        qualification.ID,
                        qualification.PersonId,
                        qualification.QualificationLevelAttribute.IsNull
                            || qualification.QualificationLevel.IDAttribute.Value == -1
                                ? null
                                : (object)qualification.QualificationLevel.IDAttribute.Value,
                        qualification.FirstSubjectAttribute.IsNull || qualification.FirstSubjectAttribute.Value.ID == -1
                            ? null
                            : (object)qualification.FirstSubject.IDAttribute.Value,
                        qualification.SecondSubjectAttribute.IsNull || qualification.SecondSubjectAttribute.Value.ID == -1
                            ? null
                            : (object)qualification.SecondSubject.IDAttribute.Value,
                        qualification.EmsIdAttribute.IsNull
                            ? null
                            : (object)qualification.EmsIdAttribute.Value,
                        qualification.ExternalIdAttribute.Value,
                        qualification.Description,
                        qualification.DateAwardedAttribute.IsNull
                            ? null
                            : (object)qualification.DateAwarded,
                        qualification.Title,
                        qualification.Comments,
                        EmployeeUtilities.ConvertStateToString(qualification.State),
                        qualification.ClassOfDegreeAttribute.IsNull
                            ? null
                            : (object)qualification.QualificationDegreeClass.IDAttribute.Value,
                        qualification.CountryOrigin.NationIDAttribute.IsNull
                            ? null
                            : (object)qualification.CountryOrigin.NationID,
                        qualification.Verified ? 1 : 0,
                        qualification.LAClassificationAttribute.IsNull
                            ? null
                            : (object)qualification.LAClassification.IDAttribute.Value,
                        null
                        );
                }
            }
            return xmlParam.XMLContent(
                "qualification_id", "person_id", "qualification_level_id", "first_subject_id", "second_subject_id",
                "ems_id", "external_id", "description", "date_awarded", "title", "comments", "status",
                "class_of_degree_id", "country_of_origin_id", "verified", "qualification_la_classification_id");
        }

        /// <summary>
        /// Gets any StaffLanguage changes and constructs an XML stream for use with the employee stored procedure.
        /// </summary>
        /// <returns></returns>
        private string getEmployeeLanguageSaveXML()
        {
            // An unchanged languages collection returns null without inspecting its items.
            if (Employee.EmployeeLanguages.State == EmployeeState.unchanged)
            {
                return null;
            }
            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
            foreach (EmployeeLanguage empLanguage in Employee.EmployeeLanguages.Value)
            {
                if (EmployeeState.unchanged != empLanguage.State)
                {
                    // Language and fluency are passed as their IDAttribute objects, as impairment
                    // category is, and first_language goes as the string 1 or 0.
                    xmlParam.AppendData(
                        empLanguage.ID,
                        empLanguage.PersonId,
                        empLanguage.PersonnelLanguage.IDAttribute,
                        empLanguage.FirstLanguage ? "1" : "0",
                        empLanguage.Fluency.IDAttribute,
                        EmployeeUtilities.ConvertStateToString(empLanguage.State));
                }
            }
            return xmlParam.XMLContent(
                "staff_language_id", "person_id", "language_id", "first_language","fluency_id", "status");
        }

        /// <summary>
        /// Gets any EmploymentHistory changes and constructs an XML stream for use with the employee stored procedure.
        /// </summary>
        /// <returns></returns>
        private string getHistorySaveXML()
        {
            // Like previous names, the history collection uses Status for its change test.
            if (employee.EmploymentHistorys.Status == EmployeeState.unchanged)
            {
                return null;
            }
            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
            foreach (EmploymentHistory history in employee.EmploymentHistorys.Value)
            {
                // Every history item is handed the shared parameter; whether it appends a row is
                // decided by the item, not by a state test here.
                history.BuildEmploymentHistorySaveXml(xmlParam);
            }
            // The column names also come from EmploymentHistory, so they stay alongside the row
            // layout the items produce.
            return xmlParam.XMLContent(EmploymentHistory.GetEmnploymentHistoryXmlColumnNames());
        }

        /// <summary>
        /// Deletes a teacher observation
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining),
        DatabaseCommandAttribute("symetro.per_pix_LessonObservation_Delete")]
        public bool DeleteObservation(int observationId, int person_id)
        {
            // Stays false unless the stored procedure ran and the transaction committed.
            bool deleted = false;
            // An ID of zero or below skips the database call entirely, and the method returns
            // false.
            if (observationId > 0)
            {
                // The stored procedure name comes from the DatabaseCommandAttribute on this
                // method, and NoInlining stops the method from being inlined into its caller.
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;

                addCommandParameter(cmd, "@observation_id", observationId);
                addCommandParameter(cmd, "@person_id", person_id);
                // The current user's ID goes along with the observation and person IDs.
                addCommandParameter(cmd, "@user_id", Cache.CurrentUser.UserID);

                // If ExecuteNoResult throws, Commit and the assignment below are skipped, the
                // exception leaves the method, and the using block disposes the transaction.
                using (DatabaseTransaction t = new DatabaseTransaction())
                {
                    Cache.CurrentDatabase.ExecuteNoResult(cmd);
                    t.Commit();

                    // Reached only after Commit returns.
                    deleted = true;
                }
            }
            return deleted;
        }

        /// <summary>
        /// Deletes an teacher objective
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining),
        DatabaseCommandAttribute("symetro.per_pix_StaffObjective_Delete")]
        public bool DeleteObjective(int objectiveId, int person_id)
        {
            bool deleted = false;
            // Same contract as DeleteObservation: a non-positive objective ID returns false
            // without touching the database.
            if (objectiveId > 0)
            {
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;

                addCommandParameter(cmd, "@objective_id", objectiveId);
                addCommandParameter(cmd, "@person_id", person_id);
                addCommandParameter(cmd, "@user_id", Cache.CurrentUser.UserID);

                using (DatabaseTransaction t = new DatabaseTransaction())
                {
                    // Commit follows the call directly, so deleted becomes true only when both
                    // succeed.
                    Cache.CurrentDatabase.ExecuteNoResult(cmd);
                    t.Commit();

                    deleted = true;
                }
            }
            return deleted;
        }

        /// <summary>
        /// Deletes a teacher review
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining),
        DatabaseCommandAttribute("symetro.per_pix_StaffReview_Delete")]
        public bool DeleteReview(int reviewId, int person_id)
        {
            bool deleted = false;
            // A non-positive review ID returns false, and no command is executed.
            if (reviewId > 0)
            {
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;

                addCommandParameter(cmd, "@review_id", reviewId);
                addCommandParameter(cmd, "@person_id", person_id);
                addCommandParameter(cmd, "@user_id", Cache.CurrentUser.UserID);

                using (DatabaseTransaction t = new DatabaseTransaction())
                {
                    // An exception here skips Commit and leaves deleted false, as in the other
                    // delete methods.
                    Cache.CurrentDatabase.ExecuteNoResult(cmd);
                    t.Commit();

                    deleted = true;
                }
            }
            return deleted;
        }

        /// <summary>
        /// Deletes a teacher cpd
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining),
        DatabaseCommandAttribute("symetro.per_pix_CPD_Delete")]
        public bool DeleteCPD(int cpdId, int person_id)
        {
            bool deleted = false;
            // A non-positive CPD ID returns false, and no command is executed.
            if (cpdId > 0)
            {
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;

                addCommandParameter(cmd, "@cpd_id", cpdId);
                addCommandParameter(cmd, "@person_id", person_id);
                addCommandParameter(cmd, "@user_id", Cache.CurrentUser.UserID);

                using (DatabaseTransaction t = new DatabaseTransaction())
                {
                    // The CPD delete is committed on its own transaction, separate from any
                    // employee save.
                    Cache.CurrentDatabase.ExecuteNoResult(cmd);
                    t.Commit();

                    deleted = true;
                }
            }
            return deleted;
        }

        /// <summary>
        /// Determines if a person can be viewed for information domain and current user.
        /// All view details are combined together for information domain controlling above all else (people with no permissions to any view permissions are excluded).
        /// </summary>
        /// <param name="viewOwnPermission">Name of view current user's permission to check.</param>
        /// <param name="viewPermission">Name of view permission to check.</param>
        /// <param name="viewLeaversPermission">Name of view leaver permission to check.</param>
        /// <param name="informationDomainEnum">Information domain.</param>
        /// <returns></returns>
        private bool canViewByPermissionAndDomain(string viewOwnPermission,
            string viewPermission, string viewLeaversPermission, InformationDomainEnum informationDomainEnum)
        {
            // Both conditions must hold: the information domain must permit some view, and the
            // process permissions must contain one permission chosen by the employee's situation.
            // Own details take precedence over leaver status, so a leaver viewing their own record
            // is checked against viewOwnPermission. Example: another person's record that is a
            // leaver checks viewLeaversPermission.
            return (Cache.InformationDomains.AnyViewPermitted(informationDomainEnum) &&
                Cache.ProcessPermissions.Contains(
                employee.OwnDetails ? viewOwnPermission : (employee.IsLeaver ? viewLeaversPermission : viewPermission)));
        }
    }
}
