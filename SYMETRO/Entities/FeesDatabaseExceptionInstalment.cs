/*
 * Database exception for an instalment that cannot be saved, carrying either a caller-supplied
 * message or a localised default.
 */
using System;

namespace SYMETRO.Entities
{

/// <summary>
/// Used to throws B/O database exception rules
/// </summary>
 public class FeesDatabaseExceptionInstalment:DatabaseException
	{
      private string  message;
      public override String Message 
		{
			get {return message;}
		}
    
       public static int ExceptionID = -1582356164;


       public FeesDatabaseExceptionInstalment(string[] errorParameters)
       {
           // Only the first parameter is used; an empty array selects the default text.
           if(errorParameters.Length > 0)
               message = errorParameters[0];
           else
               message = Cache.UserInterfaceLabel("This instalment is not processed, hence cannot be saved.");

       }
    }

}
