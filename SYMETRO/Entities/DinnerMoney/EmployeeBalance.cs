using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>The opening balance of a member of staff, as the staff balance adjustments list it.</summary>
	public class EmployeeBalance : AbstractBalance
	{
		/// <summary>Initializes new instance of EmployeeBalance.</summary>
		/// <exception cref="ArgumentNullException"><paramref name="dataRow"/> is <c>null</c>.</exception>
		/// <param name="dataRow">DataRow to initialize instance with.</param>
		public EmployeeBalance(DataRow dataRow)
			: base(dataRow, InformationDomainEnum.Employee)
		{
		}
	}
}
