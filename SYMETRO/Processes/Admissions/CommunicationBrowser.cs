using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using SYMETRO.Utilities;

namespace SYMETRO.Processes.Admissions
{
	/// <summary>
	/// Provider for browsing communications.
	/// </summary>
	public sealed class CommunicationBrowser : SYMETRO.Processes.Admissions.AdmissionsProcessBase
	{

		/// <summary>
		/// Index of the result table produced by the lookup procedure; these must follow the order
		/// in which it returns its tables.
		/// </summary>
		private const int TABLE_COMMUNICATION_TYPES = 0;
		private const int TABLE_INTOUCH_MESSAGE_TYPES = 1;

		/// <summary>
		/// Latin-1 is used both to write the delete XML and to decode it back into a string, so the
		/// two must stay the same encoding.
		/// </summary>
		private const string ENCODING_LATIN1 = "ISO-8859-1";

		private const string VIEW_FEES_COMMUNICATION = "FeesTransactionBatchView";

		#region Constructors and Destructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public CommunicationBrowser()
		{
			// The lookups are loaded once per instance; LoadLookups returns early once
			// m_CommunicationTypes is set.
			LoadLookups();
		}

		#endregion Constructors and Destructors 

		#region Protected methods

		/// <summary>
		/// Derived implementation
		/// </summary>
		protected override void CheckProcessPermissions()
		{
			//is process available
			if (!Cache.ProcessAvailable(m_ViewProcessName))
			{
				// Without the view right the process cannot be used at all. The add, delete and
				// priority rights below only set flags.
				throw new ProcessUnavailableException(m_ProcessUnavailableExceptionMsg);
			}//end if

			m_CanAdd = Cache.ProcessAvailable(m_AddProcessName);
			m_CanDelete = Cache.ProcessAvailable(m_DeleteProcessName);
			m_canViewHighPriority = Cache.ProcessAvailable(m_ViewHighPriority);
		}

		#endregion Protected methods

		#region Private properties and member variables

		private readonly static string m_ViewProcessName = "ViewCommunications";
		private readonly static string m_AddProcessName = "AddCommunications";
		private readonly static string m_DeleteProcessName = "DeleteCommunications";
        private readonly static string m_ViewHighPriority = "FeesCommunicationSetPriority";
		private readonly static string m_ProcessUnavailableExceptionMsg = "You do not have rights to view Communications";
		
		/// <summary>
		/// Communication Summary collection.
		/// </summary>
		private SYMETRO.Entities.Admissions.CommunicationSummaries m_Communications = new SYMETRO.Entities.Admissions.CommunicationSummaries();

		/// <summary>
		/// Available communication types collection.
		/// </summary>
		private SYMETRO.Entities.Admissions.CommunicationTypes m_CommunicationTypes;

        // InTouch message types collection.
        private SYMETRO.Entities.IIDCodeDescriptionEntityCollection m_InTouchMessageTypes;
		
		/// <summary>
		/// Role filters available to be use
		/// </summary>
		private SYMETRO.Entities.Roles m_Roles;

		/// <summary>
		/// The "Any Type" type from CommunicationTypes.
		/// </summary>
		private SYMETRO.Entities.Admissions.CommunicationType m_AnyType;

		/// <summary>
		/// The "Any Role" item that we need.
		/// </summary>
		private SYMETRO.Entities.Role m_AnyRole = new Role("<Any>", 0);

		/// <summary>
		/// List of available Context types.
		/// </summary>
		private List<String> m_contexts = new List<String>() {"<Any>", "General", "SEN", "Behaviour"};

		/// <summary>
		/// permission to add new communications
		/// </summary>
		private bool m_CanAdd;

		/// <summary>
		/// permission to delete communications
		/// </summary>
		private bool m_CanDelete;

        /// <summary>
        /// permission to view high priority flag
        /// </summary>
        private bool m_canViewHighPriority;

		#endregion

		#region Public properties

		/// <summary>
		/// Property to return the logged in users add communication permission
		/// </summary>
		public bool CanAdd
		{
			get
			{
				return m_CanAdd;
			}
		}
		
		/// <summary>
		/// Property to return the logged in users delete communication permission
		/// </summary>
		public bool CanDelete
		{
			get
			{
				return m_CanDelete;
			}
		}


        /// <summary>
        /// Property to return the logged in users CanViewHighPriority permission
        /// </summary>
        public bool CanViewHighPriority
        {
            get
            {
                return m_canViewHighPriority;
            }
        } 

        /// <summary>
        /// Indicates whether views that allow users to record a communication from Fees is available.
        /// </summary>
        public Boolean EnableFeesSpecificFields
        {
            get
            {
                return Cache.ProcessAvailable(CommunicationBrowser.VIEW_FEES_COMMUNICATION);
            }
        }

        

		/// <summary>
		/// Property to return the communications that are produce after a search.
		/// </summary>
		public SYMETRO.Entities.Admissions.CommunicationSummaries Communications
		{
			get 
			{
				return m_Communications;
			}
		}

		/// <summary>
		/// Property to return the list of available Communication types
		/// The Any Type will have an ID of 0 and be the first element.
		/// </summary>
		public SYMETRO.Entities.Admissions.CommunicationTypes Types
		{
			get
			{
				return m_CommunicationTypes;
			}
		}

        /// <summary>
        /// Property to return the list of available InTouch message types
        /// The Any Type will have an ID of 0 and be the first element.
        /// </summary>
        public SYMETRO.Entities.IIDCodeDescriptionEntityCollection InTouchMessageTypes
        {
            get
            {
                return m_InTouchMessageTypes;
            }
        }

		/// <summary>
		/// Property to return the list of role filters that are available
		/// </summary>
		public SYMETRO.Entities.Roles Roles
		{
			get
			{
				return m_Roles;
			}
		}

		/// <summary>
		/// Property to return the list of available context types.
		/// </summary>
		public List<String> Contexts
		{
			get
			{
				return m_contexts;
			}
		}
		
        /// <summary>
        /// Property to return the user person summary.
        /// </summary>
        public PersonSummary SelectedPerson { get; private set; }

		#endregion Public properties

		#region Public methods


		/// <summary>
		/// Load the lookups that will display the types and roles.
		/// </summary>
		[DatabaseCommandCreator.DatabaseCommand("symetro.symetro_pix_GetCommunicationLookups")]
		private void LoadLookups()
		{
			if (m_CommunicationTypes == null) 
			{
				LookupCache.Populate();
				IDbCommand dbCmd = createDatabaseCommandFromAttribute();
				dbCmd.CommandType = CommandType.StoredProcedure;
				// Lookups are fetched per user, so the types returned can differ between users.
				DatabaseCommandCreator.addCommandParameter(dbCmd, @"@person_id", Cache.CurrentUser.PersonID);
				DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(dbCmd);
				m_CommunicationTypes = new SYMETRO.Entities.Admissions.CommunicationTypes();
				m_AnyType = new SYMETRO.Entities.Admissions.CommunicationType();
				m_AnyType.CodeAttribute.Value = "ANY";
				m_AnyType.Description = "<Any>";
				m_AnyType.DisplayOrder = 0;
				m_AnyType.Active = true;
				// The any-type is added first with display order 0, ahead of the database rows.
				// Search relies on this object's identity to know when not to filter by type.
				m_CommunicationTypes.Add(m_AnyType);
				foreach(DataRow dataRow in dataSet.Tables[TABLE_COMMUNICATION_TYPES].Rows)
				{
					SYMETRO.Entities.Admissions.CommunicationType communicationType = 
						new SYMETRO.Entities.Admissions.CommunicationType(dataRow);
					m_CommunicationTypes.Add(communicationType);
				}
                m_InTouchMessageTypes = new SYMETRO.Entities.Admissions.CommunicationTypes();
                m_InTouchMessageTypes.Add(new CodeDescriptionEntity(0, "ANY", "<Any>"));

                // Add all of the valid InTouch message types to the collection.
                CodeDescriptionEntity communicationType2;
                foreach (DataRow dataRow in dataSet.Tables[TABLE_INTOUCH_MESSAGE_TYPES].Rows)
                {
                    // Inactive InTouch types are left out, unlike communication types, which are
                    // added whether or not they are active.
                    if ((bool)(dataRow["active"]) == true)
                    {
                        communicationType2 =
                            new CodeDescriptionEntity((int)dataRow["id"],
                                                      (string)dataRow["code"],
                                                      (string)dataRow["description"]);
                        m_InTouchMessageTypes.Add(communicationType2);
                    }
                }//end foreach
               

				m_Roles = new SYMETRO.Entities.Roles();
				m_Roles.Add(m_AnyRole);
				m_Roles.Add(SYMETRO.Entities.LookupCache.Roles[SYMETRO.Entities.Role.EnquirerCode]);
				m_Roles.Add(SYMETRO.Entities.LookupCache.Roles[SYMETRO.Entities.Role.ContactCode]);
                m_Roles.Add(SYMETRO.Entities.LookupCache.Roles[SYMETRO.Entities.Role.BillPayer]);

			}
		}
		
		/// <summary>
		/// Searches for communication details given the specified criteria.
		/// </summary>
		/// <param name="strSurname">A string containing the surname to search for (NULL if any surname is acceptable).
		/// </param>
		/// <param name="strForename">A string containing the forename to search for (NULL if any forename is acceptable).
		/// </param>
		/// <param name="role">The Role to restrict the search to (NULL if any Role is acceptable)</param>
		/// <param name="type">The communication type to restrict the search to (NULL if any type is acceptable.</param>
		/// <remarks>
		/// Will search on partial as well as exact entries.
		/// </remarks>
		/// <returns>The number of results.</returns>
		[DatabaseCommandCreator.DatabaseCommand("symetro.symetro_pix_browse_communication")]
		public int Search(string strSurname, string strForename, SYMETRO.Entities.Role role, SYMETRO.Entities.Admissions.CommunicationType type)
		{
			Communications.Clear();
			
			IDbCommand dbCmd = createDatabaseCommandFromAttribute();
			dbCmd.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(dbCmd, @"@user_id", Cache.CurrentUser.UserID);

			DatabaseCommandCreator.addCommandParameter(dbCmd, @"@surname", ReplaceWildcards(strSurname + SYMETRO.Entities.Cache.WildcardAny));
			DatabaseCommandCreator.addCommandParameter(dbCmd, @"@forename", ReplaceWildcards(strForename + SYMETRO.Entities.Cache.WildcardAny));

			// A null role sends no @role parameter at all, while the any-role sends the OR of
			// every real role's bits. These two cases are not handled the same way.
			if (role != null)
			{
				int iRole = 0;
				if (role == m_AnyRole) 
				{
					//roll all roles into one
					foreach (SYMETRO.Entities.Role r in m_Roles) 
					{
						if (r != m_AnyRole) 
						{
							iRole |= r.RoleBit;
						}//end if
					}//for each
				}
				else 
				{
					iRole = role.RoleBit;
				}
				DatabaseCommandCreator.addCommandParameter(dbCmd, @"@role", iRole);
			}

			// Either a null type or the any-type leaves @type out, so communications of every type
			// are returned.
			if (type != null && type != m_AnyType)
			{
				DatabaseCommandCreator.addCommandParameter(dbCmd, @"@type", type.CodeAttribute.Value);
			}

		    // Fees communications are included only when the user may open the Fees view; this is
		    // checked again on every search.
		    DatabaseCommandCreator.addCommandParameter(dbCmd, @"@feespecific", Cache.ProcessAvailable(CommunicationBrowser.VIEW_FEES_COMMUNICATION));

			DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(dbCmd);
			
			m_Communications = new SYMETRO.Entities.Admissions.CommunicationSummaries(dataSet.Tables[0]);
			return m_Communications.Count;
		}
		#endregion Public methods



        /// <summary>
        /// Searches for all communication details relating to the specified communicatee personID.
        /// </summary>
        /// <param name="personID">A personID to search for.</param>
        /// <returns>The number of results.</returns>
        [DatabaseCommandCreator.DatabaseCommand("symetro.symetro_pix_browse_communication_for_person")]
		public int Search(int personID)
		{
            Communications.Clear();

			IDbCommand dbCmd = createDatabaseCommandFromAttribute();
			dbCmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(dbCmd, @"@user_id", Cache.CurrentUser.UserID);
            DatabaseCommandCreator.addCommandParameter(dbCmd, @"@person_id", personID);
            DatabaseCommandCreator.addCommandParameter(dbCmd, @"@include_fees", Cache.ProcessAvailable(CommunicationBrowser.VIEW_FEES_COMMUNICATION));

            DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(dbCmd);
            m_Communications = new SYMETRO.Entities.Admissions.CommunicationSummaries(dataSet.Tables[0]);
			return m_Communications.Count;
		}


        /// <summary>
        /// Searches for all communication details relating to the specified communicatee personID.
        /// </summary>
        /// <param name="personID">A personID to search for.</param>
        /// <param name="dateScope">The number of days since today to search from.</param>
        /// <param name="context">The context to search within.</param>
        /// <returns>The number of results.</returns>
        [DatabaseCommandCreator.DatabaseCommand("symetro.symetro_pix_browse_communication_for_person_filtered")]
        public int Search(int personID, int dateScope, CodeDescriptionEntity context)
        {
            Communications.Clear();

            IDbCommand dbCmd = createDatabaseCommandFromAttribute();
            dbCmd.CommandType = CommandType.StoredProcedure;
            DatabaseCommandCreator.addCommandParameter(dbCmd, @"@user_id", Cache.CurrentUser.UserID);
            DatabaseCommandCreator.addCommandParameter(dbCmd, @"@person_id", personID);
            DatabaseCommandCreator.addCommandParameter(dbCmd, @"@include_fees", Cache.ProcessAvailable(CommunicationBrowser.VIEW_FEES_COMMUNICATION));
            DatabaseCommandCreator.addCommandParameter(dbCmd, @"@date_scope", dateScope);
            // A null context sends 0, which is the ID given to the "<Any>" InTouch type.
            DatabaseCommandCreator.addCommandParameter(dbCmd, @"@intouch_type_id", context == null ? 0 : context.ID);
            DatabaseCommandCreator.addCommandParameter(dbCmd, @"@retrieve_person_details", 1);

            DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(dbCmd);
            
            m_Communications = new SYMETRO.Entities.Admissions.CommunicationSummaries(dataSet.Tables[0]);
            
            // The person details come back as a second table only sometimes. When they are
            // missing, SelectedPerson keeps its earlier value, which can belong to the person from
            // a previous search.
            if (dataSet.Tables.Count == 2)
            {
                // This assumes the person table has at least one row whenever it is present.
                this.SelectedPerson = new PersonSummary(dataSet.Tables[1].Rows[0]);
            }

            return m_Communications.Count;
        }


		/// <summary>
		/// Deletes the communication with the given id.
		/// </summary>
		/// <param name="iId">The id of the communication to delete.</param>
		/// <returns>Always true.</returns>
		[DatabaseCommandCreator.DatabaseCommand("symetro.symetro_pix_delete_communication")]
		public bool DeleteCommunication(int iId)
		{
			IDbCommand dbCmd = createDatabaseCommandFromAttribute();
			dbCmd.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(dbCmd, @"@communication_id", iId);
			SYMETRO.Entities.Cache.CurrentDatabase.ExecuteNoResult(dbCmd);

			return true;
		}
		#region Communication documents

		/// <summary>
		/// Passes the communication documents to the document management server.
		/// </summary>
		/// <param name="communicationDocuments">The documents to pass on.</param>
		/// <returns>A validation error, or null on success.</returns>
		public ValidationError uploadDocuments(Documents communicationDocuments)
		{
			ValidationError validationError = null;
			try
			{
				// Upload failures, whether the call returns false or throws, are turned into a
				// ValidationError instead of being raised.
				if(!DocumentManagement.UploadDocuments(communicationDocuments))
					validationError = new ValidationError("Unable to Delete Documents from Document Management Server. ",this.GetType().Name,this);
			}
			catch(Exception ex)
			{
				validationError = new ValidationError("Unable to Delete Documents from Document Management Server : " + ex.Message,this.GetType().Name,this);
			}
			return validationError;
		}

		/// <summary>
		/// Deletes the given communication within a transaction.
		/// </summary>
		/// <param name="communication">The communication to delete.</param>
		/// <returns>A validation error, or null on success.</returns>
		[DatabaseCommandCreator.DatabaseCommand("symetro.adm_pix_communications_delete")]
		public ValidationError DeleteCommunication(CommunicationSummary communication)
		{
			using(IDbCommand dbCmd = createDatabaseCommandFromAttribute())
			{
				dbCmd.CommandType = CommandType.StoredProcedure;
				DatabaseCommandCreator.addCommandParameter(dbCmd, @"@communication_id", communication.ID); 
				ValidationError validationError = null;
				try
				{
					// The transaction is committed only when the procedure succeeds. If it throws,
					// the transaction is disposed without a commit, and the error is returned as a
					// ValidationError.
					using (DatabaseTransaction dbTrans = new DatabaseTransaction())
					{			
						SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(dbCmd);
						dbTrans.Commit();
					}
				}  
				catch (Exception ex)
				{ 
					validationError = new ValidationError(@"Unable to Delete : " + ex.Message,this.GetType().Name,this);
				}
				return validationError;
			}
		}//end method

		/// <summary>
		/// Retrieves the documents attached to the given communication.
		/// </summary>
		/// <param name="communicationID">The id of the communication.</param>
		/// <returns>The attached documents.</returns>
		[DatabaseCommandCreator.DatabaseCommand("symetro.symetro_pix_get_communication_Documents")]
		public Documents RetrieveCommunicationDocuments(int communicationID)
		{ 
		    Documents communicationDocuments = new Documents();
			using (IDbCommand dbCmd = createDatabaseCommandFromAttribute())
			{
				dbCmd.CommandType = CommandType.StoredProcedure;
				DatabaseCommandCreator.addCommandParameter(dbCmd, @"@communication_id", communicationID);
				DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(dbCmd);
				communicationDocuments.Populate(dataSet.Tables[0]);	
				return communicationDocuments;
			}
		}

		#endregion

		#region Bulk deletion of communications

		#region CommunicationSummary Collection Methods

		/// <summary>
		/// Deletes the given communication through the bulk deletion procedure.
		/// </summary>
		/// <param name="communication">The communication to delete.</param>
		/// <returns>A validation error, or null on success.</returns>
		public ValidationError DeleteCommunications(CommunicationSummary communication)
		{ 
			// A single communication is sent through the same XML path as a bulk delete, so only
			// one delete format has to be supported.
			ArrayList communications = new ArrayList();
			communications.Add(communication);
			return DeleteCommunicationsFromDatabase(communications);
		}

		#endregion

		#region DeleteCommunicationsFromDatabase
            
		/// <summary>
		/// Deletes communications given the collection of communications to delete from the database.
		/// </summary>
		/// <param name="communications">An arraylist containing the communications to delete from the 
		/// database.</param>
		[DatabaseCommandCreator.DatabaseCommand("symetro.adm_pix_communications_delete")]
		private ValidationError DeleteCommunicationsFromDatabase(ArrayList communications)
		{
			Encoding encoding = Encoding.GetEncoding(ENCODING_LATIN1);
    		
			MemoryStream memoryStream = new MemoryStream();
			XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, encoding);
    		
			xmlTextWriter.WriteStartDocument(true);
			xmlTextWriter.WriteStartElement("Communications");
    		
			foreach(SYMETRO.Entities.Admissions.CommunicationSummary communication in communications) 
			{
				xmlTextWriter.WriteStartElement("Communication");
				// Each ID is written as an IDAttribute attribute on a Communication element. Two
				// IDs give <Communications><Communication IDAttribute="1"/><Communication
				// IDAttribute="2"/></Communications>.
				xmlTextWriter.WriteAttributeString("IDAttribute", communication.ID.ToString());

				xmlTextWriter.WriteEndElement();
			}//end foreach

			xmlTextWriter.WriteEndElement();
			xmlTextWriter.WriteEndDocument();
			// The writer must be closed before the buffer is read, so that buffered output is
			// flushed. MemoryStream.ToArray still works after Close.
			xmlTextWriter.Close();
			memoryStream.Close();

			// The bytes are decoded with the same Latin-1 encoding used to write them, so the
			// encoding declared in the XML header matches the string's content.
			string strXMLDoc = encoding.GetString(memoryStream.ToArray());

			using(IDbCommand dbCmd = this.createDatabaseCommandFromAttribute())
			{
				dbCmd.CommandType = CommandType.StoredProcedure;

				DatabaseCommandCreator.addCommandParameter(dbCmd, "@xml", strXMLDoc);
				ValidationError validationError = null;
				try
				{
					using (DatabaseTransaction dbTrans = new DatabaseTransaction())
					{
						SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(dbCmd);
						dbTrans.Commit();
					}
				}  
				catch(Exception ex)
				{
					validationError = new ValidationError(@"Unable to Delete : " + ex.Message, this.GetType().Name, this);
				}
				return validationError;
			}//end using
			
		}//end method

		#endregion DeleteCommunicationsFromDatabase

		#endregion
	}
}
