/*
 * Loads the address candidates for one person through a stored procedure. Only home-type rows are
 * kept from the first result table, and they are handed with the second table to a
 * PersonAddressCollection loaded as staff.
 */
using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;
using SYMETRO.Processes;
using ThirdPartyPublicationAttribute = SYMETRO.Entities.ThirdPartyPublicationAttribute;


namespace SYMETRO.Processes
{
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.TPP_PUBLIC)]	
	public sealed class FindMatchedAddress : ProcessBase
	{
		private const int TABLE_RESIDENCIES = 0;
		private const int TABLE_COHABITEES = 1;
		
		public FindMatchedAddress() : base() 
		{			
			LookupCache.Populate();
			PersonCache.Populate();		
		}	

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.per_pix_FindMatchedAddress_LoadNearestAddresses")]
		public PersonAddressCollection LoadNearestAddresses(int personId)
		{
			PersonAddressCollection pacreturn = new PersonAddressCollection();
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			
			DatabaseCommandCreator.addCommandParameter(cmd, "@person_id", personId);
			DataSet dataset = Cache.CurrentDatabase.RetrieveDataSet(cmd);
			DataTable resultTable = new DataTable();			
			// Clone copies the schema without rows, so the filtered rows can be imported into a
			// table of the same shape.
			resultTable = dataset.Tables[0].Clone();
			// Rows whose address_type is not 'H' are dropped; the second table is passed on
			// unfiltered.
			foreach (DataRow dr in dataset.Tables[0].Select("address_type = 'H'"))
			{
				resultTable.ImportRow(dr);	
			}
			pacreturn.Load(resultTable, dataset.Tables[1], PersonType.Staff);		
			return pacreturn;
		}
	}
}
