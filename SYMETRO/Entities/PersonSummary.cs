/*
 * Holds a person's core identity fields as typed attributes and builds several display names from
 * them. It loads from a data row or from the first row of a table set, and copies from another
 * summary by value or by reference. Loading runs Populate, then the virtual doPopulate, then
 * ClearChangeFlags, so a loaded object starts with no pending changes and subclasses extend
 * loading by overriding doPopulate. Valid, Changed, UndoChanges and ClearChangeFlags pass this
 * object to AbstractAttribute's static helpers. ToString picks the chosen list name or the legal
 * full name according to a flag.
 */
using System;
using System.Data;
using System.Text;


namespace SYMETRO.Entities
{
	public class PersonSummary: IIDEntity
	{
		#region IIDEntity implementation
		public int ID
		{
			get { return this.PersonID; }
			// The PersonID property is read-only, so this setter is the public way to change the
			// id attribute.
			set { personID.Value = value; }
		}

		public string Description
		{
			// Descriptions for IIDEntity consumers use the chosen name form, not the legal one.
			get { return this.ChosenFullName; }
		}
		#endregion

		/// <summary>
		/// Decides ToString's output: true gives ChosenListName, false gives LegalFullName.
		/// </summary>
		public bool SetDescAsChosenListName
		{
			get { return setDescAsChosenListName.Value; }
			set { setDescAsChosenListName.Value = value; }
		}
		
		public IntegerAttribute PersonIDAttribute
		{ get { return personID; } }

		public StringAttribute SurnameAttribute
		{ get { return surname; } }

		public StringAttribute ForenameAttribute
		{ get { return forename; } }

		public StringAttribute MiddleNameAttribute
		{ get { return middleName; } }

		public StringAttribute ChosenNameAttribute
		{ get { return chosenName; } }

		public StringAttribute LegalSurnameAttribute
		{ get { return legalSurname; } }

		public EntityAttribute TitleAttribute
		{ get {	return title; } }

		public EntityAttribute GenderAttribute
		{ get { return gender; } }

		public IntegerAttribute RoleAttribute
		{ get { return role; } }

		#region Typesafe Accessors

		public int PersonID
		{
			get { return personID.Value; }
		}

		public string Surname
		{
			get { return surname.Value; }
			set { surname.Value = value; }
		}

		public string Forename
		{
			get { return forename.Value; }
			set { forename.Value = value; }
		}

		public string MiddleName
		{
			get { return middleName.Value; }
			set { middleName.Value = value; }
		}

		public string ChosenName
		{
			get { return chosenName.Value; }
			set { chosenName.Value = value; }
		}

		public string LegalSurname
		{
			get { return legalSurname.Value; }
			set { legalSurname.Value = value; }
		}

		public Title Title
		{
			get { return title.Value as Title; }
			set { title.Value = value; }
		}

		public Gender Gender
		{
			get { return gender.Value as Gender; }
			set { gender.Value = value; }
		}

		public int Role
		{
			get { return role.Value; }
			set { role.Value = value; }
		}

		#endregion

		/// <summary>
		/// Order is title, forename, then legal surname, falling back to surname when the legal
		/// surname is null or empty; the middle name is left out. For example, no title, forename F
		/// and empty legal surname with surname S gives "F S".
		/// </summary>
		public string LegalContacFullName
		{
			get
			{
				StringBuilder b = new StringBuilder();
				
				// The title is appended through its own ToString text.
				if (this.Title != null)
				{
					b.Append(this.Title);
					b.Append(" ");
				}
				
				if (Forename != null && Forename.Length > 0)
				{
					b.Append(Forename);
					b.Append(" ");
				}
				
				if (LegalSurname != null && LegalSurname.Length > 0)
				{
					b.Append(LegalSurname);
				}
				else
				{
					b.Append(Surname);
				}

				return b.ToString();
			}
		}

		/// <summary>
		/// Same as LegalContacFullName except the middle name, when present, goes between forename
		/// and surname, for example "F M S".
		/// </summary>
		public string LegalFullName
		{
			get
			{
				StringBuilder b = new StringBuilder();
				
				if (this.Title != null)
				{
					b.Append(this.Title);
					b.Append(" ");
				}

				if (Forename != null && Forename.Length > 0)
				{
					b.Append(Forename);
					b.Append(" ");
				}

				if (MiddleName != null && MiddleName.Length > 0)
				{
					b.Append(MiddleName);
					b.Append(" ");
				}
				
				if (LegalSurname != null && LegalSurname.Length > 0)
				{
					b.Append(LegalSurname);
				}
				else
				{
					b.Append(Surname);
				}
				
				return b.ToString();
			}
		}

		/// <summary>
		/// Always uses surname, never the legal surname. If the surname is empty, any preceding
		/// part keeps its trailing space.
		/// </summary>
		public string PayerFullName
		{
			get
			{
				StringBuilder buff = new StringBuilder();
				
				if (this.Title != null)
				{
					buff.Append(this.Title);
					buff.Append(" ");
				}
				
				if (Forename != null && Forename.Length > 0)
				{
					buff.Append(Forename);
					buff.Append(" ");
				}
				 
				if (Surname != null && Surname.Length > 0)
				{
					buff.Append(Surname);
				}
			  
				return buff.ToString();
				
			}
		}

		/// <summary>
		/// Prefers the chosen name over the forename, never shows both, and appends the surname
		/// unconditionally. Forename F with chosen name C and surname S gives "C S".
		/// </summary>
		public string ChosenFullName
		{
			get
			{
				StringBuilder b = new StringBuilder();

				if (this.Title != null)
				{
					b.Append(this.Title);
					b.Append(" ");
				}

				if (ChosenName != null && ChosenName.Length > 0)
				{
					b.Append(ChosenName);
					b.Append(" ");
				}
				else if (Forename != null && Forename.Length > 0)
				{
					b.Append(Forename);
					b.Append(" ");
				}

				
				b.Append(Surname);
				
				return b.ToString();
			}
		}

		/// <summary>
		/// Reduces forename and middle name to initials, each followed by a full stop. Forename
		/// F..., middle M... and surname S give "F. M. S".
		/// </summary>
		public string ChosenAbbreviatedName
		{
			get
			{
				StringBuilder b = new StringBuilder();
				
				if(this.Title != null)
				{
				  b.AppendFormat("{0} ", this.Title);
				}
				
				if (Forename != null && Forename.Length > 0)
				{
					b.AppendFormat("{0}. ", Forename.Substring(0,1));
				}

				if (MiddleName != null && MiddleName.Length>0)
				{
					b.AppendFormat("{0}. ", MiddleName.Substring(0,1));
				}

				b.Append(Surname);
				
				return b.ToString();

			}
		}
		
		/// <summary>
		/// The comma follows the surname even when nothing comes after it, so a person with only
		/// surname S gives "S,".
		/// </summary>
		public string LegalListName
		{
			get
			{
				StringBuilder b = new StringBuilder();

				if (LegalSurname != null && LegalSurname.Length > 0)
				{
					b.Append(LegalSurname);
				}
				else
				{
					b.Append(Surname);
				}

				b.Append(",");
				
				if (this.Title != null)
				{
					b.Append(" ");
					b.Append(this.Title);
				}

				if (Forename != null && Forename.Length > 0)
				{
					b.Append(" ");
					b.Append(Forename);
				}

				if (MiddleName != null && MiddleName.Length > 0)
				{
					b.Append(" ");
					b.Append(MiddleName);
				}

				return b.ToString();
			}
		}

		public string ChosenListName
		{
			get
			{
				StringBuilder b = new StringBuilder();

				// Always include surname
				b.Append(Surname);
				
				// If we have at least one more thing to show then the 'comma' is required
				if (this.Title != null || !String.IsNullOrEmpty(this.ChosenName) || !String.IsNullOrEmpty(this.Forename))
					b.Append(",");

				// If a title
				if (this.Title != null)
				{
					b.Append(" ");
					b.Append(this.Title);
				}

				// Preference to chosen name
				if (ChosenName != null && ChosenName.Length > 0)
				{
					b.Append(" ");
					b.Append(ChosenName);
				}
				else if (Forename != null && Forename.Length > 0)
				{
					b.Append(" ");
					b.Append(Forename);
				}

				return b.ToString();
			}
		}

		public string RoleText
		{
			get
			{
				// An empty lookup result for the role is shown as the "None" label wrapped in
				// angle brackets.
				String text = LookupCache.Roles.ToString(this.Role);
				
				if (text.Length == 0)
				{
					text = "<" + Cache.UserInterfaceLabel("None") + ">";
				}
				
				return text;
			}
		}


		#region Attribute storage

		protected IntegerAttribute personID = new IntegerAttribute(InformationDomainEnum.Globals);
		protected StringAttribute surname = new StringAttribute(1, 60, InformationDomainEnum.Globals);
		protected StringAttribute forename = new StringAttribute(0, 60, InformationDomainEnum.Globals);
		protected StringAttribute middleName = new StringAttribute(0, 60, InformationDomainEnum.Globals);
		protected StringAttribute chosenName = new StringAttribute(0, 60, InformationDomainEnum.Globals);
		protected StringAttribute legalSurname = new StringAttribute(0, 60, InformationDomainEnum.Globals);
		/// <summary>
		/// Title and gender values are entities tied to the lookup lists reached through these
		/// LookupCache getters.
		/// </summary>
		protected EntityAttribute title = new EntityAttribute(InformationDomainEnum.Globals, new AbstractCollectionReference(LookupCache.GetTitles));
		protected EntityAttribute gender = new EntityAttribute(InformationDomainEnum.Globals, new AbstractCollectionReference(LookupCache.GetGenders));
		protected IntegerAttribute role = new IntegerAttribute(0, InformationDomainEnum.Globals);
		protected BoolAttribute setDescAsChosenListName = new BoolAttribute(InformationDomainEnum.Globals);
		
		#endregion


		#region Construction / Initialisation

		public PersonSummary()
		{
			// Gender values are bound by code when read. The virtual setInformationDomain call
			// then runs any subclass override; that is possible because every field initialiser
			// has already run.
			gender.TypeOfBindingUsedWhenReading = EntityAttribute.enumEntityAttributeBinding.ItemByCode;
			setInformationDomain();
		}


		public PersonSummary(System.Data.DataTableCollection dataTables) : this()
		{
			// Populating here also clears change flags, so a person built from data starts
			// unchanged.
			Populate(dataTables);
		}

		public PersonSummary(DataRow dataRow) : this()
		{
			Populate(dataRow);
		}

		public PersonSummary(PersonSummary personSummary)
			: this()
		{
			Assign(personSummary);
		}


		protected virtual void setInformationDomain()
		{
			// Moves every base attribute from the Globals domain given in its initialiser to
			// Entity.
			personID.InformationDomain = InformationDomainEnum.Entity;
			surname.InformationDomain = InformationDomainEnum.Entity;
			forename.InformationDomain = InformationDomainEnum.Entity;
			middleName.InformationDomain = InformationDomainEnum.Entity;
			chosenName.InformationDomain = InformationDomainEnum.Entity;
			legalSurname.InformationDomain = InformationDomainEnum.Entity;
			title.InformationDomain = InformationDomainEnum.Entity;
			gender.InformationDomain = InformationDomainEnum.Entity;
			role.InformationDomain = InformationDomainEnum.Entity;
		}


		public void Populate(System.Data.DataTableCollection dataTables)
		{
			doPopulate(dataTables);
			ClearChangeFlags();
		}

		/// <remarks>
		/// This implies at most one person is retrieved from the database
		/// </remarks>
		protected virtual void doPopulate(System.Data.DataTableCollection dataTables)
		{
			// Leaves every attribute untouched when there is no table or the first table has no
			// rows. Only row 0 of table 0 is read, and any further rows are ignored.
			if (dataTables.Count < 1 || dataTables[0].Rows.Count < 1)
			{
				return;
			}

			doPopulate(dataTables[0].Rows[0]);
		}


		public void Populate(DataRow dataRow)
		{
			// doPopulate is virtual, so subclass column mappings run here, and change flags are
			// cleared afterwards.
			doPopulate(dataRow);
			ClearChangeFlags();
		}

		/// <summary>
		/// Expects snake_case column names; Person's override replaces this mapping with its own
		/// names.
		/// </summary>
		protected virtual void doPopulate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "person_id", personID);
			SqlBinding.BindAttribute(dataRow, "surname", surname);
			SqlBinding.BindAttribute(dataRow, "forename", forename);
			SqlBinding.BindAttribute(dataRow, "midname", middleName);
			SqlBinding.BindAttribute(dataRow, "chosen_forename", chosenName);
			SqlBinding.BindAttribute(dataRow, "legal_surname", legalSurname);
			SqlBinding.BindAttribute(dataRow, "title_id", title);
			SqlBinding.BindAttribute(dataRow, "gender", gender);
			SqlBinding.BindAttribute(dataRow, "aggregate_role", role);
		}

		public virtual void Assign(PersonSummary personSummary)
		{
			// Copied, not referenced, attributes
			personID.Value = personSummary.personID.Value;
			// Copies each attribute's Value and IsNull separately into this object's own attribute
			// instances. setDescAsChosenListName is not copied.
			personID.IsNull = personSummary.personID.IsNull;
			surname.Value = personSummary.surname.Value;
			surname.IsNull = personSummary.surname.IsNull;
			forename.Value = personSummary.forename.Value;
			forename.IsNull = personSummary.forename.IsNull;
			middleName.Value = personSummary.middleName.Value;
			middleName.IsNull = personSummary.middleName.IsNull;
			legalSurname.Value = personSummary.legalSurname.Value;
			legalSurname.IsNull = personSummary.legalSurname.IsNull;
			chosenName.Value = personSummary.chosenName.Value;
			chosenName.IsNull = personSummary.chosenName.IsNull;
			title.Value = personSummary.title.Value;
			title.IsNull = personSummary.title.IsNull;
			gender.Value = personSummary.gender.Value;
			gender.IsNull = personSummary.gender.IsNull;
			role.Value = personSummary.role.Value;
			role.IsNull = personSummary.role.IsNull;
		}

		public virtual void AssignByReference(PersonSummary personSummary)
		{
			// Referenced, not copied, attributes
			personID = personSummary.personID;
			surname = personSummary.surname;
			forename = personSummary.forename;
			middleName = personSummary.middleName;
			legalSurname = personSummary.legalSurname;
			chosenName = personSummary.chosenName;
			title = personSummary.title;
			gender = personSummary.gender;
			role = personSummary.role;
		}

		#endregion


		#region Interface methods

		public virtual bool Valid()
		{
			// Each of these four members passes this object to the matching static
			// AbstractAttribute helper.
			return AbstractAttribute.Valid(this);
		}

		public virtual bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		public virtual void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}

		public virtual void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		#endregion

		#region Obsolete

		[Obsolete("Use either LegalFullName or ChosenFullName instead.", false)]
		public virtual string FullName
		{
			get
			{
				// Uses the title attribute's own ToString, adding a space only when that text is
				// non-empty.
				string name = title.ToString();
				if (name.Length != 0) name += " ";
				name = name + forename.Value + " " + surname.Value;
				return name;
			}
		}

		[Obsolete("Use either LegalFullName or ChosenFullName instead.", false)]
		public virtual string TitleFullName
		{
			get
			{
				StringBuilder buff = new StringBuilder();

				// Checks the attribute's IsNull flag before reading the title's Description.
				if (!title.IsNull)
				{
					buff.Append(this.Title.Description);
					buff.Append(" ");
				}

				buff.Append(Forename);
				buff.Append(" ");
				buff.Append(Surname);

				return buff.ToString();
			}
		}

		#endregion

		#region System.Object override

		public override string ToString()
		{
			// Switches on the flag exposed by SetDescAsChosenListName.
			if (setDescAsChosenListName.Value)
				return ChosenListName;
			else 
				return LegalFullName;
		}

		#endregion
	}
}
