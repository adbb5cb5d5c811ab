using System;
using System.Data;
using System.Runtime.CompilerServices;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Schedules the chosen addresses as a named validation batch; errors from the last Save are
	/// kept in Errors.
	/// </summary>
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.OpenGenericScriptable)]
	public sealed class BAVScheduleAddresses : AbstractProcess
	{
		/// <summary>
		/// Member Object Containing the list of Address changes.
		/// </summary>
		private SYMETRO.Entities.BAVAddresses bavAddresses = new BAVAddresses();

		/// <summary>
		/// Error Collection - used when the saving of Address Changes schedule fails
		/// </summary>
		private ValidationErrors errors = new ValidationErrors();

		public BAVScheduleAddresses()
		{
			// Registers the no-addresses exception type so that database errors for that condition
			// reach Save as DatabaseExceptionNoAddressesToValidate.
			RegisterDatabaseExceptions();
		}

		/// <summary>
		/// Property exposing the BAVAddresses object
		/// </summary>
		public BAVAddresses BavAddresses
		{
			get { return bavAddresses; }
			set { bavAddresses = value; }
		}
		     
		/// <summary>
		/// Property exposing the error collection
		/// </summary>
		public ValidationErrors Errors
		{
			get { return errors; }
		}

		    

		/// <summary>
		/// Register the database exceptions signifying some process specific error conditions
		/// </summary>
		private void RegisterDatabaseExceptions()
		{
			// Register class
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionNoAddressesToValidate));
		
		}

		/// <summary>
		/// Save the changes made.
		/// </summary>
		/// <returns>True if successful.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.sta_pix_BAV_Schedule_Save")]
		public bool Save( string batchName, string batchCategoryCode )
		{
			bool success = false;
			
			// initialise the error collection
            errors.Clear();

			// When ReadOnly is set nothing is saved, Errors stays empty and false is returned.
			if (!ReadOnly)
			{
				IDbCommand dbCommand = createDatabaseCommandFromAttribute();
				dbCommand.CommandType = CommandType.StoredProcedure;


				// Build up the list of parameters
                addCommandParameter(dbCommand, "@batch_category_code", batchCategoryCode );
                addCommandParameter(dbCommand, "@batch_name", batchName );
                addCommandParameter(dbCommand, "@user_id", Entities.Cache.CurrentUser.UserID);

				// Add the parameter for the xml taken from the BAVAddress object
				addCommandParameter(dbCommand, "@ScheduleXML", bavAddresses.GetBAVAddressSaveXML());

				// The more specific catch has to come first:
				// DatabaseExceptionNoAddressesToValidate derives from DatabaseException and would
				// otherwise fall into the general handler.
				try
				{
					using (DatabaseTransaction transaction = new DatabaseTransaction())
					{
						Entities.Cache.CurrentDatabase.ExecuteNoResult(dbCommand);
						
						transaction.Commit();					
						
						success = true;
					}
				}
				catch (DatabaseExceptionNoAddressesToValidate bavEx)
				{
					// No batch is saved in this case; the message goes to Errors and is also shown
					// as a warning on the status bar.
					errors.Add(new ValidationError(bavEx.Message, "", null));
					SYMETRO.Entities.Cache.StatusMessage(bavEx.Message, SYMETRO.Entities.UserMessageEventEnum.Warning);
				}
				catch (DatabaseException ex)
				{
					errors.Add(new ValidationError("Unable to save details. DatabaseException: " + ex.Message, "", null));
					success = false;
				}

			}
			return success;
		}



	}
}
