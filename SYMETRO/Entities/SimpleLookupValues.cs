using System;
using System.Data;
using System.Collections;

namespace SYMETRO.Entities
{
	/// <summary>
	/// LookupValues represents a list of lookup values belonging to a lookup type.
	/// </summary>
	public abstract class SimpleLookupValues : ListAttribute
	{
		/// <summary>Creates SimpleLookupValue list.</summary>
		protected override IList createEmptyList()
		{
			return new ArrayList();
		}

		/// <summary>Class constructor.</summary>
		public SimpleLookupValues(InformationDomainEnum domain): base(domain){}

		/// <summary>Class constructor.</summary>
		public SimpleLookupValues(InformationDomainEnum domain, DataTable dataTable, 
			AbstractLookupType lookupType) : this(domain) {}

		/// <summary>Adds a lookup value to the list.</summary>
		public void Add(SimpleLookupValue lookupValue)
		{
			this.Value.Add(lookupValue);
		}

		/// <summary>Removes a LookupValue from the collection.</summary>
		/// <param name="index">Position of member to remove.</param>
		public void Remove(int index)
		{
			// An out-of-range index, such as -1 or Count, is ignored and raises no error.
			if ((index >= 0) && (index < this.Value.Count))
			{
				this.Value.RemoveAt(index);
			}
		}

		/// <summary>Removes a LookupValue from the collection.</summary>
		public void Remove(SimpleLookupValue lookupValue)
		{
			this.Value.Remove(lookupValue);
		}
 
		/// <summary>Returns the lookup value at the specified index.</summary>
		public SimpleLookupValue Item(int index)
		{ 
			// Returns null when the element is not a SimpleLookupValue.
			return this.Value[index] as SimpleLookupValue;
		}

		/// <summary>Overridden.Checks required stuff and insures all members are valid also.</summary>
		public override bool Valid()
		{
			// Check for minimun and maximum lookup values (if applicable).
			bool result = base.Valid();
			// Count limits are checked only when the base check passed and the list is editable,
			// changed and non-null. Deleted items are not counted.
			if (result && !this.isReadOnly && this.Changed() && this.Value != null)
			{
				if (this.minLengthSet && (this.UndeletedCount < this.minLength))
				{
					// The doubled braces keep a literal {0}, so with minLength 2 the message reads
					// "{0} must contain at least 2 item(s)."
					this.lastValidationError = string.Format("{{0}} must contain at least {0} item(s).", this.minLength);
					result = false;
				}
				else if (this.maxLengthSet && (this.UndeletedCount > this.maxLength))
				{
					this.lastValidationError = string.Format("{{0}} must contain at most {0} item(s).", this.maxLength);
					result = false;
				}
			}
			return result;
		}

		#region override to check child lookup values.

		protected override bool isChanged()
		{
			bool result = base.isChanged();
			// The list also counts as changed when any child's Status is not Unchanged, even if
			// its membership is the same.
			if (!result)
			{
				foreach (SimpleLookupValue lookupValue in this.Value)
				{
					if (lookupValue.Status != LookupValueStatus.Unchanged)
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

		public override void ClearChangeFlag()
		{
			base.ClearChangeFlag();
			// Child flags are cleared too, so isChanged reports false afterwards.
			foreach (SimpleLookupValue lookupValue in this.Value)
			{
				lookupValue.ClearChangeFlags();
			}
		}

		public override void UndoChanges()
		{
			base.UndoChanges();
			foreach (SimpleLookupValue lookupValue in this.Value)
			{
				lookupValue.UndoChanges();
			}
		}
		#endregion

		/// <summary>Builds the save XML, packaging the xmlParameter.</summary>
		public virtual void BuildLookupValuesSaveXML(DatabaseXMLParameter xmlParameter)
		{
			foreach (SimpleLookupValue lookupValue in this.Value)
			{
				lookupValue.BuildLookupValueSaveXML(xmlParameter);
			}
		}

		/// <summary>Lets caller determine the number of undeleted lookup values in the collection.</summary>
		public int UndeletedCount
		{
			get
			{
				int result = 0;
				foreach (SimpleLookupValue lookupValue in this.Value)
				{
					if (lookupValue.Status != LookupValueStatus.Deleted)
					{
						result++;
					}
				}
				return result;
			}
		}

		/// <summary>Determines whether the lookup value's code and description are unique against the current collection.</summary>
		public bool UniqueLookupValue(SimpleLookupValue lookupValue)
		{
			foreach (SimpleLookupValue item in this.Value)
			{
				if (item.Status != LookupValueStatus.Deleted && item.LookupValueID != lookupValue.LookupValueID)
				{
					// The comparison ignores case, so "abc" clashes with "ABC". A match on either
					// the code or the description fails. Deleted items and the value itself (same
					// ID) are skipped.
					if (item.Code.ToUpper() == lookupValue.Code.ToUpper() ||
						item.Description.ToUpper() == lookupValue.Description.ToUpper())
					{
						return false;
					}
				}
			}
			return true;
		}
	}
}
