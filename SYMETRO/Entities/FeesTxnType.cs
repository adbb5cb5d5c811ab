/*
 * Lookup entry filled from constructor arguments.
 */
namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesTxnType.
	/// </summary>
	public class FeesTxnType : AbstractDataLookup
	{
		public FeesTxnType()
		{}

		/// <summary>
		/// Writes each argument straight into the base's id, code, description and active
		/// attributes.
		/// </summary>
		public FeesTxnType(int id, string code, string description, bool active)
		{
			base.IDAttribute.Value = id;
			base.CodeAttribute.Value = code;
			base.DescriptionAttribute.Value = description;
			base.ActiveAttribute.Value = active;

		}
    }
}
