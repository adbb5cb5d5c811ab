namespace SYMETRO.Entities
{
	using System.Collections;
	using System.Data;

    /// <summary>
    /// This class manages a collection of Special arrangements.
    /// Derived from <see cref=" ListAttribute"/> as a convenience only as it simplifies the DataStream related methods of this class.
    /// There is no requirement that it forms part of the entity model.
    /// </summary>
    public class FeesSpecialArrangements : ListAttribute
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="domain"></param>
        public FeesSpecialArrangements(InformationDomainEnum domain) : base(domain)
        {
        }


        /// <summary>
		/// This method populates the collection from the supplied table by adding new
		/// <see cref=" FeesSpecialArrangement"/> entities from each row of the table. This method
		/// will clear the existing contents of the collection before population. If you need the contents of the 
		/// collection after it has been populated you should access it through its Value property.
		/// <param name="table"><see cref="DataTable"/> table to populate objects from</param>>
		/// </summary>
		public void Populate(DataTable table)
        {
            // Existing items are discarded first; a null table leaves the collection empty rather
            // than throwing.
            Value.Clear();
            if (table != null)
            {
                foreach ( DataRow row in table.Rows )
                {
                    Add(new FeesSpecialArrangement(row));
                }
            }
            // The collection's change flag is cleared so a fresh load does not read as an edit.
            ClearChangeFlag();
        }

        /// <summary>
        /// Inserts a special arrangement into the collection
        /// </summary>
        /// <param name="arrangement"></param>
        public void Add( FeesSpecialArrangement arrangement )
        {
            Value.Add( arrangement );
        }

        /// <summary>
        /// Returns an individual FeesSpecialArrangement
        /// </summary>
        /// <param name="itemIndex"></param>
        /// <returns></returns>
        public FeesSpecialArrangement Item( int itemIndex )
        {
            // Returns null instead of throwing if the item is not a FeesSpecialArrangement; an
            // index out of range still throws.
            return Value[itemIndex] as FeesSpecialArrangement;
        }

        /// <summary>
        /// Returns the current collection as an xml string ready for stored procedures to process as a DataStream
        /// </summary>
        public string GetSaveXMLContent()
        {
            DatabaseXMLParameter sqlBinding = new DatabaseXMLParameter();
            foreach ( FeesSpecialArrangement arrangement in Value )
            {
                arrangement.BuildSaveXML(sqlBinding);
            }
            return sqlBinding.XMLContent(FeesSpecialArrangement.GetSaveXMLColumnNames());
        } 
		/// <summary>
		/// Returns true if any arrangement in the collection has changed or has a status of 2. Used for change tracking. 
		/// </summary>
		public bool Changed()
		{
			bool changed = false;
			foreach (FeesSpecialArrangement arrangement in Value)
			{
                changed = changed || arrangement.Changed();
                // A status of 2 counts as changed even when no attribute changed, so such items
                // are always saved.
                if (arrangement.Status == 2)
                {
                    changed = true;
                }
			}
			return changed;
        }

        /// <summary>
        /// Implements the method defined in ListAttribute for creating a new ArrayList
        /// NOTE: (Can't create default empty list in a field-initializer as that is used by the base class constructor (ListAttribute))
        /// </summary>
        /// <returns></returns>
        protected override IList createEmptyList()
        {
            // Kept out of a field initializer because the base constructor calls this before
            // derived fields are initialised.
            return new ArrayList();
        }
    }
}
