/*
 * Carries the Select Account filter criteria as values fixed at construction and exposed through
 * getter-only properties, and renders them as a readable summary. ToString walks the criteria in a
 * fixed order and skips any that are null, empty or just the wildcard. It trims one trailing
 * wildcard from the name filters and joins the rest as label-value pairs through
 * appendKeyValuePair.
 */
using System;
using System.Text;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>Class extends EventArgs to pass the Select Account's filter criteria to the FindStudentAccountsRequired
	/// Event.</summary>
	public class SelectStudentsEventArgs : System.EventArgs
	{
		readonly string surname;
		readonly string forename;

		readonly bool useDoubleMetaphone;

		readonly StudentStatus status;
		readonly Tier tier;
		readonly YearGroup yearGroup;
		readonly RegistrationGroup registrationGroup;
		readonly House house;

		readonly DateTime? effectiveDate;

		public SelectStudentsEventArgs(string surname, string forename, bool useDoubleMetaphone,
				StudentStatus status, Tier tier, YearGroup yearGroup,
				RegistrationGroup registrationGroup, House house, DateTime? effectiveDate)
		{
			this.surname = surname;
			this.forename = forename;
			this.useDoubleMetaphone = useDoubleMetaphone;
			this.status = status;
			this.tier = tier;
			this.yearGroup = yearGroup;
			this.registrationGroup = registrationGroup;
			this.house = house;
			this.effectiveDate = effectiveDate;
		}
		
		// read only properties, Constructor loads them, value should NEVER be changed

		public string Surname
		{
			get { return this.surname; }
		}
		
		public string Forename
		{
			get { return this.forename; }
		}
		
		public bool UseDoubleMetaphone
		{
			get { return this.useDoubleMetaphone; }
		}

		public StudentStatus Status
		{
			get { return this.status; }
		}
		
		public Tier Tier
		{
			get { return this.tier; }
		}
		
		public YearGroup YearGroup
		{
			get { return this.yearGroup; }
		}
		
		public RegistrationGroup RegistrationGroup
		{
			get { return this.registrationGroup; }
		}
		
		public House House
		{
			get { return this.house; }
		}
		
		public DateTime? EffectiveDate
		{
			get { return this.effectiveDate; }
		}

		/// <summary>
		/// Pairs are separated by "; " only once the builder already holds text, so the summary
		/// never starts with a separator. The key is passed through Cache.UserInterfaceLabel to get
		/// the shown label, and the value is appended through its own ToString.
		/// </summary>
		private static void appendKeyValuePair(StringBuilder stringBuilder, string key, object value)
		{
			if (stringBuilder.Length > 0)
			{
				stringBuilder.Append("; ");
			}
			stringBuilder.Append(Entities.Cache.UserInterfaceLabel(key));

			stringBuilder.Append(": ");
			stringBuilder.Append(value);
		}

		/// <summary>
		/// Null or empty input is returned as it is. Otherwise, when the last character equals
		/// Cache.WildcardAny, that one character is dropped, so a surname typed as a prefix plus
		/// the wildcard is shown as just the prefix.
		/// </summary>
		private static string suppressTrailingWildcardAny(string value)
		{
			if (string.IsNullOrEmpty(value) || value.Substring(value.Length - 1) != Entities.Cache.WildcardAny)
			{
				return value;
			}

			return value.Substring(0, value.Length - 1);
		}

		/// <summary>Provides a concatted string of all SelectStudentsEventArgs properties that 
		/// are not null</summary>
		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// A name equal to the wildcard alone matches everyone, so it adds nothing to the
			// summary.
			if (!String.IsNullOrEmpty(surname) && surname != Entities.Cache.WildcardAny)
			{
				appendKeyValuePair(stringBuilder, "Surname", suppressTrailingWildcardAny(surname));
			}
			if (!String.IsNullOrEmpty(forename) && forename != Entities.Cache.WildcardAny)
			{
				appendKeyValuePair(stringBuilder, "Forename", suppressTrailingWildcardAny(forename));
			}

			// Lookup filters are tested on their Code, but the whole object is appended, so its
			// ToString decides the shown text.
			if (status != null && status.Code != Entities.Cache.WildcardAny)
			{
				appendKeyValuePair(stringBuilder, "Status", status);
			}
			if (tier != null && tier.Code != Entities.Cache.WildcardAny)
			{
				appendKeyValuePair(stringBuilder, "Tier", tier);
			}
			if (yearGroup != null && yearGroup.Code != Entities.Cache.WildcardAny)
			{
				appendKeyValuePair(stringBuilder, "Year Group", yearGroup);
			}
			if (registrationGroup != null && registrationGroup.Code != Entities.Cache.WildcardAny)
			{
				appendKeyValuePair(stringBuilder, "Reg. Group", registrationGroup);
			}
			if (house != null && house.Code != Entities.Cache.WildcardAny)
			{
				appendKeyValuePair(stringBuilder, "House", house);
			}
			// Only a date that has a value is listed, formatted by ToShortDateString in the
			// current culture.
			if (effectiveDate != null)
			{
				appendKeyValuePair(stringBuilder, "Effective Date", effectiveDate.Value.ToShortDateString());
			}

			return stringBuilder.ToString();
		}
	}
}
