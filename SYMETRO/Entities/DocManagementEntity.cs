/*
 * Base class that tracks an entity's change state: it starts as New, Delete marks it Deleted, and
 * UpdateState turns any state other than New, including Deleted, into Updated.
 */
namespace SYMETRO.Entities
{
	public abstract class DocManagementEntity
	{
		public enum EntityState
		{
			Undefined,
			Unchanged,
			New,
			Updated,
			Deleted
		}

		private EntityState state;

		protected DocManagementEntity()
		{
			state = EntityState.New;
		}

		public void Delete()
		{
			state = EntityState.Deleted;
		}

		protected virtual void UpdateState()
		{
			if( State != EntityState.New )
				state = EntityState.Updated;
		}

		public virtual EntityState State
		{
			get { return state; }
			set { state = value; }
		}
		public virtual void Validate()
		{}
	}
}
