/*
 * Loads a student's details as they stood on a given date, for display only. doLoad(des, date)
 * fetches and fills the student, the parameterless doLoad reloads it with the recorded date, undo
 * reports Unknown and no save command is built.
 */
using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	public sealed class EditStudentInformationReadOnly: EditStudentBase
	{
		[DatabaseCommand("symetro.sta_pix_EditStudentInformation_GetStudentDetails_705")]
		protected override StudentEditResult doLoad(IIDEntity des, DateTime date)
		{
			currentDate = date;
			StudentEditResult stuResult = StudentEditResult.Failure;
			DataSet dataSet = null;
			
			if (des != null && des.ID != 0)
			{
				IDbCommand getStudentCommand = createDatabaseCommandFromAttribute();
				getStudentCommand.CommandType = CommandType.StoredProcedure;

				addCommandParameter(getStudentCommand, "@PersonID", des.ID);
				// Unlike the editable load, the query receives the date argument itself.
				addCommandParameter(getStudentCommand, "@effective_date", date);
				addCommandParameter(getStudentCommand, "@excludePhoto", UserOptionsCache.UserOptions.NarrowbandConnection);

				dataSet = Cache.CurrentDatabase.RetrieveDataSet(getStudentCommand,false);
				
				if (dataSet.Tables[0].Rows.Count > 0)
				{
					student = new Student();
					// Both values are set on the new student before Populate is called.
					student.ViewingEducationHistory = true;
					student.EffectiveDate = date;
                    student.Populate(dataSet.Tables);

                    if (Cache.InformationDomains.ViewPermitted(student.AttendanceModeAttribute.InformationDomain) &&
                       student.AttendanceMode == null)
                    {
                        // Defaults a missing attendance mode to the item with code X and clears
                        // its change flag; registration change flags are not cleared here.
                        student.AttendanceMode = SYMETRO.Entities.GroupCache.AttendanceModes.ItemByCode("X") as AttendanceMode;
                        student.AttendanceModeAttribute.ClearChangeFlag(); 
                    }

					// Applied after Populate, with the same date that was passed to the query.
					student.SetValuesForLeaver(date);
					stuResult = StudentEditResult.Success;
				}
			}

			// Any failure, including an ID of zero or no rows, leaves an empty Student.
			if (stuResult != StudentEditResult.Success)
			{
				student = new Student();
			}

			return stuResult;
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

		/// <returns>		StudentEditResult indicating whether the operation was successfull or not		</returns>
		//-----------------------------------
		protected override StudentEditResult doUndo()
		{
			return StudentEditResult.Unknown;
		}
		
		protected override IDbCommand getSaveCommand()
		{
			return null;
		}
	}
}
