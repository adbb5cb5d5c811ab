/*
 * An editable financial relation type record: code, description, required category, numeric ID and
 * active flag, each held in an attribute object. A DataRow fills the attributes, then
 * initialiseAttributes locks code and ID when the loaded ID is above zero. Valid trims code and
 * description in place before the shared AbstractAttribute check runs. Change tracking and undo
 * act on the whole object through AbstractAttribute's static helpers. GenerateXML and
 * GetXMLColumnNames must list their four entries in the same order, because
 * FeesFinancialRelationTypes pairs them by position when it builds the save XML.
 */
using System.Data;

namespace SYMETRO.Entities
{
    #region FeesFinancialRelationType entity

    public class FeesFinancialRelationType : IValidateable, IIDEntity, IIDCodeDescriptionInactiveEntity, IIDCodeDescriptionEntity
    {
        public string RelationTypeCode { get { return code.Value; } }

        public string RelationTypeDescription { get { return description.Value; } }

        public FeesFinancialRelationTypeCategory FinancialRelationTypeCategory
        {
            get { return financialRelationTypeCategory.Value as FeesFinancialRelationTypeCategory; }
        }

        public int FinancialRelationTypeID { get { return financialRelationTypeID.Value; } }

        readonly StringAttribute code = new StringAttribute(1, 10, InformationDomainEnum.DomainString);
        readonly StringAttribute description = new StringAttribute(1, 50, InformationDomainEnum.DomainString);
        /// <summary>
        /// Allowed categories come from FeesCache.GetFinancialRelationTypeCategories through an
        /// AbstractCollectionReference. The FinancialRelationTypeCategory getter reads the value
        /// with `as`, so a value of any other type comes back as null rather than throwing.
        /// </summary>
        readonly EntityAttribute financialRelationTypeCategory = new EntityAttribute(InformationDomainEnum.DomainString,
                                                                                   new AbstractCollectionReference(FeesCache.GetFinancialRelationTypeCategories));
        readonly IntegerAttribute financialRelationTypeID = new IntegerAttribute(0, 99999, InformationDomainEnum.DomainString);
        readonly BoolAttribute active = new BoolAttribute(InformationDomainEnum.DomainString, true);
        readonly BoolAttribute system = new BoolAttribute(InformationDomainEnum.DomainString, true);

        #region constructors
        /// <summary>
        /// A new record gets the required category at once, but code and ID stay editable unless
        /// the ID attribute already holds a value above zero.
        /// </summary>
        public FeesFinancialRelationType()
        {
            initialiseAttributes();
        }


        /// <summary>
        /// The category is always marked required. Code and ID become read-only only when the ID is
        /// above zero, which marks an existing record. Nothing here ever sets ReadOnly back to
        /// false, so calling it again after the ID changes to zero does not unlock them.
        /// </summary>
        public void initialiseAttributes()
        {
            financialRelationTypeCategory.Required = true;

            if (financialRelationTypeID.Value > 0) // edit
            {
                code.ReadOnly = true;
                financialRelationTypeID.ReadOnly = true;

            }
        }

        /// <summary>
        /// Rows loaded here run initialiseAttributes after binding, so the category is required and
        /// code and ID are locked for existing records.
        /// </summary>
        public FeesFinancialRelationType(DataRow dataRow)
        {
            // Binding must come first: initialiseAttributes reads the ID, and if it ran before
            // Populate it would see the unbound value and leave code and ID editable.
            Populate(dataRow);
            initialiseAttributes();
        }

        #endregion

        #region populate / clear changes / valid / changed / undochanges

        /// <summary>
        /// Each column is bound into its matching attribute. No change flags are cleared
        /// afterwards, so a caller that wants the loaded values as the unchanged baseline has to
        /// call ClearChangeFlags itself.
        /// </summary>
        public void Populate(DataRow dataRow)
        {
            SqlBinding.BindAttribute(dataRow, "financial_relation_type_id", financialRelationTypeID);
            SqlBinding.BindAttribute(dataRow, "code", code);
            SqlBinding.BindAttribute(dataRow, "description", description);
            SqlBinding.BindAttribute(dataRow, "financial_relation_type_category_id",
                                     financialRelationTypeCategory);
            SqlBinding.BindAttribute(dataRow, "financial_relation_type_id", financialRelationTypeID);
            SqlBinding.BindAttribute(dataRow, "active", active);

        }

        /// <summary>
        /// Every row is bound into this same object, so after the loop it holds only the last row's
        /// values. An empty table leaves it unchanged.
        /// </summary>
        public void Populate(DataTable dataTable)
        {
            foreach (DataRow dataRow in dataTable.Rows)
            {
                Populate(dataRow);
            }
        }

        public void ClearChangeFlags()
        {
            AbstractAttribute.ClearChangeFlags(this);
            
        }

        /// <summary>
        /// The trimmed text is written back before validation, so the stored values change even
        /// when validation then fails; for example a code of "  AB " becomes "AB".
        /// </summary>
        public bool Valid()
        {
            code.Value = RelationTypeCode.Trim();
            description.Value = RelationTypeDescription.Trim();
            
            return AbstractAttribute.Valid(this);
            
        }

        public bool Changed()
        {
            return AbstractAttribute.Changed(this);
            
        }

        public void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
        }
        #endregion

        /// <summary>
        /// Display text is the description, not the code.
        /// </summary>
        public override string ToString()
        {
            return description.Value;
        }

        #region properties

        public string Code
        {
            get { return code.Value; }
            set { code.Value = value; }
        }

        public string Description
        {
            get { return description.Value; }
            set { description.Value = value; }
        }

        public int ID
        {
            get { return financialRelationTypeID.Value; }
            set { financialRelationTypeID.Value = value; }
        }

        public bool Active
        {
            get { return active.Value; }
            set { active.Value = value; }
        }

        #endregion 

        #region Save XML
        /// <summary>
        /// Four values are appended in the same order as the four names in GetXMLColumnNames. The
        /// active flag is not written.
        /// </summary>
        public void GenerateXML(DatabaseXMLParameter xmlParameter)
        {
            xmlParameter.AppendData(CodeAttribute,
                                    DescriptionAttribute,
                                    FinancialRelationTypeCategoryAttribute,
                                    FinancialRelationTypeIDAttribute);
        }

        /// <summary>
        /// These names match GenerateXML's values by position, so the two lists must be reordered
        /// together.
        /// </summary>
        public static string[] GetXMLColumnNames()
        {
            return new[]
                       {
                           "code",
                           "description",
                           "financialRelationTypeCategoryId",
                           "financialRelationTypeID"
                       };
        }
        #endregion
       
        #region property bag
     

        public StringAttribute CodeAttribute
        {
            get { return code; }
        }

        public StringAttribute DescriptionAttribute
        {
            get { return description; }
        }

        public EntityAttribute FinancialRelationTypeCategoryAttribute
        {
            get { return financialRelationTypeCategory; }
        }

        public IntegerAttribute FinancialRelationTypeIDAttribute
        {
            get { return financialRelationTypeID; }
        }

       
        #endregion // property bag

    }

    #endregion FeesFinancialRelationType entity

}
