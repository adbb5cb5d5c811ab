namespace SYMETRO.Entities
{
    /// <summary>
    /// Summary description for ChildCareProvidedForOtherSchools. Holds the
    /// yes, no and unknown values.
    /// </summary>
    public class ChildCareProvidedForOtherSchools : AbstractCollection
    {
        public ChildCareProvidedForOtherSchools()
            : base()
        {
            // the code is the first letter of the enum name and the description is the full name,
            // for example Yes gives "Y" and "Yes". Renaming a member changes its code, and the
            // three names must keep distinct first letters.
            Add( new ChildCareProvidedForOtherSchool( ChildCareProvided.Yes,     ChildCareProvided.Yes.ToString()[0].ToString(),
                                                                                      ChildCareProvided.Yes.ToString(),     true ) );
            Add( new ChildCareProvidedForOtherSchool( ChildCareProvided.No,      ChildCareProvided.No.ToString()[0].ToString(),
                                                                                      ChildCareProvided.No.ToString(),      true ) );
            Add( new ChildCareProvidedForOtherSchool( ChildCareProvided.Unknown, ChildCareProvided.Unknown.ToString()[0].ToString(),ChildCareProvided.Unknown.ToString(), true ) );
        }

     /// <summary>
     /// Gets the child care provided at the (zero-based) index within this collection.
     /// </summary>
     /// <param name="index">0..n used by foreach and other general loop processors.</param>
     /// <returns>null or a child care provided.</returns>
        public ChildCareProvidedForOtherSchool Item( int index )
        {
            // `as` returns null for an item of another type instead of throwing.
            return base.Item( index ) as ChildCareProvidedForOtherSchool;
        }
    }
}
