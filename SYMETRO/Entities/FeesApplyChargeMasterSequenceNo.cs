
namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesApplyChargeMasterSequenceNo.
	/// This class supports the unique number that is generated for each line of the fees apply charge batch
	/// entry screens. The numbers are unique for that batch entry session and generated as negative values.
	/// This value is copied to the database so that the console job knows that it is a new charge credit bill line
	/// and not one that already exists. This enable us to allows the allocation of negative amounts from these
	/// bill lines in the subsequent transfer bills functionality.
    /// Together with the master sequence number entered for the charing order when the console job appends the
    /// charge bill lines/pay schedules it generates a new unique negative number that we can hook together the set of
    /// children with the correct charge bill line parent when they allocated and subsequently transfered.
	/// </summary>
	public class FeesApplyChargeMasterSequenceNo
	{
		// variable to store s unique number for the session
		static private int masterSequenceNo;

		// property returning the masterSequenceNo
        static public int MasterSequenceNo
		{
			// Zero before the first call, then the most recent number handed out.
			get{ return masterSequenceNo;}
		}
		/// <summary>
		/// static constructor to initialise the masterSequenceNo to zero
		/// </summary>
		static FeesApplyChargeMasterSequenceNo()
		{
			// Starts at zero so the first number handed out is -1.
			masterSequenceNo = 0;
		}


		// static method to generate the next master sequence number
        static public int GetNextMasterSequenceNo()
		{
			// as this will be an unique number for this session just return the current value -1 
			masterSequenceNo--;
			// Decrements first, so successive calls give -1, -2, -3 and never repeat within the
			// process. Not guarded for concurrent callers.
			return masterSequenceNo;
		}
	}
}
