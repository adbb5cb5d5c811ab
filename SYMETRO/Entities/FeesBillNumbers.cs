namespace SYMETRO.Entities 
{
	using System.Collections;
	using System.Data;

	/// <summary>
	/// Represents a collection of FeesBillNumbers in the database.
	/// </summary>
	public class FeesBillNumbers : ListAttribute
	{
		/// <summary> 
		/// Initializes a FeesBillNumbers
		/// </summary>
		public FeesBillNumbers() : base(InformationDomainEnum.Database)
		{
		}

		/// <param name="dataTable">Datatable containing FeesBillNumber rows</param>		
		public FeesBillNumbers(DataTable dataTable) : base(InformationDomainEnum.Database)		
		{
			Populate(dataTable);
		}

		public FeesBillNumbers(FeesBills bills) : base(InformationDomainEnum.Database)		
		{
			// One bill number is added per pupil, and only for bills whose ShouldSave is set, so a
			// bill with three pupils adds three entries.
			Value.Clear();
			foreach(FeesBill bill in bills)
			{
				if(bill.ShouldSave)
				{
					foreach(FeesPupil pup in bill.pupils)
					{
						Value.Add(new FeesBillNumber(pup));
					}
				}
			}
		}

		/// <summary>
		/// Populates the collection attributes.
		/// </summary>
		/// <param name="dataTable">The information.</param>		
		public void Populate(DataTable dataTable)
		{
			// Existing entries are discarded before loading; a null table throws.
			Value.Clear();
			foreach (DataRow row in dataTable.Rows)
				Value.Add(new FeesBillNumber(row));
		}

		/// <summary>
		/// Generates xml for savings all the Bills
		/// </summary>
		public string GetSaveXMLContent()
		{
			DatabaseXMLParameter	xmlParameter = new DatabaseXMLParameter();
			foreach(FeesBillNumber item in Value)
			{
				item.GenerateXML(xmlParameter);
			}
			return xmlParameter.XMLContent(FeesBillNumber.GetXMLColumnNames());
		}

		public string GetSaveBillIdOnlyXMLContent()
		{
			DatabaseXMLParameter	xmlParameter = new DatabaseXMLParameter();
			foreach(FeesBillNumber item in Value)
			{
				item.GenerateBillIdOnlyXML(xmlParameter);
			}
			return xmlParameter.XMLContent(FeesBillNumber.GetBillIdOnlyXMLColumnName());
		}

		override protected System.Collections.IList createEmptyList()
		{
			return new System.Collections.ArrayList();
		}
	}
}
