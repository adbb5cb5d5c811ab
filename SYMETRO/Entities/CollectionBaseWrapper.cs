using System;
using System.Collections;

namespace SYMETRO.Entities
{
    /// <summary>
    /// makes custom classes provide the IIDCodeDescriptionEntity interface for lists.
    /// </summary>
    public class CollectionBaseWrapper : AbstractCollection
    {
        /// <summary>
        /// BindEnumeratedListToGrid( CollectionBase list ) - only provides the IIDCodeDescriptionEntity to CollectionBase classes.
        /// so use this class as a wrapper to provide that functionality.
        /// </summary>
        public CollectionBaseWrapper( CollectionBase collection )
            : base()
        {
            foreach ( Object baseObject in collection )
            {
                // every element must implement IIDCodeDescriptionEntity, otherwise this cast
                // throws InvalidCastException.
                IIDCodeDescriptionEntity entity = (IIDCodeDescriptionEntity)baseObject;
                // entries with a null or empty code are left out, so the wrapper can hold fewer
                // items than the source.
                if (!String.IsNullOrEmpty(entity.Code))
                    Add( entity );
            }
        }

    }
}
