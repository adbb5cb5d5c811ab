
namespace SYMETRO.Processes
{
	/// <summary>
	/// Exception for AddEmployee attempt when an MOB selected has a claim for an employee not recognised by MOB.
	/// This causes an insert error on the FK_Person_MOB_Local_Organisation_Emp and is caught in the stored proc and raised here.
	/// MOB will not allow the behind screens person_local_id to be entered.
	/// </summary>
	public class DatabaseExceptionAddUnMatchEmployee : SYMETRO.Entities.DatabaseException
	{
		/// <summary>
		/// This identifier distinguishes this error from other DatabaseException types.
		/// </summary>
		public static int ExceptionID=2081980195;
		private string message = null;
		public DatabaseExceptionAddUnMatchEmployee( string[] errorParameters )
		{
			// Only the first error parameter is kept; an empty array throws
			// IndexOutOfRangeException here.
			this.message=errorParameters[0];
		}

		public string ErrorMessage
		{
			get
			{
				// The stored text acts as a label key and is resolved on each read.
				return SYMETRO.Entities.Cache.UserInterfaceLabel(message);
			}
		}
	}
}
