using System;
using System.Collections;
using System.Data;
using System.Globalization;

namespace SYMETRO.Entities
{
	/// <summary>A kind of pupil premium (deprivation, service child, adopted from care, looked after).</summary>
	public class premiumType : CodeDescriptionEntity
	{
		public premiumType(int id, string code, string description) : base(id, code, description)
		{
		}

		public premiumType(DataRow row)
			: base(Convert.ToInt32(row["premium_type_id"]), Convert.ToString(row["code"]), Convert.ToString(row["description"]))
		{
		}
	}

	/// <summary>
	/// The kinds of pupil premium: all of them (PT), and those a pupil premium indicator can be
	/// recorded for (PTForPPI), each loaded when the pupil premium screens open.
	/// </summary>
	public class premiumTypes : AbstractCollection
	{
		private static premiumTypes pt = new premiumTypes();
		private static premiumTypes ptForPPI = new premiumTypes();

		public premiumTypes()
		{
		}

		public premiumTypes(DataTable table)
		{
			Load(table);
		}

		public static premiumTypes PT
		{
			get { return pt; }
		}

		public static premiumTypes PTForPPI
		{
			get { return ptForPPI; }
		}

		public static AbstractCollection PremiumTypesCollection()
		{
			return pt;
		}

		public static AbstractCollection PremiumTypesForPPICollection()
		{
			return ptForPPI;
		}

		/// <summary>Replaces the kinds with those of the rows (premium_type_id, code, description).</summary>
		public void Load(DataTable table)
		{
			Clear();
			foreach (DataRow row in table.Rows)
			{
				Add(new premiumType(row));
			}
		}
	}

	/// <summary>A financial year's start date pupil premium is paid for.</summary>
	public class premiumFyStartDate : CodeDescriptionEntity
	{
		public premiumFyStartDate(int id, string code, string description) : base(id, code, description)
		{
		}
	}

	/// <summary>The financial years' start dates pupil premium is recorded for.</summary>
	public class premiumFyStartDates : AbstractCollection
	{
		public premiumFyStartDates(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Add(new premiumFyStartDate(Convert.ToInt32(row["id"]), Convert.ToString(row["code"]), Convert.ToString(row["description"])));
			}
		}
	}

	/// <summary>An academic year pupil premium is recorded for.</summary>
	public class ppAcademicYear : CodeDescriptionEntity
	{
		public ppAcademicYear(int id, string code, string description) : base(id, code, description)
		{
		}
	}

	/// <summary>The academic years pupil premium is recorded for.</summary>
	public class ppAcademicYears : AbstractCollection
	{
		public ppAcademicYears(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Add(new ppAcademicYear(Convert.ToInt32(row["id"]), Convert.ToString(row["code"]), Convert.ToString(row["description"])));
			}
		}
	}

	/// <summary>
	/// One pupil premium paid for a pupil in a financial year: the pupil (by UPN, and their person
	/// once matched), the kind of premium, the full-time equivalent and the amount.
	/// </summary>
	public class PupilPremiumDetail
	{
		/// <summary>The formats dates come in from the Department's file.</summary>
		private static readonly string[] CSV_DATE_FORMATS = { "dd/MM/yyyy", "d/M/yyyy", "yyyy-MM-dd", "dd-MM-yyyy" };

		private IntegerAttribute personID = new IntegerAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute upn = new StringAttribute(0, 13, InformationDomainEnum.StudentRecord);
		private StringAttribute surname = new StringAttribute(0, 60, InformationDomainEnum.StudentRecord);
		private StringAttribute forename = new StringAttribute(0, 60, InformationDomainEnum.StudentRecord);
		private StringAttribute gender = new StringAttribute(0, 1, InformationDomainEnum.StudentRecord);
		private DateAttribute dob = new DateAttribute(InformationDomainEnum.StudentRecord);
		private StringAttribute ncYear = new StringAttribute(0, 3, InformationDomainEnum.StudentRecord);
		private EntityAttribute premiumTypeLookup = new EntityAttribute(InformationDomainEnum.StudentRecord, new AbstractCollectionReference(premiumTypes.PremiumTypesCollection));
		private DoubleAttribute fte = new DoubleAttribute(InformationDomainEnum.StudentRecord);
		private DoubleAttribute cashAmount = new DoubleAttribute(InformationDomainEnum.StudentRecord);
		private DateAttribute fyStartDate = new DateAttribute(InformationDomainEnum.StudentRecord);
		private DateAttribute fyEndDate = new DateAttribute(InformationDomainEnum.StudentRecord);

		public PupilPremiumDetail()
		{
		}

		/// <summary>A premium from a row of the database (person_id, upn, ..., premium_type_id, premium_type, fte, cash_amount, fy_start_date, fy_end_date).</summary>
		public PupilPremiumDetail(DataRow row)
		{
			SqlBinding.BindAttribute(row, "person_id", personID);
			SqlBinding.BindAttribute(row, "upn", upn);
			SqlBinding.BindAttribute(row, "surname", surname);
			SqlBinding.BindAttribute(row, "forename", forename);
			SqlBinding.BindAttribute(row, "gender", gender);
			SqlBinding.BindAttribute(row, "dob", dob);
			SqlBinding.BindAttribute(row, "nc_year", ncYear);
			SqlBinding.BindAttribute(row, "premium_type_id", premiumTypeLookup);
			// Before the kinds of premium are loaded, the kind is the one the row names.
			if (premiumTypeLookup.IsNull && row.Table.Columns.Contains("premium_type") && !(row["premium_type_id"] is DBNull))
			{
				premiumTypeLookup.Value = new premiumType(Convert.ToInt32(row["premium_type_id"]), string.Empty, Convert.ToString(row["premium_type"]));
			}
			SqlBinding.BindAttribute(row, "fte", fte);
			SqlBinding.BindAttribute(row, "cash_amount", cashAmount);
			SqlBinding.BindAttribute(row, "fy_start_date", fyStartDate);
			SqlBinding.BindAttribute(row, "fy_end_date", fyEndDate);
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>A premium from a row of the Department's file as the import splits it (one premium a row, its kind's code in PremiumType).</summary>
		public static PupilPremiumDetail FromFile(DataRow row)
		{
			PupilPremiumDetail detail = new PupilPremiumDetail();
			detail.upn.Value = Convert.ToString(row["UPN"]).Trim();
			detail.surname.Value = Convert.ToString(row["Surname"]).Trim();
			detail.forename.Value = Convert.ToString(row["Forename"]).Trim();
			detail.gender.Value = Convert.ToString(row["Gender"]).Trim();
			setDate(detail.dob, row["DOB"]);
			detail.ncYear.Value = Convert.ToString(row["NCYear"]).Trim();
			detail.premiumTypeLookup.Value = premiumTypes.PT.ItemByCode(Convert.ToString(row["PremiumType"]));
			setNumber(detail.fte, row["PupilPremiumFTE"]);
			setNumber(detail.cashAmount, row["PupilPremiumCashAmount"]);
			setDate(detail.fyStartDate, row["PupilPremiumFYStartDate"]);
			setDate(detail.fyEndDate, row["PupilPremiumFYEndDate"]);
			return detail;
		}

		private static void setDate(DateAttribute attribute, object value)
		{
			DateTime date;
			if (DateTime.TryParseExact(Convert.ToString(value).Trim(), CSV_DATE_FORMATS, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
			{
				attribute.Value = date;
			}
		}

		private static void setNumber(DoubleAttribute attribute, object value)
		{
			double number;
			if (double.TryParse(Convert.ToString(value).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				attribute.Value = number;
			}
		}

		/// <summary>The pupil's person ID, or 0 while the premium is only in the file.</summary>
		public int PersonID { get { return personID.Value; } }
		public string UPN { get { return upn.Value; } }
		public DateTime PPFYStartDate { get { return fyStartDate.Value; } }
		public EntityAttribute PremiumTypeLookupAttribute { get { return premiumTypeLookup; } }
		public DoubleAttribute FTEAttribute { get { return fte; } }
		public DoubleAttribute CashAmountAttribute { get { return cashAmount; } }

		/// <summary>The columns of the pupil premium indicators' XML: the kind of premium.</summary>
		public static string[] XMLColumnNamesPPI()
		{
			return new string[] { "premium_type_id" };
		}

		public static string[] XMLColumnNames()
		{
			return new string[] { "person_id", "upn", "surname", "forename", "gender", "dob", "nc_year", "premium_type_id", "fte", "cash_amount", "fy_start_date", "fy_end_date" };
		}

		public void AppendSaveXML(DatabaseXMLParameter parameter)
		{
			parameter.AppendData(personID, upn, surname, forename, gender, dob, ncYear, premiumTypeLookup, fte, cashAmount, fyStartDate, fyEndDate);
		}
	}

	/// <summary>
	/// Pupil premiums: those imported from the Department's file, or those recorded, to maintain.
	/// </summary>
	public class PupilPremiumDetails : ListAttribute
	{
		public PupilPremiumDetails() : base(InformationDomainEnum.StudentRecord)
		{
		}

		/// <summary>The premiums of the imported file's rows, one premium a row.</summary>
		public PupilPremiumDetails(DataTable fileRows) : this()
		{
			foreach (DataRow row in fileRows.Rows)
			{
				Value.Add(PupilPremiumDetail.FromFile(row));
			}
		}

		/// <summary>Replaces the premiums with those the save returned.</summary>
		public void Populate(DataTable table)
		{
			Value.Clear();
			PopulateforMaintain(table);
		}

		/// <summary>Adds the recorded premiums of the rows.</summary>
		public void PopulateforMaintain(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				Value.Add(new PupilPremiumDetail(row));
			}
			ClearChangeFlag();
		}

		protected override bool isChanged()
		{
			if (base.isChanged())
			{
				return true;
			}
			foreach (PupilPremiumDetail detail in Value)
			{
				if (AbstractAttribute.Changed(detail))
				{
					return true;
				}
			}
			return false;
		}

		public override void ClearChangeFlag()
		{
			base.ClearChangeFlag();
			foreach (PupilPremiumDetail detail in Value)
			{
				AbstractAttribute.ClearChangeFlags(detail);
			}
		}

		public override void UndoChanges()
		{
			base.UndoChanges();
			foreach (PupilPremiumDetail detail in Value)
			{
				AbstractAttribute.UndoChanges(detail);
			}
		}

		/// <summary>The premiums to save: those only in the imported file, and those changed.</summary>
		public string GetSaveXML()
		{
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach (PupilPremiumDetail detail in Value)
			{
				if (detail.PersonID == 0 || AbstractAttribute.Changed(detail))
				{
					detail.AppendSaveXML(parameter);
				}
			}
			return parameter.XMLContent(PupilPremiumDetail.XMLColumnNames());
		}
	}
}
