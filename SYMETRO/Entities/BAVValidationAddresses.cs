using System.Collections;
using System.Data;
using System.Xml;

using SYMETRO.Entities;

namespace SYMETRO.Entities
{
	/// <summary>
	/// The addresses of a validation batch, one for each row, with their change tracking, their
	/// save XML (each address's ID and tick) and their report XML.
	/// </summary>
	public class BAVValidationAddresses : ListAttribute
	{
		public ValidationErrors ValidationErrors = new ValidationErrors();

		public BAVValidationAddresses(DataTable dataTable) : base(InformationDomainEnum.ToolsDatabase)
		{
			foreach (DataRow row in dataTable.Rows)
			{
				Value.Add(new BAVValidationAddress(row));
			}
		}

		public void ClearChangeFlags()
		{
			ClearChangeFlag();
		}

		public override void ClearChangeFlag()
		{
			base.ClearChangeFlag();
			foreach (BAVValidationAddress address in Value)
			{
				AbstractAttribute.ClearChangeFlags(address);
			}
		}

		public override void UndoChanges()
		{
			base.UndoChanges();
			foreach (BAVValidationAddress address in Value)
			{
				AbstractAttribute.UndoChanges(address);
			}
		}

		protected override bool isChanged()
		{
			if (base.isChanged())
			{
				return true;
			}
			foreach (BAVValidationAddress address in Value)
			{
				if (AbstractAttribute.Changed(address))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Checks every address, keeping the errors found in ValidationErrors.
		/// </summary>
		public override bool Valid()
		{
			ValidationErrors.Clear();
			bool valid = base.Valid();
			foreach (BAVValidationAddress address in Value)
			{
				valid &= AbstractAttribute.Valid(address, ValidationErrors);
			}
			return valid;
		}

		public string GetSaveXML()
		{
			DatabaseXMLParameter xml = new DatabaseXMLParameter();
			foreach (BAVValidationAddress address in Value)
			{
				xml.AppendData(new object[] { address.ID, SqlBinding.BoolToTF(address.Validated) });
			}
			return xml.XMLContent(new string[] { "bav_address_id", "validated" });
		}

		/// <summary>
		/// Writes an Addresses element holding an Address element for each address.
		/// </summary>
		public void GenerateXml(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("Addresses");
			foreach (BAVValidationAddress address in Value)
			{
				xmlWriter.WriteStartElement("Address");
				xmlWriter.WriteAttributeString("Name", address.Name);
				xmlWriter.WriteAttributeString("Address", address.Description);
				xmlWriter.WriteAttributeString("Postcode", address.Postcode);
				xmlWriter.WriteAttributeString("AddressType", address.AddressType);
				xmlWriter.WriteAttributeString("Validated", SqlBinding.BoolToTF(address.Validated));
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
		}
	}
}
