/*
 * Sends an XML ethnic-code configuration to a stored procedure inside a database transaction and
 * reports whether it was committed. The static constructor adds five exception types to the shared
 * DatabaseException.RegisteredDatabaseExceptions list. ConfigureEthnicity catches each of those
 * five types, shows its Message as an error status and returns false.
 */
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Saves the configured ethnic codes used for CTF transfers.
	/// </summary>
	public sealed class CTFConfigureEthnicCodes : AbstractProcess
	{
		/// <summary>
		/// ConfigureEthnicity's DatabaseCommandAttribute names this procedure, and
		/// createDatabaseCommandFromAttribute builds the command from that attribute.
		/// </summary>
		private const string PROC_CONFIGUREETHNICITY = "symetro.ctf_pix_CTFConfigureEthnicCodes_ConfigureEthnicity";

		private const string PARAM_XML = "@xml";


		/// <summary>
		/// Runs once, before the first instance or static member of this class is used, so the five
		/// types are added to the list before any call to ConfigureEthnicity.
		/// </summary>
		static CTFConfigureEthnicCodes()
		{
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(SYMETRO.Entities.DatabaseExceptionInvalidTextFile));
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(SYMETRO.Entities.DatabaseExceptionParentChildMismatch));
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(SYMETRO.Entities.DatabaseExceptionDefaultNotIncluded));
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(SYMETRO.Entities.DatabaseExceptionWGRKWGRC));
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(SYMETRO.Entities.DatabaseExceptionWTUCWTUK));

		}

		/// <summary>
		/// Construct process
		/// </summary>
		public CTFConfigureEthnicCodes()
		{
		}
		
		[DatabaseCommandAttribute(PROC_CONFIGUREETHNICITY)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ConfigureEthnicity(string xml)
		{
			// Becomes true only just before Commit, so it stays false on a caught exception or an
			// unexpected result.
			bool retVal = false;

			try
			{
				// create a command from the attribute.
				IDbCommand databaseCommand = createDatabaseCommandFromAttribute();
				databaseCommand.CommandType = CommandType.StoredProcedure;

				addCommandParameter(databaseCommand,PARAM_XML,xml);

				// perform the database query
				using (DatabaseTransaction transaction = new DatabaseTransaction()) 
				{
					System.Data.DataSet ds = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataSet(databaseCommand);
					// Commits only when exactly one table comes back; with zero or two tables the
					// using block ends without Commit.
					if (ds.Tables.Count == 1)
					{
						retVal=true;
						transaction.Commit();
					}
				}

			}
			catch(SYMETRO.Entities.DatabaseExceptionInvalidTextFile exception)
			{
				// Exceptions of types other than these five are not caught and pass on to the
				// caller.
				SYMETRO.Entities.Cache.StatusMessage(exception.Message, SYMETRO.Entities.UserMessageEventEnum.Error);
			}
			catch(SYMETRO.Entities.DatabaseExceptionParentChildMismatch exception)
			{
				SYMETRO.Entities.Cache.StatusMessage(exception.Message, SYMETRO.Entities.UserMessageEventEnum.Error);
			}
			catch(SYMETRO.Entities.DatabaseExceptionDefaultNotIncluded exception)
			{
				SYMETRO.Entities.Cache.StatusMessage(exception.Message, SYMETRO.Entities.UserMessageEventEnum.Error);
			}
			catch(SYMETRO.Entities.DatabaseExceptionWGRKWGRC exception)
			{
				SYMETRO.Entities.Cache.StatusMessage(exception.Message, SYMETRO.Entities.UserMessageEventEnum.Error);
			}
			catch(SYMETRO.Entities.DatabaseExceptionWTUCWTUK exception)
			{
				SYMETRO.Entities.Cache.StatusMessage(exception.Message, SYMETRO.Entities.UserMessageEventEnum.Error);
			}

			return retVal;
		}
	}
}
