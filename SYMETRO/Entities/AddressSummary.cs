using System.Data;
using System.Collections;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary of addresses linked to a person
	/// </summary>
	public class AddressSummary : Person
	{
	  /// <summary>
	  /// Holds the first line of the main address, up to 40 characters.
	  /// </summary>
	  private StringAttribute address = new StringAttribute(0, 40, InformationDomainEnum.Globals);

	  public AddressSummary() : base()
	  {}

	  public AddressSummary(DataRow row) : this()
	  {
		Load(row);
	  }

	  public StringAttribute AddressAttribute
	  {
		get { return address; }
	  }
		
	  /// <summary>
	  /// Address line 1
	  /// </summary>
	  public string Address
	  {
		get	{ return address.Value;	}
		set	{ address.Value = value; }
	  }

	  /// <summary>
	  /// Load data from DataRow
	  /// </summary>
	  public virtual void Load(DataRow row)
	  {
		// Change flags are not cleared here, so loaded values may still report as changed.
		base.doPopulate(row);

		SqlBinding.BindAttribute(row, "Main_address", address);
	  }
	}



	/// <summary>
	/// A collection of AddressSummary objects
	/// </summary>
	public class AddressSummarys: ArrayList
	{
	  public AddressSummarys()
	  {}
		#region Typesafe accessors

		public int Add(AddressSummary a)
		{
			return base.Add(a);
		}

		#endregion
	}
}
