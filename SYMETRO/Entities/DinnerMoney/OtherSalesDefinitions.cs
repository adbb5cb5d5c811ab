using System;
using System.Data;
using System.Diagnostics;
using System.Xml;

namespace SYMETRO.Entities.DinnerMoney
{
	[DebuggerDisplay("Count={this.Count}")]
	public class
	OtherSalesDefinitions
	:
		AbstractMealDefinitions<OtherSalesDefinition>
	{
		public OtherSalesDefinitions()
		{
		}

		/// <param name="dataTable">Must contain a table of <see cref="OtherSalesDefinition"/> rows</param>
		/// <param name="dataRelation">Links to an instance of <see cref="OtherSalesTypes"/> and their associated <see cref="OtherSalesType"/></param>
		public OtherSalesDefinitions(DataTable dataTable, DataRelation dataRelation)
		{
			if (dataTable == null)
			{
				throw new ArgumentNullException("dataTable");
			}
			if (dataRelation == null)
			{
				throw new ArgumentNullException("dataRelation");
			}

			foreach (DataRow row in dataTable.Rows)
			{
				// The relation lets each definition find its linked other-sales types.
				Add(new OtherSalesDefinition(row, dataRelation));
			}
		}

		/// <summary>
		/// Constructs from an XML-based lookup that has been encoded by the server
		/// </summary>
		public OtherSalesDefinitions(XmlElement rootElement, OtherSalesTypes mealTypes)
		{
			if (rootElement == null)
			{
				throw new ArgumentNullException("rootElement");
			}

			// This throws NullReferenceException if the "OtherSalesDefinitions" element is
			// missing. Matching definitions are found at any depth.
			XmlElement setElement = rootElement["OtherSalesDefinitions"];

			foreach (
				XmlElement childElement
				in
				setElement.GetElementsByTagName("OtherSalesDefinition")
			)
			{
				Add(new OtherSalesDefinition(childElement, mealTypes));
			}
		}
	}
}
