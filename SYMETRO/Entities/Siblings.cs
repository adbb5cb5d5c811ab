using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	#region Sibling
	/// <summary>
	/// Class to hold a Siblings of a Person. A sibling is a Person 
	/// </summary>
	public class Sibling
	{
		#region Sibling private fields.
		protected PersonSummary siblingPerson;
		protected AttributesCollection attributes;
		protected IntegerAttribute siblingId = new IntegerAttribute( InformationDomainEnum.Siblings );
		protected IntegerAttribute mainPersonId = new IntegerAttribute(InformationDomainEnum.Siblings);
        protected EntityAttribute siblingType = new EntityAttribute(InformationDomainEnum.Siblings, new AbstractCollectionReference(PersonCache.GetSiblingTypes), true);
        protected StringAttribute siblingName = new StringAttribute(true, InformationDomainEnum.Siblings);
		public SiblingStatus Status = SiblingStatus.Unchanged;
		public ValidationErrors ValidationErrors = new ValidationErrors();
		#endregion Sibling private fields.

		#region Constructors

		/// <summary>
		/// Default constructor - sets up the attributes collection.
		/// </summary>
		public Sibling()
		{
			// The attributes collection must exist before ClearChangeFlags walks it, so
			// initialisation comes first.
			initialiseSiblingEntity();
			// Clearing last means the freshly built entity reports Changed() as false.
			ClearChangeFlags();
		}

		/// <summary>
		/// Sets up the attributes collection and the required list..
		/// </summary>
		public Sibling(int personId)
		{
			initialiseSiblingEntity();
			// Set before ClearChangeFlags so the supplied person id counts as original, not as an
			// edit.
			mainPersonId.Value = personId;
			ClearChangeFlags();
		}

		/// <summary>
		/// Construct a Sibling from a row retrieved through Person_Get
		/// </summary>
		/// <param name="row">A DatRow</param>
		public Sibling(DataRow row)
		{
			initialiseSiblingEntity();
			// Binding happens before ClearChangeFlags so loaded database values are treated as the
			// original state.
			SqlBinding.BindAttribute( row, "sibling_id", siblingId );
			SqlBinding.BindAttribute( row, "sibling_type_id", siblingType );
			SqlBinding.BindAttribute( row, "person_id_1", mainPersonId );

			// instantiate and populate the person data
			siblingPerson = new PersonSummary( row );
			// The name here comes from LegalFullName, while the SiblingPerson setter uses
			// ChosenFullName.
			this.siblingName.Value = this.siblingPerson.LegalFullName;
			// Without this the values bound from the row would mark the new sibling as changed.
			ClearChangeFlags();
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="copyThis">The Sibling to copy.</param>
		public Sibling( Sibling copyThis )
		{
			initialiseSiblingEntity();
			// Assign copies Status as well, but ClearChangeFlags afterwards resets the attribute
			// change flags of the copy.
			Assign(copyThis);
			ClearChangeFlags();
		}
		#endregion Constructors

		#region Public properties
		public AttributesCollection  Attributes
		{
			get {return attributes;}
		}
		#region Id attribute.
		/// <summary>
		/// Sibling ID attribute
		/// </summary>
		public IntegerAttribute SiblingIdAttribute
		{
			get{return siblingId;}
		}

		/// <summary>
		/// Main Person ID attribute.
		/// </summary>
		public IntegerAttribute MainPersonIdAttribute
		{
			get
			{
				return mainPersonId;
			}
		}

		/// <summary>
		/// Sibling Type attribute.
		/// </summary>
		public EntityAttribute SiblingTypeAttribute
		{
			get
			{
				return siblingType;
			}
		}

		/// <summary>
		/// Gets the SiblingName attribute
		/// </summary>
		public StringAttribute SiblingNameAttribute
		{
			get
			{
				return siblingName;
			}
		}
		#endregion SiblingId

		#region Value properties.
		/// <summary>
		/// Gets/Sets the SiblingId value
		/// </summary>
		public int SiblingId
		{
			get
			{
				return siblingId.Value;
			}
			set
			{
				siblingId.Value = value;
			}
		}

		/// <summary>
		/// Gets/Sets the MainPersonId value.
		/// </summary>
		public int MainPersonId
		{
			get
			{
				return mainPersonId.Value;
			}
			set
			{
				mainPersonId.Value = value;
			}
		}

		/// <summary>
		/// Gets/Sets the SiblingType value.
		/// </summary>
		public SiblingType SiblingType
		{
			get
			{
				return siblingType.Value as SiblingType;
			}
			set
			{
				siblingType.Value = value;
			}
		}

		/// <summary>
		/// Gets/Sets the PersonSummary value.
		/// </summary>
		public PersonSummary SiblingPerson
		{
			get
			{
				return siblingPerson;
			}
			set
			{
				siblingPerson = value;
				// Throws if value is null, because ChosenFullName is read straight away.
				siblingName.Value = siblingPerson.ChosenFullName;
			}
		}
		#endregion Value properties.

		#endregion Public properties

		#region Public methods
		/// <summary>
		/// Validate method - called prior to save.
		/// </summary>
		/// <returns>true indicates all is well.</returns>
		public bool Valid()
		{
			// clear the validation errors before re-checking.
			ValidationErrors.Clear();
			// Start off being OK.
			bool ok = true;
			// Check that both persons have been supplied
			ok = ok && siblingSupplied();
			// Run through each attribute and check their rules.
			ok = ok && AbstractAttribute.Valid(this, ValidationErrors);
			return ok;
		}

		/// <summary>
		/// Returns true if any part of the entity has been changed from its original state obtained from the database .
		/// </summary>
		/// <returns>
		/// true if any part of the entity has been changed from its original state obtained from the database .
		/// </returns>
		public bool Changed()
		{
			bool entityChanged = false;

			// Run through the attribute collection and check anyone one has changed .
			foreach ( AbstractAttribute attribute in attributes )
			{
				// Short-circuit means later attributes are not asked once one has reported a
				// change.
				entityChanged = entityChanged || attribute.Changed();
			}

			// return the summation of all individual changes
			return entityChanged;
		}

		/// <summary>
		/// Reset the change flags in all the attributes to point to their original state in the database
		/// </summary>
		public void ClearChangeFlags()
		{
			// iterate through the attributes and clear the change flags
			foreach ( AbstractAttribute attribute in attributes )
			{
				attribute.ClearChangeFlag();
			}
		}

		/// <summary>
		/// Method to set all the attributes read-only by setting all Read-Only ellements True.
		/// </summary>
		public void SetReadOnly()
		{
			foreach ( AbstractAttribute attribute in attributes )
			{
				attribute.ReadOnly = true;
			}
		}

		/// <summary>
		/// Copy data from a Sibling to self.
		/// </summary>
		/// <param name="copyThis">The Sibling to copy from.</param>
		public void Assign (Sibling copyThis)
		{
			// The attribute values are cloned first; the person reference (when there is one) and
			// status follow, and the person itself is shared rather than copied.
			this.Attributes.CloneValues(copyThis.Attributes);
			if (copyThis.SiblingPerson != null)
				SiblingPerson = copyThis.SiblingPerson;
			else
				siblingPerson = null;
			Status = copyThis.Status;
		}

		/// <summary>
		/// Check whether this sibling has same person with another sibling.
		/// </summary>
		/// <param name="secondSibling">The second sibling in the comparison.</param>
		/// <returns>True if this sibling has the sibling person same as the other sibling is.</returns>
		public bool HasSameSiblingPerson(Sibling secondSibling)
		{
			// Both siblings must have a SiblingPerson, otherwise this throws.
			return this.siblingPerson.PersonID == secondSibling.SiblingPerson.PersonID;
		}

		/// <summary>
		/// Checks if the given sibling is a sibling of this sibling.
		/// </summary>
		/// <param name="sibling">The sibling to test.</param>
		/// <returns>True if the given sibling is a sibling of the sibling object it is tested against, false otherwise.</returns>
		public bool IsSiblingMainPerson(Sibling sibling)
		{
			// Compares this sibling's main person against the other sibling's person ID, so it
			// detects the reverse pairing of the same two people.
			return this.MainPersonId == sibling.SiblingPerson.ID;
		}

		/// <summary>
		/// Generate XML for saving sibling.
		/// </summary>
		/// <param name="xmlParameter"></param>
		public void GenerateSiblingXML(DatabaseXMLParameter xmlParameter)
		{
			// The argument order must match GetSaveXMLColumnNames: sibling id, person 1, person 2,
			// type, status.
			xmlParameter.AppendData( this.SiblingIdAttribute,
				this.MainPersonIdAttribute,
				this.siblingPerson.PersonIDAttribute,
				this.SiblingTypeAttribute,
				(int)this.Status);
		}
	
		/// <summary>
		/// Method to return an array of column names order by the fields in which needs to save.
		/// </summary>
		/// <returns>String[]</returns>
		public static string[] GetSaveXMLColumnNames()
		{
			// Column order here is the order GenerateSiblingXML appends values; changing one needs
			// the other changed too.
			return new string[]{ "SiblingId",
			"Person1Id", "Person2Id", "SiblingTypeId", "Status"};
		}
		#endregion Public methods

		#region Private methods
		private void initialiseSiblingEntity()
		{
			// Required is set before the attributes collection is built, so the collection sees
			// the sibling type as mandatory.
			siblingType.Required = true;
			attributes = new AttributesCollection(this);
		}

		private bool siblingSupplied()
		{
			bool siblingSupplied = true;

			// Both persons are checked independently so every missing selection is reported in one
			// pass.
			if (mainPersonId.IsNull)
			{
				this.ValidationErrors.Add(new ValidationError("Main Person not selected", "Person Browser"));
				siblingSupplied = false;
			}
			if (siblingPerson == null)
			{
				this.ValidationErrors.Add(new ValidationError("Sibling not selected", "Person Browser"));
				siblingSupplied = false;
			}
			else if (siblingPerson.PersonIDAttribute.IsNull)
			{
				this.ValidationErrors.Add(new ValidationError("Sibling not selected", "Person Browser"));
				siblingSupplied = false;
			}
			else // check whether the main person and the sibling is the same, if so should mark as failing
				if (MainPersonId == siblingPerson.PersonID)
				{
					// A person cannot be recorded as their own sibling.
					this.ValidationErrors.Add(new ValidationError("Invalid sibling", "Person Browser"));
					siblingSupplied = false;
				}	
			return siblingSupplied;
		}
		#endregion Private methods
	}
	#endregion Sibling

	#region Siblings Collection
	/// <summary>
	/// Collection class for Siblings.
	/// </summary>
	public class Siblings : ListAttribute
	{
		protected override IList createEmptyList()
		{
			return new ArrayList();
		}
		#region Siblings private fields.
		public ValidationErrors ValidationErrors = new ValidationErrors();
		#endregion Siblings private fields.

		#region Constructors
		public Siblings() : base(InformationDomainEnum.Sibling) {}

		/// <summary>
		/// Constructors which accept a table of data rows return from the call to build the sibling info.
		/// </summary>
		/// <param name="table">The incoming data table by Person_Get stored procedure.</param>
		public Siblings(DataTable table) : base(InformationDomainEnum.Sibling)
		{
			Populate(table);
		}
		#endregion Constructors

		#region Public methods
		// populate the sibling collection with the data contents
		public void Populate(DataTable table)
		{
			// Populate replaces the contents rather than appending to them.
			Value.Clear();
			// construct a sibling for each row and add to the collection
			foreach (DataRow row in table.Rows)
			{
				Value.Add(new Sibling( row ));
			}
		}

		/// <summary>
		/// Method to overload the Add function of Arraylist. It accept a sibling object to add to the Collection.
		/// </summary>
		/// <param name="item">A sibling object to add to the Collection.</param>
		public void Add(Sibling item)
		{
			Value.Add(item);
		}

		/// <summary>
		/// Method to remove a sibling object at specify index.
		/// </summary>
		/// <param name="index">The integer value which specify an object to be removed at that index position of the collection.</param>
		public void Remove(int index)
		{
			// Out-of-range indexes, including negative ones, are ignored silently.
			if (index > -1 && index < Value.Count)
				Value.RemoveAt(index);
		}

		/// <summary>
		/// Method to remove a sibling object at specify object.
		/// </summary>
		/// <param name="item">The sibling object which specify an object to be removed that object position of the collection.</param>
		public void Remove(Sibling item)
		{
			Value.Remove(item);
		}

		/// <summary>
		/// Gets the sibling at the given index position in the collection.
		/// </summary>
		/// <param name="index">The integer value which specify an object in the collection to be retrieved at the that specify index.</param>
		/// <returns>A sibling object at the given index position in the collection.</returns>
		public Sibling Item(int index)
		{
			return Value[index] as Sibling;
		}

		/// <summary>
		/// Determine whether this collection of siblings is valid for saving.
		/// </summary>
		/// <returns>True if the collection is Valid.</returns>
		public override bool Valid()
		{
			// Start off being OK.
			bool ok = base.Valid();
			// Sibling checks only run when the base list validation passes; otherwise the previous
			// ValidationErrors are left as they were.
			if (ok)
			{
				// clear the validation errors before re-checking.
				ValidationErrors.Clear();
				// run through the collection
				foreach (Sibling sibling in Value)
				{
					// If it isn't Valid then merge its errors.
					if (sibling != null && sibling.Status != SiblingStatus.Deleted && !sibling.Valid())
					{
						ok = false;
						this.ValidationErrors += sibling.ValidationErrors;
					}
				}
				// run through the collection and check the sibling isn't the same person as previous sibling 
				for (int i= 0; ok && i<Value.Count;++i)
				{	
					Sibling sibling = Value[i] as Sibling;
					if (sibling != null && sibling.Status != SiblingStatus.Deleted)
					{
						// try to find the next sibling
						for (int j=i+1; ok && j < Value.Count;++j)
						{
							Sibling nextSibling = Value[j] as Sibling;
							// if a sibling person is found more than once then mark it as invalid
							if (nextSibling != null)
							{
								if (sibling.HasSameSiblingPerson(nextSibling))
								{
									ok = false;
									ValidationErrors.Add(new ValidationError("Same sibling  is found more than once", "Siblings", nextSibling));
									break;
								}
							}
						}
					}
				}
			}
			return ok;
		}

		/// <summary>
		/// Copy the new siblings to this siblings.
		/// </summary>
		/// <param name="newSiblings">The sibling to be copied.</param>
		/// <param name="personId">The main person sibling id of thsi object.</param>
		public void CopySiblings(Siblings newSiblings, int personId)
		{
			foreach (Sibling newSibling in newSiblings.Value)
			{
				bool replacedSibling = false;

				// try to replace the existing sibling
				foreach (Sibling existingSibling in Value)
				{
					// check whether the new sibling is not exist in the existing sibling
					if (existingSibling.HasSameSiblingPerson(newSibling))
					{
						replacedSibling = true;
						break;
					}
					if (existingSibling.IsSiblingMainPerson(newSibling))
					{
						replacedSibling = true;
						break;
					}
				}
				if (!replacedSibling)
				{
					// make sure this sibling containing the correct main sibling id
					newSibling.MainPersonId = personId;
					// set the status of this sibling to New
					newSibling.Status = SiblingStatus.New;
					// set the sibling id to empty
					newSibling.SiblingId = 0;
					// add this sibling to the list
					Add(newSibling);
				}
			}
		}

		/// <summary>
		/// Method to set all the siblings read-only.
		/// </summary>
		public void SetReadOnly()
		{
			foreach (Sibling sibling in Value)
			{
				sibling.SetReadOnly();
			}
		}

		/// <summary>
		/// Method to build the database XML for the whole collection.
		/// </summary>
		/// <returns>The database XML.</returns>
		public string GetSaveXMLContent()
		{
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

			foreach(Sibling sibling in Value)
			{
				// Unchanged siblings are left out so only inserts, updates and deletes reach the
				// database.
				if (sibling.Status != SiblingStatus.Unchanged)
				{
					sibling.GenerateSiblingXML(xmlParameter);
				}
			}
			return xmlParameter.XMLContent(Sibling.GetSaveXMLColumnNames());
		}
		#endregion Public methods
	}
	#endregion Siblings Collection
}
