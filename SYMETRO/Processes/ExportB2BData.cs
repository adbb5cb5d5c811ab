/*
 * Wraps two stored procedures in a process object. CheckMessage reads one status row and binds
 * three of its columns into boolean attributes, which the read-only properties expose. Export runs
 * the export procedure inside a database transaction. The flags reflect the database only after
 * CheckMessage has run. The static CanExportB2BData check needs no instance and combines the
 * permission entry with process availability.
 */
using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;
using SYMETRO.Processes;
using ThirdPartyPublicationAttribute = SYMETRO.Entities.ThirdPartyPublicationAttribute;


namespace SYMETRO.Processes
{
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.TPP_PUBLIC)]
	public sealed class ExportB2BData : AbstractProcess
	{
		private BoolAttribute hasDataInSuspense = new BoolAttribute(InformationDomainEnum.NoVal);
		private BoolAttribute hasDataInExport = new BoolAttribute(InformationDomainEnum.NoVal);
		private BoolAttribute hasDataInImport = new BoolAttribute(InformationDomainEnum.NoVal);

		public ExportB2BData() : base() 
		{
		}
		
		public bool HasDataInSuspense
		{
			get
			{
				return hasDataInSuspense.Value;
			}	
		}
		
		public bool HasDataInExport
		{
			get
			{
				return hasDataInExport.Value;
			}	
		}
		
		public bool HasDataInImport
		{
			get
			{
				return hasDataInImport.Value;
			}	
		}	
	
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.per_pix_ExportB2BData_CheckMessage")]
		public void CheckMessage()
		{
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			DataTable runTable = Cache.CurrentDatabase.RetrieveDataTable(cmd);
			// Only the first row is read; an empty result makes Rows[0] throw before any flag is
			// bound.
			DataRow r = runTable.Rows[0];
			
			SqlBinding.BindAttribute(r, "has_data_in_suspense", hasDataInSuspense);
			SqlBinding.BindAttribute(r, "has_data_in_export", hasDataInExport);
			SqlBinding.BindAttribute(r, "has_data_in_import", hasDataInImport);	
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.per_pix_ExportB2BData_Export")]
		public void Export()
		{
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;

			using ( DatabaseTransaction t = new DatabaseTransaction())
			{				
				Cache.CurrentDatabase.ExecuteNoResult(cmd);	
				// Commit runs only when the procedure returned without throwing; an exception
				// leaves the using block without reaching it.
				t.Commit();
			}			
		}
		
		public static bool CanExportB2BData()
		{
			ProcessPermission pp = Cache.ProcessPermissions.Item("ExportB2BData");
			// True only when a permission entry exists, it is not read-only and the process is
			// available; a missing entry short-circuits before ReadOnly is touched.
			bool result = !(pp == null || pp.ReadOnly || (Cache.ProcessAvailable("ExportB2BData") == false ));
			return result;
		}
	}
}
