/*
 * Loads full ASL data for one intake group and rejects groups with nothing to export. Load reads
 * the group's data set by ID and fills an ASLData from it, combined with the given
 * FinaliseApplications.
 */
using System.Data;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using SYMETRO.Entities.Admissions.Statutory;

namespace SYMETRO.Processes.Admissions
{
	public class FullAslEntry : AbstractAsl
	{
		private static FullAslEntry instance;
			
		/// <summary>
		/// Runs once, on first use. It creates the shared instance, populates LookupCache and adds
		/// InvalidIntakeGroupException to the registered database exceptions.
		/// </summary>
		static FullAslEntry()
		{
			instance = new FullAslEntry();
			LookupCache.Populate();
			DatabaseException.RegisteredDatabaseExceptions.Add(typeof(InvalidIntakeGroupException));
		}

		public FullAslEntry()
		{
		}
		public static FullAslEntry Instance
		{
			get
			{
				return instance;
			}
		}

		protected override void CheckProcessPermissions()
		{
			if (Licencing.Licence != enumLicence.Complete)
			{
				throw new ProcessUnavailableException("You do not have rights to run this routine");
			}
		}

		public ASLData Load(IntakeGroup intakeGroup, FinaliseApplications finaliseApplications)
		{
			DataSet data = LoadIntakeGroup(intakeGroup.ID);
			ASLData aslData = new ASLData(intakeGroup);
			aslData.Populate(data, finaliseApplications);
			// An ASLData with no members is refused with a DataException rather than returned, so
			// callers never export an empty list.
			if (aslData.Members.Count == 0)
			{
				throw new DataException("This intake group contains no members who have an application reference and a status of applied.");
			}
			return aslData;			
		}
	}
}
