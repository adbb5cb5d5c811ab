using System;
using System.Data;
using SYMETRO.Entities;


namespace SYMETRO.Processes
{
	/// <summary>
	/// Add-student process built on EditStudentBase; it loads either a blank student or an existing
	/// person who is being made a student.
	/// </summary>
	public sealed class AddStudent : EditStudentBase
	{
		#region Constructor 

		public AddStudent() : base()
		{
			// A student being added has no earlier records, so history and name history are
			// switched off. UpdateHistoricalDoa relies on historyAvaliable being false to apply
			// its defaults.
			this.historyAvaliable = false;
			this.historyOfNamesAvailable = false;
		} // AddStudent
		#endregion

		#region Methods

		#region Loading
        // Create a new student
        private StudentEditResult createNew()
        {
            // A new Student carries PersonID -1. getSaveCommand treats -1 as the mark of a new
            // person.
            student = new Student();
            initialiseAttributesForNewStudent();
			// UDF values are populated after the defaults, keyed on the still-unsaved PersonID.
			student.UDFValues.Populate(UDFSubEntityType.PERSON_STUDENT_CODE, student.PersonID);
            // Enrolment status stays editable while a student is being added.
            student.DRAVITECEnrolmentStatusAttribute.ReadOnly = false;
           
			return StudentEditResult.Success;
        } // createNew

		/// <summary>
		/// A null entity, or an ID of 0 or -1, means there is no person yet, so a blank student is
		/// created. Any other ID loads that person's details.
		/// </summary>
		protected override StudentEditResult doLoad(IIDEntity des, DateTime date)
		{
			StudentEditResult result = StudentEditResult.Unknown;
			// If no parameters passed in, create a new student
			// Else load the existing person for the person
			if (des == null || des.ID == 0 || des.ID == -1)
			{
				result = this.createNew();
			} // if
			else
			{
				result = this.getPersonDetails(des);
			} // else

			return result;
        } // doLoad

		/// <summary>
		/// Gets a person details.
		/// </summary>
		/// <param name="personIID">Identifier for the person.</param>
		/// <returns>Indication of success or otherwise</returns>
		[DatabaseCommand("symetro.sta_pix_AddStudent_GetPersonDetails_705")]
		private StudentEditResult getPersonDetails(IIDEntity personIID)
		{
			// Unknown stays the result when the procedure returns no rows for the person, and
			// student is then left unchanged.
			StudentEditResult result = StudentEditResult.Unknown;

			IDbCommand cmd = this.createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(cmd, "@PersonID", personIID.ID);

			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd, false);				

			if (ds.Tables[0].Rows.Count > 0)
			{
				student = new Student();
				
                student.Populate(ds.Tables);
    			
                // The defaults are applied after Populate, so they overwrite any values loaded for
                // these attributes.
                this.initialiseAttributesForNewStudent();

				result = StudentEditResult.Success;
			} // if

			return result;
        } // getPersonDetails

        /// <summary>
        /// The overload without parameters always starts a blank student and ignores the result of
        /// createNew.
        /// </summary>
        protected override StudentEditResult doLoad()
        {
            this.createNew();
            return StudentEditResult.Success;
        } // doLoad

		/// <summary>
		/// Check for duplicates using functionality available through
		/// PersonBrowse class.
		/// </summary>

		/// <returns>
		/// Collection of duplicates
		/// </returns>
		public Persons CheckForDuplicates()
		{
			Persons result = null;

			// Without access to PersonBrowse, an empty collection is returned rather than null, so
			// callers can always enumerate the result.
			if(Cache.ProcessAvailable("PersonBrowse"))
			{
				PersonBrowse pb = new PersonBrowse();
				result = pb.GetDuplicates(student);
			}
			else
			{
				result = new Persons();
			}

			return result;
		} // CheckForDuplicates

		#endregion

		#region Saving
		/// <summary>
		/// Returns the IDbCommand to save the enitity.
		/// </summary>
		/// <returns>The IDbCommand to save the person.</returns>
        [DatabaseCommand("symetro.sta_pix_AddStudent_Save_705", ID = "SAVENEW")]
        [DatabaseCommand("symetro.sta_pix_AddStudent_SaveExistingPerson_705", ID = "SAVEEXISTING")]
		protected override IDbCommand getSaveCommand()
		{
			IDbCommand result = null;

			// if the person ID is -1 then this is a new person
			// use the correct saveDatabaseCommand
			if (student.PersonID != -1)
			{
                result = this.createDatabaseCommandFromAttribute("SAVEEXISTING");
				result.CommandType = CommandType.StoredProcedure;
                DatabaseCommandCreator.addCommandParameter(result, "@PersonID", student.PersonID);
                // The third-party flag is sent only for existing persons and only when it is set.
                // When it is not set, the parameter is left out.
                if(canthirdpartycalled)
                {
                    DatabaseCommandCreator.addCommandParameter(result, "@canthirdpartycalled", "T");
                }
			} 
			else
			{
                result = this.createDatabaseCommandFromAttribute("SAVENEW");
				result.CommandType = CommandType.StoredProcedure;
				IDbDataParameter personPar = DatabaseCommandCreator.addCommandParameter(result, "@PersonID", student.PersonID);
				// InputOutput lets the save procedure hand back the new PersonID through this
				// parameter.
				personPar.Direction = ParameterDirection.InputOutput;
			}
			DatabaseCommandCreator.addCommandParameter(result, "@new_student", "T");
            DatabaseCommandCreator.addCommandParameter(result, "@user_id", Cache.CurrentUser.UserID);

			return result;
		} // getSaveCommand

        protected override StudentEditResult doUndo()
        {
            StudentEditResult result = StudentEditResult.Failure;
            // Undo reloads the current student at the current date. It fails only when no student
            // has been loaded.
            if (this.student != null)
            {
                this.Load(this.student, this.currentDate);
                result = StudentEditResult.Success;
            }
            return result;
        } // doUndo
		#endregion

		/// <summary>
		/// Mark the newly added student with some default initial values.
		/// </summary>
		private void initialiseAttributesForNewStudent()
		{
           	student.MailingPoint = false;
            student.BirthCertSeen = false;
			student.EmergencyConsentAttribute.Value = false;
			// The Welsh-medium flag exists only under the WALES locale.
			if (SystemConfigurationCache.LocaleCode == "WALES")
			{
				student.CulturalDetails.WalesWelshMedium = false;
			} // if
            EntityAttribute attr = student.DRAVITECEnrolmentStatusAttribute;
            // This uses += so it adds to any delegate already attached. Repeated initialisation
            // attaches the lookup again.
            attr.ValidValuesDelegate += new AbstractCollectionReference(SYMETRO.Entities.LookupCache.GetCurrentEnrolmentStatuses);
		} // initialiseAttributesForNewStudent

		/// <summary>
		/// Update the student with the currently set effective date.
		/// In add student this means setting the values to the default which may not be null values
		/// </summary>
		public override void UpdateHistoricalDoa()
		{
			base.UpdateHistoricalDoa();
			// add some specific code for the add student process
			if (historyAvaliable == false)
			{
				// if the effective date, remains level with the date of admission then
				 // update it to today's date if the doa was before today.
				DateTime newEffectiveDate = DateTime.Today;

				// The effective date is the later of today and the admission date. For example, an
				// admission date a week ahead moves it forward to that date, while a past
				// admission date leaves it at today.
				if (!student.DateOfAdmissionAttribute.IsNull && student.DateOfAdmissionAttribute.Value > newEffectiveDate)
				{
					newEffectiveDate = student.DateOfAdmissionAttribute.Value;
				}
				EffectiveDate = newEffectiveDate;
				// The effective dates must be set before the groups below are defaulted.
				setEffectiveDates();

				// default some registration groups
				student.RegDetails.Clear();
				student.RegDetails.PersonID = this.PersonID;

				this.SetRegGroup();
				this.SetYearGroup();
				this.SetAttModeGroup();
				this.SetBoarderGroup();
				this.SetHouseGroup();
				this.SetNCYearGroup();
				this.SetEthnicity();
				this.SetEthnicSource();
				this.SetLanguage();
				this.SetReligion();
				this.SetMotherTongue();
				this.SetLanguageSource();
				this.SetEnglishAsAdditionalLanguage();
			}
		}
		

		#endregion

	} // AddStudent 

}// SYMETRO.Processes
