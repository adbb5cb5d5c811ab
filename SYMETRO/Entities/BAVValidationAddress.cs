using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Entities
{
	/// <summary>
	/// One address of a validation batch as the validation run left it: the address held now
	/// ("Existing") or one the run found for it, with the user's tick for the one to keep.
	/// </summary>
	public class BAVValidationAddress : IIDEntity
	{
		private IntegerAttribute bavAddressID	= new IntegerAttribute(InformationDomainEnum.ToolsDatabase);
		private IntegerAttribute addressID		= new IntegerAttribute(InformationDomainEnum.ToolsDatabase);
		private StringAttribute name			= new StringAttribute(InformationDomainEnum.ToolsDatabase);
		private StringAttribute address			= new StringAttribute(InformationDomainEnum.ToolsDatabase);
		private StringAttribute postcode		= new StringAttribute(InformationDomainEnum.ToolsDatabase);
		private EntityAttribute addressType		= new EntityAttribute(InformationDomainEnum.ToolsDatabase, new AbstractCollectionReference(BAVCache.BAVAddressType));
		private BoolAttribute validated			= new BoolAttribute(InformationDomainEnum.ToolsDatabase);

		public BAVValidationAddress(DataRow row)
		{
			SqlBinding.BindAttribute(row, "bav_address_id", bavAddressID);
			SqlBinding.BindAttribute(row, "address_id", addressID);
			SqlBinding.BindAttribute(row, "name", name);
			SqlBinding.BindAttribute(row, "address", address);
			SqlBinding.BindAttribute(row, "postcode", postcode);
			SqlBinding.BindAttribute(row, "address_type_id", addressType);
			SqlBinding.BindAttribute(row, "validated", validated);
		}

		/// <summary>
		/// The ID of this address in the batch.
		/// </summary>
		public int ID
		{
			get { return bavAddressID.Value; }
			set { bavAddressID.Value = value; }
		}

		public string Description
		{
			get { return address.Value; }
		}

		public string Name
		{
			get { return name.Value; }
		}

		public string Postcode
		{
			get { return postcode.Value; }
		}

		/// <summary>
		/// The description of the address type (one of BAVCache.BAVAddressTypes), or null.
		/// </summary>
		public string AddressType
		{
			get { return addressType.Value == null ? null : addressType.Value.Description; }
		}

		public bool Validated
		{
			get { return validated.Value; }
			set { validated.Value = value; }
		}
	}
}
