/*
 * Holds MergeAddress items built one per DataRow and writes them as a single XML element that
 * wraps each item's own XML.
 */
using System.Data;
using System.Collections;

namespace SYMETRO.Entities {
	public class MergeAddresses : CollectionBase {
		public MergeAddresses() {
		}

		public MergeAddresses(DataRowCollection rows) {
			Populate(rows);
		}

		/// <summary>
		/// Appends without clearing, so calling it twice keeps the earlier items and adds the new
		/// rows after them.
		/// </summary>
		public void Populate(DataRowCollection rows) {
			foreach(DataRow mergeAddress in rows){
				Add(new MergeAddress(mergeAddress));
			}
		}

		public void Add(MergeAddress mergeAddress) {
			List.Add(mergeAddress);
		}

		public MergeAddress this[int index] {
			get {
				return(MergeAddress)List[index];
			}
		}

		public void Remove(MergeAddress mergeAddress) {
			List.Remove(mergeAddress);
		}

		public void Remove(int index) {
			RemoveAt(index);
		}

		public void GenerateXml(System.Xml.XmlTextWriter xmlWriter) {
			// The element name comes from the runtime type, so a subclass writes a differently
			// named wrapper.
			xmlWriter.WriteStartElement(
				this.GetType().Name
			);
			foreach (MergeAddress mergeAddress in List){
				mergeAddress.GenerateXml(xmlWriter);
			}
			xmlWriter.WriteEndElement();
		}
	}
}
