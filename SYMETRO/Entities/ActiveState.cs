/*
 * Active-state lookup that keeps its construction code apart and exposes it read-only.
 */
using System;
using SYMETRO.Entities;

namespace SYMETRO.Entities
{
    public class ActiveState :  AbstractLookup
    {
        private string statusCode;
        public ActiveState(Int32 id, String code, String des, Boolean active)
            : base(id, code, des, active)
	    {
            statusCode = code;
        }

        /// <summary>
        /// Returns the construction code; later base Code assignments leave it unchanged.
        /// </summary>
        public string Code
        {
            get
            {
                return statusCode;
            }
        }
    }
}
