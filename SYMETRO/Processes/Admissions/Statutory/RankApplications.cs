using System;
using System.Collections;

using SYMETRO.Entities;
using SYMETRO.Entities.Admissions;
using SYMETRO.Entities.Admissions.Statutory;

namespace SYMETRO.Processes.Admissions.Statutory
{
	/// <summary>
	/// Ranks applications for an intake according to the admissions policy.
	/// </summary>
	public sealed class RankApplications : ProcessBase
	{
		/// <summary>
		/// RankApplications constructor comment.
		/// </summary>
		public RankApplications() : base()
		{
			// The lookup cache is filled at construction so that the later scoring and ranking
			// calls can rely on it.
			LookupCache.Populate();
		}

		/// <summary>
		/// Generates the ranked bands for the intake and ranks them.
		/// </summary>
		public RankedBands GetRankedBands(IntakeGroup intake, AdmissionsPolicy policy, ApplicationCriteriaResultCollection items)
		{
			// Generate ranked bands with member allocation.
			RankedBands rankedBands = GenerateRankedBands(intake, policy, items);

			// Sort the ranked applications based on their standard score.
			rankedBands.Rank();

			// Return the populated ranked bands.
			return rankedBands;
		}

		/// <summary>
		/// Gets the applications that are tied on their standard score.
		/// </summary>
		public ApplicationCriteriaResultCollection GetApplicationsForTieBreak(IntakeGroup intake, AdmissionsPolicy policy, ApplicationCriteriaResultCollection items)
		{
			ApplicationCriteriaResultCollection tieItems = null;

			// Get band members (as we are tie breaking possibly the last ranked band.)
			RankedBands rankedBands = GenerateRankedBands(intake, policy, items);

			// Identify applications that cause a tie based on the standard score.
			tieItems = rankedBands.GetApplicationsForTieScore();

			// Return the tied applications.
			return tieItems;
		}

		/// <summary>
		/// WriteToXML method comment.
		/// </summary>
		private bool WriteToXML(RankedBands rankedBands, ApplicationCriteriaResultCollection tieItems)
		{
			return true;
		}

		// Fair band scores
		private RankedBands GenerateRankedBands(IntakeGroup intake, AdmissionsPolicy policy, ApplicationCriteriaResultCollection items)
		{
			// The number of total possible applications is filtered by the conditional filter rules
			// that are a part of the band entity.

			// Get parent student data.
			RankedBands rankedBands = new RankedBands();
			// This set of groups is passed to every ranked band created below.
			ASLGroups aslGroups = new ASLGroups();
			
			// Checking LocaleCode for NI/ENGLAND and IndependentSchool too
			if (SystemConfigurationCache.LocaleCode == "NI" || SystemConfigurationCache.IsIndependentSchool)
			{
				// Add a single general group so that we are compatible with other code that requires a group
				// to be present.
				ASLGroup group = new ASLGroup("Default");
				aslGroups.Add(group);
			}
			else
			{
				// Create all asl groups (named after their respective oversubscription criteria descriptions).
				foreach (AbstractCriterion criterion in policy.OversubscriptionCriteria)
				{
					ASLGroup group = new ASLGroup(criterion);
					aslGroups.Add(group);
				}

				// Create an unassigned group.
				int criteriaPriority = Int32.MaxValue - 1;
				ASLGroup unassigned = new ASLGroup("Unassigned");
				unassigned.CriteriaPriority = criteriaPriority;
				// Add the unassigned group to the ASL groups so that we don't have to do anymore processing later on
				aslGroups.Add(unassigned);
				// Sort the asl groups. Places unassigned at the end of the list.
				aslGroups.Sort();
			}

			// populate hashtable of negative criteria scores for each distinct value.
			Criteria criteria = new Criteria();
			foreach(AbstractCriterion criterion in policy.OversubscriptionCriteria)
			{
				// Adding the criteria to a Criteria collection lets them be compared by their
				// equality functions when building the negative score table.
				criteria.Add(criterion);		// add because of criteria equal functions
			}
			foreach(AbstractCriterion criterion in policy.TieBreakCriteria)
			{
				criteria.Add(criterion);		// add because of criteria equal functions
			}
			// Negative scores depend on the distinct values across all the given items, so they
			// must be built before scoring any single application.
			Hashtable negativeCriteriaScores = PopulateNegativeCriterionHashTable(criteria, items);

			// This is the old fashioned single list of all ranked applications.
			RankedApplications allRankedApplications = new RankedApplications();

			// Add all candidates to a single list and compute a standard score and tie score for each individually. Note: at this
			// point the StandardScoreItem has not been optimised in relation to quotas etc.
			foreach(ApplicationCriteriaResult application in items)
			{
				// Calculate the standard (max) score for the oversubscription criteria.
				double standardScore = RankFormula.GetStandardScore(policy.OversubscriptionCriteria, application, negativeCriteriaScores);

				// Calculate the tie breaking max score.
				double tieBreakScore = RankFormula.GetTieBreakScore(policy.TieBreakCriteria, application, negativeCriteriaScores);

				// Create a standard score item to describe the calculations.
				RankedApplication rankedApplication = new RankedApplication(application, standardScore, tieBreakScore);

				// Add it to the list.
				allRankedApplications.Add(rankedApplication);
			}

			int numberToRank;
			// When no number to rank is set, every incoming application counts as rankable.
			if (intake.NumberToRankAttribute.IsNull)
			{
				// Number to rank the entire member list.
				numberToRank = items.Count;
			}
			else
			{
				// number to rank is optional. Number must be greater than 0
				numberToRank = intake.NumberToRank;
			}


			// Iterate through all bands and fill the appropriate ranked bands with the correct ranked applications. All incoming applications in the items collection
			// can be assigned to the ranked bands created from the admissions policy.
			foreach(Band band in policy.Bands)
			{
				RankedBand newRankedBand = null;
				// Band is not fair. Standard sort and place in band.
				if (band.FairBands.Count == 0)
				{
					// Create specific ranked band from band.
					newRankedBand = new RankedBand(band, aslGroups, intake.PlannedAdmissionNumber, numberToRank);

					// Append applications belonging to the band.
					foreach(ApplicationCriteriaResult application in items)
					{
						// Check if the application meets the criteria filter supplied, and if it does allow it into this ranked band.
						if (RankFormula.MeetsBandFilterRules(band, application))
						{
							// An application can meet the filter rules of several bands. Each band
							// gets its own RankedApplication built from the precomputed scores, so
							// the scores are calculated only once.
							RankedApplication rankedApplication = allRankedApplications.GetApplicationByItemId(application.ID);

							RankedApplication newApplication = new RankedApplication(rankedApplication);
							
							// Add the application to the ranked band.
							newRankedBand.AddApplication(newApplication);
						}
					}

					// Add the newly created ranked band.
					rankedBands.Add(newRankedBand);
				}
				else
				{
					// Get a list of applications that require a fair draw in this band.
					FairBandApplications fairBandApplications = GetFairBandApplications(band, items);

					// The index carries across fair bands, so each application in the sorted draw
					// lands in exactly one fair band, taken in score order.
					int currentIndex = 0; // Zero 
					int fairBandApplicationsCount = fairBandApplications.Count;

					// Remember the unbanded (left-over) band allocation ranked band for a secondary sort.
					RankedBand unbandedBand = null;

					// Get the percentages for each of the fair bands and generate the ranked band entries by score.
					foreach(FairBand fairBand in band.FairBands)
					{
						// Set the owning band on the fair band.
						fairBand.Band = band;
						
						// Create specific ranked band from fair band.
						newRankedBand = new RankedBand(fairBand, aslGroups, intake.PlannedAdmissionNumber, numberToRank);

						// Distribute the fair band's share of the applications into this ranked band.
						double bandFilledMax = (double)fairBandApplications.Count * fairBand.PercentagePlaces / 100d;
						// Math.Round rounds halves to even, so 25 applications at 50% gives 12.5,
						// which becomes 12. The checked cast throws rather than wrapping if the
						// result is out of int range.
						int currentCount = checked((int)System.Math.Round(bandFilledMax));
						// The rounded shares need not add up to the application count. If they
						// fall short, the leftover loop below picks up the rest. If they run over,
						// the later fair bands get fewer because the loop stops at
						// fairBandApplicationsCount.
						int newIndex = currentCount + currentIndex;
						for (; currentIndex < fairBandApplicationsCount; currentIndex++)
						{
							if(currentIndex == newIndex)
							{
								break;
							}

							// Add the application.
							ApplicationCriteriaResult application;
							application = fairBandApplications[currentIndex].ApplicationCriteriaResult;
							RankedApplication rankedApplication;
							rankedApplication = allRankedApplications.GetApplicationByItemId(application.ID);

							RankedApplication newApplication = new RankedApplication(rankedApplication);
							newRankedBand.AddApplication(newApplication);
						}

						// Add the ranked fair band.
						rankedBands.Add(newRankedBand);

						// Remember the last band to be able to place all unbanded applications.
						unbandedBand = newRankedBand;
					}

					// Any left over applications are placed in the last fair band.
					if (unbandedBand != null)
					{
						// Applications left over by rounding go into the last fair band, after its
						// own share.
						for (; currentIndex < fairBandApplicationsCount; currentIndex++)
						{
							// Add the application to the same last band as the last fairband.
							ApplicationCriteriaResult application;
							application = fairBandApplications[currentIndex].ApplicationCriteriaResult;
							RankedApplication rankedApplication;
							rankedApplication = allRankedApplications.GetApplicationByItemId(application.ID);

							RankedApplication newApplication = new RankedApplication(rankedApplication);
							unbandedBand.AddApplication(newApplication);
						}
					}
				}
			}


			// Check to see if there are any availabe bands to count the difference on, if yes then continue towards doing the calculation.
			if (rankedBands.Count > 0)
			{
				// Resolve the difference between the places available and the applications allocated within the ranked bands.
				bool noNumberToRankFromAdmissionsEditor = false;
				// This tells the difference resolution whether numberToRank was set explicitly or
				// defaulted to the application count.
				noNumberToRankFromAdmissionsEditor = intake.NumberToRankAttribute.IsNull;

				// This must run after all bands are filled, because it works on the allocated
				// member totals across every ranked band.
				rankedBands.ResolveMemberDifference(intake.PlannedAdmissionNumber, numberToRank, noNumberToRankFromAdmissionsEditor);
			}

			// Finally a sort to determine the X/Y of Position for the ASL groups.
			foreach (RankedBand item in rankedBands)
			{
				// The sort runs after member resolution so the group positions reflect the final
				// band contents.
				item.ASLGroups.Sort();
			}			

			return rankedBands;
		}

		/// <summary>
		/// Gets the applications that meet the band's filter rules, sorted for the fair band draw.
		/// </summary>
		/// <param name="band">The band with fair bands.</param>
		/// <param name="items">The applications to select applications from.</param>
		/// <returns>The sorted fair band applications.</returns>
		private FairBandApplications GetFairBandApplications(Band band, ApplicationCriteriaResultCollection items)
		{
			FairBandApplications fairBandApplications = new FairBandApplications();

			foreach(ApplicationCriteriaResult application in items)
			{
				if(RankFormula.MeetsBandFilterRules(band, application))
				{
					// Each entry is scored against the band's fair band criterion, which is what
					// the sort uses.
					fairBandApplications.Add(new FairBandApplication(application, band.FairBandCriterion));
				}
			}

			// We need to make sure that the list is sorted by highest scoring candidates for the fair band criterion.
			// Sort be score descending
			fairBandApplications.Sort();

			return fairBandApplications;
		}

		/// <summary>
		/// PopulateNegativeCriterionHashTable method comment.
		/// </summary>
		private Hashtable PopulateNegativeCriterionHashTable(Criteria criteria, ApplicationCriteriaResultCollection items)
		{
			Hashtable negativeCriterionHashtable = new Hashtable();

			foreach(AbstractCriterion criterion in criteria)
			{
				// The same criterion can be in both the oversubscription and tie-break lists.
				// Hashtable.Add throws on a duplicate key, so the Contains check must stay.
				if ((criterion is NegativeCriterion) && !negativeCriterionHashtable.Contains(criterion))
				{
					NegativeCriterionScores negativeCriteriaScores = GetNegativeCriterionScores(criterion, items);

					negativeCriterionHashtable.Add(criterion, negativeCriteriaScores);
				}
			}

			return negativeCriterionHashtable;
		}

		/// <summary>
		/// GetNegativeCriterionScores method comment.
		/// </summary>
		private NegativeCriterionScores GetNegativeCriterionScores(AbstractCriterion criterion, ApplicationCriteriaResultCollection items)
		{
			// The cast result is used without a null check. Callers must pass only
			// NegativeCriterion instances, as PopulateNegativeCriterionHashTable does.
			NegativeCriterion nc = criterion as NegativeCriterion;
			NegativeCriterionScores negativeScores = new NegativeCriterionScores();
			ArrayList available = new ArrayList();

			// Get the negative mark of the criterion.
			double negativeMark = nc.MaxNegativeMark;

			// For each input application, get the result to get the score.
			foreach(ApplicationCriteriaResult application in items)
			{
				CriterionResult result = application.ResultFromFieldId(nc.ID);

				// Applications with no result, or a null answer, add no value and get no entry in
				// the scores.
				if (result != null && !result.CastedAttribute.IsNull)
				{
					// This is an original criterion value.
					double criterionValue = RankFormula.GetCriterionAnswerValue(criterion, result);

					// Boxed doubles are compared by value here, so each distinct answer value
					// appears only once however many applications share it.
					if (!available.Contains(criterionValue))
					{
						available.Add(criterionValue);
					}
				}
			}

			// Sort the available items.
			available.Sort();

			// Iterate through the available items and assign their percentage.
			int totalPossible = available.Count;

			int count = available.Count;
			for (int i = 0; i < available.Count; i++)
			{						
				double criterionValue = (double)available[i];				

				// Percentages should be weighted depending on where the value is in the range.
				double percentage = System.Math.Round(totalPossible * negativeMark/ count, 3);

				NegativeCriterionScore negativeScore = new NegativeCriterionScore(criterionValue, percentage);

				negativeScores.Add(negativeScore);

				// This is decremented after each value so that the next, larger value gets a
				// smaller share of the negative mark.
				--totalPossible;
			}

			return negativeScores;
		}

		/// <summary>
		/// GetFinaliseApplications method comment.
		/// 
		/// </summary>
		public FinaliseApplications GetFinaliseApplications(IntakeGroup intake, AdmissionsPolicy policy, ApplicationCriteriaResultCollection items, AbstractCollectionReference validApplicationStatusDelegate)
		{
			// This overload ranks the applications first, then finalises them.
			FinaliseApplications finaliseApplications = new FinaliseApplications();

			// Rank applications for the intake.
			RankedBands rankedBands = GetRankedBands(intake, policy, items);

			// Finalise them with the given status.
			finaliseApplications.Populate(rankedBands, validApplicationStatusDelegate);

			// Ensure they are sorted descending by ranking results.
			finaliseApplications.Sort();

			return finaliseApplications;
		}

		/// <summary>
		/// GetFinaliseApplications method comment.
		/// 
		/// </summary>
		public FinaliseApplications GetFinaliseApplications(ApplicationCriteriaResultCollection items, AbstractCollectionReference validApplicationStatusDelegate)
		{
			// This overload finalises the given items as supplied, without ranking or banding
			// them.
			FinaliseApplications finaliseApplications = new FinaliseApplications();

			// Finalise them with the given status.
			finaliseApplications.Populate(items, validApplicationStatusDelegate);

			// Ensure they are sorted descending by ranking results.
			finaliseApplications.Sort();

			return finaliseApplications;
		}
	}
}
