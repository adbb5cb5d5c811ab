using System;
using System.IO;
using System.Data;
using System.Threading;
using System.Xml;
using System.Xml.Schema;
using System.Text;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using CommandCreator = SYMETRO.Entities.DatabaseCommandCreator;
using SYMETRO.Utilities.XmlValidator;
using System.Collections;
using System.Runtime.CompilerServices;

namespace SYMETRO.Processes.Admissions
{
	/// <summary>
	/// Base for exporting allocation data as one validated XML file per band; subclasses set the
	/// fields and call StartExport.
	/// </summary>
	public abstract class AbstractExportAsl: ProcessBase
	{
		protected const string m_permissionError = "You do not have rights to view this process";

		protected string m_exportPath;
		protected IntakeGroup m_intakeGroup;
		protected ASLExportCompleteCallBack m_exportCompleteCallBack;
		protected ASLExportResult m_result;
		protected ASLData m_aslData;

		protected abstract void CheckProcessPermissions();

		public abstract ASLExportResult Export(string m_exportPath, IntakeGroup m_intakeGroup);

		public AbstractExportAsl()
		{
			// Permission checks run from the base constructor, before any subclass field is set.
			CheckProcessPermissions();
		}
		#region Exporting
		// Start a new thread to runn the validation code and export the asl files.
		protected void StartExport()
		{
			// The export runs on a separate thread; results come back only through m_result and
			// the callback.
			Thread exportThread = new Thread(new ThreadStart(DoExport));

			exportThread.Start();
		}

		// Entry point of the new thread which runs validation and produces asl xml files.
		protected void DoExport()
		{
			// get all the data for the intake group and export to xml, one file per band, return the result
			if (m_exportPath == null)
				throw new ArgumentNullException("m_exportPath");

			// These checks throw on the export thread, so the callback is not raised when a field
			// is missing.
			if (m_intakeGroup == null)
				throw new ArgumentNullException("m_intakeGroup");

			ArrayList errors = new ArrayList();
			Hashtable filesToWrite = new Hashtable();

			// When the data checks fail, no files are built and the result carries only those
			// errors.
			if (ValidateAslData(errors))
			{
				try
				{
					// Keep track of the number of application written across all files.
					int appsWritten = 0;

                    foreach (ASLEntryBand band in m_aslData.Bands)
                    {
                        using (MemoryStream stream = new MemoryStream())
                        {
                            // The last argument is true only when there is more than one band.
                            ASLFileWriter writer = new ASLFileWriter(new XmlTextWriter(stream, System.Text.Encoding.UTF8), m_intakeGroup, m_aslData, band, (m_aslData.Bands.Count > 1));
                            appsWritten += writer.WriteAslFile();

                            // The first band with a writer error, validation error or missing
                            // filename stops the loop.
                            if (writer.Errors.Length == 0)
                            {
                                XmlDocument doc = LoadExportDocument(stream);

                                ValidateAslFile(doc, errors);

                                if (errors.Count > 0)
                                    break;

                                // A serial number is taken and committed for each band before any
                                // file is written, so a later failure still uses up the numbers
                                // already taken.
                                string filename = GenerateFilename(m_intakeGroup, errors);

                                if (filename == null)
                                    break;

                                filename = Path.Combine(m_exportPath, filename);
                                filesToWrite.Add(filename, doc);
                            }
                            else
                            {
                                errors.AddRange(writer.Errors);
                                break;
                            }
                        }
                    }

					// No Validation errors move the new asl files into place.
					if (errors.Count == 0)
					{
						// Files are saved only once every band has passed, so a failed export
						// writes nothing; a save failing midway can leave earlier files written.
						foreach (DictionaryEntry entry in filesToWrite)
						{
							((XmlDocument)entry.Value).Save((string)entry.Key);
						}
					}

					// Log a warning if there were no applications exported
					if (appsWritten == 0)
					{
						// Log a message that says the export file was generated without any application.
						errors.Add("The system has created an ASL File but applications within the file have not been ranked as they have not met any application criteria. If you have not entered the appropriate application criteria for each application, please enter the criteria before regenerating the ASL file.");
					}
				}
				catch(Exception caughtException)
				{
					errors.Add(string.Format("An unexpected error occurred while exporting the ASL file. {0}", caughtException.Message));
				}
			}

			// File names are returned even when errors stopped the save, so callers should check
			// errors before trusting the file list.
			m_result = new ASLExportResult((string[])errors.ToArray(typeof(string)), (string[])new ArrayList(filesToWrite.Keys).ToArray(typeof(string)));

			if (m_exportCompleteCallBack != null)
			{
				m_exportCompleteCallBack(m_result);
			}
        }

		// Loads a memory stream into an xml document
		private XmlDocument LoadExportDocument(MemoryStream xmlStream)
		{
			if (xmlStream == null)
				throw new ArgumentNullException("xmlStream");

			// The writer filled the stream, so it is rewound before reading or the load would
			// start at the end.
			xmlStream.Flush();
			xmlStream.Position = 0;
			XmlDocument doc = new XmlDocument();
			doc.Load(xmlStream);
			return doc;
		}

		// Check to ensure the data we are exporting is valid.
		private bool ValidateAslData(IList errors)
		{
			// Checks are ordered and only the first failing one is reported.
			bool result = false;

			if (m_aslData.Members.Count == 0)
			{
				errors.Add("There are no applications in the intake group you selected.");
			}
			else if (m_aslData.PriorityGroups.Count == 0)
			{
				errors.Add("There are no criteria for this intake group.");
			}
			else if (!m_aslData.Valid())
			{
				errors.Add("You have not completed setting up your ASL file. Please clear all warnings in the ASL data entry screen.");
			}
			else
			{
				result = true;
			}

			return result;
		}

		// Validate the xml document produced by the export
		private void ValidateAslFile(XmlDocument doc, IList errors)
		{
			ErrorCollection validationErrors = CodesOfPracticeFileValidation.ValidateAslFile(doc);

			// Add validation errors to the list of errors returned from the export.
			if (validationErrors.Count > 0)
			{
				// Add a new error that says there were errors then add the rest.
				errors.Add("There was a problem validating the asl file.");

				foreach (Error error in validationErrors)
				{
					errors.Add(error.Message);
				}
			}
		}

		// Generate the export filename for this school and intake group
		// An error will be added to errors.
		private string GenerateFilename(IntakeGroup group, IList errors)
		{
			string filename = null;
			string destinationSchool = Cache.CurrentSchool.LEANumber + Cache.CurrentSchool.SchoolNumber;
			string type = "ASL";
			string destinationLEA = Cache.CurrentSchool.LEANumber + "LLLL";
			// Two-digit year taken from a four-digit format, e.g. 2009 gives "09".
			string year = string.Format("{0:d4}", group.AdmissionYear.Year).Substring(2, 2);

			int nextSerial;

            DatabaseTransaction transaction = new DatabaseTransaction();
            try
            {
                nextSerial = GetNextFileSerial(type, destinationSchool, destinationLEA, year);

                // Serials above 999 do not fit the three-digit field, so the transaction is rolled
                // back and null is returned.
                if (nextSerial > 999)
                {
                    transaction.RollBack();
                    errors.Add("The maximum number of ASL sequence numbers has been reached. Please contact Contoso Support.");
                }
                else
                {
                    // The width comes from the length of 999, giving {4:d3}; serial 7 becomes
                    // "007", e.g. "{school}_ASL_{lea}LLLL_09007.xml".
                    string sequenceFormat = "{0}_{1}_{2}_{3}{4:d" + (999).ToString().Length.ToString() + "}.xml";

                    transaction.Commit();
                    filename = string.Format(sequenceFormat, destinationSchool, type, destinationLEA, year, nextSerial);
                }
            }
            finally
            {
                if (transaction != null)
                    transaction.Dispose();
            }

			return filename;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.adm_pix_GetNextFileSerial")]
        private int GetNextFileSerial(string type, string source, string destination, string year)
        {
            int nextSerial = -1;

            IDbCommand serialCommand = createDatabaseCommandFromAttribute();
            serialCommand.CommandType = CommandType.StoredProcedure;

            // Add parameters.
            DatabaseCommandCreator.addCommandParameter(serialCommand, "@type", type);
            DatabaseCommandCreator.addCommandParameter(serialCommand, "@source", source);
            DatabaseCommandCreator.addCommandParameter(serialCommand, "@destination", destination);
            DatabaseCommandCreator.addCommandParameter(serialCommand, "@year", year);

            // The cast assumes the procedure always returns an integer; a null or DBNull result
            // would throw here.
            nextSerial = (int)Cache.CurrentDatabase.RetrieveScalar(serialCommand);

            return nextSerial;
		}
		#endregion
	}
}
