/*
 * Keeps a list of fees student summaries backed by an ArrayList and fills it from result rows. It
 * attaches charge bill lines to the matching students and turns the list into XML parameters for
 * saving: with nine summary columns, with IDs only, or as every student's bill lines. Two small
 * argument classes carry a selected FeesStudentSummarys object, one derived from EventArgs and one
 * not.
 */
using System;
using System.Data;
using System.Collections;

namespace SYMETRO.Entities
{
    public class FeesStudentsSelectedEventArgs : EventArgs
    {
        private readonly FeesStudentSummarys entityObject;
        public FeesStudentsSelectedEventArgs(FeesStudentSummarys sums)
        {
            entityObject = sums;
        }

        public FeesStudentSummarys SelectedStudents
        {
            get
            {
                return entityObject;
            }
        }

 
    }

    public class FeesStudentSummarys : ListAttribute
    {
        public FeesStudentSummarys() : base(InformationDomainEnum.Database) {}
        /// <summary>
        ///  populate data to collection
        /// </summary>
        /// <param name="table"></param>
        public void Populate(DataTable table)
        {

            // Appends one summary per row without clearing the list first, so loading the same
            // table twice duplicates students.
            foreach (DataRow dr in table.Rows)
            {
                FeesStudentSummary fss = new FeesStudentSummary(dr);
                this.Add(fss);
            }
        }

        /// <summary>
        /// Matches every row against every summary. Each row whose billable_person_id equals a
        /// summary's ID becomes a new bill line whose pupil is assigned from that summary. Rows for
        /// students not in the list are ignored, and billable_person_id must hold an int for the
        /// cast.
        /// </summary>
        public void Populate(DataTable table, bool fromGlobalUpdate)
        {
            foreach (FeesStudentSummary studentSummary in this.Value)
            {
                foreach (DataRow tableRow in table.Rows)
                {
                    if (studentSummary.ID == (int)tableRow["billable_person_id"])
                    {
                        FeesApplyChargeBillLine line = new FeesApplyChargeBillLine();
                        line.Populate(tableRow);
                        line.Pupil.Assign(studentSummary);
                        studentSummary.ChargeBillLines.Add(line);
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to each student in turn, passing the same table to every one.
        /// </summary>
        public void SetSiblingDiscountPosition(DataTable table)
        {
            foreach (FeesStudentSummary student in this.Value)
            {
                student.SetSiblingDiscountPosition(table);
            }
        }

        public void Add(FeesStudentSummary aStudent)
        {
            this.Value.Add(aStudent);
        }
        public void Remove(FeesStudentSummary aStudent)
        {
            this.Value.Remove(aStudent);
        }

        /// <summary>
        /// Supplies the ArrayList used as this collection's empty list.
        /// </summary>
        protected override IList createEmptyList()
        {
            return new ArrayList();
        }

        /// <summary>
        /// Generates the XML.
        /// </summary>
        /// <param name="xmlParam">The XML parameter.</param>
        public void GenerateXML(DatabaseXMLParameter xmlParam)
        {
            foreach (FeesStudentSummary item in this.Value)
            {
                // Nine values per student, in the same order as getXmlColumnName: ID, surname,
                // forename, pupilref, reggroup, yeargroup, house, boarder, tier; adding a column
                // means changing both.
                object[] outArray = new object[]{
							item.ID,
                            item.Surname,
                            item.Forename,
                            item.PupilRef,
                            item.RegGroup,
                            item.YearGroup,
                            item.House,
                            item.Boarder,
                            item.Tier
												};
                xmlParam.AppendData(outArray);
            }
        }

        /// <summary>
        /// gets the XML column names
        /// </summary>
        /// <returns></returns>
        public static string[] getXmlColumnName()
        {
            return (new string[] { "ID", "surname", "forename", "pupilref","reggroup","yeargroup","house","boarder","tier" });
        }

        /// <summary>
        /// gets the save XML content to save to the database
        /// </summary>
        /// <returns></returns>
        public string GetSaveXMLContent()
        {
            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();

            this.GenerateXML(xmlParam);

            return xmlParam.XMLContent(FeesStudentSummarys.getXmlColumnName());
        }

        /// <summary>
        /// Generates only the student ID into the XML
        /// </summary>
        /// <param name="xmlParam"></param>
        public void GenerateStudentIdOnlyXML(DatabaseXMLParameter xmlParam)
        {
            // Same loop as GenerateXML but emits only the ID, matching the single ID column name.
            foreach (FeesStudentSummary item in this.Value)
            {
                object[] outArray = new object[]{
							item.ID
												};
                xmlParam.AppendData(outArray);
            }
        }

        /// <summary>
        /// gets the XML column names for the student ID only
        /// </summary>
        /// <returns></returns>
        public static string[] getStudentIdOnlyXmlColumnName()
        {
            return (new string[] { "ID" });
        }

        /// <summary>
        /// gets the save XML content using student ID only, to save to the database
        /// </summary>
        /// <returns></returns>
        public string GetSaveStudentIdOnlyXMLContent()
        {
            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();

            this.GenerateStudentIdOnlyXML(xmlParam);

            return xmlParam.XMLContent(FeesStudentSummarys.getStudentIdOnlyXmlColumnName());
        }

        /// <summary>
        /// Builds the bill line save XML.
        /// </summary>
        /// <returns></returns>
        public string BuildBillLineSaveXML()
        {
            // Flattens the bill lines of all students into one parameter, students in list order,
            // with each line appending its own values; a student with no lines adds nothing.
            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
            foreach (FeesStudentSummary studentSummary in this.Value)
            {
                foreach (FeesApplyChargeBillLine line in studentSummary.ChargeBillLines.Value)
                {
                    line.BuildSaveXML(xmlParam);
                }
            }
            return xmlParam.XMLContent(FeesApplyChargeBillLine.GetSaveXMLColumnNames());
        }

    }
    /// <summary>
    /// Same shape as FeesStudentsSelectedEventArgs but not derived from EventArgs.
    /// </summary>
    public class FeesStudentSummarysSelectedEventArgs
    {
        private readonly FeesStudentSummarys entityObject;
        public FeesStudentSummarysSelectedEventArgs(FeesStudentSummarys sums)
        {
            entityObject = sums;
        }

        public FeesStudentSummarys SelectedStudents
        {
            get
            {
                return entityObject;
            }
        }
    }
}
