using System;
using System.Data;
using System.Xml;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// Summary description for BankingCodeSummary.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("BankingCodeID={bankingCodeID}, BankCode={bankCode}, Description={description}, CostCode={costCode}, Detail={detail}, Active={active}")]
	public class BankingCodeSummary : IIDCodeDescriptionInactiveEntity, IIDEntity, IComparable
	{
        #region Fields (7) 

        /// <summary>
        /// Shared counter for negative IDs given to banking codes read from imported XML.
        /// </summary>
        private static int lastNewID = 0;
		protected readonly IntegerAttribute bankingCodeID
            = new IntegerAttribute(InformationDomainEnum.TransactionOnly);
        /// <summary>
        /// Lengths 1 to 10; description is 1 to 30, cost code and detail 1 to 20.
        /// </summary>
        protected readonly StringAttribute bankCode
            = new StringAttribute(1, 10, InformationDomainEnum.TransactionOnly);
        protected readonly StringAttribute description
            = new StringAttribute(1, 30, InformationDomainEnum.TransactionOnly);
        protected readonly StringAttribute costCode
            = new StringAttribute(1, 20, InformationDomainEnum.TransactionOnly);
        protected readonly StringAttribute detail
            = new StringAttribute(1, 20, InformationDomainEnum.TransactionOnly);
        protected readonly BoolAttribute active
            = new BoolAttribute(InformationDomainEnum.TransactionOnly);

        #endregion Fields 

        #region Constructors (4) 

		/// <summary>
		/// Initializes a new instance of the <see cref="BankingCodeSummary"/> class.
		/// </summary>
		public BankingCodeSummary()
		{
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="BankingCodeSummary"/> class with
		/// the given data
		/// </summary>
		/// <param name="bankingCodeID">The banking code ID.</param>
		public BankingCodeSummary(int bankingCodeID)
			: this()
		{
			this.bankingCodeID.Value = bankingCodeID;
		}
		
		/// <summary>
		/// Initialises a new instance of the <see cref="BankingCodeSummary"/> class with
		/// the given banking code DataRow.
		/// </summary>
		/// <param name="dataRow">The banking code DataRow.</param>
		public BankingCodeSummary(DataRow dataRow)
			: this()
		{
			Populate(dataRow);
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="BankingCodeSummary"/> class
		/// with the given bankingCode XmlElement.
		/// </summary>
		/// <param name="element">The bankingCode XmlElement.</param>
		public BankingCodeSummary(XmlElement element)
			: this()
		{
			// Imported codes are not yet in the database, so each takes the next negative ID (-1,
			// -2, ...).
			bankingCodeID.Value = nextNewID;
			XmlAttribute bankCodeAttr = element.Attributes["bankCode"];
			// bankCode and description must be present on the element; a missing one throws a
			// NullReferenceException here.
			bankCode.Value = bankCodeAttr.Value;
			XmlAttribute descriptionAttr = element.Attributes["description"];
			description.Value = descriptionAttr.Value;
			// costCode and detail are optional and stay unset when absent.
			if (element.Attributes["costCode"] != null)
			    costCode.Value = element.Attributes["costCode"].Value;
			if (element.Attributes["detail"] != null)
			    detail.Value = element.Attributes["detail"].Value;
			// Imported codes always start out active.
			active.Value = true;
		}

		#endregion Constructors 

        #region Properties (7) 

        private static int nextNewID { get { return --lastNewID; } }
	    /// <summary>
	    /// Gets the underlying <see cref="IntegerAttribute"/> representing the <see cref="BankingCodeID"/>.
	    /// </summary>
	    /// <returns></returns>
	    public IntegerAttribute BankingCodeIDAttribute
	    {
	        get { return bankingCodeID; }
	    }

	    /// <summary>
	    /// Gets the underlying <see cref="StringAttribute"/> representing the <see cref="BankCode"/>.
	    /// </summary>
	    /// <returns></returns>
	    public StringAttribute BankCodeAttribute
	    {
	        get { return bankCode; }
	    }

	    /// <summary>
	    /// Gets the underlying <see cref="StringAttribute"/> representing the <see cref="Description"/>.
	    /// </summary>
	    /// <returns></returns>
	    public StringAttribute DescriptionAttribute
	    {
	        get { return description; }
	    }

	    /// <summary>
	    /// Gets the underlying <see cref="StringAttribute"/> representing the <see cref="CostCode"/>.
	    /// </summary>
	    /// <returns></returns>
	    public StringAttribute CostCodeAttribute
	    {
	        get { return costCode; }
	    }

	    /// <summary>
	    /// Gets the underlying <see cref="StringAttribute"/> representing the <see cref="Detail"/>.
	    /// </summary>
	    /// <returns></returns>
	    public StringAttribute DetailAttribute
	    {
	        get { return detail; }
	    }

	    /// <summary>
	    /// Gets the underlying <see cref="BoolAttribute"/> representing the <see cref="Active"/>.
	    /// </summary>
	    /// <returns></returns>
	    public BoolAttribute ActiveAttribute
	    {
	        get { return active; }
	    }

	    /// <summary>
		/// Gets the banking code ID.
		/// </summary>
		/// <value>The banking code ID.</value>
		public int BankingCodeID { get { return bankingCodeID.Value; } }

		/// <summary>
		/// Gets the banking code.
		/// </summary>
		/// <value>The banking code.</value>
		public string BankCode
		{
			get { return bankCode.Value; }
			set { bankCode.Value = value; }
		}

		/// <summary>
		/// Gets the banking code description.
		/// </summary>
		/// <value>The banking code description.</value>
		public string Description 
		{ 
			get { return description.Value; }
			set { description.Value = value; }
		}

		/// <summary>
		/// Gets the banking code costCode.
		/// </summary>
		/// <value>The banking code costCode.</value>
		
		public string CostCode
		{
			get { return costCode.Value; }
			set { costCode.Value = value; }
		}

		/// <summary>
		/// Gets the banking code detail.
		/// </summary>
		/// <value>The banking code detail.</value>
		public string Detail
		{
			get { return detail.Value; }
			set { detail.Value = value; }
		}

		/// <summary>
		/// Gets a value indicating whether this banking code is active.
		/// </summary>
		/// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
		public bool Active { get { return active.Value; } set { active.Value = value; } }

        #endregion Properties 

		#region IIDCodeDescriptionEntity Members
	    /// <summary>
		/// Gets the banking code ID.
		/// </summary>
		/// <value>The banking code ID.</value>
		int IIDCodeDescriptionEntity.ID { get { return bankingCodeID.Value; } }

		/// <summary>
		/// Gets the banking code.
		/// </summary>
		/// <value>The banking code.</value>
		 string SYMETRO.Entities.IIDCodeDescriptionEntity.Code { get { return bankCode.Value.ToString(); } }

		/// <summary>
		/// Gets the banking code description.
		/// </summary>
		/// <value>The banking code description.</value>
		string SYMETRO.Entities.IIDCodeDescriptionEntity.Description { get { return description.Value; } set { ;} }


		bool IIDCodeDescriptionInactiveEntity.Active { get { return active.Value; } }

		/// <summary>
		/// The setter ignores the value, so the ID cannot be changed through IIDEntity.
		/// </summary>
		int IIDEntity.ID {get{return bankingCodeID.Value;} set{;}}

		string IIDEntity.Description { get { return description.Value; } }

		#endregion

		#region IComparable Members

		int IComparable.CompareTo(object obj)
		{
			if (obj == null)
				return 1;
			if (!(obj is BankingCodeSummary))
				throw new ArgumentException("Object must be of type BankingCodeSummary");
			BankingCodeSummary item = (BankingCodeSummary)obj;
			// Sorting is by description only; equal descriptions compare as equal whatever their
			// codes.
			return Description.CompareTo(item.Description);
			
		}

		#endregion

		#region Populate and Update (3) 
		/// <summary>
		/// Populates the class from a database data row.
		/// </summary>
		/// <param name="dataRow">A row of data from the banking codes database table.</param>
		public void Populate(DataRow dataRow)
		{
			if (dataRow == null)
				throw new ArgumentNullException("dataRow");
			SqlBinding.BindAttribute(dataRow, "banking_code_id", bankingCodeID);
			SqlBinding.BindAttribute(dataRow, "bank_code", bankCode);
			SqlBinding.BindAttribute(dataRow, "description", description);
			SqlBinding.BindAttribute(dataRow, "cost_code", costCode);
			SqlBinding.BindAttribute(dataRow, "detail", detail);
			SqlBinding.BindAttribute(dataRow, "active", active);
		}
        /// <summary>
        /// Assigns the specified banking code summary.
        /// </summary>
        /// <param name="bankingCodeSummary">The banking code summary.</param>
        public void Assign(BankingCodeSummary bankingCodeSummary)
        {
            // Value and IsNull are copied as a pair for each attribute so nulls carry across. A
            // null argument throws here.
            bankingCodeID.Value = bankingCodeSummary.bankingCodeID.Value;
            bankingCodeID.IsNull = bankingCodeSummary.bankingCodeID.IsNull;

            bankCode.Value = bankingCodeSummary.bankCode.Value;
            bankCode.IsNull = bankingCodeSummary.bankCode.IsNull;

            description.Value = bankingCodeSummary.description.Value;
            description.IsNull = bankingCodeSummary.description.IsNull;

            costCode.Value = bankingCodeSummary.costCode.Value;
            costCode.IsNull = bankingCodeSummary.costCode.IsNull;

            detail.Value = bankingCodeSummary.detail.Value;
            detail.IsNull = bankingCodeSummary.detail.IsNull;

            active.Value = bankingCodeSummary.active.Value;
            active.IsNull = bankingCodeSummary.active.IsNull;
        }

        /// <summary>
        /// Build Xml data for save
        /// </summary>
        /// <param name="xmlParameter">Parameter built up with SQL Data and object representing Xml parameter.</param>
        public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
        {
            // Order must match GetSaveXMLColumnNames; active is not part of the save data.
            xmlParameter.AppendData(new object[]{
                bankingCodeID,
                bankCode,
                description,
                costCode,
                detail});
        }

		/// <summary>
		/// Returns an array of the XML element/attribute names.
		/// </summary>
		/// <returns>An array of XML element/attribute names ordered by the columns for the database table.</returns>
		/// <remarks>Use of this method could change and should only be used in by BuildSaveXML.</remarks>
		public static string[] GetSaveXMLColumnNames()
		{
            string[] names = new string[]
               {
                   "banking_code_id",
                   "bank_code", 
                   "description", 
                   "cost_code",
                   "detail",
               };
			return names;
		}
		#endregion
        public override string ToString()
        {
            return description.ToString();
        }
    }
}
