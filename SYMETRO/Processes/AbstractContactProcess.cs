using System.Data;
using System.Data.SqlClient;
using SYMETRO.Entities;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Base process for loading, validating and saving a single contact. Subclasses supply Populate
    /// and may override load and createSaveCommand, while the save sequence stays here.
    /// </summary>
    public abstract class AbstractContactProcess : ProcessBase, IValidateable, IBillingAddressProcess
    {
        private const string PARAM_ID = "@personID";
        private const string PARAM_ID_OUT = "@personOutputID";
		/// <summary>
		/// Standard parm for surname
		/// </summary>
		private const string PARAM_SURNAME = "@surname";
		/// <summary>
		/// Standard parm for forename
		/// </summary>
		private const string PARAM_FORENAME = "@forename";
		/// <summary>
		/// Standard parm for middle name
		/// </summary>
		private const string PARAM_MIDNAME = "@midname";
		/// <summary>
		/// Standard parm for title
		/// </summary>
		private const string PARAM_TITLE = "@title_id";
		/// <summary>
		/// Standard parm for gender
		/// </summary>
		private const string PARAM_GENDER = "@gender";
		/// <summary>
		/// Standard parm for date of birth
		/// </summary>
		private const string PARAM_DOB = "@dateofbirth";
		/// <summary>
		/// Standard parm for honours
		/// </summary>
		private const string PARAM_HONOURS = "@honours";
		/// <summary>
		/// Standard parm for translator
		/// </summary>
		private const string PARAM_TRANSLATOR = "@translator";
		/// <summary>
		/// Standard parm for notes
		/// </summary>
		private const string PARAM_NOTES = "@notes";
		/// <summary>
		/// Standard parm for parental ballot
		/// </summary>
		private const string PARAM_BALLOT = "@ballot";
		/// <summary>
		/// Standard parm for workplace
		/// </summary>
		private const string PARAM_WORKPLACE = "@workplace";
		/// <summary>
		/// Standard parm for salutation
		/// </summary>
		private const string PARAM_SALUTATION = "@Salutation";
		/// <summary>
		/// Standard parm for Addressee
		/// </summary>
		private const string PARAM_ADDRESSEE = "@Addressee";
		/// <summary>
		/// Standard parm for student id
		/// </summary>
		private const string PARAM_STUDENTID = "@studentID";
		/// <summary>
		/// Standard parm for correspondence
		/// </summary>
		private const string PARAM_CORRESPONDENCE = "@correspondence";
		/// <summary>
		/// Standard parm for parental responsibility
		/// </summary>
		private const string PARAM_PARENTALRESPONSIBILITY = "@parentalResponsibility";
		/// <summary>
		/// Standard parm for relation type id
		/// </summary>
		private const string PARAM_RELATIONTYPEID = "@relationTypeID";
		/// <summary>
		/// Standard parm for priority
		/// </summary>
		private const string PARAM_PRIORITY = "@priority";
		/// <summary>
		/// Standard parm for pupil report
		/// </summary>
		private const string PARAM_PUPILREPORT = "@pupilReport";
		/// <summary>
		/// Standard parm for legal order
		/// </summary>
		private const string PARAM_LEGALORDER = "@legalOrder";
		/// <summary>
		/// Standard parm for copy bills
		/// </summary>
		private const string PARAM_COPYBILLS = "@copybills";
        /// <summary>
        /// Standard parm for email bills
        /// </summary>
        private const string PARAM_EMAILBILLS = "@emailbills";
        /// <summary>
        /// Standard parm for electronic communication
        /// </summary>
        private const string PARAM_ELECTRONIC_COMMUNICATION = "@electronic_communication";
		/// <summary>
		/// Standard parm for occupation
		/// </summary>
		private const string PARAM_OCCUPATION = "@occupation_lookup_id";
		/// <summary>
		/// Standard parm for job title
		/// </summary>
		private const string PARAM_JOBTITLE = "@job_title";
		/// <summary>
		/// Standard parm for job note
		/// </summary>
		private const string PARAM_JOBNOTE = "@job_note";

		/// <summary>
		/// Standard parm for first language
		/// </summary>
		private const string PARAM_LANGUAGE = "@language";
		private const string PARAM_RESIDENCYS = "@residencys_XML";
		private const string PARAM_ADDRESSES = "@addresses_XML";
		private const string PARAM_COHABITEES = "@cohabitees_XML";
		private const string PARAM_XML = "@xml";
		private const string PARAM_RELATION_XML = "@relation_XML";
		private const string PARAM_DOCUMENTS = "@documents_XML";
		private const string PARAM_UDF = "@udf_values_XML";
		private const string PARAM_STUDENTCONTACTS = "@studentcontact_XML";
		private const string PARAM_OTHER_PHONES = "@other_telephones_xml";
		private const string PARAM_IS_APPLICATION = "@is_application";
		private const string PARAM_NINUMBER = "@ni_number";
		private const string SAVE_PROCEDURE = "symetro.sta_pix_AbstractContactProcess_Save";

		/// <summary>
		/// Private variable containing whether the process has been initialised.
		/// </summary>
		private bool initialised;
		/// <summary>
		/// Private variable containing student relationships .
		/// </summary>
		public StudentRelationships studRels;

		/// <summary>
		/// Private variable containing student contacts.
		/// </summary>
		public StudentContact studCont;
		/// <summary>
		/// Populate this entity based on another
		/// </summary>
		public abstract void Populate(IIDEntity des);
		/// <summary>
		/// Is this process initalised.
		/// </summary>
		public bool Initialised
		{
			get{return initialised;}
		}

		/// <summary>
		/// Maintains other telephones bit of the process, matches telephone changes to other telephones.
		/// </summary>
		protected MaintainOtherTelephones matchingTelephonesProcess;
		/// <summary>
		/// The maintain other telephones have subscribed to the client telephones through this property.
		/// </summary>
		public MaintainOtherTelephones MatchingTelephonesProcess
		{
			set
			{
				matchingTelephonesProcess = value;
				initiateTelephoneMatching();
			}
			get{return matchingTelephonesProcess;}
		}
		/// <summary>
		/// Get the telephone collection, inform the telephone matching subscription to it.
		/// </summary>
		protected void initiateTelephoneMatching()
		{

			// When this process owns the matcher it is simply replaced with a fresh one; when
			// another process owns it, the old contact's phones must be unregistered first or the
			// shared matcher would keep tracking a collection this process no longer uses.
			if(matchingTelephonesProcess.OwningProcess == this)
			{

				matchingTelephonesProcess = new MaintainOtherTelephones(this);
			}
			else
			{
				if (contact != null)
				{
					matchingTelephonesProcess.DeRegisterTelephoneCollection(contact.Phones);
				}
			}


			// This reads Contact.Phones without a null check, so the MatchingTelephonesProcess
			// setter and reset both need a contact to be set first.
			matchingTelephonesProcess.RegisterTelephoneCollection(Contact.Phones);

		}
		/// <summary>
		/// Call this when you don't want to match telephone changes anymore.
		/// NB for the moment this does not remove any events already subscribed, only the collection.
		/// </summary>
		public void CeaseTelephoneMatching()
		{
			if(Contact!=null)
			{
				matchingTelephonesProcess.DeRegisterTelephoneCollection(Contact.Phones);
			}
		}

		/// <summary>
		/// This object contains the contact.
		/// </summary>
		protected Contact contact;
		/// <summary>
		/// This object contains the contact with the calculations what are done from PIXClient.
		/// </summary>
		protected Contact tempPXContact;
		/// <summary>
		/// This object contains whether or not the contact can be altered
		/// </summary>
		protected bool readOnly = true;
		/// <summary>
		/// Registers the duplicate code exception once per process, so validateContact can catch it by type.
		/// </summary>
		static AbstractContactProcess()
		{
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionUniqueCodeViolated));
		}
		/// <summary>
		/// The basic steps involved in creating this process.
		/// 
		/// </summary>
		/// 
		public AbstractContactProcess()
		{

			// Early populate the caches that this process is using.
			PersonCache.Populate();
			GroupCache.Populate(); 
			LookupCache.Populate();
			ContactCache.Populate();
			UDFCache.Populate();
			DocManagementCache.Populate();
			// Constuct the matching telephone list for the secial control.
			matchingTelephonesProcess = new MaintainOtherTelephones(this);
			initialised = true;


		}
		/// <summary>
		/// Property to get/set the ReadOnly property
		/// </summary>
		public bool ReadOnly
		{
			get{return readOnly;}
			set{readOnly = value;}
		}
		/// <summary>
		/// Get/Set contact
		/// </summary>
		public Contact Contact
		{
			set {contact = value;}
			get {return contact;}
		}


		/// <summary>
		/// Get/Set contact
		/// </summary>
		public Contact TempPXContact
		{
			set { tempPXContact = value; }
			get { return tempPXContact; }
		}

		/// <summary>
		/// Uploads all the documents to the server.
		/// </summary>
		/// <returns>
		/// True if all documents were uploaded successfully,
		/// false otherwise.
		/// </returns>
		private bool uploadDocumentsToServer()
		{
			return DocumentManagement.UploadDocuments(contact.Documents);
		}

		/// <summary>
		/// The abstract load function gets the data set and extracts the data for the Contact
		/// </summary>
		/// <param name="dataSet">The data to load from</param>
		protected virtual void load(DataSet data)
        {
			/*
			 * This is an empty load, because it is only provided so that 
			 * other classes can inherit from this class. This allows the linq queries to be written outside
			 * this class, while still using the same nethods within this class (AddParams, load and save) to
			 * save the specifc contact.
			 **/
		}

		/// <summary>
		/// Adds the specific parameter needed for this command
		/// </summary>
		/// <param name="command"></param>
		protected virtual void addSaveParams(IDbCommand command)
		{
			PXStudentContactPersonal pXStudentContactPersonal;
			if (Contact is PXStudentContactPersonal)
			{
				pXStudentContactPersonal = (PXStudentContactPersonal)Contact;
				DatabaseCommandCreator.addCommandParameter(command, "@sif_ref_id", pXStudentContactPersonal.RefId);
			}

			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			System.Xml.XmlElement xmlContact = doc.CreateElement("Contact");
			
			doc.AppendChild(xmlContact);
			
			// add phones
			xmlContact.AppendChild(Contact.Phones.ToXml(doc));

            // add emails
            xmlContact.AppendChild(Contact.Emails.ToXml(doc));

			// add parameters as required
			command.CommandType = CommandType.StoredProcedure;

			// pix only
			DatabaseCommandCreator.addCommandParameter(command, PARAM_ID, contact.PersonID);

			IDbDataParameter newPersonId = DatabaseCommandCreator.addCommandParameter(command, PARAM_ID_OUT);
			newPersonId.Direction = ParameterDirection.Output;
			newPersonId.DbType = DbType.Int32;

			DatabaseCommandCreator.addCommandParameter(command, PARAM_SURNAME, contact.Surname);

			DatabaseCommandCreator.addCommandParameter(command, PARAM_FORENAME, getParameterValue(contact.ForenameAttribute, contact.Forename));

			DatabaseCommandCreator.addCommandParameter(command, PARAM_MIDNAME, getParameterValue(contact.MiddleNameAttribute, contact.MiddleName));

			// A missing title, occupation or language is sent as 0, and a missing gender as an
			// empty code, unless the attribute itself is null; in that case getParameterValue
			// sends DBNull instead.
			DatabaseCommandCreator.addCommandParameter(command, PARAM_TITLE, getParameterValue(contact.TitleAttribute, contact.Title == null ? 0 : contact.Title.ID));

			DatabaseCommandCreator.addCommandParameter(command, PARAM_GENDER, getParameterValue(contact.GenderAttribute, contact.Gender == null ? "" : contact.Gender.Code)); 
		
			DatabaseCommandCreator.addCommandParameter(command, PARAM_DOB, getParameterValue(contact.DateOfBirthAttribute, contact.DateOfBirth));

			DatabaseCommandCreator.addCommandParameter(command, PARAM_HONOURS, getParameterValue(contact.HonoursAttribute, contact.Honours));

			DatabaseCommandCreator.addCommandParameter(command, PARAM_TRANSLATOR, contact.Translator ? "T" : "F");

			DatabaseCommandCreator.addCommandParameter(command, PARAM_NOTES, getParameterValue(contact.NotesAttribute, contact.Notes));

			DatabaseCommandCreator.addCommandParameter(command, PARAM_BALLOT, contact.ParentalBallot ? "T" : "F");

			DatabaseCommandCreator.addCommandParameter(command, PARAM_WORKPLACE, getParameterValue(contact.WorkPlaceAttribute, contact.WorkPlace));

			DatabaseCommandCreator.addCommandParameter(command, PARAM_SALUTATION, getParameterValue(contact.SalutationAttribute, contact.Salutation));

			DatabaseCommandCreator.addCommandParameter(command, PARAM_ADDRESSEE, getParameterValue(contact.AddresseeAttribute, contact.Addressee));

			DatabaseCommandCreator.addCommandParameter(command, PARAM_STUDENTID, getParameterValue(contact.ContactRelation.ContextIdAttribute, contact.ContactRelation.ContextId));

			DatabaseCommandCreator.addCommandParameter(command, PARAM_CORRESPONDENCE, contact.ContactRelation.Correspondence ? "T" : "F");

			DatabaseCommandCreator.addCommandParameter(command, PARAM_PARENTALRESPONSIBILITY, contact.ContactRelation.ParentalResponsibility ? "T" : "F");
			
			// The relation type is taken from its ID attribute, so a null attribute becomes DBNull
			// rather than an ID.
			DatabaseCommandCreator.addCommandParameter(command, PARAM_RELATIONTYPEID, getParameterValue(contact.ContactRelation.RelationType.IDAttribute, contact.ContactRelation.RelationType.IDAttribute.Value));
            
			DatabaseCommandCreator.addCommandParameter(command, PARAM_PRIORITY, getParameterValue(contact.ContactRelation.PriorityAttribute, contact.ContactRelation.Priority));

			DatabaseCommandCreator.addCommandParameter(command, PARAM_PUPILREPORT, contact.ContactRelation.PupilReport ? "T" : "F");

			DatabaseCommandCreator.addCommandParameter(command, PARAM_LEGALORDER, contact.ContactRelation.LegalOrder ? "T" : "F");

			DatabaseCommandCreator.addCommandParameter(command, PARAM_COPYBILLS, contact.ContactRelation.CopyBills ? "T" : "F");

            // Email bills goes to the database as 1 or 0, while the other relation flags go as "T"
            // or "F".
            DatabaseCommandCreator.addCommandParameter(command, PARAM_EMAILBILLS, contact.ContactRelation.EmailBills ? 1 : 0);

            DatabaseCommandCreator.addCommandParameter(command, PARAM_ELECTRONIC_COMMUNICATION, contact.ContactRelation.ElectronicCommunicationAttribute);
		
			DatabaseCommandCreator.addCommandParameter(command, PARAM_OCCUPATION, getParameterValue(contact.OccupationAttribute, contact.Occupation == null ? 0 : contact.Occupation.ID));

			DatabaseCommandCreator.addCommandParameter(command, PARAM_JOBTITLE,	getParameterValue(contact.JobTitleAttribute,contact.JobTitle));

			DatabaseCommandCreator.addCommandParameter(command, PARAM_JOBNOTE,	getParameterValue(contact.JobNoteAttribute, contact.JobNote));

			DatabaseCommandCreator.addCommandParameter(command, PARAM_NINUMBER, getParameterValue(contact.NINumberAttribute, contact.NINumber));

			DatabaseCommandCreator.addCommandParameter(command, PARAM_LANGUAGE, getParameterValue(contact.FirstLanguageAttribute, contact.FirstLanguage == null ? 0 : contact.FirstLanguage.ID));

			DatabaseCommandCreator.addCommandParameter(command, PARAM_RESIDENCYS,contact.ContResidencys.GetResidencysSaveXML());
			DatabaseCommandCreator.addCommandParameter(command, PARAM_ADDRESSES,contact.ContResidencys.GetResidencysAddressSaveXML());
			DatabaseCommandCreator.addCommandParameter(command, PARAM_COHABITEES,contact.ContResidencys.GetCohabiteesSaveXML());

			// The header declares ISO-8859-1, but the text is passed to the procedure as a .NET
			// string, so the declared encoding only matters to whatever parses the XML on the
			// server side.
			string xmlHeader = @"<?xml version=""1.0"" encoding=""ISO-8859-1""?>";
			string xmldoc = xmlHeader + doc.OuterXml;

			DatabaseCommandCreator.addCommandParameter(command, PARAM_XML, xmldoc);
			
		
			DatabaseCommandCreator.addCommandParameter(command, 
				PARAM_RELATION_XML, contact.Relationships.GetSaveXMLContent());

			DatabaseXMLParameter docXML = new DatabaseXMLParameter();
			contact.Documents.GetSaveXMLContent(docXML);
			DatabaseCommandCreator.addCommandParameter(command, 
				PARAM_DOCUMENTS, docXML.XMLContent(Document.GetXMLColumnNames()));

			DatabaseCommandCreator.addCommandParameter(command,
				PARAM_UDF, contact.UDFValues.GetValuesSaveXMLContent());

			// telephones
			DatabaseCommandCreator.addCommandParameter(command,
				PARAM_OTHER_PHONES, matchingTelephonesProcess.GetOtherPhonesSaveXML(this, contact.Phones));
			// The relation is recognised by its runtime type name, so renaming or subclassing
			// ApplicationRelation changes the flag sent to the procedure.
			bool isApplication = contact.ContactRelation.GetType().Name == "ApplicationRelation" ? true : false;
			DatabaseCommandCreator.addCommandParameter(command,
				PARAM_IS_APPLICATION, isApplication);


			DatabaseCommandCreator.addCommandParameter(command, 
				"@address_disclosure", contact.AddressDisclosure ? "T" : "F");
			DatabaseCommandCreator.addCommandParameter(command, 
				"@address_transfer", contact.AddressTransfer ? "T" : "F");

            DatabaseCommandCreator.addCommandParameter(command,
                "@contact_priority_source_id", contact.ContactRelation.ContactPrioritySourceAttribute);


            DatabaseCommandCreator.addCommandParameter(command, "@photo_id", contact.PhotoIDAttribute);
            // The photo bytes are only sent when the photo attribute has changed, which avoids
            // resending an unchanged image on every save.
            if (contact.PhotoAttribute.Changed())
            {
                DatabaseCommandCreator.addCommandParameter(command, "@photo", contact.Photo);
            }
            // @removePhoto is 1 when there is no photo and 0 when there is one, and it is sent on
            // every save whether or not the photo changed.
            if (contact.Photo == null)
            {
                DatabaseCommandCreator.addCommandParameter(command, "@removePhoto", 1);
            }
            else
            {
                DatabaseCommandCreator.addCommandParameter(command, "@removePhoto", 0);
            }

		}

		/// <summary>
		/// Default save process for inherited classes, contain documents upload operation and 
		/// calls the save command after passing sql command to inherited class
		/// </summary>
		/// <returns>True if save succeeded; otherwise false.</returns>
		public bool Save()
		{
			bool ok = false;
			//These steps are required for save, but aren't always performed in the same process method. (updates etc.)

			if(!ReadOnly)
			{
				// Documents are uploaded before the contact row is saved; if the upload fails,
				// nothing is written to the database.
				if (!uploadDocumentsToServer())
				{
					contact.Errors.Add(new ValidationError("Documents failed to save.", "",null));
					return false;
				}
				ok = save(createSaveCommand());
			}
			else
			{
				// A read-only process never saves; it only records an error on the contact and
				// returns false.
				contact.Errors.Add(new ValidationError(string.Format("Unable to save {0} 's details.", Contact.ChosenFullName) ,"",null));
			}
			return ok;
		}

		/// <summary>
		/// Validate the contact personal.
		/// </summary>
		/// <returns>true for success, false otherwise</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandCreator.DatabaseCommand("symetro.sta_pix_validate_contact")]
		public bool validateContact()
		{
			bool ok = false;

			IDbCommand validateContactCommand = createDatabaseCommandFromAttribute();

			// add parameters as required
			validateContactCommand.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(validateContactCommand, "@person_id", contact.PersonID);
			// NINumber is read without a null check and its hyphens are stripped, so
			// "AB-12-34-56-C" is checked as "AB123456C".
			DatabaseCommandCreator.addCommandParameter(validateContactCommand, PARAM_NINUMBER, contact.NINumber.Replace("-",""));

			try 
			{	// to execute the stored procedure
				using (DatabaseTransaction tr = new DatabaseTransaction())
				{
					if (Cache.CurrentDatabase.ExecuteNoResult(validateContactCommand))
					{
						tr.Commit();
						ok = true;
					}
				}
			}
			catch(DatabaseExceptionUniqueCodeViolated dex)
			{
				Cache.StatusMessage(dex.Message, UserMessageEventEnum.Info);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return ok;
		}
		/// <summary>
		/// Should be overwritten to provide the specific save procedure being used in inherited classes.
		/// </summary>
		/// <returns>a save database command</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandCreator.DatabaseCommand("symetro.sta_pix_AbstractContactProcess_Save")]
		protected virtual IDbCommand createSaveCommand()
		{
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			addSaveParams(cmd);
			return cmd;
		}


		/// <summary>
		/// Save contact details
		/// </summary>
		/// <returns>True if save succeeded; otherwise false.</returns>
		protected bool save(IDbCommand command)
		{
			bool ok = false;
			
			try
			{
				// to execute the stored procedure
				using (DatabaseTransaction tr = new DatabaseTransaction())
				{
					// The data set is read and the transaction committed before the telephone
					// matching is touched, so a database failure leaves the phone registration and
					// change flags as they were and only adds an error to the contact.
					DataSet data = Cache.CurrentDatabase.RetrieveDataSet(command, true);
					tr.Commit();

					// The phone collection is unregistered before load runs, because load may
					// replace the contact and its Phones; reset then registers the collection that
					// exists after the load.
					CeaseTelephoneMatching();

					// load only runs when the first result table has rows, so an empty result
					// keeps the in-memory contact as it was and still counts as a successful save.
					// Either way the contact keeps the relation it was saved with.
					IContactRelation relation = contact.ContactRelation;
					if(data.Tables[0].Rows.Count > 0)
						load(data);
					contact.ContactRelation = relation;

					
					// A matching process owned by this process is rebuilt here, while one handed
					// in through MatchingTelephonesProcess by another owner is kept and only has
					// its collection swapped in reset.
					if(matchingTelephonesProcess.OwningProcess == this)
					{
						// If we are in our own telephone matching, we should make
						// a new matchingTelephoneProcess, since the previous one "died"
						// when this process did.
						matchingTelephonesProcess = new MaintainOtherTelephones(this);
					}
					reset();
					ok = true;
				}
			}
			catch (DatabaseException dex)
			{
				contact.Errors.Add(new ValidationError(dex.Message, "", null)); ;
			}

			return ok;
		}

		/// <summary>
		/// Reset the contact and contact relation after a save
		/// </summary>
		protected void reset()
		{
			contact.ClearChangeFlags();
			initiateTelephoneMatching();
		}
		/// <summary>
		/// If the ID of the new field is null, return DBNull.Value, 
		/// otherwise just return the Value
		/// </summary>
		/// <param name="attribute">The attribute being configured</param>
		/// <param name="thisValue">The current value</param>
		/// <returns>and object that is one of DBNull.Value or thisValue</returns>
		private object getParameterValue(AbstractAttribute attribute, object thisValue)
		{
			if (attribute.IsNull) 
				return DBNull.Value;
			else
				return thisValue;
		}
		/// <summary>
		/// Undo all changes made to the contact
		/// </summary>
		public void Undo()
		{
			contact.UndoChanges();
			contact.ContactRelation.UndoChanges();
		}

		/// <summary>
		/// Check the data on this process against the validation rules.
		/// </summary>
		/// <returns>True if validation is ok; otherwise false.</returns>
		public virtual bool Valid()
		{
			// Validate data
			contact.Errors = contact.Validate();

			return (contact.Errors.Count == 0);

		}
		/// <summary>
		/// Method to clear the change flags on the contious entities (just the entity)
		/// </summary>
		public void ClearChangeFlags() 
		{
			contact.ClearChangeFlags();
		}
		/// <summary>
		/// Method to determine if things have changed on this entity
		/// </summary>
		/// <returns>Returns true if something has changed, false otherwise.</returns>
		public virtual bool Changed()
		{
			bool changed = false;
			if (Contact != null)
			{
				changed = Contact.Changed();
			}
			return changed;
		}


		#region IContactFeesProcess Members

		/// <summary>
		/// Assign a new contact
		/// </summary>
		/// <param name="contactToAssign">the contact to assign</param>
		public virtual void AssignNewContact(Contact contactToAssign) 
		{
			// The contactToAssign argument is not used; the process always starts over with a new,
			// empty contact.
			Contact = new Contact();
		}
		/// <summary>
		/// Get a new contact student relationship, the contact will be assigned to the student
		/// </summary>
		/// <returns>StudentRelationshipExt</returns>
		public virtual StudentRelationshipExt NewContactStudent() 
		{
			StudentRelationshipExt newStudentRelationshipExt = new StudentRelationshipExt(contact.PersonID);
			newContactStudent(newStudentRelationshipExt);

			return newStudentRelationshipExt;
		}

		/// <summary>
		/// Assign default items to a new contact student relationship.
		/// </summary>
		/// <param name="newStudentRelationshipExt"></param>
		protected void newContactStudent (StudentRelationshipExt newStudentRelationshipExt) 
		{
			newStudentRelationshipExt.PersonIDAttribute.Value = contact.PersonIDAttribute.Value;
			// A new relationship goes to the end of the priority order: with 2 undeleted
			// relationships it gets priority 3.
			newStudentRelationshipExt.Priority = contact.Relationships.UndeletedCount + 1;
			newStudentRelationshipExt.CopyBills = false;
			newStudentRelationshipExt.Correspondence = false;
			newStudentRelationshipExt.PupilReport = false;
			newStudentRelationshipExt.LegalOrder = false;

			newStudentRelationshipExt.Status	= StudentRelationshipStatus.New;
		}

		/// <summary>
		/// Update a students contact relationship
		/// </summary>
		/// <param name="existingContactStudent">The original object</param>
		/// <param name="newContactStudent">The updated object</param>
		public virtual void UpdateContactStudent (StudentRelationshipExt existingContactStudent, StudentRelationshipExt newContactStudent) 
		{
			existingContactStudent.Assign(newContactStudent);
			// Only Unchanged is promoted to Amended, so New and Deleted keep their status after
			// the copy.
			if (existingContactStudent.Status == StudentRelationshipStatus.Unchanged) 
			{
				existingContactStudent.Status = StudentRelationshipStatus.Amended;
			}
		}
		/// <summary>
		/// Add a student to a contact.
		/// </summary>
		/// <param name="contactStudent">The student to add to the relationships </param>
		public virtual void AddContactStudent (StudentRelationshipExt newContactStudent) 
		{
			contact.Relationships.Add(newContactStudent);
		}

		/// <summary>
		/// Deletes a students contact relationship
		/// </summary>
		/// <param name="contactStudent">The student relationship remove</param>
		public virtual void DeleteContactStudent (StudentRelationshipExt deleteContactStudent) 
		{
			// A relationship that was never saved is simply dropped from the collection, while a
			// stored one is only marked Deleted so the save can remove it.
			if (deleteContactStudent.Status == StudentRelationshipStatus.New) 
			{
				contact.Relationships.Remove(deleteContactStudent);
			}
			else 
			{
				deleteContactStudent.Status = StudentRelationshipStatus.Deleted;
			}
		}

		/// <summary>
		/// Create a new student.
		/// </summary>
		public virtual void CreateNewStudentContact()
		{
			contact.StudentContact = new StudentContact();
		}

		/// <summary>
		/// Set the contact process contact relation.
		/// </summary>
		/// <param name="studentContact">the student contact relationship to set</param>
		public virtual void SetStudentContact(IContactRelation studentContact)
		{
			contact.ContactRelation = studentContact;
		}		

		/// <summary>
		/// Get a copy of the relationship
		/// </summary>
		/// <param name="relationship">The relationship to copy</param>
		/// <returns>A copy of the relationship</returns>
		public virtual StudentRelationshipExt GetRelationshipCopy(StudentRelationshipExt relationship)
		{
			StudentRelationshipExt copyOfRelationship = 
				new StudentRelationshipExt(relationship);
			return copyOfRelationship;
		}
		#endregion

		/// <summary>
		/// whether to show the non billing addresses
		/// </summary>
		/// <returns>true if to show non billing addresses</returns>
		public virtual bool ShowNonBillingAddress()
		{
			return false;
		}
		/// <summary>
		/// get billing behaviour
		/// </summary>
		/// <returns>the billing behaviour</returns>
		public virtual bool BillingAddressReadOnly()
		{
			return true;
		}
		/// <summary>
		/// get the billing address
		/// </summary>
		/// <returns>the billing address</returns>
		public virtual PersonAddressCollection GetBillingAddress()
		{
			return new PersonAddressCollection();
		}

		/// <summary>
		/// Get Show Fees info screen
		/// </summary>
		/// <returns></returns>
		public bool ShowFeesRelationship()
		{
			bool show = FeesContactAvaliable;

			// When a contact relation is present its BillPayer flag decides the answer, and the
			// FeesBillPayerView visibility only applies when there is none.
			if((this.contact != null) && (this.contact.ContactRelation != null))
			{
				return this.contact.ContactRelation.BillPayer;
			}

			return show;
		}

		/// <summary>
		/// Get FeesContactAvaliable
		/// </summary>
		public static bool FeesContactAvaliable
		{
			get
			{
				bool showFees = false;
				showFees = (Cache.ProcessVisible("FeesBillPayerView"));
				return showFees;
			}
		}

		/// <summary>
		/// Get FeesContactEditable
		/// </summary>
		public static bool FeesContactEditable
		{
			get
			{
				bool editFees = false;
				editFees = (Cache.ProcessVisible("FeesBillPayerEdit"));
				return editFees;
			}
		}


		/// <summary>
		/// Call Identify_Learner_Contacts stored procedure
		/// </summary>
		/// <param name="xmlLearnerContacts"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandCreator.DatabaseCommand("symetro.px_pix_Identify_Learner_ContactPersonals")]
		public DataSet IdentifyContactPersonals(string xmlContactPersonals)
		{
			IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(dbCommand, "@xmlContactPersonals", xmlContactPersonals);
			return Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
		}

		/// <summary>
		/// Call Identify_Learner_Contacts stored procedure
		/// </summary>
		/// <param name="xmlLearnerContacts"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandCreator.DatabaseCommand("symetro.px_pix_Identify_Learner_Contacts")]
		public DataSet IdentifyLearnerContacts(string xmlLearnerContacts)
		{
			IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(dbCommand, "@xmlLearnerContacts", xmlLearnerContacts);
			return Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
		}

		/// <summary>
		/// Calls symetro.px_pix_StudentContact_Load for the student and picks out the contact's row.
		/// </summary>
		/// <param name="learnerid"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandCreator.DatabaseCommand("symetro.px_pix_StudentContact_Load")]
		public void LoadPXStudentContact(int contactPersonId, int studentPersonId)
		{
			IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(dbCommand, "@student_person_id", studentPersonId);
			DataSet contactdata = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
			if (contactdata.Tables[0].Rows.Count > 0)
			{
				DataRow[] dr;
				// Out of all the student's contacts, the row is kept only when exactly one matches
				// the person; otherwise studCont is left as it was.
				dr = contactdata.Tables[0].Select("person_id =" + contactPersonId.ToString());
				if (dr.Length == 1)
				{
					studCont = new StudentContact(dr[0]);
				}
			}
		}

		/// <summary>
		/// Calls symetro.px_pix_StudentContactPersonal_Load
		/// </summary>
		/// <param name="learnerid"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandCreator.DatabaseCommand("symetro.px_pix_StudentContactPersonal_Load")]
		public void LoadPXStudentContactPersonal(int contactPersonId, int studentPersonId)
		{
			IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter(dbCommand, "@contact_person_id", contactPersonId);
			DataSet contactData = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
			if (contactData.Tables.Count > 0)
			{
				contact = new PXStudentContactPersonal();
				contact.ContactRelation = new StudentContact();
				tempPXContact = new PXStudentContactPersonal();
				tempPXContact.ContactRelation = new StudentContact();
				// A contact person ID of 0 or less yields blank contacts with an empty
				// StudentContact relation and nothing loaded from the data.
				if (contactPersonId > 0)
				{
					contact.Populate(contactData.Tables);
					this.tempPXContact.Populate(contactData.Tables);
					if (studentPersonId > 0)
					{
						InitializePXContactRelation(contact, contactPersonId, studentPersonId);
						InitializePXContactRelation(tempPXContact, contactPersonId, studentPersonId);
					}
				}
			}
		}

		/// <summary>
		/// Initialize the px contact's relation and student
		/// </summary>
		/// <param name="pxContact"></param>
		/// <param name="personId"></param>
		private void InitializePXContactRelation(Contact pxContact, int contactPersonId, int studentPersonId)
		{
			StudentRelationships studentRelationShips = new StudentRelationships();
			// Relationships to other students are collected first and removed afterwards, so the
			// collection is not changed while this loop walks through it.
			for (int count = 0; count < pxContact.Relationships.Value.Count; count++)
			{
				if ((pxContact.Relationships.Value[count] as StudentRelationship).StudentIDAttribute.Value != studentPersonId)
					studentRelationShips.Add(pxContact.Relationships.Value[count] as StudentRelationship);
			}

			for (int count = 0; count < studentRelationShips.Value.Count; count++)
				pxContact.Relationships.Remove(studentRelationShips.Value[count] as StudentRelationshipExt);

				
			// When no relationship with this student remains, a New one with every role flag false
			// is added, so the contact always has a relation to the given student.
			if (pxContact.Relationships.Value.Count == 0)
			{
				StudentRelationshipExt studentRelationshipExt = new StudentRelationshipExt(contactPersonId);
				studentRelationshipExt.Student = new StudentSummary();
				studentRelationshipExt.Student.PersonIDAttribute.Value = studentPersonId;
				studentRelationshipExt.StudentIDAttribute.Value = studentPersonId;
				studentRelationshipExt.PersonIDAttribute.Value = contactPersonId;
				// These fixed name and gender values sit on the placeholder relationship itself
				// and are not read from the student.
				studentRelationshipExt.ForenameAttribute.Value = "ABC";
				studentRelationshipExt.SurnameAttribute.Value = "DEF";
				studentRelationshipExt.GenderAttribute.Value = "M";
				studentRelationshipExt.CorrespondenceAttribute.Value = false;
				studentRelationshipExt.PupilReportAttribute.Value = false;
				studentRelationshipExt.CopyBillsAttribute.Value = false;
				studentRelationshipExt.EmailBillsAttribute.Value = false;
				studentRelationshipExt.ParentalResponsibilityAttribute.Value = false;
				studentRelationshipExt.LegalOrderAttribute.Value = false;
				studentRelationshipExt.Status = StudentRelationshipStatus.New;
				pxContact.Relationships.Add(studentRelationshipExt);
			}
		}

		/// <summary>
		/// Saves the student contact
		/// </summary>
		/// <param name="personId"></param>
		/// <param name="studentContactXML"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandCreator.DatabaseCommand("symetro.px_pix_StudentContact_Save")]
		public bool SavePXStudentContact()
		{
			try
			{
				IDbCommand command = createDatabaseCommandFromAttribute();

				// add parameters as required
				command.CommandType = CommandType.StoredProcedure;
				DatabaseXMLParameter xmlSchedulePoint = new DatabaseXMLParameter();
				studCont.GenerateStudentContactXML(xmlSchedulePoint);
				string StudentContactXML = xmlSchedulePoint.XMLContent(StudentContact.GetSaveXMLColumnNames());

				DatabaseCommandCreator.addCommandParameter(command, "@PersonID", studCont.StudentId);
				DatabaseCommandCreator.addCommandParameter(command, "@StudentContactXML", StudentContactXML);

				using (DatabaseTransaction tr = new DatabaseTransaction())
				{
					try
					{
						// A false result from the execute rolls the transaction back and returns
						// false, while an exception rolls back and is rethrown.
						if (Cache.CurrentDatabase.ExecuteNoResult(command, true))
						{
							tr.Commit();
						}
						else 
						{
							tr.RollBack();
							return false;
						}
					}
					catch (Exception ex)
					{
						tr.RollBack();
						throw ex;
					}

				} 
			}
			catch(Exception ex)
			{
				throw ex;
			}
			return true;
		}

        /// <summary>
        /// Saves the px contact personal
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandCreator.DatabaseCommand("symetro.px_pix_StudentContactPersonal_Save")]
        public bool SavePXStudentContactPersonal()
        {
            try
            {
                IDbCommand command = createDatabaseCommandFromAttribute();
                command.CommandType = CommandType.StoredProcedure;

				addSaveParams(command);

                using (DatabaseTransaction tr = new DatabaseTransaction())
                {
                    if (Cache.CurrentDatabase.ExecuteNoResult(command, true))
                    {
                        tr.Commit();
						// The output parameter is only read after ExecuteNoResult reports success
						// and the transaction commits, and it is cast straight to int, so a
						// procedure that leaves it unset (DBNull) makes this cast throw instead of
						// giving the contact an ID.
						IDataParameter parameter = (IDataParameter)command.Parameters[PARAM_ID_OUT];
						contact.ID = (int)parameter.Value;
                    }
                    else
                    {
                        tr.RollBack();
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;
        } 
    }
}
