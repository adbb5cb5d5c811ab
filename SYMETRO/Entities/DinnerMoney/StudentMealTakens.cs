using System.Collections.Generic;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// The meals students took, as the register lists them; a date selection given them is the
	/// register's (see SelectLinearDate).
	/// </summary>
	public class StudentMealTakens : List<StudentMealTaken>
	{
	}
}
