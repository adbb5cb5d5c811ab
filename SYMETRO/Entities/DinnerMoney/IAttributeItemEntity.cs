/*
 * Lets callers fetch an entity's attribute by field name.
 */
namespace SYMETRO.Entities.DinnerMoney
{
    public interface IAttributeItemEntity
	{
		AbstractAttribute GetAttribute(string fieldName);
	}
}
