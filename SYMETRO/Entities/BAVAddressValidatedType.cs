/*
 * Lookup entry for a validated address type; both constructors only pass through to
 * ExtendedDataLookup.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class BAVAddressValidatedType : ExtendedDataLookup
	{	
		public BAVAddressValidatedType() : base()
		{
		}
		
		public BAVAddressValidatedType(DataRow dataRow) : base(dataRow)
		{
		}

	}
}
