using System;
using System.IO;
using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Handles indirection files and retrieval of files from DMS.
	/// </summary>
	public class DMSFileHandler : ProcessBase
	{
		private const string PROC_GET_DMS_INTERNAL_FILNAME = "symetro.db_pix_get_dms_internal_filename";
		private System.Collections.Hashtable indirectionTable;
		private string tempDirectory;
		private int minimumFileset;
		public int FilesetNumber;

        public DateTime install_date;

		public DMSFileHandler( int minimumFilesetNumber )
		{
			minimumFileset = minimumFilesetNumber;
			tempDirectory = System.IO.Path.GetTempPath();
			if ( ! Directory.Exists ( tempDirectory ) )
			{
				throw new DMSFileHandlerException ( "The temporary directory does not exist (" 
					+ tempDirectory + ")" );
			}
		}

		/// <summary>
		/// Creates a DMSFileHandler which has an indirection table containing all filenames in the named indirectionTableFile.
		/// The table is accessible via the IndirectionTable property.
		/// </summary>
		/// <param name="indirectionTableFilename">Filename of indirection file which contains list
		/// of file indirections - i.e. the File Locator appendix. Each indirection is stored 
		/// as a key/value pair in the indirection table</param>
		/// <param name="minimumFilesetNumber">The minimum fileset that is required to allow the operation to proceed.</param>
		
		public DMSFileHandler ( string indirectionTableFilename, int minimumFilesetNumber ) 
			: this ( minimumFilesetNumber )
		{
			// Filled only when the indirection file downloads; the single-argument constructor
			// leaves this null.
			indirectionTable = new System.Collections.Hashtable(7);
			string localIndirectionFileName = RetrieveDocumentFromDMS ( indirectionTableFilename );
			
			// A successful download that leaves no local file is still treated as a retrieval
			// failure.
			if ( File.Exists ( localIndirectionFileName ) )
			{
				populateIndirectionHashtable(localIndirectionFileName);
			}	
			else
			{
				throw new DMSFileHandlerException("Cannot retrieve indirection file from DMS" );
			}
			
		}
		
		public System.Collections.Hashtable IndirectionTable
		{
			get
			{
				return this.indirectionTable;
			}
		}

		/// <summary>
		/// Retrieve the document with the given filename to the local file system. Return
		/// the local filename (including path) as the result.
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public string RetrieveDocumentFromDMS ( string filename )
		{
			// Check DMS is available
			DocumentServers docServers = new DocumentServers();
			// Ping can fail by throwing or by returning false; both become a
			// DMSFileHandlerException naming the file.
			bool DMSOk = false;
			
			try
			{
				DMSOk = docServers.Ping();
			}
			catch (System.Exception ex)
			{
				throw new DMSFileHandlerException ( "DMS server unavailable. Cannot retrieve file " + filename, ex );
			}

			if ( !DMSOk )
			{
				throw new DMSFileHandlerException ( "DMS server unavailable. Cannot retrieve file " + filename );
			}

			// Get the Internal DMS filename for the database field value provided (e.g. for Learning Plan)
			string filenameInDMS = getFilenameAsKnownByDMS ( filename );

			// If the lookup returned no fileset column, FilesetNumber keeps its previous value (0
			// on a new handler), so a positive minimum then fails here.
			if ( this.FilesetNumber < minimumFileset )
			{
				throw new DMSFileHandlerException ( "The installed fileset number is too low. Expected at least fileset " 
					+ minimumFileset.ToString() + " but found fileset " 
					+ this.FilesetNumber.ToString() );
			}

			// Get the file from DMS to the local file system.
			string localFilename = System.IO.Path.Combine (tempDirectory, filename);

			bool fileDownloadOk = docServers.DownloadFile (filenameInDMS, localFilename);

			if ( !fileDownloadOk )
			{
				throw new DMSFileHandlerException ("An error occurred during file retrieval. Cannot retrieve file " + filename );
			}

			return localFilename;
		}

		/// <summary>
		/// Returns the filename by which this file is known in DMS for example:
		/// LearningPlan9999.doc will be returned as 3/1.DOC
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		[DatabaseCommand("symetro.db_pix_get_dms_internal_filename")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string getFilenameAsKnownByDMS( string filename)
		{
			IDbCommand dbc = createDatabaseCommandFromAttribute();
			dbc.CommandType = CommandType.StoredProcedure;
			dbc.CommandTimeout = 60;
	  
			addCommandParameter ( dbc, "@filename", filename );

			DataTable dt = SYMETRO.Entities.Cache.CurrentDatabase.RetrieveDataTable(dbc);
			string key = string.Empty;

			if (dt != null && dt.Rows.Count > 0)
			{
				// Only the first row is read; with no rows the key stays empty and the download is
				// attempted with an empty name.
				key = (string)dt.Rows[0].ItemArray[0];
				if (dt.Rows[0].ItemArray.Length > 1)
				{
					try
					{
						// The install date is read only when a third column is present.
						this.FilesetNumber = (int)dt.Rows[0].ItemArray[1];
						if (dt.Rows[0].ItemArray.Length > 2)
                        this.install_date = (DateTime)dt.Rows[0].ItemArray[2];
					}
					catch (System.ArgumentException)
					{				
					}
				
				}
			}

			return key;
		}

		private void populateIndirectionHashtable( string indirectionFile )
		{
			using ( StreamReader indReader = new StreamReader ( indirectionFile ) )
			{
				string line;

				while ( ( line = indReader.ReadLine() ) != null )
				{
					if ( line.Trim().Length == 0 )
					{
						continue;
					}

					// Only lines whose first character is '#' are comments; leading whitespace
					// makes it a key line.
					if ( line.StartsWith ( "#" ) )
					{
						continue;
					}

					int equalsPos = line.IndexOf ( "=" );

					if ( equalsPos < 0 )
					{
						throw new DMSFileHandlerException ( "Invalid line found in indirection file " 
							+ indirectionFile );
					}
					
					// Includes key but not equals sign
					string key = line.Substring(0,equalsPos);
					string indirection = line.Substring(equalsPos+1);

					// Duplicates abort the whole load, leaving the table partly filled.
					if ( indirectionTable.ContainsKey ( key ) )
					{					
						throw new DMSFileHandlerException ( "Duplicate key found in indirection file " 
							+ indirectionFile );
					}
					
					this.indirectionTable.Add( key, indirection );

				}

				indReader.Close();
			}
		}
	}
}
