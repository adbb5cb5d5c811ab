namespace SYMETRO.DocumentServer
{
	/// <summary>
	/// What a SYMETRO Document Server serves at its ActivationURL (.../DocumentServer.rem) through
	/// .NET Remoting. Files are kept apart per database: each call names the machine the database
	/// runs on and the database. The stored bytes are the client's: zipped and encrypted.
	/// </summary>
	public interface IDocumentServer
	{
		/// <summary>True when the server answers.</summary>
		bool Ping();

		/// <summary>Makes room for a file of this size before it is uploaded; false when there is none.</summary>
		bool Reserve(string serverMachineName, string databaseName, string storedFilename, int fileSize);

		bool Exists(string serverMachineName, string databaseName, string storedFilename);

		/// <summary>Stores the file, replacing one of the same name.</summary>
		bool Upload(string serverMachineName, string databaseName, string storedFilename, byte[] data);

		/// <summary>The stored bytes, or null when there is no such file.</summary>
		byte[] Download(string serverMachineName, string databaseName, string storedFilename);

		bool Delete(string serverMachineName, string databaseName, string storedFilename);

		/// <summary>
		/// The files of the database that are neither links nor ignored files, each as
		/// "name*created*written" with the times in the sortable form (yyyy-MM-ddTHH:mm:ss).
		/// </summary>
		string[] GetOrphanedDocuments(string serverMachineName, string databaseName, string[] links, string[] ignoredFiles);

		string[] GetVersionInformation();
	}
}
