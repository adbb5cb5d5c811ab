/*
 * Holds the fixed list of fee student types, built in the constructor: an "<Any>" entry with ID -1
 * first, then four specific types with IDs 1 to 4.
 */
using SYMETRO.Entities;
namespace SYMETRO.Entities
{
	public class FeesStudentTypes : AbstractCollection
	{
		public FeesStudentTypes()
		{
            Add(new FeesStudentType(-1, "<Any>", "<Any>", true));
            Add(new FeesStudentType(1,  "Current", "Current", true));
            Add(new FeesStudentType(2, "All Leavers", "All Leavers", true));
            Add(new FeesStudentType(3, "Leavers with O/S Balance", "Leavers with O/S Balance", true));
            Add(new FeesStudentType(4, "Accepted Pre-Admissions", "Accepted Pre-Admissions", true));
        }
    }
}
