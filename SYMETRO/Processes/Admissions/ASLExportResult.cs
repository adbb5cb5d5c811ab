using System;

namespace SYMETRO.Processes.Admissions
{
	/// <summary>
	/// Used to hold the result of exporting an ASL.
	/// </summary>
	public class ASLExportResult
	{
		/// <summary>
		/// Constructor for an ASLExportResult.
		/// </summary>
		/// <param name="errors">An array of errors. Pass an empty array for no errors.</param>
		/// <param name="fileNames">An array of file names that were successfully saved.</param>
		internal ASLExportResult(string[] errors, string[] fileNames)
		{
			// Nulls are rejected here, so Success and the getters never see a null array. Empty
			// arrays mean success with nothing saved or reported.
			if (errors== null)
				throw new ArgumentNullException("errors");

			if (fileNames == null)
				throw new ArgumentNullException("fileNames");

			this.errors = errors;
			this.fileNames = fileNames;
		}

		/// <summary>
		/// Whether the export was a success (i.e. whether there were any errors).
		/// </summary>
		public bool Success
		{
			get
			{
				// Success depends only on errors; a result can succeed with no file names.
				return errors.Length == 0;
			}
		}

		/// <summary>
		/// An array of file names that were successfully saved.
		/// </summary>
		public string[] FileNames
		{
			get
			{
				return fileNames;
			}
		}

		/// <summary>
		/// An array of errors that occured as a result of trying to save the ASLs. 
		/// Will be a zero-length array if there were no errors.
		/// </summary>
		public string[] Errors
		{
			get
			{
				return errors;
			}
		}

		// Member Variables
		private string[] errors;
		private string[] fileNames;
	}
}
