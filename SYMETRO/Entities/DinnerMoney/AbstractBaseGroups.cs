/*
 * Holds a sorted set of base group IDs read from the child rows of a data row, and turns them into
 * save XML or a comma-separated list of short names. PopulateByID clears the list, fills it and
 * sorts it. ToString sorts again before joining, so the output order follows the items' own
 * comparison.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace SYMETRO.Entities.DinnerMoney
{
	public abstract class AbstractBaseGroups : AbstractCollection
	{
		#region Constructors

		protected AbstractBaseGroups() { }

		#endregion Constructors

		#region Methods

		public void PopulateByID(DataRow dataRow, DataRelation dataRelation, AbstractCollectionReference validValuesDelegate)
		{
			Clear();
			// One attribute instance is reused for every child row, and each bind overwrites its
			// Value before that value is added.
			EntityAttribute groupIDAttribute = new EntityAttribute (InformationDomainEnum.Integration, validValuesDelegate);
			foreach (DataRow sourceBaseGroupIDsRow in dataRow.GetChildRows(dataRelation))
			{
				SqlBinding.BindAttribute(sourceBaseGroupIDsRow, "base_group_id", groupIDAttribute);
				((IIDCodeDescriptionEntityCollection) this).Add (groupIDAttribute.Value);
			}
			sort();
		}

		private void sort()
		{
			InnerList.Sort();
		}

		public string GetBaseGroupIDsSaveXMLContent()
		{
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			foreach (AbstractGroupLookup entity in List)
			{
				entity.BuildBaseGroupIDSaveXML(xmlParameter);
			}

			// The record ID column name is taken from the first item only, and an empty collection
			// gives an empty name.
			string recordID = Count > 0 ? ((AbstractGroupLookup) List[0]).LookupValueIDColumnName : string.Empty;
			return xmlParameter.XMLContent(new string[] {recordID});
		}

		public override string ToString()
		{
			sort();
			StringBuilder stringBuilder = new StringBuilder();
			foreach (AbstractGroupLookup entity in List)
			{
				if (stringBuilder.Length > 0)
					stringBuilder.Append(", ");
				stringBuilder.Append (entity.ShortName);
			}

			return stringBuilder.ToString();
		}

		#endregion Methods

	}
}
