/*
 * An extended lookup that the base class builds from a data row, with lookup_value_id additionally
 * bound to the ID attribute.
 */
namespace SYMETRO.Entities
{
	using System.Data;
	
	/// <summary>
	/// Summary description for LearningAimsWithdrawalReason.
	/// </summary>
	public class LearningAimsWithdrawalReason : ExtendedDataLookup
	{
		public LearningAimsWithdrawalReason(DataRow thisRow) : base (thisRow)
		{
			SqlBinding.BindAttribute(thisRow, "lookup_value_id", IDAttribute);
		}

		public LearningAimsWithdrawalReason()
		{
		}

	}
}
