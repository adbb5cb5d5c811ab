using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A fee concession (bursary, scholarship, discount) as the concession browse lists it.
	/// </summary>
	public class ConcessionSummary : IIDCodeDescriptionEntity
	{
		private int feeConcessionId;
		private string code = string.Empty;
		private string description = string.Empty;
		private string concessionType = string.Empty;
		private double fundValue;
		private bool currency;
		private bool active = true;

		public ConcessionSummary()
		{
		}

		public ConcessionSummary(DataRow row)
		{
			feeConcessionId = Convert.ToInt32(row["fee_concession_id"]);
			code = Convert.ToString(row["code"]);
			description = Convert.ToString(row["description"]);
			if (row.Table.Columns.Contains("concession_type"))
			{
				concessionType = Convert.ToString(row["concession_type"]);
			}
			if (row.Table.Columns.Contains("fund_value") && !(row["fund_value"] is DBNull))
			{
				fundValue = Convert.ToDouble(row["fund_value"]);
			}
			if (row.Table.Columns.Contains("currency") && !(row["currency"] is DBNull))
			{
				currency = SqlBinding.ToBool(row["currency"]);
			}
			if (row.Table.Columns.Contains("active") && !(row["active"] is DBNull))
			{
				active = SqlBinding.ToBool(row["active"]);
			}
		}

		/// <summary>The concession's ID; -1 for a concession not saved yet.</summary>
		public int FeeConcessionId
		{
			get { return feeConcessionId; }
			set { feeConcessionId = value; }
		}

		public int ID { get { return feeConcessionId; } }
		public string Code { get { return code; } }

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		public string ConcessionType { get { return concessionType; } }

		/// <summary>An amount of money when Currency is set, else a percentage of the fees.</summary>
		public double FundValue { get { return fundValue; } }
		public bool Currency { get { return currency; } }
		public bool Active { get { return active; } }

		public override string ToString()
		{
			return description;
		}
	}

	/// <summary>Concessions found by a browse.</summary>
	public class ConcessionSummarys : AbstractCollection
	{
		/// <summary>Adds a concession for each row.</summary>
		public void Load(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Add(new ConcessionSummary(row));
			}
		}
	}

	/// <summary>
	/// The choices of active state a concession browse filters on: any, active ("T") or inactive ("F").
	/// </summary>
	public class ConcessionActiveStatuss : AbstractCollection
	{
		public ConcessionActiveStatuss()
		{
			Add(new CodeDescriptionEntity(0, Cache.WildcardAny, Cache.UserInterfaceLabel("Any")));
			Add(new CodeDescriptionEntity(1, "T", Cache.UserInterfaceLabel("Active")));
			Add(new CodeDescriptionEntity(2, "F", Cache.UserInterfaceLabel("Inactive")));
		}
	}

	/// <summary>
	/// A fee concession: its code and description, kind, value (an amount, or a percentage of the
	/// fees), whether it is in use, and its documents.
	/// </summary>
	public class Concession
	{
		private IntegerAttribute feeConcessionId = new IntegerAttribute(InformationDomainEnum.Fees);
		private StringAttribute code = new StringAttribute(1, 10, InformationDomainEnum.Fees);
		private StringAttribute description = new StringAttribute(1, 100, InformationDomainEnum.Fees);
		private EntityAttribute concessionType = new EntityAttribute(InformationDomainEnum.Fees, new AbstractCollectionReference(StudentCache.GetConcessionTypes), true);
		private DoubleAttribute fundValue = new DoubleAttribute(0, double.MaxValue, 2, InformationDomainEnum.Fees);
		private BoolAttribute currency = new BoolAttribute(InformationDomainEnum.Fees);
		private BoolAttribute active = new BoolAttribute(InformationDomainEnum.Fees);
		private Documents documents = new Documents();

		public Concession()
		{
			code.Description = "Code";
			description.Description = "Description";
			concessionType.Description = "Concession Type";
		}

		/// <summary>A concession from its load: the concession, then its documents.</summary>
		public Concession(DataSet data) : this()
		{
			Populate(data);
		}

		/// <summary>Takes the concession from the first table's row and its documents from the second table.</summary>
		public void Populate(DataSet data)
		{
			if (data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0)
			{
				DataRow row = data.Tables[0].Rows[0];
				SqlBinding.BindAttribute(row, "fee_concession_id", feeConcessionId);
				SqlBinding.BindAttribute(row, "code", code);
				SqlBinding.BindAttribute(row, "description", description);
				SqlBinding.BindAttribute(row, "concession_type_id", concessionType);
				SqlBinding.BindAttribute(row, "fund_value", fundValue);
				SqlBinding.BindAttribute(row, "currency", currency);
				SqlBinding.BindAttribute(row, "active", active);
			}
			if (data.Tables.Count > 1)
			{
				documents.Populate(data.Tables[1]);
			}
		}

		public IntegerAttribute FeeConcessionIdAttribute { get { return feeConcessionId; } }
		public StringAttribute CodeAttribute { get { return code; } }
		public StringAttribute DescriptionAttribute { get { return description; } }
		public EntityAttribute ConcessionTypeAttribute { get { return concessionType; } }
		public DoubleAttribute FundValueAttribute { get { return fundValue; } }
		public BoolAttribute CurrencyAttribute { get { return currency; } }
		public BoolAttribute ActiveAttribute { get { return active; } }

		public int ID
		{
			get { return feeConcessionId.Value; }
			set { feeConcessionId.Value = value; }
		}

		public bool Active
		{
			get { return active.Value; }
			set { active.Value = value; }
		}

		public Documents Documents
		{
			get { return documents; }
		}

		public bool Valid()
		{
			return AbstractAttribute.Valid(this);
		}

		public bool Changed()
		{
			return AbstractAttribute.Changed(this) || documents.Changed();
		}

		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
			documents.ClearChangeFlags();
		}
	}

	/// <summary>
	/// A link of a student (or applicant) to something for a time: it has its own ID (negative
	/// until saved), the person and the dates.
	/// </summary>
	public abstract class StudentLink
	{
		private static int lastNewId;

		protected IntegerAttribute linkId = new IntegerAttribute(InformationDomainEnum.Fees);
		protected IntegerAttribute personId = new IntegerAttribute(InformationDomainEnum.Fees);
		protected DateAttribute startDate = new DateAttribute(InformationDomainEnum.Fees);
		protected DateAttribute endDate = new DateAttribute(InformationDomainEnum.Fees);

		/// <summary>A new link of the person, with an ID of its own below zero until it is saved.</summary>
		protected StudentLink(int personId)
		{
			linkId.Value = System.Threading.Interlocked.Decrement(ref lastNewId);
			this.personId.Value = personId;
			startDate.Required = true;
			startDate.Description = "Start Date";
		}

		public IntegerAttribute PersonIdAttribute { get { return personId; } }
		public DateAttribute StartDateAttribute { get { return startDate; } }
		public DateAttribute EndDateAttribute { get { return endDate; } }

		public int PersonId
		{
			get { return personId.Value; }
		}

		public DateTime StartDate
		{
			get { return startDate.Value; }
			set { startDate.Value = value; }
		}

		public DateTime EndDate
		{
			get { return endDate.Value; }
			set { endDate.Value = value; }
		}

		public virtual bool Valid()
		{
			bool valid = AbstractAttribute.Valid(this);
			if (!startDate.IsNull && !endDate.IsNull && endDate.Value < startDate.Value)
			{
				endDate.ValidationFailureDescription = "{0} must not be before the start date.";
				valid = false;
			}
			return valid;
		}

		public virtual bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}

		public virtual void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}
	}

	/// <summary>
	/// A concession a student (or applicant) has for a time, with its documents (loaded when opened).
	/// </summary>
	public class LinkedConcession : StudentLink
	{
		private EntityAttribute concession;
		private Documents documents = new Documents();
		private EntityLoadLevelEnum loadLevel = EntityLoadLevelEnum.Complete;

		public LinkedConcession(int personId) : base(personId)
		{
			concession = new EntityAttribute(InformationDomainEnum.Fees, new AbstractCollectionReference(StudentConcession.GetAvailableConcessions), true);
			concession.Description = "Concession";
		}

		public LinkedConcession(DataRow row) : this(0)
		{
			SqlBinding.BindAttribute(row, "concession_link_id", linkId);
			SqlBinding.BindAttribute(row, "person_id", personId);
			SqlBinding.BindAttribute(row, "fee_concession_id", concession);
			SqlBinding.BindAttribute(row, "start_date", startDate);
			SqlBinding.BindAttribute(row, "end_date", endDate);
			loadLevel = EntityLoadLevelEnum.PartiallyPopulated;
			ClearChangeFlags();
		}

		public EntityAttribute ConcessionAttribute { get { return concession; } }

		public int ConcessionLinkId
		{
			get { return linkId.Value; }
		}

		public Documents Documents
		{
			get { return documents; }
		}

		/// <summary>Complete once the documents are loaded (a new link has none to load).</summary>
		public EntityLoadLevelEnum LoadLevel
		{
			get { return loadLevel; }
		}

		/// <summary>Takes the link's documents from the first table.</summary>
		public void PopulateDocuments(DataSet data)
		{
			if (data.Tables.Count > 0)
			{
				documents.Populate(data.Tables[0]);
			}
			loadLevel = EntityLoadLevelEnum.Complete;
		}

		public override bool Changed()
		{
			return base.Changed() || documents.Changed();
		}

		public override void ClearChangeFlags()
		{
			base.ClearChangeFlags();
			documents.ClearChangeFlags();
		}

		public void Assign(LinkedConcession source)
		{
			personId.Assign(source.personId);
			concession.Assign(source.concession);
			startDate.Assign(source.startDate);
			endDate.Assign(source.endDate);
			documents.Assign(source.documents);
		}

		/// <summary>The columns of the linked concessions' save XML.</summary>
		public static string[] GetConcessionColumnNamesForXML()
		{
			return new string[] { "concession_link_id", "person_id", "fee_concession_id", "start_date", "end_date" };
		}

		public void AppendSaveXML(DatabaseXMLParameter parameter)
		{
			parameter.AppendData(linkId, personId, concession, startDate, endDate);
		}
	}

	/// <summary>
	/// Transport a student (or applicant) has for a time, charged through fees.
	/// </summary>
	public class LinkedFeesTransport : StudentLink
	{
		private EntityAttribute transportType = new EntityAttribute(InformationDomainEnum.Fees, new AbstractCollectionReference(LookupCache.GetTransportTypes), true);

		public LinkedFeesTransport(int personId) : base(personId)
		{
			transportType.Description = "Transport";
		}

		public LinkedFeesTransport(DataRow row) : this(0)
		{
			SqlBinding.BindAttribute(row, "fees_transport_link_id", linkId);
			SqlBinding.BindAttribute(row, "person_id", personId);
			SqlBinding.BindAttribute(row, "transport_type_id", transportType);
			SqlBinding.BindAttribute(row, "start_date", startDate);
			SqlBinding.BindAttribute(row, "end_date", endDate);
			ClearChangeFlags();
		}

		public EntityAttribute TransportTypeAttribute { get { return transportType; } }

		public int FeesTransportLinkId
		{
			get { return linkId.Value; }
		}

		public void Assign(LinkedFeesTransport source)
		{
			personId.Assign(source.personId);
			transportType.Assign(source.transportType);
			startDate.Assign(source.startDate);
			endDate.Assign(source.endDate);
		}

		/// <summary>The columns of the linked transports' save XML.</summary>
		public static string[] GetTransportColumnNamesForXML()
		{
			return new string[] { "fees_transport_link_id", "person_id", "transport_type_id", "start_date", "end_date" };
		}

		public void AppendSaveXML(DatabaseXMLParameter parameter)
		{
			parameter.AppendData(linkId, personId, transportType, startDate, endDate);
		}
	}

	/// <summary>
	/// A student's (or applicant's) links of one kind, found by their ID. The save sends them all:
	/// one taken off the list is deleted.
	/// </summary>
	public class StudentLinks : CollectionBase
	{
		public int Add(StudentLink link)
		{
			return List.Add(link);
		}

		/// <summary>Takes off the link at the position; a position outside the list (such as -1) is ignored.</summary>
		public void Remove(int index)
		{
			if (index >= 0 && index < Count)
			{
				RemoveAt(index);
			}
		}

		protected StudentLink item(int index)
		{
			return index >= 0 && index < Count ? (StudentLink)List[index] : null;
		}

		/// <summary>The position of the link with the ID, or -1.</summary>
		public int IndexOf(int linkId)
		{
			for (int index = 0; index < Count; index++)
			{
				if (idOf((StudentLink)List[index]) == linkId)
				{
					return index;
				}
			}
			return -1;
		}

		private static int idOf(StudentLink link)
		{
			LinkedConcession concession = link as LinkedConcession;
			return concession != null ? concession.ConcessionLinkId : ((LinkedFeesTransport)link).FeesTransportLinkId;
		}

		public bool Valid()
		{
			bool valid = true;
			foreach (StudentLink link in List)
			{
				valid &= link.Valid();
			}
			return valid;
		}

		public void ClearChangeFlags()
		{
			foreach (StudentLink link in List)
			{
				link.ClearChangeFlags();
			}
		}
	}

	/// <summary>A student's concessions.</summary>
	public class LinkedConcessions : StudentLinks
	{
		/// <summary>The concession at the position, or null for a position outside the list.</summary>
		public LinkedConcession this[int index]
		{
			get { return (LinkedConcession)item(index); }
		}

		public void GetSaveXMLContent(DatabaseXMLParameter parameter)
		{
			foreach (LinkedConcession concession in List)
			{
				concession.AppendSaveXML(parameter);
			}
		}
	}

	/// <summary>A student's transport.</summary>
	public class LinkedFeesTransports : StudentLinks
	{
		/// <summary>The transport at the position, or null for a position outside the list.</summary>
		public LinkedFeesTransport this[int index]
		{
			get { return (LinkedFeesTransport)item(index); }
		}

		public void GetSaveXMLContent(DatabaseXMLParameter parameter)
		{
			foreach (LinkedFeesTransport transport in List)
			{
				transport.AppendSaveXML(parameter);
			}
		}
	}

	/// <summary>
	/// A student's (or applicant's) concessions and transport, with the concessions they can be
	/// given.
	/// </summary>
	public class StudentConcession
	{
		/// <summary>The result tables of the load: the person, their concessions, their transport, the concessions available.</summary>
		public const int TABLE_PERSON = 0;
		public const int TABLE_CONCESSIONS = 1;
		public const int TABLE_TRANSPORT = 2;
		public const int TABLE_AVAILABLE_CONCESSIONS = 3;

		private static ConcessionSummarys availableConcessions = new ConcessionSummarys();

		private PersonSummary personSummary = new PersonSummary();
		private LinkedConcessions linkedConcessions = new LinkedConcessions();
		private LinkedFeesTransports linkedFeesTransports = new LinkedFeesTransports();

		public StudentConcession(DataSet data)
		{
			if (data.Tables.Count > TABLE_PERSON && data.Tables[TABLE_PERSON].Rows.Count > 0)
			{
				personSummary = new PersonSummary(data.Tables[TABLE_PERSON].Rows[0]);
			}
			if (data.Tables.Count > TABLE_AVAILABLE_CONCESSIONS)
			{
				availableConcessions = new ConcessionSummarys();
				availableConcessions.Load(data.Tables[TABLE_AVAILABLE_CONCESSIONS]);
			}
			if (data.Tables.Count > TABLE_CONCESSIONS)
			{
				foreach (DataRow row in data.Tables[TABLE_CONCESSIONS].Rows)
				{
					linkedConcessions.Add(new LinkedConcession(row));
				}
			}
			if (data.Tables.Count > TABLE_TRANSPORT)
			{
				foreach (DataRow row in data.Tables[TABLE_TRANSPORT].Rows)
				{
					linkedFeesTransports.Add(new LinkedFeesTransport(row));
				}
			}
		}

		/// <summary>The concessions that can be given, as the last load listed them.</summary>
		public static AbstractCollection GetAvailableConcessions()
		{
			return availableConcessions;
		}

		public PersonSummary PersonSummary
		{
			get { return personSummary; }
		}

		public LinkedConcessions LinkedConcessions
		{
			get { return linkedConcessions; }
		}

		public LinkedFeesTransports LinkedFeesTransports
		{
			get { return linkedFeesTransports; }
		}

		/// <summary>The date a new concession or transport starts on: today.</summary>
		public DateTime DefaultStartDate
		{
			get { return DateTime.Today; }
		}

		public bool Valid()
		{
			bool concessionsValid = linkedConcessions.Valid();
			bool transportValid = linkedFeesTransports.Valid();
			return concessionsValid && transportValid;
		}

		public void ClearChangeFlags()
		{
			linkedConcessions.ClearChangeFlags();
			linkedFeesTransports.ClearChangeFlags();
		}
	}
}
