/*
 * Loads, filters, validates and saves funded-hours figures for pupils in one census term and year.
 * LoadTerms fills the term list and CurrentTerm, and must run before GetCensusTerms. LoadStudents
 * and SaveDetails replace the full list and point VisibleStudFundedHours at the same object, and
 * the MakeAllStudentsVisible overloads swap in filtered collections. CheckZeroExists and Valid act
 * on the full list. UpdateFundedHours copies hours from a stored procedure result, keyed by
 * person_id, into the loaded rows. The term list belongs to each instance, not to the class.
 */
namespace SYMETRO.Processes
{
using System;
using System.Data;
using SYMETRO.Entities;

	public sealed class EditStudentUpdateFundedHours : ProcessBase 
	{
        private StudentFundedHours m_StudFundedHours = new StudentFundedHours();
        /// <summary>
        /// Public field that the filters replace; VisibleStudFundedHoursAttribute returns whatever
        /// object it holds at the time.
        /// </summary>
        public StudentFundedHours VisibleStudFundedHours = new StudentFundedHours();
        private StudentCensusTerms m_StudentCensusTerms;
        private string currentTerm;
        /// <summary>
        /// Bound from the is_previous_term_data_present column of a result row.
        /// </summary>
        private BoolAttribute m_IsPreviousTermDataPresentFlag = new BoolAttribute(InformationDomainEnum.VeryLong);

		private const string LOAD_FUNDEDHOURS_DETAILS = "symetro.census_pix_EditStudentFundedHours_LoadDetails";
        private const string LOAD_FUNDEDHOURS_LOOKUP_VALUES = "symetro.census_pix_PopulateCensusLookups";
        private const string SAVE_FUNDEDHOURS_DETAILS = "symetro.census_pix_EditStudentFundedHours_SaveDetails";
        private const string MSG_SAVE_FAILED = "Funded Hours Details not saved.";
		private const string COLUMN_FUNDED_HOURS = "funded_hours";
	    private const string UPDATE_FUNDEDHOURS_DETAILS = "symetro.census_pix_EditStudentFundedHours_UpdateDetails";
        private const int TABLE_FUNDEDHOURS = 0;
        /// <summary>
        /// LoadStudents reads the flag from this table for every term except "SPR", and SaveDetails
        /// always reads it from here.
        /// </summary>
        private const int TABLE_PREVIOUS_TERM_DATA_PRESENT_FLAG = 1;

		
		#region Properties
        public StudentFundedHours StudFundedHours
		{
			get { return m_StudFundedHours; }
            set { m_StudFundedHours = value; }
		}

		public StudentCensusTerms CensusTerm
		{
			get { return m_StudentCensusTerms; }
		}

        public StudentFundedHours VisibleStudFundedHoursAttribute
        {
            get { return VisibleStudFundedHours; }
        }

        public bool IsPreviousTermDataPresentFlag
        {
            get { return m_IsPreviousTermDataPresentFlag.Value; }
            set { m_IsPreviousTermDataPresentFlag.Value = value; }
        }

        public string CurrentTerm
        {
            get { return currentTerm; }
            set { currentTerm = value; }
        }
		#endregion Properties

		public EditStudentUpdateFundedHours()
		{
		    // Only the caches are filled here, so LoadTerms must be called separately before the
		    // term list or CurrentTerm hold anything.
		    LookupCache.Populate();
			StudentCache.Populate();
        }

        public AbstractCollection GetCensusTerms()
        {
            // Wraps whatever LoadTerms stored; before LoadTerms runs, the wrapped collection is
            // null.
            return new CollectionBaseWrapper(m_StudentCensusTerms);
        }


        [DatabaseCommand(LOAD_FUNDEDHOURS_LOOKUP_VALUES)]
        public void LoadTerms()
        {
            IDbCommand loadCommand = createDatabaseCommandFromAttribute();
            loadCommand.CommandType = CommandType.StoredProcedure;
            DataTable loadResults = Cache.CurrentDatabase.RetrieveDataTable(loadCommand);
            m_StudentCensusTerms = new StudentCensusTerms(loadResults);
            // CurrentTerm is the text of the seventh column of the first row, so this reading
            // needs the lookup to return at least one row.
            CurrentTerm = loadResults.Rows[0][6].ToString();
        }

        [DatabaseCommand(LOAD_FUNDEDHOURS_DETAILS)]

		public void LoadStudents(int age, string term, string year)
		{
			IDbCommand loadCommand = createDatabaseCommandFromAttribute();

			loadCommand.CommandType   = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(loadCommand, "@term", term);
			DatabaseCommandCreator.addCommandParameter(loadCommand, "@year", year);

			DataSet loadResults       = Cache.CurrentDatabase.RetrieveDataSet(loadCommand);
			// When tables come back, an empty first table still produces a fresh empty list, so no
			// rows from an earlier load are left behind.
			if(loadResults.Tables!=null)
			{
                if (loadResults.Tables[TABLE_FUNDEDHOURS].Rows.Count > 0)
                {
                    m_StudFundedHours = new StudentFundedHours(loadResults.Tables[TABLE_FUNDEDHOURS]);
                    VisibleStudFundedHours = m_StudFundedHours;
                }
                else
                {
                    m_StudFundedHours = new StudentFundedHours();
                    VisibleStudFundedHours = m_StudFundedHours;
                }
                // For the term "SPR", the flag row is read from the third table instead of the
                // second.
                if (term != "SPR")
                {
                    bindPreviousTermDataPresentFlag(loadResults.Tables[TABLE_PREVIOUS_TERM_DATA_PRESENT_FLAG].Rows[0]);
                }
                else
                {
                    bindPreviousTermDataPresentFlag(loadResults.Tables[2].Rows[0]);
                }
            }
		}

        public void MakeAllStudentsVisible(bool allVisible)
        {
            // true shares the full list. false keeps only the rows whose funded hours are still
            // null.
            if (allVisible == true)
                VisibleStudFundedHours = m_StudFundedHours;
            else
            {
                VisibleStudFundedHours = new StudentFundedHours();

                foreach (StudentFundedHour studFundedHoursAttr in m_StudFundedHours.Value)
                {
                    if (studFundedHoursAttr.FundedHoursAttribute.IsNull == true)
                    {
                        VisibleStudFundedHours.Add(studFundedHoursAttr);
                    }
                }
            }
        }

        public void MakeAllStudentsVisible(int ageItemSelected, int viewItemSelected, string RegName, string YearName)
        {
            // Each row must match the registration and year groups after both sides are trimmed,
            // with a trimmed Cache.WildcardAny accepting any value. Age 0 accepts any row; any
            // other age must equal Age1 as text, so 4 matches "4" but not " 4".
            VisibleStudFundedHours = new StudentFundedHours();

            foreach (StudentFundedHour studFundedHoursAttr in m_StudFundedHours.Value)
            {
                // viewItemSelected picks one extra test: 0 adds none, 1 needs hours at setting
                // missing, and any other value needs funded hours missing. Missing means null, 0
                // or -1.
                if (viewItemSelected == 0) //all students
                {
                    if (((studFundedHoursAttr.RegGroup.Trim() == RegName.Trim()) || (RegName.Trim() == Cache.WildcardAny))
                        && ((studFundedHoursAttr.YearGroup.Trim() == YearName.Trim()) || (YearName.Trim() == Cache.WildcardAny))
                        && (ageItemSelected == 0 || (ageItemSelected != 0 && studFundedHoursAttr.Age1 == ageItemSelected.ToString())))
                    {
                        VisibleStudFundedHours.Add(studFundedHoursAttr);
                    }
                }
                else if (viewItemSelected == 1) //not filled in students
                {
                    if (((studFundedHoursAttr.HoursAtSettingAttribute.IsNull == true || studFundedHoursAttr.HoursAtSettingAttribute.Value == 0 || studFundedHoursAttr.HoursAtSettingAttribute.Value == -1)) && ((studFundedHoursAttr.RegGroup.Trim() == RegName.Trim()) || (RegName.Trim() == Cache.WildcardAny))
                        && ((studFundedHoursAttr.YearGroup.Trim() == YearName.Trim()) || (YearName.Trim() == Cache.WildcardAny))
                        && (ageItemSelected == 0 || (ageItemSelected != 0 && studFundedHoursAttr.Age1 == ageItemSelected.ToString())))
                    {
                        VisibleStudFundedHours.Add(studFundedHoursAttr);
                    }
                }
                else
                {
                    if (((studFundedHoursAttr.FundedHoursAttribute.IsNull == true || studFundedHoursAttr.FundedHoursAttribute.Value == 0 || studFundedHoursAttr.FundedHoursAttribute.Value == -1)) && ((studFundedHoursAttr.RegGroup.Trim() == RegName.Trim()) || (RegName.Trim() == Cache.WildcardAny))
                        && ((studFundedHoursAttr.YearGroup.Trim() == YearName.Trim()) || (YearName.Trim() == Cache.WildcardAny))
                        && (ageItemSelected == 0 || (ageItemSelected != 0 && studFundedHoursAttr.Age1 == ageItemSelected.ToString())))
                    {
                        VisibleStudFundedHours.Add(studFundedHoursAttr);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true at the first row whose funded hours or hours at setting is exactly 0, and
        /// stops there. Before that test, each null attribute whose value reads 0 is set to -1, so
        /// an empty entry is not taken as a zero. Take two rows: funded hours null with hours at
        /// setting 5, then funded hours 0 with 3. The first row gets funded hours -1, and the
        /// second returns true. Rows after the stop are not converted.
        /// </summary>
        public bool CheckZeroExists()
        {
            bool result = false;

            //Sets the null value with -1
            foreach (StudentFundedHour studFundedHoursAttr in m_StudFundedHours.Value)
            {
                if (studFundedHoursAttr.FundedHoursAttribute.IsNull == true && studFundedHoursAttr.FundedHoursAttribute.Value == 0)
                    studFundedHoursAttr.FundedHoursAttribute.Value = -1;

                if (studFundedHoursAttr.HoursAtSettingAttribute.IsNull == true && studFundedHoursAttr.HoursAtSettingAttribute.Value == 0)
                    studFundedHoursAttr.HoursAtSettingAttribute.Value = -1;

                if (studFundedHoursAttr.FundedHoursAttribute.Value == 0)
                {
                    result = true;
                    break;
                }
                else if (studFundedHoursAttr.HoursAtSettingAttribute.Value == 0)
                {
                    result = true;
                    break;
                }
            }            
            return result;
        }

        [DatabaseCommand(SAVE_FUNDEDHOURS_DETAILS)]
        public bool SaveDetails(int age, string term, string year)
        {
            bool result = false;
            // Nothing is sent unless the full list passes Valid; otherwise the method returns
            // false.
            if (Valid())
            {
                IDbCommand saveCommand = createDatabaseCommandFromAttribute();
                saveCommand.CommandType = CommandType.StoredProcedure;

                // This call sends the year exactly as passed and adds the age as a parameter.
                DatabaseCommandCreator.addCommandParameter(saveCommand, "@studentFundedHours_XML", m_StudFundedHours.GetSaveXML());
                DatabaseCommandCreator.addCommandParameter(saveCommand, "@term", term);
                DatabaseCommandCreator.addCommandParameter(saveCommand, "@year", year);
                DatabaseCommandCreator.addCommandParameter(saveCommand, "@age", age);

                // Any exception in the try goes to the catch, which calls RollBack and shows
                // MSG_SAVE_FAILED with the exception message instead of rethrowing.
                using (DatabaseTransaction Trans = new DatabaseTransaction())
                {
                    try
                    {
                        DataSet saveResults = Cache.CurrentDatabase.RetrieveDataSet(saveCommand);
                        Trans.Commit();
                        if (saveResults.Tables != null)
                        {
                            // result is true when the first table exists. The list is replaced
                            // only when that table has rows; otherwise the current and visible
                            // lists stay as they were.
                            if (saveResults.Tables[TABLE_FUNDEDHOURS] != null)
                            {
                                result = true;
                            }
                            if (saveResults.Tables[TABLE_FUNDEDHOURS].Rows.Count > 0)
                            {
                                m_StudFundedHours = new StudentFundedHours(saveResults.Tables[TABLE_FUNDEDHOURS]);
                                VisibleStudFundedHours = m_StudFundedHours;
                            }
                            // Here the flag always comes from the second table, whatever the term.
                            bindPreviousTermDataPresentFlag(saveResults.Tables[TABLE_PREVIOUS_TERM_DATA_PRESENT_FLAG].Rows[0]);
                        }
                    }
                    catch (Exception Ex)
                    {
                        Trans.RollBack();
                        Cache.StatusMessage(MSG_SAVE_FAILED + Ex.Message, UserMessageEventEnum.Error);
                    }
                }
            }
            return result;
        }

        [DatabaseCommand(UPDATE_FUNDEDHOURS_DETAILS)]

        public void UpdateFundedHours(string term)
        {
            // Sends the term and the pupils' XML. Each returned non-null funded_hours value is
            // written into that pupil's HoursAtSettingAttribute, not into FundedHoursAttribute.
            using (IDbCommand updateCommand = createDatabaseCommandFromAttribute())
            {
                updateCommand.CommandType = CommandType.StoredProcedure;

                DatabaseCommandCreator.addCommandParameter(updateCommand, "@term", term);
                DatabaseCommandCreator.addCommandParameter(updateCommand, "@student_XML", m_StudFundedHours.GetStudentXML());

                using (DataTable result = Cache.CurrentDatabase.RetrieveDataTable(updateCommand))
                {
                    // With no result rows, every pupil keeps its current value.
                    if (result != null && result.Rows.Count > 0)
                    {
                        DataRow[] dr;
                        foreach (StudentFundedHour studFundedHoursAttr in m_StudFundedHours.Value)
                        {
                            // Rows are matched on person_id equal to the pupil's ID. When several
                            // rows match, the last one with a non-null funded_hours wins, and a
                            // pupil with no match is left unchanged.
                            dr = result.Select("person_id=" + studFundedHoursAttr.ID);

                            if (dr != null)
                            {
                                foreach (DataRow datarow in dr)
                                {
                                    if (datarow[COLUMN_FUNDED_HOURS] != DBNull.Value)
                                    {
                                        studFundedHoursAttr.HoursAtSettingAttribute.Value = Convert.ToDouble(datarow[COLUMN_FUNDED_HOURS]);
                                    }
                                }
                            }
                        }

                    }
                }

            }
        }

        private void bindPreviousTermDataPresentFlag(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "is_previous_term_data_present", m_IsPreviousTermDataPresentFlag);
        }

		public void Undo()
		{
			// Undo and Valid both act on the full list, so rows hidden by a filter are included.
			m_StudFundedHours.UndoChanges();
		}

		public bool Valid()
		{
			return m_StudFundedHours.Valid();
		}   
	}
}
