/*
 * Searches doctor-surgery links by surname, forename and surgery through one stored procedure, and
 * wraps the first returned table in a new DoctorSurgeryLinks collection.
 */
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Summary description for BrowseDoctors.
	/// </summary>
	public sealed class BrowseDoctors : AbstractProcess
	{
        #region Constructor

        public BrowseDoctors() : base() { }

        #endregion

        #region Methods
        [DatabaseCommand("symetro.sta_pix_browse_doctor_surgery")]
		public DoctorSurgeryLinks GetDoctors(string surname, string forename, string surgery)
		{
			DoctorSurgeryLinks result = null;
            
			IDbCommand cmd = this.createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(cmd, "@surname", this.ReplaceWildcards(surname));
			// Forename goes through ReplaceWildcardAny, while surname and surgery go through
			// ReplaceWildcards.
			DatabaseCommandCreator.addCommandParameter(cmd, "@forename", this.ReplaceWildcardAny(forename));
			DatabaseCommandCreator.addCommandParameter(cmd, "@surgery", this.ReplaceWildcards(surgery));
			DataSet doctors = Cache.CurrentDatabase.RetrieveDataSet(cmd); 
			// Only table 0 of the returned set is read. A fresh collection is built and returned
			// on each call, and nothing is kept on the instance.
			result = new DoctorSurgeryLinks(doctors.Tables[0]);

			return result;
		}
		#endregion
	}
}
