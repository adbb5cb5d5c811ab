/*
 * Keeps TidyAddressInDetail objects, each made from one DataRow, in insertion order, and writes
 * them out as children of a single XML element named after the collection's type.
 */
using System.Data;
using System.Collections;

namespace SYMETRO.Entities {
	public class TidyAddressesInDetails : CollectionBase {
		public TidyAddressesInDetails() {
		}

		/// <summary>
		/// Rows are added in the order the DataRowCollection yields them, so on a new collection
		/// each item's index matches its row position.
		/// </summary>
		public TidyAddressesInDetails(DataRowCollection rows) {
			Populate(rows);
		}

		public void Populate(DataRowCollection rows) {
			foreach(DataRow tidyAddressInDetail in rows){
				Add(new TidyAddressInDetail(tidyAddressInDetail));
			}
		}

		public void Add(TidyAddressInDetail tidyAddressInDetail) {
			List.Add(tidyAddressInDetail);
		}

		public TidyAddressInDetail this[int index] {
			get {
				return(TidyAddressInDetail)List[index];
			}
		}

		public void Remove(TidyAddressInDetail tidyAddressInDetail) {
			List.Remove(tidyAddressInDetail);
		}

		public void Remove(int index) {
			RemoveAt(index);
		}

		public void GenerateXml(System.Xml.XmlTextWriter xmlWriter) {
			xmlWriter.WriteStartElement(
				this.GetType().Name
			);
			foreach (TidyAddressInDetail tidyAddressInDetail in List){
				tidyAddressInDetail.GenerateXml(xmlWriter);
			}
			xmlWriter.WriteEndElement();
		}
	}
}
