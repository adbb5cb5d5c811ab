/*
 * Turns the rows of a table into match candidates, each reading its p7_id, external_id and
 * description columns into attributes of the collection's information domain. The collection
 * passes its domain to every match it creates, and Load replaces any matches already held.
 * ClearChangeFlag walks the held matches and calls ClearChangeFlags on each. The seven subclasses
 * differ from the base only by type, naming which kind of record is being matched.
 */
using System.Collections;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A local record an incoming B2B record may be matched to: its ID (p7_id), its payroll id
	/// (external_id) and what it is (description).
	/// </summary>
	public class PossibleMatch
	{
		private IntegerAttribute id;
		private StringAttribute externalId;
		private StringAttribute description;

		public PossibleMatch(DataRow row, InformationDomainEnum informationDomain)
		{
			id = new IntegerAttribute(informationDomain);
			externalId = new StringAttribute(informationDomain);
			description = new StringAttribute(informationDomain);
			SqlBinding.BindAttribute(row, "p7_id", id);
			SqlBinding.BindAttribute(row, "external_id", externalId);
			SqlBinding.BindAttribute(row, "description", description);
		}

		/// <summary>
		/// A null p7_id reads as ID 0, because IntegerAttribute.Value returns 0 for null.
		/// </summary>
		public int ID
		{
			get { return id.Value; }
		}

		public string ExternalId
		{
			get { return externalId.Value; }
		}

		public string Description
		{
			get { return description.Value; }
		}

		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}
	}

	/// <summary>
	/// The local records an incoming B2B record may be matched to, one a row of the table loaded.
	/// </summary>
	public abstract class PossibleMatches : CollectionBase
	{
		/// <summary>
		/// This domain is given to every match that Load creates, so all three attributes of each
		/// match carry it.
		/// </summary>
		private InformationDomainEnum informationDomain;

		protected PossibleMatches(InformationDomainEnum informationDomain)
		{
			this.informationDomain = informationDomain;
		}

		/// <summary>
		/// There is no setter here; the cast expects each entry to be a PossibleMatch, which is
		/// what Load adds.
		/// </summary>
		public PossibleMatch this[int index]
		{
			get { return (PossibleMatch)List[index]; }
		}

		/// <summary>Replaces the possible matches with the rows of the table.</summary>
		public void Load(DataTable table)
		{
			// Clearing first makes a reload replace the held matches instead of adding to them, so
			// an empty table leaves the collection empty.
			Clear();
			foreach (DataRow row in table.Rows)
			{
				List.Add(new PossibleMatch(row, informationDomain));
			}
		}

		public void ClearChangeFlag()
		{
			foreach (PossibleMatch match in List)
			{
				match.ClearChangeFlags();
			}
		}
	}

	/// <summary>
	/// Each of these subclasses only forwards the domain, so only the type tells apart the kind of
	/// record being matched.
	/// </summary>
	public class PossibleMatchedEmployees : PossibleMatches
	{
		public PossibleMatchedEmployees(InformationDomainEnum informationDomain) : base(informationDomain)
		{
		}
	}

	public class PossibleMatchedContracts : PossibleMatches
	{
		public PossibleMatchedContracts(InformationDomainEnum informationDomain) : base(informationDomain)
		{
		}
	}

	public class PossibleMatchedAbsences : PossibleMatches
	{
		public PossibleMatchedAbsences(InformationDomainEnum informationDomain) : base(informationDomain)
		{
		}
	}

	public class PossibleMatchedAllowances : PossibleMatches
	{
		public PossibleMatchedAllowances(InformationDomainEnum informationDomain) : base(informationDomain)
		{
		}
	}

	public class PossibleMatchedQualifications : PossibleMatches
	{
		public PossibleMatchedQualifications(InformationDomainEnum informationDomain) : base(informationDomain)
		{
		}
	}

	public class PossibleMatchedRoles : PossibleMatches
	{
		public PossibleMatchedRoles(InformationDomainEnum informationDomain) : base(informationDomain)
		{
		}
	}

	public class PossibleMatchedScales : PossibleMatches
	{
		public PossibleMatchedScales(InformationDomainEnum informationDomain) : base(informationDomain)
		{
		}
	}
}
