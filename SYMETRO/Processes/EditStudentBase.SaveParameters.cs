/*
 * Fills the parameters of the student save procedure from the edited student and from the
 * process's own effectiveDate and matchingTelephonesProcess. Single values are bound straight from
 * the student's attributes. Each related list is bound as one XML string, built by the list's own
 * save method, by a helper of this class, or from a column list such as SCHOOL_HISTORY_COLUMNS.
 * The caller creates the command and adds the person and user parameters, so this method only adds
 * to a command it is handed.
 */
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	public partial class EditStudentBase
	{
		/// <summary>The columns of getSchoolHistoryXML's rows, in its order.</summary>
		private static readonly string[] SCHOOL_HISTORY_COLUMNS = { "school_history_id", "school_id", "person_id", "doa", "dol", "admission_number", "destination_id", "destination_text", "leaving_reason_id", "roll_mode_id", "taking_gap_year", "destination_institution_id", "status", "dest_expected_start_date", "cml_file_sent", "cmj_file_sent", "grounds_for_removal_id", "ap_admission_reason_id" };

		/// <summary>
		/// Adds the student's record to a save command (the person ID and user are the caller's):
		/// the student's own values, then as XML their memberships, school history, contacts,
		/// siblings, telephones and e-mails (with the other people's telephones that share a changed
		/// number), medical records, nationalities, attendance and nurture unit histories, meal
		/// patterns, user-defined fields and documents.
		/// </summary>
		protected void populateSaveParameters(IDbCommand command)
		{
			// The command text is a procedure name, so every parameter added below binds to the
			// procedure by its name.
			command.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(command, "@surname", student.SurnameAttribute);
			DatabaseCommandCreator.addCommandParameter(command, "@forename", student.ForenameAttribute);
			DatabaseCommandCreator.addCommandParameter(command, "@midname", student.MiddleNameAttribute);
			DatabaseCommandCreator.addCommandParameter(command, "@chosen_forename", student.ChosenNameAttribute);
			DatabaseCommandCreator.addCommandParameter(command, "@legal_surname", student.LegalSurnameAttribute);
			DatabaseCommandCreator.addCommandParameter(command, "@title_id", student.TitleAttribute);
			// Gender is an entity rather than an attribute, so a student with no gender sends null
			// instead of failing on Code.
			DatabaseCommandCreator.addCommandParameter(command, "@gender", student.Gender == null ? null : student.Gender.Code);
			DatabaseCommandCreator.addCommandParameter(command, "@dob", student.DateOfBirthAttribute);
			DatabaseCommandCreator.addCommandParameter(command, "@admission_number", student.AdmissionNumberAttribute);
			DatabaseCommandCreator.addCommandParameter(command, "@pupil_reference", student.PupilReferenceAttribute);
			DatabaseCommandCreator.addCommandParameter(command, "@doa", student.DateOfAdmissionAttribute);
			DatabaseCommandCreator.addCommandParameter(command, "@dol", student.DateOfLeavingAttribute);
			DatabaseCommandCreator.addCommandParameter(command, "@enrolment_status_id", student.DRAVITECEnrolmentStatusAttribute);
			// Flags are turned into the database's text form by SqlBinding.BoolToTF; the first two
			// are read as plain properties, the next two through their attributes' Value.
			DatabaseCommandCreator.addCommandParameter(command, "@birth_cert_seen", SqlBinding.BoolToTF(student.BirthCertSeen));
			DatabaseCommandCreator.addCommandParameter(command, "@mailing_point", SqlBinding.BoolToTF(student.MailingPoint));
			DatabaseCommandCreator.addCommandParameter(command, "@emergency_consent", SqlBinding.BoolToTF(student.EmergencyConsentAttribute.Value));
			DatabaseCommandCreator.addCommandParameter(command, "@pub_fund", SqlBinding.BoolToTF(student.PubFundAttribute.Value));
			DatabaseCommandCreator.addCommandParameter(command, "@medical_notes", student.MedicalNotes.NotesAttribute);
			DatabaseCommandCreator.addCommandParameter(command, "@effective_date", effectiveDate);
			// The photo is only sent when it has changed, so an unchanged image is not sent again.
			if (student.PhotoAttribute.Changed())
			{
				DatabaseCommandCreator.addCommandParameter(command, "@photo", student.PhotoAttribute);
			}

			// The XML lists below are built from the current state of each collection at the
			// moment of the call, so any edits must be finished before this method runs.
			DatabaseCommandCreator.addCommandParameter(command, "@memberships_xml", getHistoricalmembershipXML());
			// The school history rows are written with the columns in SCHOOL_HISTORY_COLUMNS, in
			// that order, so a column added to getSchoolHistoryXML must also be added to that
			// array.
			DatabaseCommandCreator.addCommandParameter(command, "@school_history_xml", getSchoolHistoryXML(student.SchoolHistories).XMLContent(SCHOOL_HISTORY_COLUMNS));
			DatabaseCommandCreator.addCommandParameter(command, "@contacts_xml", student.StudentContacts.GetSaveXMLContent());
			DatabaseCommandCreator.addCommandParameter(command, "@siblings_xml", student.Siblings.GetSaveXMLContent());
			DatabaseCommandCreator.addCommandParameter(command, "@xml", student.Communication.ToXml());
			// Given this process and the student's phones, the telephone process adds the other
			// people's numbers that share a changed number, so one save updates every copy.
			DatabaseCommandCreator.addCommandParameter(command, "@other_telephones_xml", matchingTelephonesProcess.GetOtherPhonesSaveXML(this, student.Communication.Phones));
			DatabaseCommandCreator.addCommandParameter(command, "@medical_conditions_xml", student.MedicalConditions.GetSaveXMLContent(StudentMedicalCondition.SaveXMLColumns));
			DatabaseCommandCreator.addCommandParameter(command, "@medical_events_xml", student.MedicalEvents.GetSaveXMLContent(StudentMedicalEvent.SaveXMLColumns));
			DatabaseCommandCreator.addCommandParameter(command, "@medical_practices_xml", student.MedicalPractises.GetSaveXMLContent(AgencyLinkedStudent.SaveXMLColumns));
			DatabaseCommandCreator.addCommandParameter(command, "@nationalities_xml", student.Nationalities.GetSaveXMLContent(StudentNationality.SaveXMLColumns));
			DatabaseCommandCreator.addCommandParameter(command, "@attendance_history_xml", student.AttendanceHistorys.GetSaveXMLContent(CTFAttendanceHistory.SaveXMLColumns));
			DatabaseCommandCreator.addCommandParameter(command, "@nurture_units_xml", student.NurtureUnits.GetSaveXMLContent(StudentNurtureUnit.SaveXMLColumns));
			DatabaseCommandCreator.addCommandParameter(command, "@meal_patterns_xml", student.MealPatterns.GetMealPatternsSaveXMLContent());
			// Only user-defined values whose attribute reports a change are written, so fields
			// left as loaded (or still empty from Populate) are not saved again.
			DatabaseCommandCreator.addCommandParameter(command, "@udf_values_XML", student.UDFValues.GetValuesSaveXMLContent());
			DatabaseCommandCreator.addCommandParameter(command, "@medical_condition_documents_XML", MedicalConditionDocumentsInXML());
			DatabaseCommandCreator.addCommandParameter(command, "@medical_event_documents_XML", MedicalEventDocumentsInXML());

			// One parameter collects two document lists: the medical notes' documents first, then
			// those of the additional information, so both arrive in the single @documents_XML.
			DatabaseXMLParameter documents = new DatabaseXMLParameter();
			student.MedicalNotes.Documents.GetSaveXMLContent(documents);
			student.AdditionalInformation.GetDocuments().GetSaveXMLContent(documents);
			// The columns come from Document.GetXMLColumnNames, the same columns UploadDocument
			// uses for the fees templates, so both procedures read one shape of document XML.
			DatabaseCommandCreator.addCommandParameter(command, "@documents_XML", documents.XMLContent(Document.GetXMLColumnNames()));
		}
	}
}
