using System;
using System.Data;
using System.Xml;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
    #region ViewSummaryStatementLetter class
    /// <summary>
    /// Summary description for ViewSummaryStatementLetter class 
    /// </summary>
    public class ViewSummaryStatementLetter : BaseRtfLetter
	{
        #region Constants
        /// <summary>
        /// Process identifier
        /// </summary>
        new public const string PROCESS_NAME = "DinnerMoney.ViewSummaryStatementLetter";

        /// <summary>
        /// Letter name
        /// </summary>
        private const string LetterName = "Summary Statement";
        #endregion

        #region Constructor
        /// <summary>
        /// ViewSummaryStatementLetter class constructor
        /// </summary>
        public ViewSummaryStatementLetter()
            : base(SYMETRO.Entities.DinnerMoney.Cache.Setup.SummaryStatementLetterTemplates, LetterName)
		{}
        #endregion

        #region Public Database load method
        /// <summary>
        /// Loads XML detail from the database for a Summary Statement letter
        /// </summary>
        /// <param name="startDate">Start date</param>
        /// <param name="endDate">End date</param>
        /// <param name="baseGroupType">Base group type</param>
        /// <param name="baseGroups">Base group selections</param>
        /// <param name="persons">Person selections</param>
        /// <returns>Boolean value indicating whether it was successfully read</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewSummaryStatementLetter_Load")]
        public bool Load(DateTime startDate, DateTime endDate, Entities.DinnerMoney.BaseGroupType baseGroupType,
            ReadOnlyCollection<AbstractGroupLookup> baseGroups, ReadOnlyCollection<StudentEmployeeSummary> persons)
        {
            // Validate arguments
            if (baseGroupType == null)
                baseGroupType = SYMETRO.Entities.DinnerMoney.Cache.BaseGroupTypeAll;
            // A null group type falls back to all groups, while null selection lists are rejected.
            if (baseGroups == null)
                throw new ArgumentNullException("baseGroups");
            if (persons == null)
                throw new ArgumentNullException("persons");

            // Initialisation
            bool success = false;

            // Setup command from attribute
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();

            // Set command type
            dbCommand.CommandType = CommandType.StoredProcedure;

            // Set command parameters
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@start_date", startDate);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@end_date", endDate);
            // The group type code is passed through ReplaceWildcards before being sent.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@base_group_type", ReplaceWildcards(baseGroupType.Code));
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@base_groups_XML", Utilities.SerializeBaseGroups(baseGroups));
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@persons_XML", Utilities.SerializePersons(persons));
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);

            // Start transaction
            using (DatabaseTransaction transaction = new DatabaseTransaction())
            {
                // Execute command
                Object retValue = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveScalar(dbCommand);

                // Commit transaction
                transaction.Commit();

                // Store XML
                letterDocument.LoadXml(retValue != null ? retValue.ToString() : null);

                // Replace any 'special' texts
                Utilities.ReplaceAllTexts(letterDocument);

                // Set only after a successful load and text replacement; failures surface as
                // exceptions, not false.
                success = true;
            }

            // Return success flag
            return success;
        }
        #endregion

        #region Generate void output parts method
        /// <summary>
        /// Generates the output parts
        /// </summary>
        /// <param name="rootNode">Template root</param>
        /// <param name="outputParts">Output parts to be populated</param>
        protected override void generateOutputParts(XmlElement rootNode, List<RtfLetter.OutputPart> outputParts)
        {
            // Add pages
            XmlNodeList xmlSummaryStatements = rootNode.SelectNodes("SummaryStatements/SummaryStatement");

            // No statements in the result yields a single "EmptyRun" page instead of letters, so
            // an empty run is still visible in the output.
            if (xmlSummaryStatements.Count == 0)
            {
                // Write empty run page
                RtfLetter.SingleOutputPage emptyRunOutputPage = new RtfLetter.SingleOutputPage("EmptyRun");

                outputParts.Add(emptyRunOutputPage);
            }
            else
            {
                // Write summary statement letter pages
                RtfLetter.MultipleOutputPages multipleOutputPages = new RtfLetter.MultipleOutputPages();

                // Every statement gets a "Letter" page; unlike the other letters there is no note
                // in lieu case.
                foreach (XmlNode xmlSummaryStatement in xmlSummaryStatements)
                {
                    RtfLetter.Tags summaryTags = new RtfLetter.Tags();

                    // Generate student and tags
                    generateStudentTags(summaryTags, xmlSummaryStatement);

                    // Add tags
                    summaryTags.Add("BalanceBroughtForward", attributeToDecimal(xmlSummaryStatement.Attributes["balanceBroughtForward"], FORMAT_CURRENCY));
                    // The four amounts come straight from the XML and are only formatted as
                    // currency here; no totals are recalculated on this side.
                    summaryTags.Add("MealsTotal", attributeToDecimal(xmlSummaryStatement.Attributes["mealsTotal"], FORMAT_CURRENCY));
                    summaryTags.Add("TransactionsTotal", attributeToDecimal(xmlSummaryStatement.Attributes["transactionsTotal"], FORMAT_CURRENCY));
                    summaryTags.Add("BalanceCarriedForward", attributeToDecimal(xmlSummaryStatement.Attributes["balanceCarriedForward"], FORMAT_CURRENCY));

                    // Write results
                    multipleOutputPages.AddPage("Letter", summaryTags);
                }

                outputParts.Add(multipleOutputPages);
            }
        }
        #endregion
    }
    #endregion
}
