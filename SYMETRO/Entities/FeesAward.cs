/*
 * Holds one fee award: its concession id, code, description, active flag and concession type id,
 * each kept in an attribute object. The row-based constructor binds the five columns, clears the
 * change flags and then applies the read-only and required settings. The attribute properties feed
 * the shared AbstractAttribute validation and change helpers. When FeesAwards finds an award
 * changed, it calls GenerateXML to write the same five attributes for saving.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesAward.
	/// </summary>
    public class FeesAward : IValidateable, IIDCodeDescriptionEntity
    {
        #region "Fields"
        private IntegerAttribute feeConcessionId = new IntegerAttribute(InformationDomainEnum.Database);
        private StringAttribute code = new StringAttribute(1, 10, InformationDomainEnum.Database);
        private StringAttribute description = new StringAttribute(1, 100, InformationDomainEnum.Database);
        private StringAttribute active = new StringAttribute(1, 1, InformationDomainEnum.Database);
        private IntegerAttribute feeConcessionTypeId = new IntegerAttribute(InformationDomainEnum.Database);
        #endregion
        #region Construction
        /// <summary>
        /// Constructor for FeesAward.
        /// </summary>
		public FeesAward()
		{
			// initialise the object attributes.
			initialiseAttributes();
		}

        /// <summary>
        /// Constructor that initialises the class with a data row data
        /// </summary>
        /// <param name="dataRow"></param>
        public FeesAward(DataRow dataRow)
        {
            // Awards loaded from rows also get the required and read-only settings.
            Populate(dataRow);
            initialiseAttributes();
        }


		/// <summary>
		/// Method to set the initial properties of the attributes
		/// </summary>
		public void  initialiseAttributes()
		{
			// the fee concession id is read only as it is only used for internal processing
            FeeConcessionIdAttribute.ReadOnly = true;
			// The class attributes that are mandatory
			CodeAttribute.Required = true;
            DescriptionAttribute.Required = true;
            FeeConcessionTypeIdAttribute.Required = true;

		}
		#endregion
		#region Properties

        public int FeeConcessionId
        {
            get { return feeConcessionId.Value; }
        }

        /// <summary>
        /// Both the getter and the setter uppercase the value, so "ab1" set here is stored as
        /// "AB1". Populate binds through CodeAttribute and skips this setter, so a lowercase
        /// database value stays lowercase in the attribute but still reads back uppercase from this
        /// property.
        /// </summary>
        public string Code
        {
            get { return code.Value.ToUpper(); }
            set { code.Value = value.ToUpper(); }
        }

        public string Description
        {
            get { return description.Value; }
            set { description.Value = value; }
        }

        public string Active
        {
            get { return active.Value; }
            set { active.Value = value; }
        }

        public int FeeConcessionTypeId
        {
            get { return feeConcessionTypeId.Value; }
            set { feeConcessionTypeId.Value = value; }
        }
		#endregion
		#region Property attributes
        public IntegerAttribute FeeConcessionIdAttribute
        {
            get { return feeConcessionId; }
        }

        public StringAttribute CodeAttribute
        {
            get { return code; }
        }
        public StringAttribute DescriptionAttribute
        {
            get { return description; }
        }
        public StringAttribute ActiveAttribute
        {
            get { return active; }
        }
        public IntegerAttribute FeeConcessionTypeIdAttribute
        {
            get { return feeConcessionTypeId; }
        }

		#endregion
		#region "Populating"
		/// <summary>
		/// Method to populate the attributes from a data recordset/row
		/// </summary>
		/// <param name="dataRow">A datarow contaning fees award data</param>
		public void  Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "fee_concession_id", FeeConcessionIdAttribute);
            SqlBinding.BindAttribute(dataRow, "code", CodeAttribute);
            SqlBinding.BindAttribute(dataRow, "description", DescriptionAttribute);
            SqlBinding.BindAttribute(dataRow, "active", ActiveAttribute);
            SqlBinding.BindAttribute(dataRow, "fee_concession_type_id", FeeConcessionTypeIdAttribute);

			// Binding counts as loading, so the flags are cleared and the bound values are not
			// treated as edits.
			ClearChangeFlags();
		}
		#endregion

		#region "Interface methods" 
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		public bool Valid()
		{
			return AbstractAttribute.Valid(this);
		}

		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}
		#endregion


		#region IIDEntity Members

		/// <summary>
		/// Reads and writes the concession id attribute directly, which is the only settable route
		/// shown, because FeeConcessionId has no setter.
		/// </summary>
		public int ID
		{
			get
			{
				return feeConcessionId.Value;
			}
			set
			{
				feeConcessionId.Value = value;
			}
		}

		#endregion

		public override string ToString()
		{
			// Uses the description attribute's own ToString rather than the Description property.
			return description.ToString();
		}

        #region "Save Xml method"
        /// <summary>
        /// Appends the five attributes in the same order that GetXMLColumnNames lists its columns,
        /// so adding a field means changing both together.
        /// </summary>
        public void GenerateXML(DatabaseXMLParameter xmlParameter)
        {
            xmlParameter.AppendData(FeeConcessionIdAttribute, 
                                    CodeAttribute, 
                                    DescriptionAttribute,
                                    ActiveAttribute,
                                    FeeConcessionTypeIdAttribute);
        }

        public static string[] GetXMLColumnNames()
        {
            return new string[] { "fee_concession_id", "code", "description", "active", "fee_concession_type_id" };
        }

		#endregion

    }
}
