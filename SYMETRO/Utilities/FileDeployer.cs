using System;
using System.IO;

namespace SYMETRO.Utilities
{
	/// <summary>
	/// Checks a fileset before it is deployed. The fileset is named by its file-deployment manifest:
	/// the manifest must pass the manifest schema (FileDeploymentManifest.xsd, shipped in the library
	/// as the resource SYMETRO.Utilities.FileDeploymentManifest.xsd) and load (Fileset), and the
	/// manifest and every file it installs (named relative to the manifest's folder) must carry a
	/// valid detached signature (SYMETROSignatureFile). A file whose signature cannot be checked is
	/// not valid.
	/// </summary>
	public class FileDeployer
	{
		/// <summary>
		/// The result of a check.
		/// </summary>
		public enum InstallStatus
		{
			/// <summary>The fileset is valid and may be deployed.</summary>
			InstallCompleted,
			/// <summary>As InstallCompleted, for a deployment that needs no restart.</summary>
			InstallCompletedNoReboot,
			/// <summary>The manifest is missing, fails its schema or does not load.</summary>
			ManifestInvalid,
			/// <summary>The manifest or a file it installs is missing, unsigned, or its signature fails or cannot be checked.</summary>
			SignatureInvalid
		}

		private const string ManifestSchemaResource = "SYMETRO.Utilities.FileDeploymentManifest.xsd";

		/// <summary>
		/// Set to true to write a message for each check carried out.
		/// </summary>
		public bool Debug = false;

		/// <summary>
		/// Checks the fileset whose manifest is manifestFile.
		/// </summary>
		/// <param name="manifestFile">The fileset's file-deployment manifest.</param>
		/// <param name="manifestOnly">True to check the manifest alone, false to check the files it installs as well.</param>
		public InstallStatus ValidateFileset(string manifestFile, bool manifestOnly)
		{
			if (!File.Exists(manifestFile))
			{
				writeDebug("Fileset manifest not found: " + manifestFile);
				return InstallStatus.ManifestInvalid;
			}

			Fileset manifest;
			string schemaFile = manifestSchema();
			try
			{
				manifest = new Fileset(manifestFile, schemaFile, Debug);
			}
			finally
			{
				File.Delete(schemaFile);
			}
			if (manifest.Status != Fileset.ManifestStatus.LoadedOk)
			{
				writeDebug("Fileset manifest did not load: " + manifest.Status);
				return InstallStatus.ManifestInvalid;
			}

			if (!signed(manifestFile))
			{
				return InstallStatus.SignatureInvalid;
			}
			if (!manifestOnly)
			{
				string folder = Path.GetDirectoryName(Path.GetFullPath(manifestFile));
				foreach (string file in manifest.FilesToInstall)
				{
					if (!signed(Path.Combine(folder, file)))
					{
						return InstallStatus.SignatureInvalid;
					}
				}
			}

			writeDebug("Fileset " + manifest.FilesetId + " is valid");
			return InstallStatus.InstallCompleted;
		}

		/// <summary>
		/// Whether the file is there and its detached signature checks.
		/// </summary>
		private bool signed(string file)
		{
			bool valid = false;
			try
			{
				valid = File.Exists(file) && SYMETROSignatureFile.CheckFileSignature(file);
			}
			catch (Exception e)
			{
				writeDebug("Signature of " + file + " could not be checked: " + e.Message);
			}
			if (!valid)
			{
				writeDebug("Signature check failed: " + file);
			}
			return valid;
		}

		/// <summary>
		/// The manifest schema, written from the library's resource to a temporary file for Fileset.
		/// </summary>
		private static string manifestSchema()
		{
			string schemaFile = Path.GetTempFileName();
			using (Stream schema = typeof(FileDeployer).Assembly.GetManifestResourceStream(ManifestSchemaResource))
			using (FileStream file = new FileStream(schemaFile, FileMode.Create, FileAccess.Write))
			{
				schema.CopyTo(file);
			}
			return schemaFile;
		}

		private void writeDebug(string message)
		{
			if (Debug)
			{
				Console.WriteLine("FileDeployer: " + message);
			}
		}
	}
}
