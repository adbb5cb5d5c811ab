/*
 * Loads every student's funding and monitoring record for a census year, filters them into a
 * visible subset for display, bulk-sets checkbox columns on that subset, and saves the full set
 * back as XML. LoadTerms must run before SetAcademicYearDataForFundingAndMonitoring, which builds
 * the year choices from the autumn term. m_StudFAMs holds every loaded record and VisibleStudFAMs
 * holds the filtered view. After a load, or a save that returns rows, both refer to the same
 * collection. SaveDetails, Undo and Valid work on the full set.
 */
using System;
using System.Data;
using SYMETRO.Entities;
using System.Collections.Generic;

namespace SYMETRO.Processes
{
    // Provides the data access methods for editing student funding and monitoring details
    public sealed class EditStudentFundingAndMonitoring : ProcessBase
    {
        /// <summary>
        /// Holds every record loaded for the year. SaveDetails serialises this collection, not the
        /// filtered one.
        /// </summary>
        private StudentFAMs m_StudFAMs = new StudentFAMs();
        public StudentFAMs StudFAMs
        {
            set { m_StudFAMs = value; }
            get { return m_StudFAMs; }
        }

        public StudentFAMs VisibleStudFAMs = new StudentFAMs(); // This is an attribute but has not been defined as one
        public StudentFAMs VisibleStudFAMsAttribute
        {
            get { return VisibleStudFAMs;  }
        }

        private StudentCensusTerms m_StudentCensusTerms;
        /// <summary>
        /// Holds the academic year labels. This class only appends to the list, so each call to
        /// SetAcademicYearDataForFundingAndMonitoring adds to what is already there.
        /// </summary>
        public readonly List<string> AcadYearList = new List<string>();

        #region Stored Procedure names...
        private const string LOAD_FAMS_DETAILS = "symetro.census_pix_student_funding_and_monitoring_GetDetails";
        private const string LOAD_FAMS_LOOKUP_VALUES = "symetro.census_pix_PopulateCensusToolsLookups";
        private const string SAVE_FAMS_DETAILS = "symetro.census_pix_student_funding_and_monitoring_SaveDetails";
        #endregion  Stored Procedure names...

        private const string MSG_SAVE_FAILED = "Funding and Monitoring Details not saved.";

        // Index of elements returned in symetro.census_pix_PopulateCensusToolsLookups
        private const int DATATABLE_TERMS = 0;

        /// <summary>
        /// Position of the student records table in the load procedure's results.
        /// </summary>
        private const int TABLE_FAMS = 0;
        #region Constructors
        public EditStudentFundingAndMonitoring()
            : base()
        {
            LookupCache.Populate();
            StudentCache.Populate();
        }
        #endregion  Constructors

        #region set Year List
        public void SetAcademicYearDataForFundingAndMonitoring()
        {
            if (m_StudentCensusTerms != null)
            {
                foreach (StudentCensusTerm oTerm in m_StudentCensusTerms)
                {
                    // Only a term coded AUT drives the list. If several such terms are present,
                    // each one adds its own labels.
                    if (oTerm.CodeAttribute.Value == "AUT")
                    {
                        int j = 1;
                        // Counts down from the term's academic year, at most three years and never
                        // below 21. For example, 24 gives 2024/2025, 2023/2024 and 2022/2023,
                        // while 22 gives only 2022/2023 and 2021/2022.
                        for (int i = Convert.ToInt32(oTerm.AcademicYear); i >= 21; i--)
                        {
                            if (j > 3)
                                break;
                            AcadYearList.Add(string.Format("{0}/{1}", ("20" + i), ("20" + (i + 1))));
                            j++;
                        }
                    }
                }
            }
        }
        #endregion set Year List

        #region Data Access

        #region Load Lookups
        [DatabaseCommand(LOAD_FAMS_LOOKUP_VALUES)]
        public void LoadTerms()
        {
            IDbCommand oCmd = createDatabaseCommandFromAttribute();
            oCmd.CommandType = CommandType.StoredProcedure;

            // Retrieve lookup values
            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(oCmd);
            // The terms sit in the first table of the lookup results, and any other tables are
            // ignored here.
            m_StudentCensusTerms = new StudentCensusTerms(ds.Tables[DATATABLE_TERMS]);
        }

        #endregion  Load Lookups

        #region Load Students
        [DatabaseCommand(LOAD_FAMS_DETAILS)]
        public void LoadStudents(int year)
        {
            IDbCommand oCmd = createDatabaseCommandFromAttribute();
            oCmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(oCmd, "@CensusYear", year); // School year

            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(oCmd);

            // Both branches point VisibleStudFAMs at the same collection as m_StudFAMs, so every
            // record is visible right after a load. An empty result gives an empty collection
            // rather than null.
            if (ds.Tables != null)
            {
                if (ds.Tables[TABLE_FAMS].Rows.Count > 0)
                {
                    m_StudFAMs = new StudentFAMs(ds.Tables[TABLE_FAMS]);
                    VisibleStudFAMs = m_StudFAMs;
                }
                else
                {
                    m_StudFAMs = new StudentFAMs();
                    VisibleStudFAMs = m_StudFAMs;
                }
            }
        }
        #endregion  Load Students

        #region Make students visible
        public void MakeAllStudentsVisible(string ageAt, string reg, string yti, string yearGroup, string sen, string dpp, string fsm6, string ppi)
        {
            // A new visible collection is started on each call, so the filter always applies to
            // the full loaded set rather than to the previous filtered view.
            VisibleStudFAMs = new StudentFAMs();
            foreach (StudentFAM oStud in m_StudFAMs.Value)
            {
                // The age bands are inclusive: 5+ means an AgeAt of 5 or more, 5-15 means 5 to 15,
                // and 16+ means 16 or more. The wildcard lets any age through, and any other ageAt
                // value matches no student. Every filter argument is trimmed, so none of them may
                // be null.
                if (((ageAt.Trim() == "5+") && (oStud.AgeAt >= 5)) ||
                    ((ageAt.Trim() == "5-15") && (oStud.AgeAt >= 5 && oStud.AgeAt <= 15)) ||
                    ((ageAt.Trim() == "16+") && (oStud.AgeAt >= 16)) ||
                    (ageAt.Trim() == Cache.WildcardAny))
                {
                    // Parentheses are stripped from the student's value before comparing, so a
                    // registration group stored as (10A) matches a filter of 10A. Year taught and
                    // year group below are compared the same way.
                    if ((oStud.RegistrationGroup.Trim().Replace("(", "").Replace(")", "") == reg.Trim()) || (reg.Trim() == Cache.WildcardAny))
                    {
                        if ((oStud.YearTaught.Trim().Replace("(", "").Replace(")", "") == yti.Trim()) || (yti.Trim() == Cache.WildcardAny))
                        {
                            if ((oStud.Year_Group.Trim().Replace("(", "").Replace(")", "") == yearGroup.Trim()) || (yearGroup.Trim() == Cache.WildcardAny))
                            {
                                if ((oStud.SenStatus.Trim() == sen.Trim()) || (sen.Trim() == Cache.WildcardAny))
                                {
                                    // Yes keeps students with any non-blank Dpp and No keeps
                                    // students with a blank one. Ppi below follows the same rule,
                                    // while SEN status and Fsm6 need an exact match after
                                    // trimming.
                                    if (((dpp.Trim() == "Yes") && (oStud.Dpp.Trim() != "")) || ((dpp.Trim() == "No") && (oStud.Dpp.Trim() == "")) || (dpp.Trim() == Cache.WildcardAny))
                                    {
                                        if ((oStud.Fsm6.Trim() == fsm6.Trim()) || (fsm6.Trim() == Cache.WildcardAny))
                                        {
                                            if (((ppi.Trim() == "Yes") && (oStud.Ppi.Trim() != "")) || ((ppi.Trim() == "No") && (oStud.Ppi.Trim() == "")) || (ppi.Trim() == Cache.WildcardAny))
                                            {
                                                VisibleStudFAMs.Add(oStud);
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion Make students visible

        #region Check all students
        public void CheckAll(bool check, string column)
        {
            // Only the visible, filtered students are changed, and hidden records keep their
            // values.
            foreach (StudentFAM oStud in VisibleStudFAMsAttribute.Value)
            {
                if (!oStud.IsPrimaryClass())
                {
                    // For students not in a primary class, only the Repeating Year 13 and 16-19
                    // Tuition Fund columns are handled, and other column names change nothing.
                    if (column == "Repeating Year 13")
                    {
                        // Make sure no need to touch checkbox if YTI = 12
                        oStud.RepeatingYearAttribute.Value = ((oStud.IsYTI12() == false) && (check == true)) ? "1" : "0";
                    }
                    else if (column == "16-19 Tuition Fund")
                    {
                        oStud.TuitionFundAttribute.Value = (check == false) ? "0" : "1";
                    }
                }
                else if (column == "School Led Tutoring")
                {
                    // Unticking School Led Tutoring for a primary-class student takes effect only
                    // when all four hour fields are null. If any hours are entered, the student
                    // keeps both the flag and the hours.
                    if (check == false)
                    {
                        if ((oStud.AutumnHoursAttribute.IsNull) && (oStud.SpringHoursAttribute.IsNull) 
                            && (oStud.SummerHoursAttribute.IsNull) && (oStud.TotalHoursAttribute.IsNull))
                        { 
                            oStud.SchoolLedTutoringAttribute.Value = "0";
                            oStud.AutumnHoursAttribute.Value = 0.0;
                            // Each hour field is set to zero and then marked null, which leaves it
                            // empty rather than holding a zero.
                            oStud.AutumnHoursAttribute.IsNull = true;
                            oStud.SpringHoursAttribute.Value = 0.0;
                            oStud.SpringHoursAttribute.IsNull = true;
                            oStud.SummerHoursAttribute.Value = 0.0;
                            oStud.SummerHoursAttribute.IsNull = true;
                            oStud.TotalHoursAttribute.Value = 0.0;
                            oStud.TotalHoursAttribute.IsNull = true;
                        }
                    }
                    else
                        oStud.SchoolLedTutoringAttribute.Value = "1";
                }
            }
        }
        #endregion Check all students

        #region Save Details
        [DatabaseCommand(SAVE_FAMS_DETAILS)]
        public bool SaveDetails(string year)
        {
            bool bSuccess = false;
            // Nothing is sent, and false is returned, when the full set fails validation.
            if (Valid())
            {
                IDbCommand cmd = createDatabaseCommandFromAttribute();
                cmd.CommandType = CommandType.StoredProcedure;

                // The whole loaded set is sent, including records hidden by the current filter.
                DatabaseCommandCreator.addCommandParameter(cmd, "@pupil_fam_xml", m_StudFAMs.GetSaveXML());
                DatabaseCommandCreator.addCommandParameter(cmd, "@acad_year", year);

                using (DatabaseTransaction trans = new DatabaseTransaction())
                {
                    try
                    {
                        // Save data to the database and repopulate cache
                        DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd);

                        trans.Commit();

                        if (ds.Tables != null)
                        {
                            if (ds.Tables[0] != null)
                            {
                                // Success only means that a first table came back. When that table
                                // has rows, both collections are rebuilt from it, so the filter is
                                // cleared and every record is visible again.
                                bSuccess = true;
                            }
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                m_StudFAMs = new StudentFAMs(ds.Tables[0]);
                                VisibleStudFAMs = m_StudFAMs;
                            }
                        }
                    }
                    catch(Exception e)
                    {
                        // Any exception rolls back the save and is shown as a status message, and
                        // the method then returns false.
                        trans.RollBack();
                        Cache.StatusMessage(MSG_SAVE_FAILED + e.Message, UserMessageEventEnum.Error);
                    }
                }
            }
            return bSuccess;
        }
        #endregion  Save Details
        #endregion  Data Access
        #region Object Level Methods

        #region Undo changes
        public void Undo()
        {
            m_StudFAMs.UndoChanges();
        }
        #endregion Undo changes

        #region Valid
        public bool Valid()
        {
            return m_StudFAMs.Valid();
        }
        #endregion Valid
        #endregion  Object Level Methods
    }
}
