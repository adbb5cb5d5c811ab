/*
 * A typed collection of TidyAddress items, filled from data rows and written out as one XML
 * wrapper element.
 */
using System.Data;
using System.Collections;

namespace SYMETRO.Entities {
	public class TidyAddresses : CollectionBase {
		public TidyAddresses() {
		}

		public TidyAddresses(DataRowCollection rows) {
			Populate(rows);
		}

		public void Populate(DataRowCollection rows) {
			foreach(DataRow tidyAddress in rows){
				Add(new TidyAddress(tidyAddress));
			}
		}

		public void Add(TidyAddress tidyAddress) {
			List.Add(tidyAddress);
		}

		public TidyAddress this[int index] {
			get {
				// An index outside 0 to Count-1 throws rather than returning null.
				return(TidyAddress)List[index];
			}
		}

		public void Remove(TidyAddress tidyAddress) {
			List.Remove(tidyAddress);
		}

		public void Remove(int index) {
			RemoveAt(index);
		}

		/// <summary>
		/// With no items this still writes the wrapper element, just empty, and the writer must be
		/// at a point where a new element may start.
		/// </summary>
		public void GenerateXml(System.Xml.XmlTextWriter xmlWriter) {
			xmlWriter.WriteStartElement(
				this.GetType().Name
			);
			foreach (TidyAddress tidyAddress in List){
				tidyAddress.GenerateXml(xmlWriter);
			}
			xmlWriter.WriteEndElement();
		}
	}
}
