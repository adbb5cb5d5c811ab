using System;
using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Process to edit the Document Management server definitions.
	/// </summary>
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.None)]
	public sealed class EditDocumentServer : AbstractProcess, IValidateable
	{
		/// <summary>
		/// Public field set by Select and CreateNew; the validation and change-tracking methods act
		/// on whatever it holds.
		/// </summary>
		public DocumentServerDefinition Definition;

		/// <summary>
		/// Saves all changes (creates new servers, updates existing and deletes others)
		/// </summary>
        /// <param name="serverCollection">The collection of server definitions to save</param>
		/// <returns>Whether the save was successful</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommand("symetro.dm_pix_update_server_710")]
        [DatabaseCommand("symetro.dm_pix_add_server_710")]
        [DatabaseCommand("symetro.dm_pix_drop_server")]
        internal static bool Save(DocumentServerDefinitionCollection  serverCollection)
        {
            // This is never set to false; a failing command raises out of the loop instead, and
            // servers saved before it stay committed.
            bool succeeded = true;

            // Each server is saved in its own transaction, so a failure part way leaves earlier
            // servers saved and later ones unsaved.
            foreach(SYMETRODocumentServerDefinition ds in serverCollection)
            {
                switch(ds.ServerState)
                {
                    case DocumentServerDefinition.DocumentServerState.Deleted:
                        using (DatabaseTransaction trans = new DatabaseTransaction())
                        {
                            IDbCommand dropPoxy = createDatabaseCommandFromAttribute("symetro.dm_pix_drop_server", typeof(EditDocumentServer));
                            dropPoxy.CommandType = CommandType.StoredProcedure;
                            addCommandParameter(dropPoxy, "@server_id", ds.ID);
                            Cache.CurrentDatabase.ExecuteNoResult(dropPoxy);
                            trans.Commit();
                        }
                        break;

                    case DocumentServerDefinition.DocumentServerState.New:
                        using (DatabaseTransaction trans = new DatabaseTransaction())
                        {
                            IDbCommand addPoxy = createDatabaseCommandFromAttribute("symetro.dm_pix_add_server_710", typeof(EditDocumentServer));
                            addPoxy.CommandType = CommandType.StoredProcedure;

                            addCommandParameter(addPoxy, "@protocol", ds.Protocol);
                            addCommandParameter(addPoxy, "@port", ds.Port);
                            addCommandParameter(addPoxy, "@server_name", ds.ServerName);
                            addCommandParameter(addPoxy, "@path", ds.Path);
                            addCommandParameter(addPoxy, "@description", ds.Description);
                            addCommandParameter(addPoxy, "@in_use", ds.InUse?"T":"F");
                            addCommandParameter(addPoxy, "@priority", ds.Priority);
                            // The new ID is returned through an output parameter, but this code
                            // does not copy it back onto the definition.
                            IDataParameter outputIdParam = addCommandParameter(addPoxy, "@server_id", null,
                                System.Data.ParameterDirection.Output); 
                            outputIdParam.DbType = System.Data.DbType.Int32;
                            Cache.CurrentDatabase.ExecuteNoResult(addPoxy);

                            trans.Commit();

                            // Flags are cleared only after the commit, so a failed insert leaves
                            // the definition still marked new.
                            ds.ClearChangeFlags();
                        }
                        break;

                    case DocumentServerDefinition.DocumentServerState.Updated:
                        using (DatabaseTransaction trans = new DatabaseTransaction())
                        {
                            IDbCommand updatePoxy = createDatabaseCommandFromAttribute("symetro.dm_pix_update_server_710", typeof(EditDocumentServer));
                            updatePoxy.CommandType = CommandType.StoredProcedure;

                            addCommandParameter(updatePoxy, "@server_id", ds.ID);
                            addCommandParameter(updatePoxy, "@protocol", ds.Protocol);
                            addCommandParameter(updatePoxy, "@port", ds.Port);
                            addCommandParameter(updatePoxy, "@server_name", ds.ServerName);
                            addCommandParameter(updatePoxy, "@path", ds.Path);
                            addCommandParameter(updatePoxy, "@description", ds.Description);
                            addCommandParameter(updatePoxy, "@in_use", ds.InUse ? "T" : "F");
                            addCommandParameter(updatePoxy, "@priority", ds.Priority);
                            Cache.CurrentDatabase.ExecuteNoResult(updatePoxy);
                
                            trans.Commit();

                            ds.ClearChangeFlags();
                        }
                        break;
                }
            }

            return succeeded;
        } 		

		public EditDocumentServer()
		{
            // Ensures the shared cache is loaded before any definition is selected or created.
            DocManagementCache.Populate();
		}

        public void RefreshServerList()
        {
            DocManagementCache.Refresh();
        }


		public bool Select(DocumentServerDefinition poxy)
		{
			bool definitionExists = false;

			Definition = poxy;

			//Create one anyway in case of programming error.
			if(Definition == null) 
			{
				// A null argument gives an empty definition instead, so Valid and Changed work on
				// it while the method still returns false.
				Definition = new SYMETRODocumentServerDefinition();
			}
			else
			{
				definitionExists = true;
			}

			return definitionExists;
		}

		public bool CreateNew()
		{
			Definition = new SYMETRODocumentServerDefinition();
			// The new definition joins the shared cache at once, so it is written by the next Save
			// even if the caller abandons it.
			SYMETRO.Entities.DocManagementCache.ServerDefinitions.Add(Definition);

			return true;
		}

		public bool Save()
		{
			bool saved;
 
            saved = Save(SYMETRO.Entities.DocManagementCache.ServerDefinitions);
            // This reloads only the definition cache; the static server list in DocumentServers
            // keeps its old proxies until its own RefreshServerList runs.
            RefreshServerList();
            return saved;
		}

        public bool Delete(DocumentServerDefinition poxy)
        {
            // This only marks the definition; the database row is dropped by the next Save.
            poxy.Delete();
            return true;
        }

		public void Undo()
		{
			if(Definition != null)
			{
				Definition.UndoChanges();
			}
		}

		/********************************
		 * IValidateable Implementation
		 ********************************/

		/// <summary>	
		/// Delegate validation to Entity.
		/// </summary>
		/// <returns>True if Entity is Valid.</returns>
		public bool Valid()
		{
			// No definition selected counts as valid, so an empty dialog can be closed.
			return Definition == null || Definition.Valid(); //Clear dialog or entity is valid.
		}

		/// <summary>	
		/// Delegate call to entity.
		/// </summary>
		public void ClearChangeFlags() 
		{
			if(Definition != null)
				Definition.ClearChangeFlags();
		}
		
		/// <summary>	
		/// Delegate call to entity.
		/// </summary>
		public bool Changed() 
		{
			return (Definition != null && Definition.Changed());
		}

	}

}
