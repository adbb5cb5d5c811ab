/*
 * Loads, edits and saves one admissions communication record through stored procedures, and
 * supplies its data to XSL reports. LoadLookups fetches the lookup lists once per instance and
 * hands them to the Communication entity as delegate references, so every path that builds an
 * entity (New, Load and the Communication setter) loads lookups first. Load and Save both rebuild
 * the entity and its conversation tree from the returned DataSet through PopulateCommunication.
 * Save validates, uploads attached documents, then sends the entity XML and document XML inside a
 * transaction. The static IsEmp flag is set by the lookup query and decides whether a new
 * communication's communicator defaults to the current user.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml.Xsl;

using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using Communication = SYMETRO.Entities.Admissions.Communication;
using SYMETRO.XMLServices;
namespace SYMETRO.Processes.Admissions
{
	public class CommunicationDetail : AdmissionsProcessBase, IXmlReport
	{
      private static readonly string m_ViewProcessName = "ViewCommunications" ;
      private static readonly string m_AddProcessName = "AddCommunications" ;
      private static readonly string m_EditProcessName = "EditCommunications" ;
      private static readonly string m_ProcessUnavailableExceptionMsg = "You do not have rights to view Communications" ;

		/// <summary>
		/// Table indexes into the DataSet returned by the lookups procedure.
		/// </summary>
		private const int TABLE_COMMUNICATION_TYPES = 0;
      private const int TABLE_INTOUCH_MESSAGE_TYPES = 1;
		private const int TABLE_COMMUNICATION_CONTEXT = 2;
		private const int COMMUNICATION_TABLE_COUNT = 6;

	   /// <summary>
	   /// Table indexes into the DataSet returned by the get and save procedures, as read by
	   /// PopulateCommunication.
	   /// </summary>
	   private const int TABLE_COMMUNICATION = 0;
	   private const int TABLE_LINKED_ENTITY = 1;
      private const int TABLE_LINKED_PERSON = 2;
	   private const int TABLE_CONVERSATION_TREE = 3;
	   private const int TABLE_DOCUMENTS = 4;
	   private const int TABLE_COMMUNICATOR = 5;

      private const string ENCODING_LATIN1 = "ISO-8859-1" ;

      private const string VIEW_FEES_COMMUNICATION = "FeesTransactionBatchView";

      private string communicationContext = "N";

      /// <summary>
      /// Static, so it is shared by every instance and holds whatever value the most recent lookup
      /// query wrote to it; 1 means the current user is an employee.
      /// </summary>
      public static int IsEmp = 0;
	   private Entities.Admissions.AdmissionSetup m_Setup;
		private Communication m_Communication;
		private CommunicationSummary m_Root;
		private CommunicationTypes m_CommunicationTypes;
		private CommunicationDirections m_CommunicationDirections;
		private CommunicationPriorities m_CommunicationPriorities;
      private CommunicationContextCollection communicationContextCollection;
      private CommunicationContextCollection inTouchContextCollection;
      private CommunicationLogTypes m_CommunicationLogTypes;
		/// <summary>
		/// Starts read-only and becomes writable only through CheckProcessPermissions.
		/// </summary>
		private bool m_ReadOnly = true;

      private readonly string[] m_ReportNames = new string[] { "Default report" };
      private readonly string[] m_Reports = new string[] { "communicationdetail.xsl" };

      /// <summary>
      /// Admission setup defaults load only when the user has the ADMSetupDefaults process;
      /// otherwise m_Setup stays null and SetUpContextAndPriority skips the default type and
      /// follow-up date.
      /// </summary>
      public CommunicationDetail()
      {
         if( Cache.ProcessAvailable( "ADMSetupDefaults" ) )
         {
            AdmissionSetup dataProcess = new AdmissionSetup();
            dataProcess.LoadRASetupDetails();
            m_Setup = dataProcess.RASetUp;
         }
      }

      protected override void CheckProcessPermissions()
      {
         if( !SYMETRO.Entities.Cache.ProcessAvailable( m_ViewProcessName ) )
         {
            throw new ProcessUnavailableException( m_ProcessUnavailableExceptionMsg );
         }
         // View rights alone leave the process read-only; either add or edit rights is enough to
         // make it writable.
         m_ReadOnly = !SYMETRO.Entities.Cache.ProcessAvailable( m_AddProcessName ) && !SYMETRO.Entities.Cache.ProcessAvailable( m_EditProcessName );
      }

      public bool ReadOnly
      {
         get{ return m_ReadOnly; }
      }

      public bool EnableFeesSpecificFields
      {
         get
         {
            return SYMETRO.Entities.Cache.ProcessAvailable( VIEW_FEES_COMMUNICATION );
         }
      }

      public bool CanSetPriority
      {
         get
         {
            return Cache.ProcessAvailable( "FeesCommunicationSetPriority" );
         }
      }

	    public string CommunicationContext
        {
            get { return communicationContext; }
            set { communicationContext = value; }
        }

		public Communication Communication
		{
			set
			{
				// The old entity and conversation root are dropped first, so the root of a
				// previously loaded communication never stays attached to the newly assigned one.
				DisposeEntity();
				m_Communication = value;
            LoadLookups();
				// The entity receives getter delegates rather than the collections themselves, so
				// LoadLookups must already have run for the getters to return data.
				m_Communication.SetAbstractCollectionReferences(new AbstractCollectionReference(GetCommunicationTypes),  new AbstractCollectionReference(GetCommunicationDirections),  
                                                                new AbstractCollectionReference(GetCommunicationPriorities), new AbstractCollectionReference(GetCommunicationContextCollection), new AbstractCollectionReference(GetInTouchContextCollection),
                                                                new AbstractCollectionReference(GetCommunicationLogTypes));
               // IsEmp is read after LoadLookups because the lookup query may have just set it.
               if (IsEmp == 1)
               {
                  m_Communication.Communicator = new CommunicationPerson(Cache.CurrentUser.surname, Cache.CurrentUser.forename, Cache.CurrentUser.PersonID, string.Empty);
               }
               else
               {
                  m_Communication.Communicator = new CommunicationPerson();
               }
			}
			get
			{
				return m_Communication;
			}
		}

		public CommunicationSummary ConversationRoot
		{
			get
			{
				return m_Root;
			}
		}

      [DatabaseCommand( "symetro.symetro_pix_GetCommunicationLookups")]
       private void LoadLookups()
      {
          DocManagementCache.Populate();
          // Lookups are queried only on the first call per instance; later calls only refresh the
          // document management cache.
          if (m_CommunicationTypes == null)
          {
              IDbCommand dbcom = createDatabaseCommandFromAttribute();
              dbcom.CommandType = CommandType.StoredProcedure;

              DatabaseCommandCreator.addCommandParameter(dbcom, "@person_id", Cache.CurrentUser.PersonID);

              DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(dbcom);

              m_CommunicationTypes = new CommunicationTypes(ds.Tables[TABLE_COMMUNICATION_TYPES]);
              // The employee flag comes from the first row of table 3 of the lookup result and
              // overwrites the shared static value.
              IsEmp = (int)ds.Tables[3].Rows[0]["user_is_employee"];
              m_CommunicationDirections = new CommunicationDirections();
              m_CommunicationPriorities = new CommunicationPriorities();
              m_CommunicationLogTypes = new CommunicationLogTypes();
              communicationContextCollection = new CommunicationContextCollection(ds.Tables[TABLE_COMMUNICATION_CONTEXT]);

              // The InTouch context list is built only when licensed; otherwise it stays null and
              // GetInTouchContextCollection returns null.
              if (SystemConfigurationCache.IsLicensedForInTouch)
              {
                  inTouchContextCollection = new CommunicationContextCollection(ds.Tables[TABLE_INTOUCH_MESSAGE_TYPES]);
              }
          }
      }

		public AbstractCollection GetCommunicationTypes()
		{
			return m_CommunicationTypes;
		}

		public AbstractCollection GetCommunicationDirections()
		{
			return m_CommunicationDirections;
		}

		public AbstractCollection GetCommunicationPriorities()
		{
			return m_CommunicationPriorities;
		}

      public AbstractCollection GetCommunicationContextCollection()
      {
         return communicationContextCollection;
      }

      public AbstractCollection GetInTouchContextCollection()
      {
         return inTouchContextCollection;
      }

      public AbstractCollection GetCommunicationLogTypes()
      {
          // Falls back to a fresh collection so callers never receive null for log types.
          return m_CommunicationLogTypes ?? new CommunicationLogTypes();
      }

		/// <summary>
		/// Builds a blank communication, defaulting the communicator from IsEmp and then applying
		/// default priority, context, type and follow-up date.
		/// </summary>
		public void New()
		{
			DisposeEntity();
         LoadLookups();
			m_Communication = new Communication(new AbstractCollectionReference(GetCommunicationTypes),  new AbstractCollectionReference(GetCommunicationDirections),  
                                             new AbstractCollectionReference(GetCommunicationPriorities), new AbstractCollectionReference(GetCommunicationContextCollection),
                                             new AbstractCollectionReference(GetInTouchContextCollection), new AbstractCollectionReference(GetCommunicationLogTypes));
         isLoginUserIsEmployee();
         SetUpContextAndPriority();

		}

        private void isLoginUserIsEmployee()
        {
            if (IsEmp == 1)
            {
                m_Communication.Communicator = new CommunicationPerson(Cache.CurrentUser.surname, Cache.CurrentUser.forename, Cache.CurrentUser.PersonID, string.Empty);
            }
            else
            {
                m_Communication.Communicator = new CommunicationPerson();
            }
        }

		public void SetUpContextAndPriority()
		{
      	if( CanSetPriority )
      	{
      	   // Users allowed to set priority start at High; everyone else starts at Low.
      	   m_Communication.PriorityAttribute.Value = m_CommunicationPriorities.High;
      	}
      	else
      	{
      	   m_Communication.PriorityAttribute.Value = m_CommunicationPriorities.Low;
      	}

      	// Uses the code in CommunicationContext (default "N") when the context list contains it,
      	// otherwise falls back to the first context in the list.
      	if( communicationContextCollection.ExistsCode( communicationContext ) )
      	{
      	   m_Communication.ContextAttribute.Value = communicationContextCollection.ItemByCode( communicationContext );
      	}
      	else
      	{
      	   m_Communication.ContextAttribute.Value = communicationContextCollection.ItemByIndex(0);
      	}

			if (m_Setup != null )
			{
				if( !m_Setup.DefaultCommunicationTypeAttribute.IsNull )
				{
                m_Communication.TypeAttribute.Value = m_Setup.DefaultCommunicationTypeAttribute.Value;
				}
				if( m_Setup.FollowupsByDefaultAttribute.Value )
				{
					SetFollowupDate();
				}
			}
			//This is a good place to do it, because this method only affects the user's default setup (and specific code such as Fees also call this and would need this change)
			((AbstractAttribute)m_Communication.PriorityAttribute).ClearChangeFlag();
		}

		public void SetFollowupDate()
		{
			// An existing follow-up date is kept; for example, with DefaultDaysUntilFollowup set
			// to 7, an empty date becomes the current moment plus seven days.
			if( m_Setup != null && m_Communication.FollowupDateAttribute.IsNull )
			{
				m_Communication.FollowupDateAttribute.Value = DateTime.Now.AddDays(m_Setup.DefaultDaysUntilFollowupAttribute.Value);
			}
		}

		public void CreateFollowup()
		{
			// The follow-up starts as a clone of the current communication with a new ID, no notes
			// and no follow-up date, and points back to it as Parent.
			Communication newComm = (Communication) ((AbstractEntity) m_Communication).Clone() ;
			newComm.ID = IDFactory.GetID();
			newComm.Notes = string.Empty;
			newComm.NotesAttribute.IsNull = true;
			newComm.FollowupDate = DateTime.MinValue;
			newComm.FollowupDateAttribute.IsNull = true;
			newComm.Parent = m_Communication;
			newComm.Date = DateTime.Now;
			// The time is rebuilt from hours, minutes and seconds, so milliseconds are dropped.
			newComm.Time = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
			((AbstractEntity) newComm).SetNew();
         newComm.LogTypeAttribute.Value = m_Communication.LogTypeAttribute.Value;
			// Linked entities and about-people are also marked new, so a save inserts them again
			// under the follow-up instead of treating them as the original's rows.
			foreach (CommunicationLinkedEntity entity in newComm.LinkedEntities)
			{
				((AbstractEntity) entity).SetNew();
			}
			foreach (CommunicationPerson person in newComm.About)
			{
				((AbstractEntity) person).SetNew();
			}
			// The follow-up replaces the current entity; the original stays reachable only through
			// Parent.
			m_Communication = newComm;
		}

		public void DisposeEntity()
		{
			m_Communication = null;
			m_Root = null;
		}

      [DatabaseCommand("symetro.symetro_pix_get_communication")]
		public bool Load( int iId )
		{
         LoadLookups();
         IDbCommand dbcom = createDatabaseCommandFromAttribute();
         dbcom.CommandType = CommandType.StoredProcedure;
         DatabaseCommandCreator.addCommandParameter(dbcom,"@communication_id",iId);
         DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(dbcom);
         PopulateCommunication( ds );
         return true;
		}

		private void PopulateCommunication(DataSet results)
		{
			DisposeEntity();
			m_Communication = new Communication( results.Tables[ TABLE_COMMUNICATION ].Rows[0], 
														   results.Tables[ TABLE_LINKED_ENTITY ], 
                                             results.Tables[ TABLE_LINKED_PERSON ],
														   results.Tables[ TABLE_DOCUMENTS ], 
														   results.Tables[ TABLE_COMMUNICATOR ], 
														   new AbstractCollectionReference(GetCommunicationTypes), 
														   new AbstractCollectionReference(GetCommunicationDirections),  
														   new AbstractCollectionReference(GetCommunicationPriorities), 
                                           new AbstractCollectionReference(GetCommunicationContextCollection),
                                           new AbstractCollectionReference(GetInTouchContextCollection), 
                                           new AbstractCollectionReference(GetCommunicationLogTypes)) ;
			((AbstractEntity) m_Communication).SetPersisted();
			BuildConversationTree( results.Tables[ TABLE_CONVERSATION_TREE ]);
		}

		private void BuildConversationTree( DataTable tree)
		{
			// A single row means the communication stands alone, so there is no tree; any other
			// row count filters for the row flagged is_top_most and builds the tree downward from
			// it.
			if(tree.Rows.Count == 1)
			{
				//The conversation only contains this entity....
				m_Root = null;
			}
			else
			{
				//Find the row for the root entity of the tree.....
				tree.DefaultView.RowFilter = "is_top_most = 1";
				m_Root = new CommunicationSummary(tree.DefaultView[0].Row);
				m_Root.PopulateChildren(tree);
			}
		}

		[DatabaseCommand("symetro.symetro_pix_save_communication")]
		public bool Save()
		{
			//if validation fails, don't save!
			if(!Valid())
			{
				return false;
			}

         // Now before we save the stored procedure we need to perform our documents processing first.  We want to do this here and not
         // in the procedure (in-case the procedure fails but the document has already been uploaded).

         if(!uploadDocuments())
         {
            Cache.StatusMessage("Could not upload documents, save failed.", UserMessageEventEnum.Error);
            return false;
         }

         string entityXML = GenerateCommunicationXml();

      	IDbCommand dbcom = createDatabaseCommandFromAttribute();
      	dbcom.CommandType = CommandType.StoredProcedure;
      	DatabaseCommandCreator.addCommandParameter(dbcom,"@xml",entityXML);
      	DatabaseCommandCreator.addCommandParameter(dbcom,"@documents_XML",getDocumentXML());
      	DatabaseCommandCreator.addCommandParameter(dbcom,"@user_id",Cache.CurrentUser.UserID);

      	using (DatabaseTransaction transact = new DatabaseTransaction())
      	{
         	DataSet ds =  Cache.CurrentDatabase.RetrieveDataSet(dbcom);
         	// After commit, the entity is rebuilt from what the save procedure returns, so IDs and
         	// persisted state match the database.
         	transact.Commit();
         	PopulateCommunication(ds);
      	}
      	return true;
		}


      private string GenerateCommunicationXml()
      {
      	// The XML is written and decoded as Latin-1 with a standalone declaration;
      	// MemoryStream.ToArray still works after the stream is closed.
      	Encoding encoding = Encoding.GetEncoding(ENCODING_LATIN1);
      	MemoryStream data = new MemoryStream();
      	XmlTextWriter writer = new XmlTextWriter(data, encoding);
      	writer.WriteStartDocument(true);
      	Communication.GenerateXml(writer);
      	writer.WriteEndDocument();
      	writer.Close();
      	data.Close();
      	return encoding.GetString(data.ToArray());
      }

		public void Undo()
		{
			m_Communication.UndoChanges();
		}

		public CommunicationPerson SetCommunicatee( CommunicationPerson person )
		{
			// The person is cloned and marked new so the communication owns a separate record,
			// which is inserted on save.
			CommunicationPerson communicatee = (CommunicationPerson) ((AbstractEntity) person).Clone() ;
			((AbstractEntity) communicatee).SetNew();
			Communication.Communicatee = communicatee;
			return communicatee;
		}

		public void SetCommunicator( CommunicationPerson person )
		{
			Communication.CommunicatorAttribute.Value = person;
		}

		public void RemoveCommunicationAbout( CommunicationPerson person )
		{
			Communication.RemoveAbout( person );
		}

		public CommunicationPerson AddCommunicationAbout( CommunicationPerson person, out bool bExists )
		{
			CommunicationPerson communicatee = null;
			bExists = false;
			// Duplicates are detected by PersonID; in that case nothing is added, bExists is true
			// and the method returns null.
			if( Communication.About.Contains( person.PersonID ) )
			{
				bExists = true;
			}
			else
			{
				communicatee = (CommunicationPerson) ((AbstractEntity) person).Clone() ;
				((AbstractEntity) communicatee).SetNew();
				Communication.About.Add( communicatee );
			}
			return communicatee;
		}

		[DatabaseCommand("symetro.itc_pix_CommunicationLog_Save")]
      public void AddMessageToLog(int messagekey, string messageBody, int confidentiality)
      {
         // Values above 2 are rejected with an ArgumentException before any database work.
         if (confidentiality > 2)
         {
            throw new ArgumentException("Confidentiality can be 0 (Public), 1 (Confidential) or 2 (Private)", "confidentiality");
         }

         IDbCommand dbcom = createDatabaseCommandFromAttribute();

         dbcom.CommandType = CommandType.StoredProcedure;
         DatabaseCommandCreator.addCommandParameter(dbcom, "@message_key", messagekey);
         // The external person id is always passed as 1.
         DatabaseCommandCreator.addCommandParameter(dbcom, "@ext_person_id", 1);
         DatabaseCommandCreator.addCommandParameter(dbcom, "@message_body", messageBody);
         DatabaseCommandCreator.addCommandParameter(dbcom, "@confidentiality", confidentiality);
         
         using (DatabaseTransaction transact = new DatabaseTransaction())
         {
            Cache.CurrentDatabase.ExecuteNoResult(dbcom);

            transact.Commit();
         }

         

      }

		public void ValidationErrors(ValidationErrors errors)
		{
			Communication.ValidationErrors(errors);
		}

		public bool Valid()
		{
			return Communication.Valid();
		}

		public bool Changed()
		{
			return Communication.Changed();
		}

      #region IXmlReport Members

      public string[] PredefinedReports()
      {
        return m_ReportNames;
      }

      public System.Xml.Xsl.XslTransform PredefinedReport(int iIndex)
      {
        Assembly assembly = GetType().Assembly;
        // Reports are embedded resources named by namespace prefix plus file name; iIndex 0 loads
        // communicationdetail.xsl, matching "Default report".
        Stream input = assembly.GetManifestResourceStream("SYMETRO.Processes.Admissions." + m_Reports[iIndex]);

        XslTransform customReport = new XslTransform();
        customReport.Load(new XmlTextReader(input), null, assembly.Evidence);

        return customReport;
      }

      public void GenerateXml(XmlTextWriter writer)
		{
		   // Writes a Lookups element with types and directions, then the communication's own XML
		   // as a following sibling.
		   writer.WriteStartElement( "Lookups" );
		   XmlReporter.ExtendedDataLookupWriter (writer, "Types", "Type", m_CommunicationTypes );
		   XmlReporter.ExtendedDataLookupWriter (writer, "Directions", "Direction", m_CommunicationDirections );
		   writer.WriteEndElement();
         Communication.GenerateXml(writer);
      }

      #endregion

      private bool uploadDocuments()
      {
         // Returns the upload result unchanged, so Save stops on false.
         bool result = DocumentManagement.UploadDocuments(m_Communication.Documents);

         return result;
      }

      private string getDocumentXML()
      {
         DatabaseXMLParameter param = new DatabaseXMLParameter();

         // The document collection writes its save content into the parameter, which is then
         // serialized using Document's column names.
         m_Communication.Documents.GetSaveXMLContent(param);

         return param.XMLContent(Document.GetXMLColumnNames());
      }
   }
}
