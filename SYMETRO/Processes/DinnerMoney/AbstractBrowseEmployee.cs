
using SYMETRO;
using SYMETRO.Processes;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
	/// <summary>
	/// Extended by the browse processes (BrowseEmployee and BrowseEmployees).
	/// </summary>
	public abstract class AbstractBrowseEmployee : AbstractProcess
	{
		#region private data
		private EmployeeStatus employeeStatusCurrent = null;
		private EmployeeStatus employeeStatusFuture = null;
		private EmployeeStatus employeeStatusLeavers = null;
		#endregion

		#region Properties
		/// <summary>
		/// System lookup table: Employee Status
		/// </summary>
		public SYMETRO.Entities.DinnerMoney.EmployeeStatus EmployeeStatusCurrent
		{
			get
			{
				return employeeStatusCurrent;
			}
		}
		/// <summary>
		/// System lookup table: Employee Status
		/// </summary>
		public SYMETRO.Entities.DinnerMoney.EmployeeStatus EmployeeStatusFuture
		{
			get
			{
				return employeeStatusFuture;
			}
		}
		/// <summary>
		/// System lookup table: Employee Status
		/// </summary>
		public SYMETRO.Entities.DinnerMoney.EmployeeStatus EmployeeStatusLeavers
		{
			get
			{
				return employeeStatusLeavers;
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Default constructor
		/// </summary>
		public AbstractBrowseEmployee() : base()
		{
			LookupCache.Populate();
			Cache.Populate();
			fillLookups();
		}
		#endregion

		#region Private Methods
		private void fillLookups()
		{
			employeeStatusCurrent = Entities.DinnerMoney.Cache.EmployeeStatusCurrent;
			employeeStatusFuture = Entities.DinnerMoney.Cache.EmployeeStatusFuture;
			employeeStatusLeavers = Entities.DinnerMoney.Cache.EmployeeStatusLeavers;
		}
		#endregion

		#region Concrete Overrides
		/// <summary>
		/// fill in default values of arguments if null or empty is supplied
		/// </summary>
		protected void fillArguments(ref string surname, ref string forename, ref EmployeeStatus status, ref string staffCode)
		{
			if (string.IsNullOrEmpty(surname))
			{
				surname = Entities.Cache.WildcardAny;
			}
			if (string.IsNullOrEmpty(forename))
			{
				forename = Entities.Cache.WildcardAny;
			}
			if (status == null)
			{ 
				status = employeeStatusCurrent;
			}
			if (string.IsNullOrEmpty(staffCode))
			{
				staffCode = Entities.Cache.WildcardAny;
			}
		}
		#endregion

	}
}
