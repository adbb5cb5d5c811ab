/*
 * Extended lookup collection that numbers display orders on insertion and looks items up by
 * external or category code, scanning in collection order into new AbstractCollection results.
 */
using System;
using System.Collections.Generic;

namespace SYMETRO.Entities
{
    public class ExtendedDataLookups : AbstractCollection
    {
        public ExtendedDataLookups()
        {
        }

        public void Add( ExtendedDataLookup lookup )
        {
            // The cast selects the base Add overload; without it this call would resolve back to
            // this method.
            Add( (IIDCodeDescriptionEntity) lookup );
            // Count already includes the new item, so an unordered first item gets display order 1
            // and a third gets 3.
            if ( lookup.DisplayOrderAttribute.IsNull )
                lookup.DisplayOrder = Count;
        }

        public virtual ExtendedDataLookup DefaultItemByExternalCode( String externalCode )
        {
            List<ExtendedDataLookup> activeMatches = null;

            if ( !String.IsNullOrEmpty( externalCode ) )
            {
                AbstractCollection matches = ItemsByExternalCode( externalCode );
                List<ExtendedDataLookup> allMatches = new List<ExtendedDataLookup>();
                foreach ( ExtendedDataLookup lookup in matches )
                {
                    allMatches.Add( lookup );
                }

                // Preference order: the only active match, else the only match whose Code equals
                // the external code, else the first match; null or empty input returns null.
                activeMatches = allMatches.FindAll( delegate( ExtendedDataLookup lookup ) { return lookup.Active; } );
                if ( activeMatches.Count == 1 )
                    return activeMatches[0];
                // Example: with two active matches, one coded like the external code, the first
                // test fails and that one is returned here.
                activeMatches = allMatches.FindAll( delegate( ExtendedDataLookup lookup ) { return lookup.Code == externalCode; } );
                if ( activeMatches.Count == 1 )
                    return activeMatches[0];
                if ( allMatches.Count > 0 )
                    return allMatches[0];
            }

            return null;
        }

        public virtual AbstractCollection ItemsByCategoryCode( String categoryCode )
        {
            AbstractCollection matches = new AbstractCollection();

            foreach ( ExtendedDataLookup lookup in this )
                if ( lookup.CategoryCode.Equals( categoryCode ) )
                    matches.Add( lookup );

            return matches;
        }

        public virtual AbstractCollection ItemsByExternalCode( String externalCode )
        {
            AbstractCollection matches = new AbstractCollection();

            foreach ( ExtendedDataLookup lookup in this )
                if ( lookup.ExternalCode.Equals( externalCode ) )
                    matches.Add( lookup );

            return matches;
        }
    }
}
