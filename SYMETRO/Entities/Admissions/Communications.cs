/*
 * Models a logged communication, the people and entities around it, the summaries that list
 * communications as conversation trees, and the small lookup lists they use. A Communication is
 * either built new, with an ID from IDFactory, today's date, the current time and an empty
 * communicatee, or built from a row plus four tables. A loaded Communication is then marked
 * persisted with its change flags cleared, so only later edits count as changes. Its Changed,
 * ClearChangeFlags and UndoChanges also cover the about people, the linked entities and the
 * documents, and GenerateXml writes the communication and its people and linked entities as one
 * element. Summaries become a tree through PopulateChildren, which searches one table recursively
 * for rows whose parent_id matches; directions, priorities and log types are fixed lists whose
 * display order equals their ID.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Xml;

namespace SYMETRO.Entities.Admissions
{
	/// <summary>
	/// A communication of the communications log: who it was with (the communicatee), who
	/// recorded it (the communicator), who it was about, what it is linked to (an enquiry, an
	/// application, a bill payer...), its type, direction, priority and context, its notes and
	/// documents, and the follow-up it asks for.
	/// </summary>
	/// <remarks>
	/// The communication row has the columns communication_id, parent_id, communication_date,
	/// communication_time, type_id, direction_id, priority_id, context_id, intouch_type_id,
	/// log_type_id, notes, followup_date and the communicatee's person_id, surname, forename and
	/// role_text; the linked entities, the people it is about, the documents and the communicator
	/// come in tables of their own.
	/// </remarks>
	public class Communication : AdmissionsEntity
	{
		/// <summary>
		/// A new communication takes its ID from IDFactory in the constructor; Populate overwrites
		/// it with communication_id when the communication is loaded.
		/// </summary>
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.INVALID);
		private DateAttribute date = new DateAttribute(InformationDomainEnum.INVALID);
		private TimeAttribute time = new TimeAttribute(InformationDomainEnum.INVALID);
		private EntityAttribute type = new EntityAttribute(InformationDomainEnum.INVALID);
		private EntityAttribute direction = new EntityAttribute(InformationDomainEnum.INVALID);
		private EntityAttribute priority = new EntityAttribute(InformationDomainEnum.INVALID);
		private EntityAttribute context = new EntityAttribute(InformationDomainEnum.INVALID);
		private EntityAttribute inTouchType = new EntityAttribute(InformationDomainEnum.INVALID);
		private EntityAttribute logType = new EntityAttribute(InformationDomainEnum.INVALID);
		private StringAttribute notes = new StringAttribute(0, 4000, InformationDomainEnum.INVALID);
		private DateTimeAttribute followupDate = new DateTimeAttribute(InformationDomainEnum.INVALID);
		/// <summary>
		/// Holds a CommunicationPerson as its Value; the Communicatee property reads it back with
		/// `as`, so a value of any other type reads as null.
		/// </summary>
		private EntityAttribute communicatee = new EntityAttribute(InformationDomainEnum.INVALID);
		private EntityAttribute communicator = new EntityAttribute(InformationDomainEnum.INVALID);
		private CommunicationPeople about = new CommunicationPeople();
		private CommunicationLinkedEntities linkedEntities = new CommunicationLinkedEntities();
		private Documents documents = new Documents();
		/// <summary>
		/// Populate binds no parent_id, so this is set only through Parent; GenerateXml writes
		/// parent_id only when it is set.
		/// </summary>
		private Communication parent;

		public Communication()
		{
			// Only type and date are made required here; the descriptions give the two attributes
			// their display names.
			type.Required = true;
			type.Description = "Type";
			date.Required = true;
			date.Description = "Date";
			// The same IDFactory source that Criteria.AssignTemporaryIds uses for IDs not yet
			// saved.
			id.Value = IDFactory.GetID();
			date.Value = DateTime.Today;
			// Milliseconds are dropped: a clock reading of 14:05:09.734 gives 14:05:09.
			time.Value = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
			// Starts the communicatee as an empty person, so Communicatee is not null on a new
			// communication.
			communicatee.Value = new CommunicationPerson();
			// Comes after the defaults are set, so the communication ends in the New state.
			SetNew();
		}

		/// <summary>
		/// Chains to the parameterless constructor, so the defaults and New state are set before
		/// the lookup sources are wired.
		/// </summary>
		public Communication(AbstractCollectionReference types, AbstractCollectionReference directions, AbstractCollectionReference priorities, AbstractCollectionReference contexts, AbstractCollectionReference inTouchTypes, AbstractCollectionReference logTypes)
			: this()
		{
			SetAbstractCollectionReferences(types, directions, priorities, contexts, inTouchTypes, logTypes);
		}

		/// <summary>
		/// Chains through the lookup constructor, so a fresh ID, today's date and the current time
		/// are set first and are then overwritten by Populate.
		/// </summary>
		public Communication(DataRow communicationRow, DataTable linkedEntityTable, DataTable linkedPersonTable, DataTable documentTable, DataTable communicatorTable,
			AbstractCollectionReference types, AbstractCollectionReference directions, AbstractCollectionReference priorities, AbstractCollectionReference contexts, AbstractCollectionReference inTouchTypes, AbstractCollectionReference logTypes)
			: this(types, directions, priorities, contexts, inTouchTypes, logTypes)
		{
			// Fills the communication's own attributes, and the communicatee too when the row has
			// a person_id column.
			Populate(communicationRow);
			foreach (DataRow row in linkedEntityTable.Rows)
			{
				CommunicationLinkedEntity entity = new CommunicationLinkedEntity();
				// Each linked entity's Populate marks that entity persisted itself.
				entity.Populate(row);
				linkedEntities.Add(entity);
			}
			foreach (DataRow row in linkedPersonTable.Rows)
			{
				// The row constructor calls Populate, so each person loaded here counts as saved;
				// RemoveAbout therefore marks them deleted rather than removing them.
				about.Add(new CommunicationPerson(row));
			}
			// Replaces the empty Documents from the field initializer with one built from the
			// table.
			documents = new Documents(documentTable);
			// Only the first row of the communicator table is used; with no rows the communicator
			// stays unset.
			if (communicatorTable.Rows.Count > 0)
			{
				communicator.Value = new CommunicationPerson(communicatorTable.Rows[0]);
			}
			// Must follow all the loading above: clearing the flags last makes the whole loaded
			// graph, including about, linkedEntities and documents, report unchanged until it is
			// edited.
			SetPersisted();
			ClearChangeFlags();
		}

		/// <summary>Gives the lookup attributes the collections their values come from.</summary>
		public void SetAbstractCollectionReferences(AbstractCollectionReference types, AbstractCollectionReference directions, AbstractCollectionReference priorities, AbstractCollectionReference contexts, AbstractCollectionReference inTouchTypes, AbstractCollectionReference logTypes)
		{
			// Each lookup attribute takes its valid values from the matching delegate; type,
			// direction, priority, context, in-touch type and log type are wired in that order.
			type.ValidValuesDelegate = types;
			direction.ValidValuesDelegate = directions;
			priority.ValidValuesDelegate = priorities;
			context.ValidValuesDelegate = contexts;
			inTouchType.ValidValuesDelegate = inTouchTypes;
			logType.ValidValuesDelegate = logTypes;
		}

		/// <summary>
		/// Unlike the other Populate methods in this file, this one neither calls SetPersisted nor
		/// clears flags; the loading constructor does both after the related tables are read.
		/// </summary>
		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "communication_id", id);
			SqlBinding.BindAttribute(dataRow, "communication_date", date);
			SqlBinding.BindAttribute(dataRow, "communication_time", time);
			SqlBinding.BindAttribute(dataRow, "type_id", type);
			SqlBinding.BindAttribute(dataRow, "direction_id", direction);
			SqlBinding.BindAttribute(dataRow, "priority_id", priority);
			SqlBinding.BindAttribute(dataRow, "context_id", context);
			SqlBinding.BindAttribute(dataRow, "intouch_type_id", inTouchType);
			SqlBinding.BindAttribute(dataRow, "log_type_id", logType);
			SqlBinding.BindAttribute(dataRow, "notes", notes);
			SqlBinding.BindAttribute(dataRow, "followup_date", followupDate);
			// The communication row also carries the communicatee's person_id, surname, forename
			// and role_text, so the person is bound from that same row.
			if (dataRow.Table.Columns.Contains("person_id"))
			{
				communicatee.Value = new CommunicationPerson(dataRow);
			}
		}

		public IntegerAttribute IDAttribute { get { return id; } }
		public DateAttribute DateAttribute { get { return date; } }
		public TimeAttribute TimeAttribute { get { return time; } }
		public EntityAttribute TypeAttribute { get { return type; } }
		public EntityAttribute DirectionAttribute { get { return direction; } }
		public EntityAttribute PriorityAttribute { get { return priority; } }
		public EntityAttribute ContextAttribute { get { return context; } }
		public EntityAttribute InTouchTypeAttribute { get { return inTouchType; } }
		public EntityAttribute LogTypeAttribute { get { return logType; } }
		public StringAttribute NotesAttribute { get { return notes; } }
		public DateTimeAttribute FollowupDateAttribute { get { return followupDate; } }
		public EntityAttribute CommunicateeAttribute { get { return communicatee; } }
		public EntityAttribute CommunicatorAttribute { get { return communicator; } }

		public int ID
		{
			get { return id.Value; }
			set { id.Value = value; }
		}

		public DateTime Date
		{
			get { return date.Value; }
			set { date.Value = value; }
		}

		public TimeSpan Time
		{
			get { return time.Value; }
			set { time.Value = value; }
		}

		public string Notes
		{
			get { return notes.Value; }
			set { notes.Value = value; }
		}

		public DateTime FollowupDate
		{
			get { return followupDate.Value; }
			set { followupDate.Value = value; }
		}

		public CommunicationPerson Communicatee
		{
			// Returns null when the attribute holds nothing or holds an object other than a
			// CommunicationPerson.
			get { return communicatee.Value as CommunicationPerson; }
			set { communicatee.Value = value; }
		}

		public CommunicationPerson Communicator
		{
			get { return communicator.Value as CommunicationPerson; }
			set { communicator.Value = value; }
		}

		/// <summary>The communication this one follows up, when it was created as a follow-up.</summary>
		public Communication Parent
		{
			get { return parent; }
			set { parent = value; }
		}

		/// <summary>The people the communication is about.</summary>
		public CommunicationPeople About
		{
			get { return about; }
		}

		public CommunicationLinkedEntities LinkedEntities
		{
			get { return linkedEntities; }
		}

		public Documents Documents
		{
			get { return documents; }
		}

		/// <summary>Takes a person off the people the communication is about; a saved one is kept, marked deleted.</summary>
		public void RemoveAbout(CommunicationPerson person)
		{
			// A person who was never saved is dropped from the list outright. A saved person stays
			// in the list marked deleted, and CommunicationPeople.Contains then passes over them.
			if (person.State == enumEntityState.New)
			{
				about.Remove(person);
			}
			else
			{
				person.SetDeleted();
			}
		}

		/// <summary>A copy whose lists are its own (their members are shared).</summary>
		public override object Clone()
		{
			// The new lists keep the copy's additions and removals from reaching the original;
			// each person and linked entity is cloned into them.
			Communication copy = (Communication)base.Clone();
			copy.about = new CommunicationPeople();
			foreach (CommunicationPerson person in about)
			{
				copy.about.Add((CommunicationPerson)person.Clone());
			}
			copy.linkedEntities = new CommunicationLinkedEntities();
			foreach (CommunicationLinkedEntity entity in linkedEntities)
			{
				copy.linkedEntities.Add((CommunicationLinkedEntity)entity.Clone());
			}
			// The copy starts with an empty Documents list, not copies of the original's
			// documents.
			copy.documents = new Documents();
			return copy;
		}

		public override bool Changed()
		{
			// True when the communication's own attributes or any of its three lists changed;
			// documents is checked for null before use.
			return base.Changed() || about.Changed() || linkedEntities.Changed() || (documents != null && documents.Changed());
		}

		public override void ClearChangeFlags()
		{
			base.ClearChangeFlags();
			about.ClearChangeFlags();
			linkedEntities.ClearChangeFlags();
			if (documents != null)
			{
				documents.ClearChangeFlags();
			}
		}

		/// <summary>
		/// Undoes the communication's own attributes, then each list in turn.
		/// </summary>
		public override void UndoChanges()
		{
			base.UndoChanges();
			about.UndoChanges();
			linkedEntities.UndoChanges();
			if (documents != null)
			{
				documents.UndoChanges();
			}
		}

		/// <summary>
		/// Writes &lt;Communication ...&gt; (with the parent's ID for a follow-up) holding the
		/// communicatee, the communicator, the &lt;About&gt; people and the &lt;LinkedEntities&gt;.
		/// </summary>
		public override void GenerateXml(XmlTextWriter xmlWriter)
		{
			// All attributes, State included, are written before any child element, because an
			// XmlWriter cannot add attributes once element content has begun.
			xmlWriter.WriteStartElement("Communication");
			writeAttribute(xmlWriter, "communication_id", id);
			if (parent != null)
			{
				// Uses the invariant culture, so an ID such as -5 is written as "-5" whatever the
				// current culture.
				xmlWriter.WriteAttributeString("parent_id", parent.ID.ToString(CultureInfo.InvariantCulture));
			}
			writeAttribute(xmlWriter, "communication_date", date);
			writeAttribute(xmlWriter, "communication_time", time);
			writeAttribute(xmlWriter, "type_id", type);
			writeAttribute(xmlWriter, "direction_id", direction);
			writeAttribute(xmlWriter, "priority_id", priority);
			writeAttribute(xmlWriter, "context_id", context);
			writeAttribute(xmlWriter, "intouch_type_id", inTouchType);
			writeAttribute(xmlWriter, "log_type_id", logType);
			writeAttribute(xmlWriter, "notes", notes);
			writeAttribute(xmlWriter, "followup_date", followupDate);
			// State is written as the integer of its enum value.
			xmlWriter.WriteAttributeString("State", ((int)State).ToString(CultureInfo.InvariantCulture));
			if (Communicatee != null)
			{
				Communicatee.GenerateXml(xmlWriter, "Communicatee");
			}
			if (Communicator != null)
			{
				Communicator.GenerateXml(xmlWriter, "Communicator");
			}
			// The About and LinkedEntities elements are always written, empty when their lists are
			// empty.
			xmlWriter.WriteStartElement("About");
			foreach (CommunicationPerson person in about)
			{
				person.GenerateXml(xmlWriter, "Person");
			}
			xmlWriter.WriteEndElement();
			xmlWriter.WriteStartElement("LinkedEntities");
			foreach (CommunicationLinkedEntity entity in linkedEntities)
			{
				entity.GenerateXml(xmlWriter, "LinkedEntity");
			}
			xmlWriter.WriteEndElement();
			// Closes the Communication element opened at the start.
			xmlWriter.WriteEndElement();
		}
	}

	/// <summary>A person a communication is with, by or about.</summary>
	/// <remarks>Bound from person_id, surname, forename and role_text.</remarks>
	public class CommunicationPerson : AdmissionsEntity, IIDCodeDescriptionEntity
	{
		private IntegerAttribute personID = new IntegerAttribute(InformationDomainEnum.INVALID);
		private StringAttribute surname = new StringAttribute(InformationDomainEnum.INVALID);
		private StringAttribute forename = new StringAttribute(InformationDomainEnum.INVALID);
		private StringAttribute roleText = new StringAttribute(InformationDomainEnum.INVALID);

		public CommunicationPerson()
		{
		}

		/// <summary>
		/// Fills the attributes directly rather than from a row; the PersonSummary constructor goes
		/// through here.
		/// </summary>
		public CommunicationPerson(string surname, string forename, int personID, string roleText)
		{
			this.surname.Value = surname;
			this.forename.Value = forename;
			this.personID.Value = personID;
			this.roleText.Value = roleText;
		}

		public CommunicationPerson(PersonSummary person)
			: this(person.Surname, person.Forename, person.PersonID, person.RoleText)
		{
		}

		public CommunicationPerson(DataRow row)
		{
			Populate(row);
		}

		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "person_id", personID);
			SqlBinding.BindAttribute(dataRow, "surname", surname);
			SqlBinding.BindAttribute(dataRow, "forename", forename);
			SqlBinding.BindAttribute(dataRow, "role_text", roleText);
			// A person read from a row counts as saved with no changes pending.
			SetPersisted();
			ClearChangeFlags();
		}

		public IntegerAttribute PersonIDAttribute { get { return personID; } }
		public StringAttribute SurnameAttribute { get { return surname; } }
		public StringAttribute ForenameAttribute { get { return forename; } }
		public StringAttribute RoleTextAttribute { get { return roleText; } }

		public int PersonID
		{
			get { return personID.Value; }
		}

		/// <summary>
		/// ID and PersonID both return the person ID, so IIDCodeDescriptionEntity users identify
		/// the person by it.
		/// </summary>
		public int ID
		{
			get { return personID.Value; }
		}

		public string Code
		{
			// The person ID in the form ToDatabaseXMLParameter gives it.
			get { return personID.ToDatabaseXMLParameter(); }
		}

		/// <summary>"Forename Surname".</summary>
		public string Description
		{
			// Null parts become empty, and Trim removes the joining space: forename "Ann" with a
			// null surname gives "Ann", and two nulls give "". The setter ignores its value.
			get { return ((forename.Value ?? string.Empty) + " " + (surname.Value ?? string.Empty)).Trim(); }
			set { }
		}

		public string Surname
		{
			get { return surname.Value; }
		}

		public string Forename
		{
			get { return forename.Value; }
		}

		public string RoleText
		{
			get { return roleText.Value; }
		}

		public override string ToString()
		{
			return Description;
		}
	}

	/// <summary>The people a communication is about; each person once.</summary>
	public class CommunicationPeople : AdmissionsEntityCollection
	{
		/// <summary>
		/// Adds without checking for a duplicate; Contains(personID) lets a caller check first.
		/// </summary>
		public int Add(CommunicationPerson person)
		{
			return List.Add(person);
		}

		public void Remove(CommunicationPerson person)
		{
			List.Remove(person);
		}

		/// <summary>Whether a person of this ID is among them (and not removed).</summary>
		public bool Contains(int personID)
		{
			// Scans every person and passes over those marked Deleted, so a person removed by
			// RemoveAbout can be added again.
			foreach (CommunicationPerson person in InnerList)
			{
				if (person.PersonID == personID && person.State != enumEntityState.Deleted)
				{
					return true;
				}
			}
			return false;
		}

		public CommunicationPerson this[int index]
		{
			get { return (CommunicationPerson)List[index]; }
		}
	}

	/// <summary>The people a communicatee search found.</summary>
	public class People : AdmissionsEntityCollection
	{
		/// <summary>
		/// Each row becomes a CommunicationPerson through the row constructor, so every person
		/// found counts as saved.
		/// </summary>
		public People(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				List.Add(new CommunicationPerson(row));
			}
		}

		public CommunicationPerson this[int index]
		{
			get { return (CommunicationPerson)List[index]; }
		}
	}

	/// <summary>Something a communication is linked to, such as an enquiry, an application or a bill payer.</summary>
	/// <remarks>Bound from linked_entity_id, entity_code, entity_description and summary.</remarks>
	public class CommunicationLinkedEntity : AdmissionsEntity
	{
		private IntegerAttribute linkedEntityID = new IntegerAttribute(InformationDomainEnum.INVALID);
		private StringAttribute entityCode = new StringAttribute(InformationDomainEnum.INVALID);
		private StringAttribute entityDescription = new StringAttribute(InformationDomainEnum.INVALID);
		private StringAttribute summary = new StringAttribute(InformationDomainEnum.INVALID);

		/// <summary>
		/// Binds the four columns, then marks the entity saved with no changes pending.
		/// </summary>
		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "linked_entity_id", linkedEntityID);
			SqlBinding.BindAttribute(dataRow, "entity_code", entityCode);
			SqlBinding.BindAttribute(dataRow, "entity_description", entityDescription);
			SqlBinding.BindAttribute(dataRow, "summary", summary);
			SetPersisted();
			ClearChangeFlags();
		}

		public IntegerAttribute LinkedEntityIDAttribute { get { return linkedEntityID; } }
		public StringAttribute EntityCodeAttribute { get { return entityCode; } }
		public StringAttribute EntityDescriptionAttribute { get { return entityDescription; } }
		public StringAttribute SummaryAttribute { get { return summary; } }

		public int LinkedEntityID
		{
			get { return linkedEntityID.Value; }
			set { linkedEntityID.Value = value; }
		}

		public string EntityCode
		{
			get { return entityCode.Value; }
			set { entityCode.Value = value; }
		}

		public string EntityDescription
		{
			get { return entityDescription.Value; }
			set { entityDescription.Value = value; }
		}

		public string Summary
		{
			get { return summary.Value; }
			set { summary.Value = value; }
		}
	}

	/// <summary>
	/// A typed list of linked entities; it has Add and an indexer, but no Remove of its own.
	/// </summary>
	public class CommunicationLinkedEntities : AdmissionsEntityCollection
	{
		public int Add(CommunicationLinkedEntity entity)
		{
			return List.Add(entity);
		}

		public CommunicationLinkedEntity this[int index]
		{
			get { return (CommunicationLinkedEntity)List[index]; }
		}
	}

	/// <summary>
	/// A communication as the logs list it, and, in a conversation, the communications that
	/// follow it up.
	/// </summary>
	/// <remarks>
	/// Bound from communication_id, parent_id, communication_date, type, direction, communicatee,
	/// notes, followup_date and is_top_most.
	/// </remarks>
	public class CommunicationSummary : AdmissionsEntity, IIDCodeDescriptionEntity
	{
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.INVALID);
		private IntegerAttribute parentID = new IntegerAttribute(InformationDomainEnum.INVALID);
		private DateAttribute date = new DateAttribute(InformationDomainEnum.INVALID);
		/// <summary>
		/// Type, direction and communicatee are held as display text here, not as lookup entities
		/// as in Communication.
		/// </summary>
		private StringAttribute type = new StringAttribute(InformationDomainEnum.INVALID);
		private StringAttribute direction = new StringAttribute(InformationDomainEnum.INVALID);
		private StringAttribute communicatee = new StringAttribute(InformationDomainEnum.INVALID);
		private StringAttribute notes = new StringAttribute(InformationDomainEnum.INVALID);
		private DateTimeAttribute followupDate = new DateTimeAttribute(InformationDomainEnum.INVALID);
		/// <summary>
		/// Stays empty until PopulateChildren replaces it.
		/// </summary>
		private CommunicationSummaries children = new CommunicationSummaries();

		public CommunicationSummary(DataRow row)
		{
			Populate(row);
		}

		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "communication_id", id);
			SqlBinding.BindAttribute(dataRow, "parent_id", parentID);
			SqlBinding.BindAttribute(dataRow, "communication_date", date);
			SqlBinding.BindAttribute(dataRow, "type", type);
			SqlBinding.BindAttribute(dataRow, "direction", direction);
			SqlBinding.BindAttribute(dataRow, "communicatee", communicatee);
			SqlBinding.BindAttribute(dataRow, "notes", notes);
			SqlBinding.BindAttribute(dataRow, "followup_date", followupDate);
			SetPersisted();
			ClearChangeFlags();
		}

		public IntegerAttribute IDAttribute { get { return id; } }
		public IntegerAttribute ParentIDAttribute { get { return parentID; } }
		public DateAttribute DateAttribute { get { return date; } }
		public StringAttribute TypeAttribute { get { return type; } }
		public StringAttribute DirectionAttribute { get { return direction; } }
		public StringAttribute CommunicateeAttribute { get { return communicatee; } }
		public StringAttribute NotesAttribute { get { return notes; } }
		public DateTimeAttribute FollowupDateAttribute { get { return followupDate; } }

		public int ID
		{
			get { return id.Value; }
		}

		public string Code
		{
			get { return id.ToDatabaseXMLParameter(); }
		}

		public string Description
		{
			// Description is the notes text, and its setter writes the notes.
			get { return notes.Value; }
			set { notes.Value = value; }
		}

		/// <summary>The communications that follow this one up, once PopulateChildren has run.</summary>
		public CommunicationSummaries Children
		{
			get { return children; }
		}

		/// <summary>Builds the follow-ups of this communication, and theirs, from the rows of the conversation.</summary>
		public void PopulateChildren(DataTable tree)
		{
			// The list is replaced on each call, so calling again does not duplicate children.
			// Each row whose parent_id equals this ID becomes a child, which then searches the
			// whole table for its own children. With rows 1 (no parent), 2 (parent 1) and 3
			// (parent 2), calling this on 1 finds 2, and 2 finds 3.
			children = new CommunicationSummaries();
			foreach (DataRow row in tree.Rows)
			{
				// Rows are skipped when the table has no parent_id column or when parent_id is
				// DBNull, so root rows never become children.
				if (row.Table.Columns.Contains("parent_id") && !(row["parent_id"] is DBNull) && Convert.ToInt32(row["parent_id"]) == ID)
				{
					CommunicationSummary child = new CommunicationSummary(row);
					children.Add(child);
					child.PopulateChildren(tree);
				}
			}
		}

		/// <summary>&lt;row communication_id="..."/&gt;, as the lists of communications to delete take it.</summary>
		public XmlNode GenerateXml(XmlDocument xmlDocument)
		{
			// CreateElement makes a node that is not yet attached; the caller adds it to the
			// document.
			XmlElement row = xmlDocument.CreateElement("row");
			row.SetAttribute("communication_id", ID.ToString(CultureInfo.InvariantCulture));
			return row;
		}
	}

	public class CommunicationSummaries : AdmissionsEntityCollection
	{
		public CommunicationSummaries()
		{
		}

		public CommunicationSummaries(DataTable table)
		{
			// Rows are appended to the list, which starts empty here.
			Populate(table);
		}

		/// <summary>Adds a summary for each row.</summary>
		public void Populate(DataTable table)
		{
			// Appends without clearing, so populating an existing list twice repeats its
			// summaries.
			foreach (DataRow row in table.Rows)
			{
				List.Add(new CommunicationSummary(row));
			}
		}

		public int Add(CommunicationSummary summary)
		{
			return List.Add(summary);
		}

		public CommunicationSummary this[int index]
		{
			get { return (CommunicationSummary)List[index]; }
		}
	}

	/// <summary>A type of communication (letter, telephone call, meeting...).</summary>
	public class CommunicationType : AdmissionsDataLookup
	{
		public CommunicationType()
		{
		}

		public CommunicationType(DataRow row) : base(row)
		{
		}
	}

	public class CommunicationTypes : AdmissionsDataLookups
	{
		public CommunicationTypes()
		{
		}

		public CommunicationTypes(DataTable table) : base(table)
		{
		}

		/// <summary>
		/// Makes each row of the table a CommunicationType.
		/// </summary>
		protected override ExtendedDataLookup CreateItem(DataRow row)
		{
			return new CommunicationType(row);
		}
	}

	/// <summary>A fixed list of lookup values built in code.</summary>
	public class FixedCommunicationLookups : AdmissionsDataLookups
	{
		protected AdmissionsDataLookup AddFixed(int id, string code, string description)
		{
			// The ID is also the display order, so the values sort in the order of their IDs:
			// Incoming (1) before Outgoing (2). Every fixed value is active.
			AdmissionsDataLookup value = new AdmissionsDataLookup();
			value.ID = id;
			value.Code = code;
			value.Description = description;
			value.Active = true;
			value.DisplayOrder = id;
			Add(value);
			return value;
		}
	}

	/// <summary>Whether a communication came in or went out.</summary>
	public class CommunicationDirections : FixedCommunicationLookups
	{
		public CommunicationDirections()
		{
			AddFixed(1, "I", "Incoming");
			AddFixed(2, "O", "Outgoing");
		}
	}

	/// <summary>How urgent a communication is.</summary>
	public class CommunicationPriorities : FixedCommunicationLookups
	{
		/// <summary>
		/// The two values are kept so that callers can reach High or Low without searching the
		/// list.
		/// </summary>
		private readonly IIDCodeDescriptionEntity high;
		private readonly IIDCodeDescriptionEntity low;

		public CommunicationPriorities()
		{
			high = AddFixed(1, "H", "High");
			low = AddFixed(2, "L", "Low");
		}

		public IIDCodeDescriptionEntity High
		{
			get { return high; }
		}

		public IIDCodeDescriptionEntity Low
		{
			get { return low; }
		}
	}

	/// <summary>Whether a communication was logged by hand or by the system.</summary>
	public class CommunicationLogTypes : FixedCommunicationLookups
	{
		public CommunicationLogTypes()
		{
			AddFixed(1, "U", "User");
			AddFixed(2, "S", "System");
		}
	}

	/// <summary>The contexts (General, SEN, Behaviour...) a communication can be recorded in.</summary>
	public class CommunicationContextCollection : AdmissionsDataLookups
	{
		/// <summary>
		/// Built only from a table; no CreateItem override is given here.
		/// </summary>
		public CommunicationContextCollection(DataTable table) : base(table)
		{
		}
	}
}
