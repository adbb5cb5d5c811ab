/*
 * Collects UnmatchableAddress objects built from data rows and writes them as one XML element
 * whose children each item writes itself.
 */
using System.Data;
using System.Collections;

namespace SYMETRO.Entities {
	public class UnmatchableAddresses : CollectionBase {
		public UnmatchableAddresses() {
		}

		public UnmatchableAddresses(DataRowCollection rows) {
			Populate(rows);
		}

		public void Populate(DataRowCollection rows) {
			foreach(DataRow unmatchableAddress in rows){
				Add(new UnmatchableAddress(unmatchableAddress));
			}
		}

		public void Add(UnmatchableAddress unmatchableAddress) {
			List.Add(unmatchableAddress);
		}

		public UnmatchableAddress this[int index] {
			get {
				return(UnmatchableAddress)List[index];
			}
		}

		public void Remove(UnmatchableAddress unmatchableAddress) {
			// Removes the first item equal to the argument, and CollectionBase throws
			// ArgumentException when none is found.
			List.Remove(unmatchableAddress);
		}

		public void Remove(int index) {
			RemoveAt(index);
		}

		public void GenerateXml(System.Xml.XmlTextWriter xmlWriter) {
			xmlWriter.WriteStartElement(
				this.GetType().Name
			);
			foreach (UnmatchableAddress unmatchableAddress in List){
				// Items write their XML in list order between the start and end tags.
				unmatchableAddress.GenerateXml(xmlWriter);
			}
			xmlWriter.WriteEndElement();
		}
	}
}
