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
    /// View Catering Return Report process
    /// </summary>
    public class ViewCateringReturnReport : BaseHtmlReport
    {
        public const string PROCESS_NAME = "DinnerMoney.ViewCateringReturnReport";
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ViewCateringReturnReport"/> class.
        /// </summary>
        public ViewCateringReturnReport()
            : base("CateringReturnReport")
        {
        }

        /// <summary>
        /// Load the report
        /// </summary>
        /// <param name="cateringReturn">The catering return</param>
        /// <param name="baseGroupType">The base group type</param>
        /// <param name="baseGroups">The base groups</param>
        /// <returns>A value indicating whether the edit was sucessful or not</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.dyn_pix_ViewCateringReturnReport_Load")]
        public bool Load(CateringReturn cateringReturn, Entities.DinnerMoney.BaseGroupType baseGroupType, ReadOnlyCollection<AbstractGroupLookup> baseGroups)
        {
            // A null catering return or a null group list is rejected. A null group type is
            // treated as all groups.
            if (cateringReturn == null)
            {
                throw new ArgumentNullException("cateringReturn");
            }
            
            if (baseGroupType == null)
            {
                baseGroupType = Entities.DinnerMoney.Cache.BaseGroupTypeAll;
            }

            if (baseGroups == null)
            {
                throw new ArgumentNullException("baseGroups");
            }
            
            var processed = false;

            // Create database command, fill it and run the query
            var command = this.createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            // Only the return's ID is sent. The report content comes entirely from the database.
            addCommandParameter(command, "@catering_return_id", cateringReturn.CateringReturnIDAttribute);
            addCommandParameter(command, "@base_group_type", this.ReplaceWildcards(baseGroupType.Code));
            addCommandParameter(command, "@base_groups_XML", Utilities.SerializeBaseGroups(baseGroups));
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
