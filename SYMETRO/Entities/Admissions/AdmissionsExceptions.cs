using System;

namespace SYMETRO.Entities.Admissions
{
	/// <summary>
	/// Raised when an application to delete still has fees. The first error parameter, when given, replaces the default message.
	/// </summary>
	public class DatabaseExceptionApplicationHasFees : DatabaseException
	{
		public static int ExceptionID = 52001;

		private string message = "The application cannot be deleted as it has fees recorded against it.";

		public DatabaseExceptionApplicationHasFees(string[] errorParameters)
			: base()
		{
			if (errorParameters != null && errorParameters.Length > 0 && !string.IsNullOrEmpty(errorParameters[0]))
			{
				message = errorParameters[0];
			}
		}

		public override string Message
		{
			get { return Cache.UserInterfaceLabel(message); }
		}
	}

	/// <summary>
	/// Raised when an applicant to delete still has a dinner money balance. The first error parameter, when given, replaces the default message.
	/// </summary>
	public class DatabaseExceptionApplicantHasDinnerMoneyBalance : DatabaseException
	{
		public static int ExceptionID = 52002;

		private string message = "The application cannot be deleted as the applicant has a dinner money balance.";

		public DatabaseExceptionApplicantHasDinnerMoneyBalance(string[] errorParameters)
			: base()
		{
			if (errorParameters != null && errorParameters.Length > 0 && !string.IsNullOrEmpty(errorParameters[0]))
			{
				message = errorParameters[0];
			}
		}

		public override string Message
		{
			get { return Cache.UserInterfaceLabel(message); }
		}
	}

	/// <summary>
	/// Raised when a save would make a second intake group, admission group or criterion of the same name. The first error parameter, when given, replaces the default message.
	/// </summary>
	public class DatabaseExceptionDuplicateEntity : DatabaseException
	{
		public static int ExceptionID = 52003;

		private string message = "An item with this name already exists.";

		public DatabaseExceptionDuplicateEntity(string[] errorParameters)
			: base()
		{
			if (errorParameters != null && errorParameters.Length > 0 && !string.IsNullOrEmpty(errorParameters[0]))
			{
				message = errorParameters[0];
			}
		}

		public override string Message
		{
			get { return Cache.UserInterfaceLabel(message); }
		}
	}

	/// <summary>
	/// Raised when a policy is saved under the name of another. The first error parameter, when given, replaces the default message.
	/// </summary>
	public class DatabaseExceptionDuplicatePolicyName : DatabaseException
	{
		public static int ExceptionID = 52004;

		private string message = "A policy with this name already exists.";

		public DatabaseExceptionDuplicatePolicyName(string[] errorParameters)
			: base()
		{
			if (errorParameters != null && errorParameters.Length > 0 && !string.IsNullOrEmpty(errorParameters[0]))
			{
				message = errorParameters[0];
			}
		}

		public override string Message
		{
			get { return Cache.UserInterfaceLabel(message); }
		}
	}

	/// <summary>
	/// Raised when a policy an intake group uses is deleted or changed. The first error parameter, when given, replaces the default message.
	/// </summary>
	public class DatabaseExceptionPolicyAssociatedIntake : DatabaseException
	{
		public static int ExceptionID = 52005;

		private string message = "The policy is used by an intake group.";

		public DatabaseExceptionPolicyAssociatedIntake(string[] errorParameters)
			: base()
		{
			if (errorParameters != null && errorParameters.Length > 0 && !string.IsNullOrEmpty(errorParameters[0]))
			{
				message = errorParameters[0];
			}
		}

		public override string Message
		{
			get { return Cache.UserInterfaceLabel(message); }
		}
	}

	/// <summary>
	/// Raised when an application is saved for an applicant who has another open application. The first error parameter, when given, replaces the default message.
	/// </summary>
	public class DatabaseExceptionOpenApplication : DatabaseException
	{
		public static int ExceptionID = 52006;

		private string message = "The applicant already has an open application.";

		public DatabaseExceptionOpenApplication(string[] errorParameters)
			: base()
		{
			if (errorParameters != null && errorParameters.Length > 0 && !string.IsNullOrEmpty(errorParameters[0]))
			{
				message = errorParameters[0];
			}
		}

		public override string Message
		{
			get { return Cache.UserInterfaceLabel(message); }
		}
	}

	/// <summary>
	/// Raised when a visit location is added twice. The first error parameter, when given, replaces the default message.
	/// </summary>
	public class DuplicateVisitLocationException : DatabaseException
	{
		public static int ExceptionID = 52007;

		private string message = "This visit location already exists.";

		public DuplicateVisitLocationException(string[] errorParameters)
			: base()
		{
			if (errorParameters != null && errorParameters.Length > 0 && !string.IsNullOrEmpty(errorParameters[0]))
			{
				message = errorParameters[0];
			}
		}

		public override string Message
		{
			get { return Cache.UserInterfaceLabel(message); }
		}
	}

	/// <summary>
	/// Raised when the admissions school list of an intake group cannot be loaded. The first error parameter, when given, replaces the default message.
	/// </summary>
	public class InvalidIntakeGroupException : DatabaseException
	{
		public static int ExceptionID = 52008;

		private string message = "The intake group is not valid for an admissions school list.";

		public InvalidIntakeGroupException(string[] errorParameters)
			: base()
		{
			if (errorParameters != null && errorParameters.Length > 0 && !string.IsNullOrEmpty(errorParameters[0]))
			{
				message = errorParameters[0];
			}
		}

		public override string Message
		{
			get { return Cache.UserInterfaceLabel(message); }
		}
	}

	/// <summary>
	/// Raised when an applicant is given the unique pupil number of another person. The first error parameter, when given, replaces the default message.
	/// </summary>
	public class DatabaseExceptionDuplicateUPN : DatabaseException
	{
		public static int ExceptionID = 52009;

		private string message = "The UPN entered is a duplicate";

		public DatabaseExceptionDuplicateUPN(string[] errorParameters)
			: base()
		{
			if (errorParameters != null && errorParameters.Length > 0 && !string.IsNullOrEmpty(errorParameters[0]))
			{
				message = errorParameters[0];
			}
		}

		public override string Message
		{
			get { return Cache.UserInterfaceLabel(message); }
		}
	}

	/// <summary>
	/// Raised when an ADT file is imported into another school. The first error parameter, when given, replaces the default message.
	/// </summary>
	public class DatabaseExceptionADTFileNotAddressedToSchool : DatabaseException
	{
		public static int ExceptionID = 52010;

		private string message = "The ADT file is not addressed to this school.";

		public DatabaseExceptionADTFileNotAddressedToSchool(string[] errorParameters)
			: base()
		{
			if (errorParameters != null && errorParameters.Length > 0 && !string.IsNullOrEmpty(errorParameters[0]))
			{
				message = errorParameters[0];
			}
		}

		public override string Message
		{
			get { return Cache.UserInterfaceLabel(message); }
		}
	}

	/// <summary>
	/// Raised when an ADT file's status does not allow its import. The first error parameter, when given, replaces the default message.
	/// </summary>
	public class DatabaseExceptionADTStatusFailure : DatabaseException
	{
		public static int ExceptionID = 52011;

		private string message = "The status of the ADT file does not allow it to be imported.";

		public DatabaseExceptionADTStatusFailure(string[] errorParameters)
			: base()
		{
			if (errorParameters != null && errorParameters.Length > 0 && !string.IsNullOrEmpty(errorParameters[0]))
			{
				message = errorParameters[0];
			}
		}

		public override string Message
		{
			get { return Cache.UserInterfaceLabel(message); }
		}
	}

	/// <summary>
	/// Raised when an ADT file's header lacks information. The first error parameter, when given, replaces the default message.
	/// </summary>
	public class DatabaseExceptionADTHeaderInformationMissing : DatabaseException
	{
		public static int ExceptionID = 52012;

		private string message = "The header of the ADT file is incomplete.";

		public DatabaseExceptionADTHeaderInformationMissing(string[] errorParameters)
			: base()
		{
			if (errorParameters != null && errorParameters.Length > 0 && !string.IsNullOrEmpty(errorParameters[0]))
			{
				message = errorParameters[0];
			}
		}

		public override string Message
		{
			get { return Cache.UserInterfaceLabel(message); }
		}
	}

	/// <summary>
	/// Raised when the group chosen for an ADT import does not exist. The first error parameter, when given, replaces the default message.
	/// </summary>
	public class DatabaseExceptionADTFilePAGIDFailure : DatabaseException
	{
		public static int ExceptionID = 52013;

		private string message = "The pre-admission group chosen for the ADT file does not exist.";

		public DatabaseExceptionADTFilePAGIDFailure(string[] errorParameters)
			: base()
		{
			if (errorParameters != null && errorParameters.Length > 0 && !string.IsNullOrEmpty(errorParameters[0]))
			{
				message = errorParameters[0];
			}
		}

		public override string Message
		{
			get { return Cache.UserInterfaceLabel(message); }
		}
	}

	/// <summary>
	/// Raised when no intake group matches an ADT file. The first error parameter, when given, replaces the default message.
	/// </summary>
	public class DatabaseExceptionADTFileIntakeGroupFailure : DatabaseException
	{
		public static int ExceptionID = 52014;

		private string message = "No intake group matches the ADT file.";

		public DatabaseExceptionADTFileIntakeGroupFailure(string[] errorParameters)
			: base()
		{
			if (errorParameters != null && errorParameters.Length > 0 && !string.IsNullOrEmpty(errorParameters[0]))
			{
				message = errorParameters[0];
			}
		}

		public override string Message
		{
			get { return Cache.UserInterfaceLabel(message); }
		}
	}

	/// <summary>
	/// Raised when an application of an ADT file cannot be imported in its state. The first error parameter, when given, replaces the default message.
	/// </summary>
	public class DatabaseExceptionADTStateFailure : DatabaseException
	{
		public static int ExceptionID = 52015;

		private string message = "An application of the ADT file is in a state that cannot be imported.";

		public DatabaseExceptionADTStateFailure(string[] errorParameters)
			: base()
		{
			if (errorParameters != null && errorParameters.Length > 0 && !string.IsNullOrEmpty(errorParameters[0]))
			{
				message = errorParameters[0];
			}
		}

		public override string Message
		{
			get { return Cache.UserInterfaceLabel(message); }
		}
	}
}
