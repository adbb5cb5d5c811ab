/*
 * Loads and saves the default addressee format flags for parental and contact addressees. Populate
 * reads a single settings row, flips each T/F flag, hands the row to the AddresseeDefaultFormat
 * entity and clears its change flags. Save negates each boolean value before writing, so the two
 * inversions are paired and must be changed together. Save writes only when the entity reports
 * changes.
 */
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
    public sealed class MaintainStudentAddresseeFormatSetup : ProcessBase
    {
        private AddresseeDefaultFormat addresseeFormat = new AddresseeDefaultFormat();

        public AddresseeDefaultFormat AddresseeFormat
        {
            get
            {
                return addresseeFormat;
            }
            set
            {
                addresseeFormat = value;
            }
        }
        #region Public methods

        #region Constructors
        public MaintainStudentAddresseeFormatSetup()
        {
        }
        #endregion Constructors

        [DatabaseCommand("symetro.sta_pix_load_Addressee_Format")]
		public void Populate()
		{
			//Populate the attributes for the front end	
			IDbCommand loadDataCommand = createDatabaseCommandFromAttribute();
			loadDataCommand.CommandType = CommandType.StoredProcedure;

			DataTable table = Cache.CurrentDatabase.RetrieveDataTable(loadDataCommand);
			// With no row returned, the entity keeps its existing values.
			if(table.Rows.Count > 0)
			{
                string parentalAddresseeFormat = table.Rows[0]["parental_addressee_format_type"].ToString();
                // T becomes F, and any other value, including the empty text of a null column,
                // becomes T.
                if (parentalAddresseeFormat == "T")
                {
                    table.Rows[0]["parental_addressee_format_type"] = "F";
                }
                else
                {
                    table.Rows[0]["parental_addressee_format_type"] = "T";
                }

                string contactAddresseeFormat = table.Rows[0]["contact_addressee_format_type"].ToString();
                if (contactAddresseeFormat == "T")
                {
                    table.Rows[0]["contact_addressee_format_type"] = "F";
                }
                else
                {
                    table.Rows[0]["contact_addressee_format_type"] = "T";
                }

                // Change flags are cleared after population so the loaded values do not count as
                // edits in Save.
                addresseeFormat.doPopulate(table.Rows[0]);
				addresseeFormat.ClearChangeFlags();
			}
		}



        [DatabaseCommand("symetro.sta_pix_Save_Addressee_Format")]
		public bool Save()
		{
			//Update the Addressee Format values in the database	
			bool success = false;

			// When there are no edits, nothing is written and false is returned.
			if (addresseeFormat.Changed())
			{
				IDbCommand saveDataCommand = createDatabaseCommandFromAttribute();
				saveDataCommand.CommandType = CommandType.StoredProcedure;
				// Negated to reverse the flip applied in Populate.
				addCommandParameter(saveDataCommand, "@parental_addressee_format_type", !this.addresseeFormat.ParentalAddresseeformatAttribute.Value);
                addCommandParameter(saveDataCommand, "@contact_addressee_format_type", !this.addresseeFormat.ContactAddresseeformatAttribute.Value);
					  	
				using( DatabaseTransaction transaction = new DatabaseTransaction() )
				{
					// Commits only when ExecuteNoResult reports success; otherwise the transaction
					// is disposed without commit and false is returned.
					if (Cache.CurrentDatabase.ExecuteNoResult(saveDataCommand))
					{
						transaction.Commit();
						success = true;
					}
				}
			}
			
			return success;
		}
		
		#endregion Public methods
    }
}
