/*
 * Edits one superannuation record held in a SuperannuationSchema. Load fills it from a stored
 * procedure, or CreateSuperannuation starts a new one; Save then validates it and sends it to the
 * insert or the update procedure according to the record's State. Both writes send the header
 * fields along with the record's values, serialised as an XML parameter, and run inside a
 * DatabaseTransaction. On success they replace the held schema with what the procedure returns and
 * set the entity-side ServiceTermCache.DataChanged flag. Permission checks gate each write, and
 * the caught database exceptions become validation errors on the schema instead of propagating.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes {
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Type)]

	public sealed class EditSuperannuation : AbstractProcess {
		private const string CHANGES_TO_SAVE = "There are no changes to save";

		/// <summary>
		/// Runs once before the type is first used, adding the two exception types that insert and
		/// update catch to DatabaseException's registered list.
		/// </summary>
		static EditSuperannuation()
		{
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionUpdateSuperannuation));
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionInsertSuperannuation));
		}
		#region Properties

		private SuperannuationSchema superannuation;
		/// <summary>
		/// Every other method works on this one field, and Save dereferences it, so Load,
		/// CreateSuperannuation or this setter must run before Save.
		/// </summary>
		public SuperannuationSchema Superannuation {
			get { return superannuation; }
			set {
				superannuation = value;
			}
		}

		#endregion

		#region Methods

		public void Clear() {
			CreateSuperannuation();
		}

		/// <summary>
		/// Setting State to Created is what makes Save choose insert rather than update.
		/// </summary>
		public void CreateSuperannuation() {
			superannuation = null;
			superannuation = new SuperannuationSchema();
			superannuation.State = ServiceTermStateEnum.Created;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.per_pix_EditSuperannuation_Load")]
		public void Load(int superannuationID){
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			addCommandParameter(cmd, "@superannuation_id", superannuationID);
			DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd);
			superannuation = new SuperannuationSchema();
			// Only a positive ID populates the schema; for zero or a negative ID the returned
			// tables are ignored and an empty schema is kept.
			if (superannuationID > 0) {
				superannuation.Populate(ds.Tables);
				superannuation.SuperannuationValues.ReadOnly = base.ReadOnly;
			}
			// Clearing the change flag makes the loaded data the baseline, so Save reports no
			// changes until something is edited.
			superannuation.ClearChangeFlag();
		}

		public void Delete() {
		}

		public bool Save(){
			bool result = false;
			// A read-only process or a failed validation returns false with no new message; a
			// valid but unchanged record instead gets the "no changes" error.
			if (!base.ReadOnly && this.superannuation.Valid()) {
				if (!superannuation.Changed()) {
					superannuation.ValidationErrors.Add(new ValidationError(CHANGES_TO_SAVE, "", null));
					return false;
				}
				if (ServiceTermStateEnum.Created == superannuation.State) {
					result = insert();
				}
				else {
					result = update();
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.per_pix_EditSuperannuation_Insert")]
		private bool insert()
		{
			// Creating needs both the EditSuperannuation and ManageSuperannuation processes to be
			// available, which is stricter than editing.
			if (false == CanCreateSuperannuation())
			{
				return false;
			}
			bool result = false;
			try
			{
				IDbCommand cmd = createDatabaseCommandFromAttribute();
				cmd.CommandType = CommandType.StoredProcedure;
				addCommandParameter(cmd, "@superannuation_code", superannuation.Code);
				addCommandParameter(cmd, "@superannuation_description", superannuation.Description);
				addCommandParameter(cmd, "@imported", this.superannuation.Imported);
				addCommandParameter(cmd, "@xml_superannuation_value", getSuperannuationValuesSaveXML());
				using (DatabaseTransaction t = new DatabaseTransaction())
				{
					DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd, false);
					t.Commit();
					// If the procedure returns no rows, the schema is not reloaded, but its change
					// flag is still cleared and the insert still counts as a success.
					if (ds.Tables[0].Rows.Count > 0)
					{
						superannuation = new SuperannuationSchema();
						superannuation.Populate(ds.Tables);
						superannuation.SuperannuationValues.ReadOnly = base.ReadOnly;
					}
					superannuation.ClearChangeFlag();
					SYMETRO.Entities.ServiceTermCache.DataChanged = true;
					result = true;
				}
			}
			catch (DatabaseExceptionInsertSuperannuation ex)
			{
				Cache.StatusMessage(ex.Message, UserMessageEventEnum.Warning);
				ValidationError error = new ValidationError(ex.Message, "DatabaseExceptionInsertSuperannuation", this.superannuation);
				this.superannuation.ValidationErrorsAll.Add(error);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.per_pix_EditSuperannuation_Update")]
		private bool update()
		{
			if (!CanEditSuperannuation())
			{
				return false;
			}
			bool result = false;
			try
			{
				IDbCommand cmd = createDatabaseCommandFromAttribute();
				cmd.CommandType = CommandType.StoredProcedure;
				addCommandParameter(cmd, "@superannuation_id", superannuation.ID);
				addCommandParameter(cmd, "@superannuation_code", superannuation.Code);
				addCommandParameter(cmd, "@superannuation_description", superannuation.Description);
				addCommandParameter(cmd, "@rowversion", superannuation.RowVersion);
				addCommandParameter(cmd, "@imported", superannuation.Imported);
				addCommandParameter(cmd, "@xml_superannuation_value", getSuperannuationValuesSaveXML());
				using (DatabaseTransaction t = new DatabaseTransaction())
				{
					DataSet ds = Cache.CurrentDatabase.RetrieveDataSet(cmd, false);
					t.Commit();
					// Unlike insert, update succeeds only when the procedure returns a row; with
					// no rows, the change flags are kept and false is returned.
					if (ds.Tables[0].Rows.Count > 0)
					{
						superannuation = new SuperannuationSchema();
						superannuation.Populate(ds.Tables);
						superannuation.SuperannuationValues.ReadOnly = base.ReadOnly;
						superannuation.ClearChangeFlag();
						SYMETRO.Entities.ServiceTermCache.DataChanged = true;
						result = true;
					}
				}
			}
			catch (DatabaseExceptionUpdateSuperannuation ex)
			{
				Cache.StatusMessage(ex.Message, UserMessageEventEnum.Warning);
				// The change flag is cleared before the error is attached, so Changed() reports
				// false until the user edits the record again.
				this.Superannuation.ClearChangeFlag();
				ValidationError error = new ValidationError(ex.Message, "DatabaseExceptionUpdateSuperannuation", this.superannuation);
				this.superannuation.ValidationErrorsAll.Add(error);
			}
			return result;
		}
		#endregion

		#region superannuation value save xml
		/// <summary>
		/// The order must match the seven positions that buildSuperannuationValueSaveXML fills in
		/// args.
		/// </summary>
		private string[] superannuationValueSaveXMLColumnNames = new string[] {
			"superannuation_value_id",
			"superannuation_id",
			"superannuation_code",
			"application_date",
			"value",
			"imported",
			"status"
		};
		#endregion

		/// <summary>
		/// Creates the xml 
		/// </summary>
		private string getSuperannuationValuesSaveXML() {
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			// Deleted values are left out of the XML entirely, while Removed values are still sent
			// with their ID and status.
			foreach(SuperannuationValue supValue in this.Superannuation.SuperannuationValues.Value) {
				if (!(supValue.State == ServiceTermStateEnum.Deleted)) {
					buildSuperannuationValueSaveXML(supValue, xmlParameter);
				}
			}
			return xmlParameter.XMLContent(superannuationValueSaveXMLColumnNames);

		}

		public void buildSuperannuationValueSaveXML(SuperannuationValue supValue, DatabaseXMLParameter xmlParameter) {
			object[] args = new object[7];
			args[0] = supValue.ID;
			// A Removed value carries only its ID and status; for example, ID 42 becomes [42,
			// null, null, null, null, null, status string].
			if (supValue.State != ServiceTermStateEnum.Removed) {
				args[1] = supValue.SuperannuationId;
				args[2] = supValue.SuperannuationCode;
				args[3] = supValue.ApplicationDate;
				args[4] = supValue.TheValue;
				// Imported is written as 1 or 0.
				args[5] = supValue.Imported ? 1 : 0;
			}
			args[6] = ServiceTermUtilities.ConvertStateToString(supValue.State);
			xmlParameter.AppendData(args);
		}

        #region Security
        /// <summary>
        /// Returns false when there is no permission entry, when the entry is read-only or when
        /// either process is unavailable, and also requires update permission on the Superannuation
        /// information domain.
        /// </summary>
        public static Boolean CanCreateSuperannuation()
        {
			ProcessPermission permission = Cache.ProcessPermissions.Item("EditSuperannuation");
            Boolean permitted = !(null == permission || permission.ReadOnly || !Cache.ProcessAvailable("EditSuperannuation") || !Cache.ProcessAvailable("ManageSuperannuation"));
            return permitted && Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.Superannuation);
        }

        public static Boolean CanEditSuperannuation()
        {
            ProcessPermission permission = Cache.ProcessPermissions.Item("EditSuperannuation");
            Boolean permitted = !(null == permission || permission.ReadOnly || !Cache.ProcessAvailable("EditSuperannuation"));
            return permitted && Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.Superannuation);
        }
        #endregion security
    }
}
