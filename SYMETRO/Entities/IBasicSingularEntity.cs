namespace SYMETRO.Entities
{
	/// <summary>
	/// A single entry of a person's list (a telephone, an e-mail) that is marked for deletion
	/// rather than removed, so the save sends its deletion.
	/// </summary>
	public interface IBasicSingularEntity
	{
		void Delete();
	}
}
