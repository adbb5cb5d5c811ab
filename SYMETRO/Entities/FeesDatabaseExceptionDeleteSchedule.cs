/*
 * Exception raised when a schedule cannot be deleted. Its message is the first error parameter
 * when one is supplied; otherwise it is a default label looked up through
 * Cache.UserInterfaceLabel.
 */
#region

#endregion

namespace SYMETRO.Entities;

/// <summary>
/// Summary description for FeesDatabaseExceptionDeleteSchedule.
/// </summary>
public class FeesDatabaseExceptionDeleteSchedule : DatabaseException
{
    private string message;

    public FeesDatabaseExceptionDeleteSchedule(string[] errorParameters)
    {
        // Only the first parameter is used; any others are ignored.
        if (errorParameters.Length > 0)
        {
            message = errorParameters[0];
        }
        else
        {
            message = Cache.UserInterfaceLabel("This schedule has been processed, hence cannot be deleted.");
        }
    }

    public override string Message
    {
        get { return message; }
    }

    public static int ExceptionID = -1582356166;
}
