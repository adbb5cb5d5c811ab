/*
 * Edit operations for a student's dependent records (school histories, nationalities, medical
 * conditions and events, contacts and siblings), plus leaver read-only rules, re-admission,
 * national curriculum year validation and medical document loading, all working on the shared
 * student field. Child records share a status lifecycle. Factory methods create them as New and
 * Add methods put them into the student's collections. Update methods copy values onto the
 * instance already held and move a clean record to a modified state, while Delete methods remove
 * New records outright and only flag the others. Date helpers such as GetNullEndDate and
 * EffectiveDate live in the other parts of this class, so student must be set before most of these
 * methods are called.
 */
using SYMETRO.Entities;
using System;
using SYMETRO.Processes;
using SYMETRO.Entities.DinnerMoney;
using Cache = SYMETRO.Entities.Cache;
using System.Data;
namespace SYMETRO.Processes
{
	public partial class EditStudentBase
	{
		/// <summary>
		/// update the details of the information passed from the existing student school history
		/// </summary>
		/// <param name="existingSchoolHistory"></param>
		/// <parm name="newSchoolHistory"></param>
		public void UpdateStudentSchoolHistory(StudentSchoolHistory existingSchoolHistory, StudentSchoolHistory newSchoolHistory)
		{
			// Values are copied onto the instance already held in the student's collection, so
			// callers keep the same object reference, and the status check below runs only after
			// this copy.
			existingSchoolHistory.Assign(newSchoolHistory);
			// Only a Clean record is promoted to Modified, and only when Changed() reports a
			// difference after the copy; New or already Modified records keep their status. The
			// single & evaluates both sides, so Changed() is called even when the status is not
			// Clean.
			if (existingSchoolHistory.Status == SchoolHistoryStatus.Clean 
				& existingSchoolHistory.Changed())
			{
				existingSchoolHistory.Status = SchoolHistoryStatus.Modified;
			}
		}

		/// <summary>
		/// update the details of the information passed from the existing student Nationality
		/// </summary>
		/// <param name="exsistingnationality"></param>
		/// <parm name="newnationality"></param>
		public void UpdateStudentNationality(StudentNationality existingNationality,
			StudentNationality newNationality)
		{
			// Same copy-then-mark rule as the school history update: a Clean nationality becomes
			// Modified only when Changed() reports a difference after Assign.
			existingNationality.Assign(newNationality);
			if (existingNationality.Status == NationalityStatus.Clean	& existingNationality.Changed())
			{
				existingNationality.Status = NationalityStatus.Modified;
			}
		}

		/// <summary>
		/// update the details of the information passed from the existing student medical Condition
		/// </summary>
		/// <param name="exsistingmedicalcondition"></param>
		/// <parm name="newmedicalcondition"></param>
		public void UpdateMedicalCondition(StudentMedicalCondition exsistingmedicalcondition, StudentMedicalCondition newmedicalcondition)
		{
			// A Clean condition becomes Modified only when Changed() is true after the copy; other
			// statuses are left as they are.
			exsistingmedicalcondition.Assign(newmedicalcondition);
			if (exsistingmedicalcondition.Status == MedicalConditionStatus.Clean
				& exsistingmedicalcondition.Changed())
			{
				exsistingmedicalcondition.Status = MedicalConditionStatus.Modified;
			}
		}

		/// <summary>
		/// update the details of the information passed from the existing student medical event
		/// </summary>
		/// <param name="exsistingmedicalevent"></param>
		/// <parm name="newmedicalevent"></param>
		public void UpdateMedicalEvent(StudentMedicalEvent exsistingmedicalevent, StudentMedicalEvent newmedicalevent)
		{
			// Same rule for medical events: Clean moves to Modified only when the copy changed
			// something.
			exsistingmedicalevent.Assign(newmedicalevent);
			if (exsistingmedicalevent.Status == MedicalEventStatus.Clean
				& exsistingmedicalevent.Changed())
			{
				exsistingmedicalevent.Status = MedicalEventStatus.Modified;
			}
		}

		public void DeleteStudentMedicalCondition(StudentMedicalCondition studentmedicalcondition)
		{
			// A condition still marked New is dropped from the collection entirely; any other
			// status is kept in the collection and marked Destroyed.
			if (studentmedicalcondition.Status == MedicalConditionStatus.New)
			{
				student.MedicalConditions.Remove(studentmedicalcondition);
			}
			else
			{
				studentmedicalcondition.Status = MedicalConditionStatus.Destroyed;
			}
		}

		public void DeleteStudentMedicalEventType(StudentMedicalEvent studentmedicalevent)
		{
			// Events follow the same rule: New ones are removed outright, all others stay and are
			// marked Destroyed.
			if (studentmedicalevent.Status == MedicalEventStatus.New)
			{
				student.MedicalEvents.Remove(studentmedicalevent);
			}
			else
			{
				studentmedicalevent.Status = MedicalEventStatus.Destroyed;
			}
		}

		/// <summary>
		/// The condition is added as supplied, with whatever status the caller gave it.
		/// </summary>
		public void AddStudentMedicalCondition(StudentMedicalCondition studentmedicalcondition)
		{
			student.MedicalConditions.Add(studentmedicalcondition);
		}

		public void AddStudentMedicalEventType(StudentMedicalEvent studentmedicalevent)
		{
			student.MedicalEvents.Add(studentmedicalevent);
		}

		/// <summary>
		/// Builds a contact tied to the current student's PersonID, with correspondence and pupil
		/// report switched off and status New. It is not added to the student; the caller passes it
		/// to AddStudentContact once it is filled in.
		/// </summary>
		public StudentContact GetNewStudentContact()
		{
			StudentContact t_contact = new StudentContact(student.PersonID);
			t_contact.Correspondence = false;
			t_contact.PupilReport = false;
			t_contact.Status = StudentContactStatus.New;
			return t_contact;
		}

		/// <summary>
		/// The sibling is tied to the student's PersonID and marked New, but stays outside the
		/// Siblings collection until AddSibling is called.
		/// </summary>
		public Sibling GetNewStudentSibling()
		{
			Sibling t_sibling = new Sibling(student.PersonID);
			t_sibling.Status = SiblingStatus.New;
			return t_sibling;
		}
		
		public void AddStudentContact(StudentContact contact)
		{
			student.StudentContacts.Add(contact);
		}
		public void AddSibling(Sibling sibling)
		{
			student.Siblings.Add(sibling);
		}
		/// <summary>
		/// Unlike the medical updates, a Clean contact becomes Modified after every call, whether
		/// or not Assign changed any value.
		/// </summary>
		public void UpdateStudentContact(StudentContact existingContact, StudentContact newContact)
		{
			existingContact.Assign(newContact);
			if (existingContact.Status == StudentContactStatus.Clean) 
			{
				existingContact.Status = StudentContactStatus.Modified;
			}
		}
		/// <summary>
		/// Siblings use their own status names: Unchanged moves to Updated, and any other status is
		/// left alone.
		/// </summary>
		public void UpdateSibling(Sibling existingSibling, Sibling newSibling)
		{
			existingSibling.Assign(newSibling);
			if (existingSibling.Status == SiblingStatus.Unchanged) 
			{
				existingSibling.Status = SiblingStatus.Updated;
			}
		}
		public void DeleteStudentContact(StudentContact contact)
		{
			if (contact.Status == StudentContactStatus.New)
			{
				student.StudentContacts.Remove(contact);
			}
			else
			{
				contact.Status = StudentContactStatus.Destroyed;
			}
		}
		/// <summary>
		/// A New sibling is removed from the collection; any other is kept and marked Deleted
		/// rather than Destroyed.
		/// </summary>
		public void DeleteSibling(Sibling sibling)
		{
			if (sibling.Status == SiblingStatus.New)
			{
				student.Siblings.Remove(sibling);
			}
			else
			{
				sibling.Status = SiblingStatus.Deleted;
			}
		}
		/// <summary>
		/// Copies only the fields that are not null on the source person, so a partly filled person
		/// leaves the other student fields untouched. The surname also becomes the legal surname,
		/// and the forename also becomes the chosen name.
		/// </summary>
		public virtual void AssignPersonDetails(Person person)
		{
			if (!person.SurnameAttribute.IsNull)
			{
				student.Surname = person.Surname;
				student.LegalSurname = person.Surname;
			}
			if (!person.ForenameAttribute.IsNull)
			{
				student.Forename = person.Forename;
				student.ChosenName = person.Forename;
			}
			if (!person.DateOfBirthAttribute.IsNull)
			{
				// force this as it will not normally be assigned if changed
				student.DateOfBirth = person.DateOfBirth;
			}
			if (!person.GenderAttribute.IsNull)
			{
				student.Gender = person.Gender;
			}
		}

		/// <summary>
		/// Does nothing without a student or for a partnership guest. Any leaver, and any future
		/// student with more than one school history, gets SetValuesForLeaver at the current
		/// EffectiveDate. Only leavers then have their enrolment, cultural and admission attributes
		/// made read-only. A re-admitted student who is neither leaver nor future passes the outer
		/// check but changes nothing here.
		/// </summary>
		protected virtual void setReadOnlyFields()
		{
			if (student == null) return;
			// formerly a partnership guest was a student so we had to process this differently
			// now we can remove these restrictions.
			if (!student.IsPartnershipGuest)
			{
				if (student.IsLeaver || student.IsFuture || student.isReAdmitted)
				{
					// Example: a future student with a single school history skips
					// SetValuesForLeaver, while one with two histories goes through it.
					if (student.IsLeaver || (student.IsFuture && student.SchoolHistories.Value.Count>1))
					{
						student.SetValuesForLeaver(EffectiveDate);
					}
					if (student.IsLeaver)
					{
						student.RegGroupAttribute.ReadOnly = true;
						student.YearGroupAttribute.ReadOnly = true;
						student.HouseAttribute.ReadOnly = true;
						student.NationalCurriculumYearAttribute.ReadOnly = true;
						student.DRAVITECEnrolmentStatusAttribute.ReadOnly = true;
						student.DateOfAdmissionAttribute.ReadOnly = true;
						student.BoarderAttribute.ReadOnly = true;
						student.EducatedInAnotherSiteFlagAttribute.ReadOnly=true;
						student.EthnicityAttribute.ReadOnly = true;
						student.EthnicDatasourceAttribute.ReadOnly = true;
						student.LanguageSourceAttribute.ReadOnly = true;
						student.ReligionAttribute.ReadOnly = true;
						student.HomeLanguageAttribute.ReadOnly = true;
						student.DRAVITECEalAttribute.ReadOnly = true;
						student.DRAVITECMotherTongueAttribute.ReadOnly = true;
						student.AttendanceModeAttribute.ReadOnly = true;
						student.PubFundAttribute.ReadOnly = true;
						// Reached only by a student who is both leaver and future; such a student
						// also has the leaving and destination fields locked.
						if (student.IsFuture)
						{
							student.DateOfLeavingAttribute.ReadOnly = true;
							student.DestinationAttribute.ReadOnly = true;
							student.DestinationTextAttribute.ReadOnly = true;
							student.StudentTakingGapYearAttribute.ReadOnly = true;
							student.DestinationExpectedStartDateAttribute.ReadOnly = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// This will be called on while Re-admitting a student
		/// </summary>
		public virtual void ReAdmit()
		{
			// The current history is updated first. Every history flagged T is then set to F, and
			// only after that is a fresh history for this school added as the current one.
			student.UpdateCurrentSchoolHistory();
			
			// Updating the old school history
			foreach (StudentSchoolHistory t_history in student.SchoolHistories.Value)
			{
				if (t_history.Current == "T")
				{
					t_history.Current = "F";
				}
			}
			// Create a new school history for the re admission
			StudentSchoolHistory t_new_history = new StudentSchoolHistory(student.ID);
			
			t_new_history.Current = "T";
			
			t_new_history.School.ID = Cache.CurrentSchool.SchoolId;
			t_new_history.School.Name = Cache.CurrentSchool.SchoolName;
			// The new history and the student both take the admission number from GetLastAdNo, and
			// the new admission date is the present moment, time of day included.
			t_new_history.AdmissionNumber = student.GetLastAdNo;
			
			t_new_history.DOA = DateTime.Now;
			
			// Roll mode defaults to the first entry of the current enrolment statuses; the as cast
			// yields null if that entry is not a DRAVITECEnrolmentStatus.
			t_new_history.RollMode = SYMETRO.Entities.LookupCache.GetCurrentEnrolmentStatuses().Item(0) as DRAVITECEnrolmentStatus;
			t_new_history.Status = SchoolHistoryStatus.New;
			student.SchoolHistories.Add(t_new_history);
			student.AdmissionNumber = student.GetLastAdNo;
			// Clear the readmitted students destination related information
			// as they likely ceased education at their previous school for a reason.
			student.DestinationTextAttribute.Value = String.Empty;
			// Each cleared field gets both a blank value and IsNull set, so it reads as unset
			// rather than as an empty string, null object or DateTime.MinValue.
			student.DestinationTextAttribute.IsNull = true;
			student.DestinationAttribute.Value = null;
			student.DestinationAttribute.IsNull = true;
			// Grounds for removal defaults to blank for readmitted students also
			student.GroundsForRemovalAttribute.Value = null;
			student.GroundsForRemovalAttribute.IsNull = true;
			//clear leaver details
			student.DateOfLeavingAttribute.Value = DateTime.MinValue;
			student.DateOfLeavingAttribute.IsNull = true;
			student.StudentTakingGapYearAttribute.Value = false;
			student.StudentTakingGapYearAttribute.IsNull = true;
			student.DateOfAdmission = DateTime.MinValue;
			student.DateOfAdmissionAttribute.IsNull = true;
			//make fields enabled
			student.RegGroupAttribute.ReadOnly = false;
			// These reverse the locks that setReadOnlyFields puts on leavers, so the re-admitted
			// student's enrolment details can be edited again.
			student.YearGroupAttribute.ReadOnly = false;
			student.HouseAttribute.ReadOnly = false;
			student.NationalCurriculumYearAttribute.ReadOnly = false;
			student.DRAVITECEnrolmentStatusAttribute.ReadOnly = false;
			student.DateOfAdmissionAttribute.ReadOnly = false;
			student.BoarderAttribute.ReadOnly = false;
			student.AttendanceModeAttribute.ReadOnly = false;
			
			// Make the cultural details editable after re-admission
			student.EducatedInAnotherSiteFlagAttribute.ReadOnly = false;
			student.EthnicityAttribute.ReadOnly = false;
			student.EthnicDatasourceAttribute.ReadOnly = false;
			student.LanguageSourceAttribute.ReadOnly = true; 
			student.ReligionAttribute.ReadOnly = false;
			student.HomeLanguageAttribute.ReadOnly = false;
			student.DRAVITECEalAttribute.ReadOnly = false;
			student.DRAVITECMotherTongueAttribute.ReadOnly = false;
			student.DestinationExpectedStartDateAttribute.Value = DateTime.MinValue;
			student.DestinationExpectedStartDateAttribute.IsNull = true;
			//When a student is re-admitted, roll month, attendance mode, boarding man, etc
			//should be visible as present but not set to a previous value.
			restoreCulturalDetails();
			// The flag is set after the cultural details are refilled. ProviderStatus is then
			// copied from the description of the student's enrolment status, so that status must
			// not be null at this point.
			student.isReAdmitted = true;
			student.ProviderStatusAttribute.Value = student.DRAVITECEnrolmentStatus.Description;
			student.SetNullValuesForReadmit();
		}

		/// <summary>
		/// createDatabaseCommandFromAttribute builds the command from this SQL text, and the person
		/// ID and today's date are bound to it below; each returned row supplies a group_type_code
		/// and a base_group_id.
		/// </summary>
		[DatabaseCommandAttribute("exec symetro.sta_pix_student_get_last_cultural_details @person_id, @effective_date")]
		private void restoreCulturalDetails()
		{
			// Today's date is both the query's effective date and the start of every restored
			// membership, which runs open-ended or to the leaving date through GetNullEndDate.
			DateTime effectiveDate = DateTime.Today;
			DateTimeAttribute dtStart = new DateTimeAttribute();
			dtStart.Value = effectiveDate;
			
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.Text;
			
			DatabaseCommandCreator.addCommandParameter(command, "@person_id",Student.PersonID);
			DatabaseCommandCreator.addCommandParameter(command, "@effective_date",effectiveDate);

			DataTable lastCulturalData = Cache.CurrentDatabase.RetrieveDataTable(command);

			foreach (DataRow lastDetails in lastCulturalData.Rows)
			{
				// Both columns are cast directly, so a DBNull in either one throws
				// InvalidCastException.
				string groupTypeCode = (string)lastDetails["group_type_code"];
				int baseGroupId = (int)lastDetails["base_group_id"];

				// Codes are matched ignoring case, and a row whose code matches none of the seven
				// branches is skipped. For each match, the cached group with that ID is set on the
				// attribute and the membership is then recorded from dtStart.
				if (String.Compare("Ethnic",groupTypeCode,true) == 0)
				{
					Student.EthnicityAttribute.Value = SYMETRO.Entities.GroupCache.Ethnicities.ItemByID(baseGroupId);			
					Student.SetEthnicity(dtStart,GetNullEndDate());
				}
				else if (String.Compare("Ethnic Src",groupTypeCode,true) == 0)
				{
					Student.EthnicDatasourceAttribute.Value = SYMETRO.Entities.GroupCache.EthnicDataSources.ItemByID(baseGroupId);										
					Student.SetEthnicSource(dtStart,GetNullEndDate());
				}
				else if (String.Compare("LangSrc",groupTypeCode,true) == 0)
				{
					Student.LanguageSourceAttribute.Value = SYMETRO.Entities.GroupCache.LanguageSources.ItemByID(baseGroupId);															
					Student.SetLanguageSource(dtStart,GetNullEndDate());	
				}
				else if (String.Compare("Religion",groupTypeCode,true) == 0)
				{
					Student.ReligionAttribute.Value = SYMETRO.Entities.GroupCache.Religions.ItemByID(baseGroupId);															
					Student.SetReligion(dtStart,GetNullEndDate());
				}
				else if (String.Compare("Language",groupTypeCode,true) == 0)
				{
					Student.HomeLanguageAttribute.Value = SYMETRO.Entities.GroupCache.Languages.ItemByID(baseGroupId);
					Student.SetLanguage(dtStart,GetNullEndDate());
				}
				else if (String.Compare("DravitecTongue",groupTypeCode,true) == 0)
				{
					Student.DRAVITECMotherTongueAttribute.Value = SYMETRO.Entities.GroupCache.DRAVITECMotherTongues.ItemByID(baseGroupId);
					Student.SetMotherTongue(dtStart,GetNullEndDate());
				}
				else if (String.Compare("DravitecEAL",groupTypeCode,true) == 0)
				{
					Student.DRAVITECEalAttribute.Value = SYMETRO.Entities.GroupCache.DRAVITECEals.ItemByID(baseGroupId);
					Student.SetEngAsAditionalLanguage(dtStart,GetNullEndDate());
				}
			}
		}

		private void AddAllDayAttMode()
		{
			// Makes sure the shared attendance mode cache holds an entry with code X. When it is
			// missing, an in-memory mode with ID 0 is added, taking the group type ID of the
			// cache's first entry, or 0 when the cache is empty.
			AttendanceMode t_mode = SYMETRO.Entities.GroupCache.AttendanceModes.ItemByCode("X") as AttendanceMode;
			if (t_mode == null)
			{
				t_mode = new AttendanceMode();
				t_mode.ID = 0;
				t_mode.Description = "All day";
				t_mode.Code = "X";
				int attModeGroupTypeID = 0;
				if (SYMETRO.Entities.GroupCache.AttendanceModes.Count>0)
				{
					AbstractGroup t_att = SYMETRO.Entities.GroupCache.AttendanceModes.ItemByIndex(0) as AbstractGroup;
					if (t_att != null)
					{
						attModeGroupTypeID = t_att.BaseGroupTypeID;
					}
				}
				t_mode.BaseGroupTypeID = attModeGroupTypeID;
				SYMETRO.Entities.GroupCache.AttendanceModes.Add(t_mode);
			}
		}

		/// <summary>
		/// validates whether the nationalcurriculumyear assigned is valid 
		/// acording to date of admission and date of birth
		/// </summary>
		public bool ValidNCYearAsOnAge()
		{
			// Returns true whenever the check cannot be made: no date of birth, no NC year, no
			// admission date, or no configured NC year start day or month.
			bool t_valid = true;
			int t_intAge = 0;
			int t_intYear = 0;
			int t_intMonth = 0;
			int t_intDay = 0;
			int t_intAdmissionDateYear = 0;

			// Value set to default if both admission dat and date of birth is not set
			if (student.DateOfBirthAttribute.IsNull || 
				student.NationalCurriculumYearAttribute.IsNull ||
				student.DateOfAdmissionAttribute.IsNull)
			{
				return t_valid;
			}

			if (SYMETRO.Entities.StudentCache.NCYearStartDate.CalcDay == 0 || SYMETRO.Entities.StudentCache.NCYearStartDate.CalcMonth == 0)
			{
				return t_valid;
			}
			DateTime nCYearStart;

			// The NC year that contains the admission date starts in the admission year if the
			// admission month is on or after the start month, otherwise in the year before.
			// Example: with a start of 1 September and admission in March of year Y, the NC year
			// began 1 September of Y-1. Only months are compared, so with a start of 15 September
			// an admission on 3 September still uses that same year.
			t_intMonth = student.DateOfAdmission.Month;
			t_intAdmissionDateYear = student.DateOfAdmission.Year;

			if (t_intMonth >= SYMETRO.Entities.StudentCache.NCYearStartDate.CalcMonth)
			{
				t_intYear = t_intAdmissionDateYear;
			}
			else
			{
				t_intYear = t_intAdmissionDateYear - 1;
			}

			nCYearStart = new DateTime(t_intYear, SYMETRO.Entities.StudentCache.NCYearStartDate.CalcMonth, SYMETRO.Entities.StudentCache.NCYearStartDate.CalcDay);
			// Age is measured at that NC year start. Continuing the example, a child born 15
			// October of Y-6 is 4 on 1 September of Y-1.
			t_intAge = getAgeInYearsAsOn(student.DateOfBirth, nCYearStart);

			NationalCurriculumYear t_NcYear = student.NationalCurriculumYear;
			// The expected age for the student's NC year comes from the configured mapping, and a
			// mapped age of -1 lets any age pass.
			int t_mappedAge = SYMETRO.Entities.StudentCache.NCYearAgeMappings.GetAgeForNCYear(t_NcYear);

			// A mapped age of 0 or 2 accepts any child at or under that age. Otherwise the age
			// must equal the mapped age exactly, so with a mapped age of 5 the child aged 4 above
			// fails.
			if (t_intAge <= t_mappedAge)
			{
				if (t_mappedAge == 2 || t_mappedAge == 0)
				{
					return true;
				}
			}

			if ((t_mappedAge != -1) && (t_mappedAge != t_intAge))
			{ 
				return false;
			};

			return t_valid;
		}

		/// <summary>
		/// Returns whole years between the two dates: the year difference drops by one when
		/// dateTo's month and day fall before dateFrom's. Example: from the 15th of month 10 to the
		/// 1st of month 9, the month delta is -1, the negative day delta lowers it to -2, and one
		/// year is subtracted.
		/// </summary>
		private int getAgeInYearsAsOn(DateTime dateFrom, DateTime dateTo)
		{
			int t_ageInYears = (dateTo.Year - dateFrom.Year);
			int t_deltaMonths = dateTo.Month - dateFrom.Month;
			int t_daysDelta = dateTo.Day - dateFrom.Day ;
			if ( t_daysDelta < 0)
			{
				--t_deltaMonths;
			}
			if ( t_deltaMonths < 0)
			{
				--t_ageInYears;
				t_deltaMonths += 12;
			}
			return t_ageInYears;
		}

		protected void setEffectiveDates()
		{
			// Going through the EffectiveDate property hands the same date to the student when one
			// is loaded. endOfAcadYear becomes 23:59 on the last day of the academic year
			// containing that date, or 23:59 one year after it when no academic year covers it.
			EffectiveDate = effectiveDate;
			ExclusionEvent schoolYear = SYMETRO.Entities.StudentCache.AcademicYears.GetEventOnDate(effectiveDate,effectiveDate);
			if (schoolYear != null)
			{
				endOfAcadYear = schoolYear.EndDate.Date.AddHours(23).AddMinutes(59);
			}
			else
			{
				// no academic calendar - hope we can work and proceed as normal!
				endOfAcadYear = effectiveDate.AddYears(1).AddHours(23).AddMinutes(59);
			}
		}

		/// <summary>
		/// Returns true if any previous student name fields have been modified
		/// </summary>
		public bool RecordPreviousName()
		{
			// True when any of legal surname, middle name or forename previously held a non-null,
			// non-empty value and has since changed; a name entered for the first time does not
			// count.
			bool valueExistsAndHasChanged = false;

			valueExistsAndHasChanged = student.LegalSurnameAttribute.PreviousValue != String.Empty
				&& !student.LegalSurnameAttribute.PreviousIsNull
				&& student.LegalSurnameAttribute.Changed();
			
			valueExistsAndHasChanged = valueExistsAndHasChanged 
				|| (student.MiddleNameAttribute.PreviousValue != String.Empty
				&& !student.MiddleNameAttribute.PreviousIsNull
				&& student.MiddleNameAttribute.Changed());
			
			valueExistsAndHasChanged = valueExistsAndHasChanged 
				|| (student.ForenameAttribute.PreviousValue != String.Empty
				&& !student.ForenameAttribute.PreviousIsNull
				&& student.ForenameAttribute.Changed());
			
			return valueExistsAndHasChanged;
		}

		#region MedicalConditionDocuments related methods

		[DatabaseCommandAttribute("symetro.sta_pix_Get_MedicalCondition_LoadDocuments")]
		public void LoadMedicalConditionDocuments(StudentMedicalCondition studentmedicalcondition)
		{
			if (studentmedicalcondition != null)
			{
				// A null condition does nothing, and documents are fetched only when the load
				// level is not PartiallyPopulated; the returned data set is handed to
				// PopulateFurther to fill the entity.
				if (studentmedicalcondition.LoadLevel != EntityLoadLevelEnum.PartiallyPopulated)
				{
					IDbCommand t_cmd = createDatabaseCommandFromAttribute();
					t_cmd.CommandType = CommandType.StoredProcedure;
					DatabaseCommandCreator.addCommandParameter(t_cmd, "@student_id",studentmedicalcondition.PersonId);
					DatabaseCommandCreator.addCommandParameter(t_cmd, "@medical_condition_id",studentmedicalcondition.PerMedicalConditionId);
					DataSet t_ds = Cache.CurrentDatabase.RetrieveDataSet(t_cmd,false);
					studentmedicalcondition.PopulateFurther(t_ds);
				}
			}
		}
		#endregion

		#region MedicalEventDocuments related methods
		[DatabaseCommandAttribute("symetro.sta_pix_Get_MedicalEvent_LoadDocuments")]
		public void LoadMedicalEventDocuments(StudentMedicalEvent studentmedicalevent)
		{
			if (studentmedicalevent != null)
			{
				// Events use the same guard, parameters and PopulateFurther step as conditions,
				// keyed by the medical event ID.
				if (studentmedicalevent.LoadLevel != EntityLoadLevelEnum.PartiallyPopulated)
				{
					IDbCommand t_cmd = createDatabaseCommandFromAttribute();
					t_cmd.CommandType = CommandType.StoredProcedure;
					DatabaseCommandCreator.addCommandParameter(t_cmd, "@student_id",studentmedicalevent.PersonId);
					DatabaseCommandCreator.addCommandParameter(t_cmd, "@medical_event_id",studentmedicalevent.PerMedicalEventId);
					DataSet t_ds = Cache.CurrentDatabase.RetrieveDataSet(t_cmd,false);
					studentmedicalevent.PopulateFurther(t_ds);
				}
			}
		}
		#endregion

		public Documents CollectStudentDocuments()
		{
			// Gathers the documents of the medical notes, every medical condition and every
			// medical event into one new collection; the additional-information documents that
			// uploadDocuments also sends are not included.
			Documents t_documents = new Documents();
			t_documents.AddRange(student.MedicalNotes.Documents);
			foreach (StudentMedicalCondition t_condition in student.MedicalConditions.Value)
			{
				t_documents.AddRange(t_condition.Documents);
			}
			foreach (StudentMedicalEvent t_event in student.MedicalEvents.Value)
			{
				t_documents.AddRange(t_event.Documents);
			}
			return t_documents;
		}
	}
}
