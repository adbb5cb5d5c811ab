/*
 * Models admissions visits and the places they happen. Location lists are filled from rows, either
 * school rooms looked up in a known room list or outside places with their own description. The
 * same location list is handed to each visit and visit summary, whose location attribute gets it
 * back through a delegate. InternalVisit and ExternalVisit load from a DataSet: they populate from
 * the first row or mark themselves new, load any child tables, and clear change flags last.
 * GenerateXml writes a visit's own attributes and State, then the child elements the kind of visit
 * adds.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Xml;

namespace SYMETRO.Entities.Admissions
{
	/// <summary>A place visits happen: a room of the school, or a place outside it.</summary>
	public abstract class VisitLocation : IIDCodeDescriptionEntity
	{
		/// <summary>
		/// Id (settable) and ID (read-only) read and write this one field; the Populate methods of
		/// the location lists set it from location_id.
		/// </summary>
		private int id;

		public int Id
		{
			get { return id; }
			set { id = value; }
		}

		public int ID
		{
			get { return id; }
		}

		/// <summary>
		/// The code is the description text itself, so an internal location with no room has an
		/// empty code as well as an empty description.
		/// </summary>
		public string Code
		{
			get { return Description; }
		}

		public abstract string Description { get; set; }

		public override string ToString()
		{
			return Description;
		}
	}

	/// <summary>The places visits can happen.</summary>
	public abstract class VisitLocations : AbstractCollection
	{
		/// <summary>Fills the list from rows (location_id and the location's own columns).</summary>
		public abstract void Populate(DataTable table);
	}

	/// <summary>A room of the school where visits happen.</summary>
	public class InternalVisitLocation : VisitLocation
	{
		private RoomSummary room;

		public RoomSummary Room
		{
			get { return room; }
			set { room = value; }
		}

		/// <summary>
		/// The text always comes from the room, so it changes when Room is replaced; assigning
		/// Description has no effect.
		/// </summary>
		public override string Description
		{
			get { return room == null ? string.Empty : room.Description; }
			set { }
		}
	}

	public class InternalVisitLocations : VisitLocations
	{
		/// <summary>
		/// When this is null, Populate throws for the first row it meets.
		/// </summary>
		private readonly RoomSummarys rooms;

		public InternalVisitLocations(RoomSummarys rooms)
		{
			this.rooms = rooms;
		}

		/// <summary>
		/// Adds a location for each row (location_id, room_id). A room missing from the rooms
		/// known raises NoNullAllowedException, as the room list is then out of date.
		/// </summary>
		public override void Populate(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				// A lookup result that is missing or is not a RoomSummary both give null here. For
				// a row with location_id 5 whose room_id is not among the rooms, the exception
				// message names location 5, and locations added from earlier rows stay in the
				// list.
				RoomSummary room = rooms == null ? null : rooms.ItemByID(Convert.ToInt32(row["room_id"])) as RoomSummary;
				if (room == null)
				{
					throw new NoNullAllowedException("The room of visit location " + row["location_id"] + " is not among the rooms known.");
				}
				InternalVisitLocation location = new InternalVisitLocation();
				location.Id = Convert.ToInt32(row["location_id"]);
				location.Room = room;
				Add(location);
			}
		}
	}

	/// <summary>A place outside the school where visits happen.</summary>
	public class ExternalVisitLocation : VisitLocation
	{
		private string description = string.Empty;

		public override string Description
		{
			get { return description; }
			set { description = value; }
		}
	}

	public class ExternalVisitLocations : VisitLocations
	{
		/// <summary>Adds a location for each row (location_id, description).</summary>
		public override void Populate(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				ExternalVisitLocation location = new ExternalVisitLocation();
				location.Id = Convert.ToInt32(row["location_id"]);
				// A DBNull description converts to an empty string rather than null.
				location.Description = Convert.ToString(row["description"]);
				Add(location);
			}
		}
	}

	/// <summary>A visit as the visit lists show it.</summary>
	/// <remarks>Bound from visit_id, visit_date, visit_type_id, location_id and description.</remarks>
	public class VisitSummary : AdmissionsEntity, IIDCodeDescriptionEntity
	{
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.INVALID);
		private DateAttribute visitDate = new DateAttribute(InformationDomainEnum.INVALID);
		/// <summary>
		/// The visit type's values come from VisitTypes.Instance, reached through getVisitTypes
		/// when the reference is used.
		/// </summary>
		private EntityAttribute visitType = new EntityAttribute(InformationDomainEnum.INVALID, new AbstractCollectionReference(getVisitTypes));
		private EntityAttribute location = new EntityAttribute(InformationDomainEnum.INVALID);
		private StringAttribute description = new StringAttribute(InformationDomainEnum.INVALID);

		private static AbstractCollection getVisitTypes()
		{
			return VisitTypes.Instance;
		}

		public VisitSummary(DataRow row, VisitLocations locations)
		{
			// The delegate captures the locations given here and is set before Populate binds
			// location_id.
			location.ValidValuesDelegate = delegate { return locations; };
			Populate(row);
		}

		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "visit_id", id);
			SqlBinding.BindAttribute(dataRow, "visit_date", visitDate);
			SqlBinding.BindAttribute(dataRow, "visit_type_id", visitType);
			SqlBinding.BindAttribute(dataRow, "location_id", location);
			SqlBinding.BindAttribute(dataRow, "description", description);
			// Marking the summary persisted and then clearing change flags leaves a freshly read
			// row reporting no changes.
			SetPersisted();
			ClearChangeFlags();
		}

		public IntegerAttribute IdAttribute { get { return id; } }
		public DateAttribute VisitDateAttribute { get { return visitDate; } }
		public EntityAttribute VisitTypeAttribute { get { return visitType; } }
		public EntityAttribute LocationAttribute { get { return location; } }
		public StringAttribute DescriptionAttribute { get { return description; } }

		public int Id
		{
			get { return id.Value; }
		}

		public int ID
		{
			get { return id.Value; }
		}

		public string Code
		{
			// The code is the id in its database XML form.
			get { return id.ToDatabaseXMLParameter(); }
		}

		public string Description
		{
			get { return description.Value; }
			set { description.Value = value; }
		}
	}

	public class VisitSummarys : AdmissionsEntityCollection
	{
		private readonly VisitLocations locations;

		public VisitSummarys(VisitLocations locations)
		{
			this.locations = locations;
		}

		/// <summary>Adds a visit for each row.</summary>
		public void Populate(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				// Rows are added straight to the list, and every summary shares this collection's
				// location list.
				List.Add(new VisitSummary(row, locations));
			}
		}

		public int Add(VisitSummary visit)
		{
			return List.Add(visit);
		}

		public VisitSummary this[int index]
		{
			get { return (VisitSummary)List[index]; }
		}
	}

	/// <summary>
	/// A visit: when and where it happens, its kind, and who comes (the applicants and the others
	/// who come with them).
	/// </summary>
	/// <remarks>
	/// Loaded from the visit row (visit_id, visit_date, start_time, visit_type_id, location_id,
	/// description, notes) and, for a visit to the school, the applicant visitors and the other
	/// visitors.
	/// </remarks>
	public abstract class AbstractVisit : AdmissionsEntity
	{
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.INVALID);
		private DateAttribute visitDate = new DateAttribute(InformationDomainEnum.INVALID);
		private TimeAttribute startTime = new TimeAttribute(InformationDomainEnum.INVALID);
		private EntityAttribute visitType = new EntityAttribute(InformationDomainEnum.INVALID);
		private EntityAttribute location = new EntityAttribute(InformationDomainEnum.INVALID);
		/// <summary>
		/// The description and notes attributes are built with the bounds 0 to 100 and 0 to 4000.
		/// </summary>
		private StringAttribute description = new StringAttribute(0, 100, InformationDomainEnum.INVALID);
		private StringAttribute notes = new StringAttribute(0, 4000, InformationDomainEnum.INVALID);

		protected AbstractVisit(VisitLocations locations)
		{
			// The delegates capture VisitTypes.Instance and the given locations, so a visit's
			// valid values for type and location come from these two sources.
			visitType.ValidValuesDelegate = delegate { return VisitTypes.Instance; };
			location.ValidValuesDelegate = delegate { return locations; };
			// Date and type are the two attributes marked required; their Description text is what
			// names them.
			visitDate.Required = true;
			visitDate.Description = "Visit date";
			visitType.Required = true;
			visitType.Description = "Visit type";
		}

		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "visit_id", id);
			SqlBinding.BindAttribute(dataRow, "visit_date", visitDate);
			SqlBinding.BindAttribute(dataRow, "start_time", startTime);
			SqlBinding.BindAttribute(dataRow, "visit_type_id", visitType);
			SqlBinding.BindAttribute(dataRow, "location_id", location);
			SqlBinding.BindAttribute(dataRow, "description", description);
			SqlBinding.BindAttribute(dataRow, "notes", notes);
			// Change flags are not cleared here; the visit constructors clear them once every
			// table has been loaded.
			SetPersisted();
		}

		public IntegerAttribute IdAttribute { get { return id; } }
		public DateAttribute VisitDateAttribute { get { return visitDate; } }
		public TimeAttribute StartTimeAttribute { get { return startTime; } }
		public EntityAttribute VisitTypeAttribute { get { return visitType; } }
		public EntityAttribute LocationAttribute { get { return location; } }
		public StringAttribute DescriptionAttribute { get { return description; } }
		public StringAttribute NotesAttribute { get { return notes; } }

		public int Id
		{
			get { return id.Value; }
		}

		/// <summary>Writes &lt;tag visit attributes&gt; holding what the kind of visit adds.</summary>
		public override void GenerateXml(XmlTextWriter xmlWriter, string elementTag)
		{
			xmlWriter.WriteStartElement(elementTag);
			writeAttribute(xmlWriter, "visit_id", id);
			writeAttribute(xmlWriter, "visit_date", visitDate);
			writeAttribute(xmlWriter, "start_time", startTime);
			writeAttribute(xmlWriter, "visit_type_id", visitType);
			writeAttribute(xmlWriter, "location_id", location);
			writeAttribute(xmlWriter, "description", description);
			writeAttribute(xmlWriter, "notes", notes);
			// State is written as its integer value.
			xmlWriter.WriteAttributeString("State", ((int)State).ToString(CultureInfo.InvariantCulture));
			// Child elements go inside the visit element, before it is closed.
			GenerateChildXml(xmlWriter);
			xmlWriter.WriteEndElement();
		}

		protected virtual void GenerateChildXml(XmlTextWriter xmlWriter)
		{
		}
	}

	/// <summary>A visit to the school by applicants and the people with them.</summary>
	public class InternalVisit : AbstractVisit
	{
		/// <summary>
		/// Positions of the tables in the DataSet the constructor reads.
		/// </summary>
		private const int TABLE_VISIT = 0;
		private const int TABLE_APPLICANT_VISITORS = 1;
		private const int TABLE_OTHER_VISITORS = 2;
		private const int TABLE_DOCUMENTS = 3;

		private ApplicantVisitors applicantVisitors;
		/// <summary>
		/// No owner summary is given to the other visitors of a visit.
		/// </summary>
		private OtherVisitors otherVisitors = new OtherVisitors(null);
		private Documents documents = new Documents();

		public InternalVisit(DataSet data, VisitLocations locations, ApplicationStatusCollection applicationStatuses)
			: base(locations)
		{
			// The visit table at position 0 is always read, so the DataSet must hold at least one
			// table; with no rows the visit is marked new.
			applicantVisitors = new ApplicantVisitors(applicationStatuses);
			if (data.Tables[TABLE_VISIT].Rows.Count > 0)
			{
				Populate(data.Tables[TABLE_VISIT].Rows[0]);
			}
			else
			{
				SetNew();
			}
			// Later tables are read only when present; a missing one leaves its collection empty.
			if (data.Tables.Count > TABLE_APPLICANT_VISITORS)
			{
				applicantVisitors.Populate(data.Tables[TABLE_APPLICANT_VISITORS]);
			}
			if (data.Tables.Count > TABLE_OTHER_VISITORS)
			{
				otherVisitors.Populate(data.Tables[TABLE_OTHER_VISITORS]);
			}
			if (data.Tables.Count > TABLE_DOCUMENTS)
			{
				// The document list is replaced only when its table is there.
				documents = new Documents(data.Tables[TABLE_DOCUMENTS]);
			}
			// Clearing last makes the loading itself count as unchanged, for the visit and for
			// each child collection.
			ClearChangeFlags();
		}

		public ApplicantVisitors ApplicantVisitors
		{
			get { return applicantVisitors; }
		}

		public OtherVisitors OtherVisitors
		{
			get { return otherVisitors; }
		}

		public Documents Documents
		{
			get { return documents; }
		}

		/// <summary>
		/// The visit counts as changed when its own attributes or any of its three child
		/// collections have changed.
		/// </summary>
		public override bool Changed()
		{
			return base.Changed() || applicantVisitors.Changed() || otherVisitors.Changed() || documents.Changed();
		}

		public override void ClearChangeFlags()
		{
			base.ClearChangeFlags();
			applicantVisitors.ClearChangeFlags();
			otherVisitors.ClearChangeFlags();
			documents.ClearChangeFlags();
		}

		/// <summary>
		/// Applicant visitors are written first, then the other visitors.
		/// </summary>
		protected override void GenerateChildXml(XmlTextWriter xmlWriter)
		{
			applicantVisitors.GenerateXml(xmlWriter);
			otherVisitors.GenerateXml(xmlWriter);
		}
	}

	/// <summary>A visit made by the school to a place outside it.</summary>
	public class ExternalVisit : AbstractVisit
	{
		public ExternalVisit(DataSet data, VisitLocations locations)
			: base(locations)
		{
			// Unlike InternalVisit, a DataSet with no tables or no rows is accepted here and gives
			// a new visit.
			if (data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0)
			{
				Populate(data.Tables[0].Rows[0]);
			}
			else
			{
				SetNew();
			}
			ClearChangeFlags();
		}
	}

	/// <summary>An applicant who comes on a visit.</summary>
	/// <remarks>Bound from application_id, person_id, surname, forename, application_status_id and attended.</remarks>
	public class ApplicantVisitor : AdmissionsEntity
	{
		private readonly ApplicationStatusCollection applicationStatuses;
		private BoolAttribute attended = new BoolAttribute(InformationDomainEnum.INVALID, false);
		private Application person;

		public ApplicantVisitor(ApplicationStatusCollection applicationStatuses)
		{
			this.applicationStatuses = applicationStatuses;
		}

		public override void Populate(DataRow dataRow)
		{
			// Each Populate builds a new Application and sets its status delegate before the
			// application reads the row, so the statuses are in place when it does.
			person = new Application();
			person.StatusAttribute.ValidValuesDelegate = delegate { return applicationStatuses; };
			person.Populate(dataRow);
			// A missing or null attended value gives false.
			SqlBinding.BindAttribute(dataRow, "attended", attended, false);
			SetPersisted();
			ClearChangeFlags();
		}

		public BoolAttribute AttendedAttribute { get { return attended; } }

		/// <summary>The applicant's application.</summary>
		public Application Person
		{
			get { return person; }
			set { person = value; }
		}

		/// <summary>&lt;ApplicantVisitor person_id application_id attended State/&gt;.</summary>
		public override void GenerateXml(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("ApplicantVisitor");
			if (person != null)
			{
				// The person and application ids are written only when an application is set;
				// attended and State are always written.
				xmlWriter.WriteAttributeString("person_id", person.PersonID.ToString(CultureInfo.InvariantCulture));
				xmlWriter.WriteAttributeString("application_id", person.ID.ToString(CultureInfo.InvariantCulture));
			}
			xmlWriter.WriteAttributeString("attended", attended.ToDatabaseXMLParameter());
			xmlWriter.WriteAttributeString("State", ((int)State).ToString(CultureInfo.InvariantCulture));
			xmlWriter.WriteEndElement();
		}
	}

	public class ApplicantVisitors : AdmissionsEntityCollection
	{
		private readonly ApplicationStatusCollection applicationStatuses;

		public ApplicantVisitors(ApplicationStatusCollection applicationStatuses)
		{
			this.applicationStatuses = applicationStatuses;
		}

		public void Populate(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				// Every visitor gets this collection's application statuses.
				ApplicantVisitor visitor = new ApplicantVisitor(applicationStatuses);
				visitor.Populate(row);
				List.Add(visitor);
			}
		}

		public int Add(ApplicantVisitor visitor)
		{
			return List.Add(visitor);
		}

		public void Remove(ApplicantVisitor visitor)
		{
			List.Remove(visitor);
		}

		public ApplicantVisitor this[int index]
		{
			get { return (ApplicantVisitor)List[index]; }
		}
	}

	/// <summary>Someone who comes on a visit with applicants (a parent or an enquirer).</summary>
	/// <remarks>Bound from person_id, surname and forename.</remarks>
	public class OtherVisitor : AdmissionsEntity
	{
		private PersonSummary person;

		public override void Populate(DataRow dataRow)
		{
			// The person is rebuilt from the row; unlike ApplicantVisitor, change flags are left
			// to the owning visit to clear.
			person = new PersonSummary(dataRow);
			SetPersisted();
		}

		public PersonSummary Person
		{
			get { return person; }
			set { person = value; }
		}

		/// <summary>&lt;OtherVisitor person_id State/&gt;.</summary>
		public override void GenerateXml(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("OtherVisitor");
			if (person != null)
			{
				// person_id is written only when a person is set; State is always written.
				xmlWriter.WriteAttributeString("person_id", person.PersonID.ToString(CultureInfo.InvariantCulture));
			}
			xmlWriter.WriteAttributeString("State", ((int)State).ToString(CultureInfo.InvariantCulture));
			xmlWriter.WriteEndElement();
		}
	}

	public class OtherVisitors : AdmissionsEntityCollection
	{
		private readonly VisitSummary owner;

		/// <summary>The other visitors of a visit (null for a visit not yet listed).</summary>
		public OtherVisitors(VisitSummary owner)
		{
			// The owner is kept only to be read back through Owner.
			this.owner = owner;
		}

		public VisitSummary Owner
		{
			get { return owner; }
		}

		public void Populate(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				OtherVisitor visitor = new OtherVisitor();
				visitor.Populate(row);
				List.Add(visitor);
			}
		}

		public int Add(OtherVisitor visitor)
		{
			return List.Add(visitor);
		}

		public OtherVisitor this[int index]
		{
			get { return (OtherVisitor)List[index]; }
		}
	}

	/// <summary>Prospective pupils found for a visit.</summary>
	public class ProspectivePupilSummaryCollection : PersonSummaryCollection
	{
		/// <summary>
		/// The table is passed unchanged to the base collection, which builds the summaries from
		/// it.
		/// </summary>
		public ProspectivePupilSummaryCollection(DataTable table) : base(table)
		{
		}
	}
}
