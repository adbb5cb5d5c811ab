using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Reflection;
using System.Data;
using System.Collections.Generic;

using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using SYMETRO.XMLServices;

namespace SYMETRO.Processes.Admissions
{
	/// <summary>
	/// BasicAslEntry is the business class for dealing with data entry for an ASL.
	/// It provides lookup services used by the user interface and methods that 
	/// save, load and delete application data.
	/// </summary>
	public class BasicAslEntry : AbstractAsl, IXmlReport
	{
		#region "Constructors"
		/// <summary>
		/// Static constructor. Sets up a cache of the lookup items.
		/// </summary>
		static BasicAslEntry()
		{
			// This runs once per AppDomain before first use. It fills the lookup cache and
			// registers the exception type so Confirm can raise it.
			LookupCache.Populate();
			// Register the InvalidIntakeGroupException as a raisable exception used on Confirm().
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(InvalidIntakeGroupException));
		}

        /// <summary>
        /// Default constructor, initialises ColumnHeaders list
        /// </summary>
        public BasicAslEntry()
        {
            // Starts as an empty list, so the report writes an empty ColumnHeaders element unless
            // headers are added.
            this.ColumnHeaders = new List<string>();
        }
		#endregion
		/// <summary>
		/// Enforces underlying permissions 
		/// </summary>
		protected override void CheckProcessPermissions()
		{
			if (Cache.ProcessAvailable("ADMRoutinesASLDataEntry") == false) 
			{
				throw new ProcessUnavailableException("You do not have rights to view this process"); 
			}
		}

		/// <summary>
		/// Gets an instance of the BasicAslEntry class for CHI clients to use.
		/// </summary>
		public static BasicAslEntry Instance
		{
			// The single instance is created by the static field initializer.
			get { return instance; }
		}

		
		/// <summary>
		/// Public method to allow CHI clients to create (what would normally be a private) ASLData  object
		/// </summary>
		/// <param name="intakeGroup">The intake group to load.</param>
		/// <returns>The ASL data for the intake group.</returns>
		public ASLData Load(IntakeGroup intakeGroup)
		{
			DataSet results = LoadIntakeGroup(intakeGroup.ID);

			ASLData aslData = new ASLData(intakeGroup);

			aslData.Populate(results);

			// An intake group with no qualifying members is rejected here rather than handed on as
			// empty data.
			if (aslData.Members.Count == 0)
			{
				throw new DataException("This intake group contains no members who have an application reference and a status of applied.");
			}

			return aslData;
		}


		/// <summary>
		/// Generates a snapshot of the application as XML
		/// </summary>
		/// <param name="writer">The TextWriter to put the XML to</param>
		public void GenerateXml(XmlTextWriter writer)
		{
			writer.WriteStartElement("IntakeGroup");
			writer.WriteString(this.SelectedIntakeGroup.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("Band");
			writer.WriteString(this.SelectedBand.Description);
			writer.WriteEndElement();

            // The column headers are written before Members, in list order.
            this.writeDynamicColumnHeadersForReport(writer);

			// Add each member
			writer.WriteStartElement("Members");
			foreach (ASLEntryItem application in this.SelectedBand.Items)
			{
				writer.WriteStartElement("Member");

				writer.WriteStartElement("Late");
				writer.WriteString(application.LateString);
				writer.WriteEndElement();

				writer.WriteStartElement("Surname");
				writer.WriteString(application.Surname);
				writer.WriteEndElement();

				writer.WriteStartElement("Forename");
				writer.WriteString(application.Forename);
				writer.WriteEndElement();

				writer.WriteStartElement("PriorityGroup");
				writer.WriteString(application.PolicyCriterion.CompositeDescription);
				writer.WriteEndElement();

				writer.WriteStartElement("Rank");
				writer.WriteString(application.RankAttribute.Value.ToString());
				writer.WriteEndElement();

				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

        /// <summary>
        /// Writes a set of dynamic column headers to the output writer
        /// </summary>
        /// <param name="writer">The writer the column headers are written to.</param>
        private void writeDynamicColumnHeadersForReport(XmlTextWriter writer)
        {
            writer.WriteStartElement("ColumnHeaders");
            foreach (string headerTxt in this.ColumnHeaders)
            {
                writer.WriteStartElement("ColumnHeader");
                writer.WriteString(headerTxt);
                writer.WriteEndElement();
            }            
            writer.WriteEndElement();
        }

		#region Reporting defs

		/// <summary>
		/// Describes any reports available via this instance
		/// </summary>
		/// <returns>The names of the available reports.</returns>
		/// <remarks>
		/// Each report will be identified by an integer index from zero to a
		/// maximum selfdetermined by the calling class by reading the *Count
		/// property of this class instance.
		/// </remarks>
		public string[] PredefinedReports()
		{
			string[] reportNames = null;
			
			// Work out individual report names
			this.m_ReportNames = REPORT_NAME;
			// PredefinedReport reads m_Reports, so this must run first.
			this.m_Reports = XSL_NAME;
			
			// Only one report is described, so every index loads the same transform.
			reportNames = new string[] {this.m_ReportNames};
		
			return reportNames;
		}

		/// <summary>
		/// Accesses a report by index
		/// </summary>
		/// <param name="iIndex">The report to look for</param>
		/// <returns>An instance of a System.Xml.Xsl.XslTransform</returns>
		public XslTransform PredefinedReport(int iIndex)
		{			
			Assembly asmMe = this.GetType().Assembly;
			// The resource name is the reports namespace prefix joined to the XSLT file name.
			Stream sReportStream = asmMe.GetManifestResourceStream("SYMETRO.Processes.Admissions.AdmissionsReports."+this.m_Reports);
			XslTransform transform = new XslTransform();
			transform.Load(new XmlTextReader(sReportStream), null, asmMe.Evidence);
			return transform;
		}

		private string m_ReportNames;
		private string m_Reports;
		
		#endregion

        /// <summary>
        /// Gets or sets the currently selected band that we are entering the pupil category into.
        /// </summary>
        public ASLEntryBand SelectedBand { get; set; }

        /// <summary>
        /// Gets or sets a collection of 'dynamic' column headers that can be defined for an XML extract.
        /// </summary>
        public List<string> ColumnHeaders { get; set; }

        /// <summary>
        /// Gets or sets the currently selected intake group that we are entering the category on.
        /// </summary>
        public IntakeGroup SelectedIntakeGroup { get; set; }



		#region "Constants"
		///<summary>
		/// Name of Report
		/// </summary>
		private const string REPORT_NAME = "ASL Data Entry";
		
		/// <summary>
		/// Name of the XSL transform to describe the output of the report
		/// </summary>
		private const string XSL_NAME = "ASLDataEntry.xslt";
		#endregion

		/// <summary>
		/// Singleton instance of the BasicAslEntry class.
		/// </summary>
		private static BasicAslEntry instance =  new BasicAslEntry();
	}
}
