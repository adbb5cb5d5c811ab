/*
 * Holds ChargeCode objects loaded from DataTable rows or added one by one. It can also merge
 * another ChargeCodes set, skipping entries that are already present.
 */
namespace SYMETRO.Entities
{
using System;
using System.Data;
using System.Collections;

// ============================================================================////
//  Class: ChargeCodes
/// <summary>
/// This class encpsulates a collection of ChargeCode objects held in the
/// Instance data variable "List" as an ArrayList object.
/// </summary>
// ----------------------------------------------------------------------------
public class ChargeCodes : AbstractCollectionBase
{

    #region Constructors
    // ---------------------
    public ChargeCodes()
    {
    }

    public ChargeCodes(DataTable dataTable)
    {
      Populate(dataTable);
    }
    #endregion
    public override InformationDomainEnum InformationDomain
    {
      get {return InformationDomainEnum.Server;}
    }

    #region Public Instance Methods
    // ---------------------
    protected override Type MemberEntityType
    {
      get{return typeof(ChargeCode);}
    }

    public override void Populate(DataTable dataTable)
    {
      foreach (DataRow oneRow in dataTable.Rows)
	{
	 List.Add(new ChargeCode(oneRow));
	}
      // Flags are cleared after every row is added, so a freshly loaded list starts with no
      // pending changes.
      ClearChangeFlags();
    }

    public int Add(ChargeCode chargeCode)
    {
      return (List.Add(chargeCode));
    }
	public void Add(ChargeCodes chargeCodes)
	{
		foreach (ChargeCode chargeCode in chargeCodes.List)
		{
			// An entry is added only if IndexOf finds no equal item, so merging the same set twice
			// adds nothing the second time.
			if (List.IndexOf(chargeCode)<0)
				List.Add(chargeCode);
		}
	}

    public CollectionBase GetList()
    {
      return List as CollectionBase;
    }

    public int IndexOf(Object obj)
    {
      return (List.IndexOf(obj));
    }

    #endregion
  }
}
