using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
	/// <summary>
	/// Process to maintain Adhoc Meals
	/// </summary>
	[ThirdPartyPublicationAttribute( ThirdPartyPublicationAttribute.enumType.Publish )]
	public sealed class EditAdhocMeals : AbstractProcess
	{
		#region Public constants

		/// <summary>
		/// The process name, used to register with the cache as in-use. 
		/// </summary>
		public const string PROCESS_NAME = "DinnerMoney.EditAdhocMeals";

		#endregion

		#region Private fields

		/// <summary>
		/// Meal date that we are editting adhoc meals for
		/// </summary>
		private DateTime mealDate;

		/// <summary>
		/// the adhoc meal details to be edited
		/// </summary>
		private AdhocMealTakens adhocMealTakens;

		#endregion

		#region Properties

		/// <summary>
		/// the adhoc meal details to be edited
		/// </summary>
		public AdhocMealTakens AdhocMealTakens
		{
			get
			{
				return adhocMealTakens;
			}
		}

		/// <summary>
		/// CanUpdate property, called from screen to determine whether to enable controls on form
		/// </summary>
		public bool CanUpdate
		{
			get
			{
				return Entities.Cache.InformationDomains.UpdatePermitted( InformationDomainEnum.DieticianExternal );
			}
		}

		#endregion

		#region DatabaseExceptions

		#region Constructors

		/// <summary>
		/// Static constructor to register the database exceptions.
		/// </summary>
		static EditAdhocMeals()
		{
			// Register the Adhoc Meals specific database exceptions
			DatabaseException.RegisteredDatabaseExceptions.Add( typeof( DatabaseExceptionBankedDeleted ) );
			// The same exception type is registered by EditOtherSales. Both registrations run if
			// both screens are used.
			DatabaseException.RegisteredDatabaseExceptions.Add( typeof( DatabaseExceptionBankedAmountReceivedChanged ) );
		}

		/// <summary>
		/// Constructor, load the Cache.
		/// </summary>
		public EditAdhocMeals()
		{
			Cache.Populate();
		}

		#endregion

		#endregion

		#region Public methods

		/// <summary>
		/// Load an instance by meal date
		/// </summary>
		/// <param name="mealDate">meal date</param>
		/// <returns>success</returns>
		[DatabaseCommandCreator.DatabaseCommand( "symetro.dyn_pix_EditAdhocMeals_Load" )]
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public bool Load( DateTime mealDate )
		{
			// create command
			IDbCommand command = createDatabaseCommandFromAttribute();
			command.CommandType = CommandType.StoredProcedure;
			// The meal date is stored only after the retrieve has returned, so a failed load keeps
			// the previous date.
			DatabaseCommandCreator.addCommandParameter( command, "@meal_date", mealDate );

			DataTable dataTable = Entities.Cache.CurrentDatabase.RetrieveDataTable( command );

			this.mealDate = mealDate;
			adhocMealTakens = new AdhocMealTakens( dataTable );
			ClearChangeFlags();
			return true;
		}

		/// <summary>
		/// Save the changes
		/// </summary>
		/// <returns></returns>
		[DatabaseCommandCreator.DatabaseCommand( "symetro.dyn_pix_EditAdhocMeals_Save" )]
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public bool Save()
		{
			bool saved = false;

			//Check whether its readonly, valid, then save
			if( !ReadOnly && Valid() )
			{
				IDbCommand command = createDatabaseCommandFromAttribute();
				command.CommandType = CommandType.StoredProcedure;
				// Save uses the date from the last Load, not a fresh parameter. Load must
				// therefore run before Save.
				DatabaseCommandCreator.addCommandParameter( command, "@meal_date", mealDate );

				DatabaseCommandCreator.addCommandParameter( command, "@adhoc_meals_XML", adhocMealTakens.GetAdhocMealsSaveXMLContent() );
				DatabaseCommandCreator.addCommandParameter( command, "@user_id", Entities.Cache.CurrentUser.UserID );
				try
				{
					using( DatabaseTransaction transaction = new DatabaseTransaction() )
					{
						DataTable dataTable = Entities.Cache.CurrentDatabase.RetrieveDataTable( command );
						// commit the transaction
						transaction.Commit();

						// The collection is rebuilt from the data the procedure returns, then the
						// flags are cleared so the saved state counts as unchanged.
						adhocMealTakens = new AdhocMealTakens( dataTable );
						ClearChangeFlags();

						saved = true;
					}
				}
				catch( DatabaseExceptionBankedDeleted deBD )
				{
					// Both banked-record errors are kept as validation errors on the current
					// collection, and Save returns false.
					adhocMealTakens.ValidationErrors.Add( new ValidationError( deBD.Message, "", null ) );
				}
				catch( DatabaseExceptionBankedAmountReceivedChanged deAR )
				{
					adhocMealTakens.ValidationErrors.Add( new ValidationError( deAR.Message, "", null ) );
				}
			}
			return saved;
		}

		/// <summary>
		/// Revert the selections back to default State
		/// </summary>
		/// <returns></returns>
		public bool Undo()
		{
			if( adhocMealTakens != null )
			{
				adhocMealTakens.UndoChanges();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Test that the data in the process is valid for submitting the transaction
		/// </summary>
		/// <returns></returns>
		public bool Valid()
		{
			return adhocMealTakens != null && adhocMealTakens.Valid();
		}

		/// <summary>
		/// Determines whether there are any unsaved changes to the selections
		/// </summary>
		/// <returns></returns>
		public bool Changed()
		{
			return adhocMealTakens != null && adhocMealTakens.Changed();
		}

		/// <summary>
		/// Clear any flags denoting changes to the selections, so that a change can be detected
		/// </summary>
		public void ClearChangeFlags()
		{
			if( adhocMealTakens != null )
			{
				adhocMealTakens.ClearChangeFlags();
			}
		}

		/// <summary>
		/// Determines whether an adhoc meal for a give day already exists, that does not have any quantity/reaspurchased values
		/// Equates to a nominal capacity of one line
		/// </summary>
		/// <param name="adhocMealType"></param>
		/// <returns>take up capacity or not</returns>
		public bool UnusedAvailable( AdhocMealType adhocMealType )
		{
			// This throws if Load has not run, because the collection is still null.
			foreach( AdhocMealTaken takeUp in adhocMealTakens )
			{
				// Only check status of unbanked takeups
				if( takeUp.Banked == false )
				{
					// Only check for the given adhoc meal type
					if( takeUp.AdhocMealType == adhocMealType )
					{
						// Is where quantity and reason for purchase are unused, i.e. zero and null
						if( ( takeUp.QuantityAttribute.IsNull || takeUp.Quantity == 0 ) &&
							( takeUp.AmountReceivedAttribute.IsNull || takeUp.AmountReceived == 0 ) &&
							( takeUp.ReasonAttribute.IsNull || string.IsNullOrEmpty( takeUp.Reason ) ) )
						{
							// The first unbanked, unused line of the given type is enough; banked
							// lines are never counted.
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Produces a copy of an existing meal take up.
		/// </summary>
		/// <param name="adhocMealTaken">existing meal</param>
		public AdhocMealTaken Duplicate( AdhocMealTaken adhocMealTaken )
		{
			// create a new meal based upon the old one
			AdhocMealTaken newAdhocMealTaken = new AdhocMealTaken( adhocMealTaken );
			// allow the new adhoc meal fields to take on values appropriate to a new take up
			newAdhocMealTaken.CleanValues();
			// assign an id we're unlikely to give to anyone else
			adhocMealTakens.AssignIDs( newAdhocMealTaken );
			// add the new meal to the takeups
			adhocMealTakens.Add( newAdhocMealTaken );

			return newAdhocMealTaken;
		}

		/// <summary>
		/// General enough remove algorithm thats appropriate to this process
		/// </summary>
		/// <param name="adhocMealTaken">instance to consider</param>
		public void Remove( AdhocMealTaken adhocMealTaken )
		{
			// If StatusEnum.New we are allowed to really remove it.
			if( adhocMealTaken.Status == StatusEnum.New )
			{
				// A record that was never saved can be dropped outright, because there is nothing
				// to delete in the database.
				adhocMealTakens.Remove( adhocMealTaken );
			}
			// otherwise we need to remember that it's been removed until we save.
			else
			{
				// A saved record stays in the collection marked Deleted, so the save XML can tell
				// the database to remove it.
				adhocMealTaken.Status = StatusEnum.Deleted;
			}
		}

		#endregion
	}
}
