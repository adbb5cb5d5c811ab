/*
 * Keeps the FeesTransactionBatchLine objects of one batch in an untyped list, builds them from
 * DataTable rows and passes change flags and undo on to each line. Valid runs three passes over
 * the lines: each line's own attribute check, a pairwise payment-ID check, and a comparison of
 * each line's stored base type against the cached transaction types. The failure text is left in
 * ValidationFailureDescription. GetSaveXMLContent lets each line decide whether it adds a row.
 */
namespace SYMETRO.Entities
{
    using System;
    using System.Collections;
    using System.Data;

    /// <summary>
    /// List of Transaction Batch Lines
    /// </summary>

    public class FeesTransactionBatchLines : ListAttribute
    {
        public FeesTransactionBatchLines(InformationDomainEnum domain)
            : base(domain)
        {
        }

        public FeesTransactionBatchLines(InformationDomainEnum domain, System.Data.DataTable dataTableLines)
            : base(domain)
        {
            this.Populate(dataTableLines);
        }

        /// <summary>
        /// Each row becomes a new line, populated before it is added to the list. The list flags
        /// are cleared at the end so the load is not reported as a change.
        /// </summary>
        public void Populate(System.Data.DataTable dataTableLines)
        {
            this.Value.Clear();

            foreach (System.Data.DataRow lineRow in dataTableLines.Rows)
            {
                FeesTransactionBatchLine line = new FeesTransactionBatchLine();
                line.Populate(lineRow);
                this.Value.Add(line);
            }

            ClearChangeFlag();
        }

        public FeesTransactionBatchLine Item(int itemIndex)
        {
            // The "as" cast gives null if the item is not a line. An index outside the list is not
            // handled here.
            return this.Value[itemIndex] as FeesTransactionBatchLine;
        }

        public int CountOfShouldSave()
        {

            int intShouldSave = 0;
            foreach (FeesTransactionBatchLine batchline in this.Value)
            {
                if (batchline.ShouldSave)
                {
                    intShouldSave = intShouldSave + 1;
                }
            }
            return intShouldSave;
        }

        /// <summary>
        /// Returns true at the first line whose type code is "CASH". The cast requires every type
        /// value checked to be a FeesTransactionTypeSummary.
        /// </summary>
        public bool ContainsCashTransactions()
        {
            foreach (FeesTransactionBatchLine batchLine in Value)
            {
                if (batchLine.TransactionTypeAttribute != null && (((FeesTransactionTypeSummary)batchLine.TransactionTypeAttribute.Value).TransactionTypeCode == "CASH"))
                {
                    return true;
                }
            }
            return false;


        }


        protected override bool isChanged()
        {
            bool changed = base.isChanged();

            if (!changed)
            {
                foreach (FeesTransactionBatchLine line in this.Value)
                {
                    // A line counts as changed when its flags report a change or when its Status
                    // is not Unchanged. A new line with untouched values therefore still marks the
                    // list as changed.
                    if (line.Changed() || line.Status != FeesEntityStatusEnum.Unchanged)
                    {
                        changed = true;
                        break;
                    }
                }
            }

            return changed;
        }

        public override bool Valid()
        {
            bool isValid = true;
            // The description is reset first, so it only ever holds text from this call.
            ValidationFailureDescription = "";
            foreach (FeesTransactionBatchLine currentBatchLine in Value)
            {
                // The first pass stops at the first line whose attribute check fails. It sets no
                // description.
                isValid = isValid && currentBatchLine.Valid();
                if (!isValid)
                {
                    break;
                }
            }

            foreach (FeesTransactionBatchLine batchLine in Value)
            {

                foreach (FeesTransactionBatchLine line1 in Value)
                {
                    // Compares every pair of lines. Two lines with different sequence numbers and
                    // the same payment ID must have the same type code and the same payer ID. For
                    // example, sequences 1 and 2 sharing payment 5 with types "CASH" and "CHQ"
                    // fail. A line is never compared with itself, because its sequence number
                    // matches.
                    if (batchLine.SequenceNo != line1.SequenceNo && batchLine.PaymentId == line1.PaymentId)
                    {
                        if (!(batchLine.TransactionTypeAttribute.Value.Code == line1.TransactionTypeAttribute.Value.Code && batchLine.Payer.ID == line1.Payer.ID))
                        {
                            isValid = false;
                            ValidationFailureDescription = "Two transactions of different types cannot have same payment id";
                            break;
                        }
                    }
                }
            }
            string strListOfCodes = string.Empty;
            int i = 0;
            foreach (FeesTransactionBatchLine item in Value)
            {
                foreach (FeesTransactionTypeSummary type in FeesCache.TransactionTypeSummarys.Value)
                {
                    // A line whose type ID matches a cached type but whose stored base type
                    // differs from that type's current credit code is counted. Its type code is
                    // added to a comma-separated list.
                    if
                    (item.TransactionTypeAttribute.Value.ID == type.ID &&
                         (type.CreditAttribute.Value.Code != item.TransactionBaseType)
                    )
                    {
                        isValid = false;
                        if (strListOfCodes.Trim().Length == 0)
                        {
                            strListOfCodes = type.Code;
                        }
                        else
                        {
                            strListOfCodes = strListOfCodes + ", " + type.Code;
                        }
                        i++;
                    }
                }
            }
            if (!isValid)
            {
                // Two mismatches "A" and "B" give the plural message with "A, B". One mismatch
                // gives the singular message. With none, any message from the payment-ID pass is
                // kept.
                if (i > 1)
                {
                    ValidationFailureDescription = "Transaction types " + strListOfCodes + " have been changed please remove and re-enter";

                }
                else
                    if (i == 1)
                    {
                        ValidationFailureDescription = "Transaction type " + strListOfCodes + " has been changed please remove and re-enter";
                    }
            }
            return isValid;
        }

        public override void ClearChangeFlag()
        {
            base.ClearChangeFlag();

            foreach (FeesTransactionBatchLine line in Value)
            {
                line.ClearChangeFlags();
            }
        }

        /// <summary>
        /// Undoes each line. The list's own undo from the base class is not called here.
        /// </summary>
        public override void UndoChanges()
        {
            foreach (FeesTransactionBatchLine line in Value)
            {
                line.UndoChanges();
            }
        }

        /// <summary>
        /// Every line is offered to the parameter, but GenerateXML skips lines whose Status is
        /// Unchanged. The content therefore holds only new or updated lines.
        /// </summary>
        public string GetSaveXMLContent()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

            foreach (FeesTransactionBatchLine line in Value)
            {
                line.GenerateXML(xmlParameter);
            }

            return xmlParameter.XMLContent(FeesTransactionBatchLine.GetXMLColumnNames());
        }

        protected override IList createEmptyList()
        {
            return new ArrayList();
        }
    }
}
