using SYMETRO.Entities;
using SYMETRO.Utilities;

namespace SYMETRO.Processes
{
	/// <summary>
	/// Summary description for FilesetImportProcess.
	/// </summary>

	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.CurriculumPlanning)]
	public sealed class FilesetImportProcess : AbstractProcess
	{
		/// <summary>
		/// Import xml files.
		/// </summary>
		private FileDeployer fileDeployer = null;

        /// <summary>
        /// DMS file handler for dealing with DMS indirection files etc.
        /// </summary>
        private static DMSFileHandler dmsFileHandler;

		/// <summary>
		/// Set to true to show messageboxes for each validation check carried out when the fileset is deployed. 
		/// </summary>
		private bool _debugMode = false;

		/// <summary>
		/// Accessor method for DebugMode. 
		/// </summary>
		public bool DebugMode
		{
			get
			{
				return _debugMode;
			}
			set
			{
				_debugMode = value;
				// The deployer only exists after ValidateFileset, so the flag is copied across
				// when it is created and pushed here if it already exists.
				if(fileDeployer != null )
				{
					fileDeployer.Debug = value;
				}
			}
		}

		public FilesetImportProcess()
		{
		}

		/// <summary>
		/// Validates the fileset
		/// </summary>
		public bool ValidateFileset(string filesetPath)
		{
			bool validated = false;

			FileDeployer.InstallStatus installStatus;		
			
			fileDeployer = new FileDeployer();
			
			fileDeployer.Debug = this.DebugMode;

			installStatus = fileDeployer.ValidateFileset(filesetPath, false );

			// Both completion states count as valid; every other install status returns false.
			if(installStatus == FileDeployer.InstallStatus.InstallCompleted || 
				installStatus == FileDeployer.InstallStatus.InstallCompletedNoReboot)
				validated = true;
						
			return validated;
		}
			
		public FileDeployer Deployer
		{
			get { return fileDeployer; }
		}

        /// <summary>
        /// Gets the current value of fileset number from the DMS file.
        /// Returns 2100 otherwise.
        /// </summary>
        public string GetCurrentFilesetNumber()
        {
            try
            {
                // The second argument is the fileset number used as the default, 2100, which is
                // also what the catch below returns.
                dmsFileHandler = new DMSFileHandler("SchoolCensusIndirectionFile.txt", 2100);
                return dmsFileHandler.FilesetNumber.ToString();
            }
            catch (DMSFileHandlerException)
            {
                // couldn't find/open the file so just return 2100 which is the default for when no DMS change has been made
                return 2100.ToString();
            }
        }
	}
}
