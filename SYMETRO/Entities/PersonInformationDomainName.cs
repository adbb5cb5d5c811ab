namespace SYMETRO.Entities {
	/// <summary>
	/// The information domains of a person's record, by name.
	/// </summary>
	public enum PersonInformationDomainName {
		/// <summary>Free school meals.</summary>
		FSM = InformationDomainEnum.PersonStudentMeals
	}
}
