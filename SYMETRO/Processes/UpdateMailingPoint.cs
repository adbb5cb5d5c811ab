/*
 * Sends an effective date and a default mailing point to a stored procedure, with validation done
 * by the wrapped entity.
 */
using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Processes {
	public sealed class UpdateMailingPoint : AbstractProcess
	{
		public SYMETRO.Entities.UpdateMailingPoint entity = new SYMETRO.Entities.UpdateMailingPoint();

		public UpdateMailingPoint()
		{
		}

        [DatabaseCommand("symetro.sta_pix_Update_Mailing_Point")]
        public bool Save(ValidationErrors validationErrors, string defaultMailingPoint)
        {
            if (!Valid())
            {
                validationErrors.Add(new ValidationError("Unable to save", "UpdateMailingPoint", this.entity));
                return false;
            }

            // create database command
            IDbCommand command = createDatabaseCommandFromAttribute();
            // indicate it's a stored proc
            command.CommandType = CommandType.StoredProcedure;
            // add parameters
            DatabaseCommandCreator.addCommandParameter(command, "@effective_date", entity.EffectiveDate.Date);
            DatabaseCommandCreator.addCommandParameter(command, "@defaultMailingPoint", defaultMailingPoint);

            try
            {
                using (DatabaseTransaction transaction = new DatabaseTransaction())
                {
                    // Change flags are cleared only after the commit succeeds; on a
                    // DatabaseException they stay set, the error is added and false is returned.
                    Cache.CurrentDatabase.ExecuteNoResult(command);
                    transaction.Commit();
                    this.entity.ClearChangeFlags();
                }
            }
            catch (DatabaseException ex)
            {
                validationErrors.Add(new ValidationError(ex.Message, "ResetParentalBallotFlags", ex));
                return false;
            }

            return true;
        }

		/// <summary>
		/// Reverts the entity's unsaved edits; Changed and ClearChangeFlags below also pass
		/// straight through to the entity.
		/// </summary>
		public void Undo() {
			entity.UndoChanges();
		}

		public bool Valid() {
			return entity.Valid();;
		}

		public void ClearChangeFlags() {
			this.entity.ClearChangeFlags();
		}

		public bool Changed() {
			return entity.Changed();
		}
	}
}
