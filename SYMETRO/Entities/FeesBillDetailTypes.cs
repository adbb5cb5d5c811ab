
/*
 * Holds a fixed list of two active detail types, 1 Print and 2 Email, whose code and description
 * are the same.
 */
namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesBillDetailTypes.
	/// </summary>
	public class FeesBillDetailTypes : AbstractCollection
	{
		public FeesBillDetailTypes()
		{
            this.Add( new FeesBillDetailType(1,"Print","Print",true));
            this.Add( new FeesBillDetailType(2,"Email","Email",true));

		}

	}
}
