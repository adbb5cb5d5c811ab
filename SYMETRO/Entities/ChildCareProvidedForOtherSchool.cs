/*
 * In-memory child-care lookup value whose enum argument is cast to Int32 as its ID.
 */
using System;

namespace SYMETRO.Entities
{
    public class ChildCareProvidedForOtherSchool : AbstractLookup
    {
        public ChildCareProvidedForOtherSchool(ChildCareProvided id, String code, String description, Boolean active)
            : base((Int32) id, code, description, active)
        {
        }
    }
}
