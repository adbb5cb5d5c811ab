using System;

namespace SYMETRO.Entities
{
	#region Person Address State

	/// <summary>
	/// Describes current state of a person residence.
	/// </summary>
	public enum ResidencyState
	{
		/// <summary>
		/// Residence is currently in use.
		/// </summary>
		Current,

		/// <summary>
		/// Residence is not yet current.
		/// </summary>
		Future,

		/// <summary>
		/// Residency is past.
		/// </summary>
		Past
	}
	#endregion

    #region Siblings are updated
/// <summary>
/// Members keep default values 0 to 3 in declaration order, so reordering changes stored numbers.
/// </summary>
public enum ResidencyStatus
{
    Existing,   //exists in the DB
    New,        //the variable has been set to new
    Deleted,    //set to delete, and then saved
    Updated     //some attribute (basically Locked) is updated and saved
}
public enum SiblingStatus
{
	/// <summary>
	/// Unchanged is set to -1 so the remaining members start at 0: Updated 0, New 1, Deleted 2.
	/// </summary>
	Unchanged = -1,
	Updated,
	New,
	Deleted
} 
    #endregion


	#region IPersonAddress Interface
	/// <summary>
	/// Interface for person address entities.
	/// </summary>
	public interface IPersonAddress : IAddress
	{
        /// <summary>
        /// ResidenceID identifies the person's link to the address, separate from the inherited
        /// address ID.
        /// </summary>
        int ResidenceID { get; set; }
		DateTime StartDate {get; set;} 
		DateTime EndDate {get; set;} 
		AddressType AddressType {get; set;} 
		string Notes {get; set;}
        Cohabitees Cohabitees { get; set;}
        PersonType PersonType { get; set; }
        PersonSummary Person { get; set; }

        IntegerAttribute ResidenceIDAttribute {get;}
		DateTimeAttribute StartDateAttribute {get;}
		DateTimeAttribute EndDateAttribute {get;}
		EntityAttribute AddressTypeAttribute {get;}
		StringAttribute NotesAttribute {get;}

		/// <summary>
		/// Returns state of address (current, future, past) relative to <see paramref="effectiveDate" />.
		/// </summary>
		/// <param name="effectiveDate">Date to compare to</param>
		/// <returns>Residency state</returns>
		ResidencyState GetResidencyState(DateTime effectiveDate);
	} 
	#endregion
}
