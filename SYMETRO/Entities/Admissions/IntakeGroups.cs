/*
 * Holds the intake records of admissions: an IntakeGroup with its child AdmissionGroup dates,
 * their collections, a numbers summary, a school lookup, and helpers that load lookups and intake
 * groups for import. Entities start new with a fresh ID, or are filled from a DataRow. Filling
 * overwrites that ID, marks the entity persisted and clears change flags, so the loaded values are
 * the baseline. An IntakeGroup passes change tracking, undo and validation on to its
 * AdmissionGroups, and GenerateXml nests one admission_group element per child.
 * IntakeGroupsForImports builds intake groups from one table and attaches admission groups from a
 * second by matching intake group ID.
 */
using System;
using System.Data;
using System.Xml;

namespace SYMETRO.Entities.Admissions
{
	/// <summary>
	/// An intake: the pupils admitted in one admission year and season into one entry year group,
	/// under an admissions policy, split into one or more admission groups.
	/// </summary>
	public class IntakeGroup : AdmissionsEntity, IIDCodeDescriptionEntity, IIDEntity, IComparable
	{
		/// <summary>
		/// The properties below read and write these attributes, and the ...Attribute getters
		/// expose them directly for binding.
		/// </summary>
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.IntakeGroup);
		private StringAttribute name = new StringAttribute(1, 50, InformationDomainEnum.IntakeGroup);
		private EntityAttribute admissionYear = new EntityAttribute(InformationDomainEnum.IntakeGroup);
		private EntityAttribute admissionSeason = new EntityAttribute(InformationDomainEnum.IntakeGroup);
		private EntityAttribute entryYearGroup = new EntityAttribute(InformationDomainEnum.IntakeGroup);
		/// <summary>
		/// The admissions policy is optional: the constructor marks name, year, season and entry
		/// year group required, but not this one.
		/// </summary>
		private EntityAttribute admissionsPolicy = new EntityAttribute(InformationDomainEnum.IntakeGroup);
		/// <summary>
		/// Both counts are limited to 0 to 9999 by the range given to their attributes.
		/// </summary>
		private IntegerAttribute plannedAdmissionNumber = new IntegerAttribute(0, 9999, InformationDomainEnum.IntakeGroup);
		private IntegerAttribute numberToRank = new IntegerAttribute(0, 9999, InformationDomainEnum.IntakeGroup);
		private BoolAttribute active = new BoolAttribute(InformationDomainEnum.IntakeGroup);
		/// <summary>
		/// Starts as an empty collection, but the AdmissionGroups setter may replace it with null,
		/// which is why every override below checks for null.
		/// </summary>
		private AdmissionGroups admissionGroups = new AdmissionGroups();

		/// <summary>
		/// A new intake group is active, takes a fresh ID from IDFactory and is marked new;
		/// Populate later overwrites the ID for stored rows.
		/// </summary>
		public IntakeGroup()
		{
			name.Required = true;
			admissionYear.Required = true;
			admissionSeason.Required = true;
			entryYearGroup.Required = true;
			name.Description = "Intake group name";
			admissionYear.Description = "Admission year";
			admissionSeason.Description = "Admission season";
			entryYearGroup.Description = "Entry year group";
			active.Value = true;
			id.Value = IDFactory.GetID();
			SetNew();
		}

		/// <summary>
		/// Sets where the four entity attributes take their valid values from; the parameterless
		/// constructor leaves these delegates unset.
		/// </summary>
		public IntakeGroup(AbstractCollectionReference admissionYears, AbstractCollectionReference admissionSeasons, AbstractCollectionReference yearGroups, AbstractCollectionReference admissionPolicies)
			: this()
		{
			admissionYear.ValidValuesDelegate = admissionYears;
			admissionSeason.ValidValuesDelegate = admissionSeasons;
			entryYearGroup.ValidValuesDelegate = yearGroups;
			admissionsPolicy.ValidValuesDelegate = admissionPolicies;
		}

		/// <summary>Binds the columns intake_group_id, name, admission_year_id, admission_season_id, year_group_id, admission_policy_id, planned_admission_number, number_to_rank and active.</summary>
		public override void Populate(DataRow dataRow)
		{
			// The row's ID replaces the one the constructor generated.
			SqlBinding.BindAttribute(dataRow, "intake_group_id", id);
			SqlBinding.BindAttribute(dataRow, "name", name);
			SqlBinding.BindAttribute(dataRow, "admission_year_id", admissionYear);
			SqlBinding.BindAttribute(dataRow, "admission_season_id", admissionSeason);
			SqlBinding.BindAttribute(dataRow, "year_group_id", entryYearGroup);
			SqlBinding.BindAttribute(dataRow, "admission_policy_id", admissionsPolicy);
			SqlBinding.BindAttribute(dataRow, "planned_admission_number", plannedAdmissionNumber);
			SqlBinding.BindAttribute(dataRow, "number_to_rank", numberToRank);
			SqlBinding.BindAttribute(dataRow, "active", active);
			// Marking persisted and then clearing change flags, which also clears those of the
			// admission groups, keeps the values just bound from counting as edits.
			SetPersisted();
			ClearChangeFlags();
		}

		public IntegerAttribute IDAttribute { get { return id; } }
		public StringAttribute NameAttribute { get { return name; } }
		public EntityAttribute AdmissionYearAttribute { get { return admissionYear; } }
		public EntityAttribute AdmissionSeasonAttribute { get { return admissionSeason; } }
		public EntityAttribute EntryYearGroupAttribute { get { return entryYearGroup; } }
		public EntityAttribute AdmissionsPolicyAttribute { get { return admissionsPolicy; } }
		public IntegerAttribute PlannedAdmissionNumberAttribute { get { return plannedAdmissionNumber; } }
		public IntegerAttribute NumberToRankAttribute { get { return numberToRank; } }
		public BoolAttribute ActiveAttribute { get { return active; } }

		public int ID
		{
			get { return id.Value; }
			set { id.Value = value; }
		}

		public string Name
		{
			get { return name.Value; }
			set { name.Value = value; }
		}

		/// <summary>
		/// Code and Description both return the name, and setting Description writes the name.
		/// </summary>
		public string Code
		{
			get { return name.Value; }
		}

		public string Description
		{
			get { return name.Value; }
			set { name.Value = value; }
		}

		public AdmissionYear AdmissionYear
		{
			// A direct cast, so a value of another type throws InvalidCastException, whereas
			// Season below uses as and returns null instead.
			get { return (AdmissionYear)admissionYear.Value; }
			set { admissionYear.Value = value; }
		}

		public Season Season
		{
			get { return admissionSeason.Value as Season; }
			set { admissionSeason.Value = value; }
		}

		public YearGroup EntryYearGroup
		{
			get { return (YearGroup)entryYearGroup.Value; }
			set { entryYearGroup.Value = value; }
		}

		public int PlannedAdmissionNumber
		{
			get { return plannedAdmissionNumber.Value; }
			set { plannedAdmissionNumber.Value = value; }
		}

		public int NumberToRank
		{
			get { return numberToRank.Value; }
			set { numberToRank.Value = value; }
		}

		/// <summary>
		/// Can be set to null; the overrides below treat null as having no admission groups.
		/// </summary>
		public AdmissionGroups AdmissionGroups
		{
			get { return admissionGroups; }
			set { admissionGroups = value; }
		}

		public override bool Changed()
		{
			// An intake counts as changed when its own attributes or any of its admission groups
			// have changed.
			return base.Changed() || (admissionGroups != null && admissionGroups.Changed());
		}

		/// <summary>
		/// ClearChangeFlags, UndoChanges, Valid and ValidationErrors each act on the intake first
		/// and then on its admission groups, so the intake and its children are handled as one
		/// unit.
		/// </summary>
		public override void ClearChangeFlags()
		{
			base.ClearChangeFlags();
			if (admissionGroups != null)
			{
				admissionGroups.ClearChangeFlags();
			}
		}

		public override void UndoChanges()
		{
			base.UndoChanges();
			if (admissionGroups != null)
			{
				admissionGroups.UndoChanges();
			}
		}

		public override bool Valid()
		{
			// False if the intake fails its own checks or any admission group does; a null
			// collection counts as valid.
			return base.Valid() && (admissionGroups == null || admissionGroups.Valid());
		}

		public override void ValidationErrors(ValidationErrors validationErrors)
		{
			// The intake's errors go in first, then the admission groups' errors, into the same
			// list.
			base.ValidationErrors(validationErrors);
			if (admissionGroups != null)
			{
				admissionGroups.ValidationErrors(validationErrors);
			}
		}

		/// <summary>Writes &lt;intake_group ...&gt; holding one &lt;admission_group .../&gt; for each admission group.</summary>
		public override void GenerateXml(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("intake_group");
			xmlWriter.WriteAttributeString("intake_group_id", id.ToDatabaseXMLParameter());
			// A null name is written as an empty attribute rather than being left out.
			xmlWriter.WriteAttributeString("name", name.Value ?? string.Empty);
			writeAttribute(xmlWriter, "admission_year_id", admissionYear);
			writeAttribute(xmlWriter, "admission_season_id", admissionSeason);
			writeAttribute(xmlWriter, "year_group_id", entryYearGroup);
			writeAttribute(xmlWriter, "admission_policy_id", admissionsPolicy);
			writeAttribute(xmlWriter, "planned_admission_number", plannedAdmissionNumber);
			writeAttribute(xmlWriter, "number_to_rank", numberToRank);
			xmlWriter.WriteAttributeString("active", SqlBinding.BoolToTF(active.Value));
			// The entity's State is written as its integer value.
			xmlWriter.WriteAttributeString("State", ((int)State).ToString());
			// The admission groups are written inside this element, before WriteEndElement closes
			// it.
			if (admissionGroups != null)
			{
				foreach (AdmissionGroup admissionGroup in admissionGroups)
				{
					admissionGroup.GenerateXml(xmlWriter, "admission_group");
				}
			}
			xmlWriter.WriteEndElement();
		}

		/// <summary>Intakes sort by admission year, then by name.</summary>
		public int CompareTo(object obj)
		{
			// obj must be an IntakeGroup; anything else throws InvalidCastException.
			IntakeGroup other = (IntakeGroup)obj;
			// An unset admission year counts as 0, so comparing year 2024 against an unset year
			// gives 2024.CompareTo(0), a positive result, and the unset one sorts first.
			int thisYear = admissionYear.IsNull ? 0 : AdmissionYear.Year;
			int otherYear = other.admissionYear.IsNull ? 0 : other.AdmissionYear.Year;
			if (thisYear != otherYear)
			{
				return thisYear.CompareTo(otherYear);
			}
			// In the same year, names compare case-insensitively in the current culture, so "a"
			// sorts before "B" and "a" equals "A".
			return string.Compare(Name, other.Name, StringComparison.CurrentCultureIgnoreCase);
		}

		public override string ToString()
		{
			return Description;
		}
	}

	/// <summary>
	/// A list of IntakeGroup items that passes its four lookup references on to each item it
	/// builds.
	/// </summary>
	public class IntakeGroups : AdmissionsLookupCollection
	{
		private AbstractCollectionReference admissionYears;
		private AbstractCollectionReference admissionSeasons;
		private AbstractCollectionReference yearGroups;
		private AbstractCollectionReference admissionPolicies;

		/// <summary>
		/// Without references, the intake groups that Populate builds get no valid-value delegates.
		/// </summary>
		public IntakeGroups()
		{
		}

		public IntakeGroups(AbstractCollectionReference admissionYears, AbstractCollectionReference admissionSeasons, AbstractCollectionReference yearGroups, AbstractCollectionReference admissionPolicies)
		{
			this.admissionYears = admissionYears;
			this.admissionSeasons = admissionSeasons;
			this.yearGroups = yearGroups;
			this.admissionPolicies = admissionPolicies;
		}

		/// <summary>Adds an intake group for each row.</summary>
		public void Populate(DataTable table)
		{
			// Appends to what is already held, building one IntakeGroup per row with the stored
			// lookup references.
			foreach (DataRow row in table.Rows)
			{
				IntakeGroup intakeGroup = new IntakeGroup(admissionYears, admissionSeasons, yearGroups, admissionPolicies);
				intakeGroup.Populate(row);
				Add(intakeGroup);
			}
		}

		public IntakeGroup this[int index]
		{
			get { return (IntakeGroup)Item(index); }
		}
	}

	/// <summary>A group of an intake that is admitted on one date.</summary>
	public class AdmissionGroup : AdmissionsEntity, IIDCodeDescriptionEntity, IComparable
	{
		/// <summary>
		/// intakeGroupID links this group to its IntakeGroup, and IntakeGroupsForImports matches on
		/// it.
		/// </summary>
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.IntakeGroup);
		private IntegerAttribute intakeGroupID = new IntegerAttribute(InformationDomainEnum.IntakeGroup);
		private StringAttribute name = new StringAttribute(1, 50, InformationDomainEnum.IntakeGroup);
		private DateAttribute dateOfAdmission = new DateAttribute(InformationDomainEnum.IntakeGroup);

		/// <summary>
		/// Name and date of admission are required; a new group takes a fresh ID and is marked new.
		/// </summary>
		public AdmissionGroup()
		{
			name.Required = true;
			name.Description = "Admission group name";
			dateOfAdmission.Required = true;
			dateOfAdmission.Description = "Date of admission";
			id.Value = IDFactory.GetID();
			SetNew();
		}

		/// <summary>
		/// this() generates an ID first, and Populate then replaces it with the row's
		/// admission_group_id.
		/// </summary>
		public AdmissionGroup(DataRow row) : this()
		{
			Populate(row);
		}

		/// <summary>Binds admission_group_id, intake_group_id, name and date_of_admission.</summary>
		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "admission_group_id", id);
			SqlBinding.BindAttribute(dataRow, "intake_group_id", intakeGroupID);
			SqlBinding.BindAttribute(dataRow, "name", name);
			SqlBinding.BindAttribute(dataRow, "date_of_admission", dateOfAdmission);
			// As in IntakeGroup.Populate, the loaded values become the unchanged state.
			SetPersisted();
			ClearChangeFlags();
		}

		public IntegerAttribute IDAttribute { get { return id; } }
		public IntegerAttribute IntakeGroupIDAttribute { get { return intakeGroupID; } }
		public StringAttribute NameAttribute { get { return name; } }
		public DateAttribute DateOfAdmissionAttribute { get { return dateOfAdmission; } }

		public int ID
		{
			get { return id.Value; }
			set { id.Value = value; }
		}

		public int IntakeGroupID
		{
			get { return intakeGroupID.Value; }
			set { intakeGroupID.Value = value; }
		}

		public string Name
		{
			get { return name.Value; }
			set { name.Value = value; }
		}

		public string Code
		{
			get { return name.Value; }
		}

		public string Description
		{
			get { return name.Value; }
			set { name.Value = value; }
		}

		public DateTime DateOfAdmission
		{
			get { return dateOfAdmission.Value; }
			set { dateOfAdmission.Value = value; }
		}

		/// <summary>Admission groups sort by date of admission, then by name.</summary>
		public int CompareTo(object obj)
		{
			AdmissionGroup other = (AdmissionGroup)obj;
			// Earlier dates sort first; on the same date case-insensitive names decide, so groups
			// named "B" and "a" on one date order as "a", "B".
			int result = DateOfAdmission.CompareTo(other.DateOfAdmission);
			return result != 0 ? result : string.Compare(Name, other.Name, StringComparison.CurrentCultureIgnoreCase);
		}

		public override string ToString()
		{
			return Description;
		}
	}

	public class AdmissionGroups : AdmissionsLookupCollection
	{
		public AdmissionGroups()
		{
		}

		/// <summary>
		/// Fills at once from the table, building one AdmissionGroup per row through its DataRow
		/// constructor.
		/// </summary>
		public AdmissionGroups(DataTable table)
		{
			Populate(table);
		}

		/// <summary>Adds an admission group for each row.</summary>
		public void Populate(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Add(new AdmissionGroup(row));
			}
		}

		public AdmissionGroup this[int index]
		{
			get { return (AdmissionGroup)Item(index); }
		}
	}

	/// <summary>The planned and actual numbers of an intake, as the admitting routines show them.</summary>
	public class IntakeGroupSummary : AdmissionsEntity
	{
		/// <summary>
		/// These figures are reached only through the Attribute getters, with no typed properties
		/// and no range or required rules.
		/// </summary>
		private IntegerAttribute intakeGroupID = new IntegerAttribute(InformationDomainEnum.IntakeGroup);
		private StringAttribute name = new StringAttribute(InformationDomainEnum.IntakeGroup);
		private IntegerAttribute plannedAdmission = new IntegerAttribute(InformationDomainEnum.IntakeGroup);
		private IntegerAttribute admitted = new IntegerAttribute(InformationDomainEnum.IntakeGroup);
		private IntegerAttribute accepted = new IntegerAttribute(InformationDomainEnum.IntakeGroup);
		private IntegerAttribute offered = new IntegerAttribute(InformationDomainEnum.IntakeGroup);
		private IntegerAttribute applied = new IntegerAttribute(InformationDomainEnum.IntakeGroup);

		/// <summary>Binds intake_group_id, name, planned_admission, admitted, accepted, offered and applied.</summary>
		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "intake_group_id", intakeGroupID);
			SqlBinding.BindAttribute(dataRow, "name", name);
			SqlBinding.BindAttribute(dataRow, "planned_admission", plannedAdmission);
			SqlBinding.BindAttribute(dataRow, "admitted", admitted);
			SqlBinding.BindAttribute(dataRow, "accepted", accepted);
			SqlBinding.BindAttribute(dataRow, "offered", offered);
			SqlBinding.BindAttribute(dataRow, "applied", applied);
			// Only change flags are cleared; unlike the other entities, Populate here does not
			// call SetPersisted.
			ClearChangeFlags();
		}

		public IntegerAttribute IntakeGroupIDAttribute { get { return intakeGroupID; } }
		public StringAttribute NameAttribute { get { return name; } }
		public IntegerAttribute PlannedAdmissionAttribute { get { return plannedAdmission; } }
		public IntegerAttribute AdmittedAttribute { get { return admitted; } }
		public IntegerAttribute AcceptedAttribute { get { return accepted; } }
		public IntegerAttribute OfferedAttribute { get { return offered; } }
		public IntegerAttribute AppliedAttribute { get { return applied; } }

		public override void GenerateXml(XmlTextWriter xmlWriter)
		{
			// Uses the base writer with IntakeGroupSummary as the element name.
			GenerateXml(xmlWriter, "IntakeGroupSummary");
		}
	}

	/// <summary>A school an applicant who withdraws may go to instead.</summary>
	public class ADMSchool : AdmissionsDataLookup
	{
		public ADMSchool()
		{
		}

		public ADMSchool(DataRow row) : base(row)
		{
		}
	}

	public class ADMSchools : AdmissionsDataLookups
	{
		public ADMSchools()
		{
		}

		public ADMSchools(DataTable table) : base(table)
		{
		}

		/// <summary>
		/// Supplies ADMSchool as the item built from each row.
		/// </summary>
		protected override ExtendedDataLookup CreateItem(DataRow row)
		{
			return new ADMSchool(row);
		}
	}

	/// <summary>The lookups an intake group of an import file refers to.</summary>
	public class IntakeGroupLookups
	{
		private AdmissionYears admissionYears;
		private Seasons seasons;
		private YearGroups yearGroups;
		private AdmissionsPolicyCollection admissionsPolicies;

		/// <summary>
		/// Replaces all four collections, each built from its table; until this is called, the four
		/// getters return null.
		/// </summary>
		public void Populate(DataTable years, DataTable seasonsTable, DataTable yearGroupsTable, DataTable policies)
		{
			admissionYears = new AdmissionYears(years);
			seasons = new Seasons(seasonsTable);
			yearGroups = new YearGroups(yearGroupsTable);
			admissionsPolicies = new AdmissionsPolicyCollection(policies);
		}

		public AbstractCollection GetAdmissionYears()
		{
			return admissionYears;
		}

		public AbstractCollection GetSeasons()
		{
			return seasons;
		}

		public AbstractCollection GetYearGroups()
		{
			return yearGroups;
		}

		public AbstractCollection GetAdmissionsPolicies()
		{
			return admissionsPolicies;
		}
	}

	/// <summary>
	/// The intake groups an import file's applicants can go into, each holding the groups
	/// (admission groups) of its pre-admission rows.
	/// </summary>
	public class IntakeGroupsForImports : IntakeGroups
	{
		/// <summary>
		/// The intake groups are built first, because admission groups can only be attached to
		/// intake groups that already exist.
		/// </summary>
		public IntakeGroupsForImports(DataTable intakeGroups, DataTable groups, AbstractCollectionReference admissionYears, AbstractCollectionReference admissionSeasons, AbstractCollectionReference yearGroups, AbstractCollectionReference admissionPolicies)
			: base(admissionYears, admissionSeasons, yearGroups, admissionPolicies)
		{
			Populate(intakeGroups);
			// Every admission group is checked against every intake group, so the work grows with
			// their product. A group whose intake_group_id matches no intake group is left out,
			// and one intake group can receive several.
			AdmissionGroups admissionGroups = new AdmissionGroups(groups);
			foreach (IntakeGroup intakeGroup in this)
			{
				foreach (AdmissionGroup admissionGroup in admissionGroups)
				{
					if (admissionGroup.IntakeGroupID == intakeGroup.ID)
					{
						intakeGroup.AdmissionGroups.Add(admissionGroup);
					}
				}
			}
		}
	}
}
