
using SYMETRO;
using SYMETRO.Processes;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
	/// <summary>
	/// Encapsulate process responsible for browsing employee's
	/// </summary>
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.Builder)]
	public sealed  class BrowseEmployees : AbstractBrowseEmployee
	{
		/// <summary>
		/// The unique identifying name for this process.
		/// </summary>
		public const string PROCESS_NAME = "DinnerMoney.BrowseEmployees";

		/// <summary>
		/// Create SelectEmployeesEventArgs so that other edit processes can load based on the employees 
		/// selected in this browse 
		/// </summary>
		public SelectEmployeesEventArgs CreateSelectEmployeesEventArgs(string surname, string forename, bool useDoubleMetaphone, EmployeeStatus status, string staffCode) 
		{
			// fill values if null passed
			fillArguments(ref surname, ref forename, ref status, ref staffCode);
			
			return new SelectEmployeesEventArgs(surname, forename, useDoubleMetaphone, status, staffCode);
		}
	}
}
