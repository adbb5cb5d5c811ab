using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Ignore)]
    public sealed class BAVBrowseStaff : AbstractProcess
    {
        private EmployeeFilter filter;
        private BAVEmployeeSummarys employees = new BAVEmployeeSummarys();

        /// <summary>
        /// Constructor.
        /// </summary>
        public BAVBrowseStaff()
        {
            LookupCache.Populate();
        }

        /// <summary>
        /// The Employees found by the search process.
        /// </summary>
        public BAVEmployeeSummarys Employees
        {
            get
            {
                return employees;
            }
        }

        /// <summary>
        /// The filter that was used to generate the employees.
        /// </summary>
        /// <seealso cref="Processes.EmployeeFilter"/>
        public EmployeeFilter Filter
        {
            get
            {
                return filter;
            }
        }

        /// <summary>
        /// Loads employees from the database into the Employees collection.
        /// </summary>
        /// <param name="filter">The employee type (teacher, non-teacher, or all) to search for.</param>
        /// <param name="surname">The surname to search for</param>
        /// <param name="forename">The forename to search for</param>
        /// <param name="effectiveDate">The effective date for the search.</param>
        [DatabaseCommandCreator.DatabaseCommand("symetro.sta_pix_BAV_BrowseTeachers", ID = "Teachers")]
        [DatabaseCommandCreator.DatabaseCommand("symetro.sta_pix_BAV_BrowseAllEmployees", ID = "AllEmployees")]
        [DatabaseCommandCreator.DatabaseCommand("symetro.sta_pix_BAV_BrowseNonTeachers", ID = "NonTeachers")]
        public void Load(EmployeeFilter filter, string surname, string forename, DateTime effectiveDate)
        {
            this.filter = filter;
            Employees.Clear();
            string namedCommand = string.Empty;
            switch (filter)
            {
                case EmployeeFilter.CurrentNonTeachers:
                    namedCommand = "NonTeachers";
                    break;
                case EmployeeFilter.CurrentTeachers:
                    namedCommand = "Teachers";
                    break;
                case EmployeeFilter.All:
                    namedCommand = "AllEmployees";
                    break;
                default:
                    return;
            }
            IDbCommand cmd = createDatabaseCommandFromAttribute(namedCommand);
            cmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(cmd, "@surname", ReplaceWildcards(surname) + "%");
            DatabaseCommandCreator.addCommandParameter(cmd, "@forename", ReplaceWildcards(forename) + "%");
            DatabaseCommandCreator.addCommandParameter(cmd, "@effective_date", effectiveDate);
            DataTable dt = Cache.CurrentDatabase.RetrieveDataTable(cmd);
            foreach(DataRow row in dt.Rows)
            {
                Employees.Add(new BAVEmployeeSummary(row));
            }
            
        }


        #region Verify Staff Data
        /// <summary>
        /// verifies the staff data against the existing data
        /// </summary>
        /// <param name="staff_Xml">string containing the xml document</param>
        [DatabaseCommandCreator.DatabaseCommand("symetro.SM_pix_Validate_Staff")]
        public System.Data.DataTable VerifyEmployeeData(string staff_Xml)
        {
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(cmd,"@staff_xml", staff_Xml);
            return Cache.CurrentDatabase.RetrieveDataTable(cmd, false);
        }

        #endregion Verify Staff Data
    }

}
