namespace SYMETRO.Processes
{
	using System.Security.Principal;
	using System.Data;
	using SYMETRO.Processes;
	using SYMETRO.Entities;

	/// <summary>
	/// 	<para>FeesTermEndDetail.</para>
	/// </summary>
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Permitted)]
	public sealed class FeesTermEndDetail : ProcessBase
	{
		private SYMETRO.Entities.FeesTermEnd termEnd;
		/// <summary>
		/// The duplicate-check database exception type is registered once per type, before any
		/// instance exists, so that Save can catch it as FeesDatabaseExceptionDuplicateCheck.
		/// </summary>
		static FeesTermEndDetail()
		{
			//Register FeesDatabaseExceptions
			SYMETRO.Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(SYMETRO.Entities.FeesDatabaseExceptionDuplicateCheck));
		}
	

		public SYMETRO.Entities.FeesTermEnd TermEnd
		{
			get{ return termEnd; }
			set{ termEnd = value; }
		}


		public FeesTermEndDetail()
		{
			FeesCache.Populate();
			termEnd = new SYMETRO.Entities.FeesTermEnd();

		}


		[DatabaseCommandCreator.DatabaseCommand("symetro.Fees_pix_FeesTermEndDetail_Populate")]
		public void Populate()
		{
			IDbCommand selectCommand = createDatabaseCommandFromAttribute();
			selectCommand.CommandType = CommandType.StoredProcedure;

			Database database = Cache.CurrentDatabase;
			DataSet resultDataset = database.RetrieveDataSet(selectCommand);
	
			// The entity is rebuilt even when no row comes back, so an empty result leaves a blank
			// term end rather than the previous one.
			termEnd = new SYMETRO.Entities.FeesTermEnd();	
			if (resultDataset.Tables[0].Rows.Count > 0)
			{
				termEnd.Populate(resultDataset.Tables[0].Rows[0]);
			}
			// Change flags are cleared after loading so that freshly loaded values do not count as
			// user edits.
			termEnd.ClearChangeFlags();
		}
   
		
		[DatabaseCommandCreator.DatabaseCommand("symetro.Fees_pix_FeesTermEndDetail_Save")]
		public bool Save()
		{
			bool saved = false;
			// Validation runs before any command is built, so an invalid term end never reaches
			// the database.
			if (!Valid())
				return false;		
			
			IDbCommand updateCommand = createDatabaseCommandFromAttribute();
			updateCommand.CommandType = CommandType.StoredProcedure;
			
			DatabaseCommandCreator.addCommandParameter(updateCommand, "@termName", termEnd.NewTermNameAttribute);
			DatabaseCommandCreator.addCommandParameter(updateCommand, "@glYear", termEnd.NewGLYearAttribute);
			DatabaseCommandCreator.addCommandParameter(updateCommand, "@glPeriod", termEnd.NewGLPeriodAttribute);
			DatabaseCommandCreator.addCommandParameter(updateCommand, "@termEndOption", termEnd.EndOptionAttribute);
		
			try 
			{
				using (DatabaseTransaction transaction = new DatabaseTransaction())
				{
					Database database = Cache.CurrentDatabase;
					DataSet resultDataset = database.RetrieveDataSet(updateCommand);
					// The stored procedure returns the term end as it stands after the move, and
					// this replaces the edited entity.
					termEnd = new SYMETRO.Entities.FeesTermEnd();	
					if (resultDataset.Tables[0].Rows.Count > 0)
					{
						termEnd.Populate(resultDataset.Tables[0].Rows[0]);
					}
					// The fees cache is reloaded inside the transaction, before commit, so that
					// later lookups see the new year and period.
					FeesCache.Repopulate();
					transaction.Commit();
					saved = true;
				}
			}
			catch(SYMETRO.Entities.FeesDatabaseExceptionDuplicateCheck duplicateEx)
			{
				Cache.StatusMessage(duplicateEx.Message,UserMessageEventEnum.Error);
				saved = false;				
			}

			return saved;
		}


		public void Undo()
		{
			termEnd.UndoChanges();
		}


       
		public bool Valid()
		{
			return termEnd.Valid() && checkOverlapingPeriods();

		}
        
		/// <summary>
		/// This implements a check in Accounts ---> GL ---> GL Year and Period ---> Term-End for allowable year /period combinations.
		/// </summary>
		private bool checkOverlapingPeriods()
		{
			// The same year is not rejected outright; it only means the new period must then be
			// checked against the current one.
			bool yearCheckFailed = false;
			//Loop over FinYears within FeesFiscalCalendarSummarys
			foreach (FeesFiscalCalendarSummary fiscYear in SYMETRO.Entities.FeesCache.FiscalCalendarSummarys.Value)
			{
				//if the IDs are the same then check on year comparisons
				if (fiscYear.ID == termEnd.NewGLYearAttribute.Value.ID)
				{
					// A new year equal to the current one is allowed only if the new period is
					// later, for example year 2 with period 3 after period 2.
					if (fiscYear.FiscalYear == termEnd.CurrentGLYearAttribute.Value)
					{
						//year is the same => invalid term end
						yearCheckFailed = true;
						break;
					}
					// A year earlier than the current one is rejected at once, with no period
					// check.
					if (fiscYear.FiscalYear < termEnd.CurrentGLYearAttribute.Value)
					{
						//the year is in the past => something wrong we do not want a term end for a previous year
						Cache.StatusMessage("New G/L Year cannot be older than Current G/L Year",UserMessageEventEnum.Error);
						return false;
					}
				}
			}
			
			//if the year check has failed then need to do something different with periods
			if (yearCheckFailed)
			{
				//loop over FinPeriods within FeesFiscalCalendarPeriods
				foreach (FeesFiscalCalendarPeriod finPeriod in SYMETRO.Entities.FeesCache.FiscalCalendarPeriods.Value)
				{
					//if the IDs are the same we can check on the period comparison
					if (finPeriod.ID == termEnd.NewGLPeriodAttribute.Value.ID)
					{
						//new period can't be less than or the same as current period if year repeats
						if (finPeriod.Period <= termEnd.CurrentGLPeriodAttribute.Value)
						{
							//Same periods => invalid
							Cache.StatusMessage("New G/L Period has to be greater than Current G/L Period",UserMessageEventEnum.Error);
							return false;
						}
					}
				}

			}

			// A new year ID not found in the cached calendar passes this check unchallenged.
			return true;
		}


		public void ClearChangeFlags()
		{
			termEnd.ClearChangeFlags();
		}


		public bool Changed()
		{
			return termEnd.Changed();
		}
	}
}
