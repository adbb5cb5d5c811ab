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
    #region ViewDebtorLetter class
    /// <summary>
    /// Summary description for ViewDebtorLetter class 
    /// </summary>
    public class ViewDebtorLetter : BaseRtfLetter
	{
        #region Constants
        /// <summary>
        /// Process identifier
        /// </summary>
        new public const string PROCESS_NAME = "DinnerMoney.ViewDebtorLetter";

        /// <summary>
        /// Letter name
        /// </summary>
        private const string LetterName = "Debtor";
        #endregion

        #region Constructor
        /// <summary>
        /// ViewDebtorLetter class constructor
        /// </summary>
        public ViewDebtorLetter()
            : base(SYMETRO.Entities.DinnerMoney.Cache.Setup.DebtorLetterTemplates, LetterName)
		{}
        #endregion

        #region Database load method
        /// <summary>
        /// Loads XML detail from the database for a Debtor letter
        /// </summary>
        /// <param name="baseGroupType">Base group type</param>
        /// <param name="baseGroups">Base group selections</param>
        /// <param name="persons">Person selections</param>
        /// <param name="debtLevelFrom">Debt level from</param>
        /// <param name="debtLevelTo">Debt level to</param>
        /// <returns>Boolean value indicating whether it was successfully read</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewDebtorLetter_Load")]
        public bool Load(Entities.DinnerMoney.BaseGroupType baseGroupType, ReadOnlyCollection<AbstractGroupLookup> baseGroups,
            ReadOnlyCollection<StudentEmployeeSummary> persons, double debtLevelFrom, double debtLevelTo)
        {
            // Validate arguments
            if (baseGroupType == null)
                baseGroupType = SYMETRO.Entities.DinnerMoney.Cache.BaseGroupTypeAll;
            // No date range here; the debt band passed below selects the pupils together with
            // groups and persons.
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
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@base_group_type", ReplaceWildcards(baseGroupType.Code));
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@base_groups_XML", Utilities.SerializeBaseGroups(baseGroups));
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@persons_XML", Utilities.SerializePersons(persons));
            // Both debt levels are sent as positive amounts; the balances they are compared with
            // are negative.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@debt_level_from", debtLevelFrom);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@debt_level_to", debtLevelTo);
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

                // Set only after a successful load; failures throw rather than returning false.
                success = true;
            }

            // Return success flag
            return success;
        }
        #endregion

        #region Generate void report node tags method
        /// <summary>
        /// Generates those report node tags that are specific to this letter
        /// </summary>
        /// <param name="letterTags">Letter tags to be populated</param>
        /// <param name="reportNode">Report node</param>
        protected override void generateReportNodeTags(RtfLetter.Tags letterTags, XmlNode reportNode)
        {
            // Handle inherited
            base.generateReportNodeTags(letterTags, reportNode);

            // Add 'special' tags
            letterTags.Add("LevelOfDebtOver", attributeToDecimal(reportNode.Attributes["levelOfDebtFrom"], FORMAT_CURRENCY));
            // The "from" level is published under the tag name "LevelOfDebtOver", so templates use
            // that name rather than "LevelOfDebtFrom".
            letterTags.Add("LevelOfDebtTo", attributeToDecimal(reportNode.Attributes["levelOfDebtTo"], FORMAT_CURRENCY));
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
            XmlNodeList xmlDebtors = rootNode.SelectNodes("Debtors/Debtor");

            // No debtors gives a single "EmptyRun" page.
            if (xmlDebtors.Count == 0)
            {
                // Write empty run page
                RtfLetter.SingleOutputPage emptyRunOutputPage = new RtfLetter.SingleOutputPage("EmptyRun");

                outputParts.Add(emptyRunOutputPage);
            }
            else
            {
                // Write debtors
                RtfLetter.MultipleOutputPages multipleOutputPages = new RtfLetter.MultipleOutputPages();

                // Convert 'DebtLevelFrom'
                decimal debtLevelFrom = 0;
                // Both limits come from the report configuration in the XML and stay 0 if missing
                // or unparsable; a missing "to" of 0 sends every debtor to a note in lieu.
                decimal debtLevelTo = 0;

                XmlNode xmlDebtLevelFrom = rootNode.SelectSingleNode("Configuration/Report/@levelOfDebtFrom");
                XmlNode xmlDebtLevelTo = rootNode.SelectSingleNode("Configuration/Report/@levelOfDebtTo");

                if (xmlDebtLevelFrom != null)
                    Decimal.TryParse(xmlDebtLevelFrom.Value, out debtLevelFrom);
                if (xmlDebtLevelTo != null)
                    Decimal.TryParse(xmlDebtLevelTo.Value, out debtLevelTo);

                // Write debtors
                foreach (XmlNode xmlDebtor in xmlDebtors)
                {
                    RtfLetter.Tags debtorTags = new RtfLetter.Tags();

                    // Generate student and tags
                    generateStudentTags(debtorTags, xmlDebtor);

                    // Add tags
                    decimal tagAmount;

                    debtorTags.Add("CurrentBalance", attributeToDecimal(xmlDebtor.Attributes["currentBalance"], FORMAT_CURRENCY, out tagAmount));

                    // Determine an 'in lieu' note is required
                    bool inLieuRequired = -debtLevelTo > tagAmount || tagAmount >= -debtLevelFrom;

                    // Write results
                    multipleOutputPages.AddPage(inLieuRequired ? "NoteInLieu" : "Letter", debtorTags);
                }

                outputParts.Add(multipleOutputPages);
            }
        }
        #endregion
    }
    #endregion
}
