using System.Collections.Generic;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// The meals students took, as the register lists them; the register's date selection is
	/// known by it.
	/// </summary>
	public class StudentMealTakens : List<StudentMealTaken>
	{
	}
}
