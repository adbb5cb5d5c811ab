using System.IO;
using System.IO.Compression;

namespace SYMETRO.Utilities
{
	/// <summary>
	/// Packs a document into a zip archive of one named entry, and takes it out again.
	/// </summary>
	public sealed class CESZip
	{
		/// <summary>A zip archive holding the data as its one entry; null gives null.</summary>
		public static byte[] CreateZip(byte[] data, string entryName)
		{
			if (data == null)
			{
				return null;
			}
			using (MemoryStream zipped = new MemoryStream())
			{
				using (ZipArchive archive = new ZipArchive(zipped, ZipArchiveMode.Create, true))
				{
					using (Stream entry = archive.CreateEntry(entryName).Open())
					{
						entry.Write(data, 0, data.Length);
					}
				}
				return zipped.ToArray();
			}
		}

		/// <summary>The named entry of a zip archive; null gives null.</summary>
		public static byte[] ExtractZip(byte[] zip, string entryName)
		{
			if (zip == null)
			{
				return null;
			}
			using (ZipArchive archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read))
			{
				using (Stream entry = archive.GetEntry(entryName).Open())
				{
					MemoryStream data = new MemoryStream();
					entry.CopyTo(data);
					return data.ToArray();
				}
			}
		}
	}
}
