/*
 * Loads one student's full details for editing and builds the command that saves them. doLoad(des,
 * date) fetches the student by person ID, fills it and records the date; the parameterless doLoad
 * and doUndo later reload that same student through Load with the recorded date. DOAChangeMessage
 * builds the confirmation text for a changed admission date.
 */
using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Process for editing the details of a student.
	/// </summary>
	public sealed class EditStudentInformation: EditStudentBase
	{
		//-------------------
		public EditStudentInformation()
		{
		}

		[DatabaseCommand("symetro.sta_pix_EditStudentInformation_GetStudentDetails_705")]
		protected override StudentEditResult doLoad(IIDEntity des, DateTime date)
		{
			// Kept so that later reloads use the same date; the query itself is sent the
			// EffectiveDate property instead.
			currentDate = date;
			StudentEditResult stuResult = StudentEditResult.Failure;
			DataSet dataSet = null;

			if (des != null && des.ID != 0)
			{
				IDbCommand getStudentCommand = createDatabaseCommandFromAttribute();
				getStudentCommand.CommandType = CommandType.StoredProcedure;

				addCommandParameter(getStudentCommand, "@PersonID", des.ID);
				addCommandParameter(getStudentCommand, "@effective_date", EffectiveDate);
				addCommandParameter(getStudentCommand, "@excludePhoto", UserOptionsCache.UserOptions.NarrowbandConnection);

				dataSet = Cache.CurrentDatabase.RetrieveDataSet(getStudentCommand,false);
				
				// Any rows in the first table mean the student was found; otherwise the result
				// stays Failure.
				if (dataSet.Tables[0].Rows.Count > 0)
				{
					student = new Student();
                    student.Populate(dataSet.Tables);

					// Attendance Mode can be null
                    if(Cache.InformationDomains.ViewPermitted(student.AttendanceModeAttribute.InformationDomain) &&
                        student.AttendanceMode == null)
                    {
                        // A missing attendance mode is shown as the item with code X, and the
                        // change flags are cleared so this default is not taken as an unsaved
                        // edit.
                        student.AttendanceMode = SYMETRO.Entities.GroupCache.AttendanceModes.ItemByCode("X") as AttendanceMode;
                        student.AttendanceModeAttribute.ClearChangeFlag(); 
                        student.RegDetails.ClearChangedFlags(); 
                    }

					stuResult = StudentEditResult.Success;
				}
				
				// Runs for any non-zero ID, even when no rows came back.
				setReadOnlyFields();
				dataSet.Dispose();
			}

			// On failure the student is replaced by an empty Student, so this method never leaves
			// a null or earlier student behind.
			if (stuResult != StudentEditResult.Success)
			{
				student = new Student();
			}

			return stuResult;
		}
		[DatabaseCommand("symetro.sta_pix_EditStudentInformation_Save_705")]
		protected override IDbCommand getSaveCommand()
		{
			IDbCommand cmd = createDatabaseCommandFromAttribute();
			cmd.CommandType = CommandType.StoredProcedure;
			
			addCommandParameter(cmd,"@PersonID",student.PersonID);
			addCommandParameter(cmd,"@user_id",Cache.CurrentUser.UserID);
			// F marks a save of an existing student; @canthirdpartycalled is only sent when set
			// and is otherwise left out.
			addCommandParameter(cmd,"@new_student" ,"F");
			
			if (canthirdpartycalled)
			{
				addCommandParameter(cmd, "@canthirdpartycalled", "T");
			}

			return cmd;
		}

		//-----------------------------------
		/// <returns>		StudentEditResult indicating whether the operation was successfull or not		</returns>
		//-----------------------------------
		protected override StudentEditResult doLoad()
		{
			StudentEditResult result = StudentEditResult.Failure;
			
			if (student != null)
			{
				Load(student, currentDate);
				result = StudentEditResult.Success;
			}
			
			return result;
		}

		//-----------------------------------
		/// <returns>		StudentEditResult indicating whether the operation was successfull or not		</returns>
		//-----------------------------------
		protected override StudentEditResult doUndo()
		{
			StudentEditResult result = StudentEditResult.Failure;
			
			if (student != null)
			{
				// EffectiveDate is reset to today, then the student is reloaded with the recorded
				// date.
				EffectiveDate = DateTime.Today;
				Load(student, currentDate);
				result = StudentEditResult.Success;
			}
			
			return result;
		}

		public override bool WarnDOAChange()
		{
			return false;
		}

		public override string DOAChangeMessage()
		{
			string message = Cache.UserInterfaceLabel("The Students date of Admission has been changed from ") +
				Student.DateOfAdmissionAttribute.PreviousValue.ToShortDateString() + " to " +
				Student.DateOfAdmissionAttribute.Value.ToShortDateString() + '\n';

			string description = "";
			// A later admission date gets the warning that records between the dates will be
			// deleted; an earlier or equal one gets the hint to adjust history. Only the opening
			// phrase and the question pass through UserInterfaceLabel.
			if(Student.DateOfAdmissionAttribute.Value > Student.DateOfAdmissionAttribute.PreviousValue)
			{
				description = "All registration information and attendance marks between these dates will be deleted when you save the change." + '\n';
			}
			else
			{
				description = "You may need to adjust the students registration history and enter attendance marks" + '\n';
			}

			string question = Cache.UserInterfaceLabel("Do you wish to continue ?");

			return message + description + question;
		}
	}
}
