using System;
using System.Text;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Base64 text form of a string (UTF-8), as the scheduled task keeps its command line in the
	/// database between its TJFB/TJFE markers. It is an encoding, not an encryption.
	/// </summary>
	public static class Encrypt64
	{
		public static string base64Encode(string text)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
		}

		public static string base64Decode(string encoded)
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
		}
	}
}
