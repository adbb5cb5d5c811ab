/*
 * Keeps a list of FeesBaseInstalmentSchedule objects inside a ListAttribute backed by an
 * ArrayList, and refills it from a DataTable with one schedule per row. Each Populate overload
 * empties the list first, so a load replaces the contents rather than appending to them.
 */
using System.Collections;
using System.Data;

namespace SYMETRO.Entities;

public class FeesBaseInstalmentSchedules : ListAttribute
{
    public FeesBaseInstalmentSchedules(InformationDomainEnum domain)
        : base(domain)
    {
    }

    public FeesBaseInstalmentSchedules(InformationDomainEnum domain, DataTable dataTable)
        : base(domain)
    {
        Populate(dataTable);
    }

    public void Populate(DataTable dataTable, bool IsStandingOrder)
    {
        this.Value.Clear();

        foreach (DataRow dataRow in dataTable.Rows)
        {
            // Each schedule's Populate rewrites the shared IsStandingOrder flag, so after the loop
            // the flag holds the value passed in here.
            this.Add(new FeesBaseInstalmentSchedule(dataRow, IsStandingOrder));
        }
    }

    public void Populate(DataTable dataTable)
    {
        this.Value.Clear();

        foreach (DataRow dataRow in dataTable.Rows)
        {
            this.Add(new FeesBaseInstalmentSchedule(dataRow));
        }
    }

    public void Add(FeesBaseInstalmentSchedule schedule)
    {
        this.Value.Add(schedule);
    }

    public void Insert(int index, FeesBaseInstalmentSchedule schedule)
    {
        this.Value.Insert(index, schedule);
    }

    public void Remove(int index)
    {
        // An index outside 0..Count-1 is ignored rather than raising an error.
        if ((index >= 0) && (index < Value.Count))
        {
            Value.RemoveAt(index);
        }
    }

    public void Remove(FeesBaseInstalmentSchedule schedule)
    {
        Value.Remove(schedule);
    }

    public FeesBaseInstalmentSchedule Item(int itemIndex)
    {
        // Returns null if the stored item is not a FeesBaseInstalmentSchedule; an index out of
        // range throws from the underlying list.
        return this.Value[itemIndex] as FeesBaseInstalmentSchedule;
    }

    protected override IList createEmptyList()
    {
        return new ArrayList();
    }
}
