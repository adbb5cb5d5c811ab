#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;


#endregion

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    /// View Employee Detailed Statement of Account Report process
    /// </summary>
    public class ViewEmployeeDetailedStatementOfAccountReport : BaseHtmlReport
    {
        public const string PROCESS_NAME = "DinnerMoney.ViewEmployeeDetailedStatementOfAccountReport";

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewEmployeeDetailedStatementOfAccountReport"/> class.
        /// </summary>
        public ViewEmployeeDetailedStatementOfAccountReport()
            : base("EmployeeDetailedStatementOfAccountReport")
        {
        }

        /// <summary>
        /// Load the report
        /// </summary>
        /// <param name="startDate">The start date</param>
        /// <param name="endDate">The end date</param>
        /// <param name="baseGroupType">The base group type</param>
        /// <param name="persons">The persons</param>
        /// <returns>A value indicating whether the edit was sucessful or not</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.dyn_pix_ViewEmployeeDetailedStatementOfAccountReport_Load")]
        public bool Load(DateTime startDate, DateTime endDate, Entities.DinnerMoney.BaseGroupType baseGroupType, ReadOnlyCollection<StudentEmployeeSummary> persons)
        {
            // A null group type means all groups. A null persons collection is rejected before any
            // database work starts.
            if (baseGroupType == null)
            {
                baseGroupType = Entities.DinnerMoney.Cache.BaseGroupTypeAll;
            }

            if (persons == null)
            {
                throw new ArgumentNullException("persons");
            }

            var processed = false;

            // Create database command, fill it and run the query
            var command = this.createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            addCommandParameter(command, "@start_date", startDate);           
            addCommandParameter(command, "@end_date", endDate);
            // Wildcard characters in the group code are replaced before it is sent to the
            // procedure.
            addCommandParameter(command, "@base_group_type", this.ReplaceWildcards(baseGroupType.Code));
            addCommandParameter(command, "@persons_XML", Utilities.SerializePersons(persons));         
            addCommandParameter(command, "@user_id", Entities.Cache.CurrentUser.UserID);

            // The procedure must return the whole report as one XML string. The transaction is
            // committed once that value has been read.
            using (var transaction = new DatabaseTransaction())
            {
                var scalar = Entities.Cache.CurrentDatabase.RetrieveScalar(command);
                transaction.Commit();
                // LoadXml throws on a null or malformed string, so this method either returns true
                // or throws.
                this.reportDocument.LoadXml(scalar != null ? scalar.ToString() : null);
                // Text replacement runs on the loaded document, before the report is rendered as
                // HTML.
                Utilities.ReplaceAllTexts(this.reportDocument);
                processed = true;
            }

            return processed;
        }
    }
}
