/*
 * Inserts a new employee with one stored-procedure call, packing the person's own fields into
 * scalar parameters and every related collection into XML strings. The insert method first checks
 * CanCreateEmployee. It then reads the employee's attribute objects and this class's XML-building
 * helpers into parameters. The B2B export and Wales sections add their parameters only when the
 * configuration allows. After the call commits, a non-empty first result table replaces the
 * employee and both B2B employee objects with new ones populated from the returned tables, and the
 * contract-activity flag and telephone matching are reset. Five listed database exception types
 * become error status messages and make the method return false.
 */
using System;
using System.Data;
using System.Drawing;
using System.Xml;

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

using SYMETRO.Processes.DinnerMoney;
using Cache = SYMETRO.Entities.Cache;

namespace SYMETRO.Processes 
{
    /// <summary>
    /// Updates the details of an employee in the database.
    /// </summary>
    public sealed partial class EditEmployee : AbstractProcess 
    {
        /// <summary>
        /// The main save database command method called for a new employee.
        /// </summary>
        /// <param name="effectiveDate">The effective date for the employee and contract(s).</param>
        /// <returns>A flag indicating if the operation was sucessful.</returns>
        [DatabaseCommandCreator.DatabaseCommand("symetro.sta_pix_add_employee")]
        private bool insert(DateTime effectiveDate) 
        {
            // When the creation check fails, the method returns before any command or XML is
            // built, so nothing is sent to the database.
            if (!CanCreateEmployee())
            {
                return false;
            }


            // This flag stays false unless the procedure call and its commit complete; every catch
            // block below leaves it false, so the caller gets false on those failures.
            bool inserted = false;
            // The command comes from the DatabaseCommand attribute placed on this method. Its type
            // is then set to StoredProcedure, so ADO.NET treats the command text as a procedure
            // name and not as SQL text.
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = System.Data.CommandType.StoredProcedure;

            // Telephones and emails
            XmlDocument xmlSymetroContact = new XmlDocument();
            // Telephones, e-mails and cars are appended in that order as children of one
            // "employee" root, so the procedure receives all three in the single @xml string.
            XmlElement xmlSymetroContactRoot = xmlSymetroContact.CreateElement("employee");
            xmlSymetroContact.AppendChild(xmlSymetroContactRoot);
            xmlSymetroContactRoot.AppendChild(Employee.Telephones.ToXml(xmlSymetroContact));
            xmlSymetroContactRoot.AppendChild(Employee.EMails.ToXml(xmlSymetroContact));
            xmlSymetroContactRoot.AppendChild(Employee.Cars.ToXml(xmlSymetroContact));
            // Staff contacts

            XmlDocument xmlStaffContact = new XmlDocument();
            // Staff contacts get their own document with the same root name and go to the
            // procedure as the separate @StaffContact_XML parameter, not merged into @xml.
            XmlElement xmlStaffContactRoot = xmlStaffContact.CreateElement("employee");
            xmlStaffContact.AppendChild(xmlStaffContactRoot);
            xmlStaffContactRoot.AppendChild(employee.StaffContacts.ToXml(xmlStaffContact));
            // upload the photo if needed
            IDbDataParameter parameter = null;
            
            // With no photo, both the photo date and the photo status are DBNull. With a photo,
            // the date is DateTime.Today (midnight, no time part) and the status is the fixed code
            // "C".
            parameter = DatabaseCommandCreator.addCommandParameter(dbCommand, "@photo_date");
            if (employee.PhotoAttribute.IsNull == true)
                parameter.Value = DBNull.Value;
            else
                parameter.Value = DateTime.Today;

            parameter = DatabaseCommandCreator.addCommandParameter(dbCommand, "@photo_status");
            if (employee.PhotoAttribute.IsNull == true)
                parameter.Value = DBNull.Value;
            else
                parameter.Value = "C";

            // Image bytes are added only when the photo attribute has changed and is not null.
            // Otherwise no @photo parameter is added to the command at all.
            if (employee.PhotoAttribute.Changed() && Employee.PhotoAttribute.IsNull == false)
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@photo", BitmapToBytes(Employee.PhotoAttribute.Value as Bitmap));
            // Only the ID of the name-order value is sent. Most lines below pass the attribute
            // object itself and leave its conversion to addCommandParameter.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@name_order", employee.NameOrderAttribute.Value.ID);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@bank_name", employee.BankNameAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@bank_account_name", employee.BankAccountNameAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@religion_id", employee.ReligionAttribute);
            // A null teacher status is sent as an explicit DBNull, not as the null attribute
            // object.
            if (employee.TeacherStatusAttribute.IsNull == false)
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@teacher_status_id", employee.TeacherStatusAttribute);
            else
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@teacher_status_id", DBNull.Value);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@employee_payroll_no", employee.EmployeePayrollNoAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@local_authority_start_date", employee.LocalAuthorityStartDateAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@person_id", employee.PersonIDAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@title_id", employee.TitleAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@forename", employee.ForenameAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@surname", employee.SurnameAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@midname", employee.MiddleNameAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@legal_surname", employee.LegalSurnameAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@chosen_forename", employee.ChosenNameAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@dob", employee.DateOfBirthAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@gender", employee.GenderAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@aggregate_role", employee.RoleAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@bmp_name", DBNull.Value);
            // The XmlDocument built above has no declaration node, so OuterXml carries none. The
            // iso-8859-1 declaration is prepended here, and the same is done for the staff-contact
            // XML on the next line.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@xml", "<?xml version=\"1.0\" encoding=\"iso-8859-1\"?>" + xmlSymetroContact.OuterXml);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@StaffContact_XML", "<?xml version=\"1.0\" encoding=\"iso-8859-1\"?>" + xmlStaffContact.OuterXml);
            // Each contract-related parameter gets its XML from a separate helper of this class:
            // contracts, then their scales, allowances, roles, suspensions and notepads.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@Contract_XML", getContractSaveXML());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@ContractScale_XML", getContractScaleInXML());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@ContractAllowance_XML", getContractAllowanceInXML());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@ContractRole_XML", getContractRoleInXML());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@ContractSuspension_XML", getSuspensionInXML());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@ContractNotepad_XML", getContractNotepadsInXML());
            // Service agreements follow the same pattern as contracts, with separate strings for
            // the agreements, their roles and their notepads.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@ServiceAgreement_XML", getServiceAgreementSaveXML());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@ServiceAgreementRole_XML", getServiceAgreementRoleInXML());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@ServiceAgreementNotepad_XML", getServiceAgreementNotepadsInXML());
            // The next-of-kin ID is always sent. The relationship type ID is added only when it is
            // set; otherwise that parameter is left out.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@nextOfKin_id", employee.NextOfKin.ID);
            if (employee.NextOfKin.RelationshipTypeAttribute.IsNull == false)
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@nextOfKin_relationship_type_id", employee.NextOfKin.RelationshipTypeAttribute.Value.ID);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@deceased", employee.DateOfDeathAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@employment_start", employee.StartDateAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@employment_end", employee.EndDateAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@employee_code", employee.EmployeeCodeAttribute);
            // Hyphens are removed from a set NI number, so "AB-12-34-56-C" is sent as "AB123456C".
            // A null number is passed as the null attribute itself.
            if(employee.NINumberAttribute.IsNull == false)
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@ni_number", employee.NINumber.Replace("-", ""));
            else
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@ni_number", employee.NINumberAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@bank_account", employee.BankAccountAttribute);
            // For a sort code, hyphens are removed first and then spaces, so "12-34 56" becomes
            // "1234" + "56" = "123456". A null sort code is sent as DBNull.
            if (employee.BankSortCodeAttribute.IsNull == true)
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@bank_sortcode", DBNull.Value);
            else
            {
                string bankSortCode = employee.BankSortCode.Replace("-", "");
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@bank_sortcode", bankSortCode.Replace(" ", ""));
            }
            // National identity and impairment effect are optional lookups. When they are set,
            // only their IDs are sent; when null, the parameter is omitted and not sent as null.
            if (employee.NationalIdentityAttribute.IsNull == false)
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@national_identity_id", employee.NationalIdentity.ID);
            if (employee.ImpairmentEffectAttribute.IsNull == false)
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@impairment_effect_id", employee.ImpairmentEffect.ID);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@probation_start", employee.ProbationStartAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@next_employer", employee.NextEmployerAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@previouse_employer", employee.PreviousEmployerAttribute);
            // Slashes are stripped from a set teacher number, so "12/34567" is sent as "1234567";
            // a null number passes the attribute unchanged.
            if (employee.TeacherNumberAttribute.IsNull == false)
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@teacher_number", employee.TeacherNumber.Replace("/", ""));
            else
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@teacher_number", employee.TeacherNumberAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@service_start", employee.ServiceStartAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@disability_number", employee.DisabilityNumberAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@ethnicity_id", employee.EthnicityAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@external_id", employee.ExternalIdAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@teacher_category_id", employee.TeacherCategoryAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@qualification_letter", employee.LettersAttribute);
            // The address collection supplies three separate strings: the residencies, the address
            // records they point at, and the cohabitees.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@residencys_XML", employee.Addresses.GetResidencysSaveXML());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@addresses_XML", employee.Addresses.GetResidencysAddressSaveXML());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@cohabitees_XML", employee.Addresses.GetCohabiteesSaveXML());
            // Checks, previous names, absences with their certificates and notepads, passports,
            // training, impairments, qualifications and languages each come from their own helper
            // as one XML parameter.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@CheckXML", getChecksSaveXML());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@previousNameXML", getPreviousNameSaveXML());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@AbsenceXML ", getAbsencesSaveXML());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@AbsenceCertificatesXML ", getAbsenceCertificatesInXML());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@AbsenceNotepadsXML ", getAbsenceNotepadsInXML());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@PassportXML", getPassportsSaveXML());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@employee_training_xml", getEmployeeTrainingSaveXML());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@employee_training_absence_xml", getStaffTrainingAbsencesInXML());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@ImpairmentXML", getImpairmentSaveXML());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@ImpairmentNotepadsXML", getImpairmentNotepadsInXML());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@QualificationXML", getQualificationSaveXML());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@EmployeeLanguageXML", getEmployeeLanguageSaveXML());
            // Boolean attributes are read through Value and sent as the integers 1 or 0, not as
            // bool. The same conversion is used for TA status, SWR eligibility and the status
            // flags further down.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@hlta_status", employee.HLTAStatusAttribute.Value ? 1 : 0);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@ta_status", employee.TAStatusAttribute.Value ? 1 : 0);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@hlta_date", employee.HLTADateAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@qts_route" , employee.QTSRoutesAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@eligibility_for_swr", employee.EligibleForSWRAttribute.Value ? 1 : 0);
            // Meal patterns and dietary needs are serialised by their own collections, and dietary
            // needs are sent as IDs only.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@meal_patterns_XML", employee.MealPatterns.GetMealPatternsSaveXMLContent());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@dietary_needs_XML", employee.DietaryNeeds.GetDietaryNeedIDsSaveXMLContent());

            // The current user's ID is taken from the shared cache and goes with the insert.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@user_id", Cache.CurrentUser.UserID);

            // Documents are sent only when their collection reports a change; an unchanged
            // collection adds no @documents_XML parameter. The content is gathered into a
            // DatabaseXMLParameter and rendered with Document's column names.
            if (employee.Documents.Changed())
            {
                DatabaseXMLParameter paramXml = new DatabaseXMLParameter();
                employee.Documents.GetSaveXMLContent(paramXml);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@documents_XML", paramXml.XMLContent(SYMETRO.Entities.Document.GetXMLColumnNames()));
            }

            // User-defined field values are always sent, whether or not they changed.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@udf_values_XML", employee.UDFValues.GetValuesSaveXMLContent());

            // The other-telephones XML is built by the telephone matching process from this
            // process and the employee's telephones.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@other_telephones_xml", matchingTelephonesProcess.GetOtherPhonesSaveXML(this, employee.Telephones));
            
            // Medical-note documents use the same change check and rendering as the employee
            // documents above, and go into @MedicalNotes_XML.
            if (employee.MedicalNotes.Documents.Changed())
            {
                DatabaseXMLParameter paramXml = new DatabaseXMLParameter();
                employee.MedicalNotes.Documents.GetSaveXMLContent(paramXml);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@MedicalNotes_XML", paramXml.XMLContent(SYMETRO.Entities.Document.GetXMLColumnNames()));
            }

            //Start B2B Export
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_changed_address_xml", getChangedAddresssXML());
            // The enable flag is sent even when the block below is skipped, so the procedure
            // receives it either way.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@enable_b2b", SYMETRO.Entities.P7B2BEmployeeCache.EnableB2B);
            // B2B parameters are added only when the export is enabled and the outgoing base
            // person's state is not STATE_NONE. Otherwise every parameter down to the
            // contract-suspension copy list is left out.
            if (SYMETRO.Entities.P7B2BEmployeeCache.EnableB2B && b2bOutEmployee.BasePerson.State != B2BEntityStateEnum.STATE_NONE)
            {
                // The procedure takes whether the contracts are active as 1 or 0.
                int isContractsActiveInt = IsContractsActive ? 1 : 0;                
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_iscontract_active", isContractsActiveInt);

                // The base person's external ID, EMS ID, export state (sent as int), comment and
                // B2B person ID are sent without the training-state check applied to the sections
                // below.
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_base_person_external_id", b2bOutEmployee.BasePerson.ProcessingData.ExternalId);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_base_person_ems_id", b2bOutEmployee.BasePerson.ProcessingData.EmsId);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_base_person_state", (int)b2bOutEmployee.BasePerson.ExportState);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_base_person_comment", b2bOutEmployee.BasePerson.Comment);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_base_person_b2b_person_id", b2bOutEmployee.BasePerson.ID);

                // Basic details, employment detail and payee information each leave out their
                // state and comment when that section is in STATE_TRAINING.
                if (b2bOutEmployee.BasicDetails.State != B2BEntityStateEnum.STATE_TRAINING)//Don't save for training data
                {
                    DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_basic_details_state", (int)b2bOutEmployee.BasicDetails.ExportState);
                    DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_basic_details_comment", b2bOutEmployee.BasicDetails.Comment);
                }

                if (b2bOutEmployee.EmploymentDetail.State != B2BEntityStateEnum.STATE_TRAINING)
                {
                    DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_employment_detail_state", (int)b2bOutEmployee.EmploymentDetail.ExportState);
                    DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_employment_detail_comment", b2bOutEmployee.EmploymentDetail.Comment);
                }

                if (b2bOutEmployee.PayeeInformation.State != B2BEntityStateEnum.STATE_TRAINING)
                {
                    DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_payee_information_state", (int)b2bOutEmployee.PayeeInformation.ExportState);
                    DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_payee_information_comment", b2bOutEmployee.PayeeInformation.Comment);
                }               

                // Change-monitoring XML is built for contracts and each contract sub-collection,
                // then for previous names, telephones, addresses, absences and qualifications.
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_contract_xml", getMonitorChangesB2BContractsSaveXML());
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_contract_scale_xml", getMonitorChangesB2BContractScalesSaveXML());
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_contract_allowance_xml", getMonitorChangesB2BContractAllowanceSaveXML());
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_contract_role_xml", getMonitorChangesB2BContractRolesSaveXML());
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_contract_suspension_xml", getMonitorChangesB2BContractSuspensionSaveXML());

                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_previous_name_xml", getMonitorChangesPreviousNamesSaveXML());
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_telephone_xml", getMonitorChangesTelephonesSaveXML());
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_address_xml", getMonitorChangesAddresssSaveXML());
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_absence_xml", getMonitorChangesB2BAbsencesSaveXML());
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_qualification_xml", getMonitorChangesB2BQualificationsSaveXML());

                //Copy to Payroll (from employee card/bank, tiers)
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_base_person_copy_from_emp", b2bOutEmployee.BasePerson.CopyProcessingDataFromEmp);

                // Single-record sections send only a copy flag. Collections send a copy flag
                // together with an XML list of the IDs or external IDs to copy.
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_absence_copy_from_emp", b2bOutEmployee.Absences.CopyProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_absence_external_ids_copy_xml", b2bOutEmployee.Absences.GetCopyAbsenceExternalIDsXML());

                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_qualification_copy_from_emp", b2bOutEmployee.Qualifications.CopyProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_qualification_external_ids_copy_xml", b2bOutEmployee.Qualifications.GetCopyQualificationExternalIDsXML());

                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_basic_details_copy_from_emp", b2bOutEmployee.BasicDetails.CopyProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_employment_detail_copy_from_emp", b2bOutEmployee.EmploymentDetail.CopyProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_payee_information_copy_from_emp", b2bOutEmployee.PayeeInformation.CopyProcessingDataFromEmp);

                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_address_copy_from_emp", b2bOutEmployee.Addresss.CopyProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_address_ids_copy_xml", b2bOutEmployee.Addresss.GetCopyAddressIDsXML());

                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_telephone_copy_from_emp", b2bOutEmployee.Telephones.CopyProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_telephone_ids_copy_xml", b2bOutEmployee.Telephones.GetCopyTelephoneIDsXML());

                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_previous_name_copy_from_emp", b2bOutEmployee.PreviousNames.CopyProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_previous_name_ids_copy_xml", b2bOutEmployee.PreviousNames.GetCopyPreviousNameIDsXML());

                // Contracts carry one flag and ID-list pair for the contracts themselves, and
                // another pair for each of scales, allowances, roles and suspensions.
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_contract_copy_from_emp", b2bOutEmployee.Contracts.CopyProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_contract_external_ids_copy_xml", b2bOutEmployee.Contracts.GetCopyContractExternalIDsXML());
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_contract_scale_copy_from_emp", b2bOutEmployee.Contracts.CopyScaleProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_contract_scale_external_ids_copy_xml", b2bOutEmployee.Contracts.GetCopyContractScaleExternalIDsXML());
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_contract_allowance_copy_from_emp", b2bOutEmployee.Contracts.CopyAllowanceProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_contract_allowance_external_ids_copy_xml", b2bOutEmployee.Contracts.GetCopyContractAllowanceExternalIDsXML());                
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_contract_role_copy_from_emp", b2bOutEmployee.Contracts.CopyRoleProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_contract_role_external_ids_copy_xml", b2bOutEmployee.Contracts.GetCopyContractRoleExternalIDsXML());
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_contract_suspension_copy_from_emp", b2bOutEmployee.Contracts.CopySuspensionProcessingDataFromEmp);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@b2b_contract_suspension_external_ids_copy_xml", b2bOutEmployee.Contracts.GetCopyContractSuspensionIDsXML());
            }
            //End B2B Export

            DatabaseCommandCreator.addCommandParameter(dbCommand, "@tiers_xml", getXMLForTier());
            // Tiers and history XML are sent whatever the B2B setting is.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@historyXML", this.getHistorySaveXML());

            // swac special
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@marital_status_id", employee.MaritalStatusAttribute);
            // Marital status and the building society roll number are always sent. Only the
            // parameters inside the Wales block below depend on the locale.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@building_society_roll_number", employee.BuildingSocietyRollNumberAttribute);
            // The standard type's ID is sent only when the user may update its information domain
            // and a value is set. A permitted but null value, or no permission, sends the
            // attribute object unchanged.
            if (Cache.InformationDomains.AnyUpdatePermitted(employee.StandardTypeAttribute.InformationDomain) && employee.StandardTypeAttribute.Value != null)
            {
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@standard_type_id", employee.StandardTypeAttribute.Value.ID);
            }
            else
            {
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@standard_type_id", employee.StandardTypeAttribute);
            }
            // NQT status is passed as the attribute object, unlike the neighbouring flags that are
            // converted to 1 or 0.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@qt_status", employee.QTStatusAttribute.Value ? 1 : 0);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@qtls_status", employee.QTLSStatusAttribute.Value ? 1 : 0);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@eyt_status", employee.EYTStatusAttribute.Value ? 1 : 0);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@nqt_status", employee.NQTStatusAttribute);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@npqh_status", employee.NPQHStatusAttribute.Value ? 1 : 0);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@npqh_date", employee.NPQHDateAttribute);

            //Only store special data in Wales LA
            if (SystemConfigurationCache.LocaleCode.ToUpper() == "WALES" && !SystemConfigurationCache.IsIndependentSchool)
            {
                // The Wales data sent here is the SWAC roles XML, the Welsh ability and teaching
                // values, the QTS date, the SWAC status and the third-party-staff flag (as 1 or
                // 0).
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@SwacRolesXML", getSwacRolesSaveXML());
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@welsh_ability_id_swac", employee.WalesAbilityForSWACAttribute);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@teach_welsh_id_swac", employee.TeachWalesForSWACAttribute);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@qt_status_date", employee.QTSDateAttribute);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@swac_status_id", employee.SwacStatusAttribute);
                DatabaseCommandCreator.addCommandParameter(dbCommand, "@third_party_staff", employee.ThirdPartyStaffAttribute.Value ? 1 : 0);
            }
            // end swac special

            try
            {                
                // The stored procedure runs inside one transaction and is committed before the
                // returned tables are read, so a failure while reloading the entities below does
                // not undo the save; any database exception thrown by the call leaves the
                // transaction uncommitted and inserted false.
                using (DatabaseTransaction trn = new DatabaseTransaction())
                {
                    DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(dbCommand, false);
                    trn.Commit();
                    // When the first returned table is empty, the in-memory employee is kept as it
                    // was. Its change flags are still cleared and the insert is still reported as
                    // successful.
                    if (dataSet.Tables[0].Rows.Count > 0)
                    {
                        // The process's employee is replaced by a new object built from the
                        // returned tables, so later calls work on what the procedure returned and
                        // not on the values that were sent.
                        employee = new Employee();
                        employee.Populate(dataSet.Tables);
                        // The SPM data is loaded from the same data set right after the employee
                        // is populated.
                        loadSPMData(dataSet);

                        //Start B2B Export
                        //Outgoing
                        b2bOutEmployee = new B2BEmployee(false);
                        b2bOutEmployee.TableEmployee = TABLES_COUNT;
                        b2bOutEmployee.IsExportSuspense = true;
                        b2bOutEmployee.Populate(dataSet.Tables);
                        //Incoming
                        b2bInEmployee = new B2BEmployee(true);
                        b2bInEmployee.IsExportSuspense = true;
                        b2bInEmployee.TableEmployee = TABLES_COUNT;
                        b2bInEmployee.Populate(dataSet.Tables);
                        //End B2B Export
                        setFlagIsOriginContractsActive();
                        initiateTelephoneMatching();
                    }
                    // This clears the change flags on whichever employee object is current: the
                    // reloaded one, or the original when no rows came back.
                    employee.ClearChangeFlag();
                    inserted = true;
                }
            }
            catch (DatabaseExceptionContractUpdate exceptionContractUpdate)
            {
                // Each catch shows the exception's text as an error status and falls through to
                // return false; the last catch uses Message instead of ErrorMessage. Exception
                // types not listed here propagate to the caller.
                Cache.StatusMessage(exceptionContractUpdate.ErrorMessage, UserMessageEventEnum.Error);
            }
            catch (DatabaseExceptionConcurrenceUpdate exceptionConcurrenceUpdate)
            {
                Cache.StatusMessage(exceptionConcurrenceUpdate.ErrorMessage, UserMessageEventEnum.Error);
            }
            catch (DatabaseSuspenseUpdateException exceptionSuspenseUpdate)
            {
                Cache.StatusMessage(exceptionSuspenseUpdate.ErrorMessage, UserMessageEventEnum.Error);
            }
            catch (DatabaseExceptionDeleteTrainingCourse exceptionDeleteTrainingCourse)
            {
                Cache.StatusMessage(exceptionDeleteTrainingCourse.ErrorMessage, UserMessageEventEnum.Error);
            }
            catch (SYMETRO.Processes.DinnerMoney.DatabaseExceptionDeleteEverUsed exceptionDeleteEverUsed)
            {
                Cache.StatusMessage(exceptionDeleteEverUsed.Message, UserMessageEventEnum.Error);
            }
            // Returns true only after the commit and any reload have completed; every caught
            // failure and a failed creation check give false.
            return inserted;
        }
    }
}
