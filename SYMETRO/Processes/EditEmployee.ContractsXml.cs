/*
 * Builds the XML parameter strings used to save an employee's contracts and service agreements,
 * their child collections (notepads, pay scales, allowances, roles, suspensions) and the notepads
 * on absences. Every builder follows the same pattern: it reads the shared employee field, returns
 * null when the relevant collection's State is still Original, and otherwise fills a fresh
 * DatabaseXMLParameter with one row per item whose own State is not Original. Each method then
 * calls XMLContent with column names that pair positionally with the values passed to AppendData,
 * so the two lists must be edited together. Only getContractSaveXML changes entity state, writing
 * parsed increment values back onto each changed contract.
 */
using System;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    public sealed partial class EditEmployee : AbstractProcess
    {
        #region Method(s) constructing Person-related xml for saving
        /// <summary>
        /// Collects changed notepads from every absence in two passes: a cheap scan of the
        /// collection-level states, then a full walk that writes only the individual notepads whose
        /// State is not Original.
        /// </summary>
        private string getAbsenceNotepadsInXML()
        {
            #region Construction sequence for absence's Notepads
            // Set when at least one absence's Notepads collection is flagged as changed; the break
            // stops the scan at the first hit, since one is enough to require building the XML.
            bool foundNotepadToSave = false;
            foreach (Absence absence in employee.Absences.Value)
            {
                if (absence.Notepads.State != EmployeeState.Original)
                {
                    foundNotepadToSave = true;
                    break;
                }
            }
            // Unlike the other notepad builders here, this one also returns null when
            // Cache.ProcessAvailable("Personnel_Full") is false, so absence notepad changes are
            // never sent in that case even if they exist.
            if (!foundNotepadToSave || !Cache.ProcessAvailable("Personnel_Full"))
                return null;

            // Accumulates one row per AppendData call; XMLContent later turns those rows into the
            // XML string.
            DatabaseXMLParameter xmlListParm = new DatabaseXMLParameter();
            foreach (Absence absence in employee.Absences.Value)
            {
                foreach (Notepad notepad in absence.Notepads.Value)
                {
                    // Items left in the Original state are skipped, so each row describes an add,
                    // change or delete that the database side must apply.
                    if (notepad.State != EmployeeState.Original)
                    {
                        // The five values map in order to document_id, document_type_id,
                        // entity_id, summary and status. For a notepad in the Delete state only
                        // the ID and status are sent and the other three are null, because the ID
                        // alone identifies the row to remove.
                        xmlListParm.AppendData(
                            notepad.ID,
                            notepad.State != EmployeeState.Delete ? notepad.Type : (object)null,
                            notepad.State != EmployeeState.Delete ? notepad.EntityID : (object)null,
                            notepad.State != EmployeeState.Delete ? notepad.Content : (object)null,
                            EmployeeUtilities.ConvertStateToString(notepad.State)
                        );
                    }
                }
            }
            // Column names must stay in the same order and count as the AppendData arguments
            // above; XMLContent pairs them by position.
            return xmlListParm.XMLContent("document_id", "document_type_id", "entity_id", "summary", "status");
            #endregion
        }

        /// <summary>
        /// Same two-pass build as the absence version, but over each contract's Notepads and
        /// without the process-availability check.
        /// </summary>
        private string getContractNotepadsInXML()
        {
            #region Construction sequence for contract's Notepads
            bool foundNotepadToSave = false;
            foreach (Contract contract in employee.Contracts.Value)
            {
                if (contract.Notepads.State != EmployeeState.Original)
                {
                    foundNotepadToSave = true;
                    break;
                }
            }
            // No contract's Notepads collection is flagged as changed, so nothing is built.
            if (!foundNotepadToSave)
                return null;

            DatabaseXMLParameter xmlListParm = new DatabaseXMLParameter();
            foreach (Contract contract in employee.Contracts.Value)
            {
                foreach (Notepad notepad in contract.Notepads.Value)
                {
                    if (notepad.State != EmployeeState.Original)
                    {
                        // Same five-column row as the absence notepads, with Type, EntityID and
                        // Content nulled when the notepad is being deleted.
                        xmlListParm.AppendData(
                            notepad.ID,
                            notepad.State != EmployeeState.Delete ? notepad.Type : (object)null,
                            notepad.State != EmployeeState.Delete ? notepad.EntityID : (object)null,
                            notepad.State != EmployeeState.Delete ? notepad.Content : (object)null,
                            EmployeeUtilities.ConvertStateToString(notepad.State)
                        );
                    }
                }
            }
            return xmlListParm.XMLContent("document_id", "document_type_id", "entity_id", "summary", "status");
            #endregion
        }

        /// <summary>
        /// Produces one 46-column row per changed contract. The gate is the State of
        /// employee.Contracts itself, not of any child collection; scales, allowances, roles,
        /// suspensions and notepads are handled by their own builders whatever this method returns.
        /// </summary>
        private string getContractSaveXML()
        {
            #region Construction sequence for Contract
            // When the contract collection is unchanged the method goes straight to the null
            // return at the end.
            if (employee.Contracts.State != EmployeeState.Original)
            {
                DatabaseXMLParameter xmlListParm = new DatabaseXMLParameter();
                foreach (Contract contract in employee.Contracts.Value)
                {
                    // Contracts still in the Original state produce no row, even when the
                    // collection as a whole is flagged as changed.
                    if (contract.State != EmployeeState.Original)
                    {
                        // Both stay null, and so are sent as empty increment_day and
                        // increment_month, unless the contract has an increment date.
                        object incrementDay = null;
                        object incrementMonth = null;
                        if (!contract.IncrementDateAttribute.IsNull)
                        {
                            // The increment date is text of the form day/month. For example
                            // "15/09" gives day 15 and month 9. A non-numeric part makes int.Parse
                            // throw, and text without a '/' leaves incrementParts[1] out of range,
                            // so the whole build fails.
                            string[] incrementParts = contract.IncrementDateAttribute.Value.Split('/');
                            int day = int.Parse(incrementParts[0]);
                            int month = int.Parse(incrementParts[1]);
                            // The DateTime is discarded. Building it only makes the day/month pair
                            // go through date validation for the current year: "31/04", or "29/02"
                            // outside a leap year, throws ArgumentOutOfRangeException before
                            // anything is written to the contract.
                            new DateTime(DateTime.Now.Year, month, day);
                            // The parsed values are written back onto the contract, so calling
                            // this method changes entity state as well as returning XML.
                            contract.IncrementDay = day;
                            contract.IncrementMonth = month;
                            // Boxed copies are taken after the write-back so the row carries the
                            // same numbers now held on the contract.
                            incrementDay = contract.IncrementDay;
                            incrementMonth = contract.IncrementMonth;
                        }

                        // The 46 values pair by position with the names passed to XMLContent
                        // below. Optional attributes send null when IsNull is set. Most flags go
                        // out as the strings "1"/"0", but MonthlyReconciliation, SafeguardedSalary
                        // and IsApprentice are sent as integers. Each monthly pattern is sent as 0
                        // whenever its attribute is ReadOnly, whatever value it holds.
                        // ServiceTermId.TimeStamp fills service_term_rowversion. The latest pay
                        // review date is null-checked through ContractLatestPayReviewDateAttribute
                        // but the value sent is the LatestPayReviewDate property.
                        xmlListParm.AppendData(
                        contract.IdAttribute.Value,
                        contract.SchoolIdAttribute.Value.ID,
                        contract.PersonIdAttribute.Value,
                        contract.ServiceTermIdAttribute.Value.ID,
                        !contract.PostIdAttribute.IsNull ? contract.PostIdAttribute.Value.ID : (object)null,
                        !contract.PostReasonAttribute.IsNull ? contract.PostReasonAttribute.Value.ID : (object)null,
                        !contract.PayrollNumberAttribute.IsNull ? contract.PayrollNumberAttribute.Value : (object)null,
                        !contract.PostOfferedDateAttribute.IsNull ? contract.PostOfferedDateAttribute.Value : (object)null,
                        !contract.PostAcceptedDateAttribute.IsNull ? contract.PostAcceptedDateAttribute.Value : (object)null,
                        !contract.ContractIssuedDateAttribute.IsNull ? contract.ContractIssuedDateAttribute.Value : (object)null,
                        !contract.ContractStartDateAttribute.IsNull ? contract.ContractStartDateAttribute.Value : (object)null,
                        !contract.ContractEndDateAttribute.IsNull ? contract.ContractEndDateAttribute.Value : (object)null,
                        !contract.TerminationReasonIdAttribute.IsNull ? contract.TerminationReasonIdAttribute.Value.ID : (object)null,
                        !contract.HoursWeeksAttribute.IsNull ? contract.HoursWeeksAttribute.Value : (object)null,
                        contract.WeeksYearAttribute.Value,
                        contract.EmploymentTypeIdAttribute.Value.ID,
                        !contract.FinancialSubgroupIdAttribute.IsNull ? contract.FinancialSubgroupIdAttribute.Value.ID : (object)null,
                         contract.CoverIfAbsentAttribute.Value ? "1" : "0",
                        contract.LeaveEntitlementAttribute.Value,
                        !contract.SuperannuationIdAttribute.IsNull ? contract.SuperannuationIdAttribute.Value.ID : (object)null,
                        incrementDay,
                        incrementMonth,

                        contract.NiContractedAttribute.Value ? "1" : "0",
                        contract.JanuaryAttribute.ReadOnly ? 0 : contract.JanuaryAttribute.Value,
                        contract.FebruaryAttribute.ReadOnly ? 0 : contract.FebruaryAttribute.Value,
                        contract.MarchAttribute.ReadOnly ? 0 : contract.MarchAttribute.Value,
                        contract.AprilAttribute.ReadOnly ? 0 : contract.AprilAttribute.Value,
                        contract.MayAttribute.ReadOnly ? 0 : contract.MayAttribute.Value,
                        contract.JuneAttribute.ReadOnly ? 0 : contract.JuneAttribute.Value,
                        contract.JulyAttribute.ReadOnly ? 0 : contract.JulyAttribute.Value,
                        contract.AugustAttribute.ReadOnly ? 0 : contract.AugustAttribute.Value,
                        contract.SeptemberAttribute.ReadOnly ? 0 : contract.SeptemberAttribute.Value,
                        contract.OctoberAttribute.ReadOnly ? 0 : contract.OctoberAttribute.Value,
                        contract.NovemberAttribute.ReadOnly ? 0 : contract.NovemberAttribute.Value,
                        contract.DecemberAttribute.ReadOnly ? 0 : contract.DecemberAttribute.Value,
                        contract.ExternalIdAttribute.Value,
                        contract.StateToString(),
                        contract.MonthlyReconciliation ? 1 : 0,
                        contract.ServiceTermId.TimeStamp,
                        !contract.DestinationAttribute.IsNull ? contract.DestinationAttribute.Value.ID : (object)null,
                        !contract.OriginAttribute.IsNull ? contract.OriginAttribute.Value.ID : (object)null,
                        contract.SafeguardedSalary ? Convert.ToInt32(1) : Convert.ToInt32(0),
                        contract.CFRBudgetCode != null ? contract.CFRBudgetCode.ID : (object)null,
                        !contract.ContractLatestPayReviewDateAttribute.IsNull ? contract.LatestPayReviewDate : (object)null,
                        Convert.ToInt32(contract.IsApprentice),
                        !contract.ReasonForLeavingAttribute.IsNull ? contract.ReasonForLeavingAttribute.Value.ID : (object)null
                    );
                    }
                }
                // Exactly 46 names, one for each value appended per contract. Inserting or
                // removing a column means changing both lists at the same position.
                return xmlListParm.XMLContent(
                    "contract_id",
                    "school_id",
                    "person_id",
                    "service_term_id",
                    "post_id",
                    "post_reason_id",
                    "payroll_number",
                    "post_offered_date",
                    "post_accepted_date",
                    "contract_issued_date",
                    "contract_start_date",
                    "contract_end_date",
                    "termination_reason_id",
                    "hours_week",
                    "weeks_year",
                    "employment_type_id",
                    "financial_subgroup_id",
                    "cover_if_absent",
                    "leave_entitlement",
                    "superannuation_id",
                    "increment_day",
                    "increment_month",
                    "ni_contracted_out",
                    "jan_pattern",
                    "feb_pattern",
                    "mar_pattern",
                    "apr_pattern",
                    "may_pattern",
                    "jun_pattern",
                    "jul_pattern",
                    "aug_pattern",
                    "sep_pattern",
                    "oct_pattern",
                    "nov_pattern",
                    "dec_pattern",
                    "external_id",
                    "status",
                    "monthly_reconciliation",
                    "service_term_rowversion",
                    "destination_id",
                    "origin_id",
                    "safeguarded_salary",
                    "cfr_budget_id",
                    "Latest_PayReview_Date",
                    "is_apprentice",
                    "reason_for_leaving_id"
                );
            }
            else
            {
                // Reached when employee.Contracts is in the Original state.
                return null;
            }
            #endregion
        }

        /// <summary>
        /// Writes one 14-column row for each changed pay scale across all contracts, gated on
        /// whether any contract's Scales collection is flagged as changed.
        /// </summary>
        private string getContractScaleInXML()
        {
            #region Construction sequence for Contract Scale
            // Despite its name, the flag here records a changed Scales collection, not a notepad.
            bool foundNotepadToSave = false;
            foreach (Contract contract in employee.Contracts.Value)
            {
                if (contract.Scales.State != EmployeeState.Original)
                {
                    foundNotepadToSave = true;
                    break;
                }
            }
            if (!foundNotepadToSave)
                return null;

            DatabaseXMLParameter xmlListParm = new DatabaseXMLParameter();
            foreach (Contract contract in employee.Contracts.Value)
            {
                foreach (ContractScale scale in contract.Scales.Value)
                {
                    if (scale.State != EmployeeState.Original)
                    {
                        // Empty unless the salary amount changed, in which case the text appended
                        // to the notes is a space, then "<", the current user's login, a space,
                        // the local time formatted dd/MM/yy HH:mm:ss, and ">". Only the value sent
                        // carries the stamp; scale.Notes itself is not modified here.
                        String xml = "";
                        if (scale.SalaryAmountAttribute.Changed())
                            xml = " <" + Cache.CurrentUser.Login + " " + DateTime.Now.ToString("dd/MM/yy HH:mm:ss") + ">";

                        // Values pair in order with the 14 column names below.
                        // ContractGuidAttribute fills contract_external_id and ExternalID fills
                        // external_id. Boolean flags become "1" or "0", and the notes go out with
                        // the change stamp built above appended to them.
                        xmlListParm.AppendData(
                            scale.IdAttribute.Value,
                            scale.ContractIdAttribute.Value,
                            scale.ExternalID,
                            scale.ScaleIdAttribute.Value.ID,
                            !scale.StartDateAttribute.IsNull ? scale.StartDateAttribute.Value : (object)null,
                            !scale.EndDateAttribute.IsNull ? scale.EndDateAttribute.Value : (object)null,
                            scale.PointAttribute.Value,
                            scale.SuperannuationAttribute.Value ? "1" : "0",
                            scale.NiStatusAttribute.Value ? "1" : "0",
                            scale.ContractGuidAttribute.Value,
                            EmployeeUtilities.ConvertStateToString(scale.State),
                            scale.RangeType ? "1" : "0",
                            scale.SalaryAmount,
                            scale.Notes + xml
                        );
                    }
                }
            }
            // Fourteen names in the same order as the AppendData arguments for each scale.
            return xmlListParm.XMLContent("contract_pay_scale_id", "contract_id", "external_id", "pay_scale_id", "start_date", "end_date", "point", "superannuation", "ni_status", "contract_external_id", "status", "range_type", "salary_amount", "notes");
            #endregion
        }

        /// <summary>
        /// Writes one 15-column row for each changed allowance across all contracts, gated on
        /// whether any contract's Allowances collection is flagged as changed.
        /// </summary>
        private string getContractAllowanceInXML()
        {
            #region Construction sequence for Contract Allowance
            bool foundNotepadToSave = false;
            foreach (Contract contract in employee.Contracts.Value)
            {
                if (contract.Allowances.State != EmployeeState.Original)
                {
                    foundNotepadToSave = true;
                    break;
                }
            }
            if (!foundNotepadToSave)
                return null;

            DatabaseXMLParameter xmlListParm = new DatabaseXMLParameter();
            foreach (Contract contract in employee.Contracts.Value)
            {
                // The loop variable is a ContractAllowance even though it is named notepad.
                foreach (ContractAllowance notepad in contract.Allowances.Value)
                {
                    if (notepad.State != EmployeeState.Original)
                    {
                        // Fifteen values in column order. Here contract_external_id is the third
                        // column, filled from ContractGuidAttribute, while the allowance's own
                        // ExternalID sits near the end. PermanentAttribute's ID fills
                        // allowance_type_id. The three flags become "1" or "0".
                        xmlListParm.AppendData(
                            notepad.IDAttribute.Value,
                            notepad.ContractIdAttribute.Value,
                            notepad.ContractGuidAttribute.Value,
                            notepad.AllowanceIdAttribute.Value.ID,
                            !notepad.StartDateAttribute.IsNull ? notepad.StartDateAttribute.Value : (object)null,
                            !notepad.EndDateAttribute.IsNull ? notepad.EndDateAttribute.Value : (object)null,
                            notepad.PayFactorAttribute.Value,
                            notepad.PermanentAttribute.Value.ID,
                            notepad.AmountAttribute.Value,
                            notepad.ReasonAttribute.Value,
                            notepad.SuperannuationAttribute.Value ? "1" : "0",
                            notepad.NiStatusAttribute.Value ? "1" : "0",
                            notepad.BenefitInKindAttribute.Value ? "1" : "0",
                            notepad.ExternalID,
                            EmployeeUtilities.ConvertStateToString(notepad.State)
                        );
                    }
                }
            }
            // Column order differs from the scale builder, so each list must be checked against
            // its own AppendData call.
            return xmlListParm.XMLContent("contract_allowance_id", "contract_id", "contract_external_id", "allowance_id", "start_date", "end_date", "pay_factor", "allowance_type_id", "amount", "reason", "superannuation", "ni_status", "benefit_in_kind", "external_id", "status");
            #endregion
        }

        /// <summary>
        /// Writes one 8-column row for each changed contract role, gated on whether any contract's
        /// Roles collection is flagged as changed.
        /// </summary>
        private string getContractRoleInXML()
        {
            #region Construction sequence for Contract Roles
            bool foundNotepadToSave = false;
            foreach (Contract contract in employee.Contracts.Value)
            {
                if (contract.Roles.State != EmployeeState.Original)
                {
                    foundNotepadToSave = true;
                    break;
                }
            }
            if (!foundNotepadToSave)
                return null;

            DatabaseXMLParameter xmlListParm = new DatabaseXMLParameter();
            foreach (Contract contract in employee.Contracts.Value)
            {
                foreach (ContractRole notepad in contract.Roles.Value)
                {
                    if (notepad.State != EmployeeState.Original)
                    {
                        // The eight values put status before external_id and the contract GUID
                        // last, matching the name order passed to XMLContent below.
                        xmlListParm.AppendData(
                            notepad.IDAttribute.Value,
                            notepad.ContractIdAttribute.Value,
                            notepad.RoleIdAttribute.Value.ID,
                            !notepad.StartDateAttribute.IsNull ? notepad.StartDateAttribute.Value : (object)null,
                            !notepad.EndDateAttribute.IsNull ? notepad.EndDateAttribute.Value : (object)null,
                            EmployeeUtilities.ConvertStateToString(notepad.State),
                            notepad.ExternalID,
                            notepad.ContractGuidAttribute.Value
                        );
                    }
                }
            }
            // Eight names, positionally matched to the role values above.
            return xmlListParm.XMLContent("contract_role_id", "contract_id", "role_id", "start_date", "end_date", "status", "external_id", "contract_external_id");
            #endregion
        }

        /// <summary>
        /// Writes one 7-column row for each changed suspension across all contracts, gated on
        /// whether any contract's Suspensions collection is flagged as changed.
        /// </summary>
        private string getSuspensionInXML()
        {
            #region Construction sequence for Suspension
            bool foundNotepadToSave = false;
            foreach (Contract contract in employee.Contracts.Value)
            {
                if (contract.Suspensions.State != EmployeeState.Original)
                {
                    foundNotepadToSave = true;
                    break;
                }
            }
            if (!foundNotepadToSave)
                return null;

            DatabaseXMLParameter xmlListParm = new DatabaseXMLParameter();
            foreach (Contract contract in employee.Contracts.Value)
            {
                foreach (Suspension notepad in contract.Suspensions.Value)
                {
                    if (notepad.State != EmployeeState.Original)
                    {
                        // Seven values in column order. The contract GUID goes into the column
                        // named external_id; suspensions have no separate contract_external_id
                        // column. Missing start or end dates are sent as null.
                        xmlListParm.AppendData(
                            notepad.IDAttribute.Value,
                            notepad.ContractIdAttribute.Value,
                            notepad.ContractGuidAttribute.Value,
                            !notepad.SuspensionStartAttribute.IsNull ? notepad.SuspensionStartAttribute.Value : (object)null,
                            !notepad.SuspensionEndAttribute.IsNull ? notepad.SuspensionEndAttribute.Value : (object)null,
                            notepad.ReasonAttribute.Value,
                            EmployeeUtilities.ConvertStateToString(notepad.State)
                        );
                    }
                }
            }
            // Seven names, positionally matched to the suspension values above.
            return xmlListParm.XMLContent("contract_suspension_id", "contract_id", "external_id", "start_date", "end_date", "reason", "status");
            #endregion
        }

        /// <summary>
        /// Same two-pass notepad build as for contracts, walking each service agreement's Notepads
        /// and sending only the ID and status for deletions.
        /// </summary>
        private string getServiceAgreementNotepadsInXML()
        {
            #region Construction sequence for service agreements for Notepads
            bool foundNotepadToSave = false;
            foreach (ServiceAgreement serviceAgreement in employee.ServiceAgreements.Value)
            {
                if (serviceAgreement.Notepads.State != EmployeeState.Original)
                {
                    foundNotepadToSave = true;
                    break;
                }
            }
            // No service agreement's Notepads collection is flagged as changed, so nothing is
            // built.
            if (!foundNotepadToSave)
                return null;

            DatabaseXMLParameter xmlListParm = new DatabaseXMLParameter();
            foreach (ServiceAgreement serviceAgreement in employee.ServiceAgreements.Value)
            {
                foreach (Notepad notepad in serviceAgreement.Notepads.Value)
                {
                    if (notepad.State != EmployeeState.Original)
                    {
                        // Same five-column notepad row as the absence and contract builders.
                        xmlListParm.AppendData(
                            notepad.ID,
                            notepad.State != EmployeeState.Delete ? notepad.Type : (object)null,
                            notepad.State != EmployeeState.Delete ? notepad.EntityID : (object)null,
                            notepad.State != EmployeeState.Delete ? notepad.Content : (object)null,
                            EmployeeUtilities.ConvertStateToString(notepad.State)
                        );
                    }
                }
            }
            return xmlListParm.XMLContent("document_id", "document_type_id", "entity_id", "summary", "status");
            #endregion
        }

        /// <summary>
        /// Produces one 22-column row per changed service agreement, gated on the State of
        /// employee.ServiceAgreements itself; the agreements' roles and notepads are built
        /// separately.
        /// </summary>
        private string getServiceAgreementSaveXML()
        {
            #region Construction sequence for ServiceAgreement
            if (employee.ServiceAgreements.State != EmployeeState.Original)
            {
                DatabaseXMLParameter xmlListParm = new DatabaseXMLParameter();
                foreach (ServiceAgreement serviceAgreement in employee.ServiceAgreements.Value)
                {
                    // Agreements still in the Original state are left out even when the collection
                    // is flagged as changed.
                    if (serviceAgreement.State != EmployeeState.Original)
                    {
                        // Twenty-two values in column order, with optional attributes sent as null
                        // when IsNull is set and the daily-rate flag sent as "1" or "0". Unlike
                        // the contract row, status comes before external_id here.
                        xmlListParm.AppendData(
                        serviceAgreement.IdAttribute.Value,
                        serviceAgreement.PersonIdAttribute.Value,
                        !serviceAgreement.ServiceStartDateAttribute.IsNull ? serviceAgreement.ServiceStartDateAttribute.Value : (object)null,
                        !serviceAgreement.ServiceEndDateAttribute.IsNull ? serviceAgreement.ServiceEndDateAttribute.Value : (object)null,
                        !serviceAgreement.OfferedDateAttribute.IsNull ? serviceAgreement.OfferedDateAttribute.Value : (object)null,
                        !serviceAgreement.AcceptedDateAttribute.IsNull ? serviceAgreement.AcceptedDateAttribute.Value : (object)null,
                        !serviceAgreement.QTSStatusIdAttribute.IsNull ? serviceAgreement.QTSStatusIdAttribute.Value.ID : (object)null,
                        !serviceAgreement.SWRPostIdAttribute.IsNull ? serviceAgreement.SWRPostIdAttribute.Value.ID : (object)null,
                        !serviceAgreement.ReasonIdAttribute.IsNull ? serviceAgreement.ReasonIdAttribute.Value.ID : (object)null,
                        !serviceAgreement.SourceNameAttribute.IsNull ? serviceAgreement.SourceNameAttribute.Value : (object)null,
                        !serviceAgreement.SourcedByIdAttribute.IsNull ? serviceAgreement.SourcedByIdAttribute.Value.ID : (object)null,
                        !serviceAgreement.ServiceTypeIdAttribute.IsNull ? serviceAgreement.ServiceTypeIdAttribute.Value.ID : (object)null,
                         serviceAgreement.DailyRateAttribute.Value ? "1" : "0",
                        !serviceAgreement.AgreementHoursWeekAttribute.IsNull ? serviceAgreement.AgreementHoursWeekAttribute.Value : (object)null,
                        !serviceAgreement.FTEHoursWeekAttribute.IsNull ? serviceAgreement.FTEHoursWeekAttribute.Value : (object)null,
                        !serviceAgreement.WeeksYearAttribute.IsNull ? serviceAgreement.WeeksYearAttribute.Value : (object)null,
                        serviceAgreement.StateToString(),
                        serviceAgreement.ExternalIdAttribute.Value,
                        !serviceAgreement.TotalPayAttribute.IsNull ? serviceAgreement.TotalPayAttribute.Value : (object)null,
                        !serviceAgreement.SWCBasePayAttribute.IsNull ? serviceAgreement.SWCBasePayAttribute.Value : (object)null,
                        !serviceAgreement.SWCAdditionalPaymentAttribute.IsNull ? serviceAgreement.SWCAdditionalPaymentAttribute.Value : (object)null,
                        !serviceAgreement.LatestPayReviewDateAttribute.IsNull ? serviceAgreement.LatestPayReviewDateAttribute.Value : (object)null
                    );
                    }
                }
                // Twenty-two names, which must match the AppendData order above one for one.
                return xmlListParm.XMLContent(
                    "service_agreement_id",
                    "person_id",
                    "service_start_date",
                    "service_end_date",
                    "service_offered_date",
                    "service_accepted_date",
                    "qts_status_id",
                    "swr_post_id",
                    "reason_id",
                    "source_name",
                    "sourced_by_id",
                    "service_type_id",
                    "daily_rate",
                    "agreement_hours_week",
                    "fte_hours_week",
                    "weeks_year",
                    "status",
                    "external_id",
                    "total_pay",
                    "swc_base_pay",
                    "swc_additional_payment",
                    "Latest_PayReview_Date"
                );
            }
            else
            {
                // Reached when employee.ServiceAgreements is in the Original state.
                return null;
            }
            #endregion
        }

        /// <summary>
        /// Writes one 8-column row for each changed service agreement role, gated on whether any
        /// agreement's Roles collection is flagged as changed.
        /// </summary>
        private string getServiceAgreementRoleInXML()
        {
            #region Construction sequence for ServiceAgreement Roles
            bool foundNotepadToSave = false;
            foreach (ServiceAgreement serviceAgreement in employee.ServiceAgreements.Value)
            {
                if (serviceAgreement.Roles.State != EmployeeState.Original)
                {
                    foundNotepadToSave = true;
                    break;
                }
            }
            if (!foundNotepadToSave)
                return null;

            DatabaseXMLParameter xmlListParm = new DatabaseXMLParameter();
            foreach (ServiceAgreement serviceAgreement in employee.ServiceAgreements.Value)
            {
                foreach (ServiceAgreementRole serviceAgreementRole in serviceAgreement.Roles.Value)
                {
                    if (serviceAgreementRole.State != EmployeeState.Original)
                    {
                        // The layout matches the contract role row. ServiceAgreementIdAttribute
                        // fills service_agreement_id, and the agreement's GUID goes last into
                        // service_agreement_external_id.
                        xmlListParm.AppendData(
                            serviceAgreementRole.IDAttribute.Value,
                            serviceAgreementRole.ServiceAgreementIdAttribute.Value,
                            serviceAgreementRole.RoleIdAttribute.Value.ID,
                            !serviceAgreementRole.StartDateAttribute.IsNull ? serviceAgreementRole.StartDateAttribute.Value : (object)null,
                            !serviceAgreementRole.EndDateAttribute.IsNull ? serviceAgreementRole.EndDateAttribute.Value : (object)null,
                            EmployeeUtilities.ConvertStateToString(serviceAgreementRole.State),
                            serviceAgreementRole.ExternalID,
                            serviceAgreementRole.ServiceAgreementGuidAttribute.Value
                        );
                    }
                }
            }
            // Eight names, positionally matched to the service agreement role values above.
            return xmlListParm.XMLContent("service_agreement_role_id", "service_agreement_id", "role_id", "start_date", "end_date", "status", "external_id", "service_agreement_external_id");
            #endregion
        }
        #endregion
    }
}
