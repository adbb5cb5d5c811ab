using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// The addresses of a validation batch that the run could not validate.
	/// </summary>
	public class BAVNotValidatedAddresses : BAVValidationAddresses
	{
		public BAVNotValidatedAddresses(DataTable dataTable) : base(dataTable)
		{
		}
	}
}
