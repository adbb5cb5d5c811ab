/*
 * Lookup entry for an address type. It is built either from a lookup row with lookup_value_id,
 * code, description and active columns, or from explicit values.
 */
using SYMETRO.Entities;
using System.Data;

namespace SYMETRO.Entities
{	
	public class BAVAddressType : AbstractDataLookup, IIDCodeDescriptionInactiveEntity
	{
		public BAVAddressType() : base()
		{}

		public BAVAddressType( DataRow datarow )
		{
			SqlBinding.BindAttribute(datarow, "lookup_value_id", id);
			SqlBinding.BindAttribute(datarow, "code", code);
			SqlBinding.BindAttribute(datarow, "description", description);
			SqlBinding.BindAttribute(datarow, "active", active);
		}

		/// <summary>
		/// Entries built from explicit values are marked active.
		/// </summary>
		public BAVAddressType(int lookupValueId, string lookupCode, string lookupDescription) : this()
		{
			ID = lookupValueId;
			Code = lookupCode;
			Description = lookupDescription;
			Active = true;
		}
	}
}
