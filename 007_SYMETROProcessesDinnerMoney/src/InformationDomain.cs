namespace SYMETRO.Entities {
	/// <summary>
	/// Parts of the information domains that a process checks separately.
	/// </summary>
	public static class InformationDomain {
		/// <summary>
		/// The dinner money setup: its basic part (meal definitions, codes) and its extended part.
		/// </summary>
		public enum DinnerMoneySetupSubDomianEnum {
			Basic		= InformationDomainEnum.DinnerMoneyBasicSetups,
			Extended	= InformationDomainEnum.DinnerMoneySetup
		}
	}

	/// <summary>
	/// The information domains of a person's record, by name.
	/// </summary>
	public enum PersonInformationDomainName {
		/// <summary>Free school meals.</summary>
		FSM = InformationDomainEnum.PersonStudentMeals
	}
}
