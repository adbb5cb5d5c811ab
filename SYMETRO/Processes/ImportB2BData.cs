/*
 * Wraps the import stored procedures. CheckMessage reads one status row into a boolean that
 * HasAllDataMessage exposes. Import runs the import procedure in a transaction with a long timeout
 * and turns database failures into warning messages instead of exceptions. CanImportB2BData is a
 * static gate on permission and process availability.
 */
using System.Data;
using System.Data.Common;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;
using SYMETRO.Processes;
using ThirdPartyPublicationAttribute = SYMETRO.Entities.ThirdPartyPublicationAttribute;


namespace SYMETRO.Processes
{
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.TPP_PUBLIC)]
	public sealed class ImportB2BData : AbstractProcess
	{
		private BoolAttribute hasAllDataMessage = new BoolAttribute(InformationDomainEnum.NoVal);

		public ImportB2BData() : base() 
		{
		}
		
		public bool HasAllDataMessage
		{
			get
			{
				return hasAllDataMessage.Value;
			}	
		}	
	
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.per_pix_ImportB2BData_CheckMessage")]
		public void CheckMessage()
		{
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			DataTable runTable = Cache.CurrentDatabase.RetrieveDataTable(cmd);
			DataRow r = runTable.Rows[0];
			
			SqlBinding.BindAttribute(r, "import_all_data_status", hasAllDataMessage);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.per_pix_ImportB2BData_Import")]
		public void Import()
		{
			try
			{
				IDbCommand cmd = createDatabaseCommandFromAttribute();
				cmd.CommandType = CommandType.StoredProcedure;
				// CommandTimeout is in seconds, so 1800 gives the procedure 30 minutes before the
				// command gives up.
				cmd.CommandTimeout = 1800;
				
				using ( DatabaseTransaction t = new DatabaseTransaction())
				{				
					Cache.CurrentDatabase.ExecuteNoResult(cmd);	
					t.Commit();
				}			
			}
			catch(DatabaseException de)
			{
				// The failure is only reported as a status warning and the method returns
				// normally, so callers cannot tell success from failure by the call alone.
				Cache.StatusMessage(de.Message, UserMessageEventEnum.US_WARNING);		
				return;
			}
		}
		
		public static bool CanImportB2BData()
		{
			ProcessPermission pp = Cache.ProcessPermissions.Item("ImportB2BData");
			bool result = !(pp == null || pp.ReadOnly || (Cache.ProcessAvailable("ImportB2BData") == false ));
			return result;
		}
	}
}
