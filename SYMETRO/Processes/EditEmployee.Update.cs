/*
 * Saves an edited employee record by building one call to a stored procedure and running it in a
 * database transaction. Scalar fields go in as individual parameters, some of them normalised
 * first. Child collections, documents, addresses and contract data go in as separate XML strings.
 * Parameters for the B2B export and for Wales are added only when their conditions hold. On
 * success, the result tables rebuild the employee and both B2B wrappers, so the in-memory state
 * matches what was saved. Known database exceptions become status messages and a false result.
 */
using System;
using System.Data;
using SYMETRO.Entities;
using System.Xml;
using DinnerMoneyEntities = SYMETRO.Entities.DinnerMoney;
using DocumentEntities = SYMETRO.Entities.Document;
using System.Drawing;

namespace SYMETRO.Processes
{
    public sealed partial class EditEmployee : AbstractProcess
    {
        /// <summary>
        /// The stored procedure name comes from this attribute, which the parameterless
        /// createDatabaseCommandFromAttribute call below reads. NoInlining stops this method from
        /// being inlined into its caller, so a lookup of the calling method's attributes resolves
        /// to update itself.
        /// </summary>
        [DatabaseCommandCreator.DatabaseCommandAttribute("symetro.sta_pix_update_employee")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Boolean update(DateTime effectiveDate)
        {
            // Permission gate. When editing is not allowed, the method returns false before any
            // command is built, and it shows no message of its own.
            if (!CanEditEmployee())
                return false; 
            // Stays false unless execution reaches the end of the transaction block. Each caught
            // database exception leaves it false.
            Boolean retVal = false;
            // The command is created with no parameters here. Every parameter below is added by
            // name, so the order of the additions does not bind them to procedure arguments.
            IDbCommand command = this.createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;

            // The first XML payload has a root element named employee. It holds the telephone,
            // e-mail and car collections as its children, in that order.
            XmlDocument newEmployeeDoc = new XmlDocument();
            XmlElement xmlElement = newEmployeeDoc.CreateElement("employee");
            newEmployeeDoc.AppendChild(xmlElement);
            
            xmlElement.AppendChild(employee.Telephones.ToXml(newEmployeeDoc));
            xmlElement.AppendChild(employee.EMails.ToXml(newEmployeeDoc));
            xmlElement.AppendChild(employee.Cars.ToXml(newEmployeeDoc));

            // Staff contacts get their own document with the same employee root, because they
            // travel in the separate @StaffContact_XML parameter rather than in @xml.
            XmlDocument employeeStaffContactDoc = new XmlDocument();
            XmlElement xmlElementStaffContact = employeeStaffContactDoc.CreateElement("employee");
            employeeStaffContactDoc.AppendChild(xmlElementStaffContact);
            xmlElementStaffContact.AppendChild(employee.StaffContacts.ToXml(employeeStaffContactDoc));
            
            // One parameter variable is reused for the three photo parameters, whose values are
            // set after they are added.
            IDbDataParameter parameter = null;

            // Three-way photo code. N means the photo attribute is unchanged, D means it was
            // changed to null, and U means it was changed to a new image.
            parameter = DatabaseCommandCreator.addCommandParameter(command, "@photo_state");
            if (!employee.PhotoAttribute.Changed())
                parameter.Value = "N";
            else if (employee.PhotoAttribute.IsNull)
                parameter.Value = "D";
            else
                parameter.Value = "U";

            // The image bytes are sent only in the U case. For N and D the @photo parameter is
            // left off the command entirely.
            if (employee.PhotoAttribute.Changed() && !employee.PhotoAttribute.IsNull)
                DatabaseCommandCreator.addCommandParameter(command, "@photo", this.BitmapToBytes(employee.PhotoAttribute.Value as Bitmap));

            // The photo date is today's date whenever the photo changed, including when it was
            // cleared. Otherwise it is DBNull.
            parameter = DatabaseCommandCreator.addCommandParameter(command, "@photo_date");
            if (!employee.PhotoAttribute.Changed())
                parameter.Value = System.DBNull.Value;
            else
                parameter.Value = DateTime.Today;

            // The photo status is C on any photo change and DBNull otherwise, matching the date
            // rule above.
            parameter = DatabaseCommandCreator.addCommandParameter(command, "@photo_status");
            if (!employee.PhotoAttribute.Changed())
                parameter.Value = System.DBNull.Value;
            else
                parameter.Value = "C";

            // The procedure gets the selected name order's ID, or 0 when none is set, rather than
            // the attribute object.
            DatabaseCommandCreator.addCommandParameter(command, "@name_order", (employee.NameOrderAttribute.IsNull ? 0 : employee.NameOrderAttribute.Value.ID));
            // Most fields from here on pass the attribute object itself. Converting its value, or
            // its null state, into a parameter value is left to the addCommandParameter overload.
            DatabaseCommandCreator.addCommandParameter(command, "@bank_name", employee.BankNameAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@bank_account_name", employee.BankAccountNameAttribute);

            DatabaseCommandCreator.addCommandParameter(command, "@religion_id", employee.ReligionAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@teacher_status_id", employee.TeacherStatusAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@employee_payroll_no", employee.EmployeePayrollNoAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@local_authority_start_date", employee.LocalAuthorityStartDateAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@person_id", employee.PersonIDAttribute);
            // The row version held with the loaded employee is sent back together with the person
            // ID.
            DatabaseCommandCreator.addCommandParameter(command, "@timestamp", employee.RowVersion);
            DatabaseCommandCreator.addCommandParameter(command, "@title_id", employee.TitleAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@forename", employee.ForenameAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@surname", employee.SurnameAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@midname", employee.MiddleNameAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@legal_surname", employee.LegalSurnameAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@chosen_forename", employee.ChosenNameAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@dob", employee.DateOfBirthAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@gender", employee.GenderAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@aggregate_role", employee.RoleAttribute);
            // The bitmap name is always sent as DBNull. The image itself travels only through
            // @photo.
            DatabaseCommandCreator.addCommandParameter(command, "@bmp_name", DBNull.Value);
            // OuterXml of a document built in memory carries no declaration, so an iso-8859-1
            // declaration is prefixed to the string by hand. The staff contact XML on the next
            // line gets the same prefix.
            DatabaseCommandCreator.addCommandParameter(command, "@xml", "<?xml version=\"1.0\" encoding=\"iso-8859-1\"?>" + newEmployeeDoc.OuterXml);
            DatabaseCommandCreator.addCommandParameter(command, "@StaffContact_XML", "<?xml version=\"1.0\" encoding=\"iso-8859-1\"?>" + employeeStaffContactDoc.OuterXml);
            // Each contract-related collection (contracts, scales, allowances, roles, suspensions,
            // notepads) is serialised by its own helper into its own parameter. The service
            // agreement data follows the same pattern.
            DatabaseCommandCreator.addCommandParameter(command, "@Contract_XML", getContractSaveXML());
            DatabaseCommandCreator.addCommandParameter(command, "@ContractScale_XML", getContractScaleInXML());
            DatabaseCommandCreator.addCommandParameter(command, "@ContractAllowance_XML", getContractAllowanceInXML());
            DatabaseCommandCreator.addCommandParameter(command, "@ContractRole_XML", getContractRoleInXML());
            DatabaseCommandCreator.addCommandParameter(command, "@ContractSuspension_XML", getSuspensionInXML());
            DatabaseCommandCreator.addCommandParameter(command, "@ContractNotepad_XML", getContractNotepadsInXML());
            DatabaseCommandCreator.addCommandParameter(command, "@ServiceAgreement_XML", getServiceAgreementSaveXML());
            DatabaseCommandCreator.addCommandParameter(command, "@ServiceAgreementRole_XML", getServiceAgreementRoleInXML());
            DatabaseCommandCreator.addCommandParameter(command, "@ServiceAgreementNotepad_XML", getServiceAgreementNotepadsInXML());
            DatabaseCommandCreator.addCommandParameter(command, "@nextOfKin_id", employee.NextOfKin.PersonIDAttribute);
            // The relationship type ID is added only when one is set. When the relationship is
            // null, the parameter is omitted rather than sent as null.
            if (!employee.NextOfKin.RelationshipTypeAttribute.IsNull)
                DatabaseCommandCreator.addCommandParameter(command, "@nextOfKin_relationship_type_id", employee.NextOfKin.RelationshipTypeAttribute.Value.ID);
            DatabaseCommandCreator.addCommandParameter(command, "@deceased", employee.DateOfDeathAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@employment_start", employee.StartDateAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@employment_end", employee.EndDateAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@employee_code", employee.EmployeeCodeAttribute);
            // A null NI number passes the null attribute. Otherwise hyphens are removed, so
            // "AB-12-34-56-C" is sent as "AB123456C".
            if (employee.NINumberAttribute.IsNull)
                DatabaseCommandCreator.addCommandParameter(command, "@ni_number", employee.NINumberAttribute);
            else
                DatabaseCommandCreator.addCommandParameter(command, "@ni_number", employee.NINumber.Replace("-", ""));
            DatabaseCommandCreator.addCommandParameter(command, "@bank_account", employee.BankAccountAttribute);
            // Hyphens are removed first, then spaces. For example, "12-34 56" becomes "12 3456"
            // and is sent as "123456".
            if (employee.BankSortCodeAttribute.IsNull)
                DatabaseCommandCreator.addCommandParameter(command, "@bank_sortcode", employee.BankSortCodeAttribute);
            else
            {
                string bankSortCode = employee.BankSortCode.Replace("-", "");
                DatabaseCommandCreator.addCommandParameter(command, "@bank_sortcode", bankSortCode.Replace(" ", ""));
            }
            DatabaseCommandCreator.addCommandParameter(command, "@national_identity_id", employee.NationalIdentityAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@impairment_effect_id", employee.ImpairmentEffectAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@probation_start", employee.ProbationStartAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@next_employer", employee.NextEmployerAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@previouse_employer", employee.PreviousEmployerAttribute);
            // A set teacher number has every slash removed, so "12/34567" is sent as "1234567". A
            // null one passes the attribute unchanged.
            if (!employee.TeacherNumberAttribute.IsNull)
                DatabaseCommandCreator.addCommandParameter(command, "@teacher_number", employee.TeacherNumber.Replace("/", ""));
            else
                DatabaseCommandCreator.addCommandParameter(command, "@teacher_number", employee.TeacherNumberAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@service_start", employee.ServiceStartAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@disability_number", employee.DisabilityNumberAttribute);
            // The effective date is the caller's argument, not a field of the employee.
            DatabaseCommandCreator.addCommandParameter(command, "@effective_date", effectiveDate);
            DatabaseCommandCreator.addCommandParameter(command, "@ethnicity_id", employee.EthnicityAttribute);
            // After the parameter is added, its value is overwritten with 1 if its string form is
            // exactly "T" and with 0 otherwise. An empty or null-like value therefore becomes 0.
            // The same conversion follows the TA status parameter.
            DatabaseCommandCreator.addCommandParameter(command, "@hlta_status", employee.HLTAStatusAttribute);
            ((System.Data.SqlClient.SqlParameter)command.Parameters["@hlta_status"]).Value = (((System.Data.SqlClient.SqlParameter)command.Parameters["@hlta_status"]).Value.ToString() == "T" ? 1 : 0);
            DatabaseCommandCreator.addCommandParameter(command, "@ta_status", employee.TAStatusAttribute);
            ((System.Data.SqlClient.SqlParameter)command.Parameters["@ta_status"]).Value = (((System.Data.SqlClient.SqlParameter)command.Parameters["@ta_status"]).Value.ToString() == "T" ? 1 : 0);
            DatabaseCommandCreator.addCommandParameter(command, "@hlta_date", employee.HLTADateAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@qts_route", employee.QTSRoutesAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@teacher_category_id", employee.TeacherCategoryAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@qualification_letter", employee.LettersAttribute);
            // Checks, previous names, absences and their certificates and notepads, passports,
            // training, impairments, qualifications and languages each get one XML parameter from
            // a matching helper.
            DatabaseCommandCreator.addCommandParameter(command, "@CheckXML", getChecksSaveXML());
            DatabaseCommandCreator.addCommandParameter(command, "@previousNameXML", getPreviousNameSaveXML());
            DatabaseCommandCreator.addCommandParameter(command, "@AbsenceXML ", getAbsencesSaveXML());
            DatabaseCommandCreator.addCommandParameter(command, "@AbsenceCertificatesXML ", getAbsenceCertificatesInXML());
            DatabaseCommandCreator.addCommandParameter(command, "@AbsenceNotepadsXML ", getAbsenceNotepadsInXML());
            DatabaseCommandCreator.addCommandParameter(command, "@PassportXML", getPassportsSaveXML());
            DatabaseCommandCreator.addCommandParameter(command, "@employee_training_xml", getEmployeeTrainingSaveXML());
            DatabaseCommandCreator.addCommandParameter(command, "@employee_training_absence_xml", getStaffTrainingAbsencesInXML());
            DatabaseCommandCreator.addCommandParameter(command, "@ImpairmentXML", getImpairmentSaveXML());
            DatabaseCommandCreator.addCommandParameter(command, "@ImpairmentNotepadsXML", getImpairmentNotepadsInXML());
            DatabaseCommandCreator.addCommandParameter(command, "@QualificationXML", getQualificationSaveXML());
            DatabaseCommandCreator.addCommandParameter(command, "@EmployeeLanguageXML", getEmployeeLanguageSaveXML());
            // The SWR eligibility flag reads the attribute's Value directly as a Boolean and sends
            // 1 or 0.
            DatabaseCommandCreator.addCommandParameter(command, "@eligibility_for_swr", (employee.EligibleForSWRAttribute.Value ? 1 : 0));
            DatabaseCommandCreator.addCommandParameter(command, "@marital_status_id", employee.MaritalStatusAttribute);
            DatabaseCommandCreator.addCommandParameter(command, "@building_society_roll_number", employee.BuildingSocietyRollNumberAttribute);
            // The cast to AbstractMealPatterns is needed to reach GetMealPatternsSaveXMLContent on
            // the employee's meal patterns.
            DatabaseCommandCreator.addCommandParameter(command, "@meal_patterns_XML", ((DinnerMoneyEntities.AbstractMealPatterns)employee.MealPatterns).GetMealPatternsSaveXMLContent());
            
            DatabaseCommandCreator.addCommandParameter(command, "@dietary_needs_XML", employee.DietaryNeeds.GetDietaryNeedIDsSaveXMLContent());

            // The ID is sent only when the current user may update the standard type's information
            // domain and a value is selected. In every other case the attribute object is passed
            // instead.
            if (Cache.InformationDomains.AnyUpdatePermitted(employee.StandardTypeAttribute.InformationDomain) && employee.StandardTypeAttribute.Value != null)
                DatabaseCommandCreator.addCommandParameter(command, "@standard_type_id", employee.StandardTypeAttribute.Value.ID);
            else
                DatabaseCommandCreator.addCommandParameter(command, "@standard_type_id", employee.StandardTypeAttribute);

            // The ID of the logged-in user is sent with the save.
            DatabaseCommandCreator.addCommandParameter(command, "@user_id", Cache.CurrentUser.UserID);
            // QT, QTLS, EYT and NPQH status each use the same "T" to 1, anything else to 0 rewrite
            // as the HLTA status.
            DatabaseCommandCreator.addCommandParameter(command, "@qt_status", employee.QTStatusAttribute);
            ((System.Data.SqlClient.SqlParameter)command.Parameters["@qt_status"]).Value = (((System.Data.SqlClient.SqlParameter)command.Parameters["@qt_status"]).Value.ToString() == "T" ? 1 : 0);
            DatabaseCommandCreator.addCommandParameter(command, "@qtls_status", employee.QTLSStatusAttribute);
            ((System.Data.SqlClient.SqlParameter)command.Parameters["@qtls_status"]).Value = (((System.Data.SqlClient.SqlParameter)command.Parameters["@qtls_status"]).Value.ToString() == "T" ? 1 : 0);
            DatabaseCommandCreator.addCommandParameter(command, "@eyt_status", employee.EYTStatusAttribute);
            ((System.Data.SqlClient.SqlParameter)command.Parameters["@eyt_status"]).Value = (((System.Data.SqlClient.SqlParameter)command.Parameters["@eyt_status"]).Value.ToString() == "T" ? 1 : 0);
            DatabaseCommandCreator.addCommandParameter(command, "@npqh_status", employee.NPQHStatusAttribute);
            ((System.Data.SqlClient.SqlParameter)command.Parameters["@npqh_status"]).Value = (((System.Data.SqlClient.SqlParameter)command.Parameters["@npqh_status"]).Value.ToString() == "T" ? 1 : 0);
            DatabaseCommandCreator.addCommandParameter(command, "@npqh_date", employee.NPQHDateAttribute);
            // The NQT status is passed as the attribute, without the 1/0 rewrite used for the
            // statuses above.
            DatabaseCommandCreator.addCommandParameter(command, "@nqt_status", employee.NQTStatusAttribute);
            // Document XML is built and added only when the document collection has changes. An
            // unchanged collection leaves @documents_XML off the command.
            if (employee.Documents.Changed())
            {
                // The collection writes its rows into the DatabaseXMLParameter. XMLContent then
                // renders them using the document column names.
                DatabaseXMLParameter xml = new DatabaseXMLParameter();
                employee.Documents.GetSaveXMLContent(xml);
                DatabaseCommandCreator.addCommandParameter(command, "@documents_XML", xml.XMLContent(DocumentEntities.GetXMLColumnNames()));
            }
            // Medical note documents follow the same changed-only rule under their own parameter.
            if (employee.MedicalNotes.Documents.Changed())
            {
                DatabaseXMLParameter xml1 = new DatabaseXMLParameter();
                employee.MedicalNotes.Documents.GetSaveXMLContent(xml1);
                DatabaseCommandCreator.addCommandParameter(command, "@MedicalNotes_XML", xml1.XMLContent(DocumentEntities.GetXMLColumnNames()));
            }

            DatabaseCommandCreator.addCommandParameter(command, "@udf_values_XML", employee.UDFValues.GetValuesSaveXMLContent());
            // The address collection supplies three payloads: residencies, their addresses, and
            // cohabitees.
            DatabaseCommandCreator.addCommandParameter(command, "@residencys_XML", employee.Addresses.GetResidencysSaveXML());
            DatabaseCommandCreator.addCommandParameter(command, "@addresses_XML", employee.Addresses.GetResidencysAddressSaveXML());
            DatabaseCommandCreator.addCommandParameter(command, "@cohabitees_XML", employee.Addresses.GetCohabiteesSaveXML());
            // The other-telephones XML comes from the matching process, which receives this
            // process and the current telephone collection.
            DatabaseCommandCreator.addCommandParameter(command, "@other_telephones_xml", matchingTelephonesProcess.GetOtherPhonesSaveXML(this, employee.Telephones)); //get the saving content
            DatabaseCommandCreator.addCommandParameter(command, "@previous_name_change", previousNameChange);
            //b2b addresses
            DatabaseCommandCreator.addCommandParameter(command, "@b2b_changed_address_xml", getChangedAddresssXML());
            
            // The B2B switch is always sent. The B2B parameters below are added only when it is on
            // and the outbound base person's state is not Undefined.
            DatabaseCommandCreator.addCommandParameter(command, "@enable_b2b", SYMETRO.Entities.P7B2BEmployeeCache.EnableB2B);
            if (SYMETRO.Entities.P7B2BEmployeeCache.EnableB2B && b2bOutEmployee.BasePerson.State != B2BEntityStateEnum.Undefined)
            {
                // The active-contracts flag is sent as 1 or 0. After a successful save,
                // setFlagIsOriginContractsActive runs again on the reloaded data.
                int B2BisContractActive = (IsContractsActive ? 1 : 0);

                DatabaseCommandCreator.addCommandParameter(command, "@b2b_is_send_all_entity", isSendAllEntity());
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_iscontract_active", B2BisContractActive);

                DatabaseCommandCreator.addCommandParameter(command, "@b2b_base_person_copy_from_emp", b2bOutEmployee.BasePerson.CopyProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_base_person_external_id", b2bOutEmployee.BasePerson.ProcessingData.ExternalIdAttribute);
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_base_person_ems_id", b2bOutEmployee.BasePerson.ProcessingData.EmsId);
                // Export states are cast to int before being sent. The same cast is used for each
                // B2B section below.
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_base_person_state", (int)b2bOutEmployee.BasePerson.ExportState);
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_base_person_comment", b2bOutEmployee.BasePerson.Comment);
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_base_person_b2b_person_id", b2bOutEmployee.BasePerson.ID);
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_base_person_legal_surname", b2bOutEmployee.BasePerson.ProcessingData.LegalSurnameAttribute);
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_base_person_legal_forename", b2bOutEmployee.BasePerson.ProcessingData.LegalForenameAttribute);
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_base_person_dob", b2bOutEmployee.BasePerson.ProcessingData.DobAttribute);
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_base_person_gender", b2bOutEmployee.BasePerson.ProcessingData.GenderAttribute);
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_base_person_ni_number", b2bOutEmployee.BasePerson.ProcessingData.NiNumberAttribute);
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_base_person_rowversion", b2bOutEmployee.BasePerson.RowVersionAttribute);
                // Basic-detail parameters are added only when that section's state is not
                // NoChange. Otherwise none of them are sent.
                if (b2bOutEmployee.BasicDetails.State != B2BEntityStateEnum.NoChange)
                {
                    DatabaseCommandCreator.addCommandParameter(command, "@b2b_basic_details_copy_from_emp", b2bOutEmployee.BasicDetails.CopyProcessingDataFromEmp);
                    DatabaseCommandCreator.addCommandParameter(command, "@b2b_basic_details_chosen_forename", b2bOutEmployee.BasicDetails.ProcessingData.ChosenForenameAttribute);
                    DatabaseCommandCreator.addCommandParameter(command, "@b2b_basic_details_ethnicity", b2bOutEmployee.BasicDetails.ProcessingData.EthnicityAttribute);
                    DatabaseCommandCreator.addCommandParameter(command, "@b2b_basic_details_chosen_surname", b2bOutEmployee.BasicDetails.ProcessingData.ChosenSurnameAttribute);
                    DatabaseCommandCreator.addCommandParameter(command, "@b2b_basic_details_middle_name", b2bOutEmployee.BasicDetails.ProcessingData.MiddleNameAttribute);
                    DatabaseCommandCreator.addCommandParameter(command, "@b2b_basic_details_title", b2bOutEmployee.BasicDetails.ProcessingData.TitleAttribute);
                    DatabaseCommandCreator.addCommandParameter(command, "@b2b_basic_details_impairment_status", b2bOutEmployee.BasicDetails.ProcessingData.ImpairmentStatusAttribute);
                    DatabaseCommandCreator.addCommandParameter(command, "@b2b_basic_details_state", (int)b2bOutEmployee.BasicDetails.ExportState);
                    DatabaseCommandCreator.addCommandParameter(command, "@b2b_basic_details_comment", b2bOutEmployee.BasicDetails.CommentAttribute);
                }
                // Employment-detail parameters also depend on the section's state. Within this
                // section, the continuous service, probation end and LEA start dates are omitted
                // when null rather than sent as null.
                if (b2bOutEmployee.EmploymentDetail.State != B2BEntityStateEnum.NoChange)
                {
                    DatabaseCommandCreator.addCommandParameter(command, "@b2b_employment_detail_copy_from_emp", b2bOutEmployee.EmploymentDetail.CopyProcessingDataFromEmp);
                    if (!b2bOutEmployee.EmploymentDetail.ProcessingData.ContinuousServiceStartDateAttribute.IsNull)
                        DatabaseCommandCreator.addCommandParameter(command, "@b2b_employment_detail_continuous_service_start_date", b2bOutEmployee.EmploymentDetail.ProcessingData.ContinuousServiceStartDateAttribute);
                    DatabaseCommandCreator.addCommandParameter(command, "@b2b_employment_detail_employee_payroll_number", b2bOutEmployee.EmploymentDetail.ProcessingData.EmployeePayrollNumberAttribute);
                    if (!b2bOutEmployee.EmploymentDetail.ProcessingData.ProbationEndAttribute.IsNull)
                        DatabaseCommandCreator.addCommandParameter(command, "@b2b_employment_detail_probation_end", b2bOutEmployee.EmploymentDetail.ProcessingData.ProbationEndAttribute);
                    if (!b2bOutEmployee.EmploymentDetail.ProcessingData.StartAtLEADateAttribute.IsNull)
                        DatabaseCommandCreator.addCommandParameter(command, "@b2b_employment_detail_start_at_lea_date", b2bOutEmployee.EmploymentDetail.ProcessingData.StartAtLEADateAttribute);
                    // Slashes are removed from the B2B teacher number exactly as for the
                    // employee's own teacher number.
                    if (!b2bOutEmployee.EmploymentDetail.ProcessingData.TeacherNumberAttribute.IsNull)
                        DatabaseCommandCreator.addCommandParameter(command, "@b2b_employment_detail_teacher_number", b2bOutEmployee.EmploymentDetail.ProcessingData.TeacherNumber.Replace("/", ""));
                    else
                        DatabaseCommandCreator.addCommandParameter(command, "@b2b_employment_detail_teacher_number", b2bOutEmployee.EmploymentDetail.ProcessingData.TeacherNumberAttribute);
                    DatabaseCommandCreator.addCommandParameter(command, "@b2b_employment_detail_teacher_status", b2bOutEmployee.EmploymentDetail.ProcessingData.TeacherStatusAttribute);
                    DatabaseCommandCreator.addCommandParameter(command, "@b2b_employment_detail_hlta_status", b2bOutEmployee.EmploymentDetail.ProcessingData.HltaStatusAttribute);
                    // When the HLTA date is set, its plain value is passed rather than the
                    // attribute. When it is null, the parameter is omitted.
                    if (!b2bOutEmployee.EmploymentDetail.ProcessingData.HltaDateAttribute.IsNull)
                        DatabaseCommandCreator.addCommandParameter(command, "@b2b_employment_detail_hlta_date", b2bOutEmployee.EmploymentDetail.ProcessingData.HltaDate);
                    DatabaseCommandCreator.addCommandParameter(command, "@b2b_employment_detail_qts_route", b2bOutEmployee.EmploymentDetail.ProcessingData.QtsRouteAttribute);
                    DatabaseCommandCreator.addCommandParameter(command, "@b2b_employment_detail_state", (int)b2bOutEmployee.EmploymentDetail.ExportState);
                    DatabaseCommandCreator.addCommandParameter(command, "@b2b_employment_detail_comment", b2bOutEmployee.EmploymentDetail.CommentAttribute);
                }
                // Payee parameters are added only for a changed payee section. The sort code has
                // hyphens and spaces removed, like the employee's own sort code.
                if (b2bOutEmployee.PayeeInformation.State != B2BEntityStateEnum.NoChange)
                {
                    DatabaseCommandCreator.addCommandParameter(command, "@b2b_payee_information_copy_from_emp", b2bOutEmployee.PayeeInformation.CopyProcessingDataFromEmp);
                    DatabaseCommandCreator.addCommandParameter(command, "@b2b_payee_information_bank_account_number", b2bOutEmployee.PayeeInformation.ProcessingData.BankAccountNumberAttribute);
                    DatabaseCommandCreator.addCommandParameter(command, "@b2b_payee_information_bank_sort_code", b2bOutEmployee.PayeeInformation.ProcessingData.BankSortCode.Replace("-", "").Replace(" ", ""));
                    DatabaseCommandCreator.addCommandParameter(command, "@b2b_payee_information_state", (int)b2bOutEmployee.PayeeInformation.ExportState);
                    DatabaseCommandCreator.addCommandParameter(command, "@b2b_payee_information_comment", b2bOutEmployee.PayeeInformation.Comment);
                }
                // Each B2B collection contributes three parameters: a copy-from-employee flag, an
                // XML list of IDs to copy, and a changes XML built by a monitor helper.
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_absence_copy_from_emp", b2bOutEmployee.Absences.CopyProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_absence_external_ids_copy_xml", b2bOutEmployee.Absences.GetCopyAbsenceExternalIDsXML());
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_absence_xml", getMonitorChangesB2BAbsencesSaveXML());
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_qualification_copy_from_emp", b2bOutEmployee.Qualifications.CopyProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_qualification_external_ids_copy_xml", b2bOutEmployee.Qualifications.GetCopyQualificationExternalIDsXML());
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_qualification_xml", getMonitorChangesB2BQualificationsSaveXML());
                // Contracts carry separate copy flags and ID lists for contracts, scales,
                // allowances, roles and suspensions. These are followed by five matching change
                // XML parameters.
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_contract_copy_from_emp", b2bOutEmployee.Contracts.CopyProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_contract_external_ids_copy_xml", b2bOutEmployee.Contracts.GetCopyContractExternalIDsXML());
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_contract_scale_copy_from_emp", b2bOutEmployee.Contracts.CopyScaleProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_contract_scale_external_ids_copy_xml", b2bOutEmployee.Contracts.GetCopyContractScaleExternalIDsXML());
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_contract_allowance_copy_from_emp", b2bOutEmployee.Contracts.CopyAllowanceProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_contract_allowance_external_ids_copy_xml", b2bOutEmployee.Contracts.GetCopyContractAllowanceExternalIDsXML());
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_contract_role_copy_from_emp", b2bOutEmployee.Contracts.CopyRoleProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_contract_role_external_ids_copy_xml", b2bOutEmployee.Contracts.GetCopyContractRoleExternalIDsXML());
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_contract_suspension_copy_from_emp", b2bOutEmployee.Contracts.CopySuspensionProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_contract_suspension_external_ids_copy_xml", b2bOutEmployee.Contracts.GetCopyContractSuspensionIDsXML());
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_contract_xml", getMonitorChangesB2BContractsSaveXML());
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_contract_scale_xml", getMonitorChangesB2BContractScalesSaveXML());
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_contract_allowance_xml", getMonitorChangesB2BContractAllowanceSaveXML());
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_contract_role_xml", getMonitorChangesB2BContractRolesSaveXML());
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_contract_suspension_xml", getMonitorChangesB2BContractSuspensionSaveXML());
                // Previous names, telephones and addresses follow the same three-parameter pattern
                // as absences and qualifications.
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_previous_name_copy_from_emp", b2bOutEmployee.PreviousNames.CopyProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_previous_name_ids_copy_xml", b2bOutEmployee.PreviousNames.GetCopyPreviousNameIDsXML());
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_previous_name_xml", getMonitorChangesPreviousNamesSaveXML());
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_telephone_copy_from_emp", b2bOutEmployee.Telephones.CopyProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_telephone_ids_copy_xml", b2bOutEmployee.Telephones.GetCopyTelephoneIDsXML());
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_telephone_xml", getMonitorChangesTelephonesSaveXML());
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_address_copy_from_emp", b2bOutEmployee.Addresss.CopyProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_address_ids_copy_xml", b2bOutEmployee.Addresss.GetCopyAddressIDsXML());
                DatabaseCommandCreator.addCommandParameter(command, "@b2b_address_xml", getMonitorChangesAddresssSaveXML());
            }
            //We need to add the cover absence XML to the Employee Update SP parameters.
            DatabaseCommandCreator.addCommandParameter(command, "@staffAbsenceXML", getCoverAbsenceSaveXML());
            // Tier and history XML are added for every save, after the cover absence XML.
            DatabaseCommandCreator.addCommandParameter(command, "@tiers_xml", getXMLForTier());
            DatabaseCommandCreator.addCommandParameter(command, "@historyXML", getHistorySaveXML());
            // The locale code is upper-cased before the comparison, so any casing of WALES
            // matches. The SWAC fields are sent only for a Wales locale that is not an independent
            // school.
            if ((SystemConfigurationCache.LocaleCode.ToUpper() == "WALES")&& (!SystemConfigurationCache.IsIndependentSchool))
            {
                DatabaseCommandCreator.addCommandParameter(command, "@SwacRolesXML", getSwacRolesSaveXML());
                DatabaseCommandCreator.addCommandParameter(command, "@welsh_ability_id_swac", employee.WalesAbilityForSWACAttribute);
                DatabaseCommandCreator.addCommandParameter(command, "@teach_welsh_id_swac", employee.TeachWalesForSWACAttribute);
                DatabaseCommandCreator.addCommandParameter(command, "@qt_status_date", employee.QTSDateAttribute);
                DatabaseCommandCreator.addCommandParameter(command, "@swac_status_id", employee.SwacStatusAttribute);
                // Third-party staff is read as a Boolean Value and sent as 1 or 0.
                DatabaseCommandCreator.addCommandParameter(command, "@third_party_staff", (employee.ThirdPartyStaffAttribute.Value ? 1 : 0));
            }
            try
            {
                // The procedure runs inside a DatabaseTransaction that is committed as soon as the
                // data set comes back. A failure inside RetrieveDataSet skips the Commit and goes
                // to the handlers below.
                using (DatabaseTransaction databaseTransaction = new DatabaseTransaction())
                {
                    // The procedure's result sets come back as the tables of one DataSet.
                    // Everything rebuilt below reads from these same tables.
                    DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(command, false);
                    databaseTransaction.Commit();
                    // Rows in the first table mean the procedure returned the saved employee. A
                    // fresh Employee is then populated, and the SPM data, telephone matching and
                    // contract-active flag are reloaded from that data. With no rows, the existing
                    // employee object is kept.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        employee = new SYMETRO.Entities.Employee();
                        employee.Populate(ds.Tables);
                        
                        loadSPMData(ds);
                        initiateTelephoneMatching(); //Inbound - telephone matching
                        setFlagIsOriginContractsActive();
                    }
                    // Change flags are cleared in both branches, so the saved state counts as
                    // unchanged afterwards.
                    employee.ClearChangeFlag();

                    // The outbound B2B wrapper is rebuilt from the same tables. TableEmployee is
                    // set to TABLES_COUNT and IsExportSuspense to true before Populate reads them.
                    b2bOutEmployee = new B2BEmployee(false);
                    b2bOutEmployee.TableEmployee = TABLES_COUNT;
                    b2bOutEmployee.IsExportSuspense = true;
                    b2bOutEmployee.Populate(ds.Tables);

                    // The inbound wrapper is rebuilt the same way. The only difference is the true
                    // constructor argument.
                    b2bInEmployee = new B2BEmployee(true);
                    b2bInEmployee.IsExportSuspense = true;
                    b2bInEmployee.TableEmployee = TABLES_COUNT;
                    b2bInEmployee.Populate(ds.Tables);

                    // Reached only after the commit and every reload step have succeeded.
                    retVal = true;
                }
            }
            catch (DatabaseExceptionContractUpdate exception)
            {
                // Contract, concurrency, suspense and training-course database exceptions each
                // show their ErrorMessage as an error status. The method then returns false.
                Cache.StatusMessage(exception.ErrorMessage, UserMessageEventEnum.Error);
            }
            catch (DatabaseExceptionConcurrenceUpdate exception)
            {
                Cache.StatusMessage(exception.ErrorMessage, UserMessageEventEnum.Error);
            }
            catch (DatabaseSuspenseUpdateException exception)
            {
                Cache.StatusMessage(exception.ErrorMessage, UserMessageEventEnum.Error);
            }
            catch (DatabaseExceptionDeleteTrainingCourse exception)
            {
                Cache.StatusMessage(exception.ErrorMessage, UserMessageEventEnum.Error);
            }
            catch (SYMETRO.Processes.DinnerMoney.DatabaseExceptionDeleteEverUsed exception)
            {
                // This dinner-money exception shows its Message property rather than an
                // ErrorMessage. It also leads to a false result.
                Cache.StatusMessage(exception.Message, UserMessageEventEnum.Error);
            }
            catch (Exception exception)
            {
                // Any exception not matched above leaves the method instead of producing a false
                // result.
                throw exception;
            }
            // True only after a committed save and reload. False when editing was refused or a
            // handled database exception occurred.
            return retVal;
        }
    }
}
