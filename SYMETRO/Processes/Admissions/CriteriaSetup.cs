/*
 * Drives the editing of one admissions criterion. It loads criteria lists, aspect templates and
 * single criteria from stored procedures, and it adds, updates or removes lookup items in memory.
 * Save wraps the current criterion in a one-item Criteria collection and writes it to Latin-1 XML.
 * It then runs the save procedure inside a transaction and reloads the criterion from the returned
 * rows, unless the criterion was marked for deletion. The Criterion setter records the runtime
 * type name, so Changed can detect a switch of criterion subclass even when no field changed.
 * Criterion types are fetched once and then reused.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;

using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using SYMETRO.Processes.Admissions;

#endregion using directives

namespace SYMETRO.Processes.Admissions
{
	/// <summary>
	/// Summary description for CriteriaSetup.
	/// </summary>
	public class CriteriaSetup : AdmissionsProcessBase
	{
		/// <summary>
		/// Index of the result table read by GetCriterionTypes and GetTemplate; both read the first
		/// table.
		/// </summary>
		const int CRITERION_TABLE = 0;

		/// <summary>
		/// Used for the save the body of the xml.
		/// </summary>
		private const string ENCODING_LATIN1 = "ISO-8859-1";

        /// <summary>
        /// Unique process name
        /// </summary>
        private static readonly string m_ProcessName = "ADMSetupCriterion";
        /// <summary>
        /// Process exception messages
        /// </summary>
        private static readonly string m_ProcessExceptionMsg = "You do not have rights to setup Admission Policies";

		/// <summary>
		/// Runtime type name captured on every assignment to Criterion; Changed compares against
		/// it, so replacing the criterion with one of another subclass counts as a change.
		/// </summary>
		private string m_OriginalCriterionType = string.Empty;
		
		/// <summary>
		/// Filled lazily by GetCriterionTypes on its first successful call and reused afterwards;
		/// stays null while that query fails or returns no tables.
		/// </summary>
		private CriterionTypes m_CriterionTypes;
		
		/// <summary>
		/// Criterion
		/// </summary>
		private SYMETRO.Entities.Admissions.AbstractCriterion m_Criterion;
		private Criteria m_Criteria;

		private AspectTemplates m_AspectTemplates;

		public CriteriaSetup() : base()
		{
			// Adds the duplicate-entity exception type to the database layer's registered list;
			// Save catches this type and reports a duplicate as a validation error.
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicateEntity));
		}

        protected override void CheckProcessPermissions()
        {
            // Throws when the cache reports the ADMSetupCriterion process as unavailable, which
            // blocks use of this process.
            if (!Cache.ProcessAvailable(m_ProcessName))
            {
                throw new ProcessUnavailableException(m_ProcessExceptionMsg);
            }
        } // CheckProcessPermissions()


		/// <summary>
		/// Gets and sets the criterion
		/// </summary>
		public AbstractCriterion Criterion
		{
			get
			{
				return m_Criterion;
			}
			// Each assignment, including those inside populateCriterion and the lookup-item
			// methods, resets the recorded type name; null resets it to empty.
			set
			{
				m_Criterion = value;

				if (m_Criterion != null)
				{
					m_OriginalCriterionType = m_Criterion.GetType().Name;
				}
				else
				{
					m_OriginalCriterionType = string.Empty;
				}
			}
		}

		public Criteria Criteria
		{
			get
			{
				return m_Criteria;
			}
		}

		public AspectTemplates AspectTemplates
		{
			get
			{
				return m_AspectTemplates;
			}
		}

		public bool Changed()
		{
			// With no criterion the result is unchanged; otherwise it is a field change reported
			// by the criterion, or a type differing from the one recorded at the last assignment.
			bool changed = (Criterion != null) ? Criterion.Changed() || (Criterion.GetType().Name != m_OriginalCriterionType) : false;
			return changed;
		}

		public bool Valid()
		{
			// An absent criterion counts as valid here.
			bool valid = (Criterion != null) ? Criterion.Valid() : true;
			return valid;
		}

	
		[DatabaseCommandCreator.DatabaseCommand("symetro.adm_pix_CriterionSetupSave")]
		public ValidationErrors Save()
		{
			ValidationErrors errors = new ValidationErrors();
			// Weighting and priority are made optional before validation, so a criterion saved on
			// its own can pass Valid without them.
			Criterion.WeightingAttribute.Required = false;
			Criterion.PriorityAttribute.Required = false;
			if (Criterion.Valid())
			{
				// A criterion without a type list is given the cached list from GetCriterionTypes
				// before it is serialised.
				if (Criterion.Types == null)
				{
					GetCriterionTypes();
					Criterion.Types = m_CriterionTypes;
				}
				Criteria criteria = new Criteria();
				criteria.Add(Criterion);
				// The criterion is serialised through a one-item collection, with temporary ids
				// assigned before GenerateXml runs.
				criteria.AssignTemporaryIds();
				if (errors.Count == 0)
				{
					// Writer and decoder share the ISO-8859-1 encoding, so the XML declaration
					// matches the decoded string. Flush and Close write all bytes out first, and
					// MemoryStream.ToArray still works after the stream is closed.
					Encoding encoder = Encoding.GetEncoding(ENCODING_LATIN1);
					MemoryStream memoryStream = new MemoryStream();
					XmlTextWriter xmlWriter = new XmlTextWriter(memoryStream, encoder);
					xmlWriter.WriteStartDocument(true);
					criteria.GenerateXml(xmlWriter);
					xmlWriter.WriteEndDocument();
					xmlWriter.Flush();
					xmlWriter.Close();
					memoryStream.Close();
					string policyXml = encoder.GetString(memoryStream.ToArray());

					IDbCommand dbCommand = base.createDatabaseCommandFromAttribute();
					dbCommand.CommandType = CommandType.StoredProcedure;
					DatabaseCommandCreator.addCommandParameter(dbCommand, "@xml", policyXml);
					// If the procedure throws the duplicate exception, Commit and ClearChangeFlags
					// are skipped, so the edits stay flagged as changed.
					using (DatabaseTransaction transaction = new DatabaseTransaction())
					{
						try
						{
							DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
							// For a criterion marked for deletion the returned data is not read;
							// otherwise populateCriterion replaces Criterion with the first row
							// the procedure returns.
							if (Criterion.State != enumEntityState.PersistedForDeleting)
							{
								populateCriterion(ds);
							}
							transaction.Commit();
							// Clears the flags on whichever object Criterion now holds, either the
							// reloaded copy or the deleted one.
							Criterion.ClearChangeFlags();
						}
						catch (DatabaseExceptionDuplicateEntity e)
						{
							// A duplicate is shown as a warning and returned as a validation error
							// instead of propagating; other exception types are not caught here.
							Cache.StatusMessage(e.Message, UserMessageEventEnum.Warning);
							errors.Add(new ValidationError(e.Message, typeof(CriteriaSetup).Name, this));
						}
					}
				}
			}
			else
			{
				errors.Add(new ValidationError("The criterion is not valid.", typeof(CriteriaSetup).Name, this));
			}
			return errors;
		}

		/// <summary>
		/// Dispose of a criterion
		/// </summary>
		public void DisposeEntity()
		{
			// Drops the reference without going through the setter, so m_OriginalCriterionType
			// keeps the last type name until Criterion is next assigned.
			this.m_Criterion = null;
		}

		public void UndoChanges()
		{
			Criterion.UndoChanges();
		}

		[DatabaseCommandCreator.DatabaseCommand("symetro.adm_pix_GetCriterionTypes")]
		public CriterionTypes GetCriterionTypes()
		{
			if (m_CriterionTypes == null)
			{
				try
				{
					IDbCommand dbCommand = base.createDatabaseCommandFromAttribute();
					dbCommand.CommandType = CommandType.StoredProcedure;

					DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
					if (dataSet != null && dataSet.Tables.Count > 0)
					{
						m_CriterionTypes = new CriterionTypes(dataSet.Tables[CRITERION_TABLE]);
					}
				}
				catch (Exception exception)
				{
					// The error is shown as a status message and the field stays null, so the
					// caller gets null and the next call runs the query again.
					Cache.StatusMessage(exception.Message, UserMessageEventEnum.Attention);
				}
			}
			return m_CriterionTypes;
		}
		
		[DatabaseCommandCreator.DatabaseCommand("symetro.adm_pix_GetAspect")]
		private Aspects GetAspects(int template_id)
		{
			try
			{
				IDbCommand dbCommand = base.createDatabaseCommandFromAttribute();
				dbCommand.CommandType = CommandType.StoredProcedure;
				DatabaseCommandCreator.addCommandParameter(dbCommand, "@template_id", template_id);
					
				DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
				// An empty Aspects is returned when the procedure yields no tables; null is
				// returned only after an exception has been reported.
				Aspects aspects = new Aspects();
				if (dataSet != null && dataSet.Tables.Count > 0)
				{
					aspects = new Aspects(dataSet.Tables[0]);
				}
				return aspects;
			}
			catch (Exception exception)
			{
				Cache.StatusMessage(exception.Message, UserMessageEventEnum.Attention);
				return null;
			}
		}

		[DatabaseCommandCreator.DatabaseCommand("symetro.adm_pix_GetTemplate")]
		public AspectTemplate GetTemplate(int aspect_id)
		{
			try
			{
				IDbCommand dbCommand = base.createDatabaseCommandFromAttribute();
				dbCommand.CommandType = CommandType.StoredProcedure;
				DatabaseCommandCreator.addCommandParameter(dbCommand, "@aspect_id", aspect_id);
					
				DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
				AspectTemplate aspectTemplate = new AspectTemplate();
				if (dataSet != null && dataSet.Tables.Count > 0)
				{
					// Reads only the first row, and an empty first table throws, which is reported
					// and yields null. The template's aspects come from a second query by its id
					// before it is marked persisted.
					aspectTemplate = new AspectTemplate(dataSet.Tables[CRITERION_TABLE].Rows[0]);
					Aspects aspects	= GetAspects(aspectTemplate.IDAttribute.Value);
					aspectTemplate.Aspects = aspects;
					aspectTemplate.SetPersisted();
				}
				return aspectTemplate;
			}
			catch (Exception exception)
			{
				Cache.StatusMessage(exception.Message, UserMessageEventEnum.Attention);
				return null;
			}
		}


		[DatabaseCommandCreator.DatabaseCommand("symetro.adm_pix_GetAspectTemplates")]
		public void AddAspectTemplatesToProcess()
		{
			try
			{
				IDbCommand dbCommand = base.createDatabaseCommandFromAttribute();
				dbCommand.CommandType = CommandType.StoredProcedure;

				DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
				// The collection is replaced before the result is checked, so a result with no
				// tables leaves an empty, non-null list. Each template then costs one GetAspects
				// query, and a failed query leaves that template's Aspects null.
				m_AspectTemplates = new AspectTemplates();
				if (dataSet != null && dataSet.Tables.Count > 0)
				{
					m_AspectTemplates.Populate(dataSet.Tables[0]);
					foreach (AspectTemplate template in m_AspectTemplates)
					{
						template.Aspects = GetAspects(template.IDAttribute.Value);
					}
				}
			}
			catch (Exception exception)
			{
				Cache.StatusMessage(exception.Message, UserMessageEventEnum.Attention);
				
				m_Criteria = null;
			}
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="startsWith"></param>
		/// <param name="active"></param>
		/// <param name="type"></param>
		[DatabaseCommandCreator.DatabaseCommand("symetro.adm_pix_GetCriteriaSearch")]
		public void AddCriteriaToProcess(string startsWith, int active, string type)
		{
			try
			{
				IDbCommand dbCommand = base.createDatabaseCommandFromAttribute();
				dbCommand.CommandType = CommandType.StoredProcedure;

				// The name prefix, active status and type filters pass straight to the search
				// procedure.
				DatabaseCommandCreator.addCommandParameter(dbCommand, "@nameStartsWith", startsWith);
				DatabaseCommandCreator.addCommandParameter(dbCommand, "@activeStatus", active);
				DatabaseCommandCreator.addCommandParameter(dbCommand, "@type", type);
				
				DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
				m_Criteria = new Criteria();
				m_Criteria.Populate(dataSet.Tables[0]);
			}
			catch (Exception exception)
			{
				Cache.StatusMessage(exception.Message, UserMessageEventEnum.Attention);
				
				// On any failure the list becomes null, so callers need to check Criteria before
				// use.
				m_Criteria = null;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="iId"></param>
		[DatabaseCommandCreator.DatabaseCommand("symetro.adm_pix_GetCriterion")]
		public void Load(int iId)
		{
			// Unlike the other loaders, this method catches no errors; they propagate to the
			// caller.
			IDbCommand dbCommand = base.createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(dbCommand, "@criterion_id", iId);
			
			DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);
			populateCriterion(dataSet);
		}

		/// <summary>
		/// Populates a domain object from a store procedure result set
		/// </summary>
		/// <param name="dataSet"></param>
		private void populateCriterion(DataSet dataSet)
		{
			// Only the first criterion of the first table is used. Assigning through the setter
			// records its type name before the change flags are cleared.
			Criteria criteria = new Criteria(dataSet.Tables[0]);
			Criterion = criteria[0];

			// Reset the state and the changed flags:
			m_Criterion.ClearChangeFlags();
		}

		public bool DeleteCriterion()
		{
			// Marking the criterion as deleted makes Save skip the reload. Deletion counts as
			// successful when Save returns no errors.
			Criterion.SetDeleted();

			ValidationErrors errors = Save();

			bool deleted = (errors.Count == 0);
			return deleted;
		}

		/// <summary>
		/// Deletes the selected item from the Lookup Criterion
		/// </summary>
		/// <param name="lookupItem"></param>
		public void DeleteLookupItem(LookupItem lookupItem)
		{
			LookupCriterion lookupCriterion = (LookupCriterion)Criterion;

			// An item on a criterion that was never saved is simply removed; otherwise the item is
			// kept and marked deleted, to be sent with the next Save.
			if (lookupCriterion.State == enumEntityState.New)
			{
				lookupCriterion.LookupItems.Remove(lookupItem);
			}

			else
			{
				lookupItem.SetDeleted();
			}

			Criterion = lookupCriterion;
		}

		/// <summary>
		/// Check to see if the Criterion is Associated with any Admission Policy
		/// </summary>
		/// <returns></returns>
		[DatabaseCommandCreator.DatabaseCommand("symetro.adm_pix_CriterionAssociatedWithPolicy")]
		public bool IsCriterionAssociatedWithPolicy()
		{
			bool assined = false;
			try
			{
				IDbCommand dbCommand = base.createDatabaseCommandFromAttribute();
				dbCommand.CommandType = CommandType.StoredProcedure;
				DatabaseCommandCreator.addCommandParameter(dbCommand, "@criterion_id", Criterion.IDAttribute.Value);

				DataSet dataSet = Cache.CurrentDatabase.RetrieveDataSet(dbCommand);

				if (dataSet != null && dataSet.Tables.Count > 0)
				{
					DataTable dataTable = dataSet.Tables[0];
					// Reads the criterion_exists flag from the first row; any error, including an
					// empty table, is reported and answered as false.
					assined = (bool)dataTable.Rows[0]["criterion_exists"];
				}
			}
			catch (Exception exception)
			{
				Cache.StatusMessage(exception.Message, UserMessageEventEnum.Attention);
				return false;
			}
			return assined;
		}

		/// <summary>
		/// Add a criterion lookup item to the list of LookupItems for the Lookup Criterion
		/// </summary>
		/// <param name="lookupItem"></param> The newly added Item
		/// <returns></returns>
		public ValidationErrors AddLookupCriterion(LookupItem lookupItem)
		{
			LookupCriterion lookupCriterion = (LookupCriterion)Criterion;

			if (lookupCriterion == null)
			{
				lookupCriterion = new LookupCriterion();
			}

			// populates the criterion in case changed by the user
			lookupCriterion.ID = Criterion.IDAttribute.Value;
			lookupCriterion.Name = Criterion.NameAttribute.Value;
			lookupCriterion.Description = Criterion.DescriptionAttribute.Value;
			lookupCriterion.LookupItems.Add(lookupItem);

			ValidationErrors validationErrors = new ValidationErrors();
			// The whole item list is validated with the new item in it, so an error on any
			// existing item also rejects the new one.
			lookupCriterion.LookupItems.ValidationErrors(validationErrors);
			
			// remove the item if it fails validations
			if (validationErrors.Count != 0)
			{
				lookupCriterion.LookupItems.Remove(lookupItem);
			}

			// The setter records LookupCriterion as the type name, and Changed compares against it
			// from here on.
			Criterion = lookupCriterion;
			return validationErrors;
		}

		/// <summary>
		/// Update a Criterion Lookup Item for the Lookup Criterion
		/// </summary>
		/// <param name="lookupItem"></param> The Item with updated values
		/// <returns></returns>
		public ValidationErrors UpdateLookupCriterion(LookupItem lookupItem)
		{
			int index = 0;
			LookupCriterion lookupCriterion = (LookupCriterion)Criterion;

			// loop through the items in the criterion to find the item, update it and jump out of the loop
			while (index < lookupCriterion.LookupItems.Count)
			{
				LookupItem item = lookupCriterion.LookupItems[index];

				// Replace the original item with the new item
				if (lookupItem.IDAttribute.Value == item.IDAttribute.Value)
				{
					item.Description = lookupItem.DescriptionAttribute.Value;
					item.ItemValue = lookupItem.ItemValueAttribute.Value;
					index = lookupCriterion.LookupItems.Count;
				}
				index++;
			}

			ValidationErrors validationErrors = new ValidationErrors();
			// The list is validated after the update, and the update is kept even when errors are
			// returned.
			lookupCriterion.LookupItems.ValidationErrors(validationErrors);

			Criterion = lookupCriterion;
			return validationErrors;
		}
	}
}
