using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;
namespace SYMETRO.Processes
{
    /// <summary>
    /// EmployeeCache Class
    /// Populates the Cache used by Employee as per the scripts provided from SQL
    /// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Public)]
    public sealed class EmployeeCache : DatabaseCommandCreator
    {
        #region Public Methods

        /// <summary>
        /// Populate the EmployeeCache, but only if it has not already been populated.
        /// </summary>
        public static void Populate()
        {
            // The check uses the entity cache's flag, so every process shares a single load.
            if (!SYMETRO.Entities.EmployeeCache.Initialised)
                populate();
        }

        /// <summary>
        /// Repopulate the cache.
        /// </summary>
        public static void Repopulate()
        {
            populate();
        }

        #endregion [Public Methods]


        #region Private Methods
        /// <summary>
        /// Populates the EmployeeCache by calling the respective SP.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.per_pix_EmployeeCache_Populate")]
        private static void populate()
        {
            // The owning type is passed so the stored procedure name is read from the attribute on
            // this method.
            IDbCommand command = createDatabaseCommandFromAttribute(typeof(EmployeeCache));
            command.CommandType = CommandType.StoredProcedure;

            DataSet res = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(command);
            SYMETRO.Entities.EmployeeCache.Populate(res);
        }

        #endregion [Private Methods]


        #region Reflection Constructor
        /// <summary>
        /// Reflection constructor</summary>
        public EmployeeCache() { }
        #endregion [Reflection Constructor]
    }
}
