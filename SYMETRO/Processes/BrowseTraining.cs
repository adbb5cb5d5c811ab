/*
 * Searches training records through two stored procedures and keeps the matches in Trainings,
 * which each search clears before filling. Load sends a title, a venue and an optional date range.
 * GetStaffTrainning sends the same values plus the employee ID as @person_id. Both map every
 * returned row to a TrainingSummary.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// This class represents a page control in SYMETRO 
    /// It contains methods that are invoked in response to user action
    /// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.No)]
    public sealed class BrowseTraining : AbstractProcess
    {
        /// <summary>
        /// Shared by both searches, so it holds only the result of whichever search ran last.
        /// </summary>
        private TrainingSummarys trainings = new TrainingSummarys();

        /// <summary>Public constructor.</summary>
        public BrowseTraining()
            : base()
        {
        }

        /// <summary>Public property providing access to corresponding class data member.</summary>
        public TrainingSummarys Trainings
        {
            get { return trainings; }
        }

        /// <summary>Public method.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.per_pix_BrowseTraining_Load")]
        public void Load(string title, string venue, DateTime startDate, DateTime endDate)
        {
            Trainings.Clear();

            IDbCommand dbSelectCommand = createDatabaseCommandFromAttribute();
            dbSelectCommand.CommandType = CommandType.StoredProcedure;
            // Title and venue are passed through ReplaceWildcards and then given a trailing %, so
            // each is sent as a pattern ending in %.
            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@title",
                ReplaceWildcards(title) + "%");
            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@venue",
                ReplaceWildcards(venue) + "%");
            // A date no later than the parsed cut-off, such as an unset default(DateTime), leaves
            // the parameter out entirely. This lets either end of the range stay open.
            if (startDate > DateTime.Parse("1/1/1"))
            {
                DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@start_date", startDate);
            }
            if (endDate > DateTime.Parse("1/1/1"))
            {
                DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@end_date", endDate);
            }
            DataTable tblResult = Cache.CurrentDatabase.RetrieveDataTable(dbSelectCommand);

            foreach (DataRow row in tblResult.Rows)
            {
                Trainings.Add(new TrainingSummary(row));
            }
        }
        
        /// <summary>Public method.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.per_pix_BrowseTraining_GetStaffTraining")]
        public void GetStaffTrainning(string title, string venue, DateTime startDate, DateTime endDate, int employeeID)
        {
            Trainings.Clear();

            IDbCommand dbSelectCommand = createDatabaseCommandFromAttribute();
            dbSelectCommand.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@title",
                ReplaceWildcards(title) + "%");
            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@venue",
                ReplaceWildcards(venue) + "%");
            // Unlike the dates, the person ID is always added, even when it is 0.
            DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@person_id", employeeID);
            // Follows the same open-ended date rule as Load: dates at or before the cut-off are
            // not sent.
            if (startDate > DateTime.Parse("1/1/1"))
            {
                DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@start_date", startDate);
            }
            if (endDate > DateTime.Parse("1/1/1"))
            {
                DatabaseCommandCreator.addCommandParameter(dbSelectCommand, "@end_date", endDate);
            }
            DataTable tblResult = Cache.CurrentDatabase.RetrieveDataTable(dbSelectCommand);

            foreach (DataRow row in tblResult.Rows)
            {
                Trainings.Add(new TrainingSummary(row));
            }
        }


    }
}
