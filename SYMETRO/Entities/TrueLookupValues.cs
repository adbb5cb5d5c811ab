using System.Data;
using System.CodeDom;
using SYMETRO.Common;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Strongly typed collection for entity items
	/// </summary>
	public class TrueLookupValues : SimpleLookupValues
	{
		#region Constructors

		/// <summary>
		/// Construct an empty collection with the given domain
		/// </summary>
		/// <param name="domain">information domain needed on creating new attributes</param>
		public TrueLookupValues(InformationDomainEnum domain) : base(domain)
		{
		}

		/// <summary>
		/// Construct a collection populated with data provided
		/// </summary>
		/// <param name="domain">information domain needed on creating new attributes</param>
		/// <param name="dataTable">with which to populate the entity</param>
		/// <param name="lookupType">lookup type the values belong to</param>
		public TrueLookupValues(InformationDomainEnum domain, DataTable dataTable, TrueLookupType lookupType) :
			base(domain, dataTable, (AbstractLookupType) lookupType)
		{
			// Populate clears Value before adding rows, so each row appears only once whatever the
			// base constructor does with the table.
			Populate(dataTable,lookupType);
		}

		/// <summary>
		/// Populate an entity from the dataTable provided
		/// </summary>
		/// <param name="dataTable">data containing entity details</param>
		/// <param name="lookupType">lookup type the values belong to</param>
		public void Populate(DataTable dataTable, TrueLookupType lookupType)
		{
			// Repopulating replaces the whole list instead of appending to it.
			Value.Clear();
			foreach(DataRow dataRow in dataTable.Rows)
			{
				// Each value is built against lookupType, so its category rules and valid sets
				// follow that type.
				Add(new TrueLookupValue(dataRow,lookupType));
			}
		}

		/// <summary>
		/// Add an item to the collection
		/// </summary>
		/// <param name="lookupValue"></param>
		public void Add(TrueLookupValue lookupValue)
		{
			Value.Add(lookupValue);
		}

		/// <summary>
		/// Removes the given item from the collection
		/// </summary>
		/// <param name="lookupValue">lookup value to be removed</param>
		public void Remove(TrueLookupValue lookupValue)
		{
			Value.Remove(lookupValue);
		}

		/// <summary>
		/// Gets the lookup value typed item at the given index
		/// </summary>
		public TrueLookupValue Item(int index)
		{
			// The as cast returns null for an item that is not a TrueLookupValue. A bad index
			// throws.
			return Value[index] as TrueLookupValue;
		}

		/// <summary>
		/// Checks that the collection is valid
		/// </summary>
		/// <returns></returns>
		public override bool Valid()
		{
			// children should be keeping track of their own validations.
			// therefore we have nothing to do here if none of them r dodgy
			// but we can check the size of the collection in this case
			bool valid = base.Valid();
			// The size rules apply only when the base check passed, the list is editable and has
			// changed. UndeletedCount ignores values marked Deleted.
			if (valid && !isReadOnly && Changed() && Value != null)
			{
				// check the minimum well see if we have enough that are not deleted
				if (minLengthSet && UndeletedCount < minLength)
				{
					// The doubled braces leave a literal {0} placeholder for a later format with
					// the list's name. For example, minLength 1 gives "{0} must contain at least 1
					// item(s).".
					lastValidationError = string.Format("{{0}} must contain at least {0} item(s).", minLength);
					valid = false;
				}
					// or the maximum
				else if (maxLengthSet && UndeletedCount > maxLength)
				{
					lastValidationError = string.Format("{{0}} must contain at most {0} item(s).", maxLength);
					valid = false;
				}
			}
			return valid;
		}

		/// <summary>
		/// Over written method with bespoke functionality to look at child changes as well as our own
		/// </summary>
		/// <returns></returns>
		protected override bool isChanged()
		{
			//start with no match
			bool match = false;

			// check out our own first
			if (!(match = base.isChanged()))
			{
				// no anothe rpoint of view the compare is the inverse - it is different coz children are different
				// so stop look when we find one change
				foreach (TrueLookupValue lookup in Value)
				{
					// check they are all unchanged
					if (lookup.Status != LookupValueStatus.Unchanged)
					{
						// Any child that is not Unchanged, including one marked Deleted, makes the
						// whole list count as changed. The search stops at the first one.
						match = true;
						break;
					}
				}
			}
			return match;
		}

		/// <summary>
		/// Over ride and call into children as well
		/// </summary>
		public override void ClearChangeFlag()
		{
			base.ClearChangeFlag ();
			// our children
			foreach (TrueLookupValue lookup in Value)
			{
				lookup.ClearChangeFlags();
			}
		}

		/// <summary>
		/// Over ride and call into children as well
		/// </summary>
		public override void UndoChanges()
		{
			base.UndoChanges ();
			// our children
			foreach (TrueLookupValue lookup in Value)
			{
				lookup.UndoChanges();
			}
		}

		/// <summary>
		/// Work out what XML needs to be sent for the values
		/// </summary>
		/// <param name="xmlParameter">Parameter to accumulate on</param>
		public override void BuildLookupValuesSaveXML(DatabaseXMLParameter xmlParameter)
		{
			// Every value is visited, and each one skips itself when its Status is Unchanged.
			foreach (TrueLookupValue lookup in Value)
			{
				// no need to check if this has changed as the check has already been done through the type objects
				lookup.BuildLookupValueSaveXML(xmlParameter);
			}
		}

		#endregion Constructors
	}
}
