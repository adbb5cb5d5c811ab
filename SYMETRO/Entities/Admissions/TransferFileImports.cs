using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Xml;
using SYMETRO.Utilities.XmlValidator;
using Rule = SYMETRO.Utilities.XmlValidator.Rule;

namespace SYMETRO.Entities.Admissions
{
	/// <summary>
	/// A problem found while importing a transfer or import file: the application (reference
	/// and pupil name) it is about, the item at fault, and what is wrong.
	/// </summary>
	/// <remarks>A row of the import procedures has the columns reference, name, item, message, severity and exception_id.</remarks>
	public class ImportException
	{
		private readonly string reference;
		private readonly string name;
		private readonly string item;
		private readonly string message;
		private string severity = "Error";

		public ImportException(string reference, string name, string item, string message)
		{
			this.reference = reference;
			this.name = name;
			this.item = item;
			this.message = message;
		}

		public ImportException(DataRow row)
			: this(text(row, "reference"), text(row, "name"), text(row, "item"), text(row, "message"))
		{
			if (row.Table.Columns.Contains("severity") && !(row["severity"] is DBNull))
			{
				severity = Convert.ToString(row["severity"]);
			}
			if (row.Table.Columns.Contains("exception_id") && !(row["exception_id"] is DBNull))
			{
				ExceptionID = Convert.ToInt32(row["exception_id"]);
			}
		}

		private static string text(DataRow row, string column)
		{
			return row.Table.Columns.Contains(column) && !(row[column] is DBNull) ? Convert.ToString(row[column]) : "N/A";
		}

		/// <summary>The problem a file validation rule found, for the import report.</summary>
		public static ImportException FromVerboseError(VerboseCodesOfPracticeError error)
		{
			string item = error.FailedNode != null ? error.FailedNode.Name : error.ParentNode != null ? error.ParentNode.Name : "N/A";
			ImportException exception = new ImportException(error.ApplicationReference, error.PupilName, item, error.Message);
			exception.severity = error.Severity == Validator.enumSeverity.Error ? "Error" : "Warning";
			return exception;
		}

		public string Reference
		{
			get { return reference; }
		}

		public string Name
		{
			get { return name; }
		}

		public string Item
		{
			get { return item; }
		}

		public string Message
		{
			get { return message; }
		}

		/// <summary>"Error" or "Warning".</summary>
		public string Severity
		{
			get { return severity; }
		}

		/// <summary>The number the problem is known by, 0 when it has none.</summary>
		public int ExceptionID { get; set; }
	}

	public class ImportExceptionCollection : CollectionBase
	{
		public int Add(ImportException exception)
		{
			return List.Add(exception);
		}

		public ImportException this[int index]
		{
			get { return (ImportException)List[index]; }
		}

		/// <summary>Writes &lt;ImportErrors&gt; with an &lt;ImportError Reference Name Item Message Severity/&gt; for each problem.</summary>
		public void GenerateXml(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("ImportErrors");
			foreach (ImportException exception in InnerList)
			{
				xmlWriter.WriteStartElement("ImportError");
				xmlWriter.WriteAttributeString("Reference", exception.Reference);
				xmlWriter.WriteAttributeString("Name", exception.Name);
				xmlWriter.WriteAttributeString("Item", exception.Item);
				xmlWriter.WriteAttributeString("Message", exception.Message);
				xmlWriter.WriteAttributeString("Severity", exception.Severity);
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
		}
	}

	/// <summary>
	/// A problem a validation rule found in a transfer file, with the application reference and
	/// name of the pupil it is in.
	/// </summary>
	public class VerboseCodesOfPracticeError : Error
	{
		private readonly string applicationReference = "N/A";
		private readonly string pupilName = "N/A";

		public VerboseCodesOfPracticeError(Rule rule, XmlNode parentNode, XmlNode failedNode, string message)
			: base(rule, parentNode, failedNode, message)
		{
			XmlNode node = failedNode ?? parentNode;
			XmlNode pupil = node == null ? null : node.SelectSingleNode("ancestor-or-self::Pupil");
			if (pupil != null)
			{
				XmlNode reference = pupil.SelectSingleNode("ApplicationReference") ?? pupil.SelectSingleNode("UPN");
				if (reference != null)
				{
					applicationReference = reference.InnerText.Trim();
				}
				XmlNode surname = pupil.SelectSingleNode("Surname");
				XmlNode forename = pupil.SelectSingleNode("Forename");
				if (surname != null || forename != null)
				{
					pupilName = ((surname == null ? string.Empty : surname.InnerText.Trim()) + ", " + (forename == null ? string.Empty : forename.InnerText.Trim())).Trim(',', ' ');
				}
			}
		}

		/// <summary>Makes the errors of the validation rules verbose (for the rules' CreateError).</summary>
		public static Error createVerboseError(Rule rule, XmlNode parentNode, XmlNode failedNode, string message)
		{
			return new VerboseCodesOfPracticeError(rule, parentNode, failedNode, message ?? rule.Message);
		}

		public string ApplicationReference
		{
			get { return applicationReference; }
		}

		public string PupilName
		{
			get { return pupilName; }
		}
	}

	/// <summary>How many applicants a transfer file held and how many were imported, updated and rejected.</summary>
	/// <remarks>The summary row has applicants_imported, applicants_updated and applicants_rejected.</remarks>
	public class ADTSummaryInformation
	{
		public ADTSummaryInformation(int applicantsInFile, int applicantsImported, int applicantsUpdated, int applicantsRejected)
		{
			ApplicantsInFile = applicantsInFile;
			ApplicantsImported = applicantsImported;
			ApplicantsUpdated = applicantsUpdated;
			ApplicantsRejected = applicantsRejected;
		}

		public ADTSummaryInformation(DataRow row)
			: this(0, number(row, "applicants_imported"), number(row, "applicants_updated"), number(row, "applicants_rejected"))
		{
		}

		private static int number(DataRow row, string column)
		{
			return row.Table.Columns.Contains(column) && !(row[column] is DBNull) ? Convert.ToInt32(row[column], CultureInfo.InvariantCulture) : 0;
		}

		public int ApplicantsInFile { get; set; }
		public int ApplicantsImported { get; private set; }
		public int ApplicantsUpdated { get; private set; }
		public int ApplicantsRejected { get; private set; }
	}

	/// <summary>
	/// The columns of one row of an imported file, written back as an XML element whose
	/// attributes are the columns that hold a value.
	/// </summary>
	public class ImportRecord
	{
		private readonly DataRow row;

		public ImportRecord(DataRow row)
		{
			this.row = row;
		}

		public DataRow Row
		{
			get { return row; }
		}

		/// <summary>The text of a column, empty when the row has none.</summary>
		public string this[string column]
		{
			get { return row != null && row.Table.Columns.Contains(column) && !(row[column] is DBNull) ? Convert.ToString(row[column], CultureInfo.InvariantCulture) : string.Empty; }
		}

		public XmlElement GenerateXml(XmlDocument document, string elementTag)
		{
			XmlElement element = document.CreateElement(elementTag);
			if (row != null)
			{
				foreach (DataColumn column in row.Table.Columns)
				{
					if (!(row[column] is DBNull))
					{
						element.SetAttribute(column.ColumnName, Convert.ToString(row[column], CultureInfo.InvariantCulture));
					}
				}
			}
			return element;
		}

		/// <summary>The records of a table whose column (the pupil's or contact's key) holds the value.</summary>
		public static ImportRecord[] RecordsOf(DataTable table, string column, string value)
		{
			ArrayList found = new ArrayList();
			if (table != null && table.Columns.Contains(column))
			{
				foreach (DataRow row in table.Rows)
				{
					if (Convert.ToString(row[column], CultureInfo.InvariantCulture) == value)
					{
						found.Add(new ImportRecord(row));
					}
				}
			}
			return (ImportRecord[])found.ToArray(typeof(ImportRecord));
		}
	}

	/// <summary>
	/// An applicant of an imported transfer file: the pupil's details and the records (address,
	/// contacts, preferences...) that come with them, and the person and application already
	/// known they have been matched with.
	/// </summary>
	public abstract class ImportApplicationBase
	{
		private readonly int id;
		private readonly ImportRecord basicDetails;
		private readonly ArrayList related = new ArrayList();
		private IntegerAttribute realPersonID = new IntegerAttribute(InformationDomainEnum.Application);
		private IntegerAttribute realApplicationID = new IntegerAttribute(InformationDomainEnum.Application);

		protected ImportApplicationBase(int id, DataRow basicDetails)
		{
			this.id = id;
			this.basicDetails = new ImportRecord(basicDetails);
		}

		/// <summary>The applicant's number in the file.</summary>
		public int ID
		{
			get { return id; }
		}

		public ImportRecord BasicDetails
		{
			get { return basicDetails; }
		}

		public IntegerAttribute RealPersonIDAttribute { get { return realPersonID; } }
		public IntegerAttribute RealApplicationIDAttribute { get { return realApplicationID; } }

		/// <summary>The person already known the applicant is, when matched with one.</summary>
		public int RealPersonID
		{
			get { return realPersonID.Value; }
			set { realPersonID.Value = value; }
		}

		/// <summary>The application already known the applicant's is, when matched with one.</summary>
		public int RealApplicationID
		{
			get { return realApplicationID.Value; }
			set { realApplicationID.Value = value; }
		}

		/// <summary>Keeps the records of a table that belong to the applicant, to be written as elements of the tag.</summary>
		protected void AddRelated(string elementTag, ImportRecord[] records)
		{
			foreach (ImportRecord record in records)
			{
				related.Add(new DictionaryEntry(elementTag, record));
			}
		}

		/// <summary>The contacts of the applicant, written inside the application.</summary>
		protected abstract IEnumerable ContactsForXml { get; }

		/// <summary>
		/// &lt;application pkeyid ...details&gt;: for matching only the applicant's details and
		/// contacts, for saving also the people matched and every record of the applicant.
		/// </summary>
		public XmlElement GenerateXml(XmlDocument document, bool forMatching)
		{
			XmlElement application = basicDetails.GenerateXml(document, "application");
			application.SetAttribute("pkeyid", id.ToString(CultureInfo.InvariantCulture));
			if (!forMatching)
			{
				if (!realPersonID.IsNull)
				{
					application.SetAttribute("real_person_id", realPersonID.ToDatabaseXMLParameter());
				}
				if (!realApplicationID.IsNull)
				{
					application.SetAttribute("real_application_id", realApplicationID.ToDatabaseXMLParameter());
				}
				foreach (DictionaryEntry entry in related)
				{
					application.AppendChild(((ImportRecord)entry.Value).GenerateXml(document, (string)entry.Key));
				}
			}
			IEnumerable contacts = ContactsForXml;
			if (contacts != null)
			{
				foreach (SYMETRO.Entities.ImportContact contact in contacts)
				{
					application.AppendChild(contact.GenerateXml(document, forMatching));
				}
			}
			return application;
		}
	}

	/// <summary>The transfer file's applicants.</summary>
	public class ImportApplicationCollection : CollectionBase
	{
		public int Add(ImportApplicationBase application)
		{
			return List.Add(application);
		}

		public ImportApplicationBase this[int index]
		{
			get { return (ImportApplicationBase)List[index]; }
		}
	}

	/// <summary>An applicant of an admissions data transfer (ADT) file and the person applying for them.</summary>
	public class ImportApplication : ImportApplicationBase
	{
		private SYMETRO.Entities.ImportContact contact;

		public ImportApplication(int id, DataRow basicDetails) : base(id, basicDetails)
		{
		}

		/// <summary>The person applying for the pupil (their parent), or null.</summary>
		public SYMETRO.Entities.ImportContact Contact
		{
			get { return contact; }
			set { contact = value; }
		}

		internal void Relate(string elementTag, ImportRecord[] records)
		{
			AddRelated(elementTag, records);
		}

		protected override IEnumerable ContactsForXml
		{
			get { return contact == null ? null : new SYMETRO.Entities.ImportContact[] { contact }; }
		}
	}

	/// <summary>
	/// The applicants of an ADT file, from the tables its transformation makes: basic details,
	/// address, enquirer, telephones, the enquirer's address, preferences and their reasons,
	/// siblings and their addresses, and aptitudes; rows are tied to their pupil by pupil_id.
	/// </summary>
	public class ImportADTApplicationCollection : ImportApplicationCollection
	{
		public ImportADTApplicationCollection(DataTable basicDetails, DataTable addresses, DataTable enquirers, DataTable phones,
			DataTable contactAddresses, DataTable preferences, DataTable preferenceReasons, DataTable siblings,
			DataTable siblingAddresses, DataTable aptitudes, ImportExceptionCollection errors, string entryYear)
		{
			int contactID = 0;
			foreach (DataRow row in basicDetails.Rows)
			{
				string pupil = Convert.ToString(row["pupil_id"], CultureInfo.InvariantCulture);
				ImportApplication application = new ImportApplication(Convert.ToInt32(row["pupil_id"], CultureInfo.InvariantCulture), row);
				application.Relate("address", ImportRecord.RecordsOf(addresses, "pupil_id", pupil));
				application.Relate("preference", ImportRecord.RecordsOf(preferences, "pupil_id", pupil));
				application.Relate("preference_reason", ImportRecord.RecordsOf(preferenceReasons, "pupil_id", pupil));
				application.Relate("sibling", ImportRecord.RecordsOf(siblings, "pupil_id", pupil));
				application.Relate("sibling_address", ImportRecord.RecordsOf(siblingAddresses, "pupil_id", pupil));
				application.Relate("aptitude", ImportRecord.RecordsOf(aptitudes, "pupil_id", pupil));
				ImportRecord[] enquirer = ImportRecord.RecordsOf(enquirers, "pupil_id", pupil);
				if (enquirer.Length > 0)
				{
					SYMETRO.Entities.ImportContact contact = new SYMETRO.Entities.ImportContact(++contactID, enquirer[0]);
					contact.Relate("telephone", ImportRecord.RecordsOf(phones, "pupil_id", pupil));
					contact.Relate("address", ImportRecord.RecordsOf(contactAddresses, "pupil_id", pupil));
					application.Contact = contact;
				}
				Add(application);
			}
		}
	}

	/// <summary>An applicant of an admissions transfer file (ATF) and their contacts.</summary>
	public class ImportATFApplication : ImportApplicationBase
	{
		private IList applicantsContactCollection = new ArrayList();

		public ImportATFApplication(int id, DataRow basicDetails) : base(id, basicDetails)
		{
		}

		/// <summary>The applicant's contacts (ImportATFContact); null when the contacts are not to be imported.</summary>
		public IList ApplicantsContactCollection
		{
			get { return applicantsContactCollection; }
			set { applicantsContactCollection = value; }
		}

		internal void Relate(string elementTag, ImportRecord[] records)
		{
			AddRelated(elementTag, records);
		}

		protected override IEnumerable ContactsForXml
		{
			get { return applicantsContactCollection; }
		}
	}

	/// <summary>A contact of an ATF applicant.</summary>
	public class ImportATFContact : SYMETRO.Entities.ImportContact
	{
		public ImportATFContact(int id, ImportRecord details) : base(id, details)
		{
		}
	}

	/// <summary>
	/// The applicants of an ATF, from the tables its transformation makes; rows are tied to
	/// their pupil by pupil_id, and a contact's telephones, address and e-mails to it by contact_id.
	/// </summary>
	public class ImportATFApplicationCollection : ImportApplicationCollection
	{
		public ImportATFApplicationCollection(DataTable pupils, DataTable senStatusHistory, DataTable senNeeds, DataTable pupilAddresses,
			DataTable contacts, DataTable contactPhones, DataTable contactAddresses, DataTable attendance, DataTable schoolHistory,
			DataTable languages, DataTable disabilities, DataTable fsmHistory, DataTable applicantPhones, DataTable applicantEmails,
			DataTable contactEmails, ImportExceptionCollection errors)
		{
			int contactID = 0;
			foreach (DataRow row in pupils.Rows)
			{
				string pupil = Convert.ToString(row["pupil_id"], CultureInfo.InvariantCulture);
				ImportATFApplication application = new ImportATFApplication(Convert.ToInt32(row["pupil_id"], CultureInfo.InvariantCulture), row);
				application.Relate("sen_status", ImportRecord.RecordsOf(senStatusHistory, "pupil_id", pupil));
				application.Relate("sen_need", ImportRecord.RecordsOf(senNeeds, "pupil_id", pupil));
				application.Relate("address", ImportRecord.RecordsOf(pupilAddresses, "pupil_id", pupil));
				application.Relate("attendance", ImportRecord.RecordsOf(attendance, "pupil_id", pupil));
				application.Relate("school_history", ImportRecord.RecordsOf(schoolHistory, "pupil_id", pupil));
				application.Relate("language", ImportRecord.RecordsOf(languages, "pupil_id", pupil));
				application.Relate("disability", ImportRecord.RecordsOf(disabilities, "pupil_id", pupil));
				application.Relate("fsm", ImportRecord.RecordsOf(fsmHistory, "pupil_id", pupil));
				application.Relate("telephone", ImportRecord.RecordsOf(applicantPhones, "pupil_id", pupil));
				application.Relate("email", ImportRecord.RecordsOf(applicantEmails, "pupil_id", pupil));
				foreach (ImportRecord contactRecord in ImportRecord.RecordsOf(contacts, "pupil_id", pupil))
				{
					ImportATFContact contact = new ImportATFContact(++contactID, contactRecord);
					string contactKey = contactRecord["contact_id"];
					contact.Relate("telephone", ImportRecord.RecordsOf(contactPhones, "contact_id", contactKey));
					contact.Relate("address", ImportRecord.RecordsOf(contactAddresses, "contact_id", contactKey));
					contact.Relate("email", ImportRecord.RecordsOf(contactEmails, "contact_id", contactKey));
					application.ApplicantsContactCollection.Add(contact);
				}
				Add(application);
			}
		}
	}

	/// <summary>The header of an ADT file: its version, and the year group and date the intake enters.</summary>
	/// <remarks>Bound from adt_version, entry_year_group, entry_year_and_month (yyyy-MM) and the other header columns.</remarks>
	public class ImportHeader
	{
		private readonly ImportRecord header;

		public ImportHeader(DataRow row)
		{
			header = new ImportRecord(row);
		}

		public string ADTVersion
		{
			get { return header["adt_version"]; }
		}

		public string EntryYearGroup
		{
			get { return header["entry_year_group"]; }
		}

		public string EntryYearAndMonth
		{
			get { return header["entry_year_and_month"]; }
		}

		public XmlElement GenerateXml(XmlDocument document)
		{
			return header.GenerateXml(document, "header");
		}
	}

	/// <summary>The header of an ATF.</summary>
	public class ImportATFHeader
	{
		private readonly ImportRecord header;

		public ImportATFHeader(DataTable table)
		{
			header = new ImportRecord(table.Rows.Count > 0 ? table.Rows[0] : null);
		}

		public string ATFVersion
		{
			get { return header["atf_version"]; }
		}

		public XmlElement GenerateXml(XmlDocument document)
		{
			return header.GenerateXml(document, "header");
		}
	}
}

namespace SYMETRO.Entities
{
	using System.Collections;
	using System.Globalization;
	using System.Xml;
	using SYMETRO.Entities.Admissions;

	/// <summary>
	/// A contact of an imported applicant (the person applying for them), and the person already
	/// known they have been matched with.
	/// </summary>
	public class ImportContact
	{
		private readonly int id;
		private readonly ImportRecord details;
		private readonly ArrayList related = new ArrayList();
		private IntegerAttribute realContactID = new IntegerAttribute(InformationDomainEnum.Person);

		public ImportContact(int id, ImportRecord details)
		{
			this.id = id;
			this.details = details;
		}

		/// <summary>The contact's number among the file's contacts.</summary>
		public int ID
		{
			get { return id; }
		}

		public ImportRecord Details
		{
			get { return details; }
		}

		public IntegerAttribute RealContactIDAttribute { get { return realContactID; } }

		public int RealContactID
		{
			get { return realContactID.Value; }
			set { realContactID.Value = value; }
		}

		internal void Relate(string elementTag, ImportRecord[] records)
		{
			foreach (ImportRecord record in records)
			{
				related.Add(new DictionaryEntry(elementTag, record));
			}
		}

		/// <summary>&lt;contact pkeyid ...details&gt;, with the person matched and its records when saving.</summary>
		public XmlElement GenerateXml(XmlDocument document, bool forMatching)
		{
			XmlElement contact = details.GenerateXml(document, "contact");
			contact.SetAttribute("pkeyid", id.ToString(CultureInfo.InvariantCulture));
			if (!forMatching)
			{
				if (!realContactID.IsNull)
				{
					contact.SetAttribute("real_contact_id", realContactID.ToDatabaseXMLParameter());
				}
				foreach (DictionaryEntry entry in related)
				{
					contact.AppendChild(((ImportRecord)entry.Value).GenerateXml(document, (string)entry.Key));
				}
			}
			return contact;
		}
	}
}
