/*
 * Loads, edits and saves one student's exclusion records through stored procedures, and works out
 * exclusion lengths and whether an exclusion may be deleted. The constructor checks process rights
 * and sets read-only mode. The student must then be set before any call that uses StudentId.
 * LoadExclusionDetails fills the person summary, the exclusion list and the admission and leaving
 * dates (doa/dol), and stamps those dates onto every loaded exclusion. LoadExclusion fully
 * populates a single exclusion and also rewrites doa/dol. SaveExclusionDetails uploads documents
 * first, then writes all exclusions and their documents as XML in one transaction, and reloads the
 * list from the result.
 */
using System;
using System.Data;


using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    #region MaintainExclusionDetails
    public sealed class MaintainExclusionDetails : ProcessBase
    {
        public MaintainExclusionDetails()
        {
            // The three caches are filled before the permission checks below, and before any other
            // member reads lookup or student data.
            LookupCache.Populate();
            StudentCache.Populate();
            DocManagementCache.Populate();

            // Either the maintain right or the view right is enough to build the process; holding
            // neither throws.
            if ( !Cache.ProcessAvailable( "MaintainExclusionDetails" ) && !Cache.ProcessAvailable( "ViewExclusionDetails" ) )
            {
                throw new ProcessUnavailableException( "You do not have enough rights to view exclusion details" );
            }
            ProcessPermission permission = Cache.ProcessPermissions[ "MaintainExclusionDetails" ];
            // The process is editable only when the maintain permission exists, is not marked
            // read-only and is available. A user who has only the view right always ends up
            // read-only.
            readOnly = ( permission == null ) || permission.ReadOnly || !Cache.ProcessAvailable( "MaintainExclusionDetails" );
        }

        /// <summary>
        /// Chaining to this() runs the rights checks before the student is attached. The
        /// parameterless constructor leaves studentEntity null, so StudentId throws until
        /// StudentSummaryEntity is set.
        /// </summary>
        public MaintainExclusionDetails( IIDEntity studSummary ) : this()
        {
            studentEntity = studSummary;
        }

        public StudentExclusion CreateExclusion()
        {
            // The new exclusion takes the dates last loaded by LoadExclusionDetails or
            // LoadExclusion. Before any load these are the DBMinDate/DBMaxDate defaults.
            StudentExclusion newExclusion = new StudentExclusion();
            newExclusion.PersonID = StudentId;
            newExclusion.DOA = this.DOA;
            newExclusion.DOL = this.DOL;
            return newExclusion;
        }

        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                readOnly = value;
            }
        }

        public IIDEntity StudentSummaryEntity
        {
            get
            {
                return studentEntity;
            }
            set
            {
                studentEntity = value;
            }
        }
        public int StudentId
        {
            get
            {
                // Dereferences the student entity; see the constructor note on when it is null.
                return studentEntity.ID;
            }
        }
        public StudentExclusions StudentExclusions
        {
            get
            {
                return studentExclusions;
            }
            set
            {
                studentExclusions = value;
            }
        }
        public PersonSummary PersonSummary
        {
            get
            {
                return personSummary;
            }
        }

        public StudentExclusion StudentExclusion
        {
            get { return exclusion; }
            set { exclusion = value; }
        }

        public DateTime DOA
        {
            get
            {
                return doa;
            }
        }
        public DateTime DOL
        {
            get
            {
                return dol;
            }
        }
        public ExclusionEvent CurrAcademicYear
        {
            get
            {
                // The year is looked up once and cached. A null result is not cached, so the
                // lookup repeats on every read until a year is found.
                if ( currAcademicYear == null )
                {
                    currAcademicYear = SYMETRO.Entities.StudentCache.AcademicYears.GetEventOnDate( DateTime.Today, DateTime.Today );
                }
                return currAcademicYear;
            }
        }
        [DatabaseCommand( "symetro.sta_pix_get_exclusion_details" )]
        public void LoadExclusionDetails()
        {
            // the dataset contains three tables: the person details, the list of exclusions
            // and the student's date of admission and date of leaving
            IDbCommand command = createDatabaseCommandFromAttribute();
            // The procedure is keyed on the student and on today's date, so results can differ
            // from day to day.
            command.CommandType = CommandType.StoredProcedure;
            addCommandParameter( command, "@student_id", StudentId );
            addCommandParameter( command, "@effective_date", DateTime.Today );
            DataSet data = Cache.CurrentDatabase.RetrieveDataSet( command );
            // Exactly three tables are required (student, exclusions, dates); any other count
            // throws.
            if ( 2 != data.Tables.Count - 1 )
            {
                throw new ApplicationException( "Invalid dataset structure" );
            }
            // Reads row 0, so the student table must hold at least one row.
            personSummary = new PersonSummary( data.Tables[ TABLE_STUDENT ].Rows[ 0 ] );
            studentExclusions = new StudentExclusions( data.Tables[ TABLE_EXCLUSION ] );
            // More than one admission/leaving row is treated as a malformed result.
            if ( data.Tables[ TABLE_DOADOL ].Rows.Count > 1 )
            {
                throw new ApplicationException( "Invalid dataset structure" );
            }
            if ( data.Tables[ TABLE_DOADOL ].Rows.Count == 0 )
            {
                // With no date row, the dates widen to the full database range, so no admission or
                // leaving limit applies.
                doa = Cache.DBMinDate;
                dol = Cache.DBMaxDate;
            }
            else
            {
                // A null column leaves that date at whatever value it already held, which may come
                // from an earlier load.
                if ( DBNull.Value != data.Tables[ TABLE_DOADOL ].Rows[ 0 ][ "start_date" ] )
                {
                    doa = ( DateTime )data.Tables[ TABLE_DOADOL ].Rows[ 0 ][ "start_date" ];
                }
                if ( DBNull.Value != data.Tables[ TABLE_DOADOL ].Rows[ 0 ][ "end_date" ] )
                {
                    dol = ( DateTime )data.Tables[ TABLE_DOADOL ].Rows[ 0 ][ "end_date" ];
                }
            }
            // Every exclusion gets the same admission and leaving dates, so its own date checks
            // use the student's current enrolment span.
            foreach ( StudentExclusion item in studentExclusions )
            {
                item.DOA = DOA;
                item.DOL = DOL;
            }
        }

        [DatabaseCommand( "symetro.sta_pix_calc_school_days" )]
        public int CalculateLength( DateTime startDate, DateTime endDate, ExclusionType exclusionType, ExclusionSession startSession, ExclusionSession endSession, out bool firstDayValid, out DateTime validEndDate )
        {
            IDbCommand command = createDatabaseCommandFromAttribute();
            command.CommandType = CommandType.StoredProcedure;
            addCommandParameter( command, "@start_date", startDate );
            // Any end date on or before DBMinDate is sent as NULL, so DBMinDate works as "no end
            // date".
            addCommandParameter( command, "@end_date", endDate <= Cache.DBMinDate ? ( object ) DBNull.Value : endDate );
            addCommandParameter( command, "@exclusion_type_id", exclusionType.ID );
            // A missing session is sent as id 0 rather than NULL.
            addCommandParameter( command, "@start_session_id", startSession == null ? 0 : startSession.ID );
            addCommandParameter( command, "@end_session_id", endSession == null ? 0 : endSession.ID );

            // The three output parameters carry the results: a duration, whether the start day is
            // valid, and a valid end date.
            IDbDataParameter duration = addCommandParameter( command, "@duration" );
            duration.DbType = DbType.Int32;
            duration.Direction = ParameterDirection.Output;
            IDbDataParameter firstdayValid = addCommandParameter( command, "@first_day_valid" );
            firstdayValid.DbType = DbType.Boolean;
            firstdayValid.Direction = ParameterDirection.Output;
            IDbDataParameter validEndDateParameter = addCommandParameter( command, "@valid_end_date" );
            validEndDateParameter.DbType = DbType.DateTime;
            validEndDateParameter.Direction = ParameterDirection.Output;

            // execute
            Cache.CurrentDatabase.ExecuteNoResult( command );

            // The first-day flag is cast directly, so the procedure must set it; only the end date
            // has a DBNull fallback.
            firstDayValid = ( bool ) firstdayValid.Value;
            // A NULL valid end date comes back as DBMinDate, the same marker used for "no end
            // date" on input.
            validEndDate = DBNull.Value == validEndDateParameter.Value ? Cache.DBMinDate : ( DateTime ) validEndDateParameter.Value;
            return ( int ) duration.Value;
        }

        [DatabaseCommand( "symetro.sta_pix_update_exclusion_details" )]
        public void SaveExclusionDetails()
        {
            // Validation runs before anything is uploaded or written, so an invalid list causes no
            // side effects.
            ValidationErrors validationErrors = studentExclusions.Validate();

            if ( validationErrors.Count > 0 )
            {
                throw new ValidationException( validationErrors );
            }

            Exception lastException = null;

            // If the upload returns false, nothing is written and the method returns without an
            // exception. The caller cannot tell this apart from success.
            try
            {
                // Before anything is saved, we do upload any files that have been added to the document list.
                bool uploadedSuccessfully = uploadDocuments();

                // Now save the exclusion details and document list, and update the record.
                if ( uploadedSuccessfully )
                {
                    // Only the database write is inside the transaction; uploaded documents stay
                    // uploaded even if the write fails.
                    using ( DatabaseTransaction transaction = new DatabaseTransaction() )
                    {
                        IDbCommand command = createDatabaseCommandFromAttribute();
                        command.CommandType = CommandType.StoredProcedure;

                        addCommandParameter( command, "@student_id", StudentId );
                        // All exclusions and all their documents go in one call as two XML
                        // parameters, not as one call per record.
                        addCommandParameter( command, "@exclusion_data", ExclusionDataInXML( studentExclusions ) );
                        addCommandParameter( command, "@documents_XML", ExclusionDocumentsInXML() );
                        addCommandParameter( command, "@effective_date", DateTime.Today );
                        addCommandParameter( command, "@user_id", Cache.CurrentUser.UserID );

                        try
                        {
                            DataSet data = Cache.CurrentDatabase.RetrieveDataSet( command );
                            // Commit is reached only after the procedure has returned its dataset.
                            transaction.Commit();


                            // refresh student exclusion object
                            studentExclusions = null;
                            // The current exclusion is cleared so that it cannot keep pointing at
                            // an object from the replaced list.
                            StudentExclusion = null;

                            // The saved list is rebuilt from table 1 of the save result, so the
                            // ids assigned by the database are picked up.
                            studentExclusions = new StudentExclusions( data.Tables[ TABLE_EXCLUSION ] );

                            // Get the new exclusion record.
                            int newExclusionId = -1;

                            // Table 3 carries the id of the newly inserted exclusion; the current
                            // exclusion is re-selected only when that id is present.
                            if ( data.Tables[TABLE_NEW_EXCLUSION_ID].Rows != null )
                            {
                                if ( DBNull.Value != data.Tables[TABLE_NEW_EXCLUSION_ID].Rows[0]["NewExclusionId"] )
                                {
                                    newExclusionId = Convert.ToInt32( data.Tables[TABLE_NEW_EXCLUSION_ID].Rows[0]["NewExclusionId"].ToString() );
                                    StudentExclusion = this.studentExclusions[ this.studentExclusions.IndexOf( newExclusionId ) ];
                                }
                            }
                            // clear change flag
                            studentExclusions.ClearChangeFlag();
                        }
                        catch ( Exception e )
                        {
                            // The failure is recorded so that the outer handler rethrows this
                            // database error rather than anything else.
                            lastException = e;
                            throw e;
                        }
                    }
                }
            }

            catch ( Exception ex )
            {
                // A database error recorded inside the transaction takes priority. Otherwise the
                // caught exception is rethrown, including any error raised by the document upload.
                throw lastException != null ? lastException : ex;
            }
        }


        public string ExclusionDataInXML( StudentExclusions exclusions )
        {
            DatabaseXMLParameter parameter = new DatabaseXMLParameter();
            // The exclusions write their rows into the shared parameter; the column names from
            // StudentExclusion then fix the XML layout.
            exclusions.GetSaveXMLContent( true, parameter );
            return ( parameter.XMLContent( StudentExclusion.GetExclusionXMLColumnsNames() ) );
        }

        /// <summary>
        /// Uses the studentExclusions field, not an argument, and collects the documents of every
        /// exclusion into one XML block.
        /// </summary>
        public string ExclusionDocumentsInXML()
        {
            DatabaseXMLParameter parameter = new DatabaseXMLParameter();

            foreach ( StudentExclusion exclusion in studentExclusions )
            {
                exclusion.Documents.GetSaveXMLContent( parameter );
            }
            
            return ( parameter.XMLContent( SYMETRO.Entities.Document.GetXMLColumnNames() ) );
        }

        public void UpdateStudentExclusion( StudentExclusion exclusion )
        {
            // Finds the stored exclusion by ExclusionId and copies the edited values onto it, so
            // the list keeps the same instance.
            StudentExclusion existingExclusion = studentExclusions[ studentExclusions.IndexOf( exclusion.ExclusionId ) ];
            if ( existingExclusion != null )
            {
                existingExclusion.Assign( exclusion );
            }
        }

        [DatabaseCommand( "symetro.sta_pix_get_exclusion_details_LoadDocuments" )]
        public void LoadExclusion( StudentExclusion exclusion )
        {
            // The exclusion becomes current even when it is already fully populated, in which case
            // no query runs and doa/dol are left unchanged.
            this.exclusion = exclusion;
            if ( this.exclusion.LoadLevel != EntityLoadLevelEnum.FullyPopulated )
            {
                // the dataset contains two tables: the exclusion details and the
                // student's date of admission and date of leaving
                IDbCommand command = createDatabaseCommandFromAttribute();
                command.CommandType = CommandType.StoredProcedure;
                addCommandParameter( command, "@student_id", this.exclusion.PersonID );
                addCommandParameter( command, "@exclusion_id", this.exclusion.ExclusionId );
                addCommandParameter( command, "@effective_date", DateTime.Today );
                DataSet data = Cache.CurrentDatabase.RetrieveDataSet( command, false );
                // Exactly two tables are required: the exclusion details and the admission/leaving
                // dates.
                if ( 2 != data.Tables.Count )
                {
                    throw new ApplicationException( "Invalid dataset structure" );
                }
                // The exclusion fills in its remaining details from the dataset before the date
                // table is checked, so a malformed date table throws after the exclusion has
                // already changed.
                this.exclusion.PopulateFurther( data );
                if ( data.Tables[ 1 ].Rows.Count > 1 )
                {
                    throw new ApplicationException( "Invalid dataset structure" );
                }
                // Same date rules as LoadExclusionDetails, but this writes the shared doa/dol
                // fields that CreateExclusion and the DOA/DOL properties also use.
                if ( data.Tables[ 1 ].Rows.Count == 0 )
                {
                    doa = Cache.DBMinDate;
                    dol = Cache.DBMaxDate;
                }
                else
                {
                    if ( DBNull.Value != data.Tables[ 1 ].Rows[ 0 ][ "start_date" ] )
                    {
                        doa = ( DateTime ) data.Tables[ 1 ].Rows[ 0 ][ "start_date" ];
                    }
                    if ( DBNull.Value != data.Tables[ 1 ].Rows[ 0 ][ "end_date" ] )
                    {
                        dol = ( DateTime ) data.Tables[ 1 ].Rows[ 0 ][ "end_date" ];
                    }
                }
                this.exclusion.DOA = DOA;
                this.exclusion.DOL = DOL;
            }
        }

        public Documents CollectExclusionDocuments()
        {
            Documents documents = new Documents();
            // Flattens the documents of every exclusion into one collection for upload.
            foreach ( StudentExclusion exclusion in studentExclusions )
            {
                documents.AddRange( exclusion.Documents );
            }
            return documents;
        }

        private bool uploadDocuments()
        {
            bool success = true;

            // The result of UploadDocuments decides whether SaveExclusionDetails goes on to the
            // database write.
            success = DocumentManagement.UploadDocuments( CollectExclusionDocuments() );

            return success;
        }

        public double CalculateTotalLength( DateTime startDate, DateTime endDate )
        {
            double result = 0;
            foreach ( StudentExclusion exclusion in StudentExclusions )
            {
                // Counts only exclusions that lie wholly inside the range and have an end date.
                // For a range of 1 Sep to 31 Aug, an exclusion from 3 Oct to 5 Oct counts, while
                // one starting 3 Oct with no end date does not.
                if ( ( exclusion.StartDate >= startDate ) &&
                     ( !exclusion.EndDateAttribute.IsNull && exclusion.EndDate <= endDate ) )
                {
                    result += exclusion.ExclusionLength;
                }
            }
            return result;
        }

        public double CalculateTotalLengthInCurrentYear()
        {
            double result = 0;

            foreach ( StudentExclusion exclusion in StudentExclusions )
            {
                // Sums each exclusion's own current-year figure with no date filter, so every
                // exclusion in the list contributes.
                result += exclusion.ExclusionDaysInCurrentYear;
            }

            return result;
        }

        public ValidationErrors Validate()
        {
            return StudentExclusions.Validate();
        }

        public ValidationError CanBeDeleted( StudentExclusion exclusion )
        {
            // A null result means deletion is allowed; otherwise the first failed check is
            // returned as the reason. Without a current academic year, no deletion is allowed.
            if ( CurrAcademicYear == null )
            {
                return new ValidationError( "Current academic year not defined.", "", null );
            }
            // exclusions starting in the current academic year can be deleted
            if ( exclusion.StartDate >= CurrAcademicYear.StartDate )
            {
                return null;
            }
            // check committee hearing results
            bool first_day_valid;
            DateTime valid_end_date;
            // The procedure's duration is scaled by 0.5. For example, a returned 11 gives 5.5
            // days, which is over 5, so a fixed exclusion then needs a committee result.
            double numExclusionDays = 0.5 * CalculateLength( exclusion.StartDate, exclusion.EndDate, exclusion.ExclusionType, exclusion.ExclusionSession, exclusion.ExclusionEndTimeSession, out first_day_valid, out valid_end_date );
            // Permanent exclusions, and fixed ones longer than five days, need a recorded
            // committee hearing result before deletion.
            if ( exclusion.IsPermanent || ( exclusion.IsFixed && numExclusionDays > 5 ) )
            {
                if ( exclusion.CommitteeResult == null )
                {
                    return new ValidationError( "Committee hearing result must be recorded.", "", null );
                }
            }
            // Otherwise, validate presence of appeal result
            if ( exclusion.IsPermanent && exclusion.ExclusionAppeal && exclusion.ExclusionAppealResult == null )
            {
                return new ValidationError( "Appeal result must be recorded.", "", null );
            }
            // Otherwise, validate presence of reinstatment date
            if ( exclusion.IsReinstatedPermanent && exclusion.EndDateAttribute.IsNull )
            {
                return new ValidationError( "Empty reinstatement date.", "", null );
            }
            // all validation passed so delete button can be displayed
            return null;
        }

        private StudentExclusions studentExclusions;
        private IIDEntity studentEntity;
        private PersonSummary personSummary;
        private StudentExclusion exclusion;
        /// <summary>
        /// Table positions in the load and save results. Index 3 is used only by the save result.
        /// </summary>
        private const int TABLE_STUDENT = 0;
        private const int TABLE_EXCLUSION = 1;
        private const int TABLE_DOADOL = 2;
        private const int TABLE_NEW_EXCLUSION_ID = 3;
        /// <summary>
        /// Starts read-only; the constructor decides the real value from the user's permissions.
        /// </summary>
        private bool readOnly = true;
        /// <summary>
        /// The DBMinDate/DBMaxDate defaults mean no admission or leaving limit until a load
        /// supplies real dates.
        /// </summary>
        private DateTime doa = Cache.DBMinDate;
        private DateTime dol = Cache.DBMaxDate;
        private ExclusionEvent currAcademicYear;
    }

    #endregion MaintainExclusionDetails

}
