/*
 * Represents one user-defined group with an id, code, description and an edit status, loaded from
 * a DataRow and written out as XML. Populate binds the three attributes, marks the group Unchanged
 * and clears change flags. Valid, Changed and UndoChanges delegate to AbstractAttribute.
 * GenerateXML appends the group's values in the same order as the names GetXMLColumnNames returns,
 * and the owning collection uses both when it builds its save content.
 */
#region

using System.Data;
using System;

#endregion

namespace SYMETRO.Entities
{
    /// <summary>
    /// Summary description for FeesUserDefinedGroup.
    /// </summary>
    public class FeesUserDefinedGroup : IIDEntity, IValidateable
    {
        #region Private Attributes

        private IntegerAttribute baseGroupId = new IntegerAttribute();
        private StringAttribute code = new StringAttribute(1, 10);
        private StringAttribute description = new StringAttribute(1, 32);

        #endregion Private Attributes

        /// <summary>
        /// Status is kept outside the attribute objects and goes into the save XML as its integer
        /// value; callers set it to mark a group as Deleted or otherwise.
        /// </summary>
        private FeesEntityStatusEnum status;

        public FeesEntityStatusEnum Status
        {
            get { return status; }
            set { status = value; }
        }

        #region Public Properties

        public int BaseGroupId
        {
            get { return baseGroupId.Value; }
        }

        public string Code
        {
            // Code is upper-cased on both read and write. A value bound directly by Populate
            // bypasses this setter, but it is still returned upper-cased. A null value here throws
            // NullReferenceException from ToUpper.
            get { return code.Value.ToUpper(); }
            set { code.Value = value.ToUpper(); }
        }

        public string Description
        {
            get { return description.Value; }
            set { description.Value = value; }
        }

        #endregion Public Properties

        #region Attribute Properties

        public IntegerAttribute BaseGroupIdAttribute
        {
            get { return baseGroupId; }
        }

        public StringAttribute CodeAttribute
        {
            get { return code; }
        }

        public StringAttribute DescriptionAttribute
        {
            get { return description; }
        }

        #endregion Attribute Properties

        #region Constructor

        public FeesUserDefinedGroup()
        {
            initialiseAttributes();
        }

        #endregion Constructor

        #region Implementation of IInitialisable

        public void initialiseAttributes()
        {
        }
        #endregion Implementation of IInitialisable

        #region Implementation of IPopulateable

        public FeesUserDefinedGroup(DataRow dataRow)
        {
            Populate(dataRow);
        }

        public void Populate(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "base_group_id", this.BaseGroupIdAttribute);
            SqlBinding.BindAttribute(dataRow, "code", this.CodeAttribute);
            SqlBinding.BindAttribute(dataRow, "description", this.DescriptionAttribute);
            // A freshly loaded group counts as Unchanged until a caller sets another status.
            status = FeesEntityStatusEnum.Unchanged;
            AbstractAttribute.ClearChangeFlags(this);
        }

        #endregion Implementation of IPopulateable

        #region IIDEntity Members

        public int ID
        {
            get { return baseGroupId.Value; }
            set { baseGroupId.Value = value; }
        }

        #endregion IIDEntity Members

        #region IChangeable Members

        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
        }

        public bool Valid()
        {
            return AbstractAttribute.Valid(this);
        }

        public bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }

        public void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
        }

        #endregion IChangeable Members

        public void GenerateXML(DatabaseXMLParameter xmlParameter)
        {
            // Passes CodeAttribute as stored, not the upper-cased Code property, and casts the
            // status to its integer value. The argument order must match GetXMLColumnNames.
            xmlParameter.AppendData(
                BaseGroupIdAttribute,
                CodeAttribute,
                DescriptionAttribute,
                (int) status);
        }

        public static string[] GetXMLColumnNames()
        {
            // These four names line up with the four values GenerateXML appends, in the same
            // order, so adding a field means changing both.
            return new[]
			{
				"baseGroupId",
				"code",
				"description",
				"status"
			};
        }

    }
}
