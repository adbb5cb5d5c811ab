/*
 * A pre-admission group is an AbstractGroup with three extra bound fields: an admission date, an
 * active state looked up among GroupCache's group states, and the year group it promotes to. The
 * default constructor marks the required fields and attaches the date validator. The row
 * constructor then runs Populate, which fills the base fields, binds the three extra columns and
 * clears the change flags.
 */
using System;

namespace SYMETRO.Entities
{
    public class PreAdmissionGroup : AbstractGroup, IIDEntity
    {
		private AttributesCollection attributes;
        protected DateAttribute groupStartDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate);
        /// <summary>
        /// Built on a delegate to GroupCache.GetGroupStates, so each call through it reads the
        /// cache's current group states.
        /// </summary>
        protected EntityAttribute activeStateLookup = new EntityAttribute(InformationDomainEnum.None, new AbstractCollectionReference(GroupCache.GetGroupStates), true);
        protected EntityAttribute promoteToGroupLookup = new EntityAttribute(InformationDomainEnum.None, new AbstractCollectionReference(GroupCache.GetYearGroups), true);
		
        /// <summary>
        /// Sets the validator and the required flags before any row is bound, so new groups and
        /// groups loaded through the row constructor both carry them.
        /// </summary>
        public PreAdmissionGroup()
            : base(BaseGroupTypeEnum.INTAKE)
        {
            SetDelegates();
            groupStartDate.Required = true;
            activeStateLookup.Required = true;
            ShortNameAttribute.Required = true;
            MemberQuotaAttribute.Required = true;
            PromoteToGroupLookupAttribute.Required = true;

            this.BaseGroupID = 0;
        }

        public PreAdmissionGroup(System.Data.DataRow row, System.Data.DataColumnCollection cols)
            : this()
        {
			Populate(row);
        }

        public void Populate(System.Data.DataRow row)
        {
            this.PopulateWithRow(this.BaseGroupType, row);
			// DateOfAdmission feeds GroupStartDate, Active feeds the state lookup and
			// PromoteToGroup feeds the year-group lookup.
			SqlBinding.BindAttribute(row, "DateOfAdmission", groupStartDate);
			SqlBinding.BindAttribute(row, "Active", activeStateLookup);
			SqlBinding.BindAttribute(row, "PromoteToGroup", promoteToGroupLookup);
			// Kept after all the binds so the values just loaded are not left marked as changes.
			ClearChangeFlags();
        }

	    private void SetDelegates()
	    {
	    	GroupStartDateAttribute.ValidationDelegate += new SYMETRO.Entities.Valid(StartDateValidator);
	    }

        public DateTime GroupStartDate { get { return groupStartDate.Value; } set { groupStartDate.Value = value; } }
        public GroupState ActiveStateLookup { get { return activeStateLookup.Value as GroupState; } set { activeStateLookup.Value = value; } }
        public YearGroup PromoteToGroupLookup { get { return promoteToGroupLookup.Value as YearGroup; } set { promoteToGroupLookup.Value = value; } }

        public DateAttribute GroupStartDateAttribute { get { return groupStartDate; } }
        public EntityAttribute ActiveStateLookupAttribute { get { return activeStateLookup; } }
        public EntityAttribute PromoteToGroupLookupAttribute { get { return promoteToGroupLookup; } }
		
        public AttributesCollection Attributes { get { return attributes; } }
		
        public void ClearChangeFlags() { AbstractAttribute.ClearChangeFlags(this); }
        public bool Valid() { return AbstractAttribute.Valid(this); }
        public bool Changed() { return AbstractAttribute.Changed(this); }
        public void UndoChanges() { AbstractAttribute.UndoChanges(this); }
		
        /// <summary>
        /// Fails only when no admission date is set, and records the failure text on the date
        /// attribute.
        /// </summary>
        private bool StartDateValidator()
        {
			if (GroupStartDateAttribute.IsNull)
			{
				GroupStartDateAttribute.ValidationFailureDescription = "Admission date cannot be empty";
				return false;
			}
			return true;
        }
    }

    public class PreAdmissionGroups : AbstractGroups
    {
        /// <summary>
        /// Each row is built with PreAdmissionGroup's own constructor, which sets the INTAKE type
        /// itself instead of receiving the collection's BaseGroupType as the sibling collections
        /// do.
        /// </summary>
        public PreAdmissionGroups(System.Data.DataTable table)
            : base(BaseGroupTypeEnum.INTAKE)
        {
            foreach (System.Data.DataRow row in table.Rows)
                Add(new PreAdmissionGroup(row, table.Columns));
        }

        public void Add(PreAdmissionGroup group)
        {
            base.Add(group);
        }

        public new PreAdmissionGroup Item(int index)
        {
            return (PreAdmissionGroup)base.Item(index);
        }

        public new PreAdmissionGroup Item(String code)
        {
            return (PreAdmissionGroup)base.ItemByCode(code);
        }
    }
}
