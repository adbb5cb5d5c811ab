/*
 * Runs a stored-procedure search for fees bill numbers between a lower and an upper bill number,
 * optionally limited by an interim flag, and keeps the results in BillNumbers. Callers set the
 * three attributes through their properties and then call Search, which builds a new collection on
 * each call.
 */
namespace SYMETRO.Processes
{
    using System.Data;
	using SYMETRO.Entities;

	/// <summary>
	/// Class to Browse Fees Bill Numbers.
	/// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.checkedExportingAssembly)]
    public sealed class FeesBillNumberBrowse : ProcessBase
	{
		#region Class properties

		public FeesBillNumbers BillNumbers = new FeesBillNumbers();

		public IntegerAttribute FromBillNoAttribute
		{
			get { return this.fromBillNo; }
		}

		public IntegerAttribute ToBillNoAttribute
		{
			get { return this.toBillNo; }
		}

		public BoolAttribute InterimAttribute
		{
			get { return this.interim; }
		}

		#endregion

		#region attribute declarations

		/// <summary>
		/// Both bounds accept 0 to 999999 and are passed to the procedure as attributes rather than
		/// as raw integers.
		/// </summary>
		private IntegerAttribute fromBillNo = new IntegerAttribute(0,999999,InformationDomainEnum.ReferenceData);
        private IntegerAttribute toBillNo = new IntegerAttribute(0,999999,InformationDomainEnum.ReferenceData);
        private BoolAttribute interim = new BoolAttribute(InformationDomainEnum.ReferenceData);

		#endregion

		#region Constructor

		public FeesBillNumberBrowse()
		{
			interim.Value = false;
		}
		#endregion

		#region User tasks

		#region Search
		[DatabaseCommand("symetro.Fees_pix_FeesBillNumberBrowse_Populate")]
		public void Search()
		{
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;

			addCommandParameter (command, "@fromBillNumber", this.fromBillNo);
            addCommandParameter (command, "@toBillNumber", this.toBillNo);
            // The flag is sent as an integer, so an interim value of true becomes 1 and false
            // becomes 0.
            addCommandParameter (command, "@interim", this.interim.Value ? 1 : 0);

			Database database = Cache.CurrentDatabase;
			DataSet data = database.RetrieveDataSet(command);

			// A new empty collection replaces the previous results first, so a search that returns
			// no rows leaves BillNumbers empty rather than holding the last search's numbers.
			BillNumbers = new FeesBillNumbers();
			if( data.Tables[0].Rows.Count > 0 )
			{
				BillNumbers.Populate (data.Tables[0]);
			}
			
			return;
		}
		#endregion

		#endregion
	}

	
}
