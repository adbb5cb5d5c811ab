/*
 * A list attribute, backed by an ArrayList, that holds the GroupLookupValue items of one group
 * lookup type. It adds list-level rules on top of each value's own attributes. Change detection
 * also checks each item's Status, clearing and undoing reach every item, and validation enforces
 * minimum and maximum counts of undeleted values. BuildLookupValuesSaveXML hands the same XML
 * parameter to each item in list order.
 */
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
    public class GroupLookupValues : ListAttribute
    {
        #region Members
        public ValidationErrors ValidationErrors = new ValidationErrors();
        #endregion

        #region Accessors
        protected override IList createEmptyList()
        {
            return new ArrayList();
        }

        #endregion

        #region Constructors
        public GroupLookupValues(InformationDomainEnum domain) : base(domain) {}

        public GroupLookupValues(InformationDomainEnum domain, DataTable dataTable, GroupLookupType lookupType):this(domain)
        {
            Populate(dataTable, lookupType);
        }

        #endregion

        #region Main Methods

        public void Populate(DataTable dataTable, GroupLookupType lookupType)
        {
            // Clearing first makes repopulating replace the list rather than append to it.
            this.Value.Clear();

            foreach (DataRow row in dataTable.Rows)
                Add(new GroupLookupValue(row, lookupType));
        }

        public void Add(GroupLookupValue lookupValue)
        {
            this.Value.Add(lookupValue);
        }

		public void Remove(int index)
		{
			// An out-of-range index is ignored instead of throwing.
			if (index >= 0 && index < Value.Count)
				Value.RemoveAt(index);
		}

		public void Remove(GroupLookupValue lookupValue)
		{
			Value.Remove(lookupValue);
		}

		public GroupLookupValue Item(int index)
		{
			// The index is not range-checked here, and an item that is not a GroupLookupValue
			// comes back as null.
			return Value[index] as GroupLookupValue;
		}

        public override bool Valid()
        {
            bool valid = base.Valid();
            
            // do qty check here after valid has itemised each lookup value - 
            // nothing useful can be done with witin GroupLookupValue as we need
            // to see all lookups to check the qty was between mqx and min

			if (valid && !isReadOnly && base.Changed() && Value != null)
			{
				// Only undeleted values are counted. For example, with a minimum of 1 and two
				// values both marked Deleted, the count is 0 and validation fails.
				if (minLengthSet && this.UndeletedCount < minLength) 
				{
					// Doubled braces leave a literal {0} for the field name, so a minimum of 1
					// gives "{0} must contain at least 1 item(s).".
					lastValidationError = string.Format("{{0}} must contain at least {0} item(s).", minLength);
					valid = false;
				}
				else if (maxLengthSet && this.UndeletedCount > maxLength) 
				{
					lastValidationError = string.Format("{{0}} must contain at most {0} item(s).", maxLength);
					valid = false;
				}
			}

			return valid;
		}

		/// <summary>
		/// A list whose membership is unchanged still counts as changed if any item's status is not
		/// Unchanged.
		/// </summary>
		protected override bool isChanged()
		{
			bool listChanged = base.isChanged();
			if (!listChanged)
			{
				foreach (GroupLookupValue lookupValue in Value)
				{
					if (lookupValue.Status != GroupLookupValueStatus.Unchanged)
					{
						listChanged = true;
						break;
					}
				}
			}
			return listChanged;
		}

		/// <summary>
		/// The list flag is cleared first, then each item's attribute flags; item Status values are
		/// left as they are.
		/// </summary>
		public override void ClearChangeFlag()
		{
			base.ClearChangeFlag();
			foreach (GroupLookupValue lookupValue in Value)
			{
				lookupValue.ClearChangeFlags();
			}

		}

		public override void UndoChanges()
		{
			base.UndoChanges();
			foreach (GroupLookupValue lookupValue in Value)
			{
				lookupValue.UndoChanges();
			}
		}
		#endregion

		#region Methods
		public void BuildLookupValuesSaveXML(DatabaseXMLParameter xmlParameter)
		{
			System.Collections.IList valueList;

			valueList = this.Value;

			foreach (GroupLookupValue lookupValue in valueList)
			{
				lookupValue.BuildLookupValueSaveXML(xmlParameter);
			}
		}
		#endregion

		#region Custom Routines

		public int UndeletedCount
		{
			get
			{
				int count = 0;

				foreach (GroupLookupValue lookupValue in Value)
				{
					if (lookupValue.Status != GroupLookupValueStatus.Deleted)
						count++;
				}

				return count;

			}
		}

		/// <summary>
		/// The result is false when another undeleted value, one with a different base group ID,
		/// has the same code or the same description regardless of case; for example, "ab" clashes
		/// with "AB". The value itself is skipped because its ID matches, which is why new values
		/// need distinct temporary IDs.
		/// </summary>
		public bool UniqueLookupValue(GroupLookupValue lookupValue)
		{
			foreach (GroupLookupValue saveLookupValue in Value)
			{
				if (saveLookupValue.Status != GroupLookupValueStatus.Deleted &&
					saveLookupValue.BaseGroupID != lookupValue.BaseGroupID)
					if (saveLookupValue.Code.ToUpper() == lookupValue.Code.ToUpper() 
						||	saveLookupValue.Description.ToUpper() == lookupValue.Description.ToUpper())
						return false;
			}
			return true;		
		}
		#endregion
	}
}
