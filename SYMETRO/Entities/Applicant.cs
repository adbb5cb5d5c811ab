namespace SYMETRO.Entities
{
	/// <summary>
	/// A person who has applied for a place and is not yet a pupil. Fees can be taken for an
	/// applicant (registration fees and deposits) as for a pupil.
	/// </summary>
	public class Applicant : Person
	{
	}
}
