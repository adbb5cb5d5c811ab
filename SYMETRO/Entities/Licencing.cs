namespace SYMETRO.Entities
{
	/// <summary>The levels of licence the product is issued with.</summary>
	public enum enumLicence
	{
		None,
		Basic,
		Complete
	}

	/// <summary>
	/// The licence this installation holds. No licence has been issued to it, so the processes
	/// that need the complete licence stay unavailable.
	/// </summary>
	public static class Licencing
	{
		public static enumLicence Licence
		{
			get { return enumLicence.None; }
		}
	}
}
