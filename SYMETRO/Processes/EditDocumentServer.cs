/*
 * Edits the cached document server definitions and writes them back to the database. Save walks
 * the given collection and picks one stored procedure per definition by its ServerState: drop for
 * Deleted, add for New, update for Updated; any other state is skipped, as the switch has no
 * default. The instance methods pick or create a Definition, and CreateNew also adds it to the
 * shared cache collection. Save then persists that whole collection and refreshes the cache.
 * Validation and change tracking pass through to Definition, treating null as valid and unchanged.
 */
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
		/// The definition being edited. Select and CreateNew set it, and Undo, Valid,
		/// ClearChangeFlags and Changed act on it.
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
            bool succeeded = true;

            // The foreach casts each item to SYMETRODocumentServerDefinition, so an item of any
            // other type throws InvalidCastException.
            foreach(SYMETRODocumentServerDefinition serverDefinition in serverCollection)
            {
                switch(serverDefinition.ServerState)
                {
                    case DocumentServerDefinition.DocumentServerState.Deleted:
                        // Each definition gets its own transaction. If a later definition throws,
                        // the earlier ones are already committed and stay saved.
                        using (DatabaseTransaction trans = new DatabaseTransaction())
                        {
                            IDbCommand dropCommand = createDatabaseCommandFromAttribute("symetro.dm_pix_drop_server", typeof(EditDocumentServer));
                            dropCommand.CommandType = CommandType.StoredProcedure;
                            addCommandParameter(dropCommand, "@server_id", serverDefinition.ID);
                            Cache.CurrentDatabase.ExecuteNoResult(dropCommand);
                            trans.Commit();
                        }
                        break;

                    case DocumentServerDefinition.DocumentServerState.New:
                        using (DatabaseTransaction trans = new DatabaseTransaction())
                        {
                            IDbCommand addCommand = createDatabaseCommandFromAttribute("symetro.dm_pix_add_server_710", typeof(EditDocumentServer));
                            addCommand.CommandType = CommandType.StoredProcedure;

                            addCommandParameter(addCommand, "@protocol", serverDefinition.Protocol);
                            addCommandParameter(addCommand, "@port", serverDefinition.Port);
                            addCommandParameter(addCommand, "@server_name", serverDefinition.ServerName);
                            addCommandParameter(addCommand, "@path", serverDefinition.Path);
                            addCommandParameter(addCommand, "@description", serverDefinition.Description);
                            // The in-use flag is sent as the string "T" or "F", not as a boolean.
                            // The update branch below does the same.
                            addCommandParameter(addCommand, "@in_use", serverDefinition.InUse?"T":"F");
                            addCommandParameter(addCommand, "@priority", serverDefinition.Priority);
                            // The output parameter is created with a null value and typed Int32 so
                            // the provider can bind it before execution.
                            IDataParameter outputIdParam = addCommandParameter(addCommand, "@server_id", null,
                                System.Data.ParameterDirection.Output); 
                            outputIdParam.DbType = System.Data.DbType.Int32;
                            Cache.CurrentDatabase.ExecuteNoResult(addCommand);

                            trans.Commit();

                            // Flags are cleared only after Commit, so a definition whose call
                            // threw keeps its flags and is picked up again by the next Save.
                            serverDefinition.ClearChangeFlags();
                        }
                        break;

                    case DocumentServerDefinition.DocumentServerState.Updated:
                        using (DatabaseTransaction trans = new DatabaseTransaction())
                        {
                            IDbCommand updateCommand = createDatabaseCommandFromAttribute("symetro.dm_pix_update_server_710", typeof(EditDocumentServer));
                            updateCommand.CommandType = CommandType.StoredProcedure;

                            addCommandParameter(updateCommand, "@server_id", serverDefinition.ID);
                            addCommandParameter(updateCommand, "@protocol", serverDefinition.Protocol);
                            addCommandParameter(updateCommand, "@port", serverDefinition.Port);
                            addCommandParameter(updateCommand, "@server_name", serverDefinition.ServerName);
                            addCommandParameter(updateCommand, "@path", serverDefinition.Path);
                            addCommandParameter(updateCommand, "@description", serverDefinition.Description);
                            addCommandParameter(updateCommand, "@in_use", serverDefinition.InUse ? "T" : "F");
                            addCommandParameter(updateCommand, "@priority", serverDefinition.Priority);
                            Cache.CurrentDatabase.ExecuteNoResult(updateCommand);
                
                            trans.Commit();

                            serverDefinition.ClearChangeFlags();
                        }
                        break;
                }
            }

            return succeeded;
        } 		

		/// <summary>
		/// Fills the shared cache so that CreateNew and Save have a ServerDefinitions collection to
		/// use.
		/// </summary>
		public EditDocumentServer()
		{
            DocManagementCache.Populate();
		}

        public void RefreshServerList()
        {
            DocManagementCache.Refresh();
        }


		/// <summary>
		/// Adopts the given definition and returns true. On null it uses a fresh definition and
		/// returns false. That fresh definition is not added to the cache, so Save never persists
		/// it.
		/// </summary>
		public bool Select(DocumentServerDefinition poxy)
		{
			bool definitionExists = false;

			Definition = poxy;

			//Create one anyway in case of programming error.
			if(Definition == null) 
			{
				Definition = new SYMETRODocumentServerDefinition();
			}
			else
			{
				definitionExists = true;
			}

			return definitionExists;
		}

		/// <summary>
		/// Unlike Select, the new definition joins the cached collection, so the next Save sends it
		/// to the add procedure.
		/// </summary>
		public bool CreateNew()
		{
			Definition = new SYMETRODocumentServerDefinition();
			SYMETRO.Entities.DocManagementCache.ServerDefinitions.Add(Definition);

			return true;
		}

		/// <summary>
		/// Persists every definition in the cache, not only Definition, then refreshes the cache so
		/// it matches the database.
		/// </summary>
		public bool Save()
		{
			bool saved;
 
            saved = Save(SYMETRO.Entities.DocManagementCache.ServerDefinitions);
            RefreshServerList();
            return saved;
		}

        /// <summary>
        /// No database call happens here. The drop runs in Save for definitions whose state is
        /// Deleted.
        /// </summary>
        public bool Delete(DocumentServerDefinition poxy)
        {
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
			// A null Definition counts as valid so that an empty dialog passes validation.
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
