using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Represents a default base group. Description is 32 characters.
    /// Note domains are not specified, this must be overridden in concrete class.
    /// </summary>
    [ System.Diagnostics.DebuggerDisplay("BaseGroupID={lookupValueID}, Code={code}, ShortName={shortName}, Description={description}, Active={active}") ]
    public abstract class AbstractGroupLookup : AbstractUserLookup, IComparable
    {
        //--------------------------------------------------------------------//
        // properties																																					//
		#region properties
		//--------------------------------------------------------------------//
        protected readonly StringAttribute shortName = new StringAttribute(InformationDomainEnum.DinnerMoney);

        protected AbstractGroupLookup()
        {
            // The base group description is limited to 32 characters; subclasses may change this
            // after this constructor runs.
            description.MaxLength = 32;
        }

        /// <summary>
        /// Public constructor from database.
        /// </summary>
        /// <param name="dataRow">DataRow from which the group is populated.</param>
        protected AbstractGroupLookup(DataRow dataRow) : this()
        {
            populate(dataRow);
        }

        /// <summary>
        /// Short Name Attribute.
        /// </summary>
        public StringAttribute ShortNameAttribute
        {
            get { return this.shortName; }
        }

        /// <summary>
        /// Name Attribute.
        /// </summary>
        public string ShortName
        {
            get { return shortName.Value; }

            set { shortName.Value = value; }
        }

        /// <summary>
        /// Item's index in the global cache.
        /// </summary>
        public abstract int Index
        {
            get;
        }
        #endregion

        //--------------------------------------------------------------------//
        // protected methods																																	//
		#region protected methods
		//--------------------------------------------------------------------//	

        /// <summary>Populate group from database.</summary>
        protected override void populate(DataRow dataRow)
        {
            base.populate(dataRow);
            SqlBinding.BindAttribute(dataRow, "short_name", shortName);
        }
		
		/// <summary>
		/// All group lookups bind their ID from the "base_group_id" column.
		/// </summary>
		internal override string LookupValueIDColumnName {
			get { return "base_group_id"; }
		}

        /// <summary>
        /// Orders groups by their position in the global cache, not by code or name. Null sorts
        /// first; a group missing from the cache has index -1 and sorts before every cached one.
        /// </summary>
        int IComparable.CompareTo(object obj) {
            if (obj == null) {
                return 1;
            }
            // Comparing with a non-group throws rather than returning an arbitrary order.
            if (!(obj is AbstractGroupLookup)) {
                throw new ArgumentException("Object must be of type AbstractGroupLookup.");
            }

            AbstractGroupLookup item = (AbstractGroupLookup)obj;
            return this.Index.CompareTo(item.Index);
        }

        /// <summary>
        /// Appends the base group ID to the save XML.
        /// </summary>
        /// <param name="xmlParameter">The XML parameter being built for the save.</param>
        public void BuildBaseGroupIDSaveXML(DatabaseXMLParameter xmlParameter)
        {
            // Appends only the ID value; the caller supplies column names when the XML is
            // finished.
            xmlParameter.AppendData(lookupValueID);
        }
        #endregion
	}
}
