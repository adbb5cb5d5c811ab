/*
 * Date-range and membership helpers for the student edit process, plus medical practice and meal
 * pattern maintenance. The effective date held here reaches the student through EffectiveDate and
 * sets the start of each membership through GetAppropriateStartDate. Registration, year and NC
 * year groups end with the academic year or the leaving date. House, attendance mode, boarding,
 * site and cultural memberships run open-ended unless a leaving date exists. Meal patterns go
 * through the collection's consequential-change handling before each edit and are re-sorted after
 * adds and updates.
 */
using System;
using System.Xml;
using SYMETRO.Entities;
using MealPattern = SYMETRO.Entities.DinnerMoney.StudentMealPattern;
using StatusEnum = SYMETRO.Entities.DinnerMoney.StatusEnum;
using AbstractUsableDateRange = SYMETRO.Entities.DinnerMoney.AbstractUsableDateRange;

namespace SYMETRO.Processes
{
	public partial class EditStudentBase
	{
		/// <summary>
		/// Setting the date also pushes it into the student when one is loaded, keeping both in
		/// step; code that writes effectiveDate directly, as UpdateHistoricalDoa does, skips that
		/// push.
		/// </summary>
		protected DateTime EffectiveDate
		{
			get { return effectiveDate; }
			set 
			{
				effectiveDate = value;
				if (student != null)
				{
					student.EffectiveDate = effectiveDate;
				}
			}
		}

		public DateTimeAttribute GetAppropriateStartDate()
		{
			// Starts at the effective date and moves forward to the admission date when that is
			// later. Example: with an effective date in January and admission in March, the start
			// is in March; an earlier admission leaves January.
			DateTimeAttribute t_start = new DateTimeAttribute();
			t_start.Value = effectiveDate;
			if (!student.DateOfAdmissionAttribute.IsNull && student.DateOfAdmission > t_start.Value)
			{
				t_start.Value = student.DateOfAdmission;
			}
			return t_start;
		}

		private bool canCalcNcYear
		{
			// The NC year may be calculated only when neither that field nor the whole process is
			// read-only.
			get { return !Student.NationalCurriculumYearAttribute.ReadOnly && !ReadOnly; }
		}

		public bool NeedCalcNcYear()
		{
			// Derives the NC year from the year group only when the student has no NC year
			// membership, exactly one year group and a set year group. The year group active on
			// the effective date must exist and have a start date that was previously null. When
			// the lookup succeeds, the NC year is set, its membership is recorded through
			// SetNCYearGroup, and true is returned.
			bool calced = false;

			// Check if the student has YearGroup but has not date mapped to NCYear and 
			// user has rights to update the NCYear field.
			if (canCalcNcYear && Student.RegDetails.NCYears.Count==0 &&
				Student.RegDetails.YearGroups.Count==1 && !Student.YearGroupAttribute.IsNull)
			{
				StudentMembership currentYearGroup = Student.RegDetails.YearGroups[effectiveDate];
				// only calc if the NCYear date is null
				if (currentYearGroup != null && currentYearGroup.StartDateAttribute.PreviousIsNull)
                {
                    NCYearMappings t_conversions = SYMETRO.Entities.StudentCache.GetNCYearMappings;
					// The year group's base group ID is mapped to an NC year ID, which is then
					// looked up in the group cache; when no NC year is found, the student is left
					// unchanged and false is returned.
					int t_ncyearId = t_conversions.GetNCYear(Student.YearGroup.BaseGroupID);
					NationalCurriculumYear ncYear = 
						(NationalCurriculumYear)SYMETRO.Entities.GroupCache.NationalCurriculumYears.ItemByID(t_ncyearId);
					if (ncYear != null)
					{
						Student.NationalCurriculumYearAttribute.Value = ncYear;
						SetNCYearGroup();
						calced = true;
					}
				}
			}
			return calced;
		}

		public virtual void ResetMembership()
		{
		}

		public DateTimeAttribute GetAppropriateEndDate(DateTime startDate)
		{
			DateTimeAttribute endDate = new DateTimeAttribute();
			DateTime t_end;
			// The end is the end date of the academic year containing startDate, pulled back to
			// 23:59 on the leaving date when that is earlier. Example: a year ending in July and a
			// leaving date in May give an end of May at 23:59.
			ExclusionEvent schoolYear = SYMETRO.Entities.StudentCache.AcademicYears.GetEventOnDate(startDate,startDate);
			if (schoolYear != null)
			{
				endDate.Value = schoolYear.EndDate;
			}

			if (!student.DateOfLeavingAttribute.IsNull)
			{
				t_end = student.DateOfLeaving.Date.AddHours(23).AddMinutes(59);
				if (t_end < endDate.Value)
				{
					// only use the date of leaving if it is earlier than the academic year
					endDate.Value = t_end;
				}
			}
			return endDate;
		}

		public DateTimeAttribute GetNullEndDate()
		{
			// Returns an attribute left unset unless there is a leaving date, in which case it
			// holds 23:59 on that day; memberships not bounded by the academic year use it.
			DateTimeAttribute endDate = new DateTimeAttribute();
			if (!student.DateOfLeavingAttribute.IsNull)
			{
				endDate.Value = student.DateOfLeaving.Date.AddHours(23).AddMinutes(59);
			}
			return endDate;
		}

		
		/// <summary>
		/// Reg, year and NC year groups all take the same start and end with the academic year that
		/// contains that start.
		/// </summary>
		public void SetRegGroup()
		{
			DateTimeAttribute dtStart = GetAppropriateStartDate();
			student.SetRegGroup(dtStart,GetAppropriateEndDate(dtStart.Value));
		}

		public void SetYearGroup()
		{
			DateTimeAttribute dtStart = GetAppropriateStartDate();
			student.SetYearGroup(dtStart, GetAppropriateEndDate(dtStart.Value));
		}

		public void SetNCYearGroup()
		{
			DateTimeAttribute dtStart = GetAppropriateStartDate();
			student.SetNCYearGroup(dtStart,GetAppropriateEndDate(dtStart.Value));
		}

		public void SetHouseGroup()
		{
			// House, attendance mode, boarding and another-site memberships take open-ended ends
			// from GetNullEndDate.
			student.SetHouseGroup(GetAppropriateStartDate(),GetNullEndDate());
		}

		public void SetAttModeGroup()
		{
			student.SetAttModeGroup(GetAppropriateStartDate(),GetNullEndDate());
		}

		public void SetBoarderGroup()
		{
			student.SetBoarderGroup(GetAppropriateStartDate(),GetNullEndDate());
		}

		public void SetEducatedInAnotherSite()
		{
			student.SetEducatedInAnotherSite(GetAppropriateStartDate(),GetNullEndDate());
		}

		public virtual void UpdateHistoricalDoa()
		{
			// Unless education history is being viewed, the student's effective date is copied
			// back into the field directly, bypassing the EffectiveDate setter.
			student.UpdateHistoricalDoa();
			if (!student.ViewingEducationHistory)
			{
				effectiveDate = student.EffectiveDate;
			}
		}
		public virtual void UpdateHistoricalDol()
		{
			student.UpdateHistoricalDol();
		}

		public virtual bool WarnDOAChange()
		{
			// Returns false here; being virtual, a derived process may override it.
			return false;
		}

		public virtual string DOAChangeMessage()
		{
			return Cache.UserInterfaceLabel("Are you sure you wish to change the Date of Admission");
		}
		
		public void SetEthnicity()
		{
			student.SetEthnicity(GetAppropriateStartDate(),GetNullEndDate());
		}
		public void SetEthnicSource()
		{
			student.SetEthnicSource(GetAppropriateStartDate(),GetNullEndDate());
		}
		public void SetLanguageSource()
		{
			student.SetLanguageSource(GetAppropriateStartDate(),GetNullEndDate());
		}
		public void SetLanguage()
		{
			student.SetLanguage(GetAppropriateStartDate(),GetNullEndDate());
		}
		public void SetReligion()
		{
			student.SetReligion(GetAppropriateStartDate(),GetNullEndDate());
		}
		public void SetMotherTongue()
		{
			student.SetMotherTongue(GetAppropriateStartDate(),GetNullEndDate());
		}
		public void SetEnglishAsAdditionalLanguage()
		{
			student.SetEngAsAditionalLanguage(GetAppropriateStartDate(),GetNullEndDate());
		}

		private string getHistoricalmembershipXML()
		{
			SYMETROXmlDocument t_doc = new SYMETROXmlDocument();
			// Builds a document whose root data element holds the registration membership XML
			// followed by the cultural membership XML, and returns its text.
			XmlElement t_elem = t_doc.CreateElement("data");
			t_doc.AppendChild(t_elem);
			Student.RegDetails.ToXml(t_doc, t_elem);
			Student.CulturalDetails.ToXml(t_doc, t_elem);
			return t_doc.OuterXml;
		}

		
		public void UpdateMedicalPractise(AgencyLinkedStudent exsistingmedicalpractise, AgencyLinkedStudent newmedicalpractise)
		{
			// A Clean practice becomes Modified only when Changed() reports a difference after the
			// copy; both operands of & are evaluated.
			exsistingmedicalpractise.Assign(newmedicalpractise);
			if (exsistingmedicalpractise.Status == AgencyStatus.Clean & exsistingmedicalpractise.Changed())
			{
				exsistingmedicalpractise.Status = AgencyStatus.Modified;
			}
		}

		public void DeleteStudentMedicalPractise(AgencyLinkedStudent studentmedicalpractise)
		{
			// A New practice is removed from the list; any other is kept and marked Destroyed.
			if (studentmedicalpractise.Status == AgencyStatus.New)
			{
				student.MedicalPractises.Remove(studentmedicalpractise);
			}
			else
			{
				studentmedicalpractise.Status = AgencyStatus.Destroyed;
			}
		}

		public void AddStudentMedicalPractise(AgencyLinkedStudent studentmedicalpractise)
		{
			student.MedicalPractises.Add(studentmedicalpractise);
		}

        public MealPattern CreateNewStudentMealPattern()
        {
            MealPattern newMealPattern = new MealPattern();
            
            // TPAT: Start date defaults to the next day after the last end date of the Meal Patterns/Student Dinner Choices
            DateTime? greatestLastUsedDate = student.MealPatterns.GreatestLastUsedDate;
            // The new pattern starts today, or on the day after the latest last-used date among
            // existing patterns when that date is today or later. Example: with patterns used up
            // to Friday and today Wednesday, the start is Saturday; with no patterns, or a date
            // already passed, the start is today.
            newMealPattern.StartDate = (!greatestLastUsedDate.HasValue || greatestLastUsedDate < DateTime.Today) ? 
                DateTime.Today : greatestLastUsedDate.Value.Date.AddDays(1);

            // TPAT: lets find out if there's any meal pattern record on the start date
            AbstractUsableDateRange mealPattern = student.MealPatterns.FindOnDate(newMealPattern.StartDate);
            // If an existing pattern covers that start date, its type-specific settings are
            // copied; otherwise type defaults apply. Change flags are cleared after the copy in
            // the first case but before the defaults in the second.
            if(mealPattern != null)
            {
                newMealPattern.AssignTypeSpecific(mealPattern);
                newMealPattern.ClearChangeFlags();
            }
            else
            {
                newMealPattern.ClearChangeFlags();
                newMealPattern.AssignTypeDefaults();
            }
            //set operation type
            newMealPattern.Status = StatusEnum.New;
            return newMealPattern;
        }

        public void AddStudentMealPattern(MealPattern newMealPattern)
        {
            // parameter guards
            if (newMealPattern == null) { throw new ArgumentNullException("newMealPattern"); }

            string errorString;
            // Consequential changes for the new pattern are worked out in the collection before it
            // is added, and sorting afterwards keeps the collection ordered.
            student.MealPatterns.ConsequentialChangesAddUpdate(
                newMealPattern, MealPattern.ENTITY_NAME, false, out errorString);
            student.MealPatterns.Add(newMealPattern);
            student.MealPatterns.Sort();
        }

        public void UpdateStudentMealPattern(MealPattern existingMealPattern, MealPattern newMealPattern)
        {
            // parameter guards
            if (existingMealPattern == null) { throw new ArgumentNullException("existingMealPattern"); }
            if (newMealPattern == null) { throw new ArgumentNullException("newMealPattern"); }

            string errorString;
            // Consequential changes are computed from the new values before they are copied onto
            // the existing pattern. The collection is re-sorted, and an Unchanged pattern then
            // becomes Updated.
            student.MealPatterns.ConsequentialChangesAddUpdate(
                newMealPattern, MealPattern.ENTITY_NAME, false, out errorString);

            existingMealPattern.Assign(newMealPattern);
            student.MealPatterns.Sort();
            if(existingMealPattern.Status == StatusEnum.Unchanged)
            {
                existingMealPattern.Status = StatusEnum.Updated;
            }
        }

        public void DeleteStudentMealPattern(MealPattern existingMealPattern)
        {
            // parameter guards
            if (existingMealPattern == null) { throw new ArgumentNullException("existingMealPattern"); }

            // TPAT - MealPattern - start 
            // End date should not exceed the date of leaving or greater than or equal to than the date of admission
            // for student.

            if (!student.DateOfLeavingAttribute.IsNull &&
                (existingMealPattern.StartDateAttribute.IsNull || existingMealPattern.StartDate > student.DateOfLeaving) ||
                 !student.DateOfAdmissionAttribute.IsNull &&
                 (existingMealPattern.StartDateAttribute.IsNull || existingMealPattern.StartDate < student.DateOfAdmission))
            {
                // && binds tighter than ||, so the start date is locked in two cases: there is a
                // leaving date and the start is null or after it, or there is an admission date
                // and the start is null or before it.
                existingMealPattern.StartDateAttribute.ReadOnly = true;
            }

            if (!student.DateOfLeavingAttribute.IsNull &&
                (existingMealPattern.EndDateAttribute.IsNull || existingMealPattern.EndDate > student.DateOfLeaving) ||
                !student.DateOfAdmissionAttribute.IsNull &&
                (existingMealPattern.EndDateAttribute.IsNull || existingMealPattern.EndDate < student.DateOfAdmission))

            {
                // The end date is locked by the same rule, applied to EndDate.
                existingMealPattern.EndDateAttribute.ReadOnly = true;
            }

            // TPAT - MealPattern - end

            student.MealPatterns.ConsequentialChangesDelete(existingMealPattern, MealPattern.ENTITY_NAME);
            // Consequential changes run before the pattern leaves the collection; a New pattern is
            // removed and any other is marked Deleted.
            if (existingMealPattern.Status == StatusEnum.New)
            {
                student.MealPatterns.Remove(existingMealPattern);
            }
            else
            {
                existingMealPattern.Status = StatusEnum.Deleted;
            }
        }
	}
}
