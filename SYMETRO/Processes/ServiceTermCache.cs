/*
 * Reloads the entity-side ServiceTermCache from a stored procedure, but only when it was never
 * initialised or its DataChanged flag is set, as EditSuperannuation does after a successful save.
 */
using System;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;
using System.Data;

namespace SYMETRO.Processes
{
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Type)]
    public sealed class ServiceTermCache : DatabaseCommandCreator
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.per_pix_ServiceTermCache_Populate")]
        public static new void Populate()
        {
            // When neither condition holds, the method returns without touching the database.
            if (!SYMETRO.Entities.ServiceTermCache.Initialised || SYMETRO.Entities.ServiceTermCache.DataChanged)
            {
                IDbCommand cmd = createDatabaseCommandFromAttribute(typeof(ServiceTermCache));
                cmd.CommandType = CommandType.StoredProcedure;
                DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd);
                SYMETRO.Entities.ServiceTermCache.Populate(ds);
            }
        }
    }
}
