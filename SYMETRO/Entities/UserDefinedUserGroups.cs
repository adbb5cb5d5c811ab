using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Class implementing a UserDefinedGroup
    /// </summary>
    public class UserDefinedGroup : AbstractGroup
    {
        /// <summary>
        /// Constructs a new, empty, UserDefinedGroup
        /// </summary>
        public UserDefinedGroup()
            : base(BaseGroupTypeEnum.USERDEF)
        {
        }

        /// <summary>
        /// Constructs a new UserDefinedGroup with a given BaseGroupType from a given
        /// DataRow
        /// </summary>
        /// <param name="type">The BaseGroupType for the new UserDefinedGroup</param>
        /// <param name="row">The DataRow from which the new UserDefinedGroup is to be constructed</param>
        public UserDefinedGroup(BaseGroupType type, DataRow row)
            : base(type, row)
        {
        }
    }


    /// <summary>
	/// A collection of UserDefinedGroups.
	/// </summary>
	public class UserDefinedGroups:AbstractGroups
	{
        /// <summary>
        /// Constructs a new collection of UserDefinedGroups from a given DataTable
        /// </summary>
        /// <param name="table">The given DataTable</param>
		public UserDefinedGroups(DataTable table)
            : base(BaseGroupTypeEnum.USERDEF)
		{
			// iterate through the DataRows of the table
            foreach (DataRow row in table.Rows)
            {
                // add the new UserDefinedGroup into the collection
                // it's constructed from the BaseGroupType and the each
                // of the rows of the table
				Add(new UserDefinedGroup(this.BaseGroupType, row));
			}
		}

        /// <summary>
        /// Adds a given UserDefinedGroup into the collection of UserDefinedGroups
        /// </summary>
        /// <param name="group">The UserDefinedGroup to be added</param>
        public new void Add(UserDefinedGroup group)
        {
            // Declared with new rather than override, so a call made through an AbstractGroups
            // reference goes to the base Add and skips this typed overload.
            base.Add(group);
        }

        /// <summary>
        /// Wrapper method to get the UserDefinedGroup at the specified index
        /// of the internal list of UserDefinedGroups
        /// </summary>
        /// <param name="index">The specified index</param>
        /// <returns>The UserDefinedGroup at the specified index</returns>
        public new UserDefinedGroup Item(int index)
        {
            // The cast throws if the item at that index is not a UserDefinedGroup.
            return (UserDefinedGroup)base.Item(index);
        }

        /// <summary>
        /// Wrapper method to get the UserDefinedGroup having a given code
        /// </summary>
        /// <param name="code">The given code</param>
        /// <returns>The UserDefinedGroup having the given code</returns>
        public new UserDefinedGroup Item(string code)
        {
            // Returns null when no group has the code, provided ItemByCode returns null in that
            // case; any other type throws on the cast.
            return (UserDefinedGroup)base.ItemByCode(code);
        }
    }
}
