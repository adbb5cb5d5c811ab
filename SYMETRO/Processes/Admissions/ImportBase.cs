using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using System.Collections;
using SYMETRO.XMLServices;

using SYMETRO.Utilities;

using System.Reflection;
using System.Xml.Xsl;
using System.Data;

namespace SYMETRO.Processes.Admissions
{
	/// <summary>
	/// ImportBase is the base class for all import functionality. It is
	/// not intended to be used directly but to be derived from by 
	/// specific import processes.
	/// </summary>
	public abstract class ImportBase : ImportExportBase, SYMETRO.XMLServices.IXmlReport
	{
		/// <summary>
		/// It gives the procedure name to find the matched records.
		/// </summary>
		private const string m_constFindMatchesProcedure = "symetro.adm_pix_import_match_people";
		/// <summary>
		/// The matching request is declared as Latin-1 XML before it is passed to the procedure as
		/// text.
		/// </summary>
		private const string XML_VERSION = "1.0";
		private const string ENCODING_LATIN1 = "ISO-8859-1";

		#region Members
		/// <summary>
		/// A dataview that contains the matches.
		/// </summary>
		private DataTable			m_dtMatches;

		/// <summary>
		/// A collection of all the errors that were encountered during 
		/// a load of an import file.
		/// </summary>
		private ImportExceptionCollection m_Errors;

		/// <summary>
		/// A collection of the applications that were imported during 
		/// a load of an import file.
		/// </summary>
		private ImportApplicationCollection m_ImportedApplications;

		/// <summary>
		/// A dataview that contains the contact matches
		/// </summary>
		private DataTable			m_dtContactMatches;

		private string				m_strLastImportedFile;

		private ArrayList m_BrokenPAON;

		private ADTSummaryInformation m_Summary;

		private XmlDocument m_xmlSourceData;
		#endregion

		/// <summary>
		/// Gets a collection of applications implemented by the derived class
		/// that are the collection of application data in the original file.
		/// </summary>
		protected abstract CollectionBase Applications 
		{
			get;
		}

		/// <summary>
		/// Gets whether offered applications should be included.
		/// </summary>
		protected abstract bool IncludeOffered
		{
			get;
		}

		/// <summary>
		/// Default ctor.
		/// </summary>
		public ImportBase()
		{
		}

		/// <summary>
		/// Gets or sets the matches between this applicants and the existing people.
		/// </summary>
		public DataTable Matches
		{
			get
			{
				return m_dtMatches;
			}
			set
			{
				m_dtMatches = value;
			}
		}

		/// <summary>
		/// Gets or sets the list ADT exceptions thrown.
		/// </summary>
		public ImportExceptionCollection Errors
		{
			get
			{
				return m_Errors;
			}
			set
			{
				m_Errors = value;
			}
		}

		/// <summary>
		/// Gets or sets the list applications imported.
		/// </summary>
		public ImportApplicationCollection ImportedApplications
		{
			get
			{
				return m_ImportedApplications;
			}
			set
			{
				m_ImportedApplications = value;
			}
		}

		/// <summary>
		/// Gets and sets for the BrokenPAON collection
		/// </summary>
		public ArrayList BrokenPAON
		{
			get{return m_BrokenPAON;}
			set{m_BrokenPAON = value;}
		}

		protected abstract ImportContact FindContactById(int iContactId);
		public abstract void FindStudentContactImported(bool isStudentContactImported);

		/// <summary>
		/// Validates the import file in the given location.
		/// </summary>
		/// <param name="strFilename">The filename to import.</param>
		/// <param name="exceptions">A reference to a result container for exceptions thrown, empty for no errors.</param>
		/// <returns>Returns true if the validation was successful.</returns>
		public abstract bool Validate(string strFilename, SYMETRO.Entities.Admissions.ImportExceptionCollection exceptions);

		/// <summary>
		/// Loads the file that was validated.
		/// </summary>
		public abstract bool Load();

		/// <summary>
		/// Saves the loaded entities from the last successful load into the system.
		/// </summary>
		/// <param name="group">The group that this should happen in.</param>
		/// <returns>Returns true if the save was successful.</returns>
		public abstract bool Save(IIDCodeDescriptionEntity group);

		/// <summary>
		/// Gets or sets the contact matches between this applicants and the existing people.
		/// </summary>
		public DataTable ContactMatches
		{
			get
			{
				return m_dtContactMatches;
			}
			set
			{
				m_dtContactMatches = value;
			}
		}

		/// <summary>
		/// Gets the last imported file which can then be re-used 
		/// when Validate has already occurred.
		/// </summary>
		public string LastImportedFile
		{
			get
			{
				return m_strLastImportedFile;
			}
		}

		internal void SetLastImportedFile(string strLastFile)
		{
			m_strLastImportedFile = strLastFile;
		}

		/// <summary>
		/// Gets or sets the summary information of the import.
		/// </summary>
		public ADTSummaryInformation SummaryInformation
		{
			get
			{
				return m_Summary;
			}
			set
			{
				m_Summary = value;
			}
		}

		/// <summary>
		/// Gets or sets the source data of the import.
		/// </summary>
		protected XmlDocument XmlSourceData
		{
			get
			{
				return m_xmlSourceData;
			}
			set
			{
				m_xmlSourceData = value;
			}
		}

		/// <summary>
		/// Calls the procedure that finds matching people from the applicants
		/// held in this process.
		/// </summary>
		/// <returns>True if a match was found.</returns>
		[DatabaseCommand(m_constFindMatchesProcedure)]
		public bool FindMatchingPeople()
		{
			// Derived classes must supply Applications before matching; it is also enumerated by
			// FindById.
			CESTrace.Assert(Applications != null);

			bool bResult = false;

			XmlDocument xmlPeople = new XmlDocument();
			 
			// If you want to create a new node, you call one of the XmlDocument methods
			// to create that node. XmlDocument exposes methods that allow
			// for node creation including but not limited to attributes, 
			// comments, document fragments, elements, nodes, and text nodes
			//
			XmlDeclaration xmldecl;
			xmldecl = xmlPeople.CreateXmlDeclaration(XML_VERSION,ENCODING_LATIN1,null);
			xmlPeople.AppendChild(xmldecl);
			
			XmlElement data = xmlPeople.CreateElement("data");
			xmlPeople.AppendChild(data);

			XmlElement applicants = xmlPeople.CreateElement("applications");
			xmlPeople.DocumentElement.AppendChild(applicants);

			foreach(ImportApplicationBase app in Applications)
			{
				applicants.AppendChild(app.GenerateXml(xmlPeople,true));
			}
			
			// With no applicants the procedure is not called, Matches and ContactMatches keep
			// their previous values, and the result is false.
			if(applicants.ChildNodes.Count > 0)
			{
				IDbCommand cmd = createDatabaseCommandFromAttribute();
				cmd.CommandType = CommandType.StoredProcedure;

				// Matching a whole file can be slow, so the timeout is one hour rather than the
				// provider default.
				cmd.CommandTimeout = 3600; 

				addCommandParameter(cmd,"@xmlText",xmlPeople.InnerXml);
				addCommandParameter(cmd, "@includeOffered", IncludeOffered);

				DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd);
	
				// The procedure must return exactly two tables: person matches first, then contact
				// matches.
				CESTrace.Assert(ds.Tables.Count == 2);
				m_dtMatches = ds.Tables[0];
				m_dtMatches.TableName = "Matches";
				m_dtContactMatches = ds.Tables[1];
				m_dtContactMatches.TableName = "ContactMatches";

				const string GROUP = "group";
				
				// Sorting by column made it difficult to distinguish
				// between groups - so we need to add a column to hold the alt
				// index to use that rather than the pkey id.
				m_dtMatches.Columns.Add(GROUP, typeof(int));
				
				// We know that we have at least 1 row now => set the key
				// for the 1st row to non-zero to force the 1st row to be
				// grouped with the others!
				if(m_dtMatches.Rows.Count > 0)
				{
					// Candidate rows for one applicant share a pkeyid and are assumed to be
					// adjacent; the group column toggles 0/1 at each change of pkeyid. For pkeyids
					// 5,5,7,9,9 the groups are 0,0,1,0,0.
					int iGroupId = 0;
					int key = (int)(m_dtMatches.Rows[0]["pkeyid"]);
					foreach(DataRow row in m_dtMatches.Rows)
					{
						if(key != (int)row["pkeyid"])
						{
							iGroupId = 1-iGroupId;
							key = (int)row["pkeyid"];
						}
						row[GROUP] = iGroupId;
					}
					// The handler is attached only after the group values are written, so filling
					// the group column does not trigger it.
					m_dtMatches.ColumnChanged+=new DataColumnChangeEventHandler(m_dtMatches_ColumnChanged);
				}

				// Use the contact matches to hold contact groups
				m_dtContactMatches.Columns.Add(GROUP, typeof(int));
				
				if(m_dtContactMatches.Rows.Count > 0)
				{
					// Starting at 1 with key 0 makes the first row flip to group 0, unless its
					// pkeyid is 0, in which case it stays in group 1.
					int iGroupId = 1;
					int key = 0;
					foreach(DataRow row in m_dtContactMatches.Rows)
					{
						if(key != (int)row["pkeyid"])
						{
							iGroupId = 1-iGroupId;
							key = (int)row["pkeyid"];
						}
						row[GROUP] = iGroupId;
					}
					m_dtContactMatches.ColumnChanged+=new DataColumnChangeEventHandler(m_dtContactMatches_ColumnChanged);
				}

				// True when either table has at least one row, even if the other is empty.
				bResult = (m_dtMatches.Rows.Count > 0 || m_dtContactMatches.Rows.Count > 0);
			}

			return bResult;
		}
		
		/// <summary>
		/// Cleared while ColumnChanged updates sibling rows, so those updates do not re-enter the
		/// handler.
		/// </summary>
		private bool m_bColumnChangeTriggerEnabled = true;
		private void m_dtMatches_ColumnChanged(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			CESTrace.Assert(Matches != null);
			ColumnChanged(Matches, e);
		}

		private void m_dtContactMatches_ColumnChanged(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			CESTrace.Assert(ContactMatches != null);
			ColumnChanged(ContactMatches, e);
		}

		private void ColumnChanged(DataTable table, System.Data.DataColumnChangeEventArgs e)
		{
			// Keeps at most one selected match per applicant: choosing a row clears its siblings,
			// and clearing a row selects the first new-person candidate.
			if(m_bColumnChangeTriggerEnabled && 
				e.Column.ColumnName == "match")
			{
				DataRow row = e.Row;
				CESTrace.Assert(e.ProposedValue is bool);
				bool bMatch = (bool)(e.ProposedValue);
				m_bColumnChangeTriggerEnabled = false;
				// Siblings are all rows in the same table sharing this pkeyId, found through a
				// filtered view.
				int iKey = (int)row["pkeyId"];
				DataView matches = new DataView(table);
				matches.RowFilter = "pkeyId = " + iKey;
				if(bMatch)
				{
					// Go through all rows for this id and set to false
					// except for this one
					foreach(DataRowView sibling in matches)
					{
						DataRow r = sibling.Row;
						if(r != row)
						{
							r["match"] = false;
						}
					}
				}
				else
				{
					// Go through all rows for this id and set the first new person to true
					foreach(DataRowView sibling in matches)
					{
						DataRow r = sibling.Row;
						// Rows before the first new-person row are cleared; rows after it are left
						// unchanged. If no row is a new person, every row for the key, including
						// this one, ends up false.
						if((bool)r["match_is_new_person"] == true)
						{
							r["match"] = true;
							break;
						}
						else
						{
							r["match"] = false;
						}
					}
				}
				// Not restored if an exception is thrown above, which would leave the handler
				// disabled for later edits.
				m_bColumnChangeTriggerEnabled = true;
			}
		}

		/// <summary>
		/// Patches the person IDs held in Applications for all matched
		/// applications so that the people based records are patched
		/// with their Person ID anyway.
		/// </summary>
		public void PatchEntitiesWithPersonMappings()
		{
			CESTrace.Assert(Matches != null);
			CESTrace.Assert(Applications != null);

			// Only rows with match set are applied. A matched existing person copies its person
			// ID, and its application ID when one is present, onto the applicant. A new person
			// clears the person ID.
			foreach(DataRow row in Matches.Rows)
			{
				bool match = (bool)row["match"];
				if(match)
				{
					bool match_is_new_person = (bool)row["match_is_new_person"];
					int id = (int)row["pkeyId"];
					// FindById returns null for an unknown pkeyId, and the next use of app would
					// then fail.
					ImportApplicationBase app = FindById(id);
					if(!match_is_new_person)
					{
						int iRealPersonId = (int)row["match_person_id"];
						app.RealPersonID = iRealPersonId;
						if(row["match_application_id"] != System.DBNull.Value)
						{
							int iRealApplicationId = (int)row["match_application_id"];
							app.RealApplicationID = iRealApplicationId;
						}
						
					}
					else
					{
						app.RealPersonIDAttribute.IsNull = true;
					}
				}
			}
		}

		/// <summary>
		/// Patches the contact IDs held in Applications for all matched
		/// applications so that the contact based records are patched
		/// with their Contact ID anyway.
		/// </summary>
		public void PatchEntitiesWithContactMappings()
		{
			CESTrace.Assert(ContactMatches != null);
			CESTrace.Assert(Applications != null);

			// Same rule as for persons: an existing match sets the contact ID from
			// match_person_id, and a new person clears it.
			foreach(DataRow row in ContactMatches.Rows)
			{
				bool match = (bool)row["match"];
				if(match)
				{
					bool match_is_new_person = (bool)row["match_is_new_person"];
					int id = (int)row["pkeyId"];
					ImportContact contact = FindContactById(id);
					if(!match_is_new_person)
					{
						int iRealContactId = (int)row["match_person_id"];
						contact.RealContactID = iRealContactId;
					}
					else
					{
						contact.RealContactIDAttribute.IsNull = true;
					}
				}
			}
		}


		/// <summary>
		/// Finds the application for the given entity ID.
		/// </summary>
		/// <param name="iId">The entity ID to match.</param>
		/// <returns>A reference to an application which can also be null.</returns>
		protected ImportApplicationBase FindById(int iId)
		{
			// Linear search that returns the first application with the given ID, or null when
			// none matches.
			ImportApplicationBase result = null;
			foreach(ImportApplicationBase app in Applications)
			{
				if(app.ID == iId)
				{
					result = app;
					break;
				}
			}
			return result;
		}

		#region Implementation of IXmlReport
		// *** PRIVATE CONSTANTS ***
		private readonly string[] m_ReportNames = { "Default report"
												  };
		
		// *** PRIVATE CONSTANTS ***
		private readonly string[] m_Reports = { "ImportBase.xsl"
											  };

		/// <summary>
		/// Adds the key/value pairs to be rendered in an XML Report.
		/// </summary>
		/// <param name="xmlWriter">The writer to use to add items to the report.</param>
		public void GenerateXml(XmlTextWriter xmlWriter)
		{
			// The report contains only the error collection, so Errors must be set before a report
			// is generated.
			Errors.GenerateXml(xmlWriter);
		}

		/// <summary>
		/// Describes the predefined reports that are available within
		/// the process, which is coordinated with the stylesheets that
		/// are contained with the callback.
		/// </summary>
		/// <returns>An array of string describing predefined reports.</returns>
		public string[] PredefinedReports()
		{
			return m_ReportNames;
		}

		/// <summary>
		/// Loads the predefined report at the specified index.  The method guarantees
		/// that a XslTransform object will be returned or an exception thrown.
		/// </summary>
		/// <param name="iIndex">The index of the report to load.</param>
		/// <returns>The XSL transform that represents a predefined report.</returns>
		public XslTransform PredefinedReport(int iIndex)
		{
			// Stylesheets are embedded resources in this assembly under the
			// SYMETRO.Processes.Admissions prefix. The index must lie inside m_Reports, which has
			// the same length and order as m_ReportNames.
			Assembly	process = this.GetType().Assembly;
			Stream		xslStream = 
				process.GetManifestResourceStream("SYMETRO.Processes.Admissions." + m_Reports[iIndex]);

			XslTransform xslt = new XslTransform();
			xslt.Load(new XmlTextReader(xslStream),null,this.GetType().Assembly.Evidence);
			
			return xslt;
		}
		#endregion // End of Implementation of IXmlReport
	}
}
