namespace SYMETRO.Entities 
{
	#region References

	using System;
	using System.Data;
	#endregion

	/// <summary>
	/// Enhances the information available for an <see cref="Entity"/> that references a
	/// person and that is valid between start and end dates.
	/// </summary>
	/// <remarks>
	/// This class is to be inherited by persons date entries such as those for previous
	/// surname, preferred name and preferred address. Default start and end dates are 
	/// included. Both will be disabled if end date is not required.
	/// </remarks>
	public class PersonalDatedRecord : IComparable
	{
		/// <summary>
		/// Shown to the user when validateEndDate rejects an end date earlier than the start date,
		/// passed through Cache.UserInterfaceLabel first.
		/// </summary>
		const string ERROR_MSG_END_DATE = "End date is before start date";
		/// <summary>
		/// Counts downward from zero, so each unsaved record gets a distinct negative id: -1, -2,
		/// -3 and so on. Shared by every instance, with no locking.
		/// </summary>
		private static int nextId;
		private static int getNextId()
		{
			// Pre-decrement makes the first id -1, never 0. IsNew treats any id of zero or less as
			// not yet in the database.
			return --nextId;
		}

		private IntegerAttribute id = new IntegerAttribute (default(InformationDomainEnum)); //primary key
		private IntegerAttribute personId = new IntegerAttribute(default(InformationDomainEnum));
		private DateAttribute startDate = new DateAttribute (Cache.DBMinDate, Cache.DBMaxDate, default(InformationDomainEnum));
		private DateAttribute endDate = new DateAttribute (Cache.DBMinDate, Cache.DBMaxDate, default(InformationDomainEnum));
		protected AttributesCollection attributes;

		/// <summary>
		/// Initialises a new instance of the <c>PersonalDatedRecord</c> class pointing
		/// at the passed person id.
		/// </summary>
		/// <param name="personIdentifier">
		/// Identifies a <see cref="Person"/>.
		/// </param>
		public PersonalDatedRecord (int personIdentifier)
		{
			personId.Value = personIdentifier;
			// The collection is built from this instance, so the attribute fields above must
			// already be initialised when it runs.
			attributes = new AttributesCollection (this);
			// Runs whenever the end date is validated. Hooking it here means subclasses get the
			// start/end check without adding their own.
			endDate.ValidationDelegate += new Valid (validateEndDate);
			// The temporary negative id only lasts until Populate binds "record_id" from a row.
			id.Value = getNextId ();
			startDate.Required = true;
			startDate.Description = "Start Date";
			endDate.Description = "End Date";
		}
		/// <summary>
		/// Initialises a new instance of the <c>PersonalDatedRecord</c> class populated with 
		/// the data in the passed row.
		/// </summary>
		public PersonalDatedRecord (int personIdentifier, DataRow row) : this (personIdentifier)
		{
			Populate (row);
		}
		/// <summary>
		/// Initialises a new instance of the <c>PersonalDatedRecord</c> class populated with 
		/// the data from the passed respect record.
		/// </summary>
		public PersonalDatedRecord(int personIdentifier, PersonalDatedRecord valueToClone) : this (personIdentifier)
		{
			// Copies attribute values from the source record, but the person id passed in and the
			// new negative id set by this(personIdentifier) come first.
			this.attributes.CloneValues(valueToClone.Attributes, false);
		}

		protected virtual bool validateEndDate()
		{
			// Only fails when both dates are set and the start is later. A missing end date means
			// an open-ended record and always passes. Reading through the properties also
			// normalises both times before comparing.
			if (!StartDateAttribute.IsNull && !EndDateAttribute.IsNull &&
				startDate.Value > endDate.Value)
			{
				endDate.ValidationFailureDescription = 
					Cache.UserInterfaceLabel (ERROR_MSG_END_DATE);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Populates common attributes from the database. It is the caller's responsibility
		/// to populate any descendant-specific attributes.
		/// </summary>
		/// <remarks>
		/// This is used in the PersonalDatedData descendants.
		/// </remarks>
		public virtual void Populate (DataRow row)
		{
			// The column names must match the query that produced the row. Descendants bind their
			// own extra columns after calling this.
			SqlBinding.BindAttribute (row, "record_id", id);
			SqlBinding.BindAttribute (row, "person_id", personId);
			SqlBinding.BindAttribute (row, "start_date", startDate);
			SqlBinding.BindAttribute (row, "end_date", endDate);
			// Values just loaded from the database become the baseline, so Changed() and
			// UndoChanges() report only edits made after this point.
			this.ClearChangeFlags();
		}
		/// <summary>
		/// Determines whether any attribute has changed since last populate.
		/// </summary>
		public virtual bool Changed ()
		{
			foreach (AbstractAttribute attr in attributes)
			{
				if (attr.Changed())
					return true;
			}
			return false;
		}
		/// <summary>
		/// Undo changes with respect to the information as it was at time of instantiation or Populate.
		/// </summary>
		public void UndoChanges()
		{
			foreach(AbstractAttribute attr in Attributes)
			{
				attr.UndoChanges();
			}
		}
		/// <summary>
		/// Determines whether all the attributes are currently in correct state.
		/// </summary>
		/// <remarks>
		/// Checks all attributes with respect to NULL-ability.
		/// </remarks>
		public virtual bool Valid (ValidationErrors errors)
		{
			return AbstractAttribute.Valid (this, errors);
		}
		/// <summary>
		/// Makes the current values of the attributes become their Oldvalues.
		/// </summary>
		public virtual void ClearChangeFlags ()
		{
			foreach (AbstractAttribute attr in Attributes)
				attr.ClearChangeFlag ();
		}
		/// <summary>
		/// Returns <see langword="true"/> if the record is new, i.e. does not yet exist in database.
		/// </summary>
		public virtual bool IsNew
		{
			get
			{
				// A negative id from getNextId, or a null id, both count as new.
				return ID <= 0 || IDAttribute.IsNull;
			}
		}
		/// <summary>
		/// Used to access the PersonalDatedData unique <see cref="Attribute"/> id properties, such as
		/// <see cref="IntegerAttribute"/> ID, to manipulate their underlying values.
		/// </summary>
		/// <value>
		/// Id attribute of this record.
		/// </value>
		public IntegerAttribute IDAttribute
		{
			get
			{
				return id;
			}
		}
		/// <summary>
		/// Used to access the PersonalDatedData unique <see cref="Attribute"/> person id
		/// properties, such as <see cref="IntegerAttribute"/> PersonId, to manipulate their
		/// underlying values.
		/// </summary>
		public IntegerAttribute PersonIdAttribute
		{
			get
			{
				return personId;
			}
		}
		/// <summary>
		/// Used to access the PersonalDatedData unique <see cref="Attribute"/> properties,
		/// such as <see cref="DateAttribute"/> StartDate, to manipulate the underlying value.
		/// </summary>
		/// <value>
		/// Start date attribute of this record.
		/// </value>
		public DateAttribute StartDateAttribute
		{
			get
			{
				//These are set on read to ensure that no previously created data has a start time greater than 00:00:00
				SetStartDate(startDate);
				return startDate;
			}
		}
		/// <summary>
		/// Used to access the PersonalDatedData unique <see cref="Attribute"/> properties,
		/// such as <see cref="DateAttribute"/> EndDate, to manipulate the underlying value.
		/// </summary>
		/// <value>
		/// End date attribute of this record.
		/// </value>
		public DateAttribute EndDateAttribute
		{
			get
			{
				//These are set on read to ensure that no previously created data has an end time of 00:00:00
				SetEndDate(endDate);
				return endDate;
			}
		}
		/// <summary>
		/// ID.
		/// </summary>
		/// <remarks>
		/// This field has no setter property because it must be set using the constructor.
		/// </remarks>
		public int ID
		{
			get
			{
				return id.Value;
			}
		}

		/// <summary>
		/// a Person's unique Identifier. 
		/// </summary>
		public int PersonId
		{
			set
			{
				personId.Value = value;
			}
			get
			{
				return personId.Value;
			}
		}
		/// <summary>
		/// Start date.
		/// </summary>
		/// <remarks>
		/// Read-only for now.
		/// </remarks>
		public DateTime StartDate
		{
			get
			{
				return StartDateAttribute.Value;
			}
		}
		/// <summary>
		/// End date.
		/// </summary>
		/// <remarks>
		/// Read-only for now.
		/// </remarks>
		public DateTime EndDate
		{
			get
			{
				return EndDateAttribute.Value;
			}
		}
		/// <summary>
		/// Collection of all attributes, simple and composite.
		/// </summary>
		public AttributesCollection Attributes
		{
			get
			{
				return attributes;
			}
		}
		/// <summary>
		/// Array of field names that corresponds exactly to the properties' names if they are 
		/// referred to in the form FormName.FieldName
		/// </summary>
		/// <returns>Name of all fields in array.</returns>
		public static string[] GetFieldNames ()
		{
			string[] fieldNames = 
				{
					"RecordId",
					"PersonId",
					"StartDate", 
					"EndDate"
				};
			return fieldNames;
		}
		/// <summary>
		/// Returns the record details in an array.
		/// The array is ordered in the same way as the <seealso cref="GetFieldNames"/> method.
		/// </summary>
		/// <returns>
		/// Array of record details.
		/// </returns>
		public virtual object[] FieldValues ()
		{
			// Returns the date attributes rather than their DateTime values, and in the same order
			// as GetFieldNames.
			object[] obj = 
				{
					ID,
					PersonId,
					StartDateAttribute,
					EndDateAttribute
				};
			return obj;
		}
		/// <summary>
		/// Implements IComparable.CompareTo method
		/// </summary>
		public int CompareTo (object obj)
		{
			// A non-PersonalDatedRecord argument gives null here and then a
			// NullReferenceException. Sorting a mixed list will throw.
			PersonalDatedRecord objToCompare = obj as PersonalDatedRecord;
			//Ascending (starting start dates at earliest date - changes index if change start date).
			//Order by duration (length of time)

			//Put earlier start at top of list (i.e. in lower indexes)
			if (StartDate < objToCompare.StartDate)
			{
				return -1;
			}
			//Put later start at bottom of list (i.e. in higher indexes)
			else if (StartDate > objToCompare.StartDate)
			{
				return 1;
			}
			else
			{
				//Start dates are equal - decide by end dates
				//Put shorter duration at top of list (indexes starting low)
				if (this.Duration < objToCompare.Duration)
				{
					return -1;
				}
				else if (this.Duration > objToCompare.Duration)
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Returns the timespan  for the record
		/// </summary>
		public TimeSpan Duration
		{
			get
			{
				// A null end date counts as Cache.DBMaxDate. With a null start date, StartDate
				// returns whatever the attribute holds.
				return GetEndDate(EndDateAttribute).Subtract(StartDate);
			}
		}

		/// <summary>
		/// This is used to set/unset read-only state of this record's attributes.
		/// </summary>
		public void SetReadOnly(bool readOnly)
		{
			foreach (AbstractAttribute attr in attributes)
			{
				attr.ReadOnly = readOnly;
			}
		}
		/// <summary>
		/// Used when Applying changes from one object to another.
		/// </summary>
		public void ApplyChanges(PersonalDatedRecord detail)
		{
			// The value is only copied when present. The null flag is copied separately
			// afterwards, so a null source makes this field null but leaves its old value
			// underneath.
			if (!detail.startDate.IsNull)
			{
				startDate.Value = detail.startDate.Value;
			}
			startDate.IsNull = detail.startDate.IsNull;
			if (!detail.endDate.IsNull)
			{
				endDate.Value = detail.endDate.Value;
			}
			endDate.IsNull = detail.endDate.IsNull;
		}
		/// <summary>
		/// Used by class and menu items availale from the PersonalDatedListView to set date to midnight.
		/// </summary>
		public static void SetStartDate (DateAttribute startDate)
		{
			if(!startDate.IsNull)
			{
				bool changed = startDate.Changed();
				// Example: 14:30 on 3 March becomes 00:00 on 3 March.
				startDate.Value = startDate.Value.Date;
				// Normalising on its own must not make the record look edited, which would
				// otherwise trigger a save on every read.
				if(!changed) 
					startDate.ClearChangeFlag();
				
			}
		}
		/// <summary>
		/// Used by class and menu items availale from the PersonalDatedListView to set date to just before midnight.
		/// </summary>
		public static void SetEndDate (DateAttribute endDate)
		{
			if (!endDate.IsNull)
			{
				bool changed = endDate.Changed();
				// Example: any time on 3 March becomes 23:59 on 3 March. The last minute of the
				// day is excluded.
				endDate.Value = endDate.Value.Date.AddMinutes(1439);
				if (!changed)
					endDate.ClearChangeFlag();
			}
		}
		/// <summary>
		/// Used from menu items pertinent to holding db data in PersonalDatedListViews. These just use whatever date is stored
		/// in the record - i.e. they do not set the date to midnight.
		/// </summary>
		public static DateTime GetStartDate(DateAttribute startDate)
		{
			if (!startDate.IsNull)
			{
				return startDate.Value.Date;
			}
			// A null start date is treated as the earliest date the database allows.
			return Cache.DBMinDate;
		}
		/// <summary>
		/// Used from menu items pertinent to holding db data in PersonalDatedListViews. These just use whatever date is stored
		/// in the record - i.e. they do not set the date to just before midnight.
		/// </summary>
		public static DateTime GetEndDate(DateAttribute endDate)
		{
			if (!endDate.IsNull)
			{
				return endDate.Value.Date.AddMinutes(1439);
			}
			// A null end date is treated as open-ended, i.e. the database maximum date.
			return Cache.DBMaxDate;
		}
	}
}
