/*
 * Reports DMS availability by pinging a new DocumentServers instance.
 */
namespace SYMETRO.Processes
{
	public class CheckDMSAvailability
	{
		public static bool CheckIsDMSAvailable()
		{  
			DocumentServers docServers = new DocumentServers();
			return docServers.Ping();
		}	
	}
}
