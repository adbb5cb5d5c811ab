/*
 * Exports basic ASL data for an intake group through the AbstractExportAsl base. Each Export
 * overload stores the path, intake group and callback in the base fields and clears the previous
 * m_result. It then loads the data through BasicAslEntry. The callback overload hands over to
 * StartExport, while the two-argument overload calls DoExport itself and returns m_result.
 */
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;

namespace SYMETRO.Processes.Admissions
{
	public class ExportBasicAsl : AbstractExportAsl
	{
		static private ExportBasicAsl m_instance = new ExportBasicAsl();

		public static ExportBasicAsl Instance
		{
			get
			{
				return m_instance;
			}
		}

		public ExportBasicAsl()
		{}

		protected override void CheckProcessPermissions()
		{
			// The export is refused only when both process names are unavailable. Either grant on
			// its own is enough.
			if (! ( Cache.ProcessAvailable("ADMRoutinesExportASL")||Cache.ProcessAvailable("ADMRoutinesFinaliseOffersBasic")) )
			{
				throw new ProcessUnavailableException(m_permissionError);
			}
		}

		public void Export(string exportPath, IntakeGroup intakeGroup, ASLExportCompleteCallBack exportCompleteCallBack)
		{
			m_exportPath = exportPath;
			m_intakeGroup = intakeGroup;
			m_exportCompleteCallBack = exportCompleteCallBack;
			m_result = null;

			m_aslData = BasicAslEntry.Instance.Load(intakeGroup);
			
			StartExport();
		}

		public override ASLExportResult Export(string exportPath, IntakeGroup intakeGroup)
		{
			m_exportPath = exportPath;
			m_intakeGroup = intakeGroup;
			m_exportCompleteCallBack = null;
			m_result = null;

			m_aslData = BasicAslEntry.Instance.Load(intakeGroup);

			DoExport();

			return m_result;
		}
	}
}
