using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Text;

namespace SYMETRO.Entities.Admissions
{
	/// <summary>
	/// A person of an enquiry or application import file, and the person already known the
	/// matching procedure suggests they are (the match row flagged match, if any).
	/// </summary>
	/// <remarks>Match rows have the person's import key column, person_id and match.</remarks>
	public class ImportPerson
	{
		private readonly ImportRecord details;
		private readonly ArrayList matches = new ArrayList();

		public ImportPerson(DataRow row, DataTable matchTable, string keyColumn)
		{
			details = new ImportRecord(row);
			foreach (ImportRecord match in ImportRecord.RecordsOf(matchTable, keyColumn, details[keyColumn]))
			{
				matches.Add(match);
				if (MatchedPersonID == 0 && match.Row.Table.Columns.Contains("match") && SqlBinding.ToBool(match.Row["match"]))
				{
					MatchedPersonID = Convert.ToInt32(match.Row["person_id"], CultureInfo.InvariantCulture);
				}
			}
		}

		public ImportRecord Details
		{
			get { return details; }
		}

		/// <summary>The people already known who may be this person (ImportRecord).</summary>
		public IList Matches
		{
			get { return matches; }
		}

		/// <summary>The person already known this one is, 0 for a new person.</summary>
		public int MatchedPersonID { get; set; }

		public string Surname
		{
			get { return details["surname"]; }
		}

		public string Forename
		{
			get { return details["forename"]; }
		}

		public string Gender
		{
			get { return details["gender"]; }
		}
	}

	/// <summary>An address of an import file's person (columns house_name, house_number, street, district, town, county, postcode, country, address_as_pupil).</summary>
	public class ImportAddress
	{
		private readonly ImportRecord details;
		private readonly StringAttribute countryText = new StringAttribute(InformationDomainEnum.PersonAddress);

		public ImportAddress(ImportRecord details)
		{
			this.details = details;
			countryText.Value = details["country"];
		}

		public string HouseName { get { return details["house_name"]; } }
		public string HouseNumber { get { return details["house_number"]; } }
		public string Street { get { return details["street"]; } }
		public string District { get { return details["district"]; } }
		public string Town { get { return details["town"]; } }
		public string County { get { return details["county"]; } }
		public string Postcode { get { return details["postcode"]; } }

		public StringAttribute CountryText
		{
			get { return countryText; }
		}

		/// <summary>Whether the contact lives at the applicant's address.</summary>
		public bool AddressAsPupil
		{
			get { return SqlBinding.ToBool(details["address_as_pupil"]); }
		}

		/// <summary>The parts of the address that hold something, joined by ", " (empty for no address).</summary>
		public string GetAddressWithAllAttributesInOneLine()
		{
			ArrayList parts = new ArrayList();
			foreach (string part in new string[] { HouseName, HouseNumber, Street, District, Town, County, Postcode, CountryText.Value })
			{
				if (!string.IsNullOrEmpty(part) && part.Trim().Length > 0)
				{
					parts.Add(part.Trim());
				}
			}
			return string.Join(", ", (string[])parts.ToArray(typeof(string)));
		}
	}

	/// <summary>An enquiry of an enquiry import file: its enquirer and prospective pupils.</summary>
	/// <remarks>The enquiry row has import_enquiry_id; the enquirer and pupil rows import_enquiry_id and their own import_person_id.</remarks>
	public class ImportEnquiry
	{
		private readonly int importEnquiryID;
		private readonly ImportPerson enquirer;
		private readonly ArrayList prospectivePupils = new ArrayList();

		public ImportEnquiry(DataRow enquiry, ImportPerson enquirer)
		{
			importEnquiryID = Convert.ToInt32(enquiry["import_enquiry_id"], CultureInfo.InvariantCulture);
			this.enquirer = enquirer;
			Enabled = true;
		}

		/// <summary>The enquiry's EnquiryID in the file.</summary>
		public int ImportEnquiryID
		{
			get { return importEnquiryID; }
		}

		/// <summary>Whether the enquiry is to be imported (the user can leave enquiries out).</summary>
		public bool Enabled { get; set; }

		/// <summary>The enquirer, or null for an enquiry without one.</summary>
		public ImportPerson Enquirer
		{
			get { return enquirer; }
		}

		/// <summary>The prospective pupils (ImportPerson).</summary>
		public IList ProspectivePupils
		{
			get { return prospectivePupils; }
		}

		/// <summary>The enquiry already known this one adds to, 0 for a new enquiry.</summary>
		public int MatchedEnquiryID { get; set; }
	}

	/// <summary>The enquiries of an enquiry import file, with the people they were matched with.</summary>
	public class ImportEnquiryCollection : CollectionBase
	{
		public ImportEnquiryCollection()
		{
		}

		public ImportEnquiryCollection(DataTable enquiries, DataTable enquirers, DataTable enquirerMatches, DataTable pupils, DataTable pupilMatches)
		{
			foreach (DataRow row in enquiries.Rows)
			{
				string key = Convert.ToString(row["import_enquiry_id"], CultureInfo.InvariantCulture);
				ImportRecord[] enquirerRows = ImportRecord.RecordsOf(enquirers, "import_enquiry_id", key);
				ImportEnquiry enquiry = new ImportEnquiry(row, enquirerRows.Length > 0 ? new ImportPerson(enquirerRows[0].Row, enquirerMatches, "import_person_id") : null);
				foreach (ImportRecord pupil in ImportRecord.RecordsOf(pupils, "import_enquiry_id", key))
				{
					enquiry.ProspectivePupils.Add(new ImportPerson(pupil.Row, pupilMatches, "import_person_id"));
				}
				List.Add(enquiry);
			}
		}

		public ImportEnquiry this[int index]
		{
			get { return (ImportEnquiry)List[index]; }
		}

		private ImportEnquiry byID(int importEnquiryID)
		{
			foreach (ImportEnquiry enquiry in InnerList)
			{
				if (enquiry.ImportEnquiryID == importEnquiryID)
				{
					return enquiry;
				}
			}
			return null;
		}

		/// <summary>
		/// The enabled enquiries whose enquirer is a person already known, to look for their
		/// enquiries: &lt;EnquiryMatching&gt;&lt;Enquiry import_enquiry_id person_id/&gt;...; empty
		/// text when there are none.
		/// </summary>
		public string GetXMLForMatching()
		{
			StringBuilder xml = new StringBuilder();
			foreach (ImportEnquiry enquiry in InnerList)
			{
				if (enquiry.Enabled && enquiry.Enquirer != null && enquiry.Enquirer.MatchedPersonID > 0)
				{
					xml.AppendFormat(CultureInfo.InvariantCulture, "<Enquiry import_enquiry_id='{0}' person_id='{1}'/>", enquiry.ImportEnquiryID, enquiry.Enquirer.MatchedPersonID);
				}
			}
			return xml.Length == 0 ? string.Empty : "<EnquiryMatching>" + xml + "</EnquiryMatching>";
		}

		/// <summary>
		/// Takes the enquiries already known that the file's enquiries add to (rows of
		/// import_enquiry_id and enquiry_id) and the known pupils its pupils are (rows of
		/// import_person_id and person_id).
		/// </summary>
		public void UpdateEnquiryMatch(DataTable enquiries, DataTable matchedEnquiries, DataTable matchedPupils, DataTable matchedKnownPupils)
		{
			foreach (DataRow row in matchedEnquiries.Rows)
			{
				ImportEnquiry enquiry = byID(Convert.ToInt32(row["import_enquiry_id"], CultureInfo.InvariantCulture));
				if (enquiry != null)
				{
					enquiry.MatchedEnquiryID = Convert.ToInt32(row["enquiry_id"], CultureInfo.InvariantCulture);
				}
			}
			foreach (DataTable table in new DataTable[] { matchedPupils, matchedKnownPupils })
			{
				foreach (DataRow row in table.Rows)
				{
					string key = Convert.ToString(row["import_person_id"], CultureInfo.InvariantCulture);
					foreach (ImportEnquiry enquiry in InnerList)
					{
						foreach (ImportPerson pupil in enquiry.ProspectivePupils)
						{
							if (pupil.Details["import_person_id"] == key && pupil.MatchedPersonID == 0)
							{
								pupil.MatchedPersonID = Convert.ToInt32(row["person_id"], CultureInfo.InvariantCulture);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The enabled enquiries and the people and enquiries they are matched with, as
		/// &lt;data import_date&gt;&lt;enquiry ...&gt;&lt;pupil .../&gt;&lt;/enquiry&gt;&lt;/data&gt;; empty
		/// text when none is enabled.
		/// </summary>
		public string GetXMLForSaving(DateTime importDate)
		{
			StringBuilder xml = new StringBuilder();
			foreach (ImportEnquiry enquiry in InnerList)
			{
				if (!enquiry.Enabled)
				{
					continue;
				}
				xml.AppendFormat(CultureInfo.InvariantCulture, "<enquiry import_enquiry_id='{0}' matched_enquiry_id='{1}' enquirer_person_id='{2}'>",
					enquiry.ImportEnquiryID, enquiry.MatchedEnquiryID, enquiry.Enquirer == null ? 0 : enquiry.Enquirer.MatchedPersonID);
				foreach (ImportPerson pupil in enquiry.ProspectivePupils)
				{
					xml.AppendFormat(CultureInfo.InvariantCulture, "<pupil import_person_id='{0}' person_id='{1}'/>", DatabaseXMLParameter.ToXmlValue(pupil.Details["import_person_id"]), pupil.MatchedPersonID);
				}
				xml.Append("</enquiry>");
			}
			return xml.Length == 0 ? string.Empty : "<data import_date='" + importDate.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "'>" + xml + "</data>";
		}
	}

	/// <summary>A contact of an application import file's applicant.</summary>
	/// <remarks>The contact row has import_application_id, import_contact_id, surname, forename, gender and the address columns.</remarks>
	public class ImportAIFContact
	{
		private readonly ImportPerson person;
		private readonly ImportAddress address;

		public ImportAIFContact(DataRow row, DataTable matches)
		{
			person = new ImportPerson(row, matches, "import_contact_id");
			address = new ImportAddress(person.Details);
		}

		public int ID
		{
			get { return Convert.ToInt32(person.Details["import_contact_id"], CultureInfo.InvariantCulture); }
		}

		public string Surname { get { return person.Surname; } }
		public string Forename { get { return person.Forename; } }
		public string Gender { get { return person.Gender; } }

		public int MatchedPersonID
		{
			get { return person.MatchedPersonID; }
			set { person.MatchedPersonID = value; }
		}

		/// <summary>The contact this one is the same person as (another applicant's), 0 for none.</summary>
		public int DuplicateContactID { get; set; }

		public ImportAddress Address
		{
			get { return address; }
		}
	}

	/// <summary>An application of an application import file: the applicant and their contacts.</summary>
	/// <remarks>The application row has import_application_id; the applicant row import_application_id, surname, forename, gender and the address columns.</remarks>
	public class ImportAIFApplication
	{
		private readonly int importApplicationID;
		private readonly ImportPerson applicant;
		private readonly ImportAddress address;
		private readonly ArrayList contacts = new ArrayList();

		public ImportAIFApplication(DataRow application, ImportPerson applicant)
		{
			importApplicationID = Convert.ToInt32(application["import_application_id"], CultureInfo.InvariantCulture);
			this.applicant = applicant;
			address = new ImportAddress(applicant == null ? new ImportRecord(null) : applicant.Details);
			Enabled = true;
		}

		/// <summary>The application's ApplicationID in the file.</summary>
		public int ImportApplicationID
		{
			get { return importApplicationID; }
		}

		public bool Enabled { get; set; }

		public ImportPerson Applicant
		{
			get { return applicant; }
		}

		public ImportAddress Address
		{
			get { return address; }
		}

		/// <summary>The applicant's contacts (ImportAIFContact).</summary>
		public IList ImportAIFContactCollection
		{
			get { return contacts; }
		}

		/// <summary>The enquiry already known the application comes from, 0 for none.</summary>
		public int MatchedEnquiryID { get; set; }
	}

	/// <summary>The applications of an application import file, with the people they were matched with.</summary>
	public class ImportAIFApplicationCollection : CollectionBase
	{
		public ImportAIFApplicationCollection()
		{
		}

		public ImportAIFApplicationCollection(DataTable applications, DataTable applicants, DataTable applicantMatches, DataTable contacts, DataTable contactMatches)
		{
			foreach (DataRow row in applications.Rows)
			{
				string key = Convert.ToString(row["import_application_id"], CultureInfo.InvariantCulture);
				ImportRecord[] applicantRows = ImportRecord.RecordsOf(applicants, "import_application_id", key);
				ImportAIFApplication application = new ImportAIFApplication(row, applicantRows.Length > 0 ? new ImportPerson(applicantRows[0].Row, applicantMatches, "import_application_id") : null);
				foreach (ImportRecord contact in ImportRecord.RecordsOf(contacts, "import_application_id", key))
				{
					application.ImportAIFContactCollection.Add(new ImportAIFContact(contact.Row, contactMatches));
				}
				List.Add(application);
			}
		}

		public ImportAIFApplication this[int index]
		{
			get { return (ImportAIFApplication)List[index]; }
		}

		/// <summary>
		/// The enabled applications whose applicant is a person already known, to look for
		/// their enquiries: &lt;ApplicationMatching&gt;&lt;Application import_application_id
		/// person_id/&gt;...; empty text when there are none.
		/// </summary>
		public string GetXMLForMatching()
		{
			StringBuilder xml = new StringBuilder();
			foreach (ImportAIFApplication application in InnerList)
			{
				if (application.Enabled && application.Applicant != null && application.Applicant.MatchedPersonID > 0)
				{
					xml.AppendFormat(CultureInfo.InvariantCulture, "<Application import_application_id='{0}' person_id='{1}'/>", application.ImportApplicationID, application.Applicant.MatchedPersonID);
				}
			}
			return xml.Length == 0 ? string.Empty : "<ApplicationMatching>" + xml + "</ApplicationMatching>";
		}

		/// <summary>Takes the enquiry each application comes from (rows of import_application_id and enquiry_id).</summary>
		public void UpdateEnquiriesForApplication(DataTable enquiries)
		{
			foreach (DataRow row in enquiries.Rows)
			{
				int key = Convert.ToInt32(row["import_application_id"], CultureInfo.InvariantCulture);
				foreach (ImportAIFApplication application in InnerList)
				{
					if (application.ImportApplicationID == key)
					{
						application.MatchedEnquiryID = Convert.ToInt32(row["enquiry_id"], CultureInfo.InvariantCulture);
					}
				}
			}
		}

		/// <summary>
		/// The enabled applications, the people they were matched with and the status they are
		/// given, as &lt;data import_date application_status_id&gt;&lt;application ...&gt;&lt;contact
		/// .../&gt;&lt;/application&gt;&lt;/data&gt;; empty text when none is enabled.
		/// </summary>
		public string GetXMLForSaving(DateTime importDate, int applicationStatusID)
		{
			StringBuilder xml = new StringBuilder();
			foreach (ImportAIFApplication application in InnerList)
			{
				if (!application.Enabled)
				{
					continue;
				}
				xml.AppendFormat(CultureInfo.InvariantCulture, "<application import_application_id='{0}' person_id='{1}' enquiry_id='{2}'>",
					application.ImportApplicationID, application.Applicant == null ? 0 : application.Applicant.MatchedPersonID, application.MatchedEnquiryID);
				foreach (ImportAIFContact contact in application.ImportAIFContactCollection)
				{
					xml.AppendFormat(CultureInfo.InvariantCulture, "<contact import_contact_id='{0}' person_id='{1}' duplicate_contact_id='{2}'/>", contact.ID, contact.MatchedPersonID, contact.DuplicateContactID);
				}
				xml.Append("</application>");
			}
			return xml.Length == 0 ? string.Empty : string.Format(CultureInfo.InvariantCulture, "<data import_date='{0}' application_status_id='{1}'>", importDate.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture), applicationStatusID) + xml + "</data>";
		}
	}
}
