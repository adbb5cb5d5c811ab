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
    #region ViewChargeForecastLetter class
    /// <summary>
    /// Summary description for ViewChargeForecastLetter class 
    /// </summary>
    public class ViewChargeForecastLetter : BaseRtfLetter
	{
        #region Constants
        /// <summary>
        /// Process identifier
        /// </summary>
        new public const string PROCESS_NAME = "DinnerMoney.ViewChargeForecastLetter";

        /// <summary>
        /// Letter name
        /// </summary>
        private const string LetterName = "Charge Forecast";
        #endregion

        #region Constructor
        /// <summary>
        /// ViewChargeForecastLetter class constructor
        /// </summary>
        public ViewChargeForecastLetter()
            : base(SYMETRO.Entities.DinnerMoney.Cache.Setup.ChargeForecastLetterTemplates, LetterName)
		{}
        #endregion

        #region Database load method
        /// <summary>
        /// Loads XML detail from the database for a Charge Forecast letter
        /// </summary>
        /// <param name="startDate">Start date</param>
        /// <param name="endDate">End date</param>
        /// <param name="baseGroupType">Base group type</param>
        /// <param name="baseGroups">Base group selections</param>
        /// <param name="persons">Person selections</param>
        /// <returns>Boolean value indicating whether it was successfully read</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewChargeForecastLetter_Load")]
        public bool Load(DateTime startDate, DateTime endDate, Entities.DinnerMoney.BaseGroupType baseGroupType,
            ReadOnlyCollection<AbstractGroupLookup> baseGroups, ReadOnlyCollection<StudentEmployeeSummary> persons)
        {
            // Validate arguments
            if (baseGroupType == null)
                baseGroupType = SYMETRO.Entities.DinnerMoney.Cache.BaseGroupTypeAll;
            // A null group type falls back to the cached "all" type rather than failing, but the
            // two selection lists must be supplied, even if empty.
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
            // The dates go to the stored procedure as given; unlike the manual entry register they
            // are not moved to the start of their week.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@end_date", endDate);
            // The group type code passes through ReplaceWildcards before it reaches the procedure,
            // so wildcard characters in the code are not sent as typed.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@base_group_type", ReplaceWildcards(baseGroupType.Code));
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@base_groups_XML", Utilities.SerializeBaseGroups(baseGroups));
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@persons_XML", Utilities.SerializePersons(persons));
            // The current user's id goes with every load, so the procedure can scope or record the
            // run for that user.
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

                // The flag is set only after the XML has loaded and the texts have been replaced;
                // a null result or malformed XML throws from LoadXml before this point, so the
                // method never returns false.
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
            String projectedToBe = String.Empty;

            // The presence of the "projected" attribute decides the wording, whatever its value;
            // without it the tag is empty so the sentence reads as a plain statement.
            if (reportNode.Attributes["projected"] != null)
                projectedToBe = "projected to be ";

            // The tag is always added, empty or not, so a template that refers to it never finds
            // it missing.
            letterTags.Add("ProjectedToBe", projectedToBe);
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
            // Add 'Unknown' pages (if any)
            XmlNodeList xmlUnknownMealTypes = rootNode.SelectNodes("UnknownMealTypes/UnknownMealType");

            // Pupils with an unknown meal type get one page listing them all, printed before any
            // letters, so it is seen first.
            if (xmlUnknownMealTypes.Count > 0)
            {
                RtfLetter.SingleOutputPage unknownMealsTypeOutputPage = new RtfLetter.SingleOutputPage("UnknownMealType");

                // Each unknown entry gives its own set of student tags, which become one row on
                // that single page.
                foreach (XmlNode xmlUnknownMealType in xmlUnknownMealTypes)
                {
                    RtfLetter.Tags unknownMealsTypeTags = new RtfLetter.Tags();

                    generateStudentTags(unknownMealsTypeTags, xmlUnknownMealType);

                    unknownMealsTypeOutputPage.Add(unknownMealsTypeTags);
                }

                outputParts.Add(unknownMealsTypeOutputPage);
            }

            // Add 'Unknown' pages (if any)
            XmlNodeList xmlUnknownMealCharges = rootNode.SelectNodes("UnknownMealCharges/UnknownMealCharge");

            // Same treatment for pupils whose meal charge is unknown, added after the meal type
            // page.
            if (xmlUnknownMealCharges.Count > 0)
            {
                RtfLetter.SingleOutputPage unknownMealChargeOutputPage = new RtfLetter.SingleOutputPage("UnknownMealCharge");

                foreach (XmlNode xmlUnknownMealCharge in xmlUnknownMealCharges)
                {
                    RtfLetter.Tags unknownMealChargeTags = new RtfLetter.Tags();

                    generateStudentTags(unknownMealChargeTags, xmlUnknownMealCharge);

                    unknownMealChargeOutputPage.Add(unknownMealChargeTags);
                }

                outputParts.Add(unknownMealChargeOutputPage);
            }

            // Add pages
            XmlNodeList xmlChargeForecasts = rootNode.SelectNodes("ChargeForecasts/ChargeForecast");

            // With no forecasts an "EmptyRun" page is output instead, so the run still produces a
            // document; the unknown pages above may still come before it.
            if (xmlChargeForecasts.Count == 0)
            {
                // Write empty run page
                RtfLetter.SingleOutputPage emptyRunOutputPage = new RtfLetter.SingleOutputPage("EmptyRun");

                outputParts.Add(emptyRunOutputPage);
            }
            else
            {
                // Write charge forecast letter pages
                RtfLetter.MultipleOutputPages multipleOutputPages = new RtfLetter.MultipleOutputPages();

                foreach (XmlNode xmlChargeForecast in xmlChargeForecasts)
                {
                    RtfLetter.Tags forecastTags = new RtfLetter.Tags();

                    // Generate student and tags
                    generateStudentTags(forecastTags, xmlChargeForecast);

                    // Add tags
                    forecastTags.Add("ForecastMealCharges", attributeToDecimal(xmlChargeForecast.Attributes["forecastMealCharges"], FORMAT_CURRENCY));
                    forecastTags.Add("BalanceBroughtForward", attributeToDecimal(xmlChargeForecast.Attributes["balanceBroughtForward"], FORMAT_CURRENCY));

                    // Determine 'amount due' and whether an 'in lieu' note is required
                    decimal amountDue;
                    bool inLieuRequired;

                    // The parsed amount comes back through the out parameter so the same value
                    // that is printed also picks the page type.
                    forecastTags.Add("AmountDue", attributeToDecimal(xmlChargeForecast.Attributes["amountDue"], FORMAT_CURRENCY, out amountDue));
                    
                    // A zero or negative amount due means nothing is owed, so a note in lieu
                    // replaces the payment letter; for example 0.00 or -3.50 gives a note, 0.01
                    // gives a letter.
                    inLieuRequired = (amountDue <= 0);

                    // Write results
                    multipleOutputPages.AddPage(inLieuRequired ? "NoteInLieu" : "Letter", forecastTags);
                }

                outputParts.Add(multipleOutputPages);
            }
        }
        #endregion
    }
    #endregion
}
