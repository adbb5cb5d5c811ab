/*
 * Holds the working state of one fees charge batch for an editing screen and turns selected
 * students into charge lines for it. Load and Save call stored procedures and rebuild ApplyCharge
 * from the returned DataSet, and setCurrentEntryHeader then picks or creates the entry header that
 * matches CurrentEnterBy. The student searches fill FeesChargeableStudents from four result
 * tables, read by the STUDENTDATA to SIBLINGSTABLE constants. ApplyCharges checks the current
 * header, drops duplicate charges, builds one ChargeSummary per payer through generateBillLine and
 * the create*ChargeforPayer helpers, then newRecalculate copies the recomputed amounts between
 * payers and batch lines. The masterSequence and sequence fields are counters shared by every
 * charge built, and a CSV import must run GenerateChargeBatchentryLines before
 * ImportCSVToChargeBatchEntry.
 */
using System;
using System.IO;
using System.Data;
using System.Collections;
using SYMETRO.Entities;
using System.Xml;
using System.Reflection;
using System.Xml.Schema;

namespace SYMETRO.Processes
{
        #region FeesApplyChargeDetailNew

        ///<summary>
        /// Translates a <see cref="SYMETRO.Entities.FeesApplyCharge">FeesApplyCharge</see> 
        /// between its <see cref="SYMETRO.Entities.Cache.CurrentDatabase">database</see> 
        /// representation and its <see cref="SYMETRO.Processes.FeesCache.ApplyCharge">collection</see> representation.
        ///<seealso cref="SYMETRO.Entities.FeesApplyCharge"/>
        ///</summary>
        [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.PHASE1)]
        public sealed class FeesApplyChargeDetailNew :  ProcessBase
        {
        #region Constructors
                /// <summary>
                /// Wraps the translated "Any" label in angle brackets. fillStudentSearchLookups
                /// reads it while the constructor runs, so the Any descriptions take the label that
                /// Cache.UserInterfaceLabel returns at that moment.
                /// </summary>
                public string AnyLabel { get { return "<" + Cache.UserInterfaceLabel(anyLabel) + ">"; } }
                /// <summary>
                /// Same bracketed form for "None". It is used as the description of every None
                /// pseudo-entry that fillStudentSearchLookups builds.
                /// </summary>
                public string NoneLabel { get { return "<" + Cache.UserInterfaceLabel(noneLabel) + ">"; } }
                /// <summary>
                /// Unlike the Any and None labels, this one is returned without angle brackets.
                /// </summary>
                public string OnRollLabel { get { return Cache.UserInterfaceLabel(onRollLabel); } }
 
                #endregion
        #region Properties

                /// <summary>
                /// Table positions in the DataSets returned by the student procedures: student
                /// rows, financial relationships, existing charges and sibling rows. GetStudents,
                /// both GetSingleStudent overloads and setStudentDetail all index the tables this
                /// way, so each procedure must return its tables in this order.
                /// </summary>
                const int STUDENTDATA = 0;
                const int FINANCIALRELATIONSHIPS = 1;
                const int CHARGESTABLE = 2;
                const int SIBLINGSTABLE=3;

                /// <summary>
                /// Shared charge counters. generateBillLine decrements masterSequence once per
                /// active sub-code and reloads sequence from the batch's entry total, and each
                /// create*ChargeforPayer call adds one to sequence. Example: if
                /// GetTotalEntriesValue returns 5 and a student has two payers, their charges get
                /// SequenceNo 6 and 7, and on the instance's first sub-code both get
                /// MaterSequenceNo -1.
                /// </summary>
                int masterSequence;
                int sequence;
                /// <summary>
                /// ValidateAgaintXSD registers the schema under this namespace. It loads the schema
                /// file from the directory of the entry assembly.
                /// </summary>
                const string TARGET_NAMESPACE_CHARGESFILE = "http://britevik.co.uk/symetro/fees/ChargeBatchReportDef";
                const string XSD_FILE_NAME = "FeesChargeBatchImport.xsd";

                /// <summary>
                /// Raw label keys. The static lookup builders below can't use the instance
                /// properties, so they pass these keys to Cache.UserInterfaceLabel themselves.
                /// </summary>
                const string anyLabel = "Any";
                const string noneLabel = "None";
                const string onRollLabel = "On Roll";

                /// <summary>
                /// Setting the enter-by mode also calls setCurrentEntryHeader. That switches
                /// currentEntryHeader to the batch header of the matching entry type, or adds a new
                /// one, so ApplyCharge must already be set. The getter uses an "as" cast and gives
                /// null when the stored value is not a FeesBatchEnterBy.
                /// </summary>
                public FeesBatchEnterBy CurrentEnterBy 
                {
                    get { return currentEnterBy.Value as FeesBatchEnterBy; }
                    set { currentEnterBy.Value = value;
                    setCurrentEntryHeader();
                    }
                }

                /// <summary>
                /// The setter replaces the header without adding it to
                /// ApplyCharge.ChargeEntryHeaders and without calling setDelegates. The amount
                /// validation delegate stays on the earlier header until setDelegates runs again.
                /// </summary>
                public FeesApplyChargeEntryHeader CurrentEntryHeader 
                {
                    get { return currentEntryHeader; }
                    set { currentEntryHeader = value;}
                }
                /// <summary>
                /// Bill lines for the current header. updateInterimCharges walks this collection.
                /// </summary>
                public FeesApplyChargeBillLines CurrentBillLines 
                {
                    get { return currentBillLines; }
                }
                public FeesStudentSummarys StudentSummarys 
                {
                    get { return studentSummarys; }
                    set { studentSummarys = value; }
                } 
                /// <summary>
                /// GetStudents replaces this list wholesale. generateBillLine removes each student
                /// it charges, and GetSingleStudent removes a student the database no longer
                /// returns.
                /// </summary>
                public FeesChargeableStudents ChargeableStudents 
                {
                    get { return chargeableStudents; }
                    set {chargeableStudents = value;}
                }

                /// <summary>
                /// Search-filter lookups. fillStudentSearchLookups fills the group collections from
                /// GroupCache and builds the Any and None pseudo-entries beside them, but does not
                /// insert those entries into the collections.
                /// </summary>
                public Houses Houses;
                public House HouseAny;
                public House HouseNone;
                public UserDefinedGroups UserDefinedGroups;
                public UserDefinedGroup UserDefinedGroupAny;
                public UserDefinedGroup UserDefinedGroupNone;
                public RegistrationGroups RegistrationGroups;
                public RegistrationGroup RegistrationGroupAny;
                public RegistrationGroup RegistrationGroupNone;
                public YearGroups YearGroups;
                public YearGroup YearGroupAny;
                public YearGroup YearGroupNone;
                public Tiers Tiers;
                public Tier TierAny;
                public Tier TierNone;
                public FeesAwards Concessions;
                public FeesAward ConcessionAny;
                public FeesAward ConcessionNone;
                #endregion
        #region Fields

                /// <summary>
                /// Enter-by choice backed by FeesCache.GetBatchEnterBysNew. The constructor and
                /// AddNew set it to the first item of that list.
                /// </summary>
                private EntityAttribute currentEnterBy = new   EntityAttribute( InformationDomainEnum.None,  new AbstractCollectionReference (SYMETRO.Entities.FeesCache.GetBatchEnterBysNew));
                private FeesApplyChargeBillLines currentBillLines	= new FeesApplyChargeBillLines(InformationDomainEnum.None);
                private FeesApplyChargeEntryHeader currentEntryHeader =  new FeesApplyChargeEntryHeader();
                /// <summary>
                /// Charge code shown for the batch. Load sets it to the first student line's charge
                /// code, or to currentEntryHeader when the batch has no student lines.
                /// </summary>
                private EntityAttribute chargeCodeLookup = new EntityAttribute(InformationDomainEnum.None, new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetChargeCodes),true);
                FeesStudentSummarys studentSummarys = new FeesStudentSummarys();
                /// <summary>
                /// Static, so every instance of this class shares one payer list. PopulatePayers
                /// replaces it and GetPayersForPupil copies from it, so PopulatePayers must run
                /// first. If the procedure returns no tables, the list from the previous call
                /// stays.
                /// </summary>
                public static SYMETRO.Entities.FeesBillPayerSummarys payers = new FeesBillPayerSummarys();
                private FeesChargeableStudents chargeableStudents = new FeesChargeableStudents();
                public FeesChargeableStudents selectedchargeableStudents = new FeesChargeableStudents();
                public FeesChargeableStudents editableChargeableStudents = new FeesChargeableStudents();
                /// <summary>
                /// The constructor and Save reset this table and the report DataSet below it to
                /// empty instances.
                /// </summary>
                public DataTable dataTableError = new DataTable();
                public DataSet dataSetChargeBatchReport = new DataSet();
                /// <summary>
                /// setCurrentEntryHeader rebuilds it from the current header each time the header
                /// changes.
                /// </summary>
                public ChargeCode SelectedChargeCode = new ChargeCode();
                /// <summary>
                /// Errors found by CheckCurrentEntryHeaderValidity. Valid returns false while any
                /// remain, and Load, Save and AddNew clear them.
                /// </summary>
                public ValidationErrors validationErrors = new ValidationErrors();
                public DataTable dataTableStudentSearch = new DataTable();
                public DataTable dataTableSingleStudentSearch = new DataTable();

                /// <summary>
                /// Search-filter attributes. Each lookup list starts with Any and None
                /// pseudo-entries, built by the static methods at the end of the class.
                /// </summary>
                private EntityAttribute userDefinedGroups = new EntityAttribute( InformationDomainEnum.None, new AbstractCollectionReference( getUserDefinedGroups ) );
                private StringAttribute surname = new StringAttribute (0, 60, InformationDomainEnum.None);
                private StringAttribute forename = new StringAttribute (0, 60, InformationDomainEnum.None);
                private EntityAttribute boarderStatuss = new EntityAttribute( InformationDomainEnum.None, new AbstractCollectionReference( getBoarderStatus ) );
                private EntityAttribute pupilStatus = new EntityAttribute( InformationDomainEnum.None, new AbstractCollectionReference( SYMETRO.Entities.FeesCache.GetStudentTypes ) );
                /// <summary>
                /// Bounded by the database's minimum and maximum dates. The constructor sets it to
                /// today and marks it required.
                /// </summary>
                public DateAttribute EffectiveDateAttribute = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.None);
                public BoolAttribute AlwaysSplitAttribute = new BoolAttribute(InformationDomainEnum.None);
                private EntityAttribute concessions = new EntityAttribute( InformationDomainEnum.None, new AbstractCollectionReference( SYMETRO.Entities.FeesCache.GetAwards ) );
                private EntityAttribute transport = new EntityAttribute(InformationDomainEnum.None, new AbstractCollectionReference(GetTransportTypes));
    
                /// <summary>
                /// Import lines set only by GenerateChargeBatchentryLines.
                /// ImportCSVToChargeBatchEntry returns an error message while this is null.
                /// </summary>
                private SYMETRO.Entities.FeesChargeImportLines chargeBatchentryLines;
                #endregion // Fields

                /// <summary>
                /// The batch being edited. Load, AddNew and a Save that returns no tables replace
                /// it with a new object, so other code must not keep old references to it.
                /// </summary>
                public SYMETRO.Entities.FeesApplyCharge ApplyCharge;
    
                public SYMETRO.Entities.StringAttribute SurnameAttribute 
                {
                    get { return surname; }
                    set { surname = value; }
                }
                public SYMETRO.Entities.StringAttribute ForenameAttribute 
                {
                    get { return forename; }
                    set { forename = value; }
                }
                public SYMETRO.Entities.EntityAttribute CurrentEnterByAttribute 
                {
                    get { return currentEnterBy; }
                }
                public SYMETRO.Entities.EntityAttribute UserDefinedGroupsAttribute 
                {
                    get { return userDefinedGroups; }
                }
                public SYMETRO.Entities.EntityAttribute BoarderStatussAttribute 
                {
                    get { return boarderStatuss; }
                }
                public SYMETRO.Entities.EntityAttribute PupilStatusAttribute 
                {
                    get { return pupilStatus; }
                }
                public SYMETRO.Entities.EntityAttribute ChargeCodeLookupAttribute 
                {
                    get { return chargeCodeLookup; }
                }
                public SYMETRO.Entities.EntityAttribute ConcessionsAttribute 
                {
                    get { return concessions; }
                }
                public SYMETRO.Entities.EntityAttribute TransportAttribute 
                {
                    get { return transport; }
                }

                #region Operations

                /// <summary>
                /// Registers the two fees exception types with DatabaseException once, before the
                /// class is first used. Save catches exactly these two types and reports their
                /// messages.
                /// </summary>
                static FeesApplyChargeDetailNew ()
                {
                        DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesEmptyBatchException));
                        DatabaseException.RegisteredDatabaseExceptions.Add(typeof(FeesDatabaseExceptionSettingsMissing));
                }

        #region Constructor functions

                /// <summary>
                /// The caches are filled first because the enter-by default and
                /// fillStudentSearchLookups read FeesCache and GroupCache. currentEnterBy.Value is
                /// set on the attribute directly, not through the CurrentEnterBy setter, so
                /// setCurrentEntryHeader does not run here. currentEntryHeader stays the blank
                /// header from the field initialiser until Load, AddNew or that setter runs.
                /// </summary>
                public FeesApplyChargeDetailNew()
                {
                        // Populate the caches
                        FeesCache.Populate();
                        GroupCache.Populate();
                        LookupCache.Populate();
                        PersonCache.Populate();
                                
                        ApplyCharge = new FeesApplyCharge();
                        // ItemByIndex(0) needs at least one enter-by entry in the cache.
                        currentEnterBy.Value = SYMETRO.Entities.FeesCache.BatchEnterBysNew.ItemByIndex(0);
                        fillStudentSearchLookups();
                        
                        // These three assignments replace the empty instances the field
                        // initialisers already created.
                        dataTableStudentSearch = new DataTable();
                        dataSetChargeBatchReport = new DataSet();
                        dataTableError = new System.Data.DataTable();

                        // The effective date defaults to today and is required, so searches run
                        // against the current date unless the user changes it.
                        EffectiveDateAttribute.Value = DateTime.Today;
                        EffectiveDateAttribute.Required = true;

                        setDelegates();
                }

        #endregion

                /// <summary>
                /// Attaches validateAmount to the StandardAmount attribute of whichever header is
                /// current at the time of the call. It must run again after every header change,
                /// which is why setCurrentEntryHeader and AddNew call it.
                /// </summary>
                public void setDelegates()
                {
                        CurrentEntryHeader.StandardAmountAttribute.ValidationDelegate = new Valid(validateAmount);
                }

                /// <summary>
                /// Rejects only negative amounts: -0.01 fails with the message below, while 0 and
                /// larger pass. It reads the currentEntryHeader field, so it checks the header that
                /// is current when validation runs.
                /// </summary>
                private bool validateAmount()
                {
                        bool rc = true;
                        if (currentEntryHeader.StandardAmountAttribute.Value < 0)
                        {
                                CurrentEntryHeader.StandardAmountAttribute.ValidationFailureDescription = "Amount cannot be less than zero.";
                                rc = false;
                        }
                        return rc;
                }

                /// <summary>
                /// ApplyCharge is replaced first, so a null identity gives an empty batch. Returns
                /// true only when the procedure returns at least one table. setCurrentEntryHeader
                /// runs even without tables, giving the empty batch a fresh header. Change flags
                /// are cleared last so the loaded state reads as unchanged to Changed.
                /// </summary>
                [DatabaseCommand("symetro.fees_pix_FeesApplyChargeDetail_Load")]
                public bool Load(IIDEntity iidentity)
                {
                        bool rc = false;
                        
                        ApplyCharge = new FeesApplyCharge();

                        if (iidentity != null)
                        {
                                // UndoChanges passes ApplyCharge itself here, so the batch's own
                                // ID drives the reload.
                                int batchID = iidentity.ID;
                                IDbCommand cmd = createDatabaseCommandFromAttribute();
                                cmd.CommandType = CommandType.StoredProcedure;
                                addCommandParameter(cmd, "@chargebillbatchid", batchID);

                                DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(cmd);
                                if (dataSet.Tables.Count > 0)
                                {
                                        ApplyCharge.Populate(dataSet);
                                        rc = true;
                                }
                                setCurrentEntryHeader();
                                // When student lines exist, the header takes the first line's
                                // charge code, so a reopened batch shows the code of its first
                                // line. With an empty list, the lookup points at the header
                                // itself.
                                if (ApplyCharge.StudentChargeSummarys != null)
                                {
                                        if (ApplyCharge.StudentChargeSummarys.Count > 0)
                                        {
                                                CurrentEntryHeader.Assign(ApplyCharge.StudentChargeSummarys[0].ChargeCode);
                                                chargeCodeLookup.Value = ApplyCharge.StudentChargeSummarys[0].ChargeCode;
                                        }
                                        else
                                        {
                                                chargeCodeLookup.Value = currentEntryHeader;
                                        }
                                }
                        }

                        ApplyCharge.ClearChangeFlags();
                        validationErrors.Clear();
                        
                        return rc;
                }

                /// <summary>
                /// Sends the batch, its entries, the two student lists, the user and the import
                /// filename to the save procedure inside a DatabaseTransaction. If tables come
                /// back, the batch is rebuilt from them and true is returned. Otherwise ApplyCharge
                /// becomes a blank batch and false is returned. The two fees exceptions become
                /// error status messages and a false result; any other exception reaches the
                /// caller.
                /// </summary>
                [DatabaseCommand("symetro.fees_pix_FeesApplyChargeDetail_SaveNew")]
                public bool Save(System.Data.DataSet dsForReport, String importFilename)
                { 
                        bool rc = false;
                        dataTableError = new System.Data.DataTable();
                        dataSetChargeBatchReport = new System.Data.DataSet();
            
                        System.Data.IDbCommand cmd = createDatabaseCommandFromAttribute();
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;

                        // Stays an empty string, not null, unless the charging parameter has a
                        // ChargeProcessing value and that value has a code.
                        string chargeprocessing = "";
                        
                        if(!( SYMETRO.Entities.FeesCache.ParameterCharging.ChargeProcessingAttribute.IsNull )
                            && !( SYMETRO.Entities.FeesCache.ParameterCharging.ChargeProcessing.CodeAttribute.IsNull)  ){
                            chargeprocessing = SYMETRO.Entities.FeesCache.ParameterCharging.ChargeProcessing.CodeAttribute.Value ;    
                        }
                
                        addCommandParameter(cmd, "@chargeprocessing", chargeprocessing );
                        addCommandParameter(cmd, "@chargeBatch_xml", ApplyCharge.BuildApplyChargeSaveXML());
                        addCommandParameter(cmd, "@chargeBatchEntrys_xml", ApplyCharge.BuildBillLineSaveXML());
                        // Both lists keep what earlier ApplyCharges, import and delete calls left
                        // in this instance, and Save does not clear them afterwards.
                        addCommandParameter(cmd, "@changedChargeBatchEntrys_xml", selectedchargeableStudents.BuildBillLineSaveXML());
                        addCommandParameter(cmd, "@changedChargeBatchEntrysAfterDelete_xml", editableChargeableStudents.BuildBillLineSaveXML());
                        addCommandParameter(cmd, "@user_id", Cache.CurrentUser.UserID);
                        addCommandParameter(cmd, "@import_filename", importFilename);

                        Database database = Cache.CurrentDatabase;
                        try
                             {
                                using (DatabaseTransaction trsctn = new DatabaseTransaction())
                                {
                                    DataSet dataSet = database.RetrieveDataSet(cmd);
                                    // Commit runs straight after the procedure returns, before the
                                    // result tables are inspected.
                                    trsctn.Commit();
                                    if (dataSet.Tables.Count > 0)
                                    {
                                        ApplyCharge.Populate(dataSet);
                                        setCurrentEntryHeader();
                                        ApplyCharge.ClearChangeFlags();
                                        validationErrors.Clear();
                                        rc = true;
                                    }
                                    else
                                    {
                                        // In this branch setCurrentEntryHeader is not called, so
                                        // currentEntryHeader still refers to a header of the
                                        // replaced batch.
                                        ApplyCharge = new FeesApplyCharge();
                                        ApplyCharge.ClearChangeFlags();
                                    }
                                }
                            }
                        catch (FeesEmptyBatchException e)
                            {
                                Cache.StatusMessage(e.Message, UserMessageEventEnum.Error);
                                return false;
                            }
                        catch (FeesDatabaseExceptionSettingsMissing e)
                            {
                                Cache.StatusMessage(e.Message, UserMessageEventEnum.Error);
                                return false;
                            }
                
                        // Reached on both outcomes of the try block, so the batch reads as
                        // unchanged after a save attempt that did not throw.
                        ApplyCharge.ClearChangeFlags();
                        return rc;
                }

                /// <summary>
                /// Starts a new batch with status CREATED from the cache and resets the enter-by
                /// mode to the first entry. setCurrentEntryHeader then looks for a header of that
                /// type in the new batch and adds one if none exists. The first setDelegates call
                /// acts on the old header; setCurrentEntryHeader hooks the new one.
                /// </summary>
                public void AddNew()
                {
                        setDelegates();
                        ApplyCharge = new FeesApplyCharge();
                        ApplyCharge.BatchStatusAttribute.Value = SYMETRO.Entities.FeesCache.BatchStatuss.ItemByCode("CREATED");
                        currentEnterBy.Value = SYMETRO.Entities.FeesCache.BatchEnterBysNew.ItemByIndex(0);
                        setCurrentEntryHeader();
                        validationErrors.Clear();
                        ApplyCharge.ClearChangeFlags();
                }

                /// <summary>
                /// Calls CloneTo on newCharge with originalCharge, then recalculates the student's
                /// totals from originalCharge. A charge already marked NEW keeps that status; any
                /// other status becomes UPDATE.
                /// </summary>
                public void AmmendCharge(StudentChargeSummary selectedPerson, ChargeSummary originalCharge, ChargeSummary newCharge, bool amountChanged)
                {
                        newCharge.CloneTo(originalCharge);
                        selectedPerson.Recalculate(originalCharge, amountChanged);

                        if (originalCharge.Status != (int)ChargeStatus.NEW)
                        {
                                originalCharge.Status = (int)ChargeStatus.UPDATE;
                        }
                }

                /// <summary>
                /// Looks through the batch's headers for the first whose entry type ID equals the
                /// current enter-by ID, skipping headers with no entry type. A match becomes
                /// current and is reset to NotInitialized. With no match, a new header is added to
                /// the batch; with no headers at all it gets ID 1. Missing charge date and
                /// duplicate flag get defaults, and SelectedChargeCode and the amount delegate
                /// follow the chosen header.
                /// </summary>
                private void setCurrentEntryHeader()
                {
                        SelectedChargeCode = new ChargeCode();
                        bool existingEntry = false;
                        bool exisitngEntrybyintection = false;
                        int maxHeaderId = 0;

                        foreach (FeesApplyChargeEntryHeader entryHeader in ApplyCharge.ChargeEntryHeaders.Value)

                        {
                                // The null checks come before the ID comparison so no null
                                // attribute is dereferenced. With no enter-by value, no header can
                                // match and a new one is always added.
                                if (!entryHeader.ChargeEntryTypeAttribute.IsNull && !entryHeader.ChargeEntryType.IDAttribute.IsNull && !currentEnterBy.IsNull)
                                         {
                                            if (entryHeader.ChargeEntryType.IDAttribute.Value == currentEnterBy.Value.ID)
                                                {
                                                    currentEntryHeader = entryHeader;
                                                    if (!exisitngEntrybyintection)
                                                    {
                                                            currentEntryHeader.Status = FeesChargeBatchEntryHeaderStatusEnum.NotInitialized;
                                                    }
                                                    existingEntry = true;
                                                    break;
                                                }
                                            maxHeaderId = entryHeader.ChargeBillEntryHeaderId;
                                        }
                                }
                        // maxHeaderId holds the ID of the last header examined in the loop, or 0
                        // when there were none.
                        maxHeaderId = maxHeaderId + 1;

                        if (!existingEntry)
                        {
                               currentEntryHeader = new FeesApplyChargeEntryHeader (ApplyCharge.BatchId, CurrentEnterBy);
                               currentEntryHeader.ChargeBillEntryHeaderId = maxHeaderId;
                               currentEntryHeader.Status =FeesChargeBatchEntryHeaderStatusEnum.NotInitialized;
                               ApplyCharge.ChargeEntryHeaders.Add (currentEntryHeader);
                        }

                        // A header without a date takes the current time, including the time of
                        // day, not just today's date.
                        if (currentEntryHeader.ChargeDateAttribute.IsNull)
                        {
                                currentEntryHeader.ChargeDate = DateTime.Now;
                        }

                        if (currentEntryHeader.AllowDuplicatesAttribute.IsNull)
                        {
                                currentEntryHeader.AllowDuplicates = false;
                        }
                        SelectedChargeCode.Assign(currentEntryHeader);
                        setDelegates();
                }

                /// <summary>
                /// Returns false only when the line's charge code type is CREDIT after trimming and
                /// upper-casing, so " credit " also gives false. A missing code, type or type code
                /// gives true.
                /// </summary>
                private bool getChargeCodeType(FeesApplyChargeBillLine line)
                {
                        bool typeOfCode = true;

                        if ( line.ChargeCode != null && ! line.ChargeCode.TypeAttribute.IsNull && !line.ChargeCode.Type.CodeAttribute.IsNull && 
                        line.ChargeCode.Type.CodeAttribute.Value.Trim().ToUpper() == "CREDIT")
                        {
                                typeOfCode = false;
                        }

                        return typeOfCode;
                }

                /// <summary>
                /// The status is adjusted on newChargeBatchEntry before it is passed to Assign. NEW
                /// and INACTIVE entries keep their status; others become UPDATE. The header is then
                /// marked Initialized.
                /// </summary>
                public void UpdateChargeBatchEntry(FeesApplyChargeBillLine existingChargeBatchEntry, FeesApplyChargeBillLine newChargeBatchEntry)
                {
                        if (newChargeBatchEntry.Status != (int)ChargeStatus.NEW && newChargeBatchEntry.Status != (int)ChargeStatus.INACTIVE )
                        {
                                newChargeBatchEntry.Status = (int)ChargeStatus.UPDATE;
                        }
                        existingChargeBatchEntry.Assign(newChargeBatchEntry);
                        currentEntryHeader.Status = FeesChargeBatchEntryHeaderStatusEnum.Initialized;
                } 

                /// <summary>
                /// Only marks the entry NEW; it does not add the entry to any collection.
                /// </summary>
                public void AddChargeBatchEntry(FeesApplyChargeBillLine newChargeBatchEntry)
                {
                        newChargeBatchEntry.Status = (int)ChargeStatus.NEW;
                }

                /// <summary>
                ///  Method to remove given charge batch entry from the charge code.
                /// </summary>
                /// <param name="studentchargeSummary">student charge summary to be removed.</param>
                public void DeleteChargeBatchEntry(StudentChargeSummary studentchargeSummary)
                {
                        // Every charge is marked DELETE before its summary leaves the batch, and
                        // SetSequenceNo renumbers the remaining lines. The removed summary is
                        // recalculated only when it has a charge code, and that call records the
                        // affected payers in editableChargeableStudents for Save.
                        foreach (ChargeSummary summary in studentchargeSummary.Charges)
                        {
                                summary.Status = (int)ChargeStatus.DELETE;
                        }

                        ApplyCharge.StudentChargeSummarys.Remove(studentchargeSummary);
                        ApplyCharge.StudentChargeSummarys.SetSequenceNo();
            
                        if (studentchargeSummary.ChargeCode != null)
                        {
                                NewRecalculateByStudentSummary(studentchargeSummary);
                        }
                }

                /// <summary>
                /// This method retrieves any payers for the pupil and finanical relationship that is sent as parameters.
                /// </summary>
                /// <param name="studentid"></param>
                /// <param name="financialRelationTypeId"></param>
                [DatabaseCommand("symetro.fees_pix_FeesApplyChargeDetail_GetPayersForPupil")]
                public static void PopulatePayers(int studentid, int financialRelationTypeId)
                {
                        // Uses the procedure named on this method with the student and
                        // relationship type. Each row fills both the payer summary and its bill
                        // payer part, and change flags are cleared so fresh rows don't count as
                        // edits. The static payers list is replaced only when a table comes back.
                        IDbCommand cmd = createDatabaseCommandFromAttribute(typeof(FeesCache));
                        cmd.CommandType = CommandType.StoredProcedure;
                        addCommandParameter(cmd, "@studentid", studentid);
                        addCommandParameter(cmd, "@contactStatusId", financialRelationTypeId);

                        Database database = Cache.CurrentDatabase;
                        DataSet dataSet = database.RetrieveDataSet(cmd);
                        if (dataSet.Tables.Count > 0)
                        {
                                payers = new FeesBillPayerSummarys();
                                FeesBillPayerSummary payer;
                                foreach (DataRow row in dataSet.Tables[0].Rows)
                                {
                                        payer = new FeesBillPayerSummary();
                                        payer.Populate(row);
                                        payer.PopulateBillPayer(row);
                                        payer.ClearChangeFlags();
                                        payers.Add(payer);
                                }
                        }
                }
                /// <summary>
                /// This method retrieves details about the given pupilRef.
                /// </summary>
                /// <param name="pupilRef">The PupilRef which has details for charging.</param>
                /// <returns>This method returns a populated FeesStudentSummary.</returns>
                [DatabaseCommand("symetro.fees_pix_FeesApplyChargeDetail_GetPupil")]
                public static FeesStudentSummary PopulatePupil(string pupilRef)
                {
                        // Fills the summary from the first row of the first table. With no rows, a
                        // blank summary is returned instead of null.
                        FeesStudentSummary person = new FeesStudentSummary();
                        IDbCommand cmd = createDatabaseCommandFromAttribute(typeof(FeesCache));
                        cmd.CommandType = CommandType.StoredProcedure;
                        addCommandParameter(cmd, "@pupilRef", pupilRef);
                        Database database = Cache.CurrentDatabase;
                        DataSet dataSet = database.RetrieveDataSet(cmd);

                        if (dataSet.Tables[0].Rows.Count > 0)
                        {
                                person.Populate(dataSet.Tables[0].Rows[0]);
                        }
                        return person;
                }
                /// <summary>
                /// This method populates the collection of FeesBillPayerSummary from the static member
                /// which has already been popualted in the "PopualtePayers" method
                /// </summary>
                /// <returns>Returns the AbstractCollection of payers, </returns>
                public static AbstractCollection GetPayersForPupil()
                {
                        // Returns a new collection filled from the static payers list, so callers
                        // can add or remove entries without changing that list.
                        AbstractCollection payersForPupil = new AbstractCollection();
                        foreach (FeesBillPayerSummary payer in payers.Value)
                        {
                                payersForPupil.Add(payer);
                        }

                        return payersForPupil;
                }
                /// <summary>
                /// Method to check if the valid parameters have been entered for the fees parameter setting. 
                /// </summary>
                /// <returns>
                /// True if valid
                /// </returns>
                public bool Valid()
                {
                        // Errors left by CheckCurrentEntryHeaderValidity make this return false
                        // before the batch is checked. FromApplyCharges is set on the batch before
                        // its own validation and stays set afterwards.
                        bool valid = false;
                        if (validationErrors.Count > 0)
                        {
                                valid = false;
                                return valid;
                        }

                        ApplyCharge.FromApplyChargesAttribute.Value = true;

                        valid = ApplyCharge.Valid();
                        valid = valid && checkFixBy();

                        return valid;
                }

                /// <summary>
                /// Returns true on every call, so Valid's result rests on ApplyCharge.Valid alone.
                /// </summary>
                private bool checkFixBy()
                {
                        return true;
                }

                // <summary>
                // This method is to clear all change flags
                // </summary>
                public void ClearChangeFlags()
                {
                        ApplyCharge.ClearChangeFlags();
                }

                // <summary>
                // This method is to find out if any inline attributes are changed
                // </summary>
                public bool Changed()
                {
                        // With no batch the answer is false. Otherwise it is true when the batch
                        // or any student line's charges report a change. The short-circuit "||"
                        // skips further Changed calls once one returns true.
                        bool rc = false;

                        if (ApplyCharge == null)
                        {
                               return false;
                        }

                        rc = rc || ApplyCharge.Changed();
                        foreach (StudentChargeSummary entry in ApplyCharge.StudentChargeSummarys)
                        {
                               rc = rc || entry.Charges.Changed();
                        }

                        return rc;
                }

                /// <summary>
                /// This method is to undo all changes
                /// </summary>
                public void UndoChanges()
                {
                        // Reloads the batch by its own ID through Load, so in-memory edits are
                        // dropped and the state matches the database.
                        Load(ApplyCharge);
                }

                /// <summary>
                /// Clears old errors, then checks the current header and stops at the first
                /// failure. It records one ValidationError and one status message and returns
                /// false. Entry types with code "0" skip the charge code, description and date
                /// checks; code "1" also needs an amount. Example: code "1", charge code ID 12 and
                /// description "  " gives "Charge Description is required".
                /// </summary>
                public bool CheckCurrentEntryHeaderValidity()
                {
                        bool chargeCodeIdIsValid = true;
                        validationErrors.Clear();
                        if (currentEntryHeader.ChargeEntryType.CodeAttribute.Value != "0")
                        {
                                // A null ID and an ID of 0 are both treated as a missing charge
                                // code.
                                if (currentEntryHeader.ChargeCodeIDAttribute.IsNull)
                                {
                                        chargeCodeIdIsValid = false;
                                        string description = "Charge Code is required";
                                        validationErrors.Add(new ValidationError(description, "", null));
                                        Cache.StatusMessage(description, UserMessageEventEnum.Error);
                                        return chargeCodeIdIsValid;
                                }
                                else if (currentEntryHeader.ChargeCodeID == 0)
                                {
                                        chargeCodeIdIsValid = false;
                                        string description = "Charge Code is required";
                                        validationErrors.Add(new ValidationError(description, "", null));
                                        Cache.StatusMessage(description, UserMessageEventEnum.Error);
                                        return chargeCodeIdIsValid;
                                }
                                else if (currentEntryHeader.DescriptionAttribute.IsNull)
                                {
                                        chargeCodeIdIsValid = false;
                                        string description = "Charge Description is required";
                                        validationErrors.Add(new ValidationError(description, "", null));
                                        Cache.StatusMessage(description, UserMessageEventEnum.Error);
                                        return chargeCodeIdIsValid;
                                }
                                else if (currentEntryHeader.Description.Trim().Length == 0)
                                {
                                        chargeCodeIdIsValid = false;
                                        string description = "Charge Description is required";
                                        validationErrors.Add(new ValidationError(description, "", null));
                                        Cache.StatusMessage(description, UserMessageEventEnum.Error);
                                        return chargeCodeIdIsValid;
                                }
                                else if (currentEntryHeader.ChargeDateAttribute.IsNull)
                                {
                                        chargeCodeIdIsValid = false;
                                        string description = "Charge Date is required";
                                        validationErrors.Add(new ValidationError(description, "", null));
                                        Cache.StatusMessage(description, UserMessageEventEnum.Error);
                                        return chargeCodeIdIsValid;
                                }
                        }
                        // Runs after the checks above have passed, and only for entry type "1". A
                        // header with type "0" passes with no checks at all.
                        if (currentEntryHeader.ChargeEntryType.CodeAttribute.Value == "1")
                        {
                                if (CurrentEntryHeader.StandardAmountAttribute.IsNull)
                                {
                                        chargeCodeIdIsValid = false;
                                        string description = "Amount is required";
                                        validationErrors.Add(new ValidationError(description, "", null));
                                        Cache.StatusMessage(description, UserMessageEventEnum.Error);
                                        return chargeCodeIdIsValid;
                                }
                        }
                        return chargeCodeIdIsValid;
                }

                /// <summary>
                /// Copies the header's interim flag onto every bill line of CurrentBillLines. A
                /// null flag on the header sets false on each line.
                /// </summary>
                private void updateInterimCharges(){
                       foreach (FeesApplyChargeBillLine entry in currentBillLines.Value)
                       {
                              if (! currentEntryHeader.InterimChargeAttribute.IsNull ){
                                 entry.Interim = currentEntryHeader.InterimCharge;
                              }else{
                                     entry.Interim = false;                      
                              }
                       }
                } 

                /// <summary>
                /// Fills the group collections from GroupCache and builds Any and None
                /// pseudo-entries for each search filter. The Any entries use ID 2147483646 and the
                /// None entries use Int32.MaxValue, so the two never share an ID. Their codes are
                /// Cache.WildcardAny and Cache.WildcardNone, which GetStudents later passes through
                /// ReplaceWildcards.
                /// </summary>
                private void fillStudentSearchLookups()
                {
                        YearGroups = SYMETRO.Entities.GroupCache.GetYearGroups() as YearGroups;
                        RegistrationGroups = SYMETRO.Entities.GroupCache.GetRegistrationGroups() as RegistrationGroups;
                        Houses = SYMETRO.Entities.GroupCache.GetHouses() as Houses;
                        Tiers = SYMETRO.Entities.GroupCache.GetTiers() as Tiers;
                        TierAny = new Tier();
                        TierAny.ID = 2147483646;
                        TierAny.Description = this.AnyLabel;
                        TierAny.Code = Cache.WildcardAny;
                        TierAny.Active = "A";
                        TierNone = new Tier();
                        TierNone.ID = Int32.MaxValue;
                        TierNone.Description = this.NoneLabel;
                        TierNone.Code = Cache.WildcardNone;
                        TierNone.Active = "A";
                        YearGroupAny = new YearGroup();
                        YearGroupAny.ID = 2147483646;
                        YearGroupAny.Description = this.AnyLabel;
                        YearGroupAny.Code = Cache.WildcardAny;
                        YearGroupAny.Active = "A";
                        YearGroupNone = new YearGroup();
                        YearGroupNone.ID = Int32.MaxValue;
                        YearGroupNone.Description = this.NoneLabel;
                        YearGroupNone.Code = Cache.WildcardNone;
                        YearGroupNone.Active = "A";
                        UserDefinedGroupAny = new UserDefinedGroup();
                        UserDefinedGroupAny.ID = 2147483646;
                        UserDefinedGroupAny.Description = this.AnyLabel;
                        UserDefinedGroupAny.Code = Cache.WildcardAny;
                        UserDefinedGroupAny.Active = "A";
                        UserDefinedGroupNone = new UserDefinedGroup();
                        UserDefinedGroupNone.ID = Int32.MaxValue;
                        UserDefinedGroupNone.Description = this.NoneLabel;
                        UserDefinedGroupNone.Code = Cache.WildcardNone;
                        UserDefinedGroupNone.Active = "A";
                        RegistrationGroupAny = new RegistrationGroup();
                        RegistrationGroupAny.ID = 2147483646;
                        RegistrationGroupAny.Description = this.AnyLabel;
                        RegistrationGroupAny.Code = Cache.WildcardAny;
                        RegistrationGroupAny.Active = "A";
                        RegistrationGroupNone = new RegistrationGroup();
                        RegistrationGroupNone.ID = Int32.MaxValue;
                        RegistrationGroupNone.Description = this.NoneLabel;
                        RegistrationGroupNone.Code = Cache.WildcardNone;
                        RegistrationGroupNone.Active = "A";
                        HouseAny = new House();
                        HouseAny.ID = 2147483646;
                        HouseAny.Description = this.AnyLabel;
                        HouseAny.Code = Cache.WildcardAny;
                        HouseAny.Active = "A";
                        HouseNone = new House();
                        HouseNone.ID = Int32.MaxValue;
                        HouseNone.Description = this.NoneLabel;
                        HouseNone.Code = Cache.WildcardNone;
                        HouseNone.Active = "A";
                        // FeesAward keeps Active as a string that gets true.ToString(), which is
                        // "True", while the group entries above use "A".
                        ConcessionAny = new FeesAward();
                        ConcessionAny.ID = 2147483646;
                        ConcessionAny.Description = this.AnyLabel;
                        ConcessionAny.Code = Cache.WildcardAny;
                        ConcessionAny.Active = true.ToString();
                        ConcessionNone = new FeesAward();
                        ConcessionNone.ID = Int32.MaxValue;
                        ConcessionNone.Description = this.NoneLabel;
                        ConcessionNone.Code = Cache.WildcardNone;
                        ConcessionNone.Active = true.ToString();
                }

                /// <summary>
                /// This method retrieves one pupil for charging.
                /// </summary>
                /// <param name="selectedPerson">FeesChargeableStudent</param>
                /// <param name="currentDate">Current date</param>
                [DatabaseCommand("symetro.fees_pix_FeesApplyChargeDetail_GetStudent")]
                public void GetSingleStudent(FeesChargeableStudent selectedPerson, DateTime currentDate)
                {
                        // Fills the given student in place from the first row. The relationships
                        // are handed to the student before the charge rows are attached to those
                        // same relationship objects, and the sibling table then sets the discount
                        // position. A student the procedure doesn't return is removed from
                        // chargeableStudents.
                        IDbCommand cmd = createDatabaseCommandFromAttribute();
                        cmd.CommandType = CommandType.StoredProcedure;
                        addCommandParameter(cmd, "@person_id", selectedPerson.PersonID);
                        addCommandParameter(cmd, "@effective_date", currentDate);

                        Database database = Cache.CurrentDatabase;
                        DataSet dataSet = database.RetrieveDataSet( cmd, false);
                        if ( dataSet.Tables[STUDENTDATA].Rows.Count > 0)
                        {
                                selectedPerson.Populate(dataSet.Tables[STUDENTDATA].Rows[0]);

                                FinancialRelationshipSummarys relationships = new FinancialRelationshipSummarys(dataSet.Tables[FINANCIALRELATIONSHIPS]);
                                selectedPerson.AssignRelationships(relationships);
                                ChargeSummarys summarys= new ChargeSummarys();
                                summarys.Populate(dataSet.Tables[CHARGESTABLE]);
                                relationships.AssignCharges(summarys);

                                selectedPerson.SetSiblingDiscountPosition(dataSet.Tables[SIBLINGSTABLE]);                      

                        }
                        else
                        {
                                chargeableStudents.Remove(selectedPerson);
                        }
                }

                /// <summary>
                /// This method is used to retrieve the list of pupils for charging.
                /// </summary>
                /// <param name="pupilRef">Pupil reference</param>
                /// <param name="surname">surname</param>
                /// <param name="forename">forename</param>
                /// <param name="reg">Registration group</param>
                /// <param name="year">Year group</param>
                /// <param name="house">House</param>
                /// <param name="tier">Tier group</param>
                /// <param name="currentDate">Current date</param>
                /// <param name="financialRelationTypeId">Financial relation type ID</param>
                [DatabaseCommand("symetro.fees_pix_FeesApplyChargeDetail_GetStudents")]
                public void GetStudents(string pupilRef, string surname, string forename, string reg, string year, string house, string tier, DateTime currentDate, int financialRelationTypeId, string usergroup, string boarderStatus, string pupilStatus, string concessions, string transport)
                {
                        // CommandTimeout is in seconds, so 28800 allows eight hours. Every text
                        // filter has its application wildcards replaced with the database's own;
                        // null filters go through as null. The result replaces chargeableStudents,
                        // so earlier search results are dropped.
                        IDbCommand cmd = createDatabaseCommandFromAttribute();
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 28800;
                        addCommandParameter(cmd, "@pupilRef", ReplaceWildcards(pupilRef));
                        addCommandParameter(cmd, "@surname", ReplaceWildcards(surname));
                        addCommandParameter(cmd, "@forename",ReplaceWildcards(forename));
                        addCommandParameter(cmd, "@year", (year == null)? null : ReplaceWildcards(year));
                        addCommandParameter(cmd, "@reg", (reg == null)? null : ReplaceWildcards(reg));
                        addCommandParameter(cmd, "@house", (house == null)? null : ReplaceWildcards(house));
                        addCommandParameter(cmd, "@tier", (tier == null)? null : ReplaceWildcards(tier));
                        addCommandParameter(cmd, "@effective_date", currentDate);
                        addCommandParameter(cmd, "@contactStatusId", financialRelationTypeId);
                        addCommandParameter(cmd, "@user", (usergroup == null)? null : ReplaceWildcards(usergroup));
                        addCommandParameter(cmd, "@boarder", (boarderStatus == null)? null : ReplaceWildcards(boarderStatus));
                        addCommandParameter(cmd, "@pupilstatus", (pupilStatus == null)? null : ReplaceWildcards(pupilStatus));
                        addCommandParameter(cmd, "@concession", (concessions == null)? null : ReplaceWildcards(concessions));
                        addCommandParameter(cmd, "@transport", (transport == null ? null : ReplaceWildcards(transport)));

                        Database database = Cache.CurrentDatabase;
                        DataSet dataSet = database.RetrieveDataSet(cmd, false);
                        chargeableStudents = new FeesChargeableStudents();
                        chargeableStudents.Populate( dataSet.Tables[STUDENTDATA]);

                        // Relationships and charges come from their own tables. The relationships
                        // are attached to the students before the charges are attached to the
                        // relationships, and the sibling rows are handled last.
                        FinancialRelationshipSummarys relationships = new FinancialRelationshipSummarys( );
                        ChargeSummarys summarys = new ChargeSummarys();
                        relationships.Populate(dataSet.Tables[FINANCIALRELATIONSHIPS]);
                        summarys.Populate(dataSet.Tables[CHARGESTABLE]);
                        chargeableStudents.AssignRelationships(relationships);
                        relationships.AssignCharges(summarys);

                        chargeableStudents.AssignSiblings(dataSet.Tables[SIBLINGSTABLE]);
                }

                /// <summary>
                /// This method retrieves a single pupil for charging.
                /// This method in only used for the grid charging screen where we need to reload pupils into the grid.
                /// </summary>
                /// <param name="selectedPerson">FeesChargeableStudent</param>
                /// <param name="pupilRef">Pupil reference</param>
                /// <param name="currentDate">Current date</param>
                [DatabaseCommand("symetro.fees_pix_FeesApplyChargeDetail_GetStudent_Grid")]
                public bool GetSingleStudent(FeesChargeableStudent selectedPerson, string pupilRef, DateTime currentDate)
                {
                        // Returns false only when the procedure returns no tables. It returns true
                        // both when the student is refilled and when the student is removed
                        // because no row came back.
                        IDbCommand cmd = createDatabaseCommandFromAttribute();
                        cmd.CommandType = CommandType.StoredProcedure;
                        addCommandParameter(cmd, "@pupil_ref", pupilRef );
                        addCommandParameter(cmd, "@effective_date", currentDate);

                        Database database = Cache.CurrentDatabase;
                        DataSet dataSet = database.RetrieveDataSet( cmd, false);
                        if (dataSet.Tables.Count > 0 )
                        {                            
                                if (dataSet.Tables[STUDENTDATA].Rows.Count > 0)
                                {
                                        selectedPerson.Populate(dataSet.Tables[STUDENTDATA].Rows[0]);
						 
                                        FinancialRelationshipSummarys relationships = new FinancialRelationshipSummarys(dataSet.Tables[FINANCIALRELATIONSHIPS]);
                                        selectedPerson.AssignRelationships(relationships);
                                        ChargeSummarys summarys= new ChargeSummarys();
                                        summarys.Populate(dataSet.Tables[CHARGESTABLE]);
                                        relationships.AssignCharges(summarys);
                                        selectedPerson.SetSiblingDiscountPosition(dataSet.Tables[SIBLINGSTABLE]);                      

			   
                                }
                                else
                                {
                                        chargeableStudents.Remove(selectedPerson);

                                }
                                return true;
                        }
                        return false;
                }

                /// <summary>
                /// This method checks to see if charges already exist for the chargeable people, if they do they are marked
                /// as deleted so that when they are saved they are deleted from the database.
                /// </summary>
                /// <param name="selectedPeople"></param>
                public void CheckDeletedChargelines(FeesChargeableStudents selectedPeople)
                {
                        // For each charge in the batch already marked DELETE, finds summaries
                        // under the selected students' payers with the same payer ID, charge ID
                        // and charge code ID, and marks them DELETE too. Other statuses are not
                        // copied. The nested loops cost the product of batch charges, students,
                        // payers and their summaries.
                        foreach (StudentChargeSummary studentCharges in ApplyCharge.StudentChargeSummarys)
                        {
                                foreach (ChargeSummary charge in studentCharges.Charges)
                                {

                                        foreach (FeesChargeableStudent person in selectedPeople.Value)
                                        {

                                                foreach (FinancialRelationshipSummary relationship in person.Payers)
                                                {
                                                        if (charge.Payer.ID == relationship.ID)
                                                        {

                                                                foreach (ChargeSummary chargesum in relationship.ChargeSummarys)
                                                                {
                                                                        if (chargesum.ID == charge.ID && chargesum.ChargeCode.ID == charge.ChargeCode.ID && charge.Status  == (int)ChargeStatus.DELETE)
                                                                        {
                                                                               chargesum.Status = (int)ChargeStatus.DELETE;                            
                                                                        }
                                                                }

                                                  }

                                                }     
                                        } //person
                                } //charge

                          } //studentcharge

                        } // method
                /// <summary>
                /// Returns null unchanged. Otherwise every occurrence of the application's Any
                /// wildcard becomes the current database's Any wildcard.
                /// </summary>
                public string ReplaceWildcardAny(string val)
                {
                        if (val == null)
                        {
                                return val;
                        }
                        return val.Replace(Cache.WildcardAny, Cache.CurrentDatabase.WildcardAny);
                }

                /// <summary>
        	        /// When passed a string replaces the application specific single character wildcard character with the Database specific
                /// wildcard. 
                /// </summary>
                /// <param name="val">string to be changed</param>
                public string ReplaceWildcardSingle(string val)
                {
                // Returns null unchanged. Otherwise every occurrence of the application's
                // single-character wildcard becomes the database's.
                if (val == null)
                    {
                            return val;
                    }
            
                return val.Replace(Cache.WildcardSingle, Cache.CurrentDatabase.WildcardSingle);

                }
                /// <summary>
        	        /// When passed a string replaces the application specific wildcards with the Database specific
                /// wildcards. 
                /// </summary>
                /// <param name="val">string to be changed</param>
                public string ReplaceWildcards(string val)
                {
                // Replaces the Any wildcard first and the single-character wildcard second.
                if (val == null)
                    {
                            return val;
                    }
                return ReplaceWildcardSingle(ReplaceWildcardAny(val));
                }
                /// <summary>
                /// This method retrieve the user defined groups.
                /// </summary>
                /// <returns>Returns the collection of User Defined Groups</returns>
                private static AbstractCollection getUserDefinedGroups ()
                {
                        // Backs the userDefinedGroups attribute. The list starts with Any and None
                        // entries, then holds a fresh copy of each cached user-defined group that
                        // Exists does not report as already present. Only ID, Code and Description
                        // are copied onto each new entry.
                        AbstractCollection users = new AbstractCollection ();

                        UserDefinedGroup item = new UserDefinedGroup();
                        item.ID = 2147483646;
                        item.Code = Cache.WildcardAny;
                        item.Description = "<" + Cache.UserInterfaceLabel( anyLabel) + ">";
                        if (!users.Exists(item))
                        {
                                users.Add (item);
                        }

                        item = new UserDefinedGroup();
                        item.ID = Int32.MaxValue;
                        item.Code = Cache.WildcardNone;
                        item.Description = "<" + Cache.UserInterfaceLabel( noneLabel) + ">";
                        if (!users.Exists(item))
                        {
                                users.Add (item);
                        }

                        foreach (UserDefinedGroup lookup in SYMETRO.Entities.FeesCache.UserDefinedGroups )
                        {
                                if ( ! users.Exists(lookup) )
                                {
                                        item = new UserDefinedGroup();
                                        item.ID = lookup.ID;
                                        item.Code = lookup.Code;
                                        item.Description = lookup.Description;
                                        if (!users.Exists(item))
                                        {
                                                users.Add (item);
                                        }
                                }
                        }
                        return users;
                }
                /// <summary>
                /// This method retrive the transport types.
                /// </summary>
                /// <returns>Returns the collection of transport types.</returns>
                public static AbstractCollection GetTransportTypes ()
                {
                        // Unlike the group list, this adds the cached transport types themselves,
                        // without Exists checks, after the Any and None entries. Active is a
                        // boolean here.
                        AbstractCollection users = new AbstractCollection ();

                        FeesTransportType item = new FeesTransportType();
                        item.ID = 2147483646;
                        item.Description = "<" + Cache.UserInterfaceLabel( anyLabel) + ">";
                        item.Code = Cache.WildcardAny;
                        item.Active = true;
                        users.Add (item);

                        FeesTransportType item1 = new FeesTransportType();
                        item1.ID = Int32.MaxValue;
                        item1.Description = "<" + Cache.UserInterfaceLabel( noneLabel) + ">";
                        item1.Code = Cache.WildcardNone;
                        item1.Active = true;
                        users.Add (item1);

                        foreach (FeesTransportType lookup in SYMETRO.Entities.LookupCache.GetTransportTypes())
                        {
                                users.Add (lookup);
                        }
                        return users;
                }

                /// <summary>
                /// This method retrieves the boarder codes
                /// </summary>
                private static AbstractCollection getBoarderStatus()
                {
                        // The Any and None boarder entries use IDs -1 and -2, not the large IDs
                        // used by the other lookups. Cached boarders are added only when Exists
                        // does not report them as present.
                        AbstractCollection boarders = new AbstractCollection ();
                        Boarder item = new Boarder();
                        item.ID = -1;
                        item.Code = Cache.WildcardAny;
                        item.Description = "<" + Cache.UserInterfaceLabel(anyLabel) + ">";
                        item.Active = "A";
                        if ( !boarders.Exists(item))
                        {
                                boarders.Add (item);
                        }

                        item = new Boarder();
                        item.ID =  -2;
                        item.Code = Cache.WildcardNone;
                        item.Description = "<" + Cache.UserInterfaceLabel(noneLabel ) + ">";
                        item.Active = "A";
                        if ( !boarders.Exists(item))
                        {
                                boarders.Add (item);
                        }

                        foreach (Boarder boarder in SYMETRO.Entities.GroupCache.Boarders )
                        {
                                if ( !boarders.Exists(boarder))
                                {
                                        boarders.Add (boarder);
                                }
                        }
                        return boarders;
                }

                [DatabaseCommand("symetro.fees_pix_FeesApplyChargeDetail_GetDuplicateChargeCodeCount")]
                public static DataTable GetDuplicateChargesCount(int studentId, int payerId, int chargeCodeId)
                {
                        // Returns the first result table as it is; the caller reads the count from
                        // it.
                        IDbCommand cmd = createDatabaseCommandFromAttribute(typeof(FeesCache));
                        cmd.CommandType = CommandType.StoredProcedure;
                        addCommandParameter(cmd, "@ChargeCodeId", chargeCodeId);
                        addCommandParameter(cmd, "@StudentId", studentId);
                        addCommandParameter(cmd, "@payerId", payerId);

                        Database database = Cache.CurrentDatabase;
                        DataSet dataSet = database.RetrieveDataSet(cmd);
                        return dataSet.Tables[0];
                }

                // <summary>
                // Generate a charge for one pupil from the parameters sent in.
                // </summary>
                public bool ApplyCharges(FeesChargeableStudents selectedChargeablePeople, bool percChanged)
                {
                        // Passes a null relationship, so every payer of each selected student is
                        // charged.
                        selectedchargeableStudents = selectedChargeablePeople;

                        return ApplyCharges(selectedChargeablePeople, null,percChanged);
                }

                /// <summary>
                /// Creates a charge batch entry for each person, account holder, after calculating the charge.
                /// </summary>
                /// <param name="selectedPeople">This is the person for which the charges are for.</param>
                /// <param name="selectedRelationship">This is the selected relationship in the grid.</param>
                /// <returns>The method returns a boolean as be true as the charge is created.</returns>
                public bool ApplyCharges(FeesChargeableStudents selectedPeople, FinancialRelationshipSummary selectedRelationship, bool percChanged)
                {
                        // Returns false only when CheckCurrentEntryHeaderValidity fails. Otherwise
                        // it returns true even if no student was charged, so callers read each
                        // student's IsValid to find rejected duplicates. Students still valid, and
                        // with a payer split that PercentageAllocationValid accepts for the header
                        // type, get bill lines; with a selected relationship, only if that
                        // relationship is among their payers. newRecalculate runs once at the end.
                        bool charge = false;

                        selectedchargeableStudents = selectedPeople;
                        if (CheckCurrentEntryHeaderValidity())
                        {
                                charge = true;
                                bool duplicatesAllowed = false;

                                // For enter-by code "6" the duplicate rule comes from the batch;
                                // for other codes it comes from the current header.
                                if(this.CurrentEnterBy.CodeAttribute.Value == "6"){
                                	duplicatesAllowed = this.ApplyCharge.AllowDuplicateAttribute.Value;
                                } else {
						           duplicatesAllowed = this.CurrentEntryHeader.AllowDuplicatesAttribute.Value;
                                }

                                // Resets every flag first, so rejections from an earlier call do
                                // not carry over.
                                foreach (FeesChargeableStudent person in selectedPeople.Value)
                                {
                                        person.IsValid = true;
                                }
                                
                                foreach (FeesChargeableStudent person in selectedPeople.Value)
                                {
                                        if (!duplicatesAllowed)
                                        {

                                                if ( selectedRelationship == null  )                  
                                                {
                                                        // For calculation method "ME" the duplicate test
                                                        // runs once per associated child charge code; for
                                                        // other methods it uses the header's own charge
                                                        // code. A match in the batch's lines, or among the
                                                        // student's existing charges with the same interim
                                                        // flag, rejects the student.
                                                        if (CurrentEntryHeader.CalculationMethodAttribute.Value.Code == "ME")
                                                        {
                                                                foreach (ChargeCodeAssociation association in currentEntryHeader.Associations)
                                                                {
                                                                        if (ApplyCharge.StudentChargeSummarys.ExistsStudentCharge(person.PupilRef, association.ChildChargeCode.ID, CurrentEntryHeader.Interim))
                                                                        {
                                                                                person.IsValid = false;
                                                                        }

                                                                        if (person.ExistsCharge(association.ChildChargeCode.ID, CurrentEntryHeader.Interim))
                                                                        {
                                                                                person.IsValid = false;
                                                                        }
                                                                }
                                                        }
                                                        else
                                                        {
                                                                if (ApplyCharge.StudentChargeSummarys.ExistsStudentCharge(person.PupilRef, CurrentEntryHeader.ChargeCodeID, CurrentEntryHeader.Interim))
                                                                {
                                                                        person.IsValid = false;
                                                                }

                                                                if (person.ExistsCharge(CurrentEntryHeader.ChargeCodeID, CurrentEntryHeader.Interim))
                                                                {
                                                                        person.IsValid = false;
                                                                }
                                                        }

                                                }
                                                else
                                                {
                                                        // With a selected relationship, the batch check also
                                                        // compares the payer reference, so the same code for
                                                        // a different payer is not a duplicate. The
                                                        // student's existing charges are still checked
                                                        // without a payer.
                                                        if (CurrentEntryHeader.CalculationMethodAttribute.Value.Code == "ME")
                                                        {
                                                                foreach (ChargeCodeAssociation association in currentEntryHeader.Associations)
                                                                {
                                                                        if (ApplyCharge.StudentChargeSummarys.ExistsStudentCharge(person.PupilRef, association.ChildChargeCode.ID, CurrentEntryHeader.Interim, selectedRelationship.PayerRef))
                                                                        {
                                                                                person.IsValid = false;
                                                                        }

                                                                        if (person.ExistsCharge(association.ChildChargeCode.ID, CurrentEntryHeader.Interim))
                                                                        {
                                                                                person.IsValid = false;
                                                                        }
                                                                }
                                                        }
                                                        else
                                                        {
                                                                if (ApplyCharge.StudentChargeSummarys.ExistsStudentCharge(person.PupilRef, CurrentEntryHeader.ChargeCodeID, CurrentEntryHeader.Interim, selectedRelationship.PayerRef))
                                                                {
                                                                        person.IsValid = false;
                                                                }

                                                                if (person.ExistsCharge(CurrentEntryHeader.ChargeCodeID, CurrentEntryHeader.Interim))
                                                                {
                                                                        person.IsValid = false;
                                                                }
                                                        }
                                                }
                                        }

                                        if ( person.IsValid && person.Payers.PercentageAllocationValid(CurrentEntryHeader.Type.Code))
                                        {
                                                if (selectedRelationship == null || person.Payers.IndexOf(selectedRelationship) >= 0)
                                                {
                                                        generateBillLine(person, selectedRelationship, CurrentEntryHeader, percChanged);
                                                }
                                        }
                                }
                                // Runs after all bill lines exist, so the recalculation sees every
                                // new charge from this call.
                                newRecalculate();
                        }
                        return charge;
                }

                /// <summary>
                /// This method creates an individual charge for a payer for a single pupil.
                /// </summary>
                /// <param name="relationship">The relationship of the payer</param>
                /// <param name="chargeToApply">The charge to be applied</param>
                /// <param name="personToCharge">The person to be charged</param>
                /// <returns></returns>
                private ChargeSummary createChargeforPayer(FinancialRelationshipSummary relationship, FeesApplyChargeEntryHeader chargeToApply, ChargeCode subCode, FeesChargeableStudent personToCharge, bool percChanged)
                {
                        // The payer's share is PercentageFees for FEE and CREDIT sub-codes and
                        // PercentageExtra for EXTRA and CEXTRA. Any other type leaves 0, which
                        // makes the amount 0. Example: PercentageFees 60 and StandardAmount 1500
                        // give Amount 900, and a 20 % VAT rate then gives VatAmount 180.00.
                        double percentage = 0.0;
                        if (subCode.Type.Code == "FEE" || subCode.Type.Code == "CREDIT")
                        {
                                percentage = relationship.PercentageFees;
                        }
                        else if (subCode.Type.Code == "EXTRA" || subCode.Type.Code == "CEXTRA")
                        {
                                percentage = relationship.PercentageExtra;
                        }
                        ChargeSummary charge = new ChargeSummary(0, chargeToApply);
                        charge.ChargeCode = subCode;
                        charge.ChargeDescription = subCode.Description;
                        // Assign copies the relationship onto the charge's own Payer object
                        // instead of replacing it with the relationship.
                        charge.Payer.Assign(relationship);
                        if (subCode.Type.Code == "FEE" || subCode.Type.Code == "CREDIT")
                        {
                                charge.Percentage = relationship.PercentageFees;
                        }
                        else if (subCode.Type.Code == "EXTRA" || subCode.Type.Code == "CEXTRA")
                        {
                                charge.Percentage = relationship.PercentageExtra;
                        }
                        charge.Amount = percentage / 100.0 * subCode.StandardAmount;
                        if (SYMETRO.Entities.FeesCache.ParameterSetting.VatAppliedAttribute.Value)
                        {
                                // VAT is rounded to two places with Math.Round's default to-even
                                // rule for midpoints. Its sign follows the current header's type,
                                // not the sub-code's type.
                                charge.VatAmount = subCode.VatCode.VATRate / 100.0 * charge.Amount;
                                charge.VatAmount = Math.Round(charge.VatAmount, 2);
                                if (CurrentEntryHeader.Type.Code == "CREDIT" || CurrentEntryHeader.Type.Code == "CEXTRA")
                                {
                                        charge.VatAmount = ( - charge.VatAmount);
                                }
                                else
                                {
                                        charge.VatAmount = (charge.VatAmount);
                                }
                                charge.VatCode = subCode.VatCode.VATCode;
                        }
                        // VatAmount is computed before GetValueOfAmount reassigns Amount.
                        charge.Amount = charge.GetValueOfAmount();

                        charge.MaterSequenceNo = masterSequence;
                        charge.SequenceNo = sequence = sequence + 1;
                        charge.NoOfPeriods = CurrentEntryHeader.NoOfPeriods;
                        charge.BatchNo = ApplyCharge.BatchNo;
                        charge.Interim = subCode.Interim;
                        charge.VatRate = subCode.VatCode.VATRate;
                        charge.ChargeDateAttribute.Value = currentEntryHeader.ChargeDateAttribute.Value;
                        charge.Status =  (int)ChargeStatus.NEW;
                        charge.ChargePercentageAttribute.IsNull = true;
                        // Copied so later discount recalculation can find the student's sibling
                        // position on the charge.
                        charge.SiblingDiscountPosition = personToCharge.SiblingDiscountPosition;
                        return charge;
                }
                // <summary>
                // This method creates an individual charge for a payer for a single pupil.
                // </summary>
                // <param name="relationship">The relationship of the payer</param>
                // <param name="chargeToApply">The charge to be applied</param>
                private ChargeSummary createSingleChargeforPayer(FinancialRelationshipSummary relationship, FeesApplyChargeEntryHeader chargeToApply, ChargeCode subCode, bool percChanged)
                {
                        // Builds the charge for one chosen payer at 100 %. Example: StandardAmount
                        // 250 and VAT rate 20 give Amount 250, after GetValueOfAmount, and
                        // VatAmount 50.00. The percentage fields are overwritten on the payer
                        // object it is given; generateBillLine passes a copy, so the student's own
                        // relationship keeps its split.
                        ChargeSummary charge = new ChargeSummary(0, chargeToApply);
                        charge.ChargeCode = subCode;
                        charge.Payer = relationship;
                        charge.Payer.PercentageFees = 100.0;
                        charge.Payer.PercentageExtra = 100.0;
                        charge.Percentage = 100.0;
                        charge.ChargeDescription = subCode.Description;
                        charge.Amount = subCode.StandardAmount;
                        charge.Amount = charge.GetValueOfAmount();
                        if (SYMETRO.Entities.FeesCache.ParameterSetting.VatAppliedAttribute.Value)
                        {
                                charge.VatAmount = subCode.VatCode.VATRate / 100.0 * charge.Amount;
                                charge.VatAmount = Math.Round(charge.VatAmount, 2);
                        }
                        charge.MaterSequenceNo = masterSequence;
                        charge.SequenceNo = sequence = sequence + 1;
                        charge.NoOfPeriods = CurrentEntryHeader.NoOfPeriods;
                        charge.BatchNo = ApplyCharge.BatchNo;
                        charge.Interim = subCode.Interim;
                        charge.VatRate = subCode.VatCode.VATRate;
                        charge.ChargeDateAttribute.Value = currentEntryHeader.ChargeDateAttribute.Value;

                        // When percentages were changed, the charge records the first
                        // association's percentage; otherwise the charge percentage is left null.
                        if (percChanged)
                        {
                                if (subCode.Associations.Count > 0)
                                {
                                        charge.ChargePercentage = subCode.Associations.GetItem(0).Percentage;
                                }
                        }
                        else
                        {
                                charge.ChargePercentageAttribute.IsNull = true;
                        }
                        charge.Status =  (int)ChargeStatus.NEW;
                        return charge;
                }

                /// <summary>
                /// The amount comes from percentToPay, not from the relationship, while Percentage
                /// still records the relationship's split. Example: percentToPay 25 and
                /// StandardAmount 400 give 100.
                /// </summary>
                private ChargeSummary createAcutalChargeforPayer(FinancialRelationshipSummary relationship, FeesApplyChargeEntryHeader chargeToApply, ChargeCode subCode, double percentToPay, bool percChanged)
                {
                        ChargeSummary charge = new ChargeSummary(0, chargeToApply);
                        charge.ChargeCode = subCode;
                        charge.Payer = relationship;

                        if (subCode.Type.Code == "FEE" || subCode.Type.Code == "CREDIT")
                        {
                                charge.Percentage = relationship.PercentageFees;
                        }
                        else if (subCode.Type.Code == "EXTRA" || subCode.Type.Code == "CEXTRA")
                        {
                                charge.Percentage = relationship.PercentageExtra;
                        }

                        charge.Amount = percentToPay  /  100.0 * subCode.StandardAmount;
                        if (SYMETRO.Entities.FeesCache.ParameterSetting.VatAppliedAttribute.Value)
                        {
                                charge.VatAmount = subCode.VatCode.VATRate / 100.0 * charge.Amount;
                                charge.VatAmount = Math.Round(charge.VatAmount, 2);
                        }
                        charge.MaterSequenceNo = masterSequence;
                        charge.SequenceNo = sequence = sequence + 1;
                        charge.NoOfPeriods = CurrentEntryHeader.NoOfPeriods;
                        charge.BatchNo = ApplyCharge.BatchNo;
                        charge.Interim = subCode.Interim;
                        charge.VatRate = subCode.VatCode.VATRate;
                        charge.ChargeDateAttribute.Value = currentEntryHeader.ChargeDateAttribute.Value;
                        charge.ChargePercentageAttribute.IsNull = true;
                        charge.Status =  (int)ChargeStatus.NEW;
                        return charge;
                }

                /// <summary>
                /// Picks the discount rate from the student's sibling position: positions 1 to 4
                /// use their own rates and any position above 4 uses the fifth. Position 0 or below
                /// gives 0 %, so the amount stays as constructed. Each associated child code's
                /// total for the payer, made negative for CREDIT and CEXTRA children, adds discount
                /// % of that total.
                /// </summary>
                private ChargeSummary createSiblingDiscountChargeforPayer(FinancialRelationshipSummary relationship, FeesApplyChargeEntryHeader chargeToApply, ChargeCode subCode, FeesChargeableStudent personToCharge, bool percChanged)
                {
                        double chargeamount = 0.0;
                        double percentage = 0.0;
                        double discount = 0.0;
                        if (subCode.Type.Code == "FEE")
                        {
                                percentage = relationship.PercentageFees;
                        }
                        else if (subCode.Type.Code == "EXTRA")
                        {
                                percentage = relationship.PercentageExtra;
                        }

                        if (personToCharge.SiblingDiscountPosition == 1)
                        {
                                discount = subCode.SiblingDiscount.FirstSiblingDiscount;
                        }
                        else if (personToCharge.SiblingDiscountPosition == 2)
                        {
                                discount = subCode.SiblingDiscount.SecondSiblingDiscount;
                        }
                        else if (personToCharge.SiblingDiscountPosition == 3)
                        {
                                discount = subCode.SiblingDiscount.ThirdSiblingDiscount;
                        }
                        else if (personToCharge.SiblingDiscountPosition == 4)
                        {
                                discount = subCode.SiblingDiscount.FourthSiblingDiscount;
                        }
                        else if (personToCharge.SiblingDiscountPosition > 4)
                        {
                                discount = subCode.SiblingDiscount.FifthSiblingDiscount;
                        }

                        ChargeSummary charge = new ChargeSummary(0, chargeToApply);
                        charge.ChargeCode = subCode;
                        charge.Payer = relationship;

                        if (subCode.Type.Code == "FEE" || subCode.Type.Code == "CREDIT")
                        {
                                charge.Percentage = relationship.PercentageFees;
                        }
                        else if (subCode.Type.Code == "EXTRA" || subCode.Type.Code == "CEXTRA")
                        {
                                charge.Percentage = relationship.PercentageExtra;
                        }

                        // The batch's linked charges for this payer ID are added to the payer's
                        // list only while the sums run; the loop after the sums removes them
                        // again. The add and remove must stay paired, or later sums would count
                        // those charges again.
                        ChargeSummarys summarys = new ChargeSummarys();
                        summarys = this.ApplyCharge.StudentChargeSummarys.GetLinkedChargeSummarys(charge.Payer.ID,
                        charge.Payer.ChargeSummarys);

                        foreach (ChargeSummary summary in summarys)
                        {
                                charge.Payer.ChargeSummarys.Add(summary);
                        }
                        
                        // Example: position 2 with a second-sibling rate of 10 % and a child total
                        // of 3000 adds 300 to the amount.
                        foreach (ChargeCodeAssociation association in subCode.Associations)
                        {
                                chargeamount = relationship.NewSumOfChargeCode(association.ChildChargeCode.ChargeCodeID, false);
                                
                                if (association.ChildChargeCode.Type.Code == "CREDIT" || association.ChildChargeCode.Type.Code == "CEXTRA")
                                {
                                        if (chargeamount > 0) chargeamount = (- chargeamount);
                                }

                                charge.Amount = charge.Amount + discount / 100.0 * chargeamount;
                        }

                        foreach (ChargeSummary summary in summarys)
                        {
                                charge.Payer.ChargeSummarys.Remove(summary);
                        }

                        // A CREDIT or CEXTRA discount is always stored as a negative amount, so
                        // 300 becomes -300.
                        if (subCode.Type.Code == "CREDIT" || subCode.Type.Code == "CEXTRA")
                        {
                                if (charge.Amount > 0)
                                {
                                        charge.Amount = (- charge.Amount);
                                }
                        }

                        charge.MaterSequenceNo = masterSequence;
                        charge.SequenceNo = sequence = sequence + 1;
                        charge.NoOfPeriods = CurrentEntryHeader.NoOfPeriods;
                        charge.BatchNo = ApplyCharge.BatchNo;
                        charge.Interim = subCode.Interim;
                        charge.VatRate = subCode.VatCode.VATRate;
                        charge.ChargeDateAttribute.Value = currentEntryHeader.ChargeDateAttribute.Value;
                        charge.Status =  (int)ChargeStatus.NEW;
                        charge.ChargePercentageAttribute.IsNull = true;
                        charge.SiblingDiscountPosition = personToCharge.SiblingDiscountPosition;
                        return charge;
                }

                /// <summary>
                /// Discount charge built only from the payer's own charges, without the linked
                /// batch charges the sibling version adds. Only calculation methods FP and VP add
                /// anything; for others the amount stays as constructed. Each association adds its
                /// percentage of the summed child charge, and credit children count as negative.
                /// </summary>
                private ChargeSummary createDiscountChargeforPayer(FinancialRelationshipSummary relationship, FeesApplyChargeEntryHeader chargeToApply, ChargeCode subCode, FeesChargeableStudent personToCharge, bool percChanged)
                {
                        double chargeamount = 0.0;
                        ChargeSummary charge = new ChargeSummary(21, chargeToApply);
                        charge.ChargeCode = subCode;
                        charge.ChargeDescription = subCode.Description;
                        charge.Payer = relationship;

                        if (subCode.Type.Code == "FEE" || subCode.Type.Code == "CREDIT")
                        {
                                charge.Percentage = relationship.PercentageFees;
                        }
                        else if (subCode.Type.Code == "EXTRA" || subCode.Type.Code == "CEXTRA")
                        {
                                charge.Percentage = relationship.PercentageExtra;
                        }

                        ChargeSummarys summarys = new ChargeSummarys();
                        foreach (ChargeCodeAssociation association in subCode.Associations)
                        {
                                if (subCode.CalculationMethod.CodeAttribute.Value == "FP" 
                                        || subCode.CalculationMethod.CodeAttribute.Value == "VP" )
                                {
                                        chargeamount = relationship.NewSumOfChargeCode(association.ChildChargeCode.ChargeCodeID, false);
                                        if (association.ChildChargeCode.Type.Code == "CREDIT" || association.ChildChargeCode.Type.Code == "CEXTRA")
                                        {
                                                if (chargeamount > 0) chargeamount = (- chargeamount);
                                        }

                                        // Example: associations of 50 % on 1200 and 10 % on a
                                        // credit child totalling 200 give 600 - 20 = 580.
                                        charge.Amount = charge.Amount + association.Percentage / 100.0 * chargeamount;
                                }

                        }

                        // For a credit sub-code with a positive amount, CreditAmount keeps the
                        // positive figure and Amount becomes its negative.
                        if (subCode.Type.Code == "CREDIT" || subCode.Type.Code == "CEXTRA")
                        {
                                if (charge.Amount > 0)
                                {
                                        charge.CreditAmount = charge.Amount;
                                        charge.Amount = (- charge.Amount);
                                }
                        }

                        charge.MaterSequenceNo = masterSequence;
                        charge.SequenceNo = sequence = sequence + 1;
                        charge.NoOfPeriods = CurrentEntryHeader.NoOfPeriods;
                        charge.BatchNo = ApplyCharge.BatchNo;
                        charge.Interim = subCode.Interim;
                        charge.VatRate = subCode.VatCode.VATRate;
                        charge.ChargeDateAttribute.Value = currentEntryHeader.ChargeDateAttribute.Value;
                        charge.Status =  (int)ChargeStatus.NEW;
                        if (percChanged)
                        {
                                if (subCode.Associations.Count > 0)
                                {
                                        charge.ChargePercentage = subCode.Associations.GetItem(0).Percentage;
                                }
                        }
                        else
                        {
                                charge.ChargePercentageAttribute.IsNull = true;
                        }
                        charge.SiblingDiscountPosition = personToCharge.SiblingDiscountPosition;
                        return charge;
                }
                /// <summary>
                /// For each selected student and payer, temporarily adds the batch charges linked
                /// by the payer's pay-for link ID. It then recalculates the affected codes and the
                /// sibling discount, copies changed amounts and VAT onto batch charges with the
                /// same ID, and removes the linked charges. A second pass copies the other way for
                /// the edited students, and student totals are refreshed last.
                /// </summary>
                private void newRecalculate()
                {
                        foreach (FeesChargeableStudent person in selectedchargeableStudents.Value)
                        {
                                
                                foreach (FinancialRelationshipSummary relationship in person.Payers)
                                {
                                        
                                        ChargeSummarys summarys = new ChargeSummarys();
                                        summarys = this.ApplyCharge.StudentChargeSummarys.GetLinkedChargeSummarys(relationship.PayerPayForLinkIDAttribute.Value, relationship.ChargeSummarys);

                                        foreach (ChargeSummary summary in summarys)
                                        {
                                                relationship.ChargeSummarys.Add(summary);
                                        }

                                        // For method "ME" each associated child code is
                                        // recalculated, and the discount is recalculated after
                                        // each one; other methods recalculate only the header's
                                        // charge code.
                                        if ( this.currentEntryHeader.CalculationMethodAttribute.Value.Code == "ME")
                                        {                                               
                                                foreach (ChargeCodeAssociation association in this.currentEntryHeader.Associations)
                                                {
                                                        relationship.Recalculate(association.ChildChargeCode.ID);
                                                        relationship.RecalculateDiscount(0, person.SiblingDiscountPosition);                                                                                                                
                                                }
                                        }
                                        else
                                        {       
                                                relationship.Recalculate(this.CurrentEntryHeader.ChargeCodeID);
                                                relationship.RecalculateDiscount(0, person.SiblingDiscountPosition);
                                        }
                                        
                                        foreach (StudentChargeSummary studentsummary in this.ApplyCharge.StudentChargeSummarys)
                                        {
                                                foreach (ChargeSummary charge in studentsummary.Charges)
                                                {
                                                        foreach (ChargeSummary summary in relationship.ChargeSummarys)
                                                        {
                                                                // Only charges whose amount differs are touched; VAT
                                                                // is copied along with the amount.
                                                                if (summary.ID == charge.ID && charge.Amount != summary.Amount)
                                                                {
                                                                        charge.Amount = summary.Amount;
                                                                        charge.VatAmount = summary.VatAmount;
                                                                }
                                                        }
                                                }
                                        }

                                        foreach (ChargeSummary summary in summarys)
                                        {
                                                relationship.ChargeSummarys.Remove(summary);
                                        }                             
                                }
                        }
                        // Reverse direction: edited students' payer summaries take their amounts
                        // from the batch lines, so what Save sends for them matches the batch.
                        foreach (FeesChargeableStudent person in editableChargeableStudents.Value)
                        {
                                foreach (FinancialRelationshipSummary relationship in person.Payers)
                                {
                                        foreach (StudentChargeSummary studentsummary in this.ApplyCharge.StudentChargeSummarys)
                                        {
                                                foreach (ChargeSummary charge in studentsummary.Charges)
                                                {
                                                        foreach (ChargeSummary summary in relationship.ChargeSummarys)
                                                        {
                                                                if( summary.ID == charge.ID && summary.Amount != charge.Amount)
                                                                {
                                                                        summary.Amount = charge.Amount;
                                                                        summary.VatAmount = charge.VatAmount;
                                                                }
                                                       }
                                                }
                                        }
                                }
                        }
                  // Totals are refreshed for every student line, since any of them may share a
                  // payer with the students just recalculated.
                  foreach (StudentChargeSummary studentsummary in this.ApplyCharge.StudentChargeSummarys)
                  {
                          studentsummary.updateTotals();
                  }
                }

                /// <summary>
                /// For each charge of the given student line, temporarily adds the payer's linked
                /// batch charges, then recalculates that code and the discount for the charge's
                /// sibling position. Changed amounts are copied onto every batch charge with the
                /// same ID, and the linked charges are removed again. It then rebuilds a student
                /// from the line's payers and stores it in editableChargeableStudents for Save.
                /// </summary>
                public void NewRecalculateByStudentSummary(StudentChargeSummary studentCharge)
                {
                        foreach (ChargeSummary charge in studentCharge.Charges)
                        {
                                ChargeSummarys summarys = new ChargeSummarys();
                                summarys = this.ApplyCharge.StudentChargeSummarys.GetLinkedChargeSummarys(charge.Payer.PayerPayForLinkIDAttribute.Value,charge.Payer.ChargeSummarys); 

                                foreach (ChargeSummary summary in summarys)
                                {
                                        charge.Payer.ChargeSummarys.Add(summary);
                                }
        
                                charge.Payer.Recalculate(charge.ChargeCode.ID);
                                charge.Payer.RecalculateDiscount(charge.ChargeCode.ID, charge.SiblingDiscountPosition);
                                foreach (StudentChargeSummary studentsummary in this.ApplyCharge.StudentChargeSummarys)
                                {
                                        foreach (ChargeSummary summary in studentsummary.Charges)
                                        {
                                                foreach (ChargeSummary chargesummary in charge.Payer.ChargeSummarys)
                                                {
                                                        if (chargesummary.ID == summary.ID && summary.Amount != chargesummary.Amount)
                                                        {
                                                                summary.Amount = chargesummary.Amount;
                                                                summary.VatAmount = chargesummary.VatAmount;
                                                                
                                                                // FEE and EXTRA charges set the line's debit amount
                                                                // and CREDIT and CEXTRA charges set its credit
                                                                // amount; any other type changes neither.
                                                                if ( summary.ChargeCode.Type.Code == "FEE" || 
                                                                        summary.ChargeCode.Type.Code == "EXTRA")
                                                                        studentsummary.DebitAmount = chargesummary.Amount;
                                                                else if ( summary.ChargeCode.Type.Code == "CREDIT" || 
                                                                        summary.ChargeCode.Type.Code == "CEXTRA")
                                                                        studentsummary.CreditAmount = chargesummary.Amount;

                                                        }
                                                }

                                        }

                                }
                                foreach (ChargeSummary summary in summarys)
                                {
                                        charge.Payer.ChargeSummarys.Remove(summary);
                                }
                                

                        }

                        foreach (StudentChargeSummary studentsummary in this.ApplyCharge.StudentChargeSummarys)
                        {
                                studentsummary.updateTotals();
                        }

                        // The rebuilt student holds one relationship per charge on the line, in
                        // charge order.
                        FeesChargeableStudent person = new FeesChargeableStudent();
                        FinancialRelationshipSummarys relationships = new FinancialRelationshipSummarys();

                        foreach (ChargeSummary charge in studentCharge.Charges)
                        {
                                relationships.Add(charge.Payer);
                        }
                
                        // With no charges the student's ID is left at its default value.
                        if(studentCharge.Charges.Count > 0 )
                        {
                           person.ID = studentCharge.Charges[0].Payer.ChargeablePersonId;
                        }

                        person.AssignRelationships(relationships, true);

                        // Replaces any earlier entry with the same ID, so the list holds at most
                        // one rebuilt copy per student.
                        FeesChargeableStudent existingPerson = this.editableChargeableStudents.GetById(person.ID);
                        if ( existingPerson != null)
                        {
                                this.editableChargeableStudents.Remove(existingPerson);
                        }
                        this.editableChargeableStudents.Add(person);
                }

                /// <summary>
                /// Works on a copy of the header so the interim choice does not change the current
                /// header. For each active sub-code it builds one charge for the chosen payer, or
                /// one per payer of the student, wraps them in a new student line, applies
                /// calculateCharges and adds the line to the batch. The student is then removed
                /// from chargeableStudents whether or not any sub-code was active.
                /// </summary>
                private void generateBillLine(FeesChargeableStudent personToCharge, FinancialRelationshipSummary selectedRelationshipParam,
                        FeesApplyChargeEntryHeader chargeToApplyParam, bool percChanged)
                {
        
                        FeesApplyChargeEntryHeader chargeToApply = new FeesApplyChargeEntryHeader();
                        chargeToApply.Assign(chargeToApplyParam);
			            // With the interim override on, the copy and each of its sub-codes are
			            // marked interim. Otherwise the interim flag comes from the first cached
			            // charge code whose Code matches the header's code. If no cached code
			            // matches, the flag stays as Assign copied it.
			            if ( chargeToApplyParam.InterimOverride   ){
                            chargeToApply.Interim = chargeToApplyParam.InterimOverride;
                            foreach (ChargeCode cd  in chargeToApply.ChargeCodesCodesToApply) 
                            {
                            cd.Interim = chargeToApplyParam.InterimOverride;
                            }                         
                        }else{
                            foreach (ChargeCode med in SYMETRO.Entities.FeesCache.ChargeCodes){
                                       if (med.Code == chargeToApplyParam.Code){
                                            chargeToApply.Interim = med.Interim;
                                            break;
                                        }
                            }
                        }
                        chargeToApply.InterimCharge = chargeToApply.Interim; 
                        
                        bool processCharges = true;

                        // Generate BillLine for each subCode  (in case of simple calculation Method, there is only one subCode)
                        foreach (ChargeCode subCode in chargeToApply.ChargeCodesCodesToApply)
                        {
                                // Inactive sub-codes are skipped, so they neither produce charges
                                // nor move the sequence counters.
                                if (subCode.Active)
                                {
                                        masterSequence--;
                                        sequence = ApplyCharge.StudentChargeSummarys.GetTotalEntriesValue();

                                        ChargeSummarys chargeSummarys = new ChargeSummarys();

                                        if (selectedRelationshipParam != null)
                                        {
                                                // Each payer is copied before a charge is built, so
                                                // percentages set on the charge's payer don't change
                                                // the student's relationships.
                                                FinancialRelationshipSummary relationshiptocharge = new FinancialRelationshipSummary();
                                                relationshiptocharge.Assign(selectedRelationshipParam);
                                                chargeSummarys.Add(createSingleChargeforPayer(relationshiptocharge, chargeToApply, subCode, percChanged));
                                        }
                                        else
                                        {

                                        foreach (FinancialRelationshipSummary relationship in personToCharge.Payers)
                                        {
                                        
                                        FinancialRelationshipSummary relationshiptocharge = new FinancialRelationshipSummary();
                                        relationshiptocharge.Assign(relationship);

                                                // Sub-codes with calculation method "SD" get a
                                                // sibling discount. Sub-codes with no associations
                                                // get a plain percentage charge, and all others get
                                                // an association-based discount charge.
                                                if (subCode.CalculationMethod.CodeAttribute.Value == "SD")
                                                {
                                                        chargeSummarys.Add(createSiblingDiscountChargeforPayer(relationshiptocharge, chargeToApply, subCode, personToCharge, percChanged));
                                                }
                                                else
                                                {
                                                        if (subCode.Associations.Count == 0)
                                                        {
                                                                chargeSummarys.Add(createChargeforPayer(relationshiptocharge, chargeToApply, subCode, personToCharge, percChanged));
                                                        }
                                                        else
                                                        {
                                                                chargeSummarys.Add(createDiscountChargeforPayer(relationshiptocharge, chargeToApply, subCode, personToCharge, percChanged));
                                                        }
                                               }
                                                
                                        }
                        }

                                        // The first charge seeds the line, so the list must hold
                                        // at least one charge: a relationship must be given or the
                                        // student must have a payer.
                                        StudentChargeSummary chargeSummary = new StudentChargeSummary (chargeSummarys[0]);
                                        chargeSummary.Populate(chargeSummarys);
                                        calculateCharges(chargeSummary);

                                        ApplyCharge.StudentChargeSummarys.Add(chargeSummary);
                                }
                        }
                        // Removal keeps a charged student from being offered again in the same
                        // search results.
                        chargeableStudents.Remove(personToCharge);                        
        }

                /// <summary>
                /// This method recalculates the balance for the charge that is being updated.
                /// </summary>
                /// <param name="summary">Charge.</param>
                private void calculateCharges(StudentChargeSummary summary)
                {
                
                        // Sets the line balance only for methods FA, VA and ME; a null method
                        // changes nothing. For FA and VA the header's amount is the total,
                        // negative for CREDIT and CEXTRA. VAT is amount × rate ÷ 100, rounded to
                        // two places and negative for credits. Example: 120 at 20 % gives 120 and
                        // 24.00, or -120 and -24.00 for a credit.
                        if (CurrentEntryHeader.CalculationMethodAttribute.Value != null)
                        {
                                if (CurrentEntryHeader.CalculationMethodAttribute.Value.Code == "FA" ||
                                        CurrentEntryHeader.CalculationMethodAttribute.Value.Code == "VA")
                                {
                                        double totalCharge = 0.0;
                                        double vatportion = 0.0;

                                        if (CurrentEntryHeader.Type.Code == "CREDIT" || CurrentEntryHeader.Type.Code == "CEXTRA")
                                        {
                                                totalCharge = -CurrentEntryHeader.StandardAmount;
                                                summary.CreditAmount = totalCharge;
                                        }
                                        else
                                        {
                                                totalCharge = CurrentEntryHeader.StandardAmount;
                                                summary.DebitAmount = totalCharge;
                                        }
                                        if (SYMETRO.Entities.FeesCache.ParameterSetting.VatAppliedAttribute.Value)
                                        {
                                                vatportion = CurrentEntryHeader.StandardAmountAttribute.Value * CurrentEntryHeader.VatCode.VATRateAttribute.Value / 100.0;
                                                vatportion = Math.Round(vatportion, 2);
                                                if (CurrentEntryHeader.Type.Code == "CREDIT" || CurrentEntryHeader.Type.Code == "CEXTRA")
                                                {
                                                        vatportion = ( - vatportion);
                                                }


                                        }
                                        // The balance is set only when the line's charge code is
                                        // the header's own code.
                                        if (summary.ChargeCode.ChargeCodeID == CurrentEntryHeader.ChargeCodeID)
                                        {
                                                summary.CalculateBalance(totalCharge, vatportion);
                                        }
                                }
                                // For method "ME", each associated child code with method FA or VA
                                // that matches the line's code sets the balance from the child's
                                // own amount. The total's sign follows the child's type, but the
                                // VAT sign follows the header's type. This branch does not set the
                                // line's debit or credit amount.
                                if (CurrentEntryHeader.CalculationMethodAttribute.Value.Code == "ME")
                                {
                                        for (int i = 0; i < CurrentEntryHeader.Associations.Count; i++)
                                        {
                                                ChargeCode code = CurrentEntryHeader.Associations.GetItem(i).ChildChargeCode;
                                                if (summary.ChargeCode.ChargeCodeID == code.ChargeCodeID)
                                                {
                                                        if (code.CalculationMethodAttribute.Value.Code == "FA" ||
                                                                code.CalculationMethodAttribute.Value.Code == "VA")
                                                        {
                                                                double totalCharge = 0.0;
                                                                double vatportion = 0.0;

                                                                if (code.Type.Code == "CREDIT" || code.Type.Code == "CEXTRA")
                                                                {
                                                                        totalCharge = -code.StandardAmount;
                                                                }
                                                                else
                                                                {
                                                                        totalCharge = code.StandardAmount;
                                                                }

                                                                if (SYMETRO.Entities.FeesCache.ParameterSetting.VatAppliedAttribute.Value)
                                                                {
                                                                        vatportion = code.StandardAmountAttribute.Value * code.VatCode.VATRateAttribute.Value / 100.0;
                                                                        vatportion = Math.Round(vatportion, 2);
                                                                        if (CurrentEntryHeader.Type.Code == "CREDIT" || CurrentEntryHeader.Type.Code == "CEXTRA")
                                                                        {
                                                                                vatportion = ( - vatportion);
                                                                        }
                                                                }

                                                                summary.CalculateBalance(totalCharge, vatportion);
                                                        }
                                                }
                                        }
                                }
                        }
                }
                /// <summary>
                /// Creates a bill line tied to the batch ID and the current header without adding
                /// it anywhere.
                /// </summary>
                public FeesApplyChargeBillLine GetNewChargeBatchEntry()
		            {
			            return new FeesApplyChargeBillLine(this.ApplyCharge.BatchId,this.currentEntryHeader);
		          }
        
                /// <summary>
                /// Charges each import line as a one-student batch entry.
                /// GenerateChargeBatchentryLines must have run first, or the only message returned
                /// says no batch entry was set up. The current header object is overwritten on each
                /// line, so after the import it reflects the last line. An empty list means every
                /// line was charged.
                /// </summary>
                public ArrayList ImportCSVToChargeBatchEntry()
                {
                        ArrayList returnList = new ArrayList();
                        bool percChanged = false;
                        if (chargeBatchentryLines == null)
                        {
                                returnList.Add("There has been no setup of a batch entry.");
                                return returnList;
                        }

                        FeesChargeableStudents gatheredStudents = selectedchargeableStudents;
                        foreach (FeesChargeImportLine line in chargeBatchentryLines.Value)
                        {
                                FeesApplyChargeEntryHeader chargeToApplyParam = new FeesApplyChargeEntryHeader(this.ApplyCharge.BatchId,
                                        this.CurrentEnterBy);
                                // With the interim override on, the import line's own charge code
                                // is changed: it is marked interim and takes the header's interim
                                // attribute.
                                if (this.currentEntryHeader.InterimOverride){
                                  line.ChargeCode.Interim = true;
                                  line.ChargeCode.InterimAttribute.Assign(currentEntryHeader.InterimAttribute);
                                }
                                chargeToApplyParam.Assign(line.ChargeCode);
                                chargeToApplyParam.StandardAmount = line.Amount;
                                CurrentEntryHeader.Assign(chargeToApplyParam);

                                if (line.ChargeDescription != null && line.ChargeDescription.Trim().Length > 0)
                                {
                                        CurrentEntryHeader.Description = line.ChargeDescription;
                                }
                                // A date equal to new DateTime(1,1,1), the default DateTime value,
                                // counts as missing and becomes today.
                                if (line.ChargeDate == new DateTime(1,1,1))
                                {
                                        this.CurrentEntryHeader.ChargeDate = DateTime.Today;
                                }
                                else
                                {
                                        this.CurrentEntryHeader.ChargeDate = line.ChargeDate;
                                }

                                // For method VP the line amount becomes every association's
                                // percentage, so 15 means 15 %. SD sets the amount to 0 and FA
                                // takes the charge code's standard amount instead of the line
                                // amount. Other methods keep the line amount.
                                switch (CurrentEntryHeader.CalculationMethodAttribute.Value.Code)
                                {
                                        case "VP":
                                                foreach (ChargeCodeAssociation chca in CurrentEntryHeader.Associations)
                                                {
                                                        chca.PercentageAttribute.Value = line.Amount;
                                                        percChanged = true;
                                                }
                                                break;
                                        case "SD":
                                                this.currentEntryHeader.StandardAmount = 0;
                                                break;
                                        case "FA":
                                                this.currentEntryHeader.StandardAmount = line.ChargeCode.StandardAmount;
                                                break;
                                 
                                }

                                // Each line is charged alone, with the payer relationship given by
                                // the line.
                                FeesChargeableStudents singletons = new FeesChargeableStudents();
                                singletons.Value.Add(line.ChargeableStudent);
                                bool ok = ApplyCharges(singletons, line.GetSinglePayerRelationship(), percChanged);
                                // ApplyCharges overwrites selectedchargeableStudents with the
                                // one-student list; restoring the gathered list keeps every
                                // imported student for Save and later recalculation.
                                selectedchargeableStudents = gatheredStudents;

                                if (!ok)
                                {
                                        returnList.Add("Import line failed into batch: '" + line.GetCsvParameters() + "'");
                                }

                                // One student per list, so at most one duplicate message is added
                                // per line.
                                foreach (FeesChargeableStudent person in singletons.Value)
                                {
                                        if (!person.IsValid)
                                        {
                                                returnList.Add("There exists duplicate charges for " + person.PupilRef);
                                                break;
                                        }
                                }

                        }
                        
                        return returnList;
                }
                /// <summary>
                /// Builds import lines from the table and returns a second list holding every line.
                /// It loads the students named by pupil reference and admission number, adds them
                /// to selectedchargeableStudents and matches students and cached charge codes to
                /// the lines. It returns the lines' validation messages, and feesChargeImportLines
                /// is the same object ImportCSVToChargeBatchEntry later reads.
                /// </summary>
                public ArrayList GenerateChargeBatchentryLines(DataTable tableImport, out FeesChargeImportLines feesChargeImportLines, out FeesChargeImportLines allFeesChargeImportLines)
                {
                        ArrayList returnList = new ArrayList();
                        chargeBatchentryLines = new FeesChargeImportLines(tableImport);
			            allFeesChargeImportLines =  new FeesChargeImportLines();                                        
			
                        foreach (FeesChargeImportLine feesChargeImportLine in chargeBatchentryLines.Value)
                        {
				                allFeesChargeImportLines.Value.Add(feesChargeImportLine) ;
                        }
                        
			            string pupilRefXml = chargeBatchentryLines.GetPupilRefXml();
                        string admissionNoXml = chargeBatchentryLines.GetAdmissionNoXml();
                        DataSet dataSet = getStudents(pupilRefXml, admissionNoXml);
                        FeesChargeableStudents ps = setStudentDetail(dataSet);

                        foreach (FeesChargeableStudent selectedperson in ps.Value)
                        {
                                selectedchargeableStudents.Add(selectedperson);
                        }

                        chargeBatchentryLines.AssignChargeableStudents(ps);
                        chargeBatchentryLines.AssignChargeCodes(SYMETRO.Entities.FeesCache.ChargeCodes);
                        returnList = chargeBatchentryLines.Validate();
                        feesChargeImportLines = chargeBatchentryLines;
                        return returnList;
                }

                /// <summary>
        /// Pull back the students using the xml to filter
        /// </summary>
        /// <param name="pupilRefXML">the xml of the pupil refs to find (as derived from the spreadsheet)</param>
        /// <returns></returns>
        [DatabaseCommand("symetro.fees_pix_FeesApplyChargeDetail_GetStudents_FromXML")]
        private DataSet getStudents(string pupilRefXML, string admissionNumberXML)
        {
            // The command is disposed by the using block after the DataSet is returned, and it
            // uses the same eight-hour timeout as GetStudents.
            using (IDbCommand cmd = createDatabaseCommandFromAttribute())
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = 28800;
                    addCommandParameter(cmd, "@PupilRefXML", pupilRefXML);
                    addCommandParameter(cmd, "@AdmissionNumberXML", admissionNumberXML);
						  return SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(cmd, false);
       	        }
           }

			  /// <summary>
			  /// Same four-table build as GetStudents: students, then relationships and charges,
			  /// then siblings.
			  /// </summary>
			  private FeesChargeableStudents setStudentDetail(DataSet data)
			  {
                    FeesChargeableStudents persons = new FeesChargeableStudents();
                    persons.Populate(data.Tables[STUDENTDATA]);

                    FinancialRelationshipSummarys relationships = new FinancialRelationshipSummarys();
                    ChargeSummarys summarys = new ChargeSummarys();

                    relationships.Populate(data.Tables[FINANCIALRELATIONSHIPS]);
                    summarys.Populate(data.Tables[CHARGESTABLE]);

                    persons.AssignRelationships(relationships);


                    relationships.AssignCharges(summarys);
						  persons.AssignSiblings(data.Tables[SIBLINGSTABLE]);

                    return persons;
			  }

                /// <summary>
                /// Returns an empty string when the whole file validates against the schema;
                /// otherwise it returns the first error, cleaned by createErrorMessage. The reader
                /// is closed in the finally block on every exit from the try block.
                /// </summary>
                public string ValidateAgaintXSD(string fileName )
                {   // This function validates an XML file against a ChargeBatchReport.xsd schema file.
                        string appCodePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                        TextReader textReader = new StreamReader(fileName); //path
              
                        try
                        {
                                XmlSchemaSet schemas = new XmlSchemaSet();
                                // The schema path is built from the directory of the entry
                                // assembly, so the XSD file must sit beside the running program.
                                schemas.Add(TARGET_NAMESPACE_CHARGESFILE,System.IO.Path.Combine(appCodePath, XSD_FILE_NAME));
                
                                XmlReaderSettings settings = new XmlReaderSettings();
                                settings.ValidationType = ValidationType.Schema;
                                settings.Schemas.Add(schemas);

                                XmlReader reader = XmlReader.Create(textReader, settings);

                                // Reading to the end is what drives validation; the first schema
                                // error throws and ends the loop.
                                while (reader.Read()) {     }
                
                                return "";
                        }
                        catch (XmlException e)
                        {
                                return createErrorMessage(e.Message);
                        }
                        catch (XmlSchemaException schema)
                        {
                                return createErrorMessage(schema.Message);
                        }
                        catch (Exception e)
                        {
                                return createErrorMessage(e.Message);
                        }
                        finally
                        {
                                if(textReader != null)
                                        textReader.Close();
            
                        }
                

                }                

                /// <summary>
                /// Rewrites .NET XML validation messages into shorter text. It strips the element
                /// wording and namespace qualification and cuts the text between " has invalid
                /// child element" and the expected-elements list. The labels become "Missing tag"
                /// and "child tag", and an empty-value error is cut to "is missing.". Example: "The
                /// 'Amount' element is invalid - The value '' is invalid..." becomes "The 'Amount'
                /// is missing.".
                /// </summary>
                private string createErrorMessage(string errMess)
                {
                        errMess = errMess.Replace("The element '", "'");
                        errMess = errMess.Replace("in namespace 'http://britevik.co.uk/symetro/fees/ChargeBatchReportDef'" , "");
                        errMess = errMess.Replace("'http://britevik.co.uk/symetro/fees/ChargeBatchReportDef:","");
                        errMess = errMess.Replace("' element","'");
                        int firstindex = errMess.IndexOf(" has invalid child element");
                        int lastindex = errMess.IndexOf("List of possible elements expected:");

                        // The cut happens only when both markers are found after the first
                        // character of the message.
                        if( firstindex > 0 && lastindex > 0)
                        {
                                errMess = errMess.Substring(0,firstindex) + errMess.Substring(lastindex, errMess.Length - lastindex);
                        }
                        errMess = errMess.Replace("List of possible elements expected","Missing tag");
                        errMess = errMess.Replace("child element","child tag");

                        // Everything from the empty-value phrase onward is replaced, so the
                        // message then names only the element.
                        int ind = errMess.IndexOf("is invalid - The value ''");
                        if(ind > 0)
                        {
                                errMess = errMess.Substring(0, ind) + "is missing.";
                        }

                        return errMess;
                }

                #endregion // Operations
        }
        #endregion
}
