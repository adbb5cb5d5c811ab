/*
 * Keeps a list of bill payers eligible for a credit refund and one collection date, and exchanges
 * them with stored procedures. GetEligiblePayersDetails loads payers from the database and merges
 * them into the shared CreditRefundEligiblePayers list, skipping pay-for link ids already present.
 * ValidateIfAlreadyRefunded and Save both turn the current list and date into one XML string
 * through GetSaveXMLForCreditRefund, one "row" per payer. ValidateIfAlreadyRefunded also removes
 * from the list every payer the database reports as refunded. The date starts on the first weekday
 * on or after today, and its validation delegate checks the same weekday-and-not-past rule.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;

using SYMETRO.Entities;
using System.Data;

namespace SYMETRO.Processes
{
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Clean)]
    public sealed class FeesCreditRefundDetail : ProcessBase
    {
        /// <summary>
        /// Shared by both failure cases in isValidDate, the weekend and the past date, and passed
        /// through Cache.UserInterfaceLabel before use.
        /// </summary>
        private const string PAYMENT_DATE_ERROR_MSG = "Collection Date should be a Week Day and on or after the Current Date.";
        public FeesScheduleCollectionDates CreditRefundPaymentDates;
        /// <summary>
        /// Reads and writes the Value of the DateAttribute below, so the XML rows, the validation
        /// delegate and change tracking all see the same date.
        /// </summary>
        public DateTime CreditRefundPaymentDate
        {
            get { return creditRefundPaymentDate.Value; }
            set { creditRefundPaymentDate.Value = value; }
        }
        private DateAttribute creditRefundPaymentDate;
        public DateAttribute CreditRefundPaymentDateAttribute
        {
            get { return creditRefundPaymentDate; }
            set { creditRefundPaymentDate = value; }
        }
        /// <summary>
        /// Filled by GetEligiblePayersDetails and AddBillPayer, pruned by RemoveBillPayer and
        /// ValidateIfAlreadyRefunded, and written out row by row by GetSaveXMLForCreditRefund.
        /// </summary>
        public FeesFinancialRelationships CreditRefundEligiblePayers;
        /// <summary>
        /// Valid returns true exactly when this collection is empty.
        /// </summary>
        public ValidationErrors validationErrors = new ValidationErrors();

        public FeesCreditRefundDetail()
        {
            CreditRefundPaymentDates = new FeesScheduleCollectionDates();
            CreditRefundEligiblePayers = new FeesFinancialRelationships();
            // The attribute must exist before getAvailablePaymentDate runs, because isValidDate
            // writes ValidationFailureDescription on it while searching.
            creditRefundPaymentDate = new DateAttribute();

            creditRefundPaymentDate.Value = getAvailablePaymentDate();

            // Hooked only after the default date is set, so checkDate works on a date that already
            // passed the same rule.
            creditRefundPaymentDate.ValidationDelegate += checkDate;
        }

        [DatabaseCommand("symetro.Fees_pix_FeesCreditRefundDetail_GetEligiblePayersDetails")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FeesFinancialRelationships GetEligiblePayersDetails(string billPayerIdsXML, DateTime effectiveDate)
        {
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            // CommandTimeout is in seconds, so 28800 allows eight hours.
            dbCommand.CommandTimeout = 28800;
            dbCommand.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@payerIds_xml", billPayerIdsXML);          
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@effective_date", effectiveDate);
            DataSet source = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
            FeesFinancialRelationships eligiblePayersList = new FeesFinancialRelationships();
            // Only the first result table is read.
            eligiblePayersList.PopulateForCreditRefund(source.Tables[0]);

            // Merges by PayerPayForLinkId: if the list already holds link 7 and the results hold
            // links 7 and 9, only 9 is added and marked New. SingleOrDefault throws if two
            // existing entries share a link id.
            foreach (FeesFinancialRelationship fr in eligiblePayersList.Value)
            {
                //Identify eligible refund payers by the payer pay-for link id
                FeesFinancialRelationship existingPayer = CreditRefundEligiblePayers.Value.Cast<FeesFinancialRelationship>().SingleOrDefault(eligiblePayer => eligiblePayer.PayerPayForLinkId.Equals(fr.PayerPayForLinkId));
                //If Payer Credit/Refund record was already generated for the same bill payer, don't include in the Eligible Payer's list to avoid duplication
                if (existingPayer == null)
                {
                    fr.Status = FeesEntityStatusEnum.New;
                    CreditRefundEligiblePayers.Add(fr);
                }
            }
            // Returns the shared list, holding both earlier and newly added payers, not just this
            // query's rows.
            return CreditRefundEligiblePayers;
        }

        [DatabaseCommand("symetro.Fees_pix_FeesCreditRefundDetail_Save")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Save()
        {
            bool result = false;

            GetSaveXMLForCreditRefund();
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            // Every row carries the same collection date, taken from
            // CreditRefundPaymentDateAttribute.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@direct_debits_xml", GetSaveXMLForCreditRefund());
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@user_id", Cache.CurrentUser.UserID);
            Database dbContext = Cache.CurrentDatabase;

            try
            {
                // If ExecuteNoResult throws, Commit is skipped and the catch reports the message
                // and returns false, so the change flags stay set.
                using (DatabaseTransaction creditRefundTranx = new DatabaseTransaction())
                {
                    result = dbContext.ExecuteNoResult(dbCommand);
                    creditRefundTranx.Commit();
                }
            }
            catch (Exception dbException)
            {
                Cache.StatusMessage(dbException.Message, UserMessageEventEnum.Exception);
                return false;
            }

            // Reached whenever no exception occurred, even if ExecuteNoResult returned false.
            CreditRefundEligiblePayers.ClearChangeFlags();
            CreditRefundPaymentDateAttribute.ClearChangeFlag();

            return result;
        }

        [DatabaseCommand("symetro.Fees_pix_FeesCreditRefundDetail_ValidateIfAlreadyRefunded")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<string> ValidateIfAlreadyRefunded()
        {
            List<string> result = new List<string>();

            GetSaveXMLForCreditRefund();
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@direct_debits_xml", GetSaveXMLForCreditRefund());
            Database dbContext = Cache.CurrentDatabase;

            try
            {
                // The procedure returns the payer rows it finds already refunded, read into the
                // same entity type as eligible payers.
                DataTable refundedBillPayerDataTable = dbContext.RetrieveDataTable(dbCommand);
                FeesFinancialRelationships refundedBillPayers = new FeesFinancialRelationships();
                refundedBillPayers.PopulateForCreditRefund(refundedBillPayerDataTable);

                FeesFinancialRelationships extraPayers = new FeesFinancialRelationships();
                // An eligible payer counts as extra, meaning not refunded, only when it matches no
                // refunded row, neither through Contains nor by PayerPayForLinkId.
                foreach (FeesFinancialRelationship fr in CreditRefundEligiblePayers.Value)
                {
                    //Identify already refunded payers by the payer pay-for link id
                    if (!refundedBillPayers.Value.Contains(fr))
                    {
                        FeesFinancialRelationship refundedPayer = refundedBillPayers.Value.Cast<FeesFinancialRelationship>().SingleOrDefault(refPayer => refPayer.PayerPayForLinkId.Equals(fr.PayerPayForLinkId));
                        if (refundedPayer == null)                      
                            extraPayers.Value.Add(fr);

                    }
                }

                List<string> payerNames = new List<string>();

                foreach (FeesFinancialRelationship eligiblePayer in CreditRefundEligiblePayers.Value)
                {
                    if (!payerNames.Contains(eligiblePayer.PayerName))
                        payerNames.Add(eligiblePayer.PayerName);
                }

                List<string> extraPayerNames = new List<string>();

                foreach (FeesFinancialRelationship xPayer in extraPayers.Value)
                {
                    if (!extraPayerNames.Contains(xPayer.PayerName))
                        extraPayerNames.Add(xPayer.PayerName);
                }

                // A name is reported only if none of its rows is extra. Example: payer A has links
                // 1 and 2 and the database returns only link 1, so link 2 is extra and A is left
                // out. If both links come back, A is reported. An empty refunded set makes every
                // payer extra and the result empty.
                foreach (string name in payerNames)
                {
                    if (!extraPayerNames.Contains(name))
                        result.Add(name);
                }

                // Runs after the names are gathered, because the name loops read the full list
                // before refunded payers are taken out.
                removeRefundedBillPayers(refundedBillPayers);

            }
            catch (Exception dbException)
            {
                // The error is shown and the names gathered so far are returned, possibly none.
                Cache.StatusMessage(dbException.Message, UserMessageEventEnum.Exception);
            }

            return result;
        }

        /// <summary>
        /// For each refunded row, removes at most one eligible payer with the same link id.
        /// SingleOrDefault throws if two eligible entries share it.
        /// </summary>
        private void removeRefundedBillPayers(FeesFinancialRelationships refundedBillPayers)
        {
            foreach (FeesFinancialRelationship refundedBP in refundedBillPayers.Value)
            {
                //Identify already refunded payers by the payer pay-for link id
                FeesFinancialRelationship matchingPayer = CreditRefundEligiblePayers.Value.Cast<FeesFinancialRelationship>().SingleOrDefault(eligiblePayer => eligiblePayer.PayerPayForLinkId.Equals(refundedBP.PayerPayForLinkId));
                if (matchingPayer != null)
                    CreditRefundEligiblePayers.Value.Remove(matchingPayer);
            }
        }

        /// <summary>
        /// Unlike GetEligiblePayersDetails, duplicates are checked with the list's Contains rather
        /// than by link id, and Status is left unchanged.
        /// </summary>
        public void AddBillPayer(FeesFinancialRelationship billPayer)
        {
            if (!CreditRefundEligiblePayers.Value.Contains(billPayer))
            {   
                CreditRefundEligiblePayers.Value.Add(billPayer);
            }
        }

        public void RemoveBillPayer(FeesFinancialRelationship billPayer)
        {
            if (CreditRefundEligiblePayers.Value.Contains(billPayer))
            {   
                CreditRefundEligiblePayers.Value.Remove(billPayer);           
            }
        }

        /// <summary>
        /// Produces a UTF-8 declaration, a "data" root, then one "row" per eligible payer. An empty
        /// list gives just the empty root. InnerXml includes the declaration.
        /// </summary>
        public string GetSaveXMLForCreditRefund()
        {
            XmlDocument xmlDoc = new XmlDocument();
            createXMLDocument(xmlDoc);

            foreach (FeesFinancialRelationship eligiblePayer in CreditRefundEligiblePayers.Value)
            {
                BuildCreditRefundSaveXML(xmlDoc, eligiblePayer);
            }
            return xmlDoc.InnerXml.ToString();
        }

        /// <summary>
        /// xmlDoc must already have its root from createXMLDocument, since the row is appended to
        /// DocumentElement. Refund is always "1" and status is the integer value of New.
        /// </summary>
        public void BuildCreditRefundSaveXML(XmlDocument xmlDoc, FeesFinancialRelationship eligiblePayer)
        {
            XmlElement xmlElement = xmlDoc.CreateElement("row");
            xmlDoc.DocumentElement.AppendChild(xmlElement);
            xmlElement.SetAttribute("payer_payfor_link_id", eligiblePayer.PayerPayForLinkId.ToString());
            xmlElement.SetAttribute("collection_date", CreditRefundPaymentDateAttribute.ToString("yyyy-MM-dd"));
            xmlElement.SetAttribute("amount", eligiblePayer.TotalCreditRefundAmount.ToString());
            xmlElement.SetAttribute("refund", "1");
            xmlElement.SetAttribute("status", Convert.ToInt32(FeesEntityStatusEnum.New).ToString());
        }

        private void createXMLDocument(XmlDocument xmlDoc)
        {
            // The declaration has to be appended before the root element, since XmlDocument
            // requires it to come first.
            XmlDeclaration xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", "");
            xmlDoc.AppendChild(xmlDeclaration);
            XmlElement root = xmlDoc.CreateElement("data");
            xmlDoc.AppendChild(root);
        }

        public bool Valid()
        {
            bool valid = false;
            if (validationErrors.Count > 0)
            {
                valid = false;
                return valid;
            }

            valid = true;
            return valid;
        }

        /// <summary>
        /// Returns false with the failure description already set on the attribute, so the caller
        /// can show it.
        /// </summary>
        private bool checkDate()
        {
            bool result = isValidDate(creditRefundPaymentDate.Value);

            if (!result)
            {
                creditRefundPaymentDate.ValidationFailureDescription = Cache.UserInterfaceLabel(PAYMENT_DATE_ERROR_MSG);
            }

            return result;
        }

        private DateTime getAvailablePaymentDate()
        {
            // Starts from the current time of day, not midnight. Started on a Saturday at 15:00,
            // the loop tries Sunday 15:00 and stops at Monday 15:00. Since only weekends fail, it
            // advances at most two days.
            DateTime availableDate = DateTime.Now;
            bool result = false;

            do
            {
                result = isValidDate(availableDate);
                if (!result)
                {
                    availableDate = availableDate.AddDays(1);
                }
            } while (!result);

            return availableDate;
        }

        /// <summary>
        /// Also sets the failure description on the attribute, even during the constructor's
        /// search.
        /// </summary>
        private bool isValidDate(DateTime date)
        {
            bool result = true;

            if (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)
            {
                creditRefundPaymentDate.ValidationFailureDescription = Cache.UserInterfaceLabel(PAYMENT_DATE_ERROR_MSG);
                result = false;
            }

            else if (date < DateTime.Now.Date)
            {
                creditRefundPaymentDate.ValidationFailureDescription = Cache.UserInterfaceLabel(PAYMENT_DATE_ERROR_MSG);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Clears the same two flags that Save clears after a successful call.
        /// </summary>
        public void ClearChangeFlags()
        {
            CreditRefundEligiblePayers.ClearChangeFlags();
            CreditRefundPaymentDateAttribute.ClearChangeFlag();
        }

        public bool Changed()
        {
            bool result = false;

            // Reports a change in either the payer list or the date.
            result |= CreditRefundEligiblePayers.Changed() || CreditRefundPaymentDateAttribute.Changed();

            return result;
        }
    }
}
