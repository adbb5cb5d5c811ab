/*
 * Holds a list of bill payer summaries in an ArrayList, loaded one per DataTable row, with Append
 * skipping payers whose person ID is already present. Each payer writes its own row into a shared
 * XML parameter, either with the full column set or with just the person ID.
 */
using System.Data;
using System.Collections;
using System.Xml.Serialization;


namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesBillPayerSummarys.
	/// </summary>
	public class FeesBillPayerSummarys : ListAttribute
	{
		public FeesBillPayerSummarys() : base()
		{
		}

		public FeesBillPayerSummarys(DataTable dataTable) : base()
		{
			foreach (DataRow dataRow in dataTable.Rows)
			{
				// Each row goes through the DataRow constructor, so every loaded payer starts with
				// cleared change flags.
				Add(new FeesBillPayerSummary(dataRow));
			}
		}

		protected override IList createEmptyList() 
		{
			return new ArrayList();
		}

		/// <summary>
		/// Adds without a duplicate check; Append is the variant that skips an existing person ID.
		/// </summary>
		public void Add(FeesBillPayerSummary billPayerSummary)
		{
			Value.Add(billPayerSummary);
		}

		/// <summary>
		/// Linear scan by PersonID; for example, appending a second payer with person ID 42 when 42
		/// is already listed leaves the list unchanged.
		/// </summary>
		public void Append(FeesBillPayerSummary billPayerSummary)
		{
			bool exists = false;
			// Check for existance first
			foreach (FeesBillPayerSummary fpd in this.Value)
			{
				if (fpd.PersonID == billPayerSummary.PersonID)
				{
					exists = true;
					break;
				}
			}
							
			if (!exists)
				Add(billPayerSummary);
		}

		public void Remove(FeesBillPayerSummary billPayerSummary)
		{
			Value.Remove(billPayerSummary);
		}

		public void GenerateXML(DatabaseXMLParameter xmlParam) 
		{ 
			FeesBillPayerSummary billPayerSummary;
			foreach (object item in Value) 
			{
				// The cast throws InvalidCastException if anything other than a
				// FeesBillPayerSummary was put into Value.
				billPayerSummary = (FeesBillPayerSummary)item;
				billPayerSummary.GenerateXML(xmlParam);
			}
		}

		public void GeneratePayerIdOnlyXML(DatabaseXMLParameter xmlParam) 
		{ 
			FeesBillPayerSummary billPayerSummary;
			foreach (object item in Value) 
			{
				billPayerSummary = (FeesBillPayerSummary)item;
				billPayerSummary.GeneratePayerIdOnlyXML(xmlParam);
			}
		}

		/// <summary>
		/// Every payer appends to the same parameter, so the result holds one row per payer in list
		/// order under the full column list.
		/// </summary>
		public string GetSaveXMLContent()
		{
			DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
			GenerateXML(xmlParam);
			return xmlParam.XMLContent(FeesBillPayerSummary.getXmlColumnName());
		}

		public string GetSavePayerIdOnlyXMLContent()
		{
			DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
			GeneratePayerIdOnlyXML(xmlParam);
			return xmlParam.XMLContent(FeesBillPayerSummary.getPayerIdOnlyXmlColumnName());
		}

	}
}
