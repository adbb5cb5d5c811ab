/*
 * Holds one student school history record for the processes built on this class. The parameterless
 * constructor leaves it null until the SchoolHistory property or the other constructor sets it.
 */
namespace SYMETRO.Processes
{
using SYMETRO.Entities;

	//Base class for Student School History processes 
    public	class EditStudentSchoolHistory : AbstractProcess
	{
		#region Instance variables

		protected StudentSchoolHistory schoolHistory;

		#endregion


		#region Constructors

		public EditStudentSchoolHistory()
		{
		}


        public EditStudentSchoolHistory(StudentSchoolHistory thisHistory)
        {
            schoolHistory = thisHistory;
		}

		#endregion


		#region Properties

		public StudentSchoolHistory SchoolHistory
		{
			get { return schoolHistory;  }
			set { schoolHistory = value; }
		}

		#endregion
    }
}
