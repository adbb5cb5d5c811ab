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
    #region ViewCreditorLetter class
    /// <summary>
    /// Summary description for ViewCreditorLetter class 
    /// </summary>
    public class ViewCreditorLetter : BaseRtfLetter
	{
        #region Constants
        /// <summary>
        /// Process identifier
        /// </summary>
        new public const string PROCESS_NAME = "DinnerMoney.ViewCreditorLetter";

        /// <summary>
        /// Letter name
        /// </summary>
        private const string LetterName = "Creditor";
        #endregion

        #region Constructor
        /// <summary>
        /// ViewCreditorLetter class constructor
        /// </summary>
        public ViewCreditorLetter()
            : base(SYMETRO.Entities.DinnerMoney.Cache.Setup.CreditorLetterTemplates, LetterName)
		{}
        #endregion

        #region Database load method
        /// <summary>
        /// Loads XML detail from the database for a Creditor letter
        /// </summary>
        /// <param name="baseGroupType">Base group type</param>
        /// <param name="baseGroups">Base group selections</param>
        /// <param name="persons">Person selections</param>
        /// <param name="creditLevel">Level of credit</param>
        /// <returns>Boolean value indicating whether it was successfully read</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewCreditorLetter_Load")]
        public bool Load(Entities.DinnerMoney.BaseGroupType baseGroupType, ReadOnlyCollection<AbstractGroupLookup> baseGroups,
            ReadOnlyCollection<StudentEmployeeSummary> persons, double creditLevel)
        {
            // Validate arguments
            if (baseGroupType == null)
                baseGroupType = SYMETRO.Entities.DinnerMoney.Cache.BaseGroupTypeAll;
            // This letter has no date range; only the groups, persons and credit level select the
            // pupils.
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
            // The credit level goes as a double, while the page choice below reads it back from
            // the result XML as a decimal.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@credit_level", creditLevel);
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
            letterTags.Add("LevelOfCredit", attributeToDecimal(reportNode.Attributes["levelOfCredit"], FORMAT_CURRENCY));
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
            XmlNodeList xmlCreditors = rootNode.SelectNodes("Creditors/Creditor");

            // With no creditors the output is a single "EmptyRun" page.
            if (xmlCreditors.Count == 0)
            {
                // Write empty run page
                RtfLetter.SingleOutputPage emptyRunOutputPage = new RtfLetter.SingleOutputPage("EmptyRun");

                outputParts.Add(emptyRunOutputPage);
            }
            else
            {
                // Write creditors
                RtfLetter.MultipleOutputPages multipleOutputPages = new RtfLetter.MultipleOutputPages();

                // Convert 'level of credit'
                decimal levelOfCredit = 0;

                // The threshold is read from the report configuration in the XML, not from the
                // Load argument; if it is missing or cannot be parsed it stays 0.
                XmlNode xmlLevelOfCredit = rootNode.SelectSingleNode("Configuration/Report/@levelOfCredit");

                if (xmlLevelOfCredit != null)
                    Decimal.TryParse(xmlLevelOfCredit.Value, out levelOfCredit);

                // Write creditors
                foreach (XmlNode xmlCreditor in xmlCreditors)
                {
                    RtfLetter.Tags creditorTags = new RtfLetter.Tags();

                    // Generate student and tags
                    generateStudentTags(creditorTags, xmlCreditor);

                    // Add tags
                    decimal tagAmount;

                    // The parsed balance is returned through the out parameter so the printed
                    // figure and the threshold test use the same value.
                    creditorTags.Add("CurrentBalance", attributeToDecimal(xmlCreditor.Attributes["currentBalance"], FORMAT_CURRENCY, out tagAmount));

                    // Determine an 'in lieu' note is required
                    bool inLieuRequired = tagAmount <= levelOfCredit;

                    // Write results
                    multipleOutputPages.AddPage(inLieuRequired ? "NoteInLieu" : "Letter", creditorTags);
                }

                outputParts.Add(multipleOutputPages);
            }
        }
        #endregion
    }
    #endregion
}
