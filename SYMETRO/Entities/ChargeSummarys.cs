using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A list of ChargeSummary. Plain Add does not check for duplicates, while the collection Add
    /// skips references that are already present.
    /// </summary>
    public class ChargeSummarys : AbstractCollectionBase
    {
        /// <summary>
        /// Constructor 1
        /// </summary>
        public ChargeSummarys() : base()
        {
        }

        /// <summary>
        /// Constructor 2
        /// </summary>
        /// <param name="dataTable">The data table</param>
        public ChargeSummarys(DataTable dataTable)
        {
            this.Populate(dataTable);
        }

        /// <summary>
        /// Gets the relevant information domain, a key to the translation of attribute values to database values
        /// </summary>
        public override InformationDomainEnum InformationDomain
        {
            get { return InformationDomainEnum.Unknown; }
        }

        /// <summary>
        /// Gets the type of the reference contents
        /// </summary>
        protected override Type MemberEntityType
        {
            // type of ChargeSummary
            get { return typeof(ChargeSummary); }
        }

        /// <summary>
        /// Populate from a datatable
        /// </summary>
        /// <param name="dataTable">The data table</param>
        public override void Populate(DataTable dataTable)
        {
            // Each row goes through the ChargeSummary row constructor, so loaded charges get
            // status 3 and are not saved until changed.
            foreach (DataRow dataRow in dataTable.Rows)
            {
                this.List.Add(new ChargeSummary(dataRow));
            }

            this.ClearChangeFlags();
        }

        /// <summary>
        /// Add one charge summary at a time
        /// </summary>
        /// <param name="chargeSummary"></param>
        public int Add(ChargeSummary chargeSummary)
        {
            return this.List.Add(chargeSummary);
        }

        /// <summary>
        /// Add a collection of charge summaries
        /// </summary>
        /// <param name="chargeSummarys"></param>
        public void Add(ChargeSummarys chargeSummarys)
        {
            // Duplicates are found by reference through IndexOf, not by ID.
            foreach (ChargeSummary charge in chargeSummarys.List)
            {
                if (this.List.IndexOf(charge) < 0)
                {
                    this.List.Add(charge);
                }
            }

        }

        /// <summary>
        /// Remove one charge summary at a time
        /// </summary>
        /// <param name="chargeSummary"></param>
        public void Remove(ChargeSummary chargeSummary)
        {
            this.List.Remove(chargeSummary);
        }

        /// <summary>
        /// Associate a collection of charge summaries with a collection
        /// of financial relationships
        /// </summary>
        /// <param name="allFinancialRelationships"></param>
        public void AssociateRelationships
            (FinancialRelationshipSummarys allFinancialRelationships)
        {
            // The payer's PercentageFees is carried over to the matching relationship. Because
            // that object is shared, charges matching the same relationship overwrite it, and the
            // last one processed wins.
            foreach (ChargeSummary chargeSummary in this.List)
            {
                double percentage = chargeSummary.Payer.PercentageFees;
                foreach (FinancialRelationshipSummary relationship in allFinancialRelationships)
                {
                    if (chargeSummary.FinancialRelationshipId == relationship.ID)
                    {
                        chargeSummary.Payer = relationship;
                        chargeSummary.Payer.PercentageFees = percentage;
                    }
                }
            }

            // This second pass runs after the payers are replaced, so pupils are gathered by the
            // final PayerRef. Pupils are appended, so repeated calls add duplicates.
            foreach (ChargeSummary chargeSummary in this.List)
            {
                foreach (FinancialRelationshipSummary relationship in allFinancialRelationships)
                {
                    if (chargeSummary.Payer.PayerRef == relationship.PayerRef)
                    {
                        chargeSummary.Pupils.Add(relationship);
                    }
                }
            }
        }

        /// <summary>
        /// Counts charges whose calculation method is FP, VP or SD and that are not yet
        /// recalculated. It needs every charge to have a charge code.
        /// </summary>
        public int CountOfPercCodes()
        {
            int percCodes = 0;
            foreach (ChargeSummary chargeSummary in this.List)
            {
                if (chargeSummary.ChargeCode.CalculationMethodAttribute.Value.Code == "FP" ||
                    chargeSummary.ChargeCode.CalculationMethodAttribute.Value.Code == "VP" ||
                    chargeSummary.ChargeCode.CalculationMethodAttribute.Value.Code == "SD")
                {
                    if (chargeSummary.Recalculated == false)
                    {
                        percCodes = percCodes + 1;
                    }
                }
            }

            return percCodes;
        }

        public CollectionBase GetList()
        {
            return (List as CollectionBase);
        }
        
        /// <summary>
        /// Indexer for the ChargeSummarys entity.
        /// </summary>
        public ChargeSummary this[int index]
        {
            get { return this.List[index] as ChargeSummary; }
            set { this.List[index] = value; }
        }

        public int IndexOf(object obj)
        {
            return this.List.IndexOf(obj);
        }

        /// <summary>
        /// Matches on ID. New lines carry unique negative IDs, so unsaved charges are not confused
        /// with each other.
        /// </summary>
        public bool Exists(ChargeSummary charge)
        {
            bool exists = false;
            foreach (ChargeSummary chargeSummary in List)
            {
                if (chargeSummary.ID == charge.ID)
                {
                    exists = true;
                }
            }
            return exists;
        }

        /// <summary>
        /// Appends deep copies made through ChargeSummary.Assign. Existing items are kept, and the
        /// copies carry no payer.
        /// </summary>
        public void Assign(ChargeSummarys summarys)
        {
            foreach (ChargeSummary summary in summarys)
            {
                ChargeSummary newCharge = new ChargeSummary();
                newCharge.Assign(summary);
                Add(newCharge);
            }
        }
    }
}
