using System;
using System.Data;
using System.Diagnostics;
using System.Xml;

namespace SYMETRO.Entities.DinnerMoney
{
	[DebuggerDisplay("Count={this.Count}")]
	public class
	StudentMealDefinitions
	:
		AbstractMealDefinitions<StudentMealDefinition>
	{
		public StudentMealDefinitions()
		{
		}

		/// <param name="dataTable">Must contain a table of <see cref="StudentMealDefinition"/> rows</param>
		/// <param name="dataRelation">Links to an instance of <see cref="StudentMealTypes"/> and their associated <see cref="StudentMealType"/></param>
		public StudentMealDefinitions(DataTable dataTable, DataRelation dataRelation)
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
				// The relation lets each definition find its linked student meal types.
				Add(new StudentMealDefinition(row, dataRelation));
			}
		}

		/// <summary>
		/// Constructs from an XML-based lookup that has been encoded by the server
		/// </summary>
		public StudentMealDefinitions(XmlElement rootElement, StudentMealTypes mealTypes)
		{
			if (rootElement == null)
			{
				throw new ArgumentNullException("rootElement");
			}

			// This throws NullReferenceException if the "StudentMealDefinitions" element is
			// missing. Matching definitions are found at any depth.
			XmlElement setElement = rootElement["StudentMealDefinitions"];

			foreach (
				XmlElement childElement
				in
				setElement.GetElementsByTagName("StudentMealDefinition")
			)
			{
				Add(new StudentMealDefinition(childElement, mealTypes));
			}
		}
	}
}
