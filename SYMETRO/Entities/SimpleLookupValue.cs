using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// SimpleLookupValue entity represents a value belonging to a lookup type.
	/// </summary>
	public class SimpleLookupValue : IValidateable
	{
		/// <summary>
		/// Class constructor: Create anonymous LookupValue.
		/// </summary>
		protected SimpleLookupValue() 
		{
			// The code runs the delegate below as well as the Required check. Both code and
			// description must be present.
			code.ValidationDelegate = new Valid(code_ValidationDelegate);
			code.Required = true;
			description.Required = true;
			// Each new value takes the next negative ID, so the first gets -1 and the second -2.
			// Unsaved values therefore never share an ID. Loading from a row later overwrites it
			// with lookup_value_id.
			lookupValueID.Value = nextNewID;
		}

		/// <summary>Constructor.</summary>
		public SimpleLookupValue(AbstractLookupType lookupType) : this()
		{
			// The null flag is copied separately because the Value alone cannot show a null type
			// ID.
			lookupTypeID.Value = lookupType.LookupTypeIDAttribute.Value;
			this.lookupTypeID.IsNull = lookupType.LookupTypeIDAttribute.IsNull;
			// Edit rights come from the lookup type: a field is read-only whenever the type
			// forbids changing it.
			code.ReadOnly  = ! lookupType.CanChangeValueCode;
			description.ReadOnly = ! lookupType.CanChangeValueDescription;
			active.ReadOnly = ! lookupType.CanChangeValueActive;
			displayOrder.ReadOnly = ! lookupType.CanChangeValueDisplayOrder;
		}

		/// <summary>Copy constructor.</summary>
		public SimpleLookupValue(SimpleLookupValue lookupValue) : this()
		{
			this.Assign(lookupValue);
		}

		/// <summary>Constructor.</summary>
		public SimpleLookupValue(DataRow dataRow, AbstractLookupType lookupType) : this(lookupType)
		{
			// Row data replaces the values set by the lookup-type constructor, including the
			// negative new ID. The read-only flags stay as the type set them.
			SqlBinding.BindAttribute(dataRow, "lookup_value_id", this.lookupValueID);
			SqlBinding.BindAttribute(dataRow, "lookup_type_id", this.lookupTypeID);
			SqlBinding.BindAttribute(dataRow, "code", this.code);
			SqlBinding.BindAttribute(dataRow, "description", this.description);
			SqlBinding.BindAttribute(dataRow, "active", this.active);
			SqlBinding.BindAttribute(dataRow, "display_order", this.displayOrder);
			SqlBinding.BindAttribute(dataRow, "used", this.used);
			// Freshly loaded values must not count as edits, so the status and change flags are
			// reset.
			Status = LookupValueStatus.Unchanged;
			ClearChangeFlags();
		}

		/// <summary>Sets the values of this object to those of another LookupValue object.</summary>
		public virtual void Assign(SimpleLookupValue lookupValue)
		{
			lookupValueID.Value = lookupValue.lookupValueID.Value;
			lookupTypeID.Value = lookupValue.lookupTypeID.Value;
			lookupTypeID.IsNull = lookupValue.lookupTypeID.IsNull;
			code.Value = lookupValue.code.Value;
			code.IsNull = lookupValue.code.IsNull;
			code.ReadOnly = lookupValue.code.ReadOnly;
			description.Value = lookupValue.description.Value;
			description.IsNull = lookupValue.description.IsNull;
			description.ReadOnly = lookupValue.description.ReadOnly;
			active.Value = lookupValue.active.Value;
			active.IsNull = lookupValue.active.IsNull;
			active.ReadOnly = lookupValue.active.ReadOnly;
			displayOrder.Value = lookupValue.displayOrder.Value;
			displayOrder.IsNull = lookupValue.displayOrder.IsNull;
			displayOrder.ReadOnly = lookupValue.displayOrder.ReadOnly;
			used.Value = lookupValue.used.Value;
			used.IsNull = lookupValue.used.IsNull;
			Status = lookupValue.Status;
			// Change flags are cleared only for an unchanged source, so a new, changed or deleted
			// copy keeps its status and is still saved.
			if (Status == LookupValueStatus.Unchanged)
				ClearChangeFlags();
		}

		#region Attribute members

		public IntegerAttribute LookupValueIDAttribute
		{
			get { return lookupValueID; }
		}

		public IntegerAttribute LookupTypeIDAttribute
		{
			get { return lookupTypeID; }
		}
 
		public StringAttribute CodeAttribute
		{
			get { return code; }
		}
 
		public StringAttribute DescriptionAttribute
		{
			get { return description; }
		}
 
		public BoolAttribute ActiveAttribute
		{
			get { return active; }
		}

		public IntegerAttribute DisplayOrderAttribute
		{
			get { return displayOrder; }
		}

		public BoolAttribute UsedAttribute
		{
			get { return used; }
		}

		/// <summary>ID of the lookup value. Immutable.</summary>
		public int LookupValueID
		{
			get { return lookupValueID.Value; }
		}

		/// <summary>ID of the lookup type to which this lookup value belongs. Immutable.</summary>
		public int LookupTypeID
		{
			get { return lookupTypeID.Value; }
		}

		/// <summary>Current code value of the lookup value. Change-flag control provided.</summary>
		public string Code
		{
			get { return code.Value; }
			set { code.Value = value; }
		}

		/// <summary>Current description of the lookup value. Change-flag control provided.</summary>
		public string Description
		{
			get { return description.Value; }
			set { description.Value = value; }
		}

		/// <summary>Current active status of the lookup value. Change-flag control provided.</summary>
		public bool Active
		{
			get { return active.Value; }
			set { active.Value = value; }
		}

		/// <summary>Current display order of the lookup value. Change-flag control provided.</summary>
		public int DisplayOrder
		{
			get { return displayOrder.Value; }
			set { displayOrder.Value = value; }
		}

		/// <summary>
		/// Used status of the LookupValue.
		/// Lets caller know whether lookup value has in fact been used elsewhere in database.
		/// </summary>
		public bool Used
		{
			get { return used.Value; }
		}
		#endregion

		#region IValidateable implementations


		/// <summary>
		/// Validation delegate for code. Checks for invalid code characters.
		/// </summary>
		public bool code_ValidationDelegate()
		{
			// Rejects a code that is exactly one space or that contains an apostrophe or a comma.
			// For example, "A1" passes and "A,1" fails.
			bool result = ((code.Value != " ") && (code.Value.IndexOf("'") == -1) &&
				(code.Value.IndexOf(",") == -1));

			if (!result)
			{
				code.ValidationFailureDescription = MSG_ERROR_CONTAINS_INVALID_CHARS;
			}
			return result;
		}

		/// <summary>Lets caller determine whether the attributes contained in this
		/// entity are in valid state or not.</summary>
		public bool Valid()
		{
			// The list is cleared first so errors from an earlier call do not remain.
			this.ValidationErrors.Clear();
			AbstractAttribute.Valid(this, this.ValidationErrors);
			return (this.ValidationErrors.Count == 0);
		}

		/// <summary>Let caller determine whether this object has been changed.</summary>
		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		/// <summary>Clears all the attribute change-flags and collection change-flags in the object.</summary>
		public void ClearChangeFlags()
		{
			// Status is reset together with the attribute flags, because both are read as
			// "changed" elsewhere.
			Status = LookupValueStatus.Unchanged;
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>Lets caller undo any changes made to this object.</summary>
		public virtual void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
			Status = LookupValueStatus.Unchanged;
		}
		#endregion

		/// <summary>Builds the lookup save XML, adding any changed data to the xmlParameter given.</summary>
		public virtual void BuildLookupValueSaveXML(DatabaseXMLParameter xmlParameter)
		{
			//	Quit immediately if nothing changed.
			if (Status == LookupValueStatus.Unchanged)
			{
				return;
			}
			// The slot order must match GetSaveXMLColumnNames. A deleted value sends only its ID
			// and its status, and slots 1 to 5 stay null.
			object[] columnList = new object[8];
			columnList[0] = this.lookupValueID;
			if (this.Status != LookupValueStatus.Deleted)
			{
				columnList[1] = this.lookupTypeID;
				columnList[2] = this.code;
				columnList[3] = this.description;
				columnList[4] = this.active;
				columnList[5] = this.displayOrder;
			}
			// The integer value of the enum is sent in the status column.
			columnList[6] = (int)this.Status;
			xmlParameter.AppendData(columnList);
		}

		/// <summary>
		/// These are the column names for the save XML, in the order BuildLookupValueSaveXML fills
		/// its slots.
		/// </summary>
		public static string[] GetSaveXMLColumnNames()
		{
			return new string[] {"lookup_value_id", "lookup_type_id", "code",
									"description", "active", "display_order", "status"};
		}

		#region Base class overrides
		/// <summary>
		/// Shows the description, not the code.
		/// </summary>
		public override string ToString()
		{
			return this.Description;
		}
		#endregion

		protected IntegerAttribute lookupValueID = new IntegerAttribute(InformationDomainEnum.None);
		protected IntegerAttribute lookupTypeID = new IntegerAttribute(InformationDomainEnum.None);
		protected StringAttribute code = new StringAttribute(1, 10, InformationDomainEnum.None);
		protected StringAttribute description = new StringAttribute(1, 32, InformationDomainEnum.None);
		protected BoolAttribute active = new BoolAttribute(InformationDomainEnum.None);
		protected IntegerAttribute displayOrder = new IntegerAttribute(0, InformationDomainEnum.None);
		protected BoolAttribute used = new BoolAttribute(InformationDomainEnum.None, true);
		protected const string MSG_ERROR_CONTAINS_INVALID_CHARS = "{0} contains invalid character(s).";

		/// <summary>Used for creating IDs for NEW lookup values.</summary>
		private static int lastNewID = 0;
		/// <summary>Used for creating IDs for NEW lookup values.</summary>
		private static int nextNewID {get{return lastNewID = lastNewID - 1;}}
		public LookupValueStatus Status = LookupValueStatus.Unchanged;
		public ValidationErrors ValidationErrors = new ValidationErrors();
	}
}
