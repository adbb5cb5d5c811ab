using System;
using System.Collections;
using System.Data;

namespace SYMETRO.Entities.Admissions
{
	/// <summary>
	/// A lookup list of the admissions module, filled from the rows of a result table (columns
	/// id, code, description, active, display_order, category_code, ...). Populating replaces
	/// the entries.
	/// </summary>
	public class AdmissionsDataLookups : ExtendedDataLookups
	{
		public AdmissionsDataLookups()
		{
		}

		public AdmissionsDataLookups(DataTable table)
		{
			Populate(table);
		}

		public virtual void Populate(DataTable table)
		{
			Clear();
			foreach (DataRow row in table.Rows)
			{
				Add(CreateItem(row));
			}
		}

		protected virtual ExtendedDataLookup CreateItem(DataRow row)
		{
			return new AdmissionsDataLookup(row);
		}

		public virtual void ClearChangeFlags()
		{
			foreach (object item in InnerList)
			{
				AbstractAttribute.ClearChangeFlags(item);
			}
		}

		/// <summary>The same entries in a plain collection, for valid-value delegates.</summary>
		public AbstractCollection AsAbstractCollection()
		{
			AbstractCollection collection = new AbstractCollection();
			foreach (IIDCodeDescriptionEntity item in InnerList)
			{
				collection.Add(item);
			}
			return collection;
		}
	}

	/// <summary>A value of an admissions lookup list.</summary>
	public class AdmissionsDataLookup : ExtendedDataLookup
	{
		public AdmissionsDataLookup()
		{
		}

		public AdmissionsDataLookup(DataRow row) : base(row)
		{
			AbstractAttribute.ClearChangeFlags(this);
		}
	}

	/// <summary>
	/// The year a pupil is admitted in, with the year groups an intake of that year may enter.
	/// </summary>
	public class AdmissionYear : AdmissionsDataLookup
	{
		private IntegerAttribute year = new IntegerAttribute(InformationDomainEnum.INVALID);
		private YearGroups associatedYearGroups;

		public AdmissionYear()
		{
		}

		public AdmissionYear(DataRow row) : base(row)
		{
			SqlBinding.BindAttribute(row, "year", year);
			if (year.IsNull && !code.IsNull)
			{
				int codeYear;
				if (int.TryParse(code.Value.Trim(), out codeYear))
				{
					year.Value = codeYear;
				}
			}
			year.ClearChangeFlag();
		}

		public IntegerAttribute YearAttribute
		{
			get { return year; }
		}

		public int Year
		{
			get { return year.Value; }
			set { year.Value = value; }
		}

		/// <summary>The year groups linked to this year, as a year group lookup.</summary>
		public AbstractCollection GetAssociatedYearGroups()
		{
			if (associatedYearGroups == null)
			{
				associatedYearGroups = new YearGroups();
			}
			return associatedYearGroups;
		}

		internal void AssociateYearGroup(YearGroup yearGroup)
		{
			YearGroups yearGroups = (YearGroups)GetAssociatedYearGroups();
			if (!yearGroups.ExistsID(yearGroup.ID))
			{
				yearGroups.Add(yearGroup);
			}
		}
	}

	public class AdmissionYears : AdmissionsDataLookups
	{
		private static readonly AdmissionYears instance = new AdmissionYears();

		public AdmissionYears()
		{
		}

		public AdmissionYears(DataTable table) : base(table)
		{
		}

		/// <summary>The admission years the visit screens share.</summary>
		public static AdmissionYears Instance
		{
			get { return instance; }
		}

		protected override ExtendedDataLookup CreateItem(DataRow row)
		{
			return new AdmissionYear(row);
		}

		/// <summary>
		/// Links each admission year to the year groups named in the rows (columns
		/// admission_year_id and year_group_id); rows naming an unknown year or group are passed
		/// over.
		/// </summary>
		public void AssociateYearGroups(DataTable links, AbstractCollection yearGroups)
		{
			if (links == null || yearGroups == null)
			{
				return;
			}
			foreach (DataRow row in links.Rows)
			{
				AdmissionYear year = ItemByID(Convert.ToInt32(row["admission_year_id"])) as AdmissionYear;
				YearGroup yearGroup = yearGroups.ItemByID(Convert.ToInt32(row["year_group_id"])) as YearGroup;
				if (year != null && yearGroup != null)
				{
					year.AssociateYearGroup(yearGroup);
				}
			}
		}
	}

	/// <summary>The season (term) of the year a pupil is admitted in.</summary>
	public class Season : AdmissionsDataLookup
	{
		public Season()
		{
		}

		public Season(DataRow row) : base(row)
		{
		}
	}

	public class Seasons : AdmissionsDataLookups
	{
		public Seasons()
		{
		}

		public Seasons(DataTable table) : base(table)
		{
		}

		protected override ExtendedDataLookup CreateItem(DataRow row)
		{
			return new Season(row);
		}
	}

	/// <summary>
	/// The statuses an application can have; each belongs to a category (Applied, Offered,
	/// Accepted, ...).
	/// </summary>
	public class ApplicationStatusCollection : ExtendedDataLookups
	{
		public ApplicationStatusCollection()
		{
		}

		public void Populate(DataTable table)
		{
			Clear();
			foreach (DataRow row in table.Rows)
			{
				Add((IIDCodeDescriptionEntity)new ApplicationStatus(row));
			}
		}
	}

	public class WithdrawalReasons : AdmissionsDataLookups
	{
		public WithdrawalReasons()
		{
		}

		public WithdrawalReasons(DataTable table) : base(table)
		{
		}
	}

	public class WhyThisSchoolLookup : AdmissionsDataLookups
	{
		public WhyThisSchoolLookup(DataTable table) : base(table)
		{
		}
	}

	/// <summary>How an enquirer is related to a prospective pupil: a relation type.</summary>
	public class EnquirerRelationship : RelationType
	{
		public EnquirerRelationship(DataRow row) : base(row)
		{
			AbstractAttribute.ClearChangeFlags(this);
		}
	}

	/// <summary>The relation types (rows with relation_type_id, code, description, active).</summary>
	public class EnquirerRelationships : AbstractCollection
	{
		public EnquirerRelationships(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Add(new EnquirerRelationship(row));
			}
		}
	}

	public class ReasonsForEnquiry : AdmissionsDataLookups
	{
		public ReasonsForEnquiry(DataTable table) : base(table)
		{
		}
	}

	public class LogStatusCollection : AdmissionsDataLookups
	{
		public LogStatusCollection()
		{
		}
	}

	public class ConcessionsTypes : AdmissionsDataLookups
	{
		public ConcessionsTypes()
		{
		}
	}

	public class VisitType : AdmissionsDataLookup
	{
		public VisitType(DataRow row) : base(row)
		{
		}
	}

	/// <summary>The kinds of visit; one list shared by the visit and admissions screens.</summary>
	public class VisitTypes : AdmissionsDataLookups
	{
		private static readonly VisitTypes instance = new VisitTypes();

		public VisitTypes()
		{
		}

		public static VisitTypes Instance
		{
			get { return instance; }
		}

		protected override ExtendedDataLookup CreateItem(DataRow row)
		{
			return new VisitType(row);
		}
	}

	public class VisitTasks : AdmissionsDataLookups
	{
		private static readonly VisitTasks instance = new VisitTasks();

		public static VisitTasks Instance
		{
			get { return instance; }
		}
	}

	public class ReasonForNonAttendances : AdmissionsDataLookups
	{
		private static readonly ReasonForNonAttendances instance = new ReasonForNonAttendances();

		public static ReasonForNonAttendances Instance
		{
			get { return instance; }
		}
	}
}

namespace SYMETRO.Entities
{
	using SYMETRO.Entities.Admissions;

	/// <summary>A kind of agency (such as an educational agent) that sends enquiries and applicants.</summary>
	public class AgencyType : AdmissionsDataLookup
	{
		public AgencyType()
		{
		}

		public AgencyType(DataRow row) : base(row)
		{
		}
	}

	public class AgencyTypes : AdmissionsDataLookups
	{
		public AgencyTypes()
		{
		}

		public AgencyTypes(DataTable table) : base(table)
		{
		}

		protected override ExtendedDataLookup CreateItem(DataRow row)
		{
			return new AgencyType(row);
		}
	}
}
