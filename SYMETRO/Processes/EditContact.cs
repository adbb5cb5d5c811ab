using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	public sealed class EditContact : AbstractContactProcess
	{
		private const string PARAM_ID = "@PersonID";
		private const string PARAM_IS_APPLICATION = "@is_application";

		private bool is_applicant = false;

		private const string POPULATE_PROCEDURE = "symetro.sta_pix_EditContact_Populate";
		private const string CHECKEXISTING_CONTACT_PROCEDURE = "symetro.sta_pix_check_is_existing_contact";
		public bool Is_Applicant
		{
			get
			{
				return this.is_applicant;
			}
			set
			{
				this.is_applicant = value;
			}
		}

		public EditContact()
			: base()
		{
			/* Throw an exception if the user does not have the valid process */
			if( !Cache.ProcessAvailable( "EditContact" ) && !Cache.ProcessAvailable( "BrowseContacts" ) )
				throw new ProcessUnavailableException( "You do not have enough rights to view contact details" );

			ProcessPermission pp = Cache.ProcessPermissions[ "EditContact" ];
			// The process is read-only unless an EditContact permission entry exists, is not
			// read-only, and the process is available.
			readOnly = ( pp == null || pp.ReadOnly || !Cache.ProcessAvailable( "EditContact" ) );
			LookupCache.Populate();
		}

		/// <summary>
		/// Populates a contact with information retrieved from the Database.
		/// </summary>
		/// <param name="des">The Entity that we are trying to retrieve information about.</param>
		/// <remarks>The Entity should have an ID set if you are trying to update an existing record.</remarks>
		[DatabaseCommandAttribute( POPULATE_PROCEDURE )]
		public override void Populate( IIDEntity des )
		{
			// An ID of zero or less means a new contact. Nothing is loaded and Contact stays as it
			// was.
			if( des.ID > 0 )
			{
				bool Is_App = this.Is_Applicant;

				IDbCommand cmd = createDatabaseCommandFromAttribute();
				cmd.CommandType = CommandType.StoredProcedure;

				DatabaseCommandCreator.addCommandParameter( cmd, PARAM_ID, des.ID );
				// The applicant flag is sent as 1 or 0.
				DatabaseCommandCreator.addCommandParameter( cmd, PARAM_IS_APPLICATION, ( Is_App ? 1 : 0 ) );

				DataSet data = Cache.CurrentDatabase.RetrieveDataSet( cmd, false );

				load( data );

				initiateTelephoneMatching();
			}
		}

		protected override void load( DataSet data )
		{
			// When the first table is empty, Contact keeps whatever it held before.
			if( data.Tables[ 0 ].Rows.Count > 0 )
			{
				Contact = new Contact();
				Contact.Populate( data.Tables );
				Contact.Emails.ReadOnly = ReadOnly;
				Contact.Phones.ReadOnly = ReadOnly;
				// The contact role bit is added only when the process can edit.
				if( !ReadOnly )
					Contact.Role |= SYMETRO.Entities.LookupCache.Roles[ Role.ContactCode ].RoleBit;
			}
		}
		[DatabaseCommandAttribute( CHECKEXISTING_CONTACT_PROCEDURE )]
		public bool CheckContactExists( int personId, bool is_applicant, int studentId )
		{
			bool returnVal = false;
			var cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;

			DatabaseCommandCreator.addCommandParameter( cmd, PARAM_ID, personId );
			DatabaseCommandCreator.addCommandParameter( cmd, PARAM_IS_APPLICATION, is_applicant );
			// Check if existing contact is already a contact for the student or applicant in current web session.
			DatabaseCommandCreator.addCommandParameter( cmd, "@studentId", studentId );
			DataSet data = Cache.CurrentDatabase.RetrieveDataSet( cmd, false );
			// Expects at least one row with a boolean contact_exists column. An empty result
			// throws.
			returnVal = (bool)data.Tables[ 0 ].Rows[ 0 ][ "contact_exists" ];
			return returnVal;

		}
		public void Add()
		{
			Contact = new Contact();
		}
	}
}
