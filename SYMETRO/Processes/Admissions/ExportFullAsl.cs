/*
 * Exports full ASL data for an intake group through the AbstractExportAsl base. Each Export stores
 * the path, group and callback, clears m_result, and loads data with FullAslEntry using a
 * FinaliseApplications set. The four-argument overload takes that set as an argument and calls
 * StartExport. The two-argument overload uses the set stored in the FinaliseApplications property,
 * runs DoExport directly and returns m_result.
 */
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using SYMETRO.Entities.Admissions.Statutory;

namespace SYMETRO.Processes.Admissions
{
	public class ExportFullAsl : AbstractExportAsl
	{
		static private ExportFullAsl m_instance = new ExportFullAsl();

		private FinaliseApplications m_finaliseApplications;

		public static ExportFullAsl Instance
		{
			get
			{
				return m_instance;
			}
		}

		public ExportFullAsl()
		{}

		/// <summary>
		/// Only the two-argument Export reads this value, so it must be assigned before that call.
		/// The four-argument overload ignores it and does not overwrite it.
		/// </summary>
		public FinaliseApplications FinaliseApplications
		{
			set
				{
				m_finaliseApplications = value;
			}
			get
				{
				return m_finaliseApplications;
			}
		}
		protected override void CheckProcessPermissions()
		{
			// Only a Complete licence may run this export, whatever process rights the user has.
			if (Licencing.Licence != enumLicence.Complete)
			{
				throw new ProcessUnavailableException(m_permissionError);
			}
		}

		public void Export(string exportPath, IntakeGroup intakeGroup, ASLExportCompleteCallBack exportCompleteCallBack, FinaliseApplications finaliseApplications)
		{
			m_exportPath = exportPath;
			m_intakeGroup = intakeGroup;
			m_exportCompleteCallBack = exportCompleteCallBack;
			m_result = null;

			m_aslData = FullAslEntry.Instance.Load(intakeGroup, finaliseApplications);
				
			StartExport();
		}

		public override ASLExportResult Export(string exportPath, IntakeGroup intakeGroup)
		{
			m_exportPath = exportPath;
			m_intakeGroup = intakeGroup;
			m_exportCompleteCallBack = null;
			m_result = null;

			m_aslData = FullAslEntry.Instance.Load(intakeGroup, m_finaliseApplications);

			DoExport();

			return m_result;
		}
	}
}
