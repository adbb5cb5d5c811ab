/*
 * A collection of LearningAimsWithdrawalReason entities, filled from either a row collection or a
 * table's rows. It creates one entity per row, in row order, and adds each through the typed Add.
 */
namespace SYMETRO.Entities
{
	using System.Data;

	/// <summary>
	/// Summary description for LearningAimsWithdrawalReasons.
	/// </summary>
	public class LearningAimsWithdrawalReasons : ExtendedDataLookups
	{
		public LearningAimsWithdrawalReasons()
		{
		}

		public LearningAimsWithdrawalReasons(DataRowCollection rows)
		{
			foreach (DataRow row in rows)
				Add(new LearningAimsWithdrawalReason(row));
		}

		public LearningAimsWithdrawalReasons(DataTable table)
		{
			foreach (DataRow row in table.Rows)
				Add(new LearningAimsWithdrawalReason(row));
		}

		public void Add(LearningAimsWithdrawalReason item)
		{
			base.Add(item);
		}

	}
}
