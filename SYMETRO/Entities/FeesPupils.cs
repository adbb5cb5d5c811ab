/*
 * Holds the FeesPupil entries for one payer. Most Populate overloads scan a pupil table and keep
 * only rows whose payer_id equals the given payer, while others wrap a single row; each entry is
 * handed the charge or transaction, balance and total tables it needs. The ToXml methods then
 * place every entry's own XML under one Rows element named PupilData, so the collection must be
 * filled before it is serialized.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;

namespace SYMETRO.Entities
{
	public class FeesPupils : AbstractCollectionBase
	{
		public FeesPupils()
		{
		}

		#region ICollectionBase methods and properties
		public override InformationDomainEnum InformationDomain
		{
			get { return InformationDomainEnum.Unknown;	}

		}

		protected override System.Type MemberEntityType
		{
			get{return typeof(FeesPupil);}
		}
		#endregion

		#region open

		public void Populate(DataTable dataTable,  DataTable dataCharges, DataTable total, DataTable bfBalance, int payerId)
		{
			foreach(DataRow row in dataTable.Rows)
			{
				// payer_id is unboxed straight to int, so a DBNull or non-int value in that column
				// throws InvalidCastException. Rows for other payers are skipped, and an empty
				// table leaves the collection unchanged.
				if ((int)row["payer_id"] == payerId)
				{
					this.List.Add(new FeesPupil( row, dataCharges, total, bfBalance));
				}
			}
		}

		public void Populate(DataTable dataTable, DataTable dataTransactions, DataTable dataBfBalance, DataTable dataTotals, int payerId, bool statements)
		{
			foreach(DataRow row in dataTable.Rows)
			{
				if ((int)row["payer_id"] == payerId)
				{
					this.List.Add(new FeesPupil( row, dataTransactions, dataBfBalance, dataTotals, true));
				}
			}
		}

		public void Populate(DataRow dRow, DataTable dataCharges, DataTable total, DataTable bfBalance)
		{			
			this.List.Add(new FeesPupil( dRow, dataCharges, total, bfBalance));			
		}

		public void Populate(DataRow dRow, DataTable dataTransactions, DataTable bfBalance, DataTable dataTotals, bool statements)
		{			
			this.List.Add(new FeesPupil( dRow, dataTransactions, bfBalance, dataTotals, true));
		}
		public override void Populate(DataTable dataTable)
		{
			foreach(DataRow row in dataTable.Rows)
			{
				// The row's contents are not read here: each row adds one FeesPupil built with the
				// parameterless constructor.
				this.List.Add(new FeesPupil());
			}
		}

		public  XmlElement ToXml(XmlDocument document, DateTime dueDate)
		{
			// The element is created in the document but not attached to it, so the caller must
			// append the returned element.
			XmlElement rootElement = document.CreateElement("Rows");
			rootElement.SetAttribute("Name", "PupilData");

			foreach (FeesPupil item in this)
			{
				rootElement.AppendChild(item.ToXml(document, dueDate) );
			}

			return rootElement;
		}

		public XmlElement ToXmlForStatement(XmlDocument document)
		{
			XmlElement rootElement = document.CreateElement("Rows");
			rootElement.SetAttribute("Name", "PupilData");

			foreach (FeesPupil item in this)
			{
				rootElement.AppendChild(item.ToXmlForStatement(document) );
			}

			return rootElement;
		}
			
		#endregion

		#region additional collection methods
		public int Add(FeesPupil pupil)
		{
			return this.List.Add(pupil);
		}


		public void Add(FeesPupils pupils)
		{
			foreach(FeesPupil entry in pupils.List)
			{
				// Entries already present, as judged by IList.IndexOf, are skipped, so merging the
				// same collection twice adds nothing.
				if(this.List.IndexOf(entry) < 0)
				{
					this.List.Add(entry);
				}
			}
		}

		public void Remove(FeesPupil pupil)
		{
			this.List.Remove(pupil);
		}

	
		public System.Collections.CollectionBase GetList()
		{
			return this.List as System.Collections.CollectionBase;
		}

		public int IndexOf(object obj)
		{
			return this.List.IndexOf (obj) ;
		}

		public SYMETRO.Entities.FeesPupil this[int index]
		{
			// The as cast yields null rather than throwing if the slot holds something other than
			// a FeesPupil.
			get {return this.List[index] as FeesPupil;}
			set {this.List[index] = value;}
		}

		#endregion
	}
}
