using System;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Finds out where the databases a user can reach are hosted.
	/// </summary>
	public class AvailableDatabasesProcess
	{
		/// <summary>
		/// The machine (and instance) hosting the named server: "." and ".\instance" name this
		/// machine, any other name is the machine itself.
		/// </summary>
		public string GetMachineAndInstanceHostingServer(string serverName)
		{
			if (serverName == "." || serverName.StartsWith(".\\"))
			{
				return Environment.MachineName + serverName.Substring(1);
			}
			return serverName;
		}
	}
}
