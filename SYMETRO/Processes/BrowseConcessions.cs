using System;
using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Summary description for BrowseConcessions.
	/// </summary>
	public sealed class BrowseConcessions: AbstractProcess
	{
		// replace any with a label
		private static string anyLabel = Cache.UserInterfaceLabel("Any");
	
		#region Member Variables

		/// <summary>
		/// Search entry that stands for any concession type. It is not part of concessionTypes.
		/// </summary>
		ConcessionType concessionTypeAny;
		ConcessionTypes concessionTypes;
		
		/// <summary>
		/// The same instance is cleared and reloaded on each search, so references already handed
		/// out see the new results.
		/// </summary>
		ConcessionSummarys concessionSummarys = new ConcessionSummarys();
		ConcessionActiveStatuss concessionActiveStatuss = new ConcessionActiveStatuss();

		#endregion

		// Constructor
		public BrowseConcessions()
		{
			// preload the student cache to load the registration group types
			StudentCache.Populate();

			getConcessionTypes();

		} // default constructor

		#region Properties
		/// <summary>
		/// Gets the concession summarys.
		/// </summary>
		/// <value>The concession summarys.</value>
		public ConcessionSummarys ConcessionSummarys
		{
			get { return concessionSummarys; }
		}

		/// <summary>
		/// Gets the concession types.
		/// </summary>
		/// <value>The concession types.</value>
		public ConcessionTypes ConcessionTypes
		{
			get { return concessionTypes; }
		}

		/// <summary>
		/// Gets the any concession type.
		/// </summary>
		/// <value>The any concession type.</value>
		public ConcessionType ConcessionTypeAny
		{
			get { return concessionTypeAny ; }
		}

		/// <summary>
		/// Gets the concession active statuses.
		/// </summary>
		/// <value>The concession active statuses.</value>
		public ConcessionActiveStatuss ConcessionActiveStatuss
		{
			get { return concessionActiveStatuss; }
		}
		#endregion
	
		#region Methods
		// Queries concessions details from the database
        [DatabaseCommand("symetro.sta_pix_BrowseConcessions_GetConcessions")]
		public ConcessionSummarys GetConcessions(string code, string desc, string type)
		{			
			concessionSummarys.Clear();
			 
			IDbCommand cmd = this.createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			DatabaseCommandCreator.addCommandParameter(cmd, "@code", this.ReplaceWildcards(code));
			DatabaseCommandCreator.addCommandParameter(cmd, "@desc", this.ReplaceWildcards(desc));
			DatabaseCommandCreator.addCommandParameter(cmd, "@type", this.ReplaceWildcards(type));

			DataTable concessions = Cache.CurrentDatabase.RetrieveDataTable(cmd); 

			concessionSummarys.Load(concessions);

			return concessionSummarys;
		} // GetConcessions


		/// <summary>
		/// Gets the new concession.
		/// </summary>
		public ConcessionSummary GetNewConcession()
		{
			ConcessionSummary newConcession = new ConcessionSummary();
			// -1 marks a concession that has not been saved yet.
			newConcession.FeeConcessionId = -1;
			newConcession.Description = Cache.UserInterfaceLabel("New Concession");

			return newConcession;
		}


		/// <summary>
		/// Gets the concession types.
		/// </summary>
		private void getConcessionTypes()
		{
			// The `as` cast yields null if the cache returns another collection type.
			this.concessionTypes = SYMETRO.Entities.StudentCache.GetConcessionTypes() as ConcessionTypes;

			concessionTypeAny = new ConcessionType();
			// MaxValue - 1 keeps this ID clear of ordinary concession type IDs. Its code is the
			// wildcard, so choosing it matches every type.
			concessionTypeAny.ID = Int32.MaxValue - 1;
			concessionTypeAny.Description = anyLabel;
			concessionTypeAny.Code = Cache.WildcardAny;
			concessionTypeAny.Active = true;
		} // getConcessionTypes


		#endregion
	}
}
