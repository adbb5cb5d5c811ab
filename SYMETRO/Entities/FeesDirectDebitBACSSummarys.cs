using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities 
{
	public class FeesDirectDebitBACSSummarys : ListAttribute
    {
        #region Attribute
        #endregion

        #region Constructor
        public FeesDirectDebitBACSSummarys()
            : base(InformationDomainEnum.Output)
        {
        }
        #endregion

        #region Populate Methods
        public void Populate(DataTable table)
        {
            // Rows are appended without clearing, so calling this twice duplicates entries.
            foreach (DataRow row in table.Rows)
            {
                // The single-row constructor is used, which attaches validators and defaults
                // before binding.
                FeesDirectDebitBACSSummary item = new FeesDirectDebitBACSSummary(row);
                this.Add(item);
            }
        }
        #endregion

        #region Methods

        public void Add(FeesDirectDebitBACSSummary ddBacs)
        {
                Value.Add(ddBacs);
        }

        public void Remove(FeesDirectDebitBACSSummary ddBacs)
        {
            Value.Remove(ddBacs);
        }

        protected override IList createEmptyList()
        {
            return new ArrayList();
        }
        #endregion

        #region XML methods

        /// <summary>
        /// Method used to inssert rows to the parameter
        /// </summary>
        /// <param name="xmlParam"></param>
        public void GenerateXML(DatabaseXMLParameter xmlParam)
        {
            foreach (FeesDirectDebitBACSSummary ddBacs in this.Value)
            {
                // Ten values are appended for ten columns, in the same order as
                // GetXmlColumnName.
                xmlParam.AppendData(new object[]{null, null, ddBacs.AuditFrequency,ddBacs.CollectionDate,ddBacs.BatchDescription,
                    null, null, null, null, ddBacs.Amount});
            }
        }

        /// <summary>
        /// Method used to return the xml column names
        /// </summary>
        /// <returns></returns>
        public static string[] GetXmlColumnName()
        {
            // Values are matched to these names by position, so this order and the appended values
            // must be kept aligned.
            return new string[] {"Reference", "UserNumber", "AuditFrequency", "collectionDate", "BatchDescription", "AccountNumber", 
            "FundName", "BankName", "SortCode", "Amount"};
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
    }
}
