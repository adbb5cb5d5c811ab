/*
 * Loads, filters, edits and saves the class type of each pupil for one census term and year.
 * LoadStudents and SaveDetails both rebuild the full list from the first result table and read the
 * previous-term flag from the second. The visible list then becomes the same object as the full
 * list, and the MakeAllStudentsVisible overloads swap in filtered collections. The census term
 * list is static, so all instances share it, and each constructor call reloads it.
 * LoadClassTypefromPrevterm works through the visible list, while SaveDetails and Undo act on the
 * full list.
 */
namespace SYMETRO.Processes
{
    using System;
    using System.Data;
    using SYMETRO.Entities;

    public sealed class EditStudentPLASCClassType : AbstractProcess
    {
        /// <summary>
        /// Filled from the is_previous_term_data_present column of the first row of the second
        /// result table after each load or save.
        /// </summary>
        private BoolAttribute m_IsPreviousTermDataPresentFlag = new BoolAttribute(InformationDomainEnum.VeryLong);

        private StudentPLASCClasses studClassTypes = new StudentPLASCClasses();
        private RegistrationGroups registrationGroups = new RegistrationGroups();
        /// <summary>
        /// Set from the census lookup in the constructor, and stays null when that lookup returns
        /// no rows.
        /// </summary>
        private string currentTerm;
        /// <summary>
        /// Static, so every instance shares one collection. Each new instance overwrites it when
        /// the census lookup returns rows, and it stays null until one does.
        /// </summary>
        private static StudentCensusTerms m_StudentCensusTerms;
        private const string PROC_POPULATE_CENSUS_LOOKUP = "symetro.census_pix_PopulateCensusLookups";
        private const string MSG_SAVE_FAILED = "Class Type Details not saved.";
        private StudentPLASCClasses visibleStudClassTypes = new StudentPLASCClasses();
        private const int TABLE_CENSUS_INFO = 0;
        /// <summary>
        /// Table indexes into the load and save results. The census index belongs to the separate
        /// lookup result, which is why it shares the value 0 with this one.
        /// </summary>
        private const int TABLE_CLASS_TYPE = 0;
        private const int TABLE_PREVIOUS_TERM_DATA_PRESENT_FLAG = 1;
        /// <summary>
        /// This table is optional: LoadStudents only reads it when exactly three tables come back.
        /// </summary>
        private const int TABLE_REG_GROUP_COLLECTIONS_FOR_FILTER = 2;

        #region Properties

        public StudentPLASCClasses StudClassesTypes
        {
            get { return studClassTypes; }
            set { studClassTypes = value; }
        }

        public bool IsPreviousTermDataPresent
        {
            get { return m_IsPreviousTermDataPresentFlag.Value; }
            set { m_IsPreviousTermDataPresentFlag.Value = value; }
        }

        public string CurrentTerm
        {
            get { return currentTerm; }
            set { currentTerm = value; }
        }

        public static StudentCensusTerms StudentCensusTermsCollection
        {
            get { return m_StudentCensusTerms; }
        }

        public StudentPLASCClasses VisibleStudClassesTypes
        {
            get { return visibleStudClassTypes; }
            set { visibleStudClassTypes = value; }
        }

        public RegistrationGroups RegistrationGroups
        {
            get { return registrationGroups; }
            set  { registrationGroups = value; }
        }
       #endregion Properties

        public EditStudentPLASCClassType() 
		{
			// The caches and the census terms are all loaded here, so creating an instance already
			// calls the database.
			LookupCache.Populate();
			StudentCache.Populate();
            populateCensusTerms();
        }

        [DatabaseCommand("symetro.plasc_pix_EditStudentPLASCClassType_GetDetails")]
        public void LoadStudents(string term, string year)
        {
            // A short year gets the century prefix, so "24" becomes "2024"; a year of four or more
            // characters passes unchanged.
            if (year.Length < 4)
            {
                year = "20" + year;
            }        

            IDbCommand loadCommand = createDatabaseCommandFromAttribute();
            loadCommand.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(loadCommand, "@term", term);
            DatabaseCommandCreator.addCommandParameter(loadCommand, "@year", year);
            // Always sent as 1 by this process.
            DatabaseCommandCreator.addCommandParameter(loadCommand, "@call_from_class_type", 1);

            DataSet loadResults = Cache.CurrentDatabase.RetrieveDataSet(loadCommand);
            studClassTypes = new StudentPLASCClasses(loadResults.Tables[TABLE_CLASS_TYPE]);
            // The visible list is the same object as the full list, so edits made through it reach
            // the rows that SaveDetails sends.
            visibleStudClassTypes = studClassTypes;
            bindPreviousTermDataPresentFlag(loadResults.Tables[TABLE_PREVIOUS_TERM_DATA_PRESENT_FLAG].Rows[0]);

            // With fewer or more than three tables, the RegistrationGroups collection from before
            // is kept.
            if (loadResults.Tables.Count == 3)
            {
                registrationGroups = new RegistrationGroups(loadResults.Tables[TABLE_REG_GROUP_COLLECTIONS_FOR_FILTER]);
            }
        }

        /// <summary>
        /// Copies each visible pupil's previous-term class type into its current class type; pupils
        /// outside the current filter are left untouched.
        /// </summary>
        public void LoadClassTypefromPrevterm()
        {
            foreach (StudentPLASCClass stud in visibleStudClassTypes) 
            {
                stud.ClassType = stud.PrevTermClassType;
            }
        }

        public void MakeAllStudentsVisible(bool allVisible)
        {
            // true restores the full list as the same object. false builds a new collection
            // holding only the pupils whose class type is still null.
            if (allVisible == true)
                visibleStudClassTypes = studClassTypes;
            else
            {
                visibleStudClassTypes = new StudentPLASCClasses();
                foreach (StudentPLASCClass pavStudentClass in studClassTypes)
                {
                    if (pavStudentClass.ClassTypeAttribute.IsNull == true)
                    {
                        visibleStudClassTypes.Add(pavStudentClass);
                    }
                }
            }
        }

        public void MakeAllStudentsVisible(bool allVisible, string RegName, string YearName)
        {
            // The list is always rebuilt from the full list. The registration and year group must
            // match exactly, with Cache.WildcardAny accepting any value, and allVisible false also
            // drops pupils that already have a class type. With RegName set to the wildcard and
            // YearName "7", every pupil in year group "7" is kept.
            visibleStudClassTypes = new StudentPLASCClasses();

            foreach (StudentPLASCClass pavStudentClass in studClassTypes)
            {
                if (allVisible == true)
                {
                    if (((pavStudentClass.RegGroup == RegName) || (RegName == Cache.WildcardAny))
                        && ((pavStudentClass.YearGroup == YearName) || (YearName == Cache.WildcardAny)))
                    {
                        visibleStudClassTypes.Add(pavStudentClass);
                    }
                }
                else
                {
                    if ((pavStudentClass.ClassTypeAttribute.IsNull == true) && ((pavStudentClass.RegGroup == RegName) || (RegName == Cache.WildcardAny))
                        && ((pavStudentClass.YearGroup == YearName) || (YearName == Cache.WildcardAny)))
                    {
                        visibleStudClassTypes.Add(pavStudentClass);
                    }
                }
            }
        }

        [DatabaseCommand("symetro.plasc_pix_EditStudentPLASCClassType_SaveDetails")]
        public bool SaveDetails(string term, string year)
        {
            bool result = false;

            // Same two-digit year expansion as LoadStudents.
            if (year.Length < 4)
            {
                year = "20" + year;
            }   

            IDbCommand saveCommand = createDatabaseCommandFromAttribute();
            saveCommand.CommandType = CommandType.StoredProcedure;
            // The full list is sent, not the visible one, so rows hidden by a filter are saved as
            // well.
            DatabaseCommandCreator.addCommandParameter(saveCommand, "@studentClasses_XML", studClassTypes.ToXML());
            DatabaseCommandCreator.addCommandParameter(saveCommand, "@term", term);
            DatabaseCommandCreator.addCommandParameter(saveCommand, "@year", year);

            using (DatabaseTransaction Trans = new DatabaseTransaction())
            {
                // Any exception raised here goes to the catch below. It calls RollBack and shows
                // MSG_SAVE_FAILED followed by the exception message instead of rethrowing.
                try
                {
                    DataSet saveResults = Cache.CurrentDatabase.RetrieveDataSet(saveCommand);
                    Trans.Commit();
                    // Success here only means that a data set came back.
                    if (saveResults != null)
                    {
                        result = true;
                    }
                    // The visible list is reset to the same collection object as the saved rows,
                    // so it shows every pupil until the filter is applied again.
                    studClassTypes = new StudentPLASCClasses(saveResults.Tables[TABLE_CLASS_TYPE]);
                    visibleStudClassTypes = studClassTypes;
                    bindPreviousTermDataPresentFlag(saveResults.Tables[TABLE_PREVIOUS_TERM_DATA_PRESENT_FLAG].Rows[0]);
                }
                catch (Exception Ex)
                {
                    Trans.RollBack();
                    Cache.StatusMessage(MSG_SAVE_FAILED + Ex.Message, UserMessageEventEnum.Error);
                }
            }
            return result;
        }

        public void Undo() 
        {
            // Only the full list is undone.
            studClassTypes.UndoChanges();
        }

        private void bindPreviousTermDataPresentFlag(DataRow dataRow)
        {
            // Copies the is_previous_term_data_present column of the given row into the flag
            // behind IsPreviousTermDataPresent.
            SqlBinding.BindAttribute(dataRow, "is_previous_term_data_present", m_IsPreviousTermDataPresentFlag);
        }

        [DatabaseCommand(PROC_POPULATE_CENSUS_LOOKUP)]
        private void populateCensusTerms()
        {
            IDbCommand theCommand = createDatabaseCommandFromAttribute();
            theCommand.CommandType = CommandType.StoredProcedure;

            DataSet result = Cache.CurrentDatabase.RetrieveDataSet(theCommand);
            // With no rows, the static collection and CurrentTerm both keep their earlier values.
            if (result.Tables[TABLE_CENSUS_INFO].Rows.Count > 0)
            {
                m_StudentCensusTerms = new StudentCensusTerms(result.Tables[TABLE_CENSUS_INFO]);
                // CurrentTerm is the text of the seventh column (index 6) of the first lookup row.
                CurrentTerm = result.Tables[TABLE_CENSUS_INFO].Rows[0][6].ToString();
            }
        }

        public static AbstractCollection GetCensusTerms()
        {
            // Returns the static collection, which is null until some instance has loaded census
            // rows.
            return StudentCensusTermsCollection;
        }

    }
}
