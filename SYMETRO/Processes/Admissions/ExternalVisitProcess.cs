/*
 * Loads, lists and saves external visits through the AbstractVisitProcess base. Each call passes
 * true as its final argument. The location list comes from ExternalVisitLocationProcess with
 * repopulate false, so the cached locations are reused rather than queried again for every visit.
 */
using System;
using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;

namespace SYMETRO.Processes.Admissions
{
	/// <summary>
	/// Summary description for ExternalVisitProcess.
	/// </summary>
	public sealed class ExternalVisitProcess : AbstractVisitProcess
	{
		private static ExternalVisitProcess instance = new ExternalVisitProcess();

		/// <summary>
		/// Each construction populates DocManagementCache. The static instance does this when the
		/// class is first used.
		/// </summary>
		public ExternalVisitProcess()
		{
			DocManagementCache.Populate();
		}	

	
		public static ExternalVisitProcess Instance 
		{ 
			get { return instance; } 
		}

		public VisitSummarys GetVisits(VisitType visitType, DateTime visitDate, ExternalVisitLocation location)
		{
			return GetVisits(visitType, visitDate, location, ExternalVisitLocationProcess.Instance.GetVisitLocations(false), true);
		}

		public ExternalVisit LoadVisit(VisitSummary visitSummary)
		{
			return new ExternalVisit(LoadVisitData(visitSummary, true), 
				ExternalVisitLocationProcess.Instance.GetVisitLocations(false));
		}

		public ExternalVisit LoadVisit(int summaryId)
		{
			return new ExternalVisit(LoadVisitData(summaryId, true), 
				ExternalVisitLocationProcess.Instance.GetVisitLocations(false));
		}

		public void SaveVisit(ExternalVisit visit)
		{
			// The id returned by the base save is written back and the change flags are cleared,
			// so the visit then reads as saved and unchanged.
			int idValue = SaveVisit(visit, true);
			visit.IdAttribute.Value = idValue;
			visit.ClearChangeFlags();
		}
	}
}
