/*
 * Base edit process for a student record. It loads shared caches, holds the student and a second
 * learning-platform copy, coordinates telephone matching, and saves through a command run inside a
 * database transaction. Derived processes supply loading, undo and the save command, which Load
 * and Save wrap. Save uploads medical and additional documents before writing and turns the listed
 * database exceptions into status messages. Protected helpers turn collections, memberships and
 * school histories into XML parameters, and the remaining methods keep attendance histories and
 * nurture units on the same New, Modified and Destroyed lifecycle used in the other parts of the
 * class.
 */
using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Summary description for EditStudent.
	/// </summary>
	public abstract partial class EditStudentBase:AbstractProcess, IMedicalDocumentsProcess		
	{
		#region construction
		static EditStudentBase()
		{
			// Runs once, before the first instance is created, adding each exception type to
			// DatabaseException's shared registry; most of them are the types doSave catches.
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof (DatabaseExceptionMultipleDolUpdate));
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof (DatabaseExceptionUniqueCodeViolated));
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof (DatabaseExceptionInvalidUPNFormat));
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof (DatabaseExceptionChangeNameFailed));
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof (DatabaseExceptionDuplicateUPN));
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof (DatabaseExceptionInvalidData));
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof (DatabaseExceptionPreviousName));
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof (DinnerMoney.DatabaseExceptionDeleteEverUsed));
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof (DatabaseExceptionDuplicateUniqueLearnerNumber));
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof (DatabaseExceptionInvalidUniqueLearnerNumber));
            DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DinnerMoney.DataBaseExceptionArithmeticOverflow));
			
		}
		#endregion construction

		#region instance variables
		public bool canthirdpartycalled = true;
		/// <summary>
		/// Both history flags start true and are set true again after each successful save.
		/// </summary>
		protected bool historyAvaliable = true;
		protected bool historyOfNamesAvailable = true;
		protected DateTime currentDate;
		protected Student student;
		protected Student tempPXStudent; //temp student for learning platform, populate all fields and get changes
		protected MaintainOtherTelephones matchingTelephonesProcess;
		/// <summary>
		/// True only for the duration of Save's call to doSave.
		/// </summary>
		protected bool ignoreWarn;
		/// <summary>
		/// Backing field for EffectiveDate, today at construction; setEffectiveDates derives
		/// endOfAcadYear from it as an academic-year end at 23:59.
		/// </summary>
		private DateTime effectiveDate = DateTime.Today;
		private DateTime endOfAcadYear = DateTime.Today.AddYears(1).AddHours(23).AddMinutes(59);
		
		#endregion

		#region construction
		public EditStudentBase()
		{
			// ensure that the standard lookups are available
			PersonCache.Populate();
			GroupCache.Populate();
			LookupCache.Populate();
			ContactCache.Populate();
			UDFCache.Populate();
			StudentCache.Populate();
			SchoolCache.Populate();
			DocManagementCache.Populate();
			AgencyCache.Populate();
			DinnerMoney.Cache.Populate();
			NurseryCareProvisionCache.Populate();
			// The all-day attendance mode is added only after GroupCache has been populated, and
			// setEffectiveDates needs StudentCache's academic years, so both calls must come after
			// the cache loads. No student exists yet, so the effective date is not pushed
			// anywhere.
			AddAllDayAttMode();
			// A telephone matching process is created here and replaced on each successful Load.
			matchingTelephonesProcess = new MaintainOtherTelephones(this);
			setEffectiveDates();
		}
		#endregion

		#region properties
		public MaintainOtherTelephones MatchingTelephonesProcess
		{
			get
			{
				return matchingTelephonesProcess;
			}
		}
		
		public int PersonID 
		{
			get 
			{
				// Reports 0 when no student is loaded.
				if (student == null) return 0;
				return student.PersonID;
			}
		}
		
		public Student Student
		{
			get 
			{
				return student;
			}
			set 
			{
				student = value;
			}
		}


        public Student TempPXStudent
        {
            get 
			{
                return tempPXStudent;
			}
            set 
			{
                tempPXStudent = value;
			}
        }
		
		public bool HistoryAvaliable
		{
			get 
			{
				return historyAvaliable;
			}
		}
		public bool HistoryOfNamesAvailable
		{
			get 
			{
				return historyOfNamesAvailable;
			}
		}
		#endregion

		#region public methods
		public StudentEditResult Load(IIDEntity des, DateTime date)
		{
			// Telephone matching is rebuilt only when the derived load succeeds; a failed load
			// leaves the previous matcher in place.
			StudentEditResult res = doLoad(des, date);
			if (res == StudentEditResult.Success)
			{
				this.initaiteTelephoneMatching();
			}
			return res;
		}


		protected void initaiteTelephoneMatching()
		{
			// The new matcher registers the student's own phones, then one extra collection
			// holding the main telephone of each contact that has one; with no contacts, that
			// second collection is not registered.
			matchingTelephonesProcess = new MaintainOtherTelephones(this);
			matchingTelephonesProcess.RegisterTelephoneCollection(student.Communication.Phones);
			// Manage MIS Telephone number moved to both parents/carers and Others.
			// we have to include the parents/carers tel. in the matching too
			if (student.FamilyDetails.StudentContacts.Value.Count>0)
			{
				TelephoneCollection phones = new TelephoneCollection(InformationDomainEnum.StudentPersonal);
				for (int i=0; i<student.FamilyDetails.StudentContacts.Value.Count;++i)
				{
					StudentContact contact = student.FamilyDetails.StudentContacts.Value[i] as StudentContact;
					if (contact.ContactPerson.MainTelephone != null)
					{
						phones.Add(contact.ContactPerson.MainTelephone);
					}
				}
				matchingTelephonesProcess.RegisterTelephoneCollection(phones);
			}
		}

		public StudentEditResult Save()
		{
			// ignoreWarn is true only while doSave runs and is cleared when it returns.
			ignoreWarn = true;
			StudentEditResult res = doSave();
			ignoreWarn = false;
			return res;
		}

		protected virtual StudentEditResult doSave()
		{
			StudentEditResult res = StudentEditResult.Failure;
			// Nothing is attempted unless a student is loaded and passes validation; otherwise the
			// result stays Failure.
			if (student != null && student.Valid())
			{
				// Documents are uploaded before the database write; if any upload fails, a
				// validation error is added and the record is not written.
				if (!uploadDocuments())
				{
					Student.ValidationErrors.Add(new ValidationError("Documents failed to save.","",null));
				}
				else
				{
					// Each listed database exception, including the Admissions duplicate UPN type,
					// is shown as a trivial status message and leaves the result at Failure; any
					// other exception propagates to the caller.
					try
					{
						IDbCommand t_cmd = getSaveCommand();
						populateSaveParameters(t_cmd);
						using (DatabaseTransaction t_trans = new DatabaseTransaction())
						{
							// The transaction is committed only when execution succeeds and is
							// otherwise disposed without Commit. After the commit, the @PersonID
							// parameter's returned value is stored as the student's PersonID.
							if (Cache.CurrentDatabase.ExecuteNoResult(t_cmd, true))
							{
								res = StudentEditResult.Success;
								t_trans.Commit();
								// extract the person ID
								IDataParameter t_param = (IDataParameter)t_cmd.Parameters["@PersonID"];
								student.PersonIDAttribute.Value = (int)t_param.Value;
							}
						}
					}
					catch (DatabaseExceptionMultipleDolUpdate e)
					{
						Cache.StatusMessage(e.Message,UserMessageEventEnum.Trivial);
					}
					catch (DatabaseExceptionUniqueCodeViolated e)
					{
						Cache.StatusMessage(e.Message,UserMessageEventEnum.Trivial);
					}
					catch (DatabaseExceptionInvalidUPNFormat e)
					{
						Cache.StatusMessage(e.Message,UserMessageEventEnum.Trivial);
					}
					catch (DatabaseExceptionChangeNameFailed e)
					{
						Cache.StatusMessage(e.Message,UserMessageEventEnum.Trivial);
					}
					catch (DatabaseExceptionDuplicateUPN e)
					{
						Cache.StatusMessage(e.Message,UserMessageEventEnum.Trivial);
					}
                    catch (SYMETRO.Entities.Admissions.DatabaseExceptionDuplicateUPN e)
                    {
                        Cache.StatusMessage(e.Message,UserMessageEventEnum.Trivial);
                    }
					catch (DatabaseExceptionPreviousName e)
					{
						Cache.StatusMessage(e.Message,UserMessageEventEnum.Trivial);
					}
					catch (DinnerMoney.DatabaseExceptionDeleteEverUsed e)
					{
						Cache.StatusMessage(e.Message,UserMessageEventEnum.Trivial);
					}
					catch (DatabaseExceptionDuplicateUniqueLearnerNumber e)
					{
						Cache.StatusMessage(e.Message,UserMessageEventEnum.Trivial);
					}
					catch (DatabaseExceptionInvalidUniqueLearnerNumber e)
					{
						Cache.StatusMessage(e.Message,UserMessageEventEnum.Trivial);
					}
                    catch (DinnerMoney.DataBaseExceptionArithmeticOverflow e)
                    {
                        Cache.StatusMessage(e.Message,UserMessageEventEnum.Trivial);
                    }
					
					// Change flags are cleared only after a successful save, so a failed save
					// keeps the edits pending.
					if (res == StudentEditResult.Success)
					{
						student.ClearChangeFlags();
						historyAvaliable = true;
						historyOfNamesAvailable = true;
					}
				}
			}

			return res;
		}

		/// <summary>
		/// The parameterless Load goes straight to doLoad and, unlike Load(des, date), does not
		/// rebuild telephone matching.
		/// </summary>
		public  StudentEditResult Load()
		{
			return doLoad();
		}

		public StudentEditResult Undo()
		{
			return doUndo();
		}
		#endregion

		#region  Learning platform related
		/// <summary>
		/// This procedure takes xmlstring as parameter and indentifies
		///  matching lerners from the client database.
		/// </summary>
		/// <param name="xmlLearners">A xml string containing all the learners to be identified.
		/// This xml string should be generated by AbstractStudentCollection method GetFormattedXML()</param>
		/// <returns>a dataset containing all the learners</returns>
		[DatabaseCommandAttribute("symetro.px_pix_Identify_Learners")]
		public DataSet IdentifyLearners(string xmlLearners)
		{
			// The learners XML is passed as a single parameter, and the procedure's result sets
			// come back as a DataSet.
			IDbCommand t_cmd = createDatabaseCommandFromAttribute();
			t_cmd.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(t_cmd, "@xmlLearners",xmlLearners);
			return Cache.CurrentDatabase.RetrieveDataSet(t_cmd);
		}

		/// <summary>
		/// This procedure takes student id and loads the student information
		/// </summary>
		/// <param name="studentPersonId">student person identifier of the learner</param>
		[DatabaseCommandAttribute("symetro.px_pix_Student_Load")]
		public void LoadPXStudent(int studentPersonId)
		{
			IDbCommand t_cmd = createDatabaseCommandFromAttribute();
			t_cmd.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(t_cmd, "@student_person_id",studentPersonId);
			DataSet t_ds = Cache.CurrentDatabase.RetrieveDataSet(t_cmd);

			// Both the edited student and the temporary copy are replaced by new learning-platform
			// students and filled from the same tables; if no rows come back, both stay empty.
			student = new PXStudent();
			tempPXStudent = new PXStudent();

			if (t_ds.Tables.Count > 0 && t_ds.Tables[0].Rows.Count > 0)
			{
				student.Populate(t_ds.Tables);
				tempPXStudent.Populate(t_ds.Tables);
			}
		}


		/// <summary>
		/// This procedure saves the learning platform student information.
		/// </summary>
		/// <returns>true if the database save is successfull otherwise returns false</returns>
		[DatabaseCommandAttribute("symetro.px_pix_Student_Save")]
		public bool SavePXStudent()
		{
			try
			{
				IDbCommand t_cmd = createDatabaseCommandFromAttribute();
				t_cmd.CommandType = CommandType.StoredProcedure;
				// The usual save parameters are added first, then @PersonID as input-output and
				// the current user's ID.
				populateSaveParameters(t_cmd);
				DatabaseCommandCreator.addCommandParameter(t_cmd,"@PersonID",student.PersonID, ParameterDirection.InputOutput);
				DatabaseCommandCreator.addCommandParameter(t_cmd,"@user_id",Cache.CurrentUser.UserID);
				using (DatabaseTransaction t_trans = new DatabaseTransaction())
				{
					try
					{
						// A false result from execution rolls back and returns false, and an
						// exception is rolled back and rethrown; otherwise the commit runs and the
						// returned person ID is stored on the student.
						if (Cache.CurrentDatabase.ExecuteNoResult(t_cmd, true))
						{
							t_trans.Commit();
							// extract the person ID
							IDataParameter t_param = (IDataParameter)t_cmd.Parameters["@PersonID"];
							student.PersonIDAttribute.Value = (int)t_param.Value;
						}
						else
						{
							t_trans.RollBack();
							return false;
						}
					}
					catch( Exception e )
					{
						t_trans.RollBack();
						throw e;
					}
				}	
			}
			catch( Exception e ) 
			{
				throw e;
			}
			return true;
		}

		/// <summary>
		/// This procedure saves the photo of the learning platform student.
		/// </summary>
		/// <returns>true if the database save is successfull otherwise returns false</returns>
		[DatabaseCommandAttribute("symetro.px_pix_StudentPhoto_Save")]
		public bool SavePXStudentPhoto(Guid studentRefId,object studentPhoto)
		{
			try
			{
				IDbCommand t_cmd = createDatabaseCommandFromAttribute();
				t_cmd.CommandType = CommandType.StoredProcedure;
				// Saving the photo uses only the reference GUID and the photo object, with the
				// same commit, rollback and rethrow handling as SavePXStudent.
				DatabaseCommandCreator.addCommandParameter(t_cmd, "@student_ref_id",studentRefId);
				DatabaseCommandCreator.addCommandParameter(t_cmd, "@student_photo",studentPhoto);
				using (DatabaseTransaction t_trans = new DatabaseTransaction())
				{
					try
					{
						if (Cache.CurrentDatabase.ExecuteNoResult(t_cmd, true))
						{
							t_trans.Commit();
						}
						else
						{
							t_trans.RollBack();
							return false;
						}
					}
					catch( Exception e )
					{
						t_trans.RollBack();
						throw e;
					}
				}	
			}
			catch(Exception e) 
			{
				throw e;
			}
			return true;
		}
		#endregion

		#region protected methods
		protected abstract StudentEditResult doLoad(IIDEntity des, DateTime date);

		protected abstract IDbCommand getSaveCommand();

		protected abstract StudentEditResult doLoad();

		protected abstract StudentEditResult doUndo();

		/// <summary>
		/// Builds one XML row per entity holding only its code, and getIdXML does the same with
		/// IDs; every item must be an IIDCodeDescriptionEntity or the foreach cast throws.
		/// </summary>
		protected static DatabaseXMLParameter getCodeXML(AbstractCollection collection)
		{
			DatabaseXMLParameter t_param = new DatabaseXMLParameter();
			foreach(IIDCodeDescriptionEntity t_entity in collection)
			{
				t_param.AppendData(new object[] {t_entity.Code});
			}
			return t_param;
		}

		protected static DatabaseXMLParameter getIdXML(AbstractCollection collection)
		{
			DatabaseXMLParameter t_param = new DatabaseXMLParameter();
			foreach(IIDCodeDescriptionEntity t_entity in collection)
			{
				t_param.AppendData(new object[] {t_entity.ID});
			}
			return t_param;
		}

		protected DatabaseXMLParameter getInCareDetailsXML(StudentMembershipCollection memberships)
		{
			DatabaseXMLParameter t_param = new DatabaseXMLParameter();
			foreach(StudentMembership t_member in memberships)
			{
				// Dates earlier than the database minimum are marked null on the membership
				// itself, so this call changes the memberships passed in.
				if (t_member.EndDateAttribute.Value < Cache.DBMinDate)
				{
					t_member.EndDateAttribute.IsNull = true;
				}
				if (t_member.StartDateAttribute.Value < Cache.DBMinDate)
				{
					t_member.StartDateAttribute.IsNull = true;
				}
				// Each membership becomes a row of group ID, group type ID, start, end, group
				// description, group code and member person ID.
				t_param.AppendData(new object[] 
				{
					t_member.BaseGroupIDAttribute, t_member.BaseGroupTypeIDAttribute, 
					t_member.StartDateAttribute, t_member.EndDateAttribute,
					t_member.MemBaseGroup.Description,t_member.MemBaseGroup.GroupCode,
					t_member.Member.PersonIDAttribute
				});
			}
			return t_param;
		}

		protected DatabaseXMLParameter getSchoolHistoryXML(StudentSchoolHistorys histories)
		{
			DatabaseXMLParameter t_param = new DatabaseXMLParameter();
			foreach(StudentSchoolHistory t_history in histories.Value)
			{
				// When the current entry is associated with this school, we have to update the associated details
				// as the Student office enters the information into the 'Personal Details' page.
				if (StudentSchoolHistory.IsCurrentForThisSchool(t_history))
				{
					// For the current history at this school, each visible student field
					// overwrites the history's copy, and a null student value makes the history
					// value null. Grounds for removal, AP provider reason and the destination
					// expected start date are copied whether visible or not.
					if (Student.AdmissionNumberAttribute.Visible)
					{
						t_history.AdmissionNumber = Student.AdmissionNumber;
					}
					if (student.DateOfAdmissionAttribute.Visible)
					{
						if (student.DateOfAdmissionAttribute.IsNull)
						{
							t_history.DOAAttribute.IsNull = true;
						}
						else
						{
							t_history.DOA = student.DateOfAdmission;
						}
					}
					if (student.DateOfLeavingAttribute.Visible)
					{
						if (student.DateOfLeavingAttribute.IsNull)
						{
							t_history.DOLAttribute.IsNull = true;
						}
						else
						{
							t_history.DOL = Student.DateOfLeavingAttribute.Value;
						}
					}
					t_history.StudentGroundsForRemoval= Student.GroundsForRemovalAttribute.Value as StudentGroundsForRemoval;
					if (Student.DestinationAttribute.Visible)
					{
						t_history.Destination = Student.DestinationAttribute.Value as StudentDestination;
					}
					if (student.DestinationTextAttribute.Visible)
					{
						t_history.DestinationText=student.DestinationTextAttribute.Value;
					}
					if (Student.DRAVITECEnrolmentStatusAttribute.Visible)
					{
						t_history.RollMode=Student.DRAVITECEnrolmentStatus;
					}
					if (Student.StudentTakingGapYearAttribute.Visible)
					{
						t_history.StudentTakingGapYear=Student.StudentTakingGapYearAttribute.Value;
					}
					// Leaving reason is always cleared on the current history here.
					t_history.LeavingReasonAttribute.Value = null;
					if (student.DestinationExpectedStartDateAttribute.IsNull)
					{
						t_history.DestExpctStartDateAttribute.IsNull = true;
					}
					else
					{
						t_history.DestExptStartDate = student.DestinationExpectedStartDateAttribute.Value;
					}
					t_history.APProviderReason = Student.ReasonForAPProviderAttribute.Value as APProviderReason;
				}
				// School status S also clears the leaving reason. After this, every history,
				// current or not, becomes one row of 18 values with its status written as an
				// integer.
				if (t_history.School.Status == "S") 
				{
					t_history.LeavingReasonAttribute.Value = null;
				}

				// For some reason destination institution and status don't get propogated from the student
				// school history's Destination property (could this be a duplicate variable?) - add them here.
				t_param.AppendData(new object[] 
				{
					t_history.HistoryIDAttribute, 
					t_history.School?.IDAttribute,
					t_history.PersonIDAttribute, 
					t_history.DOAAttribute,
					t_history.DOLAttribute, 
					t_history.AdmissionNumberAttribute,
					t_history.DestinationAttribute,
					t_history.DestinationTextAttribute,
					t_history.LeavingReasonAttribute,
					t_history.RollModeAttribute,
					t_history.StudentTakingGapYearAttribute,
					t_history.DestinationInstitution.IDAttribute,
					(int)t_history.Status,
					t_history.DestExpctStartDateAttribute,
					t_history.CML_file_sent,
					t_history.CMJ_file_sent,
					t_history.GroundForRemovalAttribute,
                    t_history.APAdmissionReasonAttribute
				});
			}
			return t_param;
		}

		/// <summary>
		/// Document Related Methods
		/// </summary>
		public string MedicalConditionDocumentsInXML()
		{
			// The documents of all conditions go into one parameter, serialized with the document
			// column names; MedicalEventDocumentsInXML does the same for events.
			DatabaseXMLParameter t_param = new DatabaseXMLParameter(); 
			foreach (StudentMedicalCondition t_condition in Student.MedicalConditions.Value)
			{
				t_condition.Documents.GetSaveXMLContent(t_param);
			}
			return t_param.XMLContent(Document.GetXMLColumnNames());
		}
		public string MedicalEventDocumentsInXML()
		{
			DatabaseXMLParameter t_param = new DatabaseXMLParameter();
			foreach (StudentMedicalEvent t_event in Student.MedicalEvents.Value)
			{
				t_event.Documents.GetSaveXMLContent(t_param);
			}
			return t_param.XMLContent(Document.GetXMLColumnNames());
		}
		#endregion

		#region Document Management processess
		/// <summary>
		///  This method finds and uploads the documents to the document management.
		///  Then update the documen attribute properties document id and document system path.
		/// </summary>
		private bool uploadDocuments()
		{
			bool t_uploadSuccess = true;
			string uploadFailedMessage = Cache.UserInterfaceLabel("Could not upload documents, save failed"); 
			
			// &= runs every upload even after one fails, so each collection is attempted, and the
			// result is true only if all succeed. Additional-information documents are uploaded
			// only when there are any, and a failure shows one status message.
			t_uploadSuccess &= DocumentManagement.UploadDocuments(student.MedicalNotes.Documents);
			foreach (StudentMedicalCondition t_condition in Student.MedicalConditions.Value)
			{
				t_uploadSuccess &= DocumentManagement.UploadDocuments(t_condition.Documents);
			}
			foreach (StudentMedicalEvent t_event in Student.MedicalEvents.Value)
			{
				t_uploadSuccess &= DocumentManagement.UploadDocuments(t_event.Documents);
			}

			Documents t_student_docs = student.AdditionalInformation.GetDocuments();
			if (t_student_docs.Count > 0)
			{
				t_uploadSuccess &= DocumentManagement.UploadDocuments(t_student_docs);
				
			}

			if (!t_uploadSuccess)
			{
				Cache.StatusMessage(uploadFailedMessage, UserMessageEventEnum.Trivial);
			}

			return t_uploadSuccess;
		}
		#endregion
		/// <summary>
		/// add the specified student attendance history to the collection
		/// </summary>
		/// <param name="attendanceHistory"></param>
		public void AddAttendanceHistory(CTFAttendanceHistory attendanceHistory)
		{
			student.AttendanceHistorys.Add(attendanceHistory);
		}
		public CTFAttendanceHistory GetNewAttendanceHistory()
		{
			// A new attendance history belongs to the current student and the current school, with
			// every session count at zero and status New; it is not in the collection until
			// AddAttendanceHistory is called.
			CTFAttendanceHistory t_history = new CTFAttendanceHistory(student.PersonID);
			t_history.School.Assign(Cache.CurrentSchool);
			t_history.SessionsPossible = 0;
			t_history.SessionsAttended = 0;
			t_history.SessionsUnauthorised = 0;
			t_history.SessionsAuthorised = 0;
			t_history.Status = CTFAttendanceHistoryStatus.New;
			return t_history;
		}
		public void UpdateAttendanceHistory(
			CTFAttendanceHistory existingAttendanceHistory, CTFAttendanceHistory newAttendanceHistory)
		{
			existingAttendanceHistory.Assign(newAttendanceHistory);
			// A Clean history becomes Modified after every update, whether or not a value changed.
			if (existingAttendanceHistory.Status == CTFAttendanceHistoryStatus.Clean)
			{
				existingAttendanceHistory.Status = CTFAttendanceHistoryStatus.Modified;
			}
		}
		public void DeleteAttendanceHistory(CTFAttendanceHistory attendanceHistory)
		{
			// New histories are removed from the collection; all others are kept and marked
			// Destroyed.
			if (attendanceHistory.Status == CTFAttendanceHistoryStatus.New)
			{
				student.AttendanceHistorys.Remove(attendanceHistory);
			}
			else
			{
				attendanceHistory.Status = CTFAttendanceHistoryStatus.Destroyed;
			}
		}

		/// <summary>
		/// add the specified Nurture unit attendance history to the collection
		/// </summary>
		/// <param name="nurtureUnit"></param>
		public void AddNurtureUnits(StudentNurtureUnit nurtureUnit)
		{
			student.NurtureUnits.Add(nurtureUnit);
		}
		public StudentNurtureUnit GetNewNurtureUnits()
		{
			// Nurture units follow the same pattern with their own status enum: they are created
			// New, Clean becomes Modified on update with no change check, and delete removes New
			// entries or marks the others Destroyed.
			StudentNurtureUnit t_history = new StudentNurtureUnit(student.PersonID);
			t_history.Status = StudentNurtureUnit.EnumNurUnitStatus.New;
			return t_history;
		}
		public void UpdateNurtureUnits(
			StudentNurtureUnit existingNurtureUnit, StudentNurtureUnit newNurtureUnit)
		{
			existingNurtureUnit.Assign(newNurtureUnit);
			if (existingNurtureUnit.Status == StudentNurtureUnit.EnumNurUnitStatus.Clean)
			{
				existingNurtureUnit.Status = StudentNurtureUnit.EnumNurUnitStatus.Modified;
			}
		}
		public void DeleteNurtureUnit(StudentNurtureUnit nurtureUnit)
		{
			if (nurtureUnit.Status == StudentNurtureUnit.EnumNurUnitStatus.New)
			{
				student.NurtureUnits.Remove(nurtureUnit);
			}
			else
			{
                nurtureUnit.Status = StudentNurtureUnit.EnumNurUnitStatus.Destroyed;
			}
		}
	}
}
