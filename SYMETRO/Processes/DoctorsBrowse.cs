using System;
using System.Data;

using SYMETRO.Entities;



namespace SYMETRO.Processes
{

	/// <summary>
	/// Doctors holds only the most recent lookup, because each Get method clears it first.
	/// </summary>
	public sealed class DoctorsBrowse : AbstractProcess
	{
		private StudentDoctors docs = new StudentDoctors();

		public DoctorsBrowse()
		{
			LookupCache.Populate();
		}

		public StudentDoctors Doctors
		{
			get
			{
				return this.docs;
			}
		}

		/// <summary>
		/// Populates a studentDoctor with information retrieved from the Database.
		/// Also fills in the address details based on the specified date.
		/// </summary>
		/// <param name="docId">The ID of the doctor to retrieve.</param>
		/// <param name="effectiveDate">date used to determine address effectivity</param>
		[DatabaseCommandAttribute( "symetro.sta_pix_DoctorsBrowse_GetDoctor" )]
		public void GetSingleDoctor( int docId, DateTime effectiveDate )
		{
			this.docs.Clear();

			IDbCommand cmd = createDatabaseCommandFromAttribute();

			cmd.CommandType = System.Data.CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter( cmd, "@doctor_id", docId );
			DatabaseCommandCreator.addCommandParameter( cmd, "@effective_date", effectiveDate );

			DataTable res = Cache.CurrentDatabase.RetrieveDataTable( cmd );

			// The collection gets one StudentDoctor per returned row. When no row comes back,
			// Doctors stays empty.
			foreach( DataRow dr in res.Rows )
			{
				StudentDoctor dc = new StudentDoctor();
				dc.Populate( dr );
				this.docs.Add( dc );
			}
		}

		/// <summary>
		/// Gets the full list of GPs filtered by Surname and ForeName (partial string)
		/// </summary>
		/// <param name="surname">Surname to search</param>
		/// <param name="forename">Forename to search</param>
		/// <param name="effectiveDate">date used to determine address effectivity</param>
		[DatabaseCommandAttribute( "symetro.sta_pix_DoctorsBrowse_Browse" )]
		public void GetDoctors( string surname, string forename, DateTime effectiveDate )
		{
			this.docs.Clear();

			// A '?' becomes the SQL single-character wildcard and a trailing '%' makes the search
			// a prefix match. For example, "Sm?th" becomes "Sm_th%", and an empty string becomes
			// "%", which matches every name. A null surname or forename throws
			// NullReferenceException.
			surname = surname.Replace( '?', '_' ) + "%";
			forename = forename.Replace( '?', '_' ) + "%";

			IDbCommand cmd = createDatabaseCommandFromAttribute();

			cmd.CommandType = System.Data.CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter( cmd, "@surname", surname );
			DatabaseCommandCreator.addCommandParameter( cmd, "@forename", forename );
			DatabaseCommandCreator.addCommandParameter( cmd, "@effective_date", effectiveDate );

			DataTable res = Cache.CurrentDatabase.RetrieveDataTable( cmd );

			foreach( DataRow dr in res.Rows )
			{
				StudentDoctor dc = new StudentDoctor();
				dc.Populate( dr );
				this.docs.Add( dc );
			}
		}
	}
}
