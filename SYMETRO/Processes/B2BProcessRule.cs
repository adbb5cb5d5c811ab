using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Processes related to request for processing rule changes.
	/// </summary>
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.CCS)]
	public sealed class B2BProcessRule : AbstractProcess
	{
		private const string NO_CHANGES_TO_SAVE = "There are no changes to save";

		#region Properties

		// The B2B entities
		private SYMETRO.Entities.B2BEntitys b2bEntitys = new SYMETRO.Entities.B2BEntitys();
		public SYMETRO.Entities.B2BEntitys B2BEntitys
		{
			get { return b2bEntitys; }
		}


		#endregion

		#region Methods - public

		// Constructor.
		public B2BProcessRule()
		{
			// Cache used in save
			P7B2BEmployeeCache.Populate();
		}

		/// <summary>
		/// Load data into the B2BEntities collection.
		/// </summary>
		[DatabaseCommandCreator.DatabaseCommand("symetro.per_pix_B2BProcessRule_Load")]
		public void Load()
		{
			// Any previously loaded entities are dropped first, so calling Load again replaces the
			// collection rather than appending to it.
			B2BEntitys.Clear();

			System.Data.IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = System.Data.CommandType.StoredProcedure;
			System.Data.DataSet data = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(dbCommand);

			foreach (System.Data.DataRow row in data.Tables[0].Rows)
			{
				// Table 0 holds one row per entity; table 1 is passed whole to every entity built
				// from a row.
				b2bEntitys.Add(new SYMETRO.Entities.B2BEntity(row, data.Tables[1]));
			}
		}

		/// <summary>
		/// Save all changes made to B2B Entity processing rules.
		/// </summary>
		/// <returns>whether or not the save was successful.</returns>
		public bool Save()
		{
			bool result = false;

			// Nothing is saved for a read-only user or when any entity fails validation; both
			// cases return false without adding the no-changes message.
			if (ReadOnly == false && B2BEntitys.IsValid())
			{
				// An unchanged collection is reported through ValidationErrors rather than a
				// database call, so the caller sees a reason for the false result.
				if (!B2BEntitys.IsChanged())
				{
					B2BEntitys.ValidationErrors.Add(new SYMETRO.Entities.ValidationError(NO_CHANGES_TO_SAVE, "", null));
					return false;
				}
				result = update();
			}
			return result;
		}

		#endregion

		#region Methods - private

		/// <summary>
		/// Update database with new data.
		/// </summary>
		/// <returns>whether or not the update was successful.</returns>
		[DatabaseCommandCreator.DatabaseCommand("symetro.per_pix_B2BProcessRule_Update")]
		private bool update()
		{
			bool result = false;

			try
			{
				System.Data.IDbCommand dbCommand = createDatabaseCommandFromAttribute();
				dbCommand.CommandType = System.Data.CommandType.StoredProcedure;
				DatabaseCommandCreator.addCommandParameter(dbCommand, "@B2BEntitysXML", getB2BEntitiesSaveXML());

				using (DatabaseTransaction transaction = new DatabaseTransaction())
				{
					System.Data.DataSet Ds = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(dbCommand, false);
					// The commit happens before the returned rows are read, so an empty result
					// still leaves the update committed while Save reports false.
					transaction.Commit();
					if (Ds.Tables[0].Rows.Count > 0)
					{
						b2bEntitys.Clear();
						foreach (System.Data.DataRow row in Ds.Tables[0].Rows)
						{
							// Rows returned by the update replace the existing collection,
							// which is cleared first.
							b2bEntitys.Add(new SYMETRO.Entities.B2BEntity(row, Ds.Tables[1]));
						}

						result = true;
					}
				}
			}
			catch (SYMETRO.Entities.DatabaseException exception)
			{
				SYMETRO.Entities.Cache.StatusMessage(exception.Message, SYMETRO.Entities.UserMessageEventEnum.ERROR);
			}

			return result;
		}

		/// <summary>
		/// Build XML data containing B2BEntity details.
		/// </summary>
		/// <returns>The XML string containing B2BEntity details for saving.</returns>
		private string getB2BEntitiesSaveXML()
		{
			SYMETRO.Entities.DatabaseXMLParameter xmlParameter = new SYMETRO.Entities.DatabaseXMLParameter();

			foreach (SYMETRO.Entities.B2BEntity b2bEntity in b2bEntitys)
			{
				// Only entities whose state is not UNCHANGED are written, so the XML holds just
				// the edited rules.
				if (b2bEntity.State != SYMETRO.Entities.B2BEntityStateEnum.UNCHANGED)
				{
					buildB2BEntitySaveXML(b2bEntity, xmlParameter);
				}
			}

			// Each appended entry pairs values in this column order: entity ID first, processing
			// rule id second.
			return xmlParameter.XMLContent(new string[] { "bb_per_entity_id", "processing_rule_id" });
		}

		/// <summary>
		/// Add the request for processing rule change to the XML string when updating.
		/// </summary>
		/// <param name="b2bEntity">The B2BEntity.</param>
		/// <param name="xmlParameter">The XMLParameter to which we'll add the B2BEntity for saving.</param>
		private void buildB2BEntitySaveXML(SYMETRO.Entities.B2BEntity b2bEntity, SYMETRO.Entities.DatabaseXMLParameter xmlParameter)
		{
			if (b2bEntity.State != SYMETRO.Entities.B2BEntityStateEnum.UNCHANGED)
			{
				xmlParameter.AppendData(b2bEntity.ID, b2bEntity.GetProcessingRuleId());
			}
		}

		#endregion

		#region Authorisation

		public static bool CanUpdateProcessRule()
		{
			SYMETRO.Entities.ProcessPermission processPermission = SYMETRO.Entities.Cache.ProcessPermissions.Item("B2BProcessRule");
			// A missing permission entry counts as read-only, as does a process that is not
			// available.
			bool readOnlyUser = (processPermission == null) || processPermission.ReadOnly || !(SYMETRO.Entities.Cache.ProcessAvailable("B2BProcessRule"));
			// Update also needs permission on the INSTITUTION information domain, even when the
			// process itself is writable.
			return (!readOnlyUser) && SYMETRO.Entities.Cache.InformationDomains.UpdatePermitted(SYMETRO.Entities.InformationDomainEnum.INSTITUTION);

		}

		#endregion
	}
	
}
