/*
 * Holds Instalment objects loaded from a query table: all rows, only those for one payer, or only
 * those for one payer and payer/student link. ToXml wraps each held instalment's Row in a Rows
 * element named InstalmentsData.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Holds a set of Instalment objects.
	/// </summary>
	public class Instalments : AbstractCollectionBase
	{
		public Instalments()
			{}

		#region Attributes

		public override InformationDomainEnum InformationDomain{get {return InformationDomainEnum.Database;}}
		
		#endregion

		#region Methods

		protected override Type MemberEntityType
		{
			get{return typeof(Instalment);}
		}

        /// <summary>
        /// Keeps only rows whose bill_payer_id equals payerId. The (int) unboxing throws
        /// InvalidCastException if the column holds DBNull or a non-Int32 value, so every row needs
        /// a non-null integer there.
        /// </summary>
        public void Populate(DataTable dataTable, int payerId)
        {
            Instalment installment;
            foreach(DataRow dRow in dataTable.Rows)
            {
                if ((int)dRow["bill_payer_id"] == payerId)
                {
                    installment = new Instalment(dRow);
                    Add(installment);
                }
            }
        }

        /// <summary>
        /// Populates the instalments for a payer and a payer/student link.
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="payerId"></param>
        /// <param name="payerStudentLinkId"></param>
        public void Populate(DataTable dataTable, int payerId, int payerStudentLinkId)
        {
            Instalment installment;
            foreach (DataRow dRow in dataTable.Rows)
            {
                // Both ids must match, and the same unboxing rule applies to
                // payer_student_link_id.
                if ((int)dRow["bill_payer_id"] == payerId && (int)dRow["payer_student_link_id"] == payerStudentLinkId)
                {
                    installment = new Instalment(dRow);
                    Add(installment);
                }
            }
        }


		/// <summary>
		/// Adds every row, with no filter.
		/// </summary>
		public override void Populate(DataTable dataTable)
		{
            foreach (DataRow dRow in dataTable.Rows)
            {
                Add(new Instalment(dRow));
            }
        }
		
		public XmlElement ToXml(XmlDocument document)
		{
			XmlElement el = document.CreateElement("Rows");
            el.SetAttribute("Name", "InstalmentsData");
			//Loop through the contents of the collection
			foreach (Instalment i in this)
			{
				el.AppendChild(i.ToXml(document));
			}
			return el;
		}

		public void Add(Instalment instalment)
		{
			List.Add(instalment);
		}

		public void Remove(Instalment instalment)
		{
			List.Remove(instalment);
		}

		public CollectionBase GetList()
		{
			return List as CollectionBase;
		}

		public int IndexOf(object obj)
		{
			return List.IndexOf(obj);
		}

        /// <summary>
        /// Matches on InstalmentId only, not on reference, and scans the whole list even after a
        /// hit. The result is true if any held instalment has the same id.
        /// </summary>
        public bool Exists(Instalment instalment)
        {
            Boolean found = false;
            foreach (Instalment i in this.List)
            {
                if (i.InstalmentId == instalment.InstalmentId)
                    found = true;
            }
            return found;
        }


		#endregion

		#region Indexer

		public Instalment this[int index]
		{
			get{return List[index] as Instalment;}
			set{List[index] = value;}
		}

		#endregion
	}
}
