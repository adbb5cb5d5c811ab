using System;

using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Summary description for FeesDirectDebitAuddisLinks.
    /// </summary>
    public class FeesDirectDebitAuddisLinks : ListAttribute
    {

        public FeesDirectDebitAuddisLinks(InformationDomainEnum domain) : base(domain){ }

        public FeesDirectDebitAuddisLinks(InformationDomainEnum domain, DataTable dataTable) : base(domain) 
        {
            Populate(dataTable);
        }

        // populate the links collection.
        public void Populate(DataTable dataTable)
        {
            // Existing links are discarded first, so repopulating replaces the list rather than
            // appending to it.
            this.Value.Clear();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                this.Add(new FeesDirectDebitAuddisLink(dataRow));
            }


        }
        

        // Add a link to the collection of links.
        public void Add(FeesDirectDebitAuddisLink relation)
        {

            this.Value.Add(relation);
        }

        // Inserts a link at the specified position in the collection of links.
        public void Insert(int index, FeesDirectDebitAuddisLink relation)
        {
            this.Value.Insert(index, relation);
        }

        // Remove a link from the collection of links.
        public void Remove(int index)
        {
            // Out-of-range indexes are ignored rather than throwing.
            if (index >= 0 && index < this.Value.Count)
            {
                this.Value.RemoveAt(index);
            }
        }
        // Remove a link from the collection of links.
        public void Remove(FeesDirectDebitAuddisLink relation)
        {
            this.Value.Remove(relation);
        }

        // return a link, given its index
        public FeesDirectDebitAuddisLink Item(int itemIndex)
        {
            // Returns null if the item at that index is not a link.
            return this.Value[itemIndex] as FeesDirectDebitAuddisLink;
        }

        #region XML methods

        /// <summary>
        /// Method used to inssert rows to the parameter
        /// </summary>
        /// <param name="xmlParam"></param>
        public void GenerateXML(DatabaseXMLParameter xmlParam)
        {
            foreach (FeesDirectDebitAuddisLink ddAuddisLink in this.Value)
            {
                // Each row supplies four values against six column names, so the bank columns are
                // left unset for every link.
                xmlParam.AppendData(new object[]{ddAuddisLink.PayerPayForLinkId,ddAuddisLink.PayerName,ddAuddisLink.PupilName,null});
            }
        }

        public static string[] GetXmlColumnName()
        {
            // Column order must match the value order appended in GenerateXML, since values are
            // written positionally.
            return new string[] { "PayerPayForLinkId", "PayerName", "PupilName", "SortCode", "AccountNumber", "accountName" };
        }

        /// <summary>
        /// method used to return the Xml content used for insert and update
        /// </summary>
        /// <returns></returns>
        public string GetSaveXMLContent()
        {
            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
            GenerateXML(xmlParam);
            return xmlParam.XMLContent(GetXmlColumnName());
        }

        #endregion



        // Create a new empty list of links
        protected override IList createEmptyList()
        {
            return new ArrayList();
        }



    }//end of class
}
