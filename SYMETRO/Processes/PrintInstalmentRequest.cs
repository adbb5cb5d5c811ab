using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using SYMETRO.Entities;
using System.Xml;

namespace SYMETRO.Processes
{
	/// <summary>
	/// OMLTags class declares all the tags required to
	/// generate dynamic tables and its data.
	/// </summary>
	public class OMLTags
	{
		private OMLTags()
		{
		}

		/// <summary>
		/// Tag declarations for start, and end of body tag
		/// </summary>
		public static string START_BODY_TAG = "<w:body>";
		public static string END_BODY_TAG = "</w:body>";
		/// <summary>
		/// Tag declaration for Body name
		/// </summary>
		public static string BODY_TAG_NAME = "w:body";

		/// <summary>
		/// Tag declarations for start and end of table generation
		/// </summary>
		public static string START_TABLE_TAG = "<w:tbl";
		public static string END_TABLE_TAG = "</w:tbl>";
		public static string START_TABLE_ROW_COLUMN_TAG = "<w:tc>";
		public static string END_TABLE_ROW_COLUMN_TAG = "<w:tc>";

		/// <summary>
		/// Tag declarations for start and end of section generation
		/// </summary>
		public static string START_SECTION_TAG = "<wx:sect";
		public static string END_SECTION_TAG = "</wx:sect>";

		/// <summary>
		/// Tag declarations for start and end of row generation
		/// </summary>
		public static string START_ROW_TAG = "<w:tr";
		public static string END_ROW_TAG = "</w:tr>";

		/// <summary>
		/// Tag declaration for a line of text
		/// </summary>
		public static string START_LINE_TAG = "w:t";

		/// <summary>
		/// Tag declarations for triggering additional template expansion
		/// </summary>
		public static string INSERT_PAGE_BREAK = "<w:pPr><w:pageBreakBefore /></w:pPr>";
		public static string INSERT_LINE_BREAK = "<w:p></w:p>";

		public static string TAG_BEGINNING = "&lt;&lt;";
		public static string TAG_ENDING = "&gt;&gt;";

		/// <summary>
		/// Tag declaration for identifying the heading table of
		///	the report
		/// </summary>
		public static string TAG_FOR_HEADING_IDENTIFICATION = TAG_BEGINNING + "H" + TAG_ENDING;

		/// <summary>
		/// Tag declaration for identifying the start of the footer of
		///	the report
		/// </summary>
		public static string TAG_FOR_FOOTER_TAG_IDENTIFICATION = TAG_BEGINNING + "FooterStart" + TAG_ENDING;

		/// <summary>
		/// Tag declaration for identifying the end of the header of
		///	the report
		/// </summary>
		public static string TAG_FOR_HEADER_TEMPLATE_IDENTIFICATION = TAG_BEGINNING + "HeaderEnd" + TAG_ENDING;

		/// <summary>
		/// Tag declaration for identifying the address table of
		///	the report
		/// </summary>
		public static string TAG_FOR_ADDRESSTAGS_IDENTIFICATION = TAG_BEGINNING + "ADR" + TAG_ENDING;
	}
	/// <summary>
	/// Generates and prints instalment request forms.
	/// </summary>
	public class PrintInstalmentRequest
	{

		public ValidationErrors Errors
		{
			get
			{
				return errors;
			}
		}

		private ValidationErrors errors = new ValidationErrors();

		string xml_file_for_report_preview = Path.GetTempPath() + "\\"+"ReportFile.xml";

		string template_file = Path.GetTempPath() + "\\"+"FeesCustomRptTemplate.xml";

		string base_template_file_xml_DDInstalment = Path.GetTempPath() + "\\"+"FeesCustomRepBaseTemplateForDD.xml";

		string base_template_file_xml_SOInstalment = Path.GetTempPath() + "\\"+"FeesCustomRepBaseTemplateForSO.xml";

		System.Text.StringBuilder filesToBePrinted = new System.Text.StringBuilder();

		System.Collections.Specialized.StringDictionary billsSavedasFiles = new System.Collections.Specialized.StringDictionary();

		public PrintInstalmentRequest()
		{
		}

		/// <summary>
		/// Returns false if the report file cannot be written or the documents cannot be printed
		/// </summary>
		/// <param name="instalmentData">Instalments to be printed</param>
		/// <param name="reportType">Type of report whose tags are used</param>
		/// <param name="preview">indicates isPreview</param>
		/// <returns></returns>
		public bool GenerateInstalmentForms ( FeesFinancialRelationships instalmentData, int reportType, bool preview )
		{
			// An empty instalment list, or a failed Office setup, returns true without writing or
			// printing anything.
			if ( instalmentData.Value.Count > 0 && OfficeApplication.Setup() )
			{
				string fileToBeLauched = string.Empty;

				StreamReader sr = new StreamReader(template_file);

				string templateContent = sr.ReadToEnd();

				sr.Close();

				Hashtable uniqueTags = new Hashtable( );
				CustomTagsForReports cstRP = new CustomTagsForReports();
				cstRP.FillTags( reportType, uniqueTags );

				// A w:attachedTemplate element, when present, has its reference replaced with an
				// empty value so the generated files do not point at the template that produced
				// them.
				int locStartAttachedTag = templateContent.IndexOf( "<w:attachedTemplate " );
				if ( locStartAttachedTag > -1 )
				{
				int locEndAttachedTag = templateContent.IndexOf( "/>", locStartAttachedTag ) + "/>".Length;
				string attachedTemplateTag = templateContent.Substring(
					locStartAttachedTag, locEndAttachedTag - locStartAttachedTag );
				templateContent = templateContent.Replace(
					attachedTemplateTag, "<w:attachedTemplate w:val=\"\" />");
				}

				fileToBeLauched = xml_file_for_report_preview;

				try
				{
					// The template is copied over the preview file first, so a locked preview file
					// is reported as an error before any content is generated. The copy is then
					// overwritten by the writer below.
					File.Copy( template_file, fileToBeLauched, true);
				}
				catch(System.IO.IOException)
				{
					string message = Cache.UserInterfaceLabel("File is in use by another process.");
					this.Errors.Add( new ValidationError ( message, null, null) );
					Cache.StatusMessage ( message, UserMessageEventEnum.Error );
					return false;
				}

				System.Text.StringBuilder xml_sr = new System.Text.StringBuilder(templateContent);
				System.Text.StringBuilder xml_sw = new System.Text.StringBuilder();
				xml_sw.Append( GenerateInstalmentReport( xml_sr, xml_sw, instalmentData, uniqueTags, reportType, preview ) );

				System.IO.StreamWriter wr = new System.IO.StreamWriter( fileToBeLauched );

				wr.Write( xml_sw.ToString() );
				wr.Flush();
				wr.Close();
				wr = null;

				if ( preview )
				{
					OfficeApplication.Launch( fileToBeLauched, OfficeDocumentTypeEnum.Word );

				}
				else
				{
					// The list is '*'-separated with a trailing '*', so the split always ends in
					// one empty entry.
					string[] arrs = filesToBePrinted.ToString().Split( "*".ToCharArray() );
					if( OfficeApplication.PrintDocuments( arrs ) )
					{
						Cache.StatusMessage( "Document sent to the printer successfully.", UserMessageEventEnum.Information );
					}
					else
					{
						string message = Cache.UserInterfaceLabel("Please check printer settings");
						this.Errors.Add( new ValidationError ( message, null, null) );
						Cache.StatusMessage ( message, UserMessageEventEnum.Error );
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Splices the template body to find the tables
		/// </summary>
		/// <param name="bodyNodeCopy">String of the template body</param>
		/// <param name="allTableTemplates">table containing the templates</param>
		/// <returns></returns>
		private int locateTables ( string bodyNodeCopy, System.Collections.Specialized.StringDictionary allTableTemplates )
		{
			int totalTables = 0;
			try
			{
				// Only table tags followed by a space are matched. Each table found is removed
				// from the working copy, so the next IndexOf finds the next table. Replace also
				// removes any identical copies of that table.
				while( bodyNodeCopy.IndexOf( OMLTags.START_TABLE_TAG + " " ) > -1 )
				{
					int locStartTable = bodyNodeCopy.IndexOf( OMLTags.START_TABLE_TAG + " " );
					int locEndTable = bodyNodeCopy.IndexOf( OMLTags.END_TABLE_TAG ) + OMLTags.END_TABLE_TAG.Length;
					string tableTemplate = bodyNodeCopy.Substring( locStartTable, locEndTable - locStartTable );

					// A second heading table throws ArgumentException on Add, which is caught
					// below. Only the first address table is kept because ContainsKey is checked
					// first.
					if ( tableTemplate.IndexOf( OMLTags.TAG_FOR_HEADING_IDENTIFICATION ) > -1 )
					{
						allTableTemplates.Add(
							OMLTags.TAG_FOR_HEADING_IDENTIFICATION,
							tableTemplate );
					}
					else if
					(
						tableTemplate.IndexOf( OMLTags.TAG_FOR_ADDRESSTAGS_IDENTIFICATION ) > -1
						&&
						!allTableTemplates.ContainsKey ( OMLTags.TAG_FOR_ADDRESSTAGS_IDENTIFICATION )
					)
					{
						allTableTemplates.Add
							(
								OMLTags.TAG_FOR_ADDRESSTAGS_IDENTIFICATION,
								tableTemplate
							);
					}
					bodyNodeCopy = bodyNodeCopy.Replace(
						tableTemplate, string.Empty );
				}
			}
			catch( System.ArgumentException a )
			{
				string templatename = string.Empty;

				// StringDictionary keys are stored in lower case, so the duplicate key is searched
				// for in lower case in the exception message.
				if( a.Message.IndexOf( OMLTags.TAG_FOR_ADDRESSTAGS_IDENTIFICATION.ToLower() ) > -1 )
				{
					templatename = "address";
				}

				string message = Cache.UserInterfaceLabel("There are more than one " + templatename + " sections in the default template");
				this.Errors.Add( new ValidationError ( message, null, null) );
				Cache.StatusMessage ( message, UserMessageEventEnum.Error );

				// The error is reported to the user and then rethrown, so report generation stops.
				throw;
			}

			return totalTables;
		}

		/// <summary>
		/// Fills the replaceable tables and their rows with identification tags
		/// </summary>
		/// <param name="allTableTemplates">Holds all the tables</param>
		/// <param name="allTableTemplatesReplace">Holds the file to which replaceable table is to be written</param>
		/// <param name="allRowTemplateWithTags">Holds all the rows of the table with all indentification tags</param>
		private void FillTemplatesToBeReplaced ( System.Collections.Specialized.StringDictionary allTableTemplates,
			System.Collections.Specialized.StringDictionary allTableTemplatesReplace, System.Collections.Specialized.StringDictionary allRowTemplateWithTags )
		{

			foreach ( System.Collections.DictionaryEntry entry in allTableTemplates )
			{
				string tempTableTemplate = entry.Value.ToString();
				// The first row of each table is taken as the row template, with its tags still in
				// it.
				int locStartRow = tempTableTemplate.IndexOf( OMLTags.START_ROW_TAG );
				int locEndRow = tempTableTemplate.IndexOf( OMLTags.END_ROW_TAG ) + OMLTags.END_ROW_TAG.Length;

				string tempRow = tempTableTemplate.Substring( locStartRow, locEndRow - locStartRow );

				allRowTemplateWithTags.Add( entry.Key.ToString(), tempRow );

				// The first cell of the table is always removed.
				int locStartCol = tempTableTemplate.IndexOf( OMLTags.START_TABLE_ROW_COLUMN_TAG );
				int locEndCol = tempTableTemplate.IndexOf( "</w:tc>" ) + "</w:tc>".Length;

				string SingleRow = tempTableTemplate.Substring( locStartCol, locEndCol - locStartCol );

				tempTableTemplate = tempTableTemplate.Replace(
					SingleRow, string.Empty );

				// The last remaining cell is removed only if it holds the table's identification
				// tag, compared without regard to case.
				locStartCol = tempTableTemplate.LastIndexOf( OMLTags.START_TABLE_ROW_COLUMN_TAG );
				locEndCol = tempTableTemplate.LastIndexOf( "</w:tc>" ) + "</w:tc>".Length;

				SingleRow = tempTableTemplate.Substring( locStartCol, locEndCol - locStartCol );

				if( System.Globalization.CultureInfo.CurrentCulture.CompareInfo.IndexOf( SingleRow, entry.Key.ToString(),  System.Globalization.CompareOptions.IgnoreCase ) > -1 )
				{
					tempTableTemplate = tempTableTemplate.Replace(
						SingleRow, string.Empty );
				}
				allTableTemplatesReplace.Add( entry.Key.ToString(), tempTableTemplate );

			}
		}

        /// <summary>
        /// A procedure to remove all one-off custom table identification tags from the Word XML
        /// </summary>
        /// <param name="reportContents"></param>
        private void RemoveIdentificationColumns(System.Text.StringBuilder reportContents)
        {
            reportContents.Replace(OMLTags.TAG_FOR_ADDRESSTAGS_IDENTIFICATION, string.Empty);
            reportContents.Replace(OMLTags.TAG_FOR_HEADER_TEMPLATE_IDENTIFICATION, string.Empty);
            reportContents.Replace(OMLTags.TAG_FOR_FOOTER_TAG_IDENTIFICATION, string.Empty);
        }

		private void writeDocToFile( StringBuilder docxml, string id )
		{
			// One file is written per payer link id in the temp folder. A repeated id overwrites
			// the earlier file but appends its path to the print list again.
			string file = System.IO.Path.GetTempPath() + "Instalment" + id + ".xml";
			StreamWriter wr = new StreamWriter( file );
			wr.Write( docxml.ToString() );
			wr.Flush();
			wr.Close();
			wr = null;
			filesToBePrinted.Append( file + '*' );
		}

		/// <summary>
		/// This will fill all the tables with thier table row
		///	templates
		/// </summary>
		/// <param name="allRowTemplates">holding all rows without
		/// identification tags</param>
		/// <param name="allTableTemplatesReplace">holds the 
		/// replaceable tables + their rows</param>
		private void FillRowTemplates( System.Collections.Specialized.StringDictionary allRowTemplates,
			System.Collections.Specialized.StringDictionary allTableTemplatesReplace )
		{
			foreach ( System.Collections.DictionaryEntry entry in allTableTemplatesReplace )
			{
				string tempTableTemplate = entry.Value.ToString();

				int locStart = tempTableTemplate.IndexOf( OMLTags.START_ROW_TAG );
				int locEnd = tempTableTemplate.IndexOf( OMLTags.END_ROW_TAG ) + OMLTags.END_ROW_TAG.Length;

				// Tables that have no row left after trimming get no row template.
				if ( locStart > -1 )
				{
					string tempRow = tempTableTemplate.Substring( locStart, locEnd - locStart );

					allRowTemplates.Add( entry.Key.ToString(), tempRow );
				}
			}
		}


		/// <summary>
		/// Generate the Report, for each parent entity.
		/// </summary>
		/// <param name="reportTemplate">The XML template</param> 
		/// <returns></returns>
		public string GenerateInstalmentReport
			(
				System.Text.StringBuilder reportTemplate,
				System.Text.StringBuilder sbXMLString,
				FeesFinancialRelationships instalmentData,
				Hashtable tagsToBeReplaced,
				int reportType,
				bool preview
			)
		{
			StringBuilder sb = new StringBuilder();

			// The print list and saved files are cleared, so a repeated call does not print files
			// from an earlier run.
			filesToBePrinted.Remove(0, filesToBePrinted.Length);
			billsSavedasFiles.Clear();

			// The header is everything before "<w:body", so it also covers a body tag that has
			// attributes. A plain body start tag is then appended.
			string headerPart = reportTemplate.ToString().Substring( 0, reportTemplate.ToString().IndexOf( "<w:body" ) );

			headerPart += OMLTags.START_BODY_TAG;

			int footerStart = reportTemplate.ToString().IndexOf( OMLTags.END_BODY_TAG );
		
			string footerSection = reportTemplate.ToString().Substring( footerStart, reportTemplate.Length - footerStart );


			// When the header opens w:div or w:divs without closing it, the footer is rebuilt so
			// that the wrappers are closed. This replaces the footer taken from the template.
			if( headerPart.IndexOf("</w:div") == -1 && headerPart.IndexOf("<w:div ") > -1 )
			{
				footerSection = OMLTags.END_BODY_TAG + "</w:div>";
			}

			if( headerPart.IndexOf("</w:divs>") == -1 && headerPart.IndexOf("<w:divs>") > -1 )
			{
				footerSection += "</w:divs></w:wordDocument>";
			}


			sb.Append( headerPart );

			XmlDocument xdoc = new XmlDocument();
			
			xdoc.LoadXml( reportTemplate.ToString() );

			XmlNode xBodyNode = xdoc.GetElementsByTagName( OMLTags.BODY_TAG_NAME )[0]; // Body node...

			StringDictionary allTableTemplates = new StringDictionary();
			StringDictionary allTableTemplatesReplace = new StringDictionary();
			StringDictionary allTableRowTemplates = new StringDictionary();
			StringDictionary allRowTemplateWithTags = new StringDictionary();

			this.locateTables( xBodyNode.InnerXml, allTableTemplates );
			this.FillTemplatesToBeReplaced( allTableTemplates, allTableTemplatesReplace, allRowTemplateWithTags );
			this.FillRowTemplates( allTableRowTemplates, allTableTemplatesReplace );

			int locStartHeading = xBodyNode.InnerXml.IndexOf( OMLTags.TAG_FOR_HEADER_TEMPLATE_IDENTIFICATION );
			int totalLines = ( SYMETRO.Entities.FeesCache.ParameterBilling ).BillLinesNumberAttribute.Value;

			if (locStartHeading > -1)
			{
				xBodyNode.InnerXml.Substring(
					0, xBodyNode.InnerXml.LastIndexOf("<w:p ", locStartHeading ));
			}

			string footertagswithMarks = string.Empty;
			if ( xBodyNode.InnerXml.IndexOf ( OMLTags.TAG_FOR_FOOTER_TAG_IDENTIFICATION ) > -1 )
			{
				// The footer content starts after the footer marker and the "</w:t></w:r></w:p>"
				// that closes the marker's paragraph (18 characters).
				footertagswithMarks = xBodyNode.InnerXml.Substring(
					 xBodyNode.InnerXml.IndexOf ( OMLTags.TAG_FOR_FOOTER_TAG_IDENTIFICATION )
					 +
					 OMLTags.TAG_FOR_FOOTER_TAG_IDENTIFICATION.Length
					 +
					 "</w:t></w:r></w:p>".Length );
				
				// The footer ends at the last paragraph close, so nothing after it is repeated
				// with each copy.
				if( footertagswithMarks.LastIndexOf ( "</w:p>" ) > -1 )
				{
					footertagswithMarks = footertagswithMarks.Substring ( 0, footertagswithMarks.LastIndexOf ( "</w:p>" ) + "</w:p>".Length );

					if( footertagswithMarks == "<w:p " )
					{
						footertagswithMarks = "<w:p />";
					}
				}

				// The section close is removed from the footer so that a repeated copy of the body
				// does not close the section early.
				if ( footertagswithMarks.IndexOf ( "</wx:sect>" ) > -1 )
				{
					footertagswithMarks = footertagswithMarks.Remove ( footertagswithMarks.IndexOf( "</wx:sect>"), "</wx:sect>".Length );
				}

			}
			string displayFooter = footertagswithMarks.Replace ( "&lt;&lt;BillNotes&gt;&gt;", string.Empty );
			// Every page except the last shows "Continued" in place of the total bill amount, and
			// the bill notes are hidden.
			displayFooter = displayFooter.Replace ( "&lt;&lt;TotalBillAmount&gt;&gt;", "Continued" );

			// "Continued" is shown only once: the balance is blanked if the amount already shows
			// it, and otherwise the balance shows it.
			if ( displayFooter.ToString ().IndexOf ( "Continued" ) > -1 )
			{
				displayFooter = displayFooter.Replace ( "&lt;&lt;TotalBalance&gt;&gt;", string.Empty );
			}
			else
			{
				displayFooter = displayFooter.Replace ( "&lt;&lt;TotalBalance&gt;&gt;", "Continued" );
			}

			int i = 0;
			int j = 0;
			int prevpayerlinkid = -1;
			// One copy of the whole body is written per instalment. The list is expected to be
			// grouped by payer, because a change of payer link id is what starts a new document.
			foreach( FeesFinancialRelationship instalment in instalmentData.Value )
			{
				i++;
				j = instalment.PayerPayForLinkId;
				// A payer link id of 0 never starts a new document or page. It joins the output of
				// the previous payer.
				if( j != prevpayerlinkid && j != 0 && prevpayerlinkid != -1 )
				{
					// The payer's last instalment gets the real footer tags back.
					if ( footertagswithMarks.Length > 0 )
						sb.Replace( displayFooter, footertagswithMarks, sb.ToString().LastIndexOf( displayFooter ), displayFooter.Length );
					if ( preview == false )
					{
						// When printing, each payer's document is closed with the footer, written
						// to its own file, and then restarted with the header.
						sb.Append( footerSection );
						this.RemoveIdentificationColumns ( sb );
						writeDocToFile( sb, prevpayerlinkid.ToString() );
						sb.Remove( 0, sb.Length );
						sb.Append( headerPart );
					}
					else
					{
						// A preview keeps all payers in one document, with a page break between
						// payers.
						sb.Append( OMLTags.INSERT_PAGE_BREAK );
					}
				}
				sb.Append( footertagswithMarks.Length > 0 ? xBodyNode.InnerXml.Replace(footertagswithMarks,displayFooter ) : xBodyNode.InnerXml );

				// The last instalment gets the real footer tags back. The replace is limited to
				// the final occurrence, so the payer's earlier copies keep "Continued".
				if( i == instalmentData.Value.Count && footertagswithMarks.Length > 0 )
				{
					int stFooter = sb.ToString().LastIndexOf( displayFooter );
					int lenOfTag1 = displayFooter.Length;
					sb.Replace( displayFooter, footertagswithMarks, stFooter, lenOfTag1 );
				}

				prevpayerlinkid = j;
			} // Each bill...
				
			// The final document is closed here. Its file is named after the last payer link id
			// seen.
			sb.Append( footerSection );
			this.RemoveIdentificationColumns ( sb );
			if ( preview == false )
			{
				writeDocToFile( sb, j.ToString() );
			}

			return sb.ToString();
		}
	}
}
