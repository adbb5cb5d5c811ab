/*
 * Drives the matching of one suspended B2B person record. LoadPossibleMatches fills the candidate
 * matches, the suspended person and its state from one stored procedure. CreateEmployee,
 * DeleteEmployee and UpdateEmployee each resolve the record through their own procedure in a
 * transaction. All three clear B2BBasePerson after a committed call, so it must be reloaded before
 * use. Failures are reported as warning status messages or, for business-rule errors in Create and
 * Update, through ErrorMessage; the resolving methods return false on the database errors they
 * catch.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;
using SYMETRO.Processes;
using ThirdPartyPublicationAttribute = SYMETRO.Entities.ThirdPartyPublicationAttribute;

namespace SYMETRO.Processes
{
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.TPP_PUBLIC)]
	public sealed class MatchB2BEmployee : ProcessBase
	{
		/// <summary>
		/// Runs once before the type is first used and adds the two exception types that
		/// CreateEmployee and UpdateEmployee catch to the registered database exceptions.
		/// </summary>
		static MatchB2BEmployee()
		{
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionAddUnMatchEmployee));
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseBusinessRuleException));
		}

		/// <summary>
		/// Holds the last business-rule message from CreateEmployee or UpdateEmployee. Neither
		/// method clears it, so callers should read it only after a false return.
		/// </summary>
		private string errorMessgage = "";
		private const string CAN_NOT_CREATE_PERSON_ERROR_MESSAGE = "Can't create a person.Invalid data.";
		private const string CAN_NOT_CREATE_REJECTED_PERSON_ERROR_MESSAGE = "Can't create a person that state is reject.";


		PossibleMatchedEmployees possibleMatches;
		B2BEmployeeSummary b2bEmployeeSummary;
		B2BBasePerson b2bBasePerson;

        public string ErrorMessage
        {
            get { return errorMessgage; }
            set { errorMessgage = value; }
        }
		        
		public B2BBasePerson B2BBasePerson
		{
			get 
			{
				return b2bBasePerson; 
			}
		}

        public PossibleMatchedEmployees PossibleMatches
		{
			get 
			{
				return possibleMatches; 
			}
			set 
			{
				possibleMatches = value; 
			}
		}
		public B2BEmployeeSummary B2BEmployeeSummary
		{
			get 
			{
				return b2bEmployeeSummary; 
			}
			set 
			{
				b2bEmployeeSummary = value; 
			}
		}		
		
		private DateAttribute empEndDate = new DateAttribute(new DateTime(1900,1,1), DateTime.MaxValue, InformationDomainEnum.NoVal);
		public DateTime EmpEndDate
		{
			get
			{
				return empEndDate.Value;
			}
			set
			{
				empEndDate.Value = value;
			}
		}
		
		public MatchB2BEmployee() : base() 
		{
			P7B2BEmployeeCache.Populate();
			possibleMatches = new PossibleMatchedEmployees(InformationDomainEnum.NoVal);
			b2bBasePerson = new B2BBasePerson(true); 
		}

		public void Clear()
		{
			possibleMatches = null;
			b2bBasePerson = null; 
		}
 
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.per_pix_MatchB2BEmployee_LoadPossibleMatches")]
		public void LoadPossibleMatches(int unmatchedEmployeeID, ref B2BSuspenseMessageStateEnum state)
		{
			try
            {
                int unmatch_state_id = 0;
				IDbCommand cmd = createDatabaseCommandFromAttribute();

				cmd.CommandType = CommandType.StoredProcedure;		
				DatabaseCommandCreator.addCommandParameter(cmd, "@bb_per_suspense_person_id", unmatchedEmployeeID);
                // unmatch_state_id only supplies the initial value of the output parameter; the
                // result is read back from the command's parameter after the call.
                DatabaseCommandCreator.addCommandParameter(cmd, "@unmatch_status_id", unmatch_state_id, ParameterDirection.Output);

				using ( DatabaseTransaction t = new DatabaseTransaction())
				{		
					DataSet result = Cache.CurrentDatabase.RetrieveDataSet(cmd);					
					possibleMatches.Load(result.Tables[0]);
					possibleMatches.ClearChangeFlag();

                    // With an id of 0 the second result table is not read, B2BBasePerson keeps its
                    // previous object and state is left unchanged.
                    if (unmatchedEmployeeID != 0)
                    {
                        b2bBasePerson = new B2BBasePerson(result.Tables[1].Rows[0], true);
                        b2bBasePerson.ClearChangeFlags(); 
                    }
					t.Commit();

                    if (unmatchedEmployeeID != 0)
                    {
                        // The output value is read only after the result set has been retrieved
                        // and is converted through its string form, so it must hold an integer.
                        // The cast to SqlParameter assumes a SQL Server command.
                        state = (B2BSuspenseMessageStateEnum)int.Parse(((SqlParameter)cmd.Parameters["@unmatch_status_id"]).Value.ToString());
                    }
				}			
			}
			catch(DatabaseException de)
			{
				Cache.StatusMessage(de.Message, UserMessageEventEnum.US_WARNING);		
				return;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.per_pix_MatchB2BEmployee_CreateEmployee")]
		public bool CreateEmployee(int unmatchEmployeeID)
		{
			try
            {
				IDbCommand cmd = createDatabaseCommandFromAttribute();

				cmd.CommandType = CommandType.StoredProcedure;		
				DatabaseCommandCreator.addCommandParameter(cmd, "@bb_per_suspense_person_id", unmatchEmployeeID);
				DatabaseCommandCreator.addCommandParameter(cmd, "@emp_end_date", EmpEndDate);

				using ( DatabaseTransaction t = new DatabaseTransaction())
				{		
            		// The scalar result is discarded; success is signalled only by reaching the
            		// commit without an exception.
            		Cache.CurrentDatabase.RetrieveScalar(cmd);					
					t.Commit();
					// After a commit the loaded suspended person is dropped, so B2BBasePerson is
					// null until the next LoadPossibleMatches.
					b2bBasePerson = null; 
				
					return true;
				}
			}
			catch(DatabaseExceptionAddUnMatchEmployee ex)
			{
				Cache.StatusMessage(ex.ErrorMessage, UserMessageEventEnum.US_WARNING);				
			}
		    catch(DatabaseBusinessRuleException ex)
		    {
			    // Business-rule errors are not shown as status messages; they are kept in
			    // ErrorMessage for the caller to read after the false return.
			    errorMessgage = ex.ErrorMessage;
		    }
			catch(DatabaseException de)
			{
				Cache.StatusMessage(de.Message, UserMessageEventEnum.US_WARNING);		
			}
			// Reached for each of the three caught failures, so false means the person was not
			// created.
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.per_pix_MatchB2BEmployee_DeleteEmployee")]
		public bool DeleteEmployee(int unmatchEmployeeID, string comment, bool discardSuspense)
		{
			bool result = false;
			try
            {
				IDbCommand cmd = createDatabaseCommandFromAttribute();

				cmd.CommandType = CommandType.StoredProcedure;		
				DatabaseCommandCreator.addCommandParameter(cmd, "@bb_per_suspense_person_id", unmatchEmployeeID);
				DatabaseCommandCreator.addCommandParameter(cmd, "@b2b_base_person_comment", comment);
				// The discard flag is sent as the integer 1 or 0.
				DatabaseCommandCreator.addCommandParameter(cmd, "@discard_suspense", discardSuspense ? 1 : 0);

				using ( DatabaseTransaction t = new DatabaseTransaction())
				{		
            		Cache.CurrentDatabase.RetrieveScalar(cmd, false);					
					t.Commit();
					b2bBasePerson = null; 
					result = true;
				}
			}
			catch(DatabaseException de)
			{
				Cache.StatusMessage(de.Message, UserMessageEventEnum.US_WARNING);		
				// On failure, result stays false and B2BBasePerson is left untouched.
				return result;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.per_pix_MatchB2BEmployee_UpdateEmployee")]
		public bool UpdateEmployee(int unmatchEmployeeID, string personUnmatchedExternalID, bool checkInvalidData)
		{
			bool result = false;
			try
            {
				IDbCommand cmd = createDatabaseCommandFromAttribute();

				cmd.CommandType = CommandType.StoredProcedure;		
				DatabaseCommandCreator.addCommandParameter(cmd, "@bb_per_suspense_person_id", unmatchEmployeeID);
				DatabaseCommandCreator.addCommandParameter(cmd, "@matched_external_person_id", personUnmatchedExternalID);
				// Unlike the discard flag in DeleteEmployee, this flag is sent as the string "1"
				// or "0".
				DatabaseCommandCreator.addCommandParameter(cmd, "@check_invalid_data", checkInvalidData ? "1" : "0");

				using ( DatabaseTransaction t = new DatabaseTransaction())
				{		
            		Cache.CurrentDatabase.RetrieveScalar(cmd, false);		
					t.Commit();
					b2bBasePerson = null; 
					result = true;
				}
			}
			catch(DatabaseExceptionAddUnMatchEmployee ex)
			{
				Cache.StatusMessage(ex.ErrorMessage, UserMessageEventEnum.US_WARNING);				
                return false;
			}
		    catch(DatabaseBusinessRuleException ex)
		    {
			    errorMessgage = ex.ErrorMessage;
			    return false;
		    }

			catch(DatabaseException de)
			{
				Cache.StatusMessage(de.Message, UserMessageEventEnum.US_WARNING);		
				return false;
			}
			return result; 
		}
	}
}
