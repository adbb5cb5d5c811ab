namespace SYMETRO.Utilities
{
	using System.IO;

	/// <summary>
	/// File-system checks on names the user types.
	/// </summary>
	public sealed class FileSystemUtilities
	{
		/// <summary>
		/// True when the name holds a character a file name may not have (null holds none).
		/// </summary>
		public static bool ContainsInvalidFileNameCharacters(string fileName)
		{
			return fileName != null && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0;
		}
	}
}
