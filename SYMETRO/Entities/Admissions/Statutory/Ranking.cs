using System;
using System.Collections;
using System.Globalization;

namespace SYMETRO.Entities.Admissions.Statutory
{
	/// <summary>
	/// How applications are scored and filtered when they are ranked.
	/// </summary>
	public static class RankFormula
	{
		/// <summary>
		/// The number an answer counts as: yes 1 and no 0, a number itself, a list value its
		/// marks, an aspect grade its number (0 when it is not one). No answer counts 0.
		/// </summary>
		public static double GetCriterionAnswerValue(AbstractCriterion criterion, CriterionResult result)
		{
			AbstractAttribute answer = result.CastedAttribute;
			if (answer.IsNull)
			{
				return 0d;
			}
			if (answer is BoolAttribute)
			{
				return ((BoolAttribute)answer).Value ? 1d : 0d;
			}
			if (answer is DoubleAttribute)
			{
				return ((DoubleAttribute)answer).Value;
			}
			if (answer is EntityAttribute)
			{
				LookupItem item = ((EntityAttribute)answer).Value as LookupItem;
				return item == null ? 0d : item.ItemValue;
			}
			double number;
			return double.TryParse(answer.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : 0d;
		}

		/// <summary>
		/// The sum, over the criteria, of each answer's value times the criterion's weighting; a
		/// negative criterion's answer is worth the marks its place among the intake's answers
		/// earns (see NegativeCriterionScores).
		/// </summary>
		public static double GetStandardScore(Criteria criteria, ApplicationCriteriaResult application, Hashtable negativeCriteriaScores)
		{
			double score = 0d;
			foreach (AbstractCriterion criterion in criteria)
			{
				if (criterion.State == enumEntityState.PersistedForDeleting)
				{
					continue;
				}
				CriterionResult result = application.ResultFromFieldId(criterion.ID);
				if (result == null || result.CastedAttribute.IsNull)
				{
					continue;
				}
				double value = GetCriterionAnswerValue(criterion, result);
				if (criterion is NegativeCriterion)
				{
					NegativeCriterionScores scores = negativeCriteriaScores == null ? null : (NegativeCriterionScores)negativeCriteriaScores[criterion];
					value = scores == null ? 0d : scores.GetScore(value);
				}
				score += value * criterion.Weighting;
			}
			return score;
		}

		/// <summary>The score of the tie-break criteria, worked out as the standard score is.</summary>
		public static double GetTieBreakScore(Criteria criteria, ApplicationCriteriaResult application, Hashtable negativeCriteriaScores)
		{
			return GetStandardScore(criteria, application, negativeCriteriaScores);
		}

		/// <summary>Whether the application meets every filter rule of the band (a band without rules takes all).</summary>
		public static bool MeetsBandFilterRules(Band band, ApplicationCriteriaResult application)
		{
			foreach (FilterRule rule in band.FilterRules)
			{
				if (rule.State == enumEntityState.Deleted)
				{
					continue;
				}
				CriterionResult result = application.ResultFromFieldId(rule.CriterionID);
				if (result == null || result.CastedAttribute.IsNull || !rule.IsMetBy(GetCriterionAnswerValue(result.Criterion, result)))
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>The marks one answer to a negative criterion earns.</summary>
	public class NegativeCriterionScore
	{
		private readonly double criterionValue;
		private readonly double percentage;

		public NegativeCriterionScore(double criterionValue, double percentage)
		{
			this.criterionValue = criterionValue;
			this.percentage = percentage;
		}

		public double CriterionValue
		{
			get { return criterionValue; }
		}

		public double Percentage
		{
			get { return percentage; }
		}
	}

	public class NegativeCriterionScores : CollectionBase
	{
		public int Add(NegativeCriterionScore score)
		{
			return List.Add(score);
		}

		/// <summary>The marks for an answer, 0 for an answer no application gave.</summary>
		public double GetScore(double criterionValue)
		{
			foreach (NegativeCriterionScore score in InnerList)
			{
				if (score.CriterionValue == criterionValue)
				{
					return score.Percentage;
				}
			}
			return 0d;
		}
	}

	/// <summary>
	/// A priority group of the admissions school list: the applications that meet an
	/// oversubscription criterion (the highest priority one they meet), or those that meet none.
	/// </summary>
	public class ASLGroup : IComparable
	{
		private readonly string name;
		private readonly AbstractCriterion criterion;
		private int criteriaPriority;

		public ASLGroup(string name)
		{
			this.name = name;
			criteriaPriority = 0;
		}

		public ASLGroup(AbstractCriterion criterion)
		{
			this.criterion = criterion;
			name = criterion.Name;
			criteriaPriority = criterion.Priority;
		}

		public string Name
		{
			get { return name; }
		}

		/// <summary>The criterion of the group; null for the default and unassigned groups.</summary>
		public AbstractCriterion Criterion
		{
			get { return criterion; }
		}

		public int CriteriaPriority
		{
			get { return criteriaPriority; }
			set { criteriaPriority = value; }
		}

		/// <summary>Whether the application belongs here: it meets the criterion (a group without one takes all).</summary>
		public bool Takes(ApplicationCriteriaResult application)
		{
			if (criterion == null)
			{
				return true;
			}
			CriterionResult result = application.ResultFromFieldId(criterion.ID);
			return result != null && !result.CastedAttribute.IsNull && RankFormula.GetCriterionAnswerValue(criterion, result) > 0d;
		}

		public int CompareTo(object obj)
		{
			return CriteriaPriority.CompareTo(((ASLGroup)obj).CriteriaPriority);
		}

		public override string ToString()
		{
			return name;
		}
	}

	public class ASLGroups : CollectionBase
	{
		public int Add(ASLGroup group)
		{
			return List.Add(group);
		}

		public ASLGroup this[int index]
		{
			get { return (ASLGroup)List[index]; }
		}

		public void Sort()
		{
			InnerList.Sort();
		}

		/// <summary>The first group (in priority order) that takes the application, or null.</summary>
		public ASLGroup GroupFor(ApplicationCriteriaResult application)
		{
			ArrayList sorted = new ArrayList(InnerList);
			sorted.Sort();
			foreach (ASLGroup group in sorted)
			{
				if (group.Takes(application))
				{
					return group;
				}
			}
			return null;
		}
	}

	/// <summary>Whether an application ranked in a band is within the band's places.</summary>
	public enum AdmissionPlaceEnum
	{
		NotAllocated,
		PlaceAllocated
	}

	/// <summary>The kind of school the database serves, which decides the statuses a finalising screen shows.</summary>
	public enum enumDatabaseFlavour
	{
		LEA,
		NIAWMDC,
		Independent
	}

	/// <summary>An application's scores, and its rank and group once it is ranked in a band.</summary>
	public class RankedApplication : IComparable
	{
		private readonly ApplicationCriteriaResult application;
		private readonly double standardScore;
		private readonly double tieBreakScore;
		private int rankNumber;
		private ASLGroup group;
		private AdmissionPlaceEnum admissionPlace = AdmissionPlaceEnum.NotAllocated;

		public RankedApplication(ApplicationCriteriaResult application, double standardScore, double tieBreakScore)
		{
			this.application = application;
			this.standardScore = standardScore;
			this.tieBreakScore = tieBreakScore;
		}

		public RankedApplication(RankedApplication rankedApplication)
			: this(rankedApplication.application, rankedApplication.standardScore, rankedApplication.tieBreakScore)
		{
		}

		public ApplicationCriteriaResult ApplicationCriteriaResult
		{
			get { return application; }
		}

		public int ItemId
		{
			get { return application.ID; }
		}

		public double StandardScore
		{
			get { return standardScore; }
		}

		public double TieBreakScore
		{
			get { return tieBreakScore; }
		}

		public int RankNumber
		{
			get { return rankNumber; }
			set { rankNumber = value; }
		}

		public ASLGroup Group
		{
			get { return group; }
			set { group = value; }
		}

		public AdmissionPlaceEnum AdmissionPlace
		{
			get { return admissionPlace; }
			set { admissionPlace = value; }
		}

		/// <summary>Higher priority group first, then higher standard score, then higher tie-break score, then lower ID.</summary>
		public int CompareTo(object obj)
		{
			RankedApplication other = (RankedApplication)obj;
			int thisPriority = group == null ? int.MaxValue : group.CriteriaPriority;
			int otherPriority = other.group == null ? int.MaxValue : other.group.CriteriaPriority;
			if (thisPriority != otherPriority)
			{
				return thisPriority.CompareTo(otherPriority);
			}
			if (standardScore != other.standardScore)
			{
				return other.standardScore.CompareTo(standardScore);
			}
			if (tieBreakScore != other.tieBreakScore)
			{
				return other.tieBreakScore.CompareTo(tieBreakScore);
			}
			return ItemId.CompareTo(other.ItemId);
		}
	}

	public class RankedApplications : CollectionBase
	{
		public int Add(RankedApplication application)
		{
			return List.Add(application);
		}

		public RankedApplication this[int index]
		{
			get { return (RankedApplication)List[index]; }
		}

		public RankedApplication GetApplicationByItemId(int itemId)
		{
			foreach (RankedApplication application in InnerList)
			{
				if (application.ItemId == itemId)
				{
					return application;
				}
			}
			return null;
		}

		public void Sort()
		{
			InnerList.Sort();
		}
	}

	/// <summary>
	/// The applications of one band (or fair band) in rank order: the first Places of them are
	/// allocated a place.
	/// </summary>
	public class RankedBand
	{
		private readonly string name;
		private readonly double percentagePlaces;
		private readonly bool isFairBand;
		private readonly ASLGroups aslGroups = new ASLGroups();
		private readonly RankedApplications applications = new RankedApplications();
		private int places;
		private int numberToRank;

		public RankedBand(Band band, ASLGroups groups, int plannedAdmissionNumber, int numberToRank)
		{
			name = band.Name;
			percentagePlaces = 100d;
			places = plannedAdmissionNumber;
			this.numberToRank = numberToRank;
			copyGroups(groups);
		}

		public RankedBand(FairBand fairBand, ASLGroups groups, int plannedAdmissionNumber, int numberToRank)
		{
			name = fairBand.ToString();
			isFairBand = true;
			percentagePlaces = fairBand.PercentagePlaces;
			places = (int)Math.Round(plannedAdmissionNumber * fairBand.PercentagePlaces / 100d);
			this.numberToRank = (int)Math.Round(numberToRank * fairBand.PercentagePlaces / 100d);
			copyGroups(groups);
		}

		private void copyGroups(ASLGroups groups)
		{
			foreach (ASLGroup group in groups)
			{
				aslGroups.Add(group);
			}
		}

		public string Name
		{
			get { return name; }
		}

		public bool IsFairBand
		{
			get { return isFairBand; }
		}

		public double PercentagePlaces
		{
			get { return percentagePlaces; }
		}

		public ASLGroups ASLGroups
		{
			get { return aslGroups; }
		}

		public RankedApplications Applications
		{
			get { return applications; }
		}

		/// <summary>The places this band offers.</summary>
		public int Places
		{
			get { return places; }
			set { places = value; }
		}

		/// <summary>How many applications the band ranks; the rest are left unranked.</summary>
		public int NumberToRank
		{
			get { return numberToRank; }
			set { numberToRank = value; }
		}

		/// <summary>Adds an application, in the first of the band's priority groups that takes it.</summary>
		public void AddApplication(RankedApplication application)
		{
			application.Group = aslGroups.GroupFor(application.ApplicationCriteriaResult);
			applications.Add(application);
		}

		/// <summary>
		/// Puts the applications in rank order and numbers them; the first Places of those
		/// ranked get a place. Applications beyond NumberToRank are given no rank.
		/// </summary>
		public void Rank()
		{
			applications.Sort();
			for (int index = 0; index < applications.Count; index++)
			{
				RankedApplication application = applications[index];
				application.RankNumber = index < numberToRank ? index + 1 : 0;
				application.AdmissionPlace = application.RankNumber > 0 && application.RankNumber <= places
					? AdmissionPlaceEnum.PlaceAllocated
					: AdmissionPlaceEnum.NotAllocated;
			}
		}
	}

	public class RankedBands : CollectionBase
	{
		public int Add(RankedBand band)
		{
			return List.Add(band);
		}

		public RankedBand this[int index]
		{
			get { return (RankedBand)List[index]; }
		}

		public void Rank()
		{
			foreach (RankedBand band in InnerList)
			{
				band.Rank();
			}
		}

		/// <summary>
		/// Makes the places of the fair bands add up to the planned admission number (rounding
		/// each share can leave one over or short; the last fair band takes the difference), and,
		/// when the intake sets no number to rank, lets each band rank all its applications.
		/// </summary>
		public void ResolveMemberDifference(int plannedAdmissionNumber, int numberToRank, bool noNumberToRank)
		{
			int fairPlaces = 0;
			int fairToRank = 0;
			RankedBand lastFairBand = null;
			foreach (RankedBand band in InnerList)
			{
				if (band.IsFairBand)
				{
					fairPlaces += band.Places;
					fairToRank += band.NumberToRank;
					lastFairBand = band;
				}
				if (noNumberToRank)
				{
					band.NumberToRank = band.Applications.Count;
				}
			}
			if (lastFairBand != null)
			{
				lastFairBand.Places += plannedAdmissionNumber - fairPlaces;
				if (!noNumberToRank)
				{
					lastFairBand.NumberToRank += numberToRank - fairToRank;
				}
			}
		}

		/// <summary>
		/// The applications whose standard score ties across the last place of a band (some of
		/// those with that score get a place and some do not): only a tie-break can part them.
		/// </summary>
		public ApplicationCriteriaResultCollection GetApplicationsForTieScore()
		{
			Rank();
			ApplicationCriteriaResultCollection tied = new ApplicationCriteriaResultCollection();
			foreach (RankedBand band in InnerList)
			{
				if (band.Places <= 0 || band.Applications.Count <= band.Places)
				{
					continue;
				}
				RankedApplication lastPlaced = band.Applications[band.Places - 1];
				RankedApplication firstOut = band.Applications[band.Places];
				if (!sameScore(lastPlaced, firstOut))
				{
					continue;
				}
				foreach (RankedApplication application in band.Applications)
				{
					if (sameScore(application, lastPlaced) && !tied.Contains(application.ApplicationCriteriaResult))
					{
						tied.Add(application.ApplicationCriteriaResult);
					}
				}
			}
			return tied;
		}

		private static bool sameScore(RankedApplication first, RankedApplication second)
		{
			int firstPriority = first.Group == null ? int.MaxValue : first.Group.CriteriaPriority;
			int secondPriority = second.Group == null ? int.MaxValue : second.Group.CriteriaPriority;
			return firstPriority == secondPriority && first.StandardScore == second.StandardScore;
		}
	}

	/// <summary>An application of a band with fair bands, ordered by its answer to the fair banding criterion.</summary>
	public class FairBandApplication : IComparable
	{
		private readonly ApplicationCriteriaResult application;
		private readonly double fairBandValue;

		public FairBandApplication(ApplicationCriteriaResult application, AbstractCriterion fairBandCriterion)
		{
			this.application = application;
			if (fairBandCriterion != null)
			{
				CriterionResult result = application.ResultFromFieldId(fairBandCriterion.ID);
				fairBandValue = result == null ? 0d : RankFormula.GetCriterionAnswerValue(fairBandCriterion, result);
			}
		}

		public ApplicationCriteriaResult ApplicationCriteriaResult
		{
			get { return application; }
		}

		public double FairBandValue
		{
			get { return fairBandValue; }
		}

		/// <summary>Highest answer first, then lower application ID.</summary>
		public int CompareTo(object obj)
		{
			FairBandApplication other = (FairBandApplication)obj;
			if (fairBandValue != other.fairBandValue)
			{
				return other.fairBandValue.CompareTo(fairBandValue);
			}
			return application.ID.CompareTo(other.application.ID);
		}
	}

	public class FairBandApplications : CollectionBase
	{
		public int Add(FairBandApplication application)
		{
			return List.Add(application);
		}

		public FairBandApplication this[int index]
		{
			get { return (FairBandApplication)List[index]; }
		}

		public void Sort()
		{
			InnerList.Sort();
		}
	}
}
