/*
 * Models a VAT code as a lookup entity in two layers: a summary type with the identifier, code,
 * description, active flag and a read-only current rate, and a full type that adds validation and
 * a collection of dated rates. The summary can be built from a data row, an XML element or just an
 * ID. The full type is built from a two-table data set: the first table must hold exactly one code
 * row, and the second holds its rates. Validation, change tracking and undo for the full type are
 * handed to static helpers on AbstractAttribute, which work over the whole instance.
 */
using System;
using System.Xml;
using System.Data;
using System.Diagnostics;

namespace SYMETRO.Entities.DinnerMoney
{
    [DebuggerDisplay("VATCodeID={lookupValueID}, Code={code}, Description={description}, Active={active}, CurrentRate={currentRate}")]
    public class VATCodeSummary : AbstractUserLookup, IIDEntity, IComparable
	{
        /// <summary>
        /// As System.IComparable
        /// </summary>
        int IComparable.CompareTo(Object obj)
        {
            // A null argument compares as smaller, so this instance sorts after it; non-null
            // values are ordered by description alone.
            if (obj == null)
			{
                return 1;
			}

			if (!(obj is VATCodeSummary))
			{
				throw new System.ArgumentException("Object must be of type VATCodeSummary");
			}
		
			VATCodeSummary that = (VATCodeSummary)obj;

            return Description.CompareTo(that.Description);
        }

		/// <summary>
        /// Clone the value of the given object
        /// </summary>
        public void Assign(VATCodeSummary that)
        {
			if (that == null)
				throw new ArgumentNullException("that");

			// For each of the five attributes, both the value and the null flag are copied, so a
			// null in the source stays null here.
			lookupValueID.Value = that.lookupValueID.Value;
			lookupValueID.IsNull = that.lookupValueID.IsNull;
			code.Value = that.code.Value;
			code.IsNull = that.code.IsNull;
			description.Value = that.description.Value;
			description.IsNull = that.description.IsNull;
			active.Value = that.active.Value;
			active.IsNull = that.active.IsNull;
			currentRate.Value = that.currentRate.Value;
			currentRate.IsNull = that.currentRate.IsNull;
        }    

		private readonly DoubleAttribute currentRate = new DoubleAttribute(0, 2, InformationDomainEnum.VATCode);    

		/// <summary>
		/// The counter is static and shared by every instance; each read of nextNewID decrements it
		/// first, so successive XML-built codes get IDs -1, -2, -3 and so on.
		/// </summary>
		static private int lastNewID = 0;	// The last new ID

        static private int nextNewID
        {
            get { return --lastNewID; }
        }

		public VATCodeSummary()
		{
			lookupValueID.InformationDomain = InformationDomainEnum.VATCode;
			code.InformationDomain = InformationDomainEnum.VATCode;
			description.InformationDomain = InformationDomainEnum.VATCode;
			active.InformationDomain = InformationDomainEnum.VATCode;
			description.MaxLength = 30;
			// Nothing in this file edits the current rate; it is set only by populate from the
			// current_rate column or by Assign.
			currentRate.ReadOnly = true;
		}

        public VATCodeSummary(int vatCodeID)
            : this()
        {
            lookupValueID.Value = vatCodeID;
        }

        public VATCodeSummary(DataRow dataRow)
            : this()
		{
			populate(dataRow);
		}

		public VATCodeSummary(System.Xml.XmlElement element)
		    : this()
		{
			// An XML-built code takes a fresh negative ID and is marked active. If the element
			// lacks a code or description attribute, the lookup returns null and reading Value
			// throws.
			lookupValueID.Value = VATCodeSummary.nextNewID;

			XmlAttribute codeAttributeNode = element.Attributes["code"];
			code.Value = codeAttributeNode.Value;

			XmlAttribute descriptionAttributeNode = element.Attributes["description"];
			description.Value = descriptionAttributeNode.Value;
						
			active.Value = true;
		}

        public IntegerAttribute VATCodeIDAttribute
        {
            get	{ return lookupValueID; }
        }

        public DoubleAttribute CurrentRateAttribute
        {
            get { return currentRate; }
        }

        public int VATCodeID
        {
            get	{ return lookupValueID.Value; }
        }

        public double CurrentRate
        {
            get	{ return currentRate.Value; }
        }

        /// <summary>
        /// Setter for ID. Should not be a setting.
        /// </summary>
        int IIDEntity.ID
        {
            // Assigned values are ignored, so the ID changes only through the constructors,
            // populate or Assign.
            get { return lookupValueID.Value; } set { ;/* read only */ }
        }

        /// <summary>
        /// As readable string.
        /// </summary>
        string IIDEntity.Description
        {
            get { return description.Value; }
        }

        internal override string LookupValueIDColumnName
		{
			get { return "vat_code_id"; }
		}

		/// <summary>
		/// The base reads the shared lookup columns, then the current_rate column is bound onto the
		/// read-only attribute.
		/// </summary>
		protected override void populate(DataRow dataRow)
		{
			base.populate(dataRow);
			SqlBinding.BindAttribute(dataRow, "current_rate", currentRate);
		}
	}

    [DebuggerDisplay("VATCodeID={lookupValueID}, Code={code}, Description={description}, Active={active}, VATRates={vatRates}")]
    public class VATCode : VATCodeSummary, IValidateable
	{
		public ValidationErrors ValidationErrors = new ValidationErrors();

		const int TABLE_VAT_CODE = 0;
		const int TABLE_VAT_RATES = 1;
		private const int TABLE_COUNT = 2;                                          // The count is the number of tables that is expected to be returned

		/// <summary>
		/// The displayed name of the entity
		/// </summary>
		public static readonly string ENTITY_NAME = Text.ReplaceTexts(("VAT Code"));

        private readonly VATRates vatRates = new VATRates(InformationDomainEnum.VATCode);

		public VATCode()
		{
			code.ValidationDelegate = new Valid(code_ValidationDelegate);
			description.ValidationDelegate = new Valid(description_ValidationDelegate);
			
			vatRates.Required = true;
			vatRates.MinLength = 1;

			// A new code starts at -1, and its change flag is cleared so this starting value does
			// not count as an edit. This does not use the static counter.
			lookupValueID.Value = -1;
			lookupValueID.ClearChangeFlag();
		}

		public VATCode(DataSet dataSet) : this()
		{
			populate(dataSet);
		}

		private bool code_ValidationDelegate()
		{
			return Validation.StringRequired(code);
		}

		private bool description_ValidationDelegate()
		{
			return Validation.StringRequired(description);
		}

		public VATRates VATRates
		{
			get { return vatRates; }
		}

		public bool Valid()
		{
			// Errors from the previous call are cleared first, so repeated calls don't pile them
			// up; the result is true only when no errors were added.
			ValidationErrors.Clear();			
			AbstractAttribute.Valid(this, ValidationErrors);
			return ValidationErrors.Count == 0;
		}

		/// <summary>
		/// Are any of the attributes within the containing class changed
		/// </summary>
		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		/// <summary>
		/// Clear the change flags on all the attributes within the containing class
		/// </summary>
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}
		
		/// <summary>
		/// Clear all the changes to the attributes within the containing class
		/// </summary>
		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}

		private void populate(DataSet dataSet)
		{
			if (dataSet == null)
			{
				throw new ArgumentNullException("dataSet");
			}
			// The checks run in order: a null set, then a table count other than two, then a code
			// table without exactly one row. For example, three tables, or a code table with zero
			// rows, throws ArgumentException before any attribute is touched.
			if (dataSet.Tables.Count != TABLE_COUNT)
			{
				throw new ArgumentException(string.Format("Table count should be {0} (not {1}) for set",
								TABLE_COUNT,
								dataSet.Tables.Count),
								"dataSet");
			}
			if (dataSet.Tables[TABLE_VAT_CODE].Rows.Count != 1)
                throw new ArgumentException(string.Format("Row count should be {0} (not {1}) within table #{2} for set",
								1,
								dataSet.Tables[TABLE_VAT_CODE].Rows.Count,
								TABLE_VAT_CODE),
								"dataSet");

            DataRow vatCodeRow = dataSet.Tables[TABLE_VAT_CODE].Rows[0];
			base.populate(vatCodeRow);

			// Populate only appends rows, so the rates come from this single call made during
			// construction.
			vatRates.Populate(dataSet.Tables[TABLE_VAT_RATES]);
		}
	}
}
