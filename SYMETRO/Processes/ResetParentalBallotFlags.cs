using System;
using System.Data;
using System.Runtime.CompilerServices;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// <para>This resets the flags to mark all students as never having been entered manually before for GR</para>
	/// </summary>
	public sealed class ResetParentalBallotFlags : AbstractProcess
	{
		public ResetParentalBallotFlags()
		{

		}

		public SYMETRO.Entities.ResetParentalBallotFlags entity = new SYMETRO.Entities.ResetParentalBallotFlags();

		/// <summary>
		/// Save the resetting.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommand("symetro.sta_pix_ResetParentalBallotFlags")]
		public bool Save(ValidationErrors validationErrors)
		{
			// A failed Valid() check and ReadOnly mode give the same "Unable to save" error.
			if (!Valid() || ReadOnly)
			{
				validationErrors.Add(new ValidationError("Unable to save", "ResetParentalBallotFlags", entity));
				return false;
			}

			IDbCommand dbCommand = createDatabaseCommandFromAttribute();
			dbCommand.CommandType = CommandType.StoredProcedure;

			// Only the date part is sent, so any time of day is dropped.
			addCommandParameter(dbCommand, "@effective_date", entity.EffectiveDate.Date);
			//The GR datafix needs the ability to take into account pre-admission students
			addCommandParameter(dbCommand, "@include_accepted", entity.IncludPreAdmissionStudents);

			try
			{
				using (DatabaseTransaction transaction = new DatabaseTransaction())
				{
					Cache.CurrentDatabase.ExecuteNoResult(dbCommand);
					transaction.Commit();
					// Change flags are cleared only after the commit, so a failed save keeps the
					// entity marked as changed.
					entity.ClearChangeFlags();
				}
			}
			catch (DatabaseException dbEx)
			{
				validationErrors.Add(new ValidationError(dbEx.Message, "ResetParentalBallotFlags", dbEx));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Undo
		/// </summary>
		public void Undo()
		{
			entity.UndoChanges();
		}

		/// <summary>
		/// Check entity
		/// </summary>
		/// <returns>Boolean</returns>
		public bool Valid()
		{
			return entity.Valid();
		}

		/// <summary>
		/// Clear the change flags.
		/// </summary>
		public void ClearChangeFlags()
		{
			entity.ClearChangeFlags();
		}
		/// <summary>
		/// Check to see if anything has been changed 
		/// </summary>
		public bool Changed()
		{
			return entity.Changed();
		}
	}
}
