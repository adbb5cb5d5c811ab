/*
 * Builds a person's data output from stored-procedure result sets in two forms: PDOData, whose
 * tables are named, cleaned and possibly pivoted for the Word export in ExportToDocx, and
 * PDOXMLData, a fixed-layout staff DataSet that is written to XML and run through an embedded XSLT
 * into a file under FolderLocation. The student, staff and contact paths share one flow: fetch
 * into PDOData, then name tables section by section through processSection, then strip empty
 * columns and pivot single-row wide tables. The staff XML path instead renames tables by position,
 * hides contract keys, adds nested relations and adds header columns before transforming. The
 * remaining members load and save the per-user configuration and the audit log, and read the
 * agreement text.
 */
using SYMETRO.Entities;
using SYMETRO.Entities.PersonDataOutput;
using SYMETRO.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Xsl;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Each instance keeps only the result of its latest generate call, so GetPersonName,
    /// GetXMLPersonName and ExportToDocx describe whichever person was fetched last.
    /// </summary>
    public sealed class PersonDataOutput : ProcessBase
    {
        #region Stored Procs Names
        /// <summary>
        /// Each member's numeric value is the position of a result set returned by the staff XML
        /// procedure, so this order must match the procedure's result order exactly;
        /// assignTableNames indexes PDOXMLData.Tables by these values.
        /// </summary>
        private enum StaffTablesEnum
        {
            Header,
            BasicDetails,
            PreviousName,
            PersonalDetails,
            Address,
            Language,
            MedicalNote,
            Impairment,
            ImpairmentNotes,
            PassportDetail,
            DietaryNeed,
            Absence,
            Certificate,
            Notepad,
            Telephone,
            EmailAddress,
            Car,
            NextOfKin,
            Contact,
            Document,
            Professional,
            Training,
            Absences,
            Qualification,
            CPD,
            CPDEvidence,
            WelshLanguage,
            ContractDetails,
            ContractSalaryDetails,
            ContractAllowancesDetails,
            ContractRolesDetails,
            ContractSuspensionDetails,
            ContractNotepadDetails,
            Employment,
            EmploymentDates,
            Checks,
            ServiceAgreements,
            Roles,
            ServiceAgreementNotes,
            SWACRoles,
            ObjectiveDetails,
            ObjectiveEvidence,
            LinkedCPD,
            LinkedCPDEvidence,
            ObservationDetails,
            StaffMembers,
            OtherStaff,
            Observers,
            OtherObservers,
            ObservationResults,
            Results,
            ObsrervationEvidence,
            ReviewDetails,
            ObjectivesReviews,
            ObservationReviews,
            ReviewResultsDetails,
            StandardAspectDetails,
            EvidencesReviews,
            ApraiseeComments,
            UserDefinedFields
        }

        private const string AUDIT_LOAD = "symetro.pdo_pix_AuditLog_Load";
        private const string AUDIT_SAVE = "symetro.pdo_pix_AuditLog_Save";
        private const string CONFIGURE_LOAD = "symetro.pdo_pix_Configure_Load";
        private const string CONFIGURE_SAVE = "symetro.pdo_pix_Configure_Save";
        private const string GENERATE_FOR_STUDENT = "symetro.pdo_pix_Student_Generate";
        private const string GENERATE_FOR_STAFF = "symetro.pdo_pix_Staff_Generate";
        private const string GENERATE_XML_FOR_STAFF = "symetro.pdo_pix_Staff_GenerateXML";
        private const string GENERATE_FOR_CONTACT = "symetro.pdo_pix_Contact_Generate";
        private const string PDO_AGREEMENT_LOAD = "symetro.pdo_pix_AgreementText_Load";
        private const string VERIFY_FOR_STAFFPERMISSION = "symetro.pdo_pix_VerifyforStaffPermission";
        #endregion Stored Procs Names

        /// <summary>
        /// Names given to the staff XML tables; these strings, not the enum member names, become
        /// the XML element names and are the keys used by assignRelations and assignColNames, so
        /// the Notepad position is named "Note" and the ObsrervationEvidence position is named
        /// "ObservationEvidence".
        /// </summary>
        readonly string TBL_HEADER = "Header";
        readonly string TBL_BASIC = "BasicDetails";
        readonly string TBL_PREV_NAME = "PreviousName";
        readonly string TBL_PERSONAL = "PersonalDetails";
        readonly string TBL_ADDRESS = "Address";
        readonly string TBL_LANG = "Language";
        readonly string TBL_MEDICAL = "MedicalNote";
        readonly string TBL_IMPAIRMENT = "Impairment";
        readonly string TBL_IMPAIRMENT_NOTE = "ImpairmentNotes";
        readonly string TBL_NATIONALITY = "PassportDetail";
        readonly string TBL_DIETARY = "DietaryNeed";
        readonly string TBL_ABSENCE = "Absence";
        readonly string TBL_CERTIFICATE = "Certificate";
        readonly string TBL_NOTEPAD = "Note";
        readonly string TBL_TELEPHONE = "Telephone";
        readonly string TBL_EMAILADDRESS = "EmailAddress";
        readonly string TBL_CAR = "Car";
        readonly string TBL_NEXTOFKIN = "NextOfKin";
        readonly string TBL_CONTACT = "Contact";
        readonly string TBL_DOCUMENT = "Document";
        readonly string TBL_PROFESSIONAL = "Professional";
        readonly string TBL_TRAINING = "Training";
        readonly string TBL_ABSENCES = "Absences";
        readonly string TBL_QUALIFICATION = "Qualification";
        readonly string TBL_CPD = "CPD";
        readonly string TBL_CPD_EVIDENCE = "CPDEvidence";
        readonly string TBL_WELSH_LANGUAGE = "WelshLanguage";

        readonly string TBL_EMPLOYEMENT = "Employment";
        readonly string TBL_EMPLOYEMENTDATES = "EmploymentDates";
        readonly string TBL_CHECKS = "Checks";

        readonly string TBL_SERVICEAGREEMENTS = "ServiceAgreements";
        readonly string TBL_ROLES = "Roles";
        readonly string TBL_SERVICEAGREEMENTNOTES = "ServiceAgreementNotes";
        readonly string TBL_SWACROLES = "SWACRoles";
        readonly string TBL_CONTRACT = "ContractDetails";
        readonly string TBL_CONTRACTSALARY = "ContractSalaryDetails";
        readonly string TBL_CONTRACTALLOWANCE = "ContractAllowancesDetails";
        readonly string TBL_CONTRACTROLES = "ContractRolesDetails";
        readonly string TBL_CONTRACTSUSPENSION = "ContractSuspensionDetails";
        readonly string TBL_CONTRACTNOTES = "ContractNotepadDetails";

        readonly string TBL_OBJ_DETAILS = "ObjectiveDetails";
        readonly string TBL_OBJ_EVIDENCE = "ObjectiveEvidence";
        readonly string TBL_LINKED_CPD = "LinkedCPD";
        readonly string TBL_LINKED_CPD_EVIDENCE = "LinkedCPDEvidence";

        readonly string TBL_OBS_DETAILS = "ObservationDetails";
        readonly string TBL_STAFF_MEMBER = "StaffMembers";
        readonly string TBL_STAFF_NAME = "OtherStaff";
        readonly string TBL_OBSERVERS = "Observers";
        readonly string TBL_OTHER_OBSERVERS = "OtherObservers";
        readonly string TBL_OBS_RESULTS = "ObservationResults";
        readonly string TBL_RESULTS = "Results";
        readonly string TBL_OBS_EVIDENCE = "ObservationEvidence";

        readonly string TBL_REVIEWDETAILS = "ReviewDetails";
        readonly string TBL_OBJECTIVESREVIEWS = "ObjectivesReviews";
        readonly string TBL_OBSERVATIONREVIEWS = "ObservationReviews";
        readonly string TBL_REVIEWRESULTSDETAILS = "ReviewResultsDetails";
        readonly string TBL_STANDARDASPECTSDETAILS = "StandardAspectDetails";
        readonly string TBL_EVIDENCESREVIEWS = "EvidencesReviews";
        readonly string TBL_APRAISEECOMMENTS = "ApraiseeComments";

        readonly string TBL_USERDEFINEDFIELDS = "UserDefinedFields";

        #region Constants
        /// <summary>
        /// Pivot thresholds: a one-row table is turned into name/value rows only when it has more
        /// columns than this, counted after empty columns are removed; the student path uses 8, the
        /// staff and contact paths use 6.
        /// </summary>
        private const int MAX_COLUMNS = 8;
        private const int MAX_Staff_COLUMNS = 6;
        private const int MAX_CONTACT_COLUMNS = 6;
        #endregion Constants

        /// <summary>
        /// Filled by the student, staff and contact generate methods and read by ExportToDocx and
        /// GetPersonName; each call replaces the whole DataSet.
        /// </summary>
        public DataSet PDOData { get; private set; }
        /// <summary>
        /// Filled only by GenerateXMLStaffOutputData; a new DataSet each call, so the header
        /// columns and relations added later are never added twice to the same object.
        /// </summary>
        public DataSet PDOXMLData { get; private set; }
        /// <summary>
        /// Raw result of the last audit load or successful audit save, exposed through
        /// DSDAUDITLOGS.
        /// </summary>
        private DataSet _dsAuditLogs;

        /// <summary>
        /// Starts as a default PDOCache and is replaced only when LoadConfigure gets at least one
        /// row; SaveConfigure sends its output file location.
        /// </summary>
        public PDOCache PdoConfigure = new PDOCache();
        /// <summary>
        /// Stays null until LoadAuditLog or SaveAuditLog receives a single-table result.
        /// </summary>
        public PDOAuditCollection AuditLogCollection { get; private set; }
        /// <summary>
        /// Outputs gathered during the session; SaveAuditLog sends them and
        /// ClearGeneratedOutputList empties them, and saving does not clear them itself.
        /// </summary>
        public PDOAuditCollection GeneratedDataOutputs { get; private set; }

        /// <summary>
        /// Target folder for the transformed staff XML file; it must be set before
        /// GenerateXMLStaffOutputData, because transformXML combines it with the file name.
        /// </summary>
        public string FolderLocation;

        public DataSet DSDAUDITLOGS
        {
            get { return _dsAuditLogs; }
        }

        #region Constructors and Initialisation

        /// <summary>
        /// Only the generated-output list is created here; the DataSets and the audit collection
        /// stay null until their load or generate methods run.
        /// </summary>
        public PersonDataOutput()
            : base()
        {
            GeneratedDataOutputs = new PDOAuditCollection();
        }

        #endregion Constructors and Initialisation

        /// <summary>
        /// Generates the PDO data.
        /// </summary>
        /// <param name="personId">The person id.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand(GENERATE_FOR_STUDENT)]
        public void GenerateOutputData(int personId)
        {
            // A zero or negative id does nothing and leaves PDOData as it was, so a later export
            // shows the previous person.
            if (personId > 0)
            {
                IDbCommand command = createDatabaseCommandFromAttribute();
                command.CommandType = CommandType.StoredProcedure;
                addCommandParameter(command, "@person_id", personId);
                // The whole DataSet is replaced before initialiseData renames and reshapes its
                // tables in place.
                PDOData = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(command);
                initialiseData(PDOData);
            }
        }

        /// <summary>
        /// Generates the Staff PDO data.
        /// </summary>
        /// <param name="personId">The person id.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand(GENERATE_FOR_STAFF)]
        public void GenerateStaffOutputData(int personId)
        {
            if (personId > 0)
            {
                IDbCommand command = createDatabaseCommandFromAttribute();
                command.CommandType = CommandType.StoredProcedure;
                addCommandParameter(command, "@person_id", personId);
                PDOData = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(command);
                // Same flow as the student path, but without the exam and SEN rewrites and with
                // the lower staff pivot threshold.
                initialiseStaffData(PDOData);
            }
        }

        /// <summary>
        /// Generates the Staff XML PDO data.
        /// </summary>
        /// <param name="personId">The person id.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand(GENERATE_XML_FOR_STAFF)]
        public void GenerateXMLStaffOutputData(int personId, string role)
        {
            if (personId > 0)
            {
                IDbCommand command = createDatabaseCommandFromAttribute();
                command.CommandType = CommandType.StoredProcedure;
                addCommandParameter(command, "@person_id", personId);
                // The procedure must return result sets in StaffTablesEnum order; updateTables
                // then addresses them by position.
                PDOXMLData = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(command);
                // Tables must be renamed, keyed and related before writeXMLForStaff, because
                // WriteXml uses those names and nesting.
                updateTables();
                writeXMLForStaff(role);
            }
        }

        /// <summary>
        /// Order matters: assignColNames and assignRelations look tables up by the names that
        /// assignTableNames sets, so renaming must come first.
        /// </summary>
        private void updateTables()
        {
            assignTableNames();
            assignColNames();
            assignRelations();
        }

        /// <summary>
        /// Assigns the table names.
        /// </summary>
        private void assignTableNames()
        {

            // The DataSet name becomes the root element of the XML written by WriteXml, which the
            // stylesheet then transforms.
            PDOXMLData.DataSetName = "SIMSPDO";
            // Each assignment turns a default positional table name into its element name; a
            // result set count smaller than the last enum value plus one makes these indexers
            // throw.
            PDOXMLData.Tables[(int)StaffTablesEnum.Header].TableName = TBL_HEADER;
            PDOXMLData.Tables[(int)StaffTablesEnum.BasicDetails].TableName = TBL_BASIC;
            PDOXMLData.Tables[(int)StaffTablesEnum.PreviousName].TableName = TBL_PREV_NAME;
            PDOXMLData.Tables[(int)StaffTablesEnum.PersonalDetails].TableName = TBL_PERSONAL;
            PDOXMLData.Tables[(int)StaffTablesEnum.Address].TableName = TBL_ADDRESS;
            PDOXMLData.Tables[(int)StaffTablesEnum.Language].TableName = TBL_LANG;
            PDOXMLData.Tables[(int)StaffTablesEnum.MedicalNote].TableName = TBL_MEDICAL;
            PDOXMLData.Tables[(int)StaffTablesEnum.Impairment].TableName = TBL_IMPAIRMENT;
            PDOXMLData.Tables[(int)StaffTablesEnum.ImpairmentNotes].TableName = TBL_IMPAIRMENT_NOTE;
            PDOXMLData.Tables[(int)StaffTablesEnum.PassportDetail].TableName = TBL_NATIONALITY;
            PDOXMLData.Tables[(int)StaffTablesEnum.DietaryNeed].TableName = TBL_DIETARY;
            PDOXMLData.Tables[(int)StaffTablesEnum.Absence].TableName = TBL_ABSENCE;
            PDOXMLData.Tables[(int)StaffTablesEnum.Certificate].TableName = TBL_CERTIFICATE;
            PDOXMLData.Tables[(int)StaffTablesEnum.Notepad].TableName = TBL_NOTEPAD;
            PDOXMLData.Tables[(int)StaffTablesEnum.Telephone].TableName = TBL_TELEPHONE;
            PDOXMLData.Tables[(int)StaffTablesEnum.EmailAddress].TableName = TBL_EMAILADDRESS;
            PDOXMLData.Tables[(int)StaffTablesEnum.Car].TableName = TBL_CAR;
            PDOXMLData.Tables[(int)StaffTablesEnum.NextOfKin].TableName = TBL_NEXTOFKIN;
            PDOXMLData.Tables[(int)StaffTablesEnum.Contact].TableName = TBL_CONTACT;
            PDOXMLData.Tables[(int)StaffTablesEnum.Document].TableName = TBL_DOCUMENT;
            PDOXMLData.Tables[(int)StaffTablesEnum.Professional].TableName = TBL_PROFESSIONAL;
            PDOXMLData.Tables[(int)StaffTablesEnum.Training].TableName = TBL_TRAINING;
            PDOXMLData.Tables[(int)StaffTablesEnum.Absences].TableName = TBL_ABSENCES;
            PDOXMLData.Tables[(int)StaffTablesEnum.Qualification].TableName = TBL_QUALIFICATION;
            PDOXMLData.Tables[(int)StaffTablesEnum.CPD].TableName = TBL_CPD;
            PDOXMLData.Tables[(int)StaffTablesEnum.CPDEvidence].TableName = TBL_CPD_EVIDENCE;
            PDOXMLData.Tables[(int)StaffTablesEnum.WelshLanguage].TableName = TBL_WELSH_LANGUAGE;

            PDOXMLData.Tables[(int)StaffTablesEnum.Employment].TableName = TBL_EMPLOYEMENT;
            PDOXMLData.Tables[(int)StaffTablesEnum.EmploymentDates].TableName = TBL_EMPLOYEMENTDATES;
            PDOXMLData.Tables[(int)StaffTablesEnum.Checks].TableName = TBL_CHECKS;

            PDOXMLData.Tables[(int)StaffTablesEnum.ServiceAgreements].TableName = TBL_SERVICEAGREEMENTS;
            PDOXMLData.Tables[(int)StaffTablesEnum.Roles].TableName = TBL_ROLES;
            PDOXMLData.Tables[(int)StaffTablesEnum.ServiceAgreementNotes].TableName = TBL_SERVICEAGREEMENTNOTES;
            PDOXMLData.Tables[(int)StaffTablesEnum.SWACRoles].TableName = TBL_SWACROLES;

            PDOXMLData.Tables[(int)StaffTablesEnum.ContractDetails].TableName = TBL_CONTRACT;
            PDOXMLData.Tables[(int)StaffTablesEnum.ContractSalaryDetails].TableName = TBL_CONTRACTSALARY;
            PDOXMLData.Tables[(int)StaffTablesEnum.ContractAllowancesDetails].TableName = TBL_CONTRACTALLOWANCE;
            PDOXMLData.Tables[(int)StaffTablesEnum.ContractRolesDetails].TableName = TBL_CONTRACTROLES;
            PDOXMLData.Tables[(int)StaffTablesEnum.ContractSuspensionDetails].TableName = TBL_CONTRACTSUSPENSION;
            PDOXMLData.Tables[(int)StaffTablesEnum.ContractNotepadDetails].TableName = TBL_CONTRACTNOTES;

            PDOXMLData.Tables[(int)StaffTablesEnum.ObjectiveDetails].TableName = TBL_OBJ_DETAILS;
            PDOXMLData.Tables[(int)StaffTablesEnum.ObjectiveEvidence].TableName = TBL_OBJ_EVIDENCE;
            PDOXMLData.Tables[(int)StaffTablesEnum.LinkedCPD].TableName = TBL_LINKED_CPD;
            PDOXMLData.Tables[(int)StaffTablesEnum.LinkedCPDEvidence].TableName = TBL_LINKED_CPD_EVIDENCE;

            PDOXMLData.Tables[(int)StaffTablesEnum.ObservationDetails].TableName = TBL_OBS_DETAILS;
            PDOXMLData.Tables[(int)StaffTablesEnum.StaffMembers].TableName = TBL_STAFF_MEMBER;
            PDOXMLData.Tables[(int)StaffTablesEnum.OtherStaff].TableName = TBL_STAFF_NAME;
            PDOXMLData.Tables[(int)StaffTablesEnum.Observers].TableName = TBL_OBSERVERS;
            PDOXMLData.Tables[(int)StaffTablesEnum.OtherObservers].TableName = TBL_OTHER_OBSERVERS;
            PDOXMLData.Tables[(int)StaffTablesEnum.ObservationResults].TableName = TBL_OBS_RESULTS;
            PDOXMLData.Tables[(int)StaffTablesEnum.Results].TableName = TBL_RESULTS;
            PDOXMLData.Tables[(int)StaffTablesEnum.ObsrervationEvidence].TableName = TBL_OBS_EVIDENCE;

            PDOXMLData.Tables[(int)StaffTablesEnum.ReviewDetails].TableName = TBL_REVIEWDETAILS;
            PDOXMLData.Tables[(int)StaffTablesEnum.ObjectivesReviews].TableName = TBL_OBJECTIVESREVIEWS;
            PDOXMLData.Tables[(int)StaffTablesEnum.ObservationReviews].TableName = TBL_OBSERVATIONREVIEWS;
            PDOXMLData.Tables[(int)StaffTablesEnum.ReviewResultsDetails].TableName = TBL_REVIEWRESULTSDETAILS;
            PDOXMLData.Tables[(int)StaffTablesEnum.StandardAspectDetails].TableName = TBL_STANDARDASPECTSDETAILS;
            PDOXMLData.Tables[(int)StaffTablesEnum.EvidencesReviews].TableName = TBL_EVIDENCESREVIEWS;
            PDOXMLData.Tables[(int)StaffTablesEnum.ApraiseeComments].TableName = TBL_APRAISEECOMMENTS;
            PDOXMLData.Tables[(int)StaffTablesEnum.UserDefinedFields].TableName = TBL_USERDEFINEDFIELDS;

        }

        /// <summary>
        /// Assigns the table relations.
        /// </summary>
        private void assignRelations()
        {

            //Relations for Impairment Notes,Certificates,NotePad
            DataRelation relation = new DataRelation("ImpairmentNotes", PDOXMLData.Tables[TBL_IMPAIRMENT].Columns["ID"], PDOXMLData.Tables[TBL_IMPAIRMENT_NOTE].Columns["ID"]);
            // Nested relations make WriteXml write each child row inside its parent row's element
            // instead of as a sibling at the top level.
            relation.Nested = true;
            DataRelation relation1 = new DataRelation("Certificates", PDOXMLData.Tables[TBL_ABSENCE].Columns["ID"], PDOXMLData.Tables[TBL_CERTIFICATE].Columns["ID"]);
            relation1.Nested = true;
            DataRelation relation3 = new DataRelation("Notepad", PDOXMLData.Tables[TBL_ABSENCE].Columns["ID"], PDOXMLData.Tables[TBL_NOTEPAD].Columns["ID"]);
            relation3.Nested = true;
            // Training, Qualification, CPD and WelshLanguage all hang off Professional by
            // PersonId; adding these relations creates a unique constraint on
            // Professional.PersonId, so Professional must have at most one row per person or
            // Relations.Add throws.
            DataRelation relation4 = new DataRelation("Training", PDOXMLData.Tables[TBL_PROFESSIONAL].Columns["PersonId"], PDOXMLData.Tables[TBL_TRAINING].Columns["PersonId"]);
            relation4.Nested = true;
            // Two-column key: an Absences row nests under the Training row whose PersonId and ID
            // both match, which makes Absences a grandchild of Professional in the XML.
            DataRelation relation5 = new DataRelation("Absences", new DataColumn[] { PDOXMLData.Tables[TBL_TRAINING].Columns["PersonId"], PDOXMLData.Tables[TBL_TRAINING].Columns["ID"] }, new DataColumn[] { PDOXMLData.Tables[TBL_ABSENCES].Columns["PersonId"], PDOXMLData.Tables[TBL_ABSENCES].Columns["ID"] });
            relation5.Nested = true;
            DataRelation relation6 = new DataRelation("Qualifications", PDOXMLData.Tables[TBL_PROFESSIONAL].Columns["PersonId"], PDOXMLData.Tables[TBL_QUALIFICATION].Columns["PersonId"]);
            relation6.Nested = true;
            // Roles and ServiceAgreementNotes relations are added straight away, while the others
            // are built first and added in the block below; every relation still ends up in the
            // same Relations collection.
            DataRelation relation10 = new DataRelation("Roles", PDOXMLData.Tables[TBL_SERVICEAGREEMENTS].Columns["ID"], PDOXMLData.Tables[TBL_ROLES].Columns["ID"]);
            relation10.Nested = true;
            PDOXMLData.Relations.Add(relation10);

            DataRelation relation11 = new DataRelation("ServiceAgreementNotes", PDOXMLData.Tables[TBL_SERVICEAGREEMENTS].Columns["ID"], PDOXMLData.Tables[TBL_SERVICEAGREEMENTNOTES].Columns["ID"]);
            relation11.Nested = true;
            PDOXMLData.Relations.Add(relation11);

            // All five contract child tables join ContractDetails on contract_id, which
            // assignColNames has already hidden from the XML, so the key drives the nesting
            // without appearing in the output.
            DataRelation relation13 = new DataRelation("ContractSalary", PDOXMLData.Tables[TBL_CONTRACT].Columns["contract_id"], PDOXMLData.Tables[TBL_CONTRACTSALARY].Columns["contract_id"]);
            relation13.Nested = true;
            DataRelation relation14 = new DataRelation("ContractAllowance", PDOXMLData.Tables[TBL_CONTRACT].Columns["contract_id"], PDOXMLData.Tables[TBL_CONTRACTALLOWANCE].Columns["contract_id"]);
            relation14.Nested = true;
            DataRelation relation15 = new DataRelation("ContractRole", PDOXMLData.Tables[TBL_CONTRACT].Columns["contract_id"], PDOXMLData.Tables[TBL_CONTRACTROLES].Columns["contract_id"]);
            relation15.Nested = true;
            DataRelation relation16 = new DataRelation("ContractSuspension", PDOXMLData.Tables[TBL_CONTRACT].Columns["contract_id"], PDOXMLData.Tables[TBL_CONTRACTSUSPENSION].Columns["contract_id"]);
            relation16.Nested = true;
            DataRelation relation17 = new DataRelation("ContractNote", PDOXMLData.Tables[TBL_CONTRACT].Columns["contract_id"], PDOXMLData.Tables[TBL_CONTRACTNOTES].Columns["contract_id"]);
            relation17.Nested = true;

            DataRelation relation18 = new DataRelation("CPD", PDOXMLData.Tables[TBL_PROFESSIONAL].Columns["PersonId"], PDOXMLData.Tables[TBL_CPD].Columns["PersonId"]);
            relation18.Nested = true;
            // CPD evidence nests under its CPD row by PersonId plus CPDID, so evidence for one CPD
            // entry cannot attach to another person's entry with the same CPDID.
            DataRelation relation19 = new DataRelation("CPDEvidences", new DataColumn[] { PDOXMLData.Tables[TBL_CPD].Columns["PersonId"], PDOXMLData.Tables[TBL_CPD].Columns["CPDID"] }, new DataColumn[] { PDOXMLData.Tables[TBL_CPD_EVIDENCE].Columns["PersonId"], PDOXMLData.Tables[TBL_CPD_EVIDENCE].Columns["CPDID"] });
            relation19.Nested = true;
            DataRelation relation20 = new DataRelation("WelshLanguage", PDOXMLData.Tables[TBL_PROFESSIONAL].Columns["PersonId"], PDOXMLData.Tables[TBL_WELSH_LANGUAGE].Columns["PersonId"]);
            relation20.Nested = true;

            DataRelation obj_relation_01 = new DataRelation("ObjEvidences", PDOXMLData.Tables[TBL_OBJ_DETAILS].Columns["ID"], PDOXMLData.Tables[TBL_OBJ_EVIDENCE].Columns["ID"]);
            obj_relation_01.Nested = true;
            DataRelation obj_relation_02 = new DataRelation("LinkedCPD", PDOXMLData.Tables[TBL_OBJ_DETAILS].Columns["ID"], PDOXMLData.Tables[TBL_LINKED_CPD].Columns["ID"]);
            obj_relation_02.Nested = true;
            // Linked CPD evidence matches on both CPDID and the objective ID, keeping evidence
            // under the specific objective's linked CPD row.
            DataRelation obj_relation_03 = new DataRelation("LinkedCPDEvidences", new DataColumn[] { PDOXMLData.Tables[TBL_LINKED_CPD].Columns["CPDID"], PDOXMLData.Tables[TBL_LINKED_CPD].Columns["ID"] }, new DataColumn[] { PDOXMLData.Tables[TBL_LINKED_CPD_EVIDENCE].Columns["CPDID"], PDOXMLData.Tables[TBL_LINKED_CPD_EVIDENCE].Columns["ID"] });
            obj_relation_03.Nested = true;

            // All observation child tables share ObservationDetails.ID as their parent key, so
            // observation IDs must be unique in that table for the constraints to be created.
            DataRelation obs_relation_01 = new DataRelation("StaffMember", PDOXMLData.Tables[TBL_OBS_DETAILS].Columns["ID"], PDOXMLData.Tables[TBL_STAFF_MEMBER].Columns["ID"]);
            obs_relation_01.Nested = true;
            DataRelation obs_relation_02 = new DataRelation("OtherStaff", PDOXMLData.Tables[TBL_OBS_DETAILS].Columns["ID"], PDOXMLData.Tables[TBL_STAFF_NAME].Columns["ID"]);
            obs_relation_02.Nested = true;
            DataRelation obs_relation_03 = new DataRelation("Observer", PDOXMLData.Tables[TBL_OBS_DETAILS].Columns["ID"], PDOXMLData.Tables[TBL_OBSERVERS].Columns["ID"]);
            obs_relation_03.Nested = true;
            DataRelation obs_relation_04 = new DataRelation("OtherObserver", PDOXMLData.Tables[TBL_OBS_DETAILS].Columns["ID"], PDOXMLData.Tables[TBL_OTHER_OBSERVERS].Columns["ID"]);
            obs_relation_04.Nested = true;
            DataRelation obs_relation_05 = new DataRelation("Results", PDOXMLData.Tables[TBL_OBS_DETAILS].Columns["ID"], PDOXMLData.Tables[TBL_OBS_RESULTS].Columns["ID"]);
            obs_relation_05.Nested = true;
            DataRelation obs_relation_06 = new DataRelation("Grade", PDOXMLData.Tables[TBL_OBS_DETAILS].Columns["ID"], PDOXMLData.Tables[TBL_RESULTS].Columns["ID"]);
            obs_relation_06.Nested = true;
            DataRelation obs_relation_07 = new DataRelation("ObsEvidence", PDOXMLData.Tables[TBL_OBS_DETAILS].Columns["ID"], PDOXMLData.Tables[TBL_OBS_EVIDENCE].Columns["ID"]);
            obs_relation_07.Nested = true;


            // Adding a relation also adds its constraints; child values with no matching parent
            // value, or duplicate parent keys, make Add throw and stop the XML output.
            PDOXMLData.Relations.Add(relation);
            PDOXMLData.Relations.Add(relation1);
            PDOXMLData.Relations.Add(relation3);
            PDOXMLData.Relations.Add(relation4);
            PDOXMLData.Relations.Add(relation5);
            PDOXMLData.Relations.Add(relation6);
            PDOXMLData.Relations.Add(relation13);
            PDOXMLData.Relations.Add(relation14);
            PDOXMLData.Relations.Add(relation15);
            PDOXMLData.Relations.Add(relation16);
            PDOXMLData.Relations.Add(relation17);
            PDOXMLData.Relations.Add(relation18);
            PDOXMLData.Relations.Add(relation19);
            PDOXMLData.Relations.Add(relation20);
            PDOXMLData.Relations.Add(obj_relation_01);
            PDOXMLData.Relations.Add(obj_relation_02);
            PDOXMLData.Relations.Add(obj_relation_03);
            PDOXMLData.Relations.Add(obs_relation_01);
            PDOXMLData.Relations.Add(obs_relation_02);
            PDOXMLData.Relations.Add(obs_relation_03);
            PDOXMLData.Relations.Add(obs_relation_04);
            PDOXMLData.Relations.Add(obs_relation_05);
            PDOXMLData.Relations.Add(obs_relation_06);
            PDOXMLData.Relations.Add(obs_relation_07);


            // Review child tables nest under ReviewDetails by Review_id in the same way as the
            // observation tables do under their ID.
            DataRelation review_relation_01 = new DataRelation("ObjectivesReviews", PDOXMLData.Tables[TBL_REVIEWDETAILS].Columns["Review_id"], PDOXMLData.Tables[TBL_OBJECTIVESREVIEWS].Columns["Review_id"]);
            review_relation_01.Nested = true;
            DataRelation review_relation_02 = new DataRelation("ObservationReviews", PDOXMLData.Tables[TBL_REVIEWDETAILS].Columns["Review_id"], PDOXMLData.Tables[TBL_OBSERVATIONREVIEWS].Columns["Review_id"]);
            review_relation_02.Nested = true;
            DataRelation review_relation_03 = new DataRelation("ReviewResultsDetails", PDOXMLData.Tables[TBL_REVIEWDETAILS].Columns["Review_id"], PDOXMLData.Tables[TBL_REVIEWRESULTSDETAILS].Columns["Review_id"]);
            review_relation_03.Nested = true;
            DataRelation review_relation_04 = new DataRelation("StandardAspectDetails", PDOXMLData.Tables[TBL_REVIEWDETAILS].Columns["Review_id"], PDOXMLData.Tables[TBL_STANDARDASPECTSDETAILS].Columns["Review_id"]);
            review_relation_04.Nested = true;
            DataRelation review_relation_05 = new DataRelation("EvidencesReviews", PDOXMLData.Tables[TBL_REVIEWDETAILS].Columns["Review_id"], PDOXMLData.Tables[TBL_EVIDENCESREVIEWS].Columns["Review_id"]);
            review_relation_05.Nested = true;
            DataRelation review_relation_06 = new DataRelation("ApraiseeComments", PDOXMLData.Tables[TBL_REVIEWDETAILS].Columns["Review_id"], PDOXMLData.Tables[TBL_APRAISEECOMMENTS].Columns["Review_id"]);
            review_relation_06.Nested = true;


            // These relations are added after the others, once every table they use has been
            // renamed.
            PDOXMLData.Relations.Add(review_relation_01);
            PDOXMLData.Relations.Add(review_relation_02);
            PDOXMLData.Relations.Add(review_relation_03);
            PDOXMLData.Relations.Add(review_relation_04);
            PDOXMLData.Relations.Add(review_relation_05);
            PDOXMLData.Relations.Add(review_relation_06);

        }

        /// <summary>
        /// Assigns the column names.
        /// </summary>
        private void assignColNames()
        {

            // Each contract table must contain a contract_id column, since updateContractTables
            // indexes it by name.
            updateContractTables(PDOXMLData.Tables[TBL_CONTRACT]);
            updateContractTables(PDOXMLData.Tables[TBL_CONTRACTSALARY]);
            updateContractTables(PDOXMLData.Tables[TBL_CONTRACTALLOWANCE]);
            updateContractTables(PDOXMLData.Tables[TBL_CONTRACTROLES]);
            updateContractTables(PDOXMLData.Tables[TBL_CONTRACTSUSPENSION]);
            updateContractTables(PDOXMLData.Tables[TBL_CONTRACTNOTES]);
        }

        private void updateContractTables(DataTable dtContractTables)
        {
            // Hidden mapping leaves the column in the table for relations but leaves it out of
            // WriteXml output.
            dtContractTables.Columns["contract_id"].ColumnMapping = System.Data.MappingType.Hidden;
        }

        private void writeXMLForStaff(string role)
        {
            // Four extra string columns for the stylesheet are added to Header; every Header row
            // gets the same values below.
            PDOXMLData.Tables["Header"].Columns.Add("DocumentCreationDateTime", typeof(System.String));
            PDOXMLData.Tables["Header"].Columns.Add("LEA", typeof(System.String));
            PDOXMLData.Tables["Header"].Columns.Add("Estab", typeof(System.String));
            PDOXMLData.Tables["Header"].Columns.Add("SchoolName", typeof(System.String));
            foreach (DataRow row in PDOXMLData.Tables["Header"].Rows)
            {
                // Date and time are joined with a literal T into the form yyyy-MM-ddTHH:mm:ss,
                // taken from the local clock.
                row["DocumentCreationDateTime"] = DateTime.Now.Date.ToString("yyyy-MM-dd") + 'T' + DateTime.Now.ToString("HH:mm:ss");
                row["LEA"] = SYMETRO.Entities.Cache.CurrentSchool.LEANumber;
                row["Estab"] = SYMETRO.Entities.Cache.CurrentSchool.SchoolNumber;
                row["SchoolName"] = SYMETRO.Entities.Cache.CurrentSchool.SchoolName;
            }

            // The XML is written only after the header values are filled, so they appear in the
            // transformed file.
            transformXML(role);
        }

        private void transformXML(string role)
        {
            string sourceFile;
            string destinationFile;

            DateTime filedate = DateTime.Now;
            // Seconds are removed from the timestamp before it is formatted into the file name,
            // which carries minutes only.
            filedate = filedate.AddSeconds(-filedate.Second);
            // The name is built from the Header Comment value, the role and the minute; for
            // example Comment "A B" and role "Head" give PDO_A_B_Head_ followed by the date and
            // time, once spaces become underscores.
            destinationFile = string.Format("PDO_{0}_{1}_{2}.xml", GetXMLPersonName(), role, filedate.ToString("yyyy-MM-dd_HH-mm"));
            destinationFile = destinationFile.Replace(' ', '_');
            destinationFile = Path.Combine(FolderLocation, destinationFile);

            // The untransformed XML goes to a fresh temporary file, which is the stylesheet's
            // input.
            sourceFile = Path.GetTempFileName();

            PDOXMLData.WriteXml(sourceFile);

            // The finally block deletes the temporary file whether loading the stylesheet or
            // transforming fails or succeeds.
            try
            {
                XslCompiledTransform xslCompiledTransform = new XslCompiledTransform();

                // The two true arguments enable the XSLT document() function and embedded script
                // blocks while the stylesheet is loaded.
                XsltSettings xsltSettings = new XsltSettings(true, true);

                XmlUrlResolver xmlUrlResolver = new XmlUrlResolver();

                // The stylesheet is read from a resource embedded in this assembly, so the
                // resource name must match the embedded file's manifest name.
                XmlTextReader schoolWorkforceStaffMessageStylesheetReader =
                      new XmlTextReader(Assembly.GetExecutingAssembly()
                                                .GetManifestResourceStream(
                                                    "SYMETRO.Processes.StaffPDOStylesheet.xslt"));

                xslCompiledTransform.Load(schoolWorkforceStaffMessageStylesheetReader, xsltSettings, xmlUrlResolver);

                // Writes the transformed output to the destination path; an existing file of the
                // same name from the same minute is overwritten.
                xslCompiledTransform.Transform(sourceFile, destinationFile.ToString());
            }
            finally
            {
                File.Delete(sourceFile);
            }
        }

        /// <summary>
        /// Generates the Contact PDO data.
        /// </summary>
        /// <param name="personId">The contact id.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand(GENERATE_FOR_CONTACT)]
        public void GenerateContactOutputData(int personId)
        {
            if (personId > 0)
            {
                IDbCommand command = createDatabaseCommandFromAttribute();
                command.CommandType = CommandType.StoredProcedure;
                addCommandParameter(command, "@person_id", personId);
                // The contact path fills the same PDOData property as the student and staff paths,
                // replacing whatever was there.
                PDOData = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(command);
                initialiseContactData(PDOData);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand(VERIFY_FOR_STAFFPERMISSION)]
        public bool VerifyPermissionForStaffReport(int userid)
        {
            // A non-positive user id returns false without querying the database.
            bool permission = false;
            if (userid > 0)
            {
                IDbCommand command = createDatabaseCommandFromAttribute();
                command.CommandType = CommandType.StoredProcedure;
                addCommandParameter(command, "@user_id", userid);
                DataSet data = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(command);
                DataTable dt = data.Tables[0];
                // Permission is granted only when the first column of the first row in the first
                // result table has the text "2"; any other value gives false.
                if (dt.Select().First().ItemArray[0].ToString() == "2")
                    permission = true;
                else
                    permission = false;

            }

            return permission;
        }

        /// <summary>
        /// Reshapes PDOData for the Word report; nothing happens when the first result table is
        /// empty, leaving every table under its default name.
        /// </summary>
        private void initialiseData(DataSet data)
        {
            if (data.Tables[0].Rows.Count > 0)
            {
                List<string> doNotPivot = new List<string>();

                // processSection returns the index where the next section begins, so the loop
                // walks the result sets section by section until it passes the last table.
                int start = 0;
                while (start < data.Tables.Count)
                {
                    start = processSection(start, doNotPivot);
                }

                foreach (DataTable dt in PDOData.Tables)
                {
                    // Tables still under default names beginning with "Table" are section markers
                    // or name lists and are left untouched here and in the export.
                    if (!dt.TableName.StartsWith("Table"))
                    {
                        // The exam rewrites run before empty columns are removed, because they
                        // read fixed source columns by name that removal could already have
                        // dropped.
                        transformExamsTables(dt);
                        keepOnlyDatesInSEN(dt);
                        removeEmptyColumns(dt);
                        // Example: a one-row table with 10 non-empty columns exceeds 8 and becomes
                        // 10 name/value rows, unless its section listed it with Pivot false.
                        if (dt.Rows.Count == 1 && dt.Columns.Count > MAX_COLUMNS && !doNotPivot.Contains(dt.TableName))
                        {
                            pivotTable(dt);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same section naming as the student path; staff tables skip the exam and SEN rewrites and
        /// use the 6-column pivot threshold.
        /// </summary>
        private void initialiseStaffData(DataSet data)
        {
            if (data.Tables[0].Rows.Count > 0)
            {
                List<string> doNotPivot = new List<string>();

                int start = 0;
                while (start < data.Tables.Count)
                {
                    start = processSection(start, doNotPivot);
                }

                foreach (DataTable dt in PDOData.Tables)
                {
                    if (!dt.TableName.StartsWith("Table"))
                    {
                        removeEmptyColumns(dt);
                        if (dt.Rows.Count == 1 && dt.Columns.Count > MAX_Staff_COLUMNS && !doNotPivot.Contains(dt.TableName))
                        {
                            pivotTable(dt);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same section naming as the other paths, using the contact pivot threshold of 6 columns.
        /// </summary>
        private void initialiseContactData(DataSet data)
        {
            if (data.Tables[0].Rows.Count > 0)
            {
                List<string> doNotPivot = new List<string>();

                int start = 0;
                while (start < data.Tables.Count)
                {
                    start = processSection(start, doNotPivot);
                }

                foreach (DataTable dt in PDOData.Tables)
                {
                    if (!dt.TableName.StartsWith("Table"))
                    {
                        removeEmptyColumns(dt);
                        if (dt.Rows.Count == 1 && dt.Columns.Count > MAX_CONTACT_COLUMNS && !doNotPivot.Contains(dt.TableName))
                        {
                            pivotTable(dt);
                        }
                    }
                }
            }
        }

        private void keepOnlyDatesInSEN(DataTable dt)
        {
            // Only tables whose names start with SEN in any letter case are changed.
            if (dt.TableName.StartsWith("SEN", StringComparison.InvariantCultureIgnoreCase))
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (dt.Columns.Contains("Review Date") && dr["Review Date"] is DateTime)
                    {
                        // Keeps the date and drops the time of day; non-date values such as DBNull
                        // are left as they are.
                        dr["Review Date"] = ((DateTime)dr["Review Date"]).Date;
                    }

                    if (dt.Columns.Contains("Next Review Start Date") && dr["Next Review Start Date"] is DateTime)
                    {
                        dr["Next Review Start Date"] = ((DateTime)dr["Next Review Start Date"]).Date;
                    }
                }
            }
        }

        /// <summary>
        /// A section is laid out as a table at idx, then a name list at idx + 1, then one data
        /// table per row of that list; for example a list with 3 rows names tables idx + 2 to idx +
        /// 4 and the method returns idx + 5.
        /// </summary>
        private int processSection(int idx, ICollection<string> doNotPivot)
        {
            DataTable tbl = PDOData.Tables[idx + 1];
            int i = idx + 2;
            foreach (DataRow dr in tbl.Rows)
            {
                // Column 0 of each name-list row becomes the name of the matching data table, in
                // row order.
                PDOData.Tables[i].TableName = dr[0].ToString();
                ++i;

                // The exclusion stores the Table Name column, which is later compared with the
                // table's actual name, so it only matches when that value equals the column 0
                // value.
                if (tbl.Columns.Contains("Pivot") && !Convert.ToBoolean(dr["Pivot"]))
                {
                    doNotPivot.Add(dr["Table Name"].ToString());
                }
            }

            // The returned index is the first table after this section's data tables, the start of
            // the next section.
            return i;
        }

        private void pivotTable(DataTable dt)
        {
            // The caller guarantees exactly one row; a copy keeps the original values while the
            // table itself is emptied and rebuilt.
            DataTable temp = dt.Copy();
            dt.Rows.Clear();
            dt.Columns.Clear();

            // Two unnamed columns are added, which the collection names Column1 and Column2, so
            // hasColumnHeadings later reports no headings and the export prints no heading row.
            dt.Columns.Add(new DataColumn());
            dt.Columns.Add(new DataColumn());

            for (int j = 0; j < temp.Columns.Count; j++)
            {
                string value;
                // Dates are shown as dd/MM/yyyy without a time; every other value uses its own
                // ToString, so DBNull becomes an empty string.
                if (temp.Rows[0][j] is DateTime)
                {
                    DateTime dtm = (DateTime)temp.Rows[0][j];
                    value = dtm.ToString("dd/MM/yyyy");
                }
                else
                {
                    value = temp.Rows[0][j].ToString();
                }

                // Each original column becomes one row: its column name beside its value.
                dt.Rows.Add(temp.Columns[j].ColumnName, value);
            }
        }

        private void transformExamsTables(DataTable dt)
        {
            // Empty exam tables keep their original columns and are later dropped entirely by
            // removeEmptyColumns.
            if (dt.Rows.Count == 0)
            {
                return;
            }

            // Exam tables are recognised by exact, case-sensitive section names given by the name
            // list; other tables pass through unchanged.
            if (dt.TableName.Equals("Results, Endorsements and Equivalents"))
            {
                transformResultsTable(dt);
                return;
            }

            if (dt.TableName.Equals("Entries and Forecasts"))
            {
                transformEntriesTable(dt);
                return;
            }

            if (dt.TableName.Equals("Coursework Marks"))
            {
                transformCourseworkTable(dt);
            }
        }

        private void transformCourseworkTable(DataTable dt)
        {
            // Renames source columns in place to display headings; the source table must contain
            // all eight lower-case columns or this throws.
            dt.Columns["season"].ColumnName = "Season";
            dt.Columns["board"].ColumnName = "Board";
            dt.Columns["component_code"].ColumnName = "Code";
            dt.Columns["component_title"].ColumnName = "Title";
            dt.Columns["element_code"].ColumnName = "Element";
            dt.Columns["level"].ColumnName = "Level";
            dt.Columns["result"].ColumnName = "Result";
            dt.Columns["status"].ColumnName = "Status";
        }

        private void transformEntriesTable(DataTable dt)
        {
            // The table is rebuilt rather than renamed so the two forecast columns can merge into
            // one Fcst column and all values become strings.
            DataTable temp = dt.Copy();

            dt.Rows.Clear();
            dt.Columns.Clear();

            dt.Columns.Add(new DataColumn("Season"));
            dt.Columns.Add(new DataColumn("Level"));
            dt.Columns.Add(new DataColumn("Board"));
            dt.Columns.Add(new DataColumn("Code"));
            dt.Columns.Add(new DataColumn("Title"));
            dt.Columns.Add(new DataColumn("Status"));
            dt.Columns.Add(new DataColumn("Mode"));
            dt.Columns.Add(new DataColumn("Fcst"));

            foreach (DataRow dr in temp.Rows)
            {
                // Values are added by position, so their order must follow the eight columns added
                // above.
                dt.Rows.Add(dr["season"].ToString(),
                    dr["level"].ToString(),
                    dr["board"].ToString(),
                    dr["code"].ToString(),
                    dr["title"].ToString(),
                    dr["status"].ToString(),
                    dr["mode"].ToString(),
                    pairValue(dr["forecast1"].ToString(), dr["forecast2"].ToString()));
            }
        }

        /// <summary>
        /// Rebuilds result rows with paired grade, points, endorsement, equivalent and forecast
        /// values merged into single columns.
        /// </summary>
        private void transformResultsTable(DataTable dt)
        {
            DataTable temp = dt.Copy();

            dt.Rows.Clear();
            dt.Columns.Clear();

            dt.Columns.Add(new DataColumn("Date"));
            dt.Columns.Add(new DataColumn("Level"));
            dt.Columns.Add(new DataColumn("Board"));
            dt.Columns.Add(new DataColumn("Code"));
            dt.Columns.Add(new DataColumn("Title"));
            dt.Columns.Add(new DataColumn("Status"));
            dt.Columns.Add(new DataColumn("Result"));
            dt.Columns.Add(new DataColumn("Points"));
            dt.Columns.Add(new DataColumn("Endrs"));
            dt.Columns.Add(new DataColumn("Equiv"));
            dt.Columns.Add(new DataColumn("Ext"));
            dt.Columns.Add(new DataColumn("Fcst"));

            foreach (DataRow dr in temp.Rows)
            {
                // External is "Yes" only for the exact value "T"; anything else, including an
                // empty value, shows "No".
                dt.Rows.Add(dr["date"].ToString(),
                    dr["level"].ToString(),
                    dr["board"].ToString(),
                    dr["code"].ToString(),
                    dr["title"].ToString(),
                    dr["status"].ToString(),
                    pairValue(dr["result1"].ToString(), dr["result2"].ToString()),
                    pairValue(dr["points1"].ToString(), dr["points2"].ToString()),
                    pairValue(dr["endorsement1"].ToString(), dr["endorsement2"].ToString()),
                    pairValue(dr["equivalent1"].ToString(), dr["equivalent2"].ToString()),
                    (dr["external"].ToString() == "T" ? "Yes" : "No"),
                    pairValue(dr["forecast1"].ToString(), dr["forecast2"].ToString()));
            }
        }

        /// <summary>
        /// Merges two related values: ("A","") gives "A", ("","B") gives "? B", ("A","B") gives "A
        /// B" and two empty values give an empty string.
        /// </summary>
        private string pairValue(string value1, string value2)
        {
            if (string.IsNullOrEmpty(value1) && string.IsNullOrEmpty(value2))
            {
                return string.Empty;
            }
            if (!string.IsNullOrEmpty(value1) && string.IsNullOrEmpty(value2))
            {
                return value1;
            }

            if (string.IsNullOrEmpty(value1) && !string.IsNullOrEmpty(value2))
            {
                return "? " + value2;
            }

            return value1 + " " + value2;
        }

        /// <summary>
        /// A table counts as empty when no cell has non-whitespace text; DBNull renders as an empty
        /// string, so all-null rows count as empty.
        /// </summary>
        private bool isEmpty(DataTable dt)
        {
            bool empty = true;
            foreach (DataRow dr in dt.Rows)
            {
                if (dr.ItemArray.Any(x => x != null && !string.IsNullOrWhiteSpace(x.ToString())))
                {
                    empty = false;
                    break;
                }
            }

            return empty;
        }

        public String GetPersonName()
        {
            // Needs a generate call first and a row in table 0; the name shown in the Word report
            // comes from that row's Comment column.
            return PDOData.Tables[0].Rows[0]["Comment"].ToString();
        }

        public String GetXMLPersonName()
        {
            // Reads the Header table by name, so it works only after assignTableNames has run on
            // PDOXMLData.
            return PDOXMLData.Tables[TBL_HEADER].Rows[0]["Comment"].ToString();
        }

        public void ClearGeneratedOutputList()
        {
            // Empties the list in place, so SaveAuditLog does nothing until new outputs are added.
            GeneratedDataOutputs.Value.Clear();
        }

        #region Load And Save

        /// <summary>
        ///   Loads this instance's PDOConfigure object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand(CONFIGURE_LOAD)]
        public void LoadConfigure()
        {
            // The configuration is loaded per user, keyed by the current user's id.
            IDbCommand cmdConfigureLoad = createDatabaseCommandFromAttribute();
            addCommandParameter(cmdConfigureLoad, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);
            cmdConfigureLoad.CommandType = CommandType.StoredProcedure;
            DataSet ds = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(cmdConfigureLoad);
            // With no rows the existing PdoConfigure stays in place, so defaults survive a user
            // who has never saved.
            if (ds != null && ds.Tables[0].Rows.Count >= 1)
            {
                PdoConfigure = new PDOCache(ds.Tables[0].Rows[0], ds.Tables[0].Columns);
            }
        }

        /// <summary>
        ///   Loads this instance's PDOAuditCollection object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand(AUDIT_LOAD)]
        public void LoadAuditLog()
        {
            IDbCommand cmdAuditLoad = createDatabaseCommandFromAttribute();
            cmdAuditLoad.CommandType = CommandType.StoredProcedure;
            DataSet ds = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(cmdAuditLoad);
            //mepty result set processed here as if we delete the last record...
            //all we need to do is reload the collection
            _dsAuditLogs = ds;
            // The collection is rebuilt only for a single-table result; otherwise the previous
            // AuditLogCollection is kept while _dsAuditLogs already holds the new set.
            if (ds != null && ds.Tables.Count == 1)
            {
                AuditLogCollection = new PDOAuditCollection(ds.Tables[0]);
            }
        }

        [DatabaseCommand(CONFIGURE_SAVE)]
        public void SaveConfigure()
        {
            IDbCommand cmdConfigureSave = createDatabaseCommandFromAttribute();
            addCommandParameter(cmdConfigureSave, "@user_id", SYMETRO.Entities.Cache.CurrentUser.UserID);
            addCommandParameter(cmdConfigureSave, "@output_file_location", PdoConfigure.OutputFileLocationAttribute);
            cmdConfigureSave.CommandType = CommandType.StoredProcedure;
            Database db = SYMETRO.Entities.Cache.CurrentDatabase;
            // The save runs inside a transaction and commits only if the call returns without
            // throwing; its result set is not used.
            using (DatabaseTransaction trans = new DatabaseTransaction())
            {
                db.RetrieveDataSet(cmdConfigureSave);
                trans.Commit();
            }
        }

        [DatabaseCommand(AUDIT_SAVE)]
        public void SaveAuditLog()
        {
            // if the list is empty then don't save an empty file
            if (GeneratedDataOutputs.Value.Count == 0)
            {
                return;
            }
            // All gathered outputs go to the database in one XML parameter built by the
            // collection.
            IDbCommand cmdOutputSave = createDatabaseCommandFromAttribute();
            addCommandParameter(cmdOutputSave, "@auditLogXML", GeneratedDataOutputs.BuildSaveXML());
            cmdOutputSave.CommandType = CommandType.StoredProcedure;
            Database db = SYMETRO.Entities.Cache.CurrentDatabase;
            using (DatabaseTransaction trans = new DatabaseTransaction())
            {
                DataSet ds = db.RetrieveDataSet(cmdOutputSave);
                trans.Commit();
                // The audit log is refreshed from the set the save returns, after the commit, and
                // only when exactly one table comes back.
                if (ds != null && ds.Tables.Count == 1)
                {
                    _dsAuditLogs = ds;
                    AuditLogCollection = new PDOAuditCollection(ds.Tables[0]);
                }
            }
        }

        #endregion

        [DatabaseCommand(PDO_AGREEMENT_LOAD)]
        public string GetAgreementText()
        {
            IDbCommand cmdOutputSave = createDatabaseCommandFromAttribute();
            cmdOutputSave.CommandType = CommandType.StoredProcedure;
            // The scalar result is converted with ToString, so the procedure must return a value
            // for this to give text.
            return SYMETRO.Entities.Cache.CurrentDatabase.RetrieveScalar(cmdOutputSave).ToString();
        }

        private void removeEmptyColumns(DataTable dt)
        {
            // Walks from the last column down so removing one does not shift the index of columns
            // still to be checked.
            for (int j = dt.Columns.Count - 1; j >= 0; j--)
            {
                if (columnIsEmpty(dt, j))
                {
                    dt.Columns.Remove(dt.Columns[j]);
                }
            }
        }

        private bool columnIsEmpty(DataTable dt, int col)
        {
            bool empty = true;
            foreach (DataRow dr in dt.Rows)
            {
                // Uses IsNullOrEmpty, so a column holding only spaces is kept, unlike isEmpty; a
                // table with no rows loses every column.
                if (!string.IsNullOrEmpty(dr[col].ToString()))
                {
                    empty = false;
                    break;
                }
            }

            return empty;
        }

        /// <summary>
        /// Headings count as present when any column name does not begin with "Column", the prefix
        /// given to auto-named columns such as those of a pivoted table.
        /// </summary>
        private bool hasColumnHeadings(DataTable dt)
        {
            bool headingFound = false;
            foreach (DataColumn dc in dt.Columns)
            {
                if (!dc.ColumnName.StartsWith("Column"))
                {
                    headingFound = true;
                    break;
                }
            }

            return headingFound;
        }

        public void ExportToDocx(string filename, DateTime fileDateTime, string role)
        {
            // One timestamp text is used in both the footer and the "Report Date" line.
            string reportDate = fileDateTime.ToString("dd/MM/yyyy HH:mm");
            string name = GetPersonName() + " - " + role;

            using (DocxReporter docx = new DocxReporter(filename))
            {
                docx.AddFooter(name, "#PageOfPages", reportDate);
                docx.AddParagraph(name, 32, true);
                docx.AddParagraph("Report Date: " + reportDate, 22, false);
                docx.AddParagraph();

                foreach (DataTable dt in PDOData.Tables)
                {
                    // Only named tables with at least one row holding real text are written, so
                    // section markers, name lists and blank tables are skipped.
                    if (dt.Rows.Count > 0 && !dt.TableName.StartsWith("Table") && !isEmpty(dt))
                    {
                        addTable(docx, dt, role.ToLower());
                    }
                }

                // The document is saved and then disposed at the end of the using block before the
                // file is opened.
                docx.SaveDocument();
            }

            // Opens the saved file with its default associated application.
            System.Diagnostics.Process.Start(filename);
        }

        private void addTable(DocxReporter docx, DataTable dt, string role)
        {
            // Tables are split into blocks of up to 300 rows, each with its own heading paragraph.
            int maxRow = 300;

            int skipRow = 0;
            string tableName = dt.TableName;
            Boolean isTableNameField = true;

            // Example: 700 rows give blocks of 300, 300 and 100; 305 rows give one block of 305,
            // because a remainder of 10 rows or fewer is added to the current block instead of
            // starting a new one.
            while (skipRow < dt.Rows.Count)
            {
                if (skipRow > 0)
                {
                    tableName = dt.TableName + " (continued)";
                    isTableNameField = false;
                }
                // Once maxRow shrinks to the remaining count, this block is the last, since
                // skipRow then reaches the row total.
                if (dt.Rows.Count - skipRow - maxRow <= 10)
                {
                    maxRow = dt.Rows.Count - skipRow;
                }

                // Later blocks are headed with the table name plus "(continued)" and pass false
                // instead of true as the third argument.
                docx.AddParagraphKeepNext(tableName, 24, isTableNameField);
                // The loop condition keeps at least one row in each block, so CopyToDataTable
                // always has rows to copy.
                docx.AddTable(dt.Select().Skip(skipRow).Take(maxRow).CopyToDataTable(), hasColumnHeadings(dt));
                docx.AddParagraph();
                skipRow += maxRow;
            }
        }
    }
}
