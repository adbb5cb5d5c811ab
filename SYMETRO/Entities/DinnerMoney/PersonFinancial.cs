using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// Financial view in the PersonalRecord domain, so its Discriminator is Unknown.
	/// </summary>
	public class PersonFinancial: AbstractFinancial
	{
		/// <summary>
		/// Initializes a new instance of the PersonFinancial class.
		/// </summary>
		public PersonFinancial(): base(InformationDomainEnum.PersonalRecord)
		{
		}

	}

}
