using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// The kinds of record user-defined fields are defined for, by the code the definitions carry.
	/// </summary>
	public sealed class UDFSubEntityType
	{
		public static readonly string PERSON_STUDENT_CODE = "STUDENT";
		public static readonly string PERSON_CONTACT_CODE = "CONTACT";
		public static readonly string PERSON_PROSPECTIVE_PUPIL_CODE = "PROSPECT";
		public static readonly string ADMISSIONS_ENQUIRY_CODE = "ENQUIRY";

		private UDFSubEntityType()
		{
		}
	}

	/// <summary>
	/// The user-defined fields the school has set up, by the kind of record they are for; loaded
	/// once.
	/// </summary>
	public static class UDFCache
	{
		private static bool initialised;
		private static DataTable definitions = new DataTable();

		public static bool Initialised
		{
			get { return initialised; }
		}

		/// <summary>Takes the definitions (udf_id, sub_entity_code, description, active) from the first table.</summary>
		public static void Populate(DataSet data)
		{
			definitions = data.Tables.Count > 0 ? data.Tables[0] : new DataTable();
			initialised = true;
		}

		/// <summary>The active definitions for a kind of record.</summary>
		public static DataRow[] GetDefinitions(string subEntityCode)
		{
			ArrayList found = new ArrayList();
			foreach (DataRow row in definitions.Rows)
			{
				if (string.Equals(Convert.ToString(row["sub_entity_code"]).Trim(), subEntityCode, StringComparison.OrdinalIgnoreCase)
					&& (!definitions.Columns.Contains("active") || row["active"] is DBNull || SqlBinding.ToBool(row["active"])))
				{
					found.Add(row);
				}
			}
			return (DataRow[])found.ToArray(typeof(DataRow));
		}
	}

	/// <summary>
	/// The value of one user-defined field of one record.
	/// </summary>
	public class UDFValue
	{
		private int udfID;
		private int entityID;
		private string description;
		private StringAttribute value = new StringAttribute(0, 255, InformationDomainEnum.Personal);

		public UDFValue(int udfID, int entityID, string description)
		{
			this.udfID = udfID;
			this.entityID = entityID;
			this.description = description;
			value.Description = description;
		}

		public int UDFID
		{
			get { return udfID; }
		}

		public int EntityID
		{
			get { return entityID; }
		}

		public string Description
		{
			get { return description; }
		}

		public StringAttribute ValueAttribute
		{
			get { return value; }
		}

		public string Value
		{
			get { return value.Value; }
			set { this.value.Value = value; }
		}
	}

	/// <summary>
	/// The user-defined fields of one record, one value for each field defined for its kind.
	/// </summary>
	public class UDFValues : ListAttribute
	{
		public UDFValues() : base(InformationDomainEnum.Personal)
		{
		}

		/// <summary>An empty value for each field defined for the kind of record.</summary>
		public void Populate(string subEntityCode, int entityID)
		{
			Populate(subEntityCode, entityID, null);
		}

		/// <summary>A value for each field defined for the kind of record, taken from the rows (udf_id, value) where there is one.</summary>
		public void Populate(string subEntityCode, int entityID, DataTable values)
		{
			Value.Clear();
			foreach (DataRow definition in UDFCache.GetDefinitions(subEntityCode))
			{
				UDFValue udfValue = new UDFValue(Convert.ToInt32(definition["udf_id"]), entityID, Convert.ToString(definition["description"]));
				if (values != null)
				{
					foreach (DataRow row in values.Rows)
					{
						if (Convert.ToInt32(row["udf_id"]) == udfValue.UDFID)
						{
							SqlBinding.BindAttribute(row, "value", udfValue.ValueAttribute);
						}
					}
				}
				Value.Add(udfValue);
			}
			ClearChangeFlag();
		}

		protected override bool isChanged()
		{
			if (base.isChanged())
			{
				return true;
			}
			foreach (UDFValue udfValue in Value)
			{
				if (udfValue.ValueAttribute.Changed())
				{
					return true;
				}
			}
			return false;
		}

		public override void ClearChangeFlag()
		{
			base.ClearChangeFlag();
			foreach (UDFValue udfValue in Value)
			{
				udfValue.ValueAttribute.ClearChangeFlag();
			}
		}

		public override void UndoChanges()
		{
			base.UndoChanges();
			foreach (UDFValue udfValue in Value)
			{
				udfValue.ValueAttribute.UndoChanges();
			}
		}

		/// <summary>The values that changed (udf_id, entity_id, value), for the record's save.</summary>
		public string GetValuesSaveXMLContent()
		{
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach (UDFValue udfValue in Value)
			{
				if (udfValue.ValueAttribute.Changed())
				{
					parameter.AppendData(udfValue.UDFID, udfValue.EntityID, udfValue.ValueAttribute);
				}
			}
			return parameter.XMLContent("udf_id", "entity_id", "value");
		}
	}
}

namespace SYMETRO.Entities
{
	/// <summary>
	/// A simple lookup read from rows of an ID column, "code" and "description".
	/// </summary>
	public class CodeDescriptionCollection : AbstractCollection
	{
		public CodeDescriptionCollection()
		{
		}

		public CodeDescriptionCollection(DataTable table, string idColumn)
		{
			foreach (DataRow row in table.Rows)
			{
				Add(new CodeDescriptionEntity(Convert.ToInt32(row[idColumn]),
					table.Columns.Contains("code") ? Convert.ToString(row["code"]) : string.Empty,
					table.Columns.Contains("description") ? Convert.ToString(row["description"]) : string.Empty));
			}
		}
	}
}
