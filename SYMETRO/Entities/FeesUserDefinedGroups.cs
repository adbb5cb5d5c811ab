/*
 * Holds a list of FeesUserDefinedGroup objects in a ListAttribute backed by an ArrayList, filled
 * from DataTable rows or from single DataRows. Changed, Valid and ClearChangeFlag combine the base
 * list's result with each group's own result. GetSaveXMLContent writes every group into one XML
 * parameter, labelled with the group column names.
 */
#region

using System;
using System.Collections;
using System.Data;

#endregion

namespace SYMETRO.Entities
{
    /// <summary>
    /// Summary description for FeesUserDefinedGroups.
    /// </summary>
    public class FeesUserDefinedGroups : ListAttribute
    {
        public FeesUserDefinedGroups()
        {
        }

        public FeesUserDefinedGroups(DataTable dataTable)
        {
            Populate(dataTable);
        }

        public void Populate(DataRow dataRow)
        {
            Value.Add(new FeesUserDefinedGroup(dataRow));
        }

        /// <summary>
        /// Rows are appended to any groups already present; the list is not cleared first.
        /// </summary>
        public void Populate(DataTable dataTable)
        {
            foreach (DataRow dataRow in dataTable.Rows)
            {
                Value.Add(new FeesUserDefinedGroup(dataRow));
            }
        }

        public bool Contains(FeesUserDefinedGroup group)
        {
            // Membership is decided by BaseGroupId, so a different object with the same id counts
            // as contained.
            foreach (FeesUserDefinedGroup existingGroup in Value)
            {
                if (existingGroup.BaseGroupId == group.BaseGroupId)
                {
                    return true;
                }
            }
            return false;
        }

        protected override bool isChanged()
        {
            return base.isChanged();
        }

        public bool Changed()
        {
            bool isChanged = false;
            isChanged = base.Changed();

            // Starts at the full count and drops one for each Deleted group, so any deleted group
            // makes the counts differ. For example, with three groups of which one is Deleted, 2
            // differs from 3 and the result is true.
            int intCount = Value.Count;
            foreach (FeesUserDefinedGroup group in Value)
            {
                isChanged = isChanged || group.Changed();
                if (group.Status == FeesEntityStatusEnum.Deleted)
                {
                    intCount--;
                }
            }

            if (intCount != Value.Count)
            {
                isChanged = true;
            }

            return isChanged;
        }

        public override bool Valid()
        {
            bool isValid = false;
            isValid = base.Valid();
            foreach (FeesUserDefinedGroup group in Value)
            {
                // Because of the short-circuiting &&, the remaining groups' Valid is not called
                // once any result is false.
                isValid = isValid && group.Valid();
            }

            return isValid;
        }

        public override void ClearChangeFlag()
        {
            base.ClearChangeFlag();
            foreach (FeesUserDefinedGroup group in Value)
            {
                group.ClearChangeFlags();
            }
        }

        public override void UndoChanges()
        {
            // Only the base list's changes are undone; the groups' own UndoChanges is not called
            // here.
            base.UndoChanges();
        }

        public virtual string GetSaveXMLContent()
        {
            DatabaseXMLParameter paramXML = new DatabaseXMLParameter();

            // Every group is written whatever its Status, so Deleted groups reach the save content
            // along with their status value.
            foreach (FeesUserDefinedGroup group in Value)
            {
                group.GenerateXML(paramXML);
            }

            return paramXML.XMLContent(FeesUserDefinedGroup.GetXMLColumnNames());
        }

        protected override IList createEmptyList()
        {
            return new ArrayList();
        }
    }
}
