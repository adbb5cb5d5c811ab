/*
 * Loads, checks and saves a student's Tier4 record. LoadTier4 first makes sure the lookup lists
 * are loaded, then replaces Tier4 with one built from the person's data; SaveTier4 sends three XML
 * parameters in one transaction; UndoTier4 reloads from the stored ID. EditingPermitted reflects
 * update rights on the Tier4HomeOffice domain.
 */
using SYMETRO.Entities;
using System.Data;
using System.Data.SqlClient;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Extends the base functionality of a process.
	/// </summary>
	public class EditStudentNationalityProcess: AbstractProcess
	{
		protected INationality studNationality;

		public Tier4 Tier4 { get; private set; }
		
		public EditStudentNationalityProcess()
		{
			Tier4 = new Tier4();
		}

		public EditStudentNationalityProcess(INationality thisNationality)
		{
			studNationality = thisNationality;
		}
		
		//------------------
		public INationality StudentNationality
		{
			get
			{
				return studNationality;
			}
			set
			{
				studNationality = value;
			}
		}
		//------------------
		public bool EditingPermitted 
		{
			get
			{
				return Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.Tier4HomeOffice);
			}
		}

		[DatabaseCommand("symetro.sta_pix_stud_tier4_load")]
		public bool LoadTier4(int personId)
		{
			bool retVal = false;

			// Runs before Tier4 is replaced, so it checks the lookups of the current Tier4
			// instance.
			checkTier4Lookups();

			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			addCommandParameter(cmd, "@person_id", personId);
			DataSet dataset = Cache.CurrentDatabase.RetrieveDataSet(cmd);
			Tier4 = new Tier4(dataset);
			// Returns the HasTier4 flag of the loaded record, not whether the load ran.
			retVal = Tier4.HasTier4Attribute.Value;
			return retVal;
		}

		[DatabaseCommand("symetro.sta_pix_stud_tier4_save")]
		public bool SaveTier4()
		{
			bool retVal = false;

			// Invalid data is not sent; the validation message is shown and false is returned.
			if(Tier4.Valid())
			{
				DatabaseXMLParameter xParam = new DatabaseXMLParameter();
				DatabaseXMLParameter xParamCas = new DatabaseXMLParameter();
				DatabaseXMLParameter xParamRep = new DatabaseXMLParameter();
				Tier4.GenerateSaveXML(xParam);
				Tier4.GenerateSaveCasXML(xParamCas);
				Tier4.GenerateSaveReportXML(xParamRep);

				IDbCommand cmd = createDatabaseCommandFromAttribute();
				cmd.CommandType = CommandType.StoredProcedure;
				addCommandParameter(cmd, "@person_id", Tier4.IdAttribute);
				// Each XML parameter is written with the column names of its own type.
				addCommandParameter(cmd, "@tier4_xml", xParam.XMLContent(Tier4.GetSaveColumnNames()));
				addCommandParameter(cmd, "@tier4_cas_xml", xParamCas.XMLContent(SYMETRO.Entities.Tier4Cas.GetSaveColumnNames()));
				addCommandParameter(cmd, "@tier4_report_xml", xParamRep.XMLContent(SYMETRO.Entities.Tier4Report.GetSaveColumnNames()));

				try
				{
					using( DatabaseTransaction transaction = new DatabaseTransaction())
					{
						Cache.CurrentDatabase.ExecuteNoResult(cmd);
						transaction.Commit();
						// Change flags are cleared only after the commit.
						Tier4.ClearChangeFlags();
						retVal = true;
					}
				}
				catch(SqlException e)
				{
					// A SqlException shows its message and leaves the result false.
					Cache.StatusMessage("Unable to save: " + e.Message,UserMessageEventEnum.Error);
				}
			}
			else
			{
				Cache.StatusMessage(Tier4.ValidationErrorMessage, UserMessageEventEnum.Error);
			}

			return retVal;
		}
		public void UndoTier4()
		{
			// Reloads using the ID of the current record, replacing Tier4 with the stored data.
			LoadTier4(Tier4.IdAttribute.Value);
		}

		[DatabaseCommand("symetro.sta_pix_stud_tier4_load_lookups")]
		private void checkTier4Lookups()
		{
			// Lookups are fetched only when the category list is empty.
			if(Tier4.CategoryList.Count == 0)
			{
				IDbCommand cmd = createDatabaseCommandFromAttribute();
				cmd.CommandType = CommandType.StoredProcedure;
                DataTable dataTable = Cache.CurrentDatabase.RetrieveDataTable(cmd);
				Tier4.PopulateLookups(dataTable);
			}
		}
	}
}
