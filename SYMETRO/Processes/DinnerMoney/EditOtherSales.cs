using System.Data;
using System.Diagnostics;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
	/// <summary>
	/// Process to maintain the Other Sales screen
	/// </summary>
	[ThirdPartyPublicationAttribute( ThirdPartyPublicationAttribute.enumType.Publish )]
	public sealed class EditOtherSales : AbstractProcess
	{
		#region Public constants

		/// <summary>
		/// The process name, used to register with the cache as in-use. 
		/// </summary>
		public const string PROCESS_NAME = "DinnerMoney.EditOtherSales";

		#endregion

		#region Private fields

		/// <summary>
		/// the sales dish details to be edited
		/// </summary>
		private OtherSalesTakens otherSalesTakens;

		#endregion

		#region Properties

		/// <summary>
		/// the sales dish details to be edited
		/// </summary>
		public OtherSalesTakens OtherSalesTakens
		{
			get
			{
				return otherSalesTakens;
			}
		}

		/// <summary>
		/// CanUpdate property, called from screen to determine whether to enable controls on form
		/// </summary>
		public bool CanUpdate
		{
			get
			{
				// Update rights come from the DieticianExternal information domain, the same check
				// used by the adhoc meals screen.
				return Entities.Cache.InformationDomains.UpdatePermitted( InformationDomainEnum.DieticianExternal );
			}
		}

		#endregion

		#region DatabaseExceptions

		#region Constructors

		/// <summary>
		/// Static constructor to register the database exceptions.
		/// </summary>
		static EditOtherSales()
		{
			// Register the Other Sales specific database exceptions
			DatabaseException.RegisteredDatabaseExceptions.Add( typeof( DatabaseExceptionBankedAmountReceivedChanged ) );
		}

		/// <summary>
		/// Constructor, load the Cache.
		/// </summary>
		public EditOtherSales()
		{
			Cache.Populate();
		}

		#endregion

		#endregion

		#region Public methods

		/// <summary>
		/// Load the Other Sales details
		/// </summary>
		/// <returns>success</returns>
		[DatabaseCommandCreator.DatabaseCommand( "symetro.dyn_pix_EditOtherSales_Load" )]
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public bool Load()
		{
			// create command
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;

			// The load procedure takes no parameters, so the whole data set is rebuilt from
			// whatever the procedure returns.
			DataSet dataSet = Entities.Cache.CurrentDatabase.RetrieveDataSet( command );

			otherSalesTakens = new OtherSalesTakens( dataSet );
			// The change flags are cleared after loading, so freshly loaded data does not report
			// itself as changed.
			ClearChangeFlags();
			return true;
		}

		/// <summary>
		/// Save the changes
		/// </summary>
		/// <returns></returns>
		[DatabaseCommandCreator.DatabaseCommand( "symetro.dyn_pix_EditOtherSales_Save" )]
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public bool Save()
		{
			bool saved = false;

			//Check whether its readonly, valid, then save
			if( !ReadOnly && Valid() )
			{
				IDbCommand command = createDatabaseCommandFromAttribute();
				command.CommandType = CommandType.StoredProcedure;
				DatabaseCommandCreator.addCommandParameter( command, "@other_sales_XML", otherSalesTakens.GetOtherSalesSaveXMLContent() );
				// The highest bank number the client has seen is sent with the changes, which lets
				// the procedure compare it against the current banked state.
				DatabaseCommandCreator.addCommandParameter( command, "@max_bank_number", otherSalesTakens.MaxBankNumberAttribute );
				DatabaseCommandCreator.addCommandParameter( command, "@user_id", Entities.Cache.CurrentUser.UserID );
				try
				{
					// If the procedure raises an error, disposal happens before Commit and nothing
					// is committed.
					using( DatabaseTransaction transaction = new DatabaseTransaction() )
					{
						DataSet dataSet = Entities.Cache.CurrentDatabase.RetrieveDataSet( command );
						// commit the transaction
						transaction.Commit();

						// The collection is rebuilt from the data the procedure returns, so IDs
						// and values assigned by the database replace the edited copy.
						otherSalesTakens = new OtherSalesTakens( dataSet );
						ClearChangeFlags();

						saved = true;
					}
				}
				catch( DatabaseExceptionBankedAmountReceivedChanged deAR )
				{
					// The edited data stays in place with the error attached, so the user can
					// correct it and save again. Save then returns false.
					otherSalesTakens.ValidationErrors.Add( new ValidationError( deAR.Message, "", null ) );
				}
			}
			return saved;
		}

		/// <summary>
		/// Revert the selections back to default State
		/// </summary>
		/// <returns>success</returns>
		public bool Undo()
		{
			// Before Load has run, Undo does nothing and returns false.
			if( otherSalesTakens != null )
			{
				otherSalesTakens.UndoChanges();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Test that the data in the process is valid for submitting the transaction
		/// </summary>
		/// <returns>valid or not</returns>
		public bool Valid()
		{
			// Before Load has run, this is false, which also blocks Save.
			return otherSalesTakens != null && otherSalesTakens.Valid();
		}

		/// <summary>
		/// Determines whether there are any unsaved changes to the selections
		/// </summary>
		/// <returns>changed or not</returns>
		public bool Changed()
		{
			return otherSalesTakens != null && otherSalesTakens.Changed();
		}

		/// <summary>
		/// Clear any flags denoting changes to the selections, so that a change can be detected
		/// </summary>
		public void ClearChangeFlags()
		{
			if( otherSalesTakens != null )
			{
				otherSalesTakens.ClearChangeFlags();
			}
		}

		#endregion
	}
}
