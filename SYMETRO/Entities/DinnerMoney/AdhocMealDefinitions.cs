/*
 * Collection of ad hoc meal definitions built either from a DataTable or from XML. From a table it
 * creates one definition per row through the relation. From XML it reads each AdhocMealDefinition
 * element under the root's AdhocMealDefinitions child and resolves it against the given meal
 * types.
 */
using System;
using System.Data;
using System.Xml;
using System.Diagnostics;


namespace SYMETRO.Entities.DinnerMoney
{
	[DebuggerDisplay("Count={this.Count}")]
	public class AdhocMealDefinitions : AbstractMealDefinitions<AdhocMealDefinition>
	{
		public AdhocMealDefinitions()
		{
		}

		/// <summary>
		/// Initialises from SQL datatable
		/// </summary>
		public AdhocMealDefinitions(DataTable dataTable, DataRelation dataRelation)
		{
			if (dataTable == null)
			{
				throw new ArgumentNullException("dataTable");
			}
			if (dataRelation == null)
			{
				throw new ArgumentNullException("dataRelation");
			}

			foreach (DataRow dataRow in dataTable.Rows)
			{
				Add(new AdhocMealDefinition(dataRow, dataRelation));
			}
		}
	
		public AdhocMealDefinitions(XmlElement rootElement, AdhocMealTypes mealTypes)
		{
			if (rootElement == null)
			{
				throw new ArgumentNullException("rootElement");
			}

			// Takes the first AdhocMealDefinitions child of the root. GetElementsByTagName then
			// matches at any depth below it.
			XmlElement mealDefinitionsElement = rootElement["AdhocMealDefinitions"];
			foreach (XmlElement element in mealDefinitionsElement.GetElementsByTagName("AdhocMealDefinition"))
			{
				Add(new AdhocMealDefinition(element, mealTypes));
			}
		}
	}
}
