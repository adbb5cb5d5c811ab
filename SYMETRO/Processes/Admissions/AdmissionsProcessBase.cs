using System;
using SYMETRO.Entities;
using CommandCreator = SYMETRO.Entities.DatabaseCommandCreator;
using System.IO;
using System.Reflection;

using SYMETRO.Processes;

namespace SYMETRO.Processes.Admissions
{
	/// <summary>
	/// Base for admissions processes; every construction checks rights and then rewrites the style
	/// sheet file.
	/// </summary>
	public abstract class AdmissionsProcessBase: ProcessBase
	{
		private const string CONST_STYLE_SHEET_FILE_NAME = "AdmissionsStyleSheet.css";
		protected abstract void CheckProcessPermissions();

        public AdmissionsProcessBase()
        {
            CheckProcessPermissions();
            CopyAdmissionsStyleSheet();
        }

		public static void CopyAdmissionsStyleSheet()
		{
			// define file resource name and location in TempFolder
			string fileResourceNamePart = "SYMETRO.Processes.Admissions.AdmissionsReports.";
			// The file goes to a fixed name in the temp folder and is overwritten on every call,
			// shared by all instances.
			string fileNewLocation = System.IO.Path.GetTempPath() + "\\" + CONST_STYLE_SHEET_FILE_NAME;
		
			// create the streams which will be used to get the file and write it to a temp location.
			Assembly assembly = typeof(Processes.Admissions.AdmissionsProcessBase).Assembly;

			// get the resources file stream to be copied
			using(Stream stream = assembly.GetManifestResourceStream(fileResourceNamePart + CONST_STYLE_SHEET_FILE_NAME))
			{
				// If the resource is not found, the stream is null and the reader throws here.
				StreamReader reader = new StreamReader(stream);
                // read all content from the styleSheet file
				string buffer = reader.ReadToEnd();
				// open a file stream to write it out.
				FileStream fileStream = new FileStream(fileNewLocation, FileMode.Create, FileAccess.ReadWrite);
				StreamWriter writer = new StreamWriter(fileStream);

				writer.Write(buffer);
				// clean up
				writer.Flush();
				writer.Close();
				reader.Close();
				fileStream.Close();
				stream.Close();
			}
		}
		
		/// <summary>
		/// Replace * with the correct wildcard for the database in use.
		/// Null input returns null.
		/// </summary>
		/// <example>
		/// ReplaceWildcardAny(null) returns null
		/// ReplaceWildcardAny("*") returns "%" when using an Oracle database.
		/// </example>
		public string ReplaceWildcardAny(string val)
		{
			if (val == null)
				return val;
			// Null input comes back as null; other text is only passed to Replace.
			return val.Replace(Cache.WildcardAny, Cache.CurrentDatabase.WildcardAny);
		}
		
		/// <summary>
		/// Replace ? with the correct wildcard for the database in use.
		/// Null input returns null.
		/// </summary>
		/// <example>
		/// ReplaceWildcardAny(null) returns null
		/// ReplaceWildcardAny("?") returns "_" when using an Oracle database.
		/// </example>
		public string ReplaceWildcardSingle(string val)
		{
			if (val == null)
				return val;
			return val.Replace(Cache.WildcardSingle, Cache.CurrentDatabase.WildcardSingle);
		}
		
		/// <summary>
		/// Replace * and ? with the correct wildcards for the database in use.
		/// Null input returns null.
		/// </summary>
		public string ReplaceWildcards(string val)
		{
			if (val == null)
				return val;
			// Any-wildcards are replaced first, then single ones.
			return ReplaceWildcardSingle(ReplaceWildcardAny(val));
		}
	}
}
