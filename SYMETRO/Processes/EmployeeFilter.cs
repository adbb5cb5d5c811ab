namespace SYMETRO.Processes {
	
	
	/// <summary>
	/// These values are stored in the database, so existing numbers must never change. Unknown,
	/// zero, is the default for an unset field.
	/// </summary>
	public enum EmployeeFilter : int
	{		
		// add new members at end of list as these values are persisted to the database
		Unknown                    = 0,
		ExTeachers                 = 1,
		CurrentTeachers            = 2,
		CurrentNonTeachers         = 3,
		All                        = 4,
		AllCurrent                 = 5,
		AllFuture                  = 6,
		AllLeaverSupportStaff      = 7,
		AllLeaverStaff				= 8,
		

   
	} // End Enum EmployeeFilter
} // End Namespace SYMETRO.Processes
