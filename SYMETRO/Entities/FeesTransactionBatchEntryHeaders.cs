/*
 * Keeps a list of FeesTransactionBatchEntryHeader objects built from the rows of a DataTable, and
 * passes change tracking, validation, undo and XML generation on to each header on top of the
 * ListAttribute base behaviour. Populate rebuilds the whole list and then clears change flags, so
 * loaded data does not count as edited. GetSaveXMLContent gathers header rows into one
 * DatabaseXMLParameter and renders it with the header type's column names.
 */
namespace SYMETRO.Entities
{
    using System.Collections;
    using System.Data;

    /// <summary>
    /// List of Transaction Batch Entry Headers
    /// </summary>

    public class FeesTransactionBatchEntryHeaders : ListAttribute
    {
        public FeesTransactionBatchEntryHeaders(InformationDomainEnum domain)
            : base(domain)
        {
        }

        public FeesTransactionBatchEntryHeaders(InformationDomainEnum domain, System.Data.DataTable dataTableHeaders)
            : base(domain)
        {
            this.Populate(dataTableHeaders);
        }

        /// <summary>
        /// Replaces any existing headers with one header per row, in row order; an empty table
        /// leaves an empty list. The change flags are cleared last so that the reload itself is not
        /// reported by isChanged.
        /// </summary>
        public void Populate(System.Data.DataTable dataTableHeaders)
        {
            this.Value.Clear();
            foreach (System.Data.DataRow headerRow in dataTableHeaders.Rows)
            {
                this.Value.Add(new FeesTransactionBatchEntryHeader(headerRow));
            }
            ClearChangeFlag();
        }

        /// <summary>
        /// The list counts as changed if the base list reports a change or if any header does. The
        /// scan stops at the first changed header.
        /// </summary>
        protected override bool isChanged()
        {
            bool changed = base.isChanged();

            if (!changed)
            {
                foreach (FeesTransactionBatchEntryHeader header in Value)
                {
                    changed = changed || header.Changed();
                    if (changed)
                    {
                        break;
                    }
                }
            }

            return changed;
        }

        /// <summary>
        /// Base validation runs first, then the headers in order. The loop stops at the first
        /// invalid header, so later headers are not checked and add nothing to Errors. If the base
        /// check fails, no header is validated.
        /// </summary>
        public bool Valid(ValidationErrors Errors)
        {
            bool isValid = base.Valid();


            foreach (FeesTransactionBatchEntryHeader header in Value)
            {
                isValid = isValid && header.Valid(Errors);
                if (!isValid)
                {
                    break;
                }
            }

            return isValid;
        }

        public override void ClearChangeFlag()
        {
            base.ClearChangeFlag();

            foreach (FeesTransactionBatchEntryHeader header in Value)
            {
                header.ClearChangeFlags();
            }
        }
        public override void UndoChanges()
        {
            base.UndoChanges();

            foreach (FeesTransactionBatchEntryHeader header in Value)
            {
                header.UndoChanges();
            }
        }

        /// <summary>
        /// Only headers with a transaction entry type code other than "-1" add a row. If none do,
        /// the parameter is rendered with column names and no data rows.
        /// </summary>
        public string GetSaveXMLContent()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

            foreach (FeesTransactionBatchEntryHeader header in Value)
            {
                // don't save empty lines
                if (header.TransactionEntryType.CodeAttribute.Value.ToString() != "-1")
                {
                    header.GenerateXML(xmlParameter);
                }
            }

            return xmlParameter.XMLContent(FeesTransactionBatchEntryHeader.GetXMLColumnNames());
        }

        /// <summary>
        /// Backs the ListAttribute Value with an untyped ArrayList, so every loop in this class
        /// casts its items to FeesTransactionBatchEntryHeader.
        /// </summary>
        protected override IList createEmptyList()
        {
            return new ArrayList();
        }
    }
}
