using System;
using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Ignore)]
    public sealed class BAVBrowseSchools : ProcessBase
    {
        private bool readOnly;

        /// <summary>
        /// Whether the user can edit one of the schools, or is in view only mode.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
        }

        private BAVSchoolSummarys schools = new BAVSchoolSummarys();

        /// <summary>
        /// The Schools found by the search process.
        /// </summary>
        public BAVSchoolSummarys Schools
        {
            get
            {
                return schools;
            }
        }

        /// <summary>
        /// Constructor. Checks the permission to determine whether editable or not.
        /// </summary>
        public BAVBrowseSchools()
        {
            if (!Cache.ProcessAvailable("ViewHomeSchool")
                && !Cache.ProcessAvailable("EditHomeSchool")
                )
            {
                throw new ProcessUnavailableException("You do not have enough rights to view school details");
            }
            ProcessPermission permission = Cache.ProcessPermissions["EditHomeSchool"];
            readOnly = ( permission == null || permission.ReadOnly || !Cache.ProcessAvailable("EditHomeSchool") );
        }

        /// <summary>
        /// Loads schools from the database into the Schools collection.
        /// </summary>
        /// <param name="schoolName">The school name to search for</param>
        /// <param name="purposeID">The purpose by which to search, or 0 for all purposes</param>
        [DatabaseCommandCreator.DatabaseCommand(
             @"exec symetro.sta_pix_bav_OtherSchool_browse @school_name, @purpose_id")]
        public void BAMLoadSchools(string schoolName,
                                    int purposeID)
        {
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.Text;
            DatabaseCommandCreator.addCommandParameter(cmd, "@school_name", ReplaceWildcards(schoolName));
            DatabaseCommandCreator.addCommandParameter(cmd, "@purpose_id", (purposeID == 0 ? (object)DBNull.Value : purposeID));
            Schools.Load(Cache.CurrentDatabase.RetrieveDataTable(cmd));
        }

        /// <summary>
        /// Replaces all instances of the wildcard for any number of characters with the one used in the database.
        /// </summary>
        /// <param name="val">The string to make the replacement in.</param>
        /// <returns>The same string with the correct wildcard.</returns>
        public string ReplaceWildcardAny(string val)
        {
            if (val == null)
            {
                return val;
            }
            return val.Replace(Cache.WildcardAny, Cache.CurrentDatabase.WildcardAny);
        }

        /// <summary>
        /// Replaces all instances of the wildcard for a single character with the one used in the database.
        /// </summary>
        /// <param name="val">The string to make the replacement in.</param>
        /// <returns>The same string with the correct wildcard.</returns>
        public string ReplaceWildcardSingle(string val)
        {
            if (val == null)
            {
                return val;
            }
            return val.Replace(Cache.WildcardSingle, Cache.CurrentDatabase.WildcardSingle);
        }

        /// <summary>
        /// Replaces all instances of the any and single wildcards with the one used in the database.
        /// </summary>
        /// <param name="val">The string to make the replacement in.</param>
        /// <returns>The same string with the correct wildcard.</returns>
        public string ReplaceWildcards(string val)
        {
            if (val == null)
            {
                return val;
            }
            return ReplaceWildcardSingle(ReplaceWildcardAny(val));
        }
    }
}
