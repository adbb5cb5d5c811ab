using System;
using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
  /// <summary>
  /// Summary description for BAVBrowseStudents.
  /// Provides all the functionality to retrieve students based on the user's search criteria.
  /// </summary>
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.OpenGenericScriptable)]
	public sealed class BAVBrowseStudents : AbstractProcess
	{
    // Public data members

    // These members are exposed to the public so that the UI can access them,
    // doing so also avoids the excess of properties
    public Houses Houses;
    /// <summary>
    /// Each "Any" and "None" entry is built in fillLookups with an ID of Int32.MaxValue - 1 or
    /// Int32.MaxValue, so the ID cannot clash with a real group ID from the cache.
    /// </summary>
    public House HouseAny, HouseNone;
    public RegistrationGroups RegistrationGroups;
    public RegistrationGroup RegistrationGroupAny, RegistrationGroupNone;
    public YearGroups YearGroups;
    public YearGroup YearGroupAny, YearGroupNone;
    public Tiers Tiers;
    public Tier TierAny, TierNone;
    public BrowseFilters BrowseFilters;

    // Private data members

    private DateAttribute effectiveDateforDOB = new DateAttribute( Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.General);
    // Browser Labels
    private const string anyLabel = "Any";
    private const string noneLabel = "None";
    private const string onRollLabel = "On Roll";
    private bool searchBasedOnDOB;

    /// <summary>
    /// Group and lookup caches are populated before fillLookups, because fillLookups reads the year
    /// groups, registration groups, houses and tiers straight from GroupCache.
    /// </summary>
    public BAVBrowseStudents()
		{
			// cache groups
			GroupCache.Populate();
			// cache lookups
			LookupCache.Populate();

      // Fill in the lookup tables
      fillLookups();
      
      //Initialise the date to today
      this.effectiveDateforDOB.Value = DateTime.Today;      
		}
    #region Properties

    /// <summary>
    /// Wrapped in angle brackets, e.g. "&lt;Any&gt;", which keeps it apart from a real group
    /// description in the pick lists.
    /// </summary>
    public string AnyLabel
    {
      get
      {
        return "<" + Cache.UserInterfaceLabel(anyLabel) + ">";
      }
    }

    public string NoneLabel
    {
      get
      {
        return "<" + Cache.UserInterfaceLabel(noneLabel) + ">";
      }
    }

    /// <summary>
    /// Unlike AnyLabel and NoneLabel, this one is not wrapped in angle brackets.
    /// </summary>
    public string OnRollLabel
    {
      get 
      {
        return Cache.UserInterfaceLabel(onRollLabel);
      }
    }

    /// <summary>
    /// Gets the effective date for DOB which defaults to today's date
    /// </summary>
    public DateAttribute EffectiveDateforDOB
    {
      get { return effectiveDateforDOB; }
    }

    /// <summary>
    /// Property to deside searching on DOB or AgeBandA
    /// </summary>
    public bool SearchBasedOnDOB
    {
      get { return this.searchBasedOnDOB; }
      set { this.searchBasedOnDOB = value; }
    }
    #endregion
    // Private methods

    [MethodImpl(MethodImplOptions.NoInlining)]
    [DatabaseCommand("symetro.sta_pix_StudentBrowse_FillLookups_705")]
		private void fillLookups()
		{
      // Load the required groups for the filters
      YearGroups = SYMETRO.Entities.GroupCache.GetYearGroups() as YearGroups;
      RegistrationGroups = SYMETRO.Entities.GroupCache.GetRegistrationGroups() as RegistrationGroups;
      Houses = SYMETRO.Entities.GroupCache.GetHouses() as Houses;
      Tiers = SYMETRO.Entities.GroupCache.GetTiers() as Tiers;
      
      // Set up each "any" and "none" entity
			TierAny = new Tier();
			// Any takes Int32.MaxValue - 1 and None takes Int32.MaxValue, the two highest int
			// values, so they are never mistaken for each other or for a cached group.
			TierAny.ID = Int32.MaxValue - 1;
			TierAny.Description = AnyLabel;
			TierAny.Code = Cache.WildcardAny;

			TierNone = new Tier();
			TierNone.ID = Int32.MaxValue;
			TierNone.Description = NoneLabel;
			TierNone.Code = Cache.WildcardNone;

			YearGroupAny = new YearGroup();
			YearGroupAny.ID = Int32.MaxValue - 1;
			YearGroupAny.Description = AnyLabel;
			YearGroupAny.Code = Cache.WildcardAny;

			YearGroupNone = new YearGroup();
			YearGroupNone.ID = Int32.MaxValue;
			YearGroupNone.Description = NoneLabel;
			YearGroupNone.Code = Cache.WildcardNone;

			RegistrationGroupAny = new RegistrationGroup();
			RegistrationGroupAny.ID = Int32.MaxValue - 1;
			RegistrationGroupAny.Description = AnyLabel;
			RegistrationGroupAny.Code = Cache.WildcardAny;

			RegistrationGroupNone = new RegistrationGroup();
			RegistrationGroupNone.ID = Int32.MaxValue;
			RegistrationGroupNone.Description = NoneLabel;
			RegistrationGroupNone.Code = Cache.WildcardNone;

			HouseAny = new House();
			HouseAny.ID = Int32.MaxValue - 1;
			HouseAny.Description = AnyLabel;
			HouseAny.Code = Cache.WildcardAny;

			HouseNone = new House();
			HouseNone.ID = Int32.MaxValue;
			HouseNone.Description = NoneLabel;
			HouseNone.Code = Cache.WildcardNone;

      // Setup the browse filters
      BrowseFilters = new BrowseFilters();
			// The last argument is the untranslated label constant, while the second is the
			// translated display text shown to the user.
			BrowseFilters.Add(new BrowseFilter(StudentFilter.any, AnyLabel, "symetro.sta_pix_StudentBrowse_Browse_Any", BAVBrowseStudents.anyLabel));
      BrowseFilters.Add(new BrowseFilter(StudentFilter.current, "Current", "symetro.sta_pix_StudentBrowse_Browse_Current", "Current"));
      // Ever On Roll, Guest, Leavers and Future reuse the Current procedure and differ only in
      // their filter enum and last argument.
      BrowseFilters.Add(new BrowseFilter(StudentFilter.ever_on_roll, "Ever On Roll", "symetro.sta_pix_StudentBrowse_Browse_Current", "Ever On Roll"));
      BrowseFilters.Add(new BrowseFilter(StudentFilter.guest, "Guest", "symetro.sta_pix_StudentBrowse_Browse_Current", "Guest"));
      BrowseFilters.Add(new BrowseFilter(StudentFilter.leavers, "Leavers", "symetro.sta_pix_StudentBrowse_Browse_Current", "Leaver"));
      BrowseFilters.Add(new BrowseFilter(StudentFilter.on_roll, OnRollLabel, "symetro.sta_pix_StudentBrowse_Browse_OnRoll", BAVBrowseStudents.onRollLabel));
      BrowseFilters.Add(new BrowseFilter(StudentFilter.future, "Future", "symetro.sta_pix_StudentBrowse_Browse_Current", "Future"));
    }

    /// <summary>
    /// Gets the students matching the specified criteria.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [DatabaseCommand("symetro.sta_pix_BAV_BrowseStudents")]
    public BAVStudentSummarys GetStudents(string surname, string forename, string reg, string year, string house, string tier, DateTime currentDate, int addressType_id)
    {
      //BAVStudentSummary
      BAVStudentSummarys studentsSummary = null;

      // The procedure name comes from the DatabaseCommand attribute on this method; NoInlining
      // keeps the method in its own stack frame so that attribute can be found.
      IDbCommand dbCommand = createDatabaseCommandFromAttribute();
      dbCommand.CommandType = CommandType.StoredProcedure;
      
      // Needs a longer timeout than the default of 30 secs
      dbCommand.CommandTimeout = 8000;
      
      // Add the common parameters
			addCommandParameter(dbCommand, "@surname", ReplaceWildcards(surname));
			addCommandParameter(dbCommand, "@forename", ReplaceWildcards(forename));
			// A null group filter is passed to the procedure as null instead of going through
			// ReplaceWildcards.
			addCommandParameter(dbCommand, "@year", year == null ? null : ReplaceWildcards(year));
			addCommandParameter(dbCommand, "@reg", reg == null ? null : ReplaceWildcards(reg));
			addCommandParameter(dbCommand, "@house", house == null ? null : ReplaceWildcards(house));
			addCommandParameter(dbCommand, "@tier", tier == null ? null : ReplaceWildcards(tier));
			addCommandParameter(dbCommand, "@effective_date", currentDate);

      // BAV specific parameters
      addCommandParameter(dbCommand, "@address_type_id", addressType_id);
	  
      // execute the command
      DataTable results = Cache.CurrentDatabase.RetrieveDataTable(dbCommand, false);

 
      // Create the students from the results
      studentsSummary = CreateStudents(ref results);

      // clean up
      results.Dispose();

      // return the results
      return studentsSummary;
    }


    /// <summary>
    /// Returns a plain StudentSummarys, not the BAVStudentSummarys that GetStudents returns.
    /// </summary>
    private static StudentSummarys NoStudents()
    {
      return new StudentSummarys();
    }

    /// <summary>
    /// One BAVStudentSummary is added per row, so an empty table gives an empty collection rather
    /// than null.
    /// </summary>
    private BAVStudentSummarys CreateStudents(ref DataTable dt)
    {
      // create the student collection
      BAVStudentSummarys studentsSummary = new BAVStudentSummarys();

      // iterate the datatable rows
      foreach (DataRow dr in dt.Rows)

        // create the student and add it to the collection
				studentsSummary.Add(new BAVStudentSummary(dr));

      // return the resulting collection
      return studentsSummary;
    }
  }
}
