using System;
using System.Data;
using System.Diagnostics;
using System.Xml;

namespace SYMETRO.Entities.DinnerMoney
{
	[DebuggerDisplay("Count={this.Count}")]
	public class
	EmployeeMealDefinitions
	:
		AbstractMealDefinitions<EmployeeMealDefinition>
	{
		public EmployeeMealDefinitions()
		{
		}

		/// <param name="dataTable">Must contain a table of <see cref="EmployeeMealDefinition"/> rows</param>
		/// <param name="dataRelation">Links to an instance of <see cref="EmployeeMealTypes"/> and their associated <see cref="EmployeeMealType"/></param>
		public EmployeeMealDefinitions(DataTable dataTable, DataRelation dataRelation)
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
				// The relation lets each definition find its linked employee meal types.
				Add(new EmployeeMealDefinition(row, dataRelation));
			}
		}

		/// <summary>
		/// Constructs from an XML-based lookup that has been encoded by the server
		/// </summary>
		public EmployeeMealDefinitions(XmlElement rootElement, EmployeeMealTypes mealTypes)
		{
			if (rootElement == null)
			{
				throw new ArgumentNullException("rootElement");
			}

			// This throws NullReferenceException if the "EmployeeMealDefinitions" element is
			// missing. GetElementsByTagName also matches child elements at any depth.
			XmlElement setElement = rootElement["EmployeeMealDefinitions"];

			foreach (
				XmlElement childElement
				in
				setElement.GetElementsByTagName("EmployeeMealDefinition")
			)
			{
				Add(new EmployeeMealDefinition(childElement, mealTypes));
			}
		}
	}
}
