
/*
 * Wraps a single role choice in an entity attribute whose allowed values come from
 * LookupCache.GetRoles. Change tracking, validation and undo are delegated to AbstractAttribute
 * over this object's attributes.
 */
namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesPersonBrowse.
	/// </summary>
	public class FeesPersonBrowse : ExtendedAbstractEntity
	{
		private EntityAttribute rolesAttribute = new EntityAttribute(InformationDomainEnum.Database,new AbstractCollectionReference(LookupCache.GetRoles));
		 
		#region Properties
		/// <summary>
		/// Null when no role is chosen or the value is not a Role, because of the as cast.
		/// </summary>
		public Role FeesRole
		{
			get
			{
				return rolesAttribute.Value as Role;
			}
		}
		#endregion

		#region Attributes
		public EntityAttribute RolesAttribute
		{
			get{return rolesAttribute;}
		}
		#endregion

		public FeesPersonBrowse()
		{
		}
		public FeesPersonBrowse(System.Data.DataRow dataRow) 
		{
			Populate(dataRow);
		}

		#region Populate Methods
		public override void Populate(System.Data.DataRow dataRow)
		{
		}
		#endregion

		#region Method overrides
        
		public override void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}
		public bool Valid()
		{
			return AbstractAttribute.Valid(this);
		}
		public override bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}
		public override void UndoChanges() 
		{
			AbstractAttribute.UndoChanges(this);
		}
		#endregion
	}
}
