/*
 * Gathers FeesImportDataField rows in a ListAttribute whose domain the caller chooses, and turns
 * them into one save XML string using the field's column names.
 */
using System.Collections;
using SYMETRO.Entities;
using AttributeDomains = SYMETRO.Entities.InformationDomainEnum;

namespace SYMETRO.Entities
{
    public class FeesImportDataFields : ListAttribute 
    {
        public FeesImportDataFields(AttributeDomains domain)
            : base(domain)
        {
        }

        public void Add(FeesImportDataField importDataField)
        {
            this.Value.Add(importDataField);
        }

        /// <summary>
        /// The as cast returns null for an element of another type. An index outside the list
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public FeesImportDataField Item(int index)
        {
            return Value[index] as FeesImportDataField;
        }


        /// <summary>
        /// Generates the proper XML structure to be persisted to the database.
        /// </summary>
        public string GetImportDataFieldSaveXMLContent()
        {
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
            // Every row appends to the same parameter, so one call yields XML for the whole list.
            // The typed foreach throws InvalidCastException on any element that is not a
            // FeesImportDataField.
            foreach (FeesImportDataField feesImportData in this.Value)
            {
                feesImportData.BuildSaveXML(xmlParameter);
            }
            return xmlParameter.XMLContent(FeesImportDataField.GetSaveXMLColumnNames());
        }

        #region Overrides

        protected override IList createEmptyList()
        {
            return new ArrayList();
        }

        #endregion

    }
}
