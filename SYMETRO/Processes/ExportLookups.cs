/*
 * Exports a fixed list of lookup tables into one XML file. GenerateExportLookups first checks that
 * a file name and an existing folder are set. It then runs one stored procedure whose result sets
 * land in exportDataSet: tables 0 and 1 describe the true and group lookup types, and later tables
 * hold each lookup's rows and optional category rows. For each lookup, modeByCode supplies the
 * configured mode, and only when that mode is STD, STATCAT or STATFIX does
 * generateLookupDataForXML write a Lookup element through the shared xtW writer, with
 * getCloneTable reshaping the rows into five export columns. The document is built in memory and
 * written to disk at the end, so nothing is saved if an earlier step throws.
 */
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Per-run state lives in instance fields. exportDataSet, the two type lists and xtW are all
    /// set inside GenerateExportLookups and read by the private helpers, so two exports running at
    /// once on one instance would share them.
    /// </summary>
    public sealed class ExportLookups : AbstractProcess
    {
        //Strings
        private string fileName;
        private string saveFolder;
        /// <summary>
        /// Written as the Type element of each lookup and compared in generateLookupDataForXML;
        /// exactly "True" selects the category_id column of a category table, and any other value
        /// selects base_group_id.
        /// </summary>
        private static string TRUE_TYPE = "True";
        /// <summary>
        /// Marks lookups whose mode comes from groupLookupTypes and whose category rows are matched
        /// on base_group_id.
        /// </summary>
        private static string GROUP_TYPE = "Group";
        //Datasets
        private System.Data.DataSet exportDataSet;

        //Private objects
        private Entities.TrueLookupTypes trueLookupTypes;
        /// <summary>
        /// Both type lists are filled from result sets 0 and 1 in GenerateExportLookups and
        /// searched by modeByCode; they stay null until then.
        /// </summary>
        private Entities.GroupLookupTypes groupLookupTypes;

        //int
        private static int TABLE_LOOKUP_TYPE = 0;
        /// <summary>
        /// Each TABLE_ value is a position in exportDataSet.Tables, so the list must follow the
        /// order in which the stored procedure returns its result sets; one inserted result set
        /// shifts every later index. Positions 0 and 1 hold type metadata, 2 to 35 hold lookups
        /// without categories, and from 36 on each lookup is followed by its category table.
        /// </summary>
        private static int TABLE_GROUP_TYPE = 1;
        private static int TABLE_ACHIEVEOUT = 2;
        private static int TABLE_ACHIEVESUBJ = 3;
        private static int TABLE_ACHIEVETYPE = 4;
        private static int TABLE_AGENTDESC = 5;
        private static int TABLE_ATTROLE = 6;
        private static int TABLE_BEHAVLOC = 7;
        private static int TABLE_BEHAVOUT = 8;
        private static int TABLE_BEHAVSTA = 9;
        private static int TABLE_BEHAVTIM = 10;
        private static int TABLE_BEHAVTYP = 11;
        private static int TABLE_COMMTYPE = 12;
        private static int TABLE_CONCSTATUS = 13;
        private static int TABLE_CONCTYPE = 14;
        private static int TABLE_CRITPUR = 15;
        private static int TABLE_DFESEAL = 16;
        private static int TABLE_DIET = 17;
        /// <summary>
        /// Paired with the lookup code IMPAIRCAT in GenerateExportLookups rather than with a code
        /// matching this name.
        /// </summary>
        private static int TABLE_EMPDISABIL = 18;
        private static int TABLE_EMPETHNIC = 19;
        private static int TABLE_INTSEASON = 20;
        private static int TABLE_MEAL = 21;
        private static int TABLE_MEDEVTTYP = 22;
        private static int TABLE_MREASON = 23;
        private static int TABLE_MSOURCE = 24;
        private static int TABLE_OCCUPAT = 25;
        private static int TABLE_ROUTE = 26;
        private static int TABLE_SCHPURPOSE = 27;
        private static int TABLE_SENEVNTTYP = 28;
        private static int TABLE_SENPROVTYP = 29;
        private static int TABLE_SENRELNTYP = 30;
        private static int TABLE_SENREVWSTA = 31;
        private static int TABLE_SENREVWTYP = 32;
        private static int TABLE_SUPERTITLE = 33;
        private static int TABLE_TITLE = 34;
        private static int TABLE_WITHREAS = 35;
        /// <summary>
        /// From here the indices come in pairs: an even value holds a lookup's rows and the next
        /// odd value holds the category table whose codes fill its Category column.
        /// </summary>
        private static int TABLE_APSTATUS = 36;
        private static int TABLE_APSTATUS_CATEGORY = 37;
        private static int TABLE_DESTINATN = 38;
        private static int TABLE_DESTINATN_CATEGORY = 39;
        private static int TABLE_LANGUAGE = 40;
        private static int TABLE_LANGUAGE_CATEGORY = 41;
        private static int TABLE_MEDEVTDESC = 42;
        private static int TABLE_MEDEVTDESC_CATEGORY = 43;
        private static int TABLE_RELATNTYP = 44;
        private static int TABLE_RELATNTYP_CATEGORY = 45;
        private static int TABLE_RELIGION = 46;
        private static int TABLE_RELIGION_CATEGORY = 47;
        private static int TABLE_RSNFORLEAV = 48;
        private static int TABLE_RSNFORLEAV_CATEGORY = 49;
        private static int TABLE_SENSTATUS = 50;
        private static int TABLE_SENSTATUS_CATEGORY = 51;
        private static int TABLE_TEACHERCAT = 52;
        private static int TABLE_TEACHERCAT_CATEGORY = 53;

        //Modes
        private static string MODE_STD = "STD";
        /// <summary>
        /// Only these three mode codes cause a lookup to be exported. A lookup with any other mode,
        /// or with an empty mode because modeByCode found nothing, is left out of the file.
        /// </summary>
        private static string MODE_STATCAT = "STATCAT";
        private static string MODE_STATFIX = "STATFIX";

        //Xml Objects
        private System.Xml.XmlTextWriter xtW;

        #region Instantiation
        /// <summary>
        /// Calls LookupMaintenanceCache.Populate on every construction, including through the
        /// two-argument constructor, before any field is set.
        /// </summary>
        public ExportLookups()
        {
            //lookup cache population
            LookupMaintenanceCache.Populate();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the cache call above runs here too;
        /// the two values are only stored and are checked later by valid().
        /// </summary>
        public ExportLookups(string fileName, string saveFolder)
            : this()
        {
            this.fileName = fileName;
            this.saveFolder = saveFolder;
        }
        #endregion

        #region Attributes

        /// <summary>
        /// Combined with SaveFolder at save time; no extension is added, so the name must already
        /// carry any extension wanted.
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        /// <summary>
        /// Must name an existing directory when GenerateExportLookups runs, or the export returns
        /// false without touching the database.
        /// </summary>
        public string SaveFolder
        {
            get { return saveFolder; }
            set { saveFolder = value; }
        }

        #endregion

        #region Business logic
        /// <summary>
        /// Returns false when valid() rejects the file name or folder, before any database call.
        /// Otherwise it runs the stored procedure, loads the type lists that modeByCode depends on,
        /// writes each exported lookup, saves the file and returns true. There is no try/catch, so
        /// database, XML or file errors surface as exceptions rather than as false.
        /// </summary>
        public bool GenerateExportLookups()
        {
            if (valid())
            {
                //Execute stored procedure and return results
                populateExportData();

                //Populate type lists
                trueLookupTypes = new SYMETRO.Entities.TrueLookupTypes();
                // Must happen before the first modeByCode call, which searches these lists; result
                // set 0 describes true lookups and result set 1 group lookups.
                trueLookupTypes.Load(exportDataSet.Tables[TABLE_LOOKUP_TYPE]);

                groupLookupTypes = new SYMETRO.Entities.GroupLookupTypes();
                groupLookupTypes.Load(exportDataSet.Tables[TABLE_GROUP_TYPE]);

                //Generate data
                System.IO.StringWriter sW = new System.IO.StringWriter();
                // Everything is buffered in sW and copied to disk only after the last element is
                // closed. No WriteStartDocument call is made, so the output has no XML
                // declaration, and the writer's default formatting puts it on a single line
                // without indentation.
                xtW = new System.Xml.XmlTextWriter(sW);
                xtW.WriteStartElement("Data");
                xtW.WriteElementString("Version", "1.0");
                // Data and Lookups stay open while the blocks below each add one Lookup child; the
                // two WriteEndElement calls after the last block close them in reverse order.
                xtW.WriteStartElement("Lookups");

                //TrueTypes
                //ACHIVEOUT
                lookupTableStructure lts = new lookupTableStructure();

                // The same lts instance is reused by every block below. Each block overwrites
                // tablename and mode, and sets datasetId, categoryTableId and type before writing,
                // so a written lookup never carries values from the previous block. The tablename
                // is both the code searched in the type list and the LookupCode written to the
                // XML.
                lts.tablename = "ACHIEVOUT";
                // true means the code is searched in trueLookupTypes. The search is case
                // sensitive, so this string must match the type's Code exactly.
                lts.mode = modeByCode(lts.tablename, true);
                // An empty mode, from an unknown code or a null mode attribute, fails all three
                // tests, and the lookup is left out without any message. Example: if ACHIEVOUT has
                // mode STATFIX it is written with Mode STATFIX; if its type row is missing, no
                // Lookup element for it appears.
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_ACHIEVEOUT;
                    // Zero means no category table. Index 0 is the lookup type result set, so it
                    // can never be a real category table.
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //ACHIEVESUBJ
                lts.tablename = "ACHIEVSUBJ";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_ACHIEVESUBJ;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //ACHIEVETYPE
                lts.tablename = "ACHIEVTYP";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_ACHIEVETYPE;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //AGENTDESC
                lts.tablename = "AGENTDESC";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_AGENTDESC;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //ATTROLE
                lts.tablename = "ATTROLE";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_ATTROLE;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //BEHAVLOC
                lts.tablename = "BEHAVLOC";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_BEHAVLOC;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //BEHAVOUT
                lts.tablename = "BEHAVOUT";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_BEHAVOUT;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //BEHAVSTA
                lts.tablename = "BEHAVSTA";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_BEHAVSTA;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //BEHAVTIM
                lts.tablename = "BEHAVTIM";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_BEHAVTIM;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //BEHAVTYP
                lts.tablename = "BEHAVTYP";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_BEHAVTYP;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //COMMTYPE
                lts.tablename = "COMMTYPE";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_COMMTYPE;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //CONCSTATUS
                lts.tablename = "CONCSTATUS";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_CONCSTATUS;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //CONCTYPE
                lts.tablename = "CONCTYPE";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_CONCTYPE;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //CRITPUR
                lts.tablename = "CRITPUR";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_CRITPUR;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //DFESEAL - Group
                lts.tablename = "DFESEAL";
                // false switches the search to groupLookupTypes, and the Group type set below
                // would make getCloneTable read base_group_id from a category table. With
                // categoryTableId 0 here, no category table is used.
                lts.mode = modeByCode(lts.tablename, false);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_DFESEAL;
                    lts.categoryTableId = 0;
                    lts.type = GROUP_TYPE;
                    generateLookupDataForXML(lts);
                }

                //DIET - Group
                lts.tablename = "Diet";
                // Group codes are searched with the exact casing written here, mixed case in this
                // block, so they must match the group type's Code character for character.
                lts.mode = modeByCode(lts.tablename, false);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_DIET;
                    lts.categoryTableId = 0;
                    lts.type = GROUP_TYPE;
                    generateLookupDataForXML(lts);
                }

                //EMPDISABIL
                lts.tablename = "IMPAIRCAT";
                // The code searched and written is IMPAIRCAT, while the rows come from the
                // TABLE_EMPDISABIL result set; the code and the dataset index are set
                // independently.
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_EMPDISABIL;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //EMPETHNIC
                lts.tablename = "EMPETHNIC";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_EMPETHNIC;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //INTSEASON
                lts.tablename = "INTSEASON";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_INTSEASON;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //MEAL - Group
                lts.tablename = "Meal";
                lts.mode = modeByCode(lts.tablename, false);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_MEAL;
                    lts.categoryTableId = 0;
                    lts.type = GROUP_TYPE;
                    generateLookupDataForXML(lts);
                }

                //MEDEVTTYPE
                lts.tablename = "MEDEVTTYP";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_MEDEVTTYP;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //MREASON
                lts.tablename = "MREASON";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_MREASON;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //MSOURCE
                lts.tablename = "MSOURCE";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_MSOURCE;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //OCCUPAT
                lts.tablename = "OCCUPAT";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_OCCUPAT;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //ROUTE - Group
                lts.tablename = "Route";
                lts.mode = modeByCode(lts.tablename, false);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_ROUTE;
                    lts.categoryTableId = 0;
                    lts.type = GROUP_TYPE;
                    generateLookupDataForXML(lts);
                }

                //SCHPURPOSE
                lts.tablename = "SCHPURPOSE";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_SCHPURPOSE;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //SENEVNTTYP
                lts.tablename = "SENEVNTTYP";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_SENEVNTTYP;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //SENPROVTYP
                lts.tablename = "SENPROVTYP";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_SENPROVTYP;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //SENRELNTYP
                lts.tablename = "SENRELNTYP";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_SENRELNTYP;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //SENREVWSTA
                lts.tablename = "SENREVWSTA";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_SENREVWSTA;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //SENREVWTYP
                lts.tablename = "SENREVWTYP";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_SENREVWTYP;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //SUPERTITLE
                lts.tablename = "SUPERTITLE";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_SUPERTITLE;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //TITLE
                lts.tablename = "TITLE";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_TITLE;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //WITHREAS
                lts.tablename = "WITHREAS";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_WITHREAS;
                    lts.categoryTableId = 0;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //AIMSTATUS
                lts.tablename = "APSTATUS";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_APSTATUS;
                    // First lookup with a category table: each row's category_id is matched
                    // against the rows of result set 37 to fill the Category column.
                    lts.categoryTableId = TABLE_APSTATUS_CATEGORY;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //DESTINATN
                lts.tablename = "DESTINATN";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_DESTINATN;
                    lts.categoryTableId = TABLE_DESTINATN_CATEGORY;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //EMPLANG - Group
                lts.tablename = "Language";
                lts.mode = modeByCode(lts.tablename, false);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_LANGUAGE;
                    // A group lookup with categories, so its category rows are matched on
                    // base_group_id rather than category_id.
                    lts.categoryTableId = TABLE_LANGUAGE_CATEGORY;
                    lts.type = GROUP_TYPE;
                    generateLookupDataForXML(lts);
                }

                //INCDEV
                lts.tablename = "MEDEVTDESC";
                // The mode is fixed to STATCAT instead of being looked up. The condition below is
                // therefore always true, and this lookup is exported whatever the type lists hold.
                lts.mode = MODE_STATCAT;
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_MEDEVTDESC;
                    lts.categoryTableId = TABLE_MEDEVTDESC_CATEGORY;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //RELATNTYP
                lts.tablename = "RELATNTYP";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_RELATNTYP;
                    lts.categoryTableId = TABLE_RELATNTYP_CATEGORY;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //RELIGION - Group
                lts.tablename = "Religion";
                lts.mode = modeByCode(lts.tablename, false);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_RELIGION;
                    lts.categoryTableId = TABLE_RELIGION_CATEGORY;
                    lts.type = GROUP_TYPE;
                    generateLookupDataForXML(lts);
                }

                //RSNLEAVE
                lts.tablename = "RSNFORLEAV";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_RSNFORLEAV;
                    lts.categoryTableId = TABLE_RSNFORLEAV_CATEGORY;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                //SENSTATUS - Group
                lts.tablename = "SENStatus";
                lts.mode = modeByCode(lts.tablename, false);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_SENSTATUS;
                    lts.categoryTableId = TABLE_SENSTATUS_CATEGORY;
                    lts.type = GROUP_TYPE;
                    generateLookupDataForXML(lts);
                }

                //TEACHERCAT
                lts.tablename = "TEACHERCAT";
                lts.mode = modeByCode(lts.tablename, true);
                if ((lts.mode.Equals(MODE_STD)) || (lts.mode.Equals(MODE_STATCAT)) || (lts.mode.Equals(MODE_STATFIX)))
                {
                    lts.datasetId = TABLE_TEACHERCAT;
                    lts.categoryTableId = TABLE_TEACHERCAT_CATEGORY;
                    lts.type = TRUE_TYPE;
                    generateLookupDataForXML(lts);
                }

                // Closes Lookups, then Data. Closing xtW also closes sW, whose text can still be
                // read afterwards through ToString.
                xtW.WriteEndElement();
                xtW.WriteEndElement();
                xtW.Close();
                sW.Close();
                // FileMode.Create replaces any existing file with the same name. The StreamWriter
                // uses its default encoding, UTF-8 without a byte order mark.
                System.IO.FileStream fsr = new System.IO.FileStream(System.IO.Path.Combine(saveFolder, fileName), System.IO.FileMode.Create, System.IO.FileAccess.Write);
                System.IO.StreamWriter sw = new System.IO.StreamWriter(fsr);
                sw.Write(sW.ToString());
                // Closing sw flushes the text and also closes fsr, so the following Close has no
                // further effect.
                sw.Close();
                fsr.Close();
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Clears the status message before checking, and sets no new message on failure; the
        /// caller only sees false. Only the empty string counts as missing for either name. A
        /// folder that does not exist also fails, and that includes a null SaveFolder, for which
        /// Directory.Exists returns false.
        /// </summary>
        private bool valid()
        {
            Entities.Cache.StatusMessage("", Entities.UserMessageEventEnum.Information);
            bool isValid = true;

            if ((FileName == "") || (SaveFolder == ""))
            {
                isValid = false;
                return isValid;
            }
            else if (!System.IO.Directory.Exists(SaveFolder))
            {
                isValid = false;
                return isValid;
            }

            return isValid;
        }

        /// <summary>
        /// The attribute supplies the stored procedure name used by
        /// createDatabaseCommandFromAttribute for this method. Its result sets must arrive in the
        /// order of the TABLE_ constants.
        /// </summary>
        [DatabaseCommandCreator.DatabaseCommand("symetro.sta_pix_ExportLookups_GetLookupsData")]
        private void populateExportData()
        {
            // Cleared first, so if the retrieval throws, no result from an earlier run remains in
            // the field.
            exportDataSet = null;
            System.Data.IDbCommand cmd = createDatabaseCommandFromAttribute();
            // Marks the command text as a procedure name rather than as SQL text.
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            exportDataSet = Entities.Cache.CurrentDatabase.RetrieveDataSet(cmd);
        }

        /// <summary>
        /// Writes one Lookup element holding LookupCode, Mode and Type, then the lookup's rows as a
        /// Values element with one Value child per row. It requires xtW to be open inside Lookups
        /// and exportDataSet to be loaded. Example: a row with code A, description Alpha, no
        /// category, active 1 and display order 2 becomes a Value with Code A, Description Alpha,
        /// an empty Category, Active 1 and DisplayOrder 2. A DBNull code or description is omitted
        /// from its Value, because WriteXml skips null columns.
        /// </summary>
        private void generateLookupDataForXML(lookupTableStructure lts)
        {
            System.Data.DataSet ds = null;
            xtW.WriteStartElement("Lookup");
            xtW.WriteElementString("LookupCode", lts.tablename);
            xtW.WriteElementString("Mode", lts.mode);
            xtW.WriteElementString("Type", lts.type);

            bool isTrue = true;
            // Any type other than exactly True is treated as a group type.
            if (lts.type.Equals(TRUE_TYPE))
            {
                isTrue = true;
            }
            else
            {
                isTrue = false;
            }

            ds = new System.Data.DataSet();
            // categoryTableId 0 passes no category table, so every Category value is empty.
            if (lts.categoryTableId == 0)
            {
                ds.Tables.Add(getCloneTable(exportDataSet.Tables[lts.datasetId], null, isTrue));
            }
            else
            {
                ds.Tables.Add(getCloneTable(exportDataSet.Tables[lts.datasetId], exportDataSet.Tables[lts.categoryTableId], isTrue));
            }
            // These names become the XML element names: the DataSet name for the wrapper and the
            // table name for each row element.
            ds.DataSetName = "Values";
            ds.Tables[0].TableName = "Value";
            // Writing into xtW places the Values element inside the open Lookup element instead of
            // producing a separate document.
            ds.WriteXml(xtW);

            xtW.WriteEndElement();
        }

        /// <summary>
        /// Searches the list chosen by trueType for the first type whose Code equals code exactly,
        /// ordinal and case sensitive, and returns the code of that type's LookupMode. It returns
        /// an empty string when no type matches or the mode attribute is null, and the caller
        /// treats empty as do not export. Requires the type lists loaded in GenerateExportLookups.
        /// </summary>
        private string modeByCode(string code, bool trueType)
        {
            string mode = "";
            SYMETRO.Entities.AbstractLookupType abstractType = null;

            if (trueType)
            {
                foreach (Entities.TrueLookupType type in trueLookupTypes)
                {
                    if (type.Code.Equals(code))
                    {
                        abstractType = type;
                        break;
                    }
                }
            }
            else
            {
                foreach (Entities.GroupLookupType type in groupLookupTypes)
                {
                    if (type.Code.Equals(code))
                    {
                        abstractType = type;
                        break;
                    }
                }
            }

            // A type that exists but has a null mode attribute yields an empty mode, the same as a
            // missing type.
            if ((abstractType != null) && (!abstractType.LookupModeAttribute.IsNull))
            {
                mode = abstractType.LookupMode.Code;
            }

            return mode;
        }

        /// <summary>
        /// Builds a new table with the five export columns from copyThis. copyThis must have code,
        /// description, active and display_order columns, plus category_id whenever categoryTable
        /// is given. The columns are added by name only, so they are string typed and every copied
        /// value is stored as its string form.
        /// </summary>
        private System.Data.DataTable getCloneTable(System.Data.DataTable copyThis, System.Data.DataTable categoryTable, bool isTrueType)
        {
            string categoryIdColumn = "";
            // The lookup row always holds its category in category_id; what differs is the column
            // read from the category table: base_group_id for group lookups and category_id for
            // true ones.
            if (!isTrueType)
            {
                categoryIdColumn = "base_group_id";
            }
            else
            {
                categoryIdColumn = "category_id";
            }
            System.Data.DataTable returnTable = new System.Data.DataTable();
            returnTable.Columns.Add("Code");
            returnTable.Columns.Add("Description");
            returnTable.Columns.Add("Category");
            returnTable.Columns.Add("Active");
            returnTable.Columns.Add("DisplayOrder");

            foreach (System.Data.DataRow row in copyThis.Rows)
            {
                object[] newRow = new object[5];
                newRow[0] = row["code"];
                newRow[1] = row["description"];
                // The && stops before category_id is read when there is no category table, so
                // lookups without categories need not have that column. A null category_id gives
                // an empty Category.
                if ((categoryTable != null) && (row["category_id"] != System.DBNull.Value))
                {
                    // Stays empty if no category row matches.
                    object categoryCode = "";
                    // For each lookup row, the category rows are scanned from the start and the
                    // first match is taken, so the work grows with rows times categories. Both ids
                    // are compared as strings: a row with category_id 4 matches a category row
                    // whose id column is 4 and takes that row's code, say X, as its Category.
                    foreach (System.Data.DataRow categoryRow in categoryTable.Rows)
                    {
                        if (row["category_id"].ToString().Equals(categoryRow[categoryIdColumn].ToString()))
                        {
                            categoryCode = categoryRow["code"];
                            break;
                        }
                    }
                    newRow[2] = categoryCode;
                }
                else
                {
                    newRow[2] = "";
                }

                // DBNull active and display_order values are replaced by empty strings, so those
                // elements always appear in the XML, empty when the source is null.
                if (row["active"] != System.DBNull.Value)
                {
                    newRow[3] = row["active"];
                }
                else
                {
                    newRow[3] = "";
                }

                if (row["display_order"] != System.DBNull.Value)
                {
                    newRow[4] = row["display_order"];
                }
                else
                {
                    newRow[4] = "";
                }
                // The array order must match the order in which the columns were added above.
                returnTable.Rows.Add(newRow);
            }

            return returnTable;
        }
        #endregion

        #region Extra

        /// <summary>
        /// Returns a copy of fname with the characters Windows forbids in file names (: ? * " | / \
        /// &lt; &gt;), plus dots, commas and square brackets, swapped for spaces, hyphens or round
        /// brackets, then trimmed. Dots are replaced too, so an extension such as .xml must be
        /// appended after cleaning. Example: "Lookups: 1/2.xml" becomes "Lookups- 1-2 xml".
        /// </summary>
        public static string RemoveBadCharactersFromFileName(string fname)
        {
            fname = fname.Replace(".", " ");
            fname = fname.Replace(",", " ");
            fname = fname.Replace(":", "-");
            fname = fname.Replace("?", " ");
            fname = fname.Replace("*", "-");
            fname = fname.Replace("\"", " ");
            fname = fname.Replace("|", "-");
            fname = fname.Replace("/", "-");
            fname = fname.Replace("\\", "-");
            fname = fname.Replace("[", "(");
            fname = fname.Replace("]", ")");
            fname = fname.Replace("<", "(");
            fname = fname.Replace(">", ")");
            fname = fname.Replace("\"", " ");
            // Removes spaces left at either end by the replacements, for example from a trailing
            // dot or comma.
            fname = fname.Trim();
            return fname;
        }

        #endregion
    }
}
