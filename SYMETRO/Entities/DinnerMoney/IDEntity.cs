/*
 * A minimal IIDEntity whose ID and description are fixed when it is constructed.
 */
namespace SYMETRO.Entities.DinnerMoney
{
	internal class IDEntity : IIDEntity
	{
		private readonly int id;
		private readonly string description;

		public IDEntity(int id, string description)
		{
			this.id = id;
			this.description = description;
		}

		int IIDEntity.ID
		{
			get
			{
				return id;
			}
			// Assignments are discarded, so ID always keeps its constructor value.
			set
			{
				// Do nothing
			}
		}

		string IIDEntity.Description
		{
			get
			{
				return description;
			}
		}
	}
}
