/*
 * Backs a pupil premium maintenance screen. It loads lookup lists and the pupil grid from stored
 * procedures, saves edits back as XML parameters and builds an HTML report. The constructor fills
 * four static lookup caches, which the static getter methods read to build the value lists for the
 * four lookup attributes, and then loads the grid into PupilPremiumDetails. CreateReport reuses
 * PopulateMembers to write the grid data to an XML file, appends the selected pupils to it,
 * transforms it with an XSLT stylesheet and opens the result. Update expects the caller to have
 * set ChosenPupilPremiumIndicator, because its values are enumerated into the indicator XML.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Diagnostics;
using System.IO;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.PUBLISH)]
	public sealed class MaintainPupilPremium : ProcessBase
	{
		/// <summary>
		/// Indexes of result tables. The first four are the tables returned by the lookup procedure
		/// in populateLookups, in that order. DATATABLE_GRID is the table of the search procedure's
		/// result that PopulateMembers reads.
		/// </summary>
		private const int DATATABLE_FY_START_DATE = 0;
		private const	int DATATABLE_ACAD_YEAR1 = 1;
		private const	int DATATABLE_ACAD_YEAR2 = 2;
		private const	int DATATABLE_TYPE = 3;
		private const	int DATATABLE_GRID = 0;
		/// <summary>
		/// Each stored procedure name is attached to one method through its DatabaseCommand
		/// attribute.
		/// </summary>
		private const string	PROC_Student_Search = "symetro.sta_pix_pupil_premium_maintain_search";
		private const string	PROC_Student_FETCH_BASIC_DETAILS = "symetro.sta_pix_pupil_premium_basic_detail";
		private const string	PROC_PUPIL_PEMIUM_UPDATE = "symetro.sta_pix_PupilPremium_Maintain_Update";
		private const string	LOAD_LOOKUP_VALUES = "symetro.sta_pix_PopulatePupilPremiumLookups";
        private const string PROC_POPULATE_PUPIL_PREMIUM_Type_Indicator_LOOKUP = "symetro.sta_pix_PopulatePupilPremiumTypeIndicatorLookup";
		
		/// <summary>
		/// Each attribute takes its values through one of the static getters below, which read the
		/// static caches filled by populateLookups.
		/// </summary>
		private SYMETRO.Entities.EntityAttribute	fyStartDateAttribute = new SYMETRO.Entities.EntityAttribute(SYMETRO.Entities.InformationDomainEnum.Global, new SYMETRO.Entities.AbstractCollectionReference(getfyStartDateValues));
		private SYMETRO.Entities.EntityAttribute	ppAcademicYear1Attribute = new SYMETRO.Entities.EntityAttribute(SYMETRO.Entities.InformationDomainEnum.Global, new SYMETRO.Entities.AbstractCollectionReference(getppAcademicYear1Values));
		private SYMETRO.Entities.EntityAttribute	ppAcademicYear2Attribute = new SYMETRO.Entities.EntityAttribute(SYMETRO.Entities.InformationDomainEnum.Global, new SYMETRO.Entities.AbstractCollectionReference(getppAcademicYear2Values));
		private SYMETRO.Entities.EntityAttribute	premiumTypesAttribute = new SYMETRO.Entities.EntityAttribute(SYMETRO.Entities.InformationDomainEnum.Global, new SYMETRO.Entities.AbstractCollectionReference(getPremiumTypes));
		
		public Hashtable			HashtableBasicDetailsList;
		

		/// <summary>
		/// Static, so these lookup caches are shared by all instances and are overwritten each time
		/// a new instance is constructed.
		/// </summary>
		private static SYMETRO.Entities.premiumFyStartDates	m_premiumFyStartDateValues;
		private static SYMETRO.Entities.ppAcademicYears		m_ppAcademicYear1Values;
		private static SYMETRO.Entities.ppAcademicYears		m_ppAcademicYear2Values;
		private static SYMETRO.Entities.premiumTypes			m_premiumTypeValues;

        public SYMETRO.Entities.EntityCollectionAttribute PremiumTypesForPPIAttribute = new SYMETRO.Entities.EntityCollectionAttribute(SYMETRO.Entities.InformationDomainEnum.Global, new AbstractCollectionReference(premiumTypes.PremiumTypesForPPICollection));
        /// <summary>
        /// Integer premium type values enumerated by GetPupilPremiumIndicatorXML; the caller must
        /// assign this before calling Update.
        /// </summary>
        public ArrayList ChosenPupilPremiumIndicator;

		public SYMETRO.Entities.EntityAttribute FyStartDate
		{
		  get
		  {
			return this.fyStartDateAttribute;
		  }
		}		
		public SYMETRO.Entities.EntityAttribute PPAcademicYear1
		{
		  get
		  {
			return this.ppAcademicYear1Attribute;
		  }
		}
		public SYMETRO.Entities.EntityAttribute PPAcademicYear2
		{
		  get
		  {
			return this.ppAcademicYear2Attribute;
		  }
		}
		public SYMETRO.Entities.EntityAttribute PremiumTypes
		{
		  get
		  {
			return this.premiumTypesAttribute;
		  }
		}
		public SYMETRO.Entities.PupilPremiumDetails PupilPremiumDetails = new SYMETRO.Entities.PupilPremiumDetails();
		
		/// <summary>
		/// Lookups are loaded first so the static caches are filled. Passing true for search means
		/// PopulateMembers writes no XML file, so the empty path is never used.
		/// </summary>
		public MaintainPupilPremium() 
		{
            populateLookups();
			PopulateMembers( true, "");	
		}

        [DatabaseCommand(LOAD_LOOKUP_VALUES)]
        private void populateLookups()
        {
            IDbCommand cmd = createDatabaseCommandFromAttribute();
            cmd.CommandType = CommandType.StoredProcedure;

            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd);

            // A result with fewer than four tables fails at the first missing index.
            m_premiumFyStartDateValues = new premiumFyStartDates(ds.Tables[DATATABLE_FY_START_DATE]); 
            m_ppAcademicYear1Values = new ppAcademicYears(ds.Tables[DATATABLE_ACAD_YEAR1]);
            m_ppAcademicYear2Values = new ppAcademicYears(ds.Tables[DATATABLE_ACAD_YEAR2]);
            m_premiumTypeValues = new premiumTypes(ds.Tables[DATATABLE_TYPE]);
        }



        [DatabaseCommand(PROC_Student_Search)]
		public void PopulateMembers( bool search, String xmlPath ) 
		{ 
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			// The timeout is in seconds, so the search may run for up to ten minutes.
			cmd.CommandTimeout = 600;
			
			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd);

			// Cleared first so rows from an earlier call do not remain alongside the reloaded
			// grid.
			this.PupilPremiumDetails.Value.Clear();
			this.PupilPremiumDetails.PopulateforMaintain(ds.Tables[DATATABLE_GRID]);
			
            // CreateReport passes false here. The whole DataSet, not only the grid table, is then
            // written to xmlPath as the report's source data.
            if (search == false)
            {
                ds.WriteXml(xmlPath);
            }
		}
		private void updateSearchedPersonids(string xmlpath, Hashtable selectedList)
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, loading does not fetch external DTDs or entities referenced by the
			// file.
			doc.XmlResolver = null;
			doc.Load(xmlpath);
			// The report data is expected under a NewDataSet root. If no such root is found, the
			// SelectedPupils element is built but never attached, and the file is saved without
			// it.
			XmlNodeList nodes = doc.SelectNodes("NewDataSet");
			XmlElement selectedPupilsnode = null;
			XmlElement selectedPupilnode;
			XmlElement personIdnode;
			XmlElement yearnode;
			XmlElement typenode;
			
			selectedPupilsnode = doc.CreateElement("SelectedPupils");
			PupilPremiumDetail pupilPremiumDetil;
			// Each value must be a PupilPremiumDetail. Its Pupil element holds the person id, only
			// the year part of its FY start date, and its premium type description. Hashtable
			// enumeration order is unspecified, so pupils appear in no fixed order.
			foreach (DictionaryEntry pair in selectedList)
			{
				pupilPremiumDetil = new PupilPremiumDetail();
				pupilPremiumDetil = pair.Value as PupilPremiumDetail;
			    selectedPupilnode =  doc.CreateElement("Pupil");
				personIdnode = doc.CreateElement("PersonId");
				personIdnode.InnerText = pupilPremiumDetil.PersonID.ToString();
				selectedPupilnode.AppendChild(personIdnode);

				yearnode = doc.CreateElement("Year");
				yearnode.InnerText = pupilPremiumDetil.PPFYStartDate.Year.ToString();
				selectedPupilnode.AppendChild(yearnode);
			
				typenode = doc.CreateElement("Type");
				typenode.InnerText = pupilPremiumDetil.PremiumTypeLookupAttribute.Value.Description;
				selectedPupilnode.AppendChild(typenode);

				selectedPupilsnode.AppendChild(selectedPupilnode);
			}
			if (nodes.Count > 0)
            {
				nodes[0].AppendChild(selectedPupilsnode);
            }
			doc.Save(xmlpath);
			
		}
		public void CreateReport(string path, Hashtable selectedList) 
		{
			// Quoting the slashes keeps them literal, so the date is always dd/MM/yyyy whatever
			// the current culture's date separator is.
			string reportDate =  DateTime.Now.ToString(@"dd'/'MM'/'yyyy");
			string dataXMLFileName = path + "\\PupilPremiumReport.xml";
			// Order matters here: the grid XML must be written before updateSearchedPersonids
			// reopens the same file to add the selected pupils, and both must finish before the
			// transform reads it.
			this.PopulateMembers(false,dataXMLFileName);			
			updateSearchedPersonids(dataXMLFileName, selectedList); 
			string SourceXMLFile = dataXMLFileName;
			string strLocalLinkSaveLocation  = "";
			strLocalLinkSaveLocation = path + "\\PupilPremiumReport.HTML";
			string outputDocument = strLocalLinkSaveLocation;
			
			XmlUrlResolver resolver = new XmlUrlResolver();
			// Enables the XSLT document() function and embedded script blocks for this stylesheet.
			XsltSettings settings = new XsltSettings(true, true);
			XsltArgumentList arguments = new XsltArgumentList();
			arguments.AddParam("reportDate", "", reportDate);
			arguments.AddParam("userName", "", Cache.CurrentUser.Login.ToString());

			XPathDocument xpathDocument = new XPathDocument(SourceXMLFile);
			// A relative file name, so the stylesheet is looked up against the process's current
			// directory when loaded.
			string transformFile = "Pupil_Premium_Report.xsl";

			XslCompiledTransform transform = new XslCompiledTransform();
			transform.Load(transformFile, settings, resolver);

			// A null encoding makes XmlTextWriter write UTF-8.
			XmlTextWriter myWriter = new XmlTextWriter(outputDocument, null);
			transformXML(transform, xpathDocument, arguments, myWriter, resolver);
			myWriter.Close();

			// Opens the HTML with the system's default handler. Afterwards the intermediate XML is
			// deleted, while the HTML file stays in path.
			Process.Start(outputDocument);
			
			if (File.Exists(dataXMLFileName))
			{
				File.Delete(dataXMLFileName);
			}
		}
		/// <summary>
		/// Writes the transformed output to the given writer; the caller closes it.
		/// </summary>
		private void transformXML(XslCompiledTransform transform, XPathDocument xpathDocument, XsltArgumentList arguments, XmlTextWriter outputDocument, XmlResolver resolver)
		{
			transform.Transform(xpathDocument, arguments, outputDocument);
		}

		[DatabaseCommand(PROC_Student_FETCH_BASIC_DETAILS)]
		public void PopulateBasicDetailsForMembers(int personId ) 
		{ 
			// A new table replaces any previous one on each call. Keys 0 to 4 hold the first five
			// columns of the first row of the first result table, so the procedure must return at
			// least one row with five columns or the indexing throws.
			HashtableBasicDetailsList = new Hashtable();  
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(cmd, "@person_id", personId);
			cmd.CommandTimeout = 600;
			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd);
			HashtableBasicDetailsList.Add(0,ds.Tables[0].Rows[0][0]);
			HashtableBasicDetailsList.Add(1,ds.Tables[0].Rows[0][1]);
			HashtableBasicDetailsList.Add(2,ds.Tables[0].Rows[0][2]);
			HashtableBasicDetailsList.Add(3,ds.Tables[0].Rows[0][3]);
			HashtableBasicDetailsList.Add(4,ds.Tables[0].Rows[0][4]);

		}

		/// <summary>
		/// Builds a new collection on each call, headed by an &lt;Any&gt; entry with id -1 and code
		/// *, followed by the cached FY start dates. Before populateLookups has run, only the
		/// &lt;Any&gt; entry is returned.
		/// </summary>
		public static SYMETRO.Entities.AbstractCollection getfyStartDateValues()
		{
			SYMETRO.Entities.premiumFyStartDate allAttribute = new SYMETRO.Entities.premiumFyStartDate(-1, "*", "<Any>");
			SYMETRO.Entities.AbstractCollection values = new SYMETRO.Entities.AbstractCollection();
			((SYMETRO.Entities.IIDCodeDescriptionEntityCollection)values).Add(allAttribute);

			if(m_premiumFyStartDateValues != null)
			{
				foreach(SYMETRO.Entities.premiumFyStartDate entity in m_premiumFyStartDateValues)
					((SYMETRO.Entities.IIDCodeDescriptionEntityCollection)values).Add( entity );
			}

			return values;		
		}
		public bool Changed()
		{
			return PupilPremiumDetails.Changed();
		}
		/// <summary>
		/// Discards grid edits; the null check skips this when the public details field has been
		/// set to null.
		/// </summary>
		public  void Undo()
		{ 
			if(PupilPremiumDetails != null)
				PupilPremiumDetails.UndoChanges();			
		}

		/// <summary>
		/// Same shape as getfyStartDateValues, drawing on the first academic year cache.
		/// </summary>
		public static SYMETRO.Entities.AbstractCollection getppAcademicYear1Values()
		{
			SYMETRO.Entities.ppAcademicYear allAttribute = new SYMETRO.Entities.ppAcademicYear(-1, "*", "<Any>");
			SYMETRO.Entities.AbstractCollection values = new SYMETRO.Entities.AbstractCollection();
			((SYMETRO.Entities.IIDCodeDescriptionEntityCollection)values).Add(allAttribute);

			if(m_ppAcademicYear1Values != null)
			{
				foreach(SYMETRO.Entities.ppAcademicYear entity in m_ppAcademicYear1Values)
					((SYMETRO.Entities.IIDCodeDescriptionEntityCollection)values).Add( entity );
			}

			return values;		
		}
		/// <summary>
		/// Same shape as getfyStartDateValues, drawing on the second academic year cache.
		/// </summary>
		public static SYMETRO.Entities.AbstractCollection getppAcademicYear2Values()
		{
			SYMETRO.Entities.ppAcademicYear allAttribute = new SYMETRO.Entities.ppAcademicYear(-1, "*", "<Any>");
			SYMETRO.Entities.AbstractCollection values = new SYMETRO.Entities.AbstractCollection();
			((SYMETRO.Entities.IIDCodeDescriptionEntityCollection)values).Add(allAttribute);

			if(m_ppAcademicYear2Values != null)
			{
				foreach(SYMETRO.Entities.ppAcademicYear entity in m_ppAcademicYear2Values)
					((SYMETRO.Entities.IIDCodeDescriptionEntityCollection)values).Add( entity );
			}

			return values;		
		}

		/// <summary>
		/// Same shape as getfyStartDateValues, drawing on the premium type cache.
		/// </summary>
		public static SYMETRO.Entities.AbstractCollection getPremiumTypes()
		{
			SYMETRO.Entities.premiumType allAttribute = new SYMETRO.Entities.premiumType(-1, "*", "<Any>");
			SYMETRO.Entities.AbstractCollection values = new SYMETRO.Entities.AbstractCollection();
			((SYMETRO.Entities.IIDCodeDescriptionEntityCollection)values).Add(allAttribute);

			if(m_premiumTypeValues != null)
			{
				foreach(SYMETRO.Entities.premiumType entity in m_premiumTypeValues)
					((SYMETRO.Entities.IIDCodeDescriptionEntityCollection)values).Add( entity );
			}

			return values;		
		}
       
		/// <summary>
		/// Sends the edited premium details and the chosen indicators in one call, and returns true
		/// whenever ExecuteNoResult completes without throwing.
		/// </summary>
		[DatabaseCommand(PROC_PUPIL_PEMIUM_UPDATE)]
		public bool Update() 
		{
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.CommandTimeout = 600;
			DatabaseCommandCreator.addCommandParameter(cmd, "@premium_data", this.PupilPremiumDetails.GetSaveXML());
			DatabaseCommandCreator.addCommandParameter(cmd, "@premium_indicator_data", this.GetPupilPremiumIndicatorXML());
			
			Cache.CurrentDatabase.ExecuteNoResult(cmd);
	
			return true;
		}
        /// <summary>
        /// Appends each chosen premium type value to one XML parameter, rendered with the column
        /// names from PupilPremiumDetail.XMLColumnNamesPPI.
        /// </summary>
        private string GetPupilPremiumIndicatorXML()
        {
            DatabaseXMLParameter xMLParameter = new DatabaseXMLParameter();
            foreach (int premiumTypeINT in this.ChosenPupilPremiumIndicator)
            {   
               xMLParameter.AppendData(premiumTypeINT);
            }
            return xMLParameter.XMLContent(Entities.PupilPremiumDetail.XMLColumnNamesPPI());
        }


        /// <summary>
        /// Fills the shared premiumTypes.PTForPPI list inside a transaction, and loads only if the
        /// procedure returned at least one table. A SystemException rolls back and is shown as an
        /// error status message rather than rethrown, so callers receive no exception.
        /// </summary>
        [DatabaseCommand(PROC_POPULATE_PUPIL_PREMIUM_Type_Indicator_LOOKUP)]
        public void LoadPremiumIndicators()
        {
            using (DatabaseTransaction dbT = new DatabaseTransaction())
            {
                try
                {
                    IDbCommand cmd;
                    DataSet ds;
                    cmd = this.createDatabaseCommandFromAttribute();
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.CommandTimeout = 600;

                    ds = Cache.CurrentDatabase.RetrieveDataSet(cmd);
                    if (ds.Tables.Count > 0)
                    {
                        premiumTypes.PTForPPI.Load(ds.Tables[0]);
                    }
                    dbT.Commit();
                }
                catch (System.SystemException e)
                {
                    dbT.RollBack();
                    Cache.StatusMessage(e.Message.ToString(), UserMessageEventEnum.Category_Error);
                }
            }
        }
	}
}
