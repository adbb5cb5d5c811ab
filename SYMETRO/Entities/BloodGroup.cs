/*
 * Fixed blood-group lookup value built in memory, passing arguments straight to the base.
 */
using System;
using SYMETRO.Entities;

namespace SYMETRO.Entities
{
    public class BloodGroup : AbstractLookup
    {
        public BloodGroup(Int32 id, String code, String des, Boolean active)
            : base(id, code, des, active)
	    { }
    }
}
