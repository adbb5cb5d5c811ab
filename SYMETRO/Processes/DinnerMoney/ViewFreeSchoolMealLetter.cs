using System;
using System.Data;
using System.Xml;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
    #region ViewFreeSchoolMealLetter class
    /// <summary>
    /// Summary description for ViewFreeSchoolMealLetter class 
    /// </summary>
    public class ViewFreeSchoolMealLetter : BaseRtfLetter
	{
        #region Constants
        /// <summary>
        /// Process identifier
        /// </summary>
        new public const string PROCESS_NAME = "DinnerMoney.ViewFreeSchoolMealLetter";

        /// <summary>
        /// Letter name
        /// </summary>
        private const string LetterName = "Free School Meal Expiry";
        #endregion

        #region Constructor
        /// <summary>
        /// ViewFreeSchoolMealLetter class constructor
        /// </summary>
        public ViewFreeSchoolMealLetter()
            : base(SYMETRO.Entities.DinnerMoney.Cache.Setup.FreeSchoolMealLetterTemplates, LetterName)
		{}
        #endregion

        #region Public Database load method
        /// <summary>
        /// Loads XML detail from the database for a Free School Meal letter
        /// </summary>
        /// <param name="startDate">Start date</param>
        /// <param name="endDate">End date</param>
        /// <returns>Boolean value indicating whether it was successfully read</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_ViewFreeSchoolMealLetter_Load")]
        public bool Load(DateTime startDate, DateTime endDate)
        {
            // Initialisation
            bool success = false;

            // Setup command from attribute
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();

            // Set command type
            dbCommand.CommandType = CommandType.StoredProcedure;

            // Set command parameters
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@start_date", startDate);
            // The free meal letter is selected by date range alone, with no group or person
            // filter.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@end_date", endDate);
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

        #region Generate void output parts method
        /// <summary>
        /// Generates the output parts
        /// </summary>
        /// <param name="rootNode">Template root</param>
        /// <param name="outputParts">Output parts to be populated</param>
        protected override void generateOutputParts(XmlElement rootNode, List<RtfLetter.OutputPart> outputParts)
        {
            // Add pages
            XmlNodeList xmlFreeSchoolMealExpiries = rootNode.SelectNodes("FreeSchoolMealExpiries/FreeSchoolMealExpiry");

            // No expiries gives a single "EmptyRun" page.
            if (xmlFreeSchoolMealExpiries.Count == 0)
            {
                // Write empty run page
                RtfLetter.SingleOutputPage emptyRunOutputPage = new RtfLetter.SingleOutputPage("EmptyRun");

                outputParts.Add(emptyRunOutputPage);
            }
            else
            {
                // Write free school meal letter pages
                RtfLetter.MultipleOutputPages multipleOutputPages = new RtfLetter.MultipleOutputPages();

                // Each expiry produces one "Letter" page; there is no note in lieu case.
                foreach (XmlNode xmlFreeSchoolMealExpiry in xmlFreeSchoolMealExpiries)
                {
                    RtfLetter.Tags freeSchoolMealTags = new RtfLetter.Tags();

                    // Generate student and tags
                    generateStudentTags(freeSchoolMealTags, xmlFreeSchoolMealExpiry);

                    // Add tags
                    freeSchoolMealTags.Add("FreeMealReviewDate", attributeToShortDate(xmlFreeSchoolMealExpiry.Attributes["freeSchoolMealExpiry"]));

                    // Write results
                    multipleOutputPages.AddPage("Letter", freeSchoolMealTags);
                }

                outputParts.Add(multipleOutputPages);
            }
        }
        #endregion
    }
    #endregion
}
