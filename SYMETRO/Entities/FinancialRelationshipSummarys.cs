/*
 * Holds FinancialRelationshipSummary objects for the fees domain in an AbstractCollectionBase
 * list. Populate appends one summary per DataTable row and then clears change flags. AssignCharges
 * hands the same charge collection to every summary, and each summary keeps only its own charges.
 * PercentageAllocation totals the split percentages of active summaries for a charge type, and
 * GetLinesSaveXMLContent writes every summary's charges into one XML parameter.
 */
using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities;

public class FinancialRelationshipSummarys : AbstractCollectionBase
{
    /// <summary>
    /// default constructor
    /// </summary>
    public FinancialRelationshipSummarys()
    {
    }

    /// <summary>
    /// constructor using filled data table
    /// </summary>
    /// <param name="dataTable">filled data table</param>
    public FinancialRelationshipSummarys(DataTable dataTable)
    {
        Populate(dataTable);
    }

    /// <summary>
    /// used to set the information domain for all the payers/charges/balances/transfers
    /// </summary>
    public override InformationDomainEnum InformationDomain
    {
        get { return InformationDomainEnum.InformationFees; }
    }

    protected override Type MemberEntityType
    {
        get { return typeof (FinancialRelationshipSummary); }
    }

    /// <summary>
    /// Populates this collection using datatable
    /// </summary>
    /// <param name="dataTable">a datatable will be used to create this collection</param>
    public override void Populate(DataTable dataTable)
    {
        // Rows are added after any summaries already present; the list is not cleared first.
        foreach (DataRow row in dataTable.Rows)
        {
            List.Add(new FinancialRelationshipSummary(row));
        }
        // Clearing after the loop covers every summary just added.
        ClearChangeFlags();
    }

    public int Add(FinancialRelationshipSummary financialRelationshipSummary)
    {
        return List.Add(financialRelationshipSummary);
    }

    public void Add(FinancialRelationshipSummarys financialRelationshipSummarys)
    {
        foreach (FinancialRelationshipSummary item in financialRelationshipSummarys.List)
        {
            // An item already found by List.IndexOf is skipped, so merging the same collection
            // twice adds nothing new.
            if (List.IndexOf(item) < 0)
            {
                List.Add(item);
            }
        }
    }

    /// <summary>
    /// this allows access to its underlying collection base
    /// </summary>
    /// <returns></returns>
    public CollectionBase GetList()
    {
        return List as CollectionBase;
    }

    /// <summary>
    /// cal into each paypar entity to
    /// </summary>
    /// <param name="historicalCharges"></param>
    public void AssignCharges(ChargeSummarys historicalCharges)
    {
        foreach (FinancialRelationshipSummary financialRelationshipSummary in List)
        {
            financialRelationshipSummary.AssignCharges(historicalCharges);
        }
    }

    public FinancialRelationshipSummary this[int index]
    {
        get { return List[index] as FinancialRelationshipSummary; }
    }

    public int IndexOf(object obj)
    {
        return List.IndexOf(obj);
    }

    public double PercentageAllocation(string chargeType)
    {
        DoubleAttribute totalPercentage = new DoubleAttribute(0d, 2);
        foreach (FinancialRelationshipSummary person in List)
        {
            // Inactive summaries are left out of the total.
            if (person.Active)
            {
                // "FEE" sums the fees percentages, while "EXTRA", "CREDIT" and "CEXTRA" sum the
                // extra percentages. Any other charge type adds nothing, and the result is 0.
                if (chargeType == "FEE")
                {
                    totalPercentage.Value += person.PercentageFeesAttribute.Value;
                }
                else
                {
                    if (chargeType == "EXTRA"
                        || chargeType == "CREDIT"
                        || chargeType == "CEXTRA"
                        )
                    {
                        totalPercentage.Value += person.PercentageExtraAttribute.Value;
                    }
                }
            }
        }

        return totalPercentage.Value;
    }

    public bool PercentageAllocationValid(string chargeType)
    {
        // Valid only at exactly 100. Active splits of 60 and 40 pass, while 60 and 30 (total 90)
        // fail, as does any unknown charge type.
        return PercentageAllocation(chargeType) == 100;
    }

    public void GetLinesSaveXMLContent(DatabaseXMLParameter xmlParameter)
    {
        // Charges are written summary by summary, in list order, through each charge's
        // BuildSaveXML.
        foreach (FinancialRelationshipSummary historicalCharge in List)
        {
            foreach (ChargeSummary charge in historicalCharge.ChargeSummarys)
            {
                charge.BuildSaveXML(xmlParameter);
            }
        }
    }
}
