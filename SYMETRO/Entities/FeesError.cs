/*
 * Holds one fees validation error as four StringAttribute values: description, field name, old
 * value and new value. BuildSaveXML writes them into a DatabaseXMLParameter as one row.
 */
namespace SYMETRO.Entities
{

	public class FeesError
	{
		private StringAttribute errorDescription = new StringAttribute(0, 200, InformationDomainEnum.Unknown);
		private StringAttribute fieldName = new StringAttribute(0, 50, InformationDomainEnum.Unknown);
		private StringAttribute fieldOldValue = new StringAttribute(0, 100, InformationDomainEnum.Unknown);
		private StringAttribute fieldNewValue = new StringAttribute(0, 100, InformationDomainEnum.Unknown);

		public FeesError()
		{
		}

		// Error Description
		public string ErrorDescription
		{ get { return errorDescription.Value; } set { errorDescription.Value = value; } }
		public StringAttribute ErrorDescriptionAttribute
		{ get { return errorDescription; } }
		// End

		// Field Name
		public string FieldName
		{ get { return fieldName.Value; } set { fieldName.Value = value; } }
		public StringAttribute FieldNameAttribute
		{ get { return fieldName; } }
		// End

		// Field old value
		public string FieldOldValue
		{ get { return fieldOldValue.Value; } set { fieldOldValue.Value = value; } }
		public StringAttribute FieldoldValueAttribute
		{ get { return fieldOldValue; } }
		// End

		// Field new value
		public string FieldNewValue
		{ get { return fieldNewValue.Value; } set { fieldNewValue.Value = value; } }
		public StringAttribute FieldNewValueAttribute
		{ get { return fieldNewValue; } }
		// End


		public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
		{
			// The attributes are appended in this order, and GetSaveXMLColumnNames lists its names
			// in the same positions.
			xmlParameter.AppendData(errorDescription, fieldName, fieldOldValue, fieldNewValue);
		}

		/// <summary>
		/// The names pair by position with the values in BuildSaveXML, so a column added to one
		/// method must go in the same position in the other.
		/// </summary>
		public static string[] GetSaveXMLColumnNames()
		{
			return new string[] {"description", "field_name", "field_old_value", "field_new_value"};
		}
	}
}
