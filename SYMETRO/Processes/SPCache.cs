using System.Data;
using System.Xml.Xsl;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// A cache of Staffing Profile data which changes rarely and all the data of which will be required during normal use.
	/// </summary>
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Full)]
    public sealed class SPCache : DatabaseCommandCreator
	{
        /// <summary>
        /// Populate the cache if it has not yet bee populated.
        /// </summary>
        public static void Populate() 
        {
            // The shared lookup cache is filled first, presumably because the staffing profile
            // data relies on it.
            if (!SYMETRO.Entities.LookupCache.Initialised)
                LookupCache.Populate();
            // Loads only once per process; Repopulate forces a reload.
            if (!SYMETRO.Entities.SPCache.Initialised)
                populateData();
        }

        /// <summary>
        /// Populate the cache with new data
        /// </summary>
        public static void Repopulate()
        {
            populateData();
        }

        [DatabaseCommand("symetro.per_pix_SPCache_Populate")]
        private static void populateData()
        {
			IDbCommand cmd =createDatabaseCommandFromAttribute(typeof(SPCache));
            cmd.CommandType = CommandType.StoredProcedure;

            // The whole result set goes to the entity cache, which decides how to read its tables.
            DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd);
            SYMETRO.Entities.SPCache.Populate(dataSet);
        }

	}
}
