using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>
	/// Encapsulates common terms that can be replaced in all texts used within dinner money
	/// Note: if you add a term, add it to the list of originals below
	/// </summary>
	public static class Text
	{
		#region Constant -- change in originals as well
		public const string StudentText				= "Student";
		public const string ApplicantText			= "Applicant" ;
		public const string ApplicationText			= "Application";	
		public const string EmployeeText			= "Staff";
		public const string AdhocText				= "Adhoc" ;
		public const string OtherSalesText			= "Other Sales";

		public const string TierText				= "Tier";
		public const string YearGroupText			= "Year Group";
		public const string ClassText				= "Class";
		public const string RegistrationGroupText	= "Registration Group";
		public const string RegGroupText			= "Reg. Group";
		public const string HouseText				= "House";

		public const string GenderText				= "Gender";
		public const string AdNoText				= "AdNo";
		public const string InitialsText			= "Staff Code";

		public const string NameText					= "Name";
		public const string StudentNameText				= "Student Name";
		public const string EmployeeNameText			= "Staff Name";
		public const string StudentEmployeeNameText		= "Student / Staff Name";

		public const string StudentsText			= "Students";
		public const string EmployeesText			= "Staff";
		public const string PersonText				= "Person";

		public const string TiersText				= "Tiers";

		public const string YearGroupsText			= "Year Groups";
		public const string RegistrationGroupsText	= "Registration Groups";

		/// <remarks>
		/// This is separated out from the constants above because it must forever remain as a "fixed" entity.
		/// </remarks>
		public const string ClassesText				= "Classes";

		public const string HousesText				= "Houses";		
		
		#endregion

		#region Constant -- don't change
		/// <remarks>
		/// These are the texts that can be replaced -- MUST MATCH constants above.
		/// These DO NOT need to be translated!
		/// </remarks>
		private static readonly string[] originals =
			new string[]
			{
				StudentText, ApplicantText, ApplicationText, 
				InitialsText, EmployeeText,
				AdhocText, OtherSalesText, 
				TierText, YearGroupText, ClassText, RegistrationGroupText, 
				RegGroupText, HouseText, GenderText, 
				AdNoText
			};
		#endregion

		#region Fields
		/// <summary>
		/// The class label is worked out once per process and is not refreshed afterwards.
		/// </summary>
		private static string usableClassText;
		#endregion

		#region Operations
		public static string ReplaceTexts(string value)
		{
			// Replacements run in array order on the output of the previous step, so a replacement
			// label that contains a later original would be replaced again.
			foreach (string original in originals)
			{
				value = 
					replaceText(
						value,
						original,
						userInterfaceLabel(original)
					);
			}

			return value;
		}

		/// <summary>
		/// SYMETRO nearly always use the description of a field when the corresponding text in their user interface
		/// The only exception to this is Registration Group
		/// </summary>
		private static string userInterfaceLabel(string original)
		{
			if (original == ClassText)
			{
				if (usableClassText == null)
				{
					string registrationGroup = Entities.Cache.UserInterfaceLabel(RegistrationGroupText);
					string classGroup = Entities.Cache.UserInterfaceLabel(ClassText);

					// If the class and registration group labels differ, the class label is used.
					// If they are the same, a fallback is chosen so that the two terms stay
					// distinct on screen.
					if (registrationGroup != classGroup)
					{
						usableClassText = classGroup;
					}
					else if (registrationGroup.ToLower() != "Teaching Group".ToLower())
					{
						usableClassText = "Teaching Group";
					}
					else
					{
						usableClassText = "Academic Class";
					}
				}

				return usableClassText;
			}

			return Entities.Cache.UserInterfaceLabel(original);
		}

		/// <remarks>
		/// This finds the <paramref name="original" /> in value and replaces it with <paramref name="replacement" />
		/// This is regardless as to whether <paramref name="original" /> is in lower case, upper case, or plural.
		/// Similar capitalisation rules are also followed.
		/// </remarks>
		private static string replaceText(string value, string original, string replacement)
		{
			MatchEvaluator evaluator;

			// Get/assign the suitable evaluator required to process identified matches when
			// this original is found within any of the strings to process
			if (original != replacement)
			{
				if (! matchEvaluators.ContainsKey(replacement))
				{
					matchEvaluators[replacement] = delegate(Match match) { return processMatch(match, replacement); };
				}

				evaluator = matchEvaluators[replacement];

				// Get/assign the regular expression used to locate the instances of the original text
				if (! regexes.ContainsKey(original))
				{
					// Escape the original within the regex in case it contains special Regex characters
					original = Regex.Escape(original);

					// Pluralise
					string pluralised = pluralise(original);

					// Regular expression can deal with plural and uppper / lower case versions
					regexes[original] =
						new Regex(
							string.Format(@"\b((?<plural>{0})|(?<pluralLower>{1})|(?<pluralUpper>{2})|(?<singular>{3})|(?<singularLower>{4})|(?<singularUpper>{5}))\b",
								pluralised,
								pluralised.ToLower(),
								pluralised.ToUpper(),
								original,
								original.ToLower(),
								original.ToUpper()
							),
							RegexOptions.ExplicitCapture
						);
				}

				value = regexes[original].Replace(value, evaluator);
			}
		
			return value;
		}
		
		private static string processMatch(Match match, string replacement)
		{
			bool isPlural = match.Groups["plural"].Success;
			bool isPluralLower = match.Groups["pluralLower"].Success;
			bool isPluralUpper = match.Groups["pluralUpper"].Success;
			bool isSingular = match.Groups["singular"].Success;
			bool isSingularLower = match.Groups["singularLower"].Success;
			bool isSingularUpper = match.Groups["singularUpper"].Success;

			// A plural match pluralises the replacement. For example, with a label of "Form",
			// "Houses" becomes "Forms".
			if (isPlural || isPluralLower || isPluralUpper)
			{
				replacement = pluralise(replacement);
			}

			// An all-lower or all-upper match forces the same case on the replacement. A
			// mixed-case match keeps the label as it is.
			if (isPluralLower || isSingularLower)
			{
				return replacement.ToLower();
			}
			else if (isPluralUpper || isSingularUpper)
			{
				return replacement.ToUpper();
			}

			return replacement;
		}

		/// <summary>
		/// Converts <paramref name="value" /> to its English plural
		/// </summary>
		private static string pluralise(string value)
		{
			// A y after a consonant becomes "ies", as in "Category" to "Categories". Words ending
			// in s, z, sh, ch or o add "es", as in "Class" to "Classes". Anything else adds "s".
			if (requiresIes.IsMatch(value))
			{
				return requiresIes.Replace(value, "ies");
			}
			else if (requiresEs.IsMatch(value))
			{
				return value + "es";
			}
			
			return value + "s";
		}


		/// <summary>
		/// The vowel lookbehind keeps words such as "Day" as "Days" rather than "Daies".
		/// </summary>
		private static Regex requiresIes = new Regex(@"(?<![aeiou])y$", RegexOptions.ExplicitCapture);
		private static Regex requiresEs = new Regex(@"(s|z|sh|ch|o)$", RegexOptions.ExplicitCapture);
		/// <summary>
		/// These caches are static and unlocked, and they are keyed by replacement text and by
		/// escaped original text.
		/// </summary>
		private static Dictionary<string, MatchEvaluator> matchEvaluators = new Dictionary<string, MatchEvaluator>();
		private static Dictionary<string, Regex> regexes = new Dictionary<string, Regex>();
		#endregion
	}
}
