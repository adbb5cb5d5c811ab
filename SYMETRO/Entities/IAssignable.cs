/*
 * Contract for ID/code/description entities that can copy another's values and reset themselves.
 */
namespace SYMETRO.Entities
{	
	public interface IAssignable : IIDCodeDescriptionEntity
	{
		void Assign(IAssignable source);
		void Clear();
	}
}
