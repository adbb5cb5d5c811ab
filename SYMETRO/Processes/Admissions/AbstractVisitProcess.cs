/*
 * Gives admissions screens permission-checked access to visit records through stored procedures.
 * The constructor refuses callers without the view right, records the add, edit and delete rights
 * once, and then fills four shared lookup singletons from one procedure call; the Get methods hand
 * those singletons back. GetVisits turns optional filters into database nulls and wraps the rows
 * in a VisitSummarys collection, and LoadVisitData returns the raw DataSet for one visit.
 * SaveVisit sends a visit as XML and returns the id the procedure reports, while DeleteVisits
 * sends visit IDs as XML and reports failure as a ValidationError instead of throwing.
 */
using System;
using System.IO;
using System.Data;
using System.Xml;
using System.Text;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using CommandCreator = SYMETRO.Entities.DatabaseCommandCreator;
using System.Collections;

using SYMETRO.Processes;
using System.Runtime.CompilerServices;

namespace SYMETRO.Processes.Admissions
{
    public abstract class AbstractVisitProcess : ProcessBase
    {
        private static readonly string m_ViewProcess = "ADMViewVisit";
        private static readonly string m_DeleteProcess = "ADMDeleteVisit";
        private static readonly string m_EditProcess = "ADMEditVisit";
        private static readonly string m_AddProcess = "ADMAddVisit";
        private static readonly string m_ProcessException = "You do not have rights to view Visits.";
        /// <summary>
        /// These indexes follow the order of the result tables returned by the lookup procedure,
        /// and TABLE_COUNT is the minimum number of tables it must return.
        /// </summary>
        private const int VISIT_TYPES = 0;
        private const int VISIT_TASKS = 1;
        private const int REASONS_FOR_NONATTENDANCES = 2;
        private const int ADMISSION_YEARS = 3;
        private const int TABLE_COUNT = 4;
        private const string ENCODING_LATIN1 = "ISO-8859-1";

        /// <summary>
        /// The rights are read once in the constructor and are never refreshed, so a change of
        /// rights takes effect only in a new instance.
        /// </summary>
        private bool m_CanAddVisits;
        private bool m_CanEditVisits;
        private bool m_CanDeleteVisits;

        public bool CanAdd
        {
            get { return m_CanAddVisits; }
        }

        public bool CanDelete
        {
            get { return m_CanDeleteVisits; }
        }

        public bool CanEdit
        {
            get { return m_CanEditVisits; }
        }

        public AbstractVisitProcess() {

            // The view right is checked before the other rights or lookups are touched, so an
            // unauthorised caller triggers no database call.
            if (!Cache.ProcessAvailable(m_ViewProcess))
                throw new ProcessUnavailableException(m_ProcessException);

            m_CanAddVisits = Cache.ProcessAvailable(m_AddProcess);
            m_CanDeleteVisits = Cache.ProcessAvailable(m_DeleteProcess);
            m_CanEditVisits = Cache.ProcessAvailable(m_EditProcess);

            // The lookups are process-wide singletons, so each new instance repopulates the data
            // that every other instance returns.
            LoadLookups();
        }

        /// <summary>
        /// Returns the shared instance as LoadLookups last filled it, from whichever instance
        /// constructed most recently.
        /// </summary>
        public VisitTypes GetVisitTypes()
        {
            return VisitTypes.Instance;
        }

        public VisitTasks GetVisitTasks()
        {
            return VisitTasks.Instance;
        }

        public AdmissionYears GetAdmissionYears()
        {
            return AdmissionYears.Instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.adm_pix_visits_select_lookup_values")]
        private void LoadLookups() {
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;

            DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(command);

            // check the number retured is matching the expected size
            if (ds.Tables.Count < TABLE_COUNT) {
                throw new ArgumentException("At least " + TABLE_COUNT.ToString()
                + " tables must be returned from the stored procedure.");
            }

            // Populate the lookup collections

            // Visit Types
            VisitTypes.Instance.Populate(ds.Tables[VISIT_TYPES]);
            // Visit Tasks
            VisitTasks.Instance.Populate(ds.Tables[VISIT_TASKS]);
            // Reasons for non attendance
            ReasonForNonAttendances.Instance.Populate(ds.Tables[REASONS_FOR_NONATTENDANCES]);
            // Admission Years
            AdmissionYears.Instance.Populate(ds.Tables[ADMISSION_YEARS]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.adm_pix_visits_select_visits")]
        protected VisitSummarys GetVisits(VisitType visitType,
                                            DateTime visitDate,
                                            VisitLocation location,
                                            VisitLocations locations,
                                            bool external)
        {
            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;

            // Add parameters

            // initialise them to null (DBNull.Value)
            object visitTypeID = DBNull.Value;
            // A filter the caller leaves unset is sent as a database null instead of being left
            // out, so all three parameters are always present.
            object treatedOnDate = DBNull.Value;
            object locationID = DBNull.Value;

            // if they are set, extract value
            if (visitType != null)
            {
                visitTypeID = visitType.ID;
            }
            // A date earlier than Cache.DBMinDate counts as no date, so the @visit_date parameter
            // stays null.
            if (visitDate >= Cache.DBMinDate)
            {
                treatedOnDate= visitDate;
            }
            if (location != null)
            {
                locationID = location.Id;
            }
            
            // pass to command and call stored procedure
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@visit_type_id", visitTypeID);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@visit_date", treatedOnDate);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@location_id", locationID);
            // The external flag has no unset state and is always passed as given.
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@external", external);
            DataTable dt = Cache.CurrentDatabase.RetrieveDataTable(dbCommand);

            // The caller's locations collection goes into the summary collection before Populate
            // maps each row of the table.
            VisitSummarys results = new VisitSummarys(locations);

            results.Populate(dt);

            return results;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.adm_pix_visits_select_visit")]
        protected DataSet LoadVisitData(VisitSummary visitSummary, bool external)
        {
            // A null summary fails here instead of at the Id read below.
            if (visitSummary==null)
                throw new System.ArgumentNullException("visitSummary");

            IDbCommand dbCommand = createDatabaseCommandFromAttribute();
            dbCommand.CommandType = CommandType.StoredProcedure;

            // Add parameters
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@visit_id", visitSummary.Id);
            DatabaseCommandCreator.addCommandParameter(dbCommand, "@external", external);

            // The caller has to interpret the tables, because this method does not map them to
            // entities.
            DataSet results = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);

            return results;

        }
        // Overload of LoadVisitData that takes the integer visit id
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.adm_pix_visits_select_visit")]
        protected DataSet LoadVisitData(int summaryId, bool external)
        {
            //required since the name UI selection uses the integer id instead of the whole entity
            if (summaryId<=0)
                throw new ArgumentNullException("Invalid Summary id");

            // A summaryId of 0 or less has already been refused above with ArgumentNullException.
            // The using block disposes the command once the DataSet has been read.
            DataSet results;
            using (IDbCommand command = createDatabaseCommandFromAttribute())
            {
                command.CommandType = System.Data.CommandType.StoredProcedure;

                // Add parameters
                DatabaseCommandCreator.addCommandParameter(command, "@visit_id", summaryId);
                DatabaseCommandCreator.addCommandParameter(command, "@external", external);

                results = Cache.CurrentDatabase.RetrieveDataSet(command);
            }

            return results;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.adm_pix_visits_save_visit")]
        protected int SaveVisit(AbstractEntity visit, bool external)
        {
            if (visit == null)
                throw new System.ArgumentNullException("visit");

            int id;

            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            using (StringWriter stringWriter = new StringWriter())
            {
                XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);

                // The visit is written under a root element named Visit. The flush below makes
                // sure the whole string is present before it becomes @visit_xml.
                visit.GenerateXml(xmlWriter, "Visit");

                xmlWriter.Flush();
                stringWriter.Flush();
                DatabaseCommandCreator.addCommandParameter(command, "@visit_xml", stringWriter.GetStringBuilder().ToString());
            }
            DatabaseCommandCreator.addCommandParameter(command, "@external", external);

            // The scalar returned inside the transaction is the saved visit's id. If it is null or
            // DBNull, the method throws before Commit, and leaving the using block then disposes
            // the transaction uncommitted.
            using (DatabaseTransaction transaction = new DatabaseTransaction())
            {
                object result = Cache.CurrentDatabase.RetrieveScalar(command);

                if (result == DBNull.Value || result == null)
                {
                    throw new ApplicationException("Save failed.");
                }
                else
                {
                    // Convert.ToInt32 accepts any numeric scalar type the provider returns, such
                    // as decimal or long, as long as the value fits.
                    id = Convert.ToInt32(result);
                }
                
                transaction.Commit();
            }

            return id;
        }

        /// <summary>
        /// Each element has to be a VisitSummary, because the foreach in DeleteVisitsFromDatabase
        /// casts every item and throws InvalidCastException on any other type.
        /// </summary>
        public ValidationError DeleteVisits(ArrayList visits) 
        {
            return DeleteVisitsFromDatabase(visits);
        }

        /// <summary>
        /// Wraps one summary in a list so that both overloads share a single delete path.
        /// </summary>
        public ValidationError DeleteVisits(VisitSummary visit) 
        {
            ArrayList visits = new ArrayList();
            visits.Add(visit);

            return DeleteVisitsFromDatabase(visits);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.adm_pix_visits_delete")]
        private ValidationError DeleteVisitsFromDatabase(ArrayList visits)
        {
            
            // The XML is built as Latin-1 bytes and decoded with the same encoding below, so the
            // string matches the encoding its declaration names.
            Encoding enc = Encoding.GetEncoding(ENCODING_LATIN1);
            MemoryStream stream = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(stream, enc);

            // The argument true adds standalone="yes" to the declaration. For visits 12 and 15 the
            // body is <Visits><Visit IDAttribute="12" /><Visit IDAttribute="15" /></Visits>, and
            // an empty list still sends <Visits />.
            writer.WriteStartDocument(true);
            writer.WriteStartElement("Visits");
            
            // loop through Visits collection
            foreach(VisitSummary visit in visits){
                writer.WriteStartElement("Visit");
                writer.WriteAttributeString("IDAttribute", visit.ID.ToString());
                writer.WriteEndElement();
            }
            
            writer.WriteEndElement();
            writer.WriteEndDocument();

            // The writer is closed first so that all output reaches the stream. ToArray still
            // works on the closed MemoryStream.
            writer.Close();
            stream.Close();
            string xml = enc.GetString(stream.ToArray());

            using (IDbCommand command = createDatabaseCommandFromAttribute())
            {
                command.CommandType = System.Data.CommandType.StoredProcedure;
                DatabaseCommandCreator.addCommandParameter(command, "@xml", xml);

                // A null return means the delete committed.
                ValidationError error = null;
                try
                {
                    using (DatabaseTransaction transaction = new DatabaseTransaction())
                    {
                        // return dataset
                        Cache.CurrentDatabase.RetrieveDataSet(command);
                        transaction.Commit();
                    }
                }
                catch (Exception exception)
                {
                    // Any exception becomes a ValidationError tagged VisitBrowser and the
                    // transaction is not committed, so callers must check the return value instead
                    // of catching exceptions.
                    error = new ValidationError
                        ("Unable to Delete : "
                        + exception.Message, "VisitBrowser", this);
                }

                return error;
            }

        }
    }
}
