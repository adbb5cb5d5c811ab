/*
 * Holds FeesFinancialRelationType records in an untyped ArrayList, fills it from data rows and
 * builds save XML from only the records that report changes.
 */
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
    #region FeesFinancialRelationTypes collection

    public class FeesFinancialRelationTypes : ListAttribute
    {
        #region constructors
        public FeesFinancialRelationTypes() : base(InformationDomainEnum.DomainString) 
        {}

        public FeesFinancialRelationTypes(DataTable dataTable) : base(InformationDomainEnum.DomainString) 
        {
            Populate(dataTable);
        }

        public FeesFinancialRelationTypes(DataRowCollection dataRows)
            : base(InformationDomainEnum.DomainString) 
        {
            Populate(dataRows);
        }
        #endregion

        /// <summary>
        /// This overload clears the list before loading and does not clear change flags. The
        /// DataRowCollection overload below appends without clearing and then calls
        /// ClearChangeFlag.
        /// </summary>
        public void Populate(DataTable dataTable)
        {
            Value.Clear();

            foreach (DataRow dataRow in dataTable.Rows)
            {
                Value.Add(new FeesFinancialRelationType(dataRow));
            }
        }

        public void Populate(DataRowCollection dataRows)
        {
            foreach (DataRow dataRow in dataRows)
            {
                Value.Add(new FeesFinancialRelationType(dataRow));
            }
            ClearChangeFlag();
        }

        public override void ClearChangeFlag()
        {
            base.ClearChangeFlag();
        }

        public override bool Valid()
        {
            return base.Valid();
        }

        public override void UndoChanges()
        {
            base.UndoChanges();
        }

        /// <summary>
        /// Unchanged records are skipped. If none changed, XMLContent receives only the column
        /// names and whatever the parameter already held.
        /// </summary>
        public virtual string GetSaveXMLContent(DatabaseXMLParameter xmlParameter)
        {
            foreach (FeesFinancialRelationType entity in Value)
            {
                bool changed = entity.Changed();
                if (changed)
                {
                    entity.GenerateXML(xmlParameter);
                }
            }

            return xmlParameter.XMLContent(FeesFinancialRelationType.GetXMLColumnNames());
        }

        /// <summary>
        /// The list is untyped, so items are cast back to FeesFinancialRelationType when read, as
        /// GetSaveXMLContent does in its foreach.
        /// </summary>
        protected override IList createEmptyList()
        {
            return new ArrayList();
        }
    }
    #endregion FeesFinancialRelationTypes collection
}
