/*
 * Loads, edits and saves one employee record for the editing process. Load runs a single stored
 * procedure and builds the employee, its summary collections and the two B2BEmployee objects from
 * the tables it returns. It then resets their change flags so that only later edits count as
 * changes. CreateEmployee, Clear and Load each replace the employee and then rebuild telephone
 * matching, because the matcher holds the telephone collections of that particular object. Save
 * checks that there are changes, uploads documents, and then inserts or updates depending on the
 * employee's state.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    [ThirdPartyPublicationAttribute (ThirdPartyPublicationAttribute.enumType.Process)]
    public sealed partial class EditEmployee : AbstractProcess
    {
        /// <summary>
        /// A static constructor runs once per type, so these exception types are added to the
        /// shared RegisteredDatabaseExceptions list only once, however many EditEmployee instances
        /// are created.
        /// </summary>
        static EditEmployee()
        {
            DatabaseException.RegisteredDatabaseExceptions.Add
                (typeof (DatabaseExceptionConcurrenceUpdate));
            DatabaseException.RegisteredDatabaseExceptions.Add
                (typeof (DatabaseExceptionDeleteTrainingCourse));
            DatabaseException.RegisteredDatabaseExceptions.Add
                (typeof (DatabaseExceptionContractUpdate));
            DatabaseException.RegisteredDatabaseExceptions.Add
                (typeof (DatabaseSuspenseUpdateException));
            DatabaseException.RegisteredDatabaseExceptions.Add
                (typeof (DinnerMoney.DatabaseExceptionDeleteEverUsed));
        }

        /// <summary>
        /// Index of the table that Load hands to both B2BEmployee objects as TableEmployee when B2B
        /// is enabled.
        /// </summary>
        private const int TABLES_COUNT = 52;

        private const string THERE_ARE_NO_CHANGES_TO_SAVE =
            "There are no changes to save."  ;

        private const string DOCUMENTS_FAILED_TO_SAVE =
            "Documents failed to save.";

        private const int TEACHER_EMPLOYEE_ROLE = 65544;

        /// <summary>
        /// Indexes of the summary tables in the DataSet returned by Load's stored procedure. They
        /// must match the order in which the procedure returns its result sets.
        /// </summary>
        private const int TABLE_LESSON_OBSERVATION_SUMMARY = 47;
        private const int TABLE_OBJECTIVE_SUMMARY = 48;
        private const int TABLE_CPD_SUMMARY = 49;
        private const int TABLE_REVIEW_SUMMARY = 50;

        /// <summary>
        /// Replaced each time the employee object changes, because it is registered against that
        /// object's telephone collections.
        /// </summary>
        MaintainOtherTelephones matchingTelephonesProcess;

        private bool previousNameChange = false;
        /// <summary>
        /// Set during Load only for an existing person (personID &gt; 0), by
        /// setFlagIsOriginContractsActive.
        /// </summary>
        private bool isOriginContractsActive = false;
        private bool isContractsActive = false;
        private bool isAbsencesActive = false;
        private bool isQualificationsActive = false;

        private SYMETRO.Entities.Employee employee;

        /// <summary>
        /// Static, so these values are shared by every instance of the process.
        /// </summary>
        private static bool initialised;
        private static bool canCreateEmployee;
        private static bool canEditEmployee;

        /// <summary>
        /// Each summary collection starts empty, and loadSPMData replaces it on every load of an
        /// existing person.
        /// </summary>
        private SYMETRO.Entities.LessonObservationSummarys lessonObservationSummarys =
            new LessonObservationSummarys();
        private SYMETRO.Entities.StaffObjectiveSummarys staffObjectiveSummarys =
            new StaffObjectiveSummarys();
        private SYMETRO.Entities.StaffReviewSummarys staffReviewSummarys =
            new StaffReviewSummarys();
        private SYMETRO.Entities.CPDSummarys cpdSummarys = new CPDSummarys();

        /// <summary>
        /// The false and true constructor arguments separate the outgoing B2B record from the
        /// incoming one. Both are rebuilt by CreateEmployee, Clear and, when B2B is enabled, Load.
        /// </summary>
        private SYMETRO.Entities.B2BEmployee b2bOutEmployee =
            new B2BEmployee(false);
        private SYMETRO.Entities.B2BEmployee b2bInEmployee =
            new B2BEmployee(true);

        /// <summary>
        /// Populates the caches that the later steps read, such as LookupCache.Roles and
        /// P7B2BEmployeeCache.EnableB2B. The telephone matcher created here has no collections
        /// registered until initiateTelephoneMatching runs.
        /// </summary>
        public EditEmployee()
        {
            GroupCache.Populate();
            LookupCache.Populate();
            PersonCache.Populate();
            EmployeeCache.Populate();
            SPCache.Populate();
            UDFCache.Populate();
            DocManagementCache.Populate();
            matchingTelephonesProcess = new MaintainOtherTelephones(this);
            ServiceTermCache.Populate();
            P7B2BEmployeeCache.Populate();
            DinnerMoney.Cache.Populate();
        }

        public MaintainOtherTelephones MatchingTelephonesProcess
        {
            get { return matchingTelephonesProcess; }
        }

        /// <summary>
        /// Requires a non-null employee with a non-null NextOfKin. It registers both the employee's
        /// own telephones and the next of kin's telephones with a fresh matcher.
        /// </summary>
        private void initiateTelephoneMatching()
        {
            matchingTelephonesProcess = new MaintainOtherTelephones(this);
            matchingTelephonesProcess.RegisterTelephoneCollection(employee.Telephones);
            matchingTelephonesProcess.RegisterTelephoneCollection(employee.NextOfKin.Telephones);
        }

        public bool IsContractsActive
        {
            get
            {
                return (isContractsActive);
            }
            set
            {
                isContractsActive = value;
            }
        } // IsContractsActive
        
        public bool IsAbsencesActive
        {
            get
            {
                return (isAbsencesActive);
            }
            set
            {
                isAbsencesActive = value;
            }
        } // IsAbsencesActive
        
        public bool IsQualificationsActive
        {
            get
            {
                return (isQualificationsActive);
            }
            set
            {
                isQualificationsActive = value;
            }
        } // isQualificationsActive

        public bool PreviousNameChange
        {
            get { return previousNameChange; }
            set { previousNameChange = value; }
        }// PreviousNameChange

        public SYMETRO.Entities.Employee Employee
        {
            get
            {
                return (employee);
            }
        }
        public B2BEmployee B2BOutEmployee
        {
            get
            {
                return (b2bOutEmployee);
            }
        }
        public B2BEmployee B2BInEmployee
        {
            get
            {
                return (b2bInEmployee);
            }
        }

        public SYMETRO.Entities.LessonObservationSummarys LessonObservationSummarys
        {
            get
            {
                return lessonObservationSummarys;
            }
            set
            {
                lessonObservationSummarys = value;
            }
        }

        public SYMETRO.Entities.StaffObjectiveSummarys StaffObjectiveSummarys
        {
            get
            {
                return staffObjectiveSummarys;
            }
            set
            {
                staffObjectiveSummarys = value;
            }
        }

        public SYMETRO.Entities.StaffReviewSummarys StaffReviewSummarys
        {
            get
            {
                return staffReviewSummarys;
            }
            set
            {
                staffReviewSummarys = value;
            }
        }

        public SYMETRO.Entities.CPDSummarys CPDSummarys
        {
            get
            {
                return cpdSummarys;
            }
            set
            {
                cpdSummarys = value;
            }
        }

        /// <summary>
        /// Takes the supplied employee as it is, with no role bit added. This differs from the
        /// Person overload below.
        /// </summary>
        public void CreateEmployee(SYMETRO.Entities.Employee anEmployee)
        {
            employee = anEmployee;
            b2bOutEmployee = new B2BEmployee(false);
            b2bOutEmployee.IsExportSuspense = true;
            b2bInEmployee = new B2BEmployee(true);
            b2bInEmployee.IsExportSuspense = true;
            initiateTelephoneMatching();
        }

        /// <summary>
        /// Copies the person's data into a new Employee and ORs in the employee role bit. The OR
        /// leaves every other role bit as it was and changes nothing if the bit is already set.
        /// </summary>
        public void CreateEmployee(SYMETRO.Entities.Person person)
        {
            employee = new SYMETRO.Entities.Employee();
            employee.Assign(person);
            b2bOutEmployee = new B2BEmployee(false);
            b2bOutEmployee.IsExportSuspense = true;
            b2bInEmployee = new B2BEmployee(true);
            b2bInEmployee.IsExportSuspense = true;
            initiateTelephoneMatching();
            employee.RoleAttribute.Value |=
                SYMETRO.Entities.LookupCache.Roles[Role.EmployeeCode].RoleBit;
        }

        /// <summary>
        /// Clearing the change flag means an empty employee does not count as changed.
        /// SaveValidationCheck would therefore report that there is nothing to save.
        /// </summary>
        public void Clear()
        {
            employee = new SYMETRO.Entities.Employee();
            employee.ClearChangeFlag();
            b2bOutEmployee = new B2BEmployee(false);
            b2bOutEmployee.IsExportSuspense = true;
            b2bInEmployee = new B2BEmployee(true);
            b2bInEmployee.IsExportSuspense = true;
            initiateTelephoneMatching();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand ("symetro.sta_pix_get_employee_data")]
        public void Load(int personID, DateTime effectiveDate)
        {
            // A personID of zero or less gives a blank employee, but the procedure is still called
            // so that B2B data can be read.
            IDbCommand cmd;
            DataSet ds;

            cmd = createDatabaseCommandFromAttribute();

            cmd.CommandType = CommandType.StoredProcedure;
            addCommandParameter(cmd, "@person_id", personID);
            addCommandParameter(cmd, "@effective_date", effectiveDate);

            // The @enable_b2b parameter is added only when B2B is enabled. Otherwise the procedure
            // receives no value for it.
            if (SYMETRO.Entities.P7B2BEmployeeCache.EnableB2B)
            {
                addCommandParameter(cmd, "@enable_b2b", SYMETRO.Entities.P7B2BEmployeeCache.EnableB2B);
            }
            addCommandParameter(cmd, "@users_person_id",
                                Cache.CurrentUser.PersonID);

            ds = Cache.CurrentDatabase.RetrieveDataSet(cmd);

            employee = new SYMETRO.Entities.Employee();

            if (personID > 0)
            {
                // The child collections below take the process's ReadOnly value so that a
                // read-only process also locks the lists inside the employee.
                employee.Populate(ds.Tables);
                loadSPMData(ds);

                employee.PreviousNamesNew.ReadOnly = ReadOnly;
                employee.EMails.ReadOnly = ReadOnly;
                employee.Telephones.ReadOnly = ReadOnly;
                employee.Cars.ReadOnly = ReadOnly;
                employee.Impairments.ReadOnly = ReadOnly;
                employee.Qualifications.ReadOnly = ReadOnly;
                employee.Trainings.ReadOnly = ReadOnly;
                employee.Checks.ReadOnly = ReadOnly;
                employee.Absences.ReadOnly = ReadOnly;
                employee.Contracts.ReadOnly = ReadOnly;
                employee.ServiceAgreements.ReadOnly = ReadOnly;
                employee.EmployeeLanguages.ReadOnly = ReadOnly;
                employee.StaffContacts.ReadOnly = ReadOnly;

                setFlagIsOriginContractsActive();
            }

            // The change flag is cleared after Populate, so loaded values do not count as edits.
            employee.ClearChangeFlag();

            // The value is the employee's RoleAttribute masked with the ExEmployeeCode role bit.
            // It is non-zero only when the loaded person already carries that bit.
            int isTeacher = employee.RoleAttribute.Value &
                SYMETRO.Entities.LookupCache.Roles[Role.ExEmployeeCode].RoleBit;

            // The employee role bit is always ORred in, for both new and existing people.
            employee.RoleAttribute.Value |=
                SYMETRO.Entities.LookupCache.Roles[Role.EmployeeCode].RoleBit;

            // When the ExEmployeeCode bit was present, the role attribute's change flag is cleared
            // after the OR above. Otherwise the flag is left as the OR leaves it.
            if (isTeacher > 0)
            {
                employee.RoleAttribute.ClearChangeFlag();
            }

            // Rebuilt here because the employee was replaced above, and the old matcher refers to
            // the previous object's collections.
            initiateTelephoneMatching();

            if (SYMETRO.Entities.P7B2BEmployeeCache.EnableB2B)
            {
                // The outgoing record is populated even when personID is zero or less. The
                // incoming record below is populated only for an existing person.
                b2bOutEmployee = new B2BEmployee(false);
                b2bOutEmployee.IsExportSuspense = true;
                b2bOutEmployee.TableEmployee = TABLES_COUNT;
                b2bOutEmployee.Populate(ds.Tables);
                b2bOutEmployee.ClearChangeFlag();


                b2bInEmployee = new B2BEmployee(true);
                b2bInEmployee.IsExportSuspense = true;
                b2bInEmployee.TableEmployee = TABLES_COUNT;
                if (personID > 0)
                {
                    b2bInEmployee.Populate(ds.Tables);
                }
                b2bInEmployee.ClearChangeFlag();
            }
        }

        /// <summary>
        /// Each summary is filled from its table only when the user may view it, and is otherwise
        /// replaced with an empty collection. This stops data from a previous load from remaining
        /// visible. The first three checks also accept employee.IsSPAdmin, while the review check
        /// accepts the SPViewAllReview process permission instead.
        /// </summary>
        private void loadSPMData(DataSet dataSet)
        {
            if (canViewByPermissionAndDomain("SPViewOwnLessonObservation",
                    "SPViewLessonObservation",
                    "SPViewLeaversLessonObservation",
                    InformationDomainEnum.EmployeeLessonObservationSummary)
                || employee.IsSPAdmin)
            {
                lessonObservationSummarys =
                    new LessonObservationSummarys(dataSet.Tables
                                                [TABLE_LESSON_OBSERVATION_SUMMARY]);
            }
            else
            {
                lessonObservationSummarys = new LessonObservationSummarys();
            }

            if (canViewByPermissionAndDomain("SPViewOwnStaffObjective",
                    "SPViewStaffObjective",
                    "SPViewLeaversStaffObjective",
                    InformationDomainEnum.EmployeeStaffObjectiveSummary)
                || employee.IsSPAdmin)
            {
                staffObjectiveSummarys =
                    new StaffObjectiveSummarys(dataSet.Tables[TABLE_OBJECTIVE_SUMMARY]);
            }
            else
            {
                staffObjectiveSummarys = new StaffObjectiveSummarys();
            }

            if (canViewByPermissionAndDomain(
                 "SPViewOwnCPDRecord", "SPViewCPDRecord", "SPViewLeaversCPDRecord",
                InformationDomainEnum.EmployeeCPDRecordSummary)
                || employee.IsSPAdmin)
            {
                cpdSummarys = new CPDSummarys(dataSet.Tables[TABLE_CPD_SUMMARY]);
            }
            else
            {
                cpdSummarys = new CPDSummarys();
            }

            if (canViewByPermissionAndDomain("SPViewOwnStaffReview",
                    "SPViewStaffReview", "SPViewLeaversStaffReview",
                    InformationDomainEnum.EmployeeReviewDetail)
                || Cache.ProcessPermissions.Contains("SPViewAllReview"))
            {
                staffReviewSummarys =
                    new StaffReviewSummarys(dataSet.Tables[TABLE_REVIEW_SUMMARY]);
            }
            else
            {
                staffReviewSummarys = new StaffReviewSummarys();
            }
        }

        public void Delete()
        {
        }
        /// <summary>
        /// To display specific message if there are no changes to save
        /// </summary>
        public bool SaveValidationCheck()
        {
            bool isSuccess = false;
            isSuccess = employee.Valid();

            if (!ReadOnly && employee.Valid()
                && !(((SYMETRO.Entities.Person) Employee).Changed()))
            {
                employee.ValidationErrors.Add(new ValidationError(THERE_ARE_NO_CHANGES_TO_SAVE, "", null));
                return false;
            }
            return isSuccess;
        }

        public bool Save(DateTime effectiveDate)
        {
            return Save(effectiveDate, true);
        }
        /// <summary>
        /// When furtherValidationCheck is false, validation and the no-changes check are skipped
        /// and isSuccess starts as true.
        /// </summary>
        public bool Save(DateTime effectiveDate, bool furtherValidationCheck)
        {
            bool isSuccess = furtherValidationCheck ? SaveValidationCheck() : true;

            // A read-only process never uploads or writes. It just returns the validation result.
            if (!ReadOnly)
            {
                if (isSuccess)
                {
                    // Documents and the medical note are uploaded before the database write. If
                    // either upload fails, the same error is added and the method returns false
                    // without inserting or updating.
                    if(!uploadDocumentsToServer())
                    {
                        employee.ValidationErrors.Add(new ValidationError(DOCUMENTS_FAILED_TO_SAVE, "", null));
                        return false;
                    }

                    if (!uploadMedicalNote ())
                    {
                        employee.ValidationErrors.Add (new ValidationError (
                            DOCUMENTS_FAILED_TO_SAVE, "", null));
                        return false;
                    }

                    // An employee in the Adding state is inserted, and any other state is updated.
                    // Both use the given effective date.
                    if (EmployeeState.Adding == Employee.State)
                    {
                        isSuccess = insert(effectiveDate);
                    }
                    else
                    {
                        isSuccess = update(effectiveDate);
                    }
                }
            }
            return isSuccess;
        }
    }
}
