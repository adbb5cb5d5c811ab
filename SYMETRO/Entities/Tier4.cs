/*
 * Holds a student's Tier 4 details as attributes, built from a data set whose tables are found by
 * index. The first row of the first table fills the visa fields, and each row of the CAS and
 * report tables becomes a Tier4Cas or Tier4Report. After loading, change flags are cleared on the
 * student and on every entry. Valid applies the attribute rules plus two rules across fields and
 * keeps the messages. For saving, each class appends its values in the same order that its
 * GetSaveColumnNames lists the columns.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;

namespace SYMETRO.Entities
{
	/// <summary>
	/// A student's Tier 4 (student visa) details for the Home Office: whether they study on a
	/// Tier 4 visa, its category, number and dates, their confirmations of acceptance for studies
	/// (CAS) and the reports made about them.
	/// </summary>
	public class Tier4
	{
		/// <summary>The result tables of the load: the visa details, the CAS entries, the reports.</summary>
		public const int TABLE_TIER4 = 0;
		/// <summary>
		/// The constructor checks Tables.Count against each index, so a missing trailing table just
		/// leaves that list empty.
		/// </summary>
		public const int TABLE_CAS = 1;
		public const int TABLE_REPORTS = 2;

		/// <summary>
		/// Static, so every Tier4 shares one category list. It is empty until PopulateLookups is
		/// called on any instance.
		/// </summary>
		private static CodeDescriptionCollection categoryList = new CodeDescriptionCollection();

		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.Tier4HomeOffice);
		private BoolAttribute hasTier4 = new BoolAttribute(InformationDomainEnum.Tier4HomeOffice);
		/// <summary>
		/// The category gets its choices through getCategories instead of holding a reference to
		/// categoryList.
		/// </summary>
		private EntityAttribute category = new EntityAttribute(InformationDomainEnum.Tier4HomeOffice, new AbstractCollectionReference(getCategories));
		private StringAttribute visaNumber = new StringAttribute(0, 20, InformationDomainEnum.Tier4HomeOffice);
		private DateAttribute visaStartDate = new DateAttribute(InformationDomainEnum.Tier4HomeOffice);
		private DateAttribute visaEndDate = new DateAttribute(InformationDomainEnum.Tier4HomeOffice);
		private ArrayList casEntries = new ArrayList();
		private ArrayList reports = new ArrayList();
		/// <summary>
		/// Empty until Valid runs, then rewritten on each call.
		/// </summary>
		private string validationErrorMessage = string.Empty;

		public Tier4()
		{
			category.Description = "Tier 4 Category";
			visaEndDate.Description = "Visa End Date";
		}

		/// <summary>A student's details from the tables of the load.</summary>
		public Tier4(DataSet data) : this()
		{
			// Only the first row is read. If the table is missing or has no rows, the attributes
			// keep their initial, unbound state.
			if (data.Tables.Count > TABLE_TIER4 && data.Tables[TABLE_TIER4].Rows.Count > 0)
			{
				DataRow row = data.Tables[TABLE_TIER4].Rows[0];
				SqlBinding.BindAttribute(row, "person_id", id);
				SqlBinding.BindAttribute(row, "has_tier4", hasTier4);
				SqlBinding.BindAttribute(row, "tier4_category_id", category);
				SqlBinding.BindAttribute(row, "visa_number", visaNumber);
				SqlBinding.BindAttribute(row, "visa_start_date", visaStartDate);
				SqlBinding.BindAttribute(row, "visa_end_date", visaEndDate);
			}
			if (data.Tables.Count > TABLE_CAS)
			{
				foreach (DataRow row in data.Tables[TABLE_CAS].Rows)
				{
					casEntries.Add(new Tier4Cas(row));
				}
			}
			if (data.Tables.Count > TABLE_REPORTS)
			{
				foreach (DataRow row in data.Tables[TABLE_REPORTS].Rows)
				{
					reports.Add(new Tier4Report(row));
				}
			}
			// Runs after all binding so that the loaded values count as the starting point rather
			// than as edits.
			ClearChangeFlags();
		}

		private static AbstractCollection getCategories()
		{
			return categoryList;
		}

		/// <summary>The Tier 4 categories, loaded once for every student.</summary>
		public AbstractCollection CategoryList
		{
			get { return categoryList; }
		}

		/// <summary>Takes the categories (tier4_category_id, code, description).</summary>
		public void PopulateLookups(DataTable categories)
		{
			// Replaces the static list, so the new categories apply to every Tier4. Rows are keyed
			// by tier4_category_id.
			categoryList = new CodeDescriptionCollection(categories, "tier4_category_id");
		}

		/// <summary>The student's person ID.</summary>
		public IntegerAttribute IdAttribute { get { return id; } }
		public BoolAttribute HasTier4Attribute { get { return hasTier4; } }
		public EntityAttribute CategoryAttribute { get { return category; } }
		public StringAttribute VisaNumberAttribute { get { return visaNumber; } }
		public DateAttribute VisaStartDateAttribute { get { return visaStartDate; } }
		public DateAttribute VisaEndDateAttribute { get { return visaEndDate; } }

		/// <summary>The student's confirmations of acceptance for studies.</summary>
		public ArrayList CasEntries { get { return casEntries; } }
		public ArrayList Reports { get { return reports; } }

		/// <summary>What was wrong when last checked, one problem a line.</summary>
		public string ValidationErrorMessage
		{
			get { return validationErrorMessage; }
		}

		/// <summary>A student on a Tier 4 visa needs its category, and its end must not be before its start.</summary>
		public bool Valid()
		{
			ValidationErrors errors = new ValidationErrors();
			AbstractAttribute.Valid(this, errors);
			// The category is required only when the student is marked as having a Tier 4 visa.
			if (hasTier4.Value && category.IsNull)
			{
				errors.Add(new ValidationError(Cache.UserInterfaceLabel("The Tier 4 category must be given."), string.Empty, this));
			}
			// Checked only when both dates are given. Only an end strictly before the start fails,
			// so a visa that starts and ends on the same day passes.
			if (!visaStartDate.IsNull && !visaEndDate.IsNull && visaEndDate.Value < visaStartDate.Value)
			{
				errors.Add(new ValidationError(Cache.UserInterfaceLabel("The visa must not end before it starts."), string.Empty, this));
			}
			// AppendLine puts each message on its own line, so the text ends with a line break. It
			// is empty when there are no errors.
			StringBuilder message = new StringBuilder();
			foreach (ValidationError error in errors)
			{
				message.AppendLine(error.Message);
			}
			validationErrorMessage = message.ToString();
			return errors.Count == 0;
		}

		public bool Changed()
		{
			// Passes only this object, whereas ClearChangeFlags also visits each CAS entry and
			// report.
			return AbstractAttribute.Changed(this);
		}

		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
			foreach (Tier4Cas cas in casEntries)
			{
				AbstractAttribute.ClearChangeFlags(cas);
			}
			foreach (Tier4Report report in reports)
			{
				AbstractAttribute.ClearChangeFlags(report);
			}
		}

		public string[] GetSaveColumnNames()
		{
			// The order must match the order of the values in GenerateSaveXML's AppendData call,
			// since the columns and values are paired by position.
			return new string[] { "person_id", "has_tier4", "tier4_category_id", "visa_number", "visa_start_date", "visa_end_date" };
		}

		public void GenerateSaveXML(DatabaseXMLParameter parameter)
		{
			parameter.AppendData(id, hasTier4, category, visaNumber, visaStartDate, visaEndDate);
		}

		/// <summary>Every CAS entry (the save keeps those sent).</summary>
		public void GenerateSaveCasXML(DatabaseXMLParameter parameter)
		{
			// Every entry is appended whether or not it has changed.
			foreach (Tier4Cas cas in casEntries)
			{
				cas.AppendSaveXML(parameter);
			}
		}

		/// <summary>Every report (the save keeps those sent).</summary>
		public void GenerateSaveReportXML(DatabaseXMLParameter parameter)
		{
			foreach (Tier4Report report in reports)
			{
				report.AppendSaveXML(parameter);
			}
		}
	}

	/// <summary>
	/// A confirmation of acceptance for studies: the number the school gave for the course.
	/// </summary>
	public class Tier4Cas
	{
		private IntegerAttribute casID = new IntegerAttribute(InformationDomainEnum.Tier4HomeOffice);
		private StringAttribute casNumber = new StringAttribute(0, 20, InformationDomainEnum.Tier4HomeOffice);
		private StringAttribute course = new StringAttribute(0, 100, InformationDomainEnum.Tier4HomeOffice);
		private DateAttribute courseStartDate = new DateAttribute(InformationDomainEnum.Tier4HomeOffice);
		private DateAttribute courseEndDate = new DateAttribute(InformationDomainEnum.Tier4HomeOffice);

		public Tier4Cas()
		{
			// An entry made in code gets -1. One bound from a row takes cas_id instead.
			casID.Value = -1;
		}

		/// <summary>
		/// Change flags are not cleared here. Tier4's data-set constructor clears them once all
		/// entries are built.
		/// </summary>
		public Tier4Cas(DataRow row)
		{
			SqlBinding.BindAttribute(row, "cas_id", casID);
			SqlBinding.BindAttribute(row, "cas_number", casNumber);
			SqlBinding.BindAttribute(row, "course", course);
			SqlBinding.BindAttribute(row, "course_start_date", courseStartDate);
			SqlBinding.BindAttribute(row, "course_end_date", courseEndDate);
		}

		public StringAttribute CasNumberAttribute { get { return casNumber; } }
		public StringAttribute CourseAttribute { get { return course; } }
		public DateAttribute CourseStartDateAttribute { get { return courseStartDate; } }
		public DateAttribute CourseEndDateAttribute { get { return courseEndDate; } }

		public static string[] GetSaveColumnNames()
		{
			// Must match the order of the values in AppendSaveXML.
			return new string[] { "cas_id", "cas_number", "course", "course_start_date", "course_end_date" };
		}

		public void AppendSaveXML(DatabaseXMLParameter parameter)
		{
			parameter.AppendData(casID, casNumber, course, courseStartDate, courseEndDate);
		}
	}

	/// <summary>
	/// A report made to the Home Office about a Tier 4 student (e.g. of non-attendance).
	/// </summary>
	public class Tier4Report
	{
		private IntegerAttribute reportID = new IntegerAttribute(InformationDomainEnum.Tier4HomeOffice);
		private DateAttribute reportDate = new DateAttribute(InformationDomainEnum.Tier4HomeOffice);
		private StringAttribute reportType = new StringAttribute(0, 60, InformationDomainEnum.Tier4HomeOffice);
		private StringAttribute notes = new StringAttribute(0, 2000, InformationDomainEnum.Tier4HomeOffice);

		public Tier4Report()
		{
			// As with Tier4Cas, -1 is given only to a report made in code. A loaded report takes
			// report_id.
			reportID.Value = -1;
		}

		public Tier4Report(DataRow row)
		{
			SqlBinding.BindAttribute(row, "report_id", reportID);
			SqlBinding.BindAttribute(row, "report_date", reportDate);
			SqlBinding.BindAttribute(row, "report_type", reportType);
			SqlBinding.BindAttribute(row, "notes", notes);
		}

		public DateAttribute ReportDateAttribute { get { return reportDate; } }
		public StringAttribute ReportTypeAttribute { get { return reportType; } }
		public StringAttribute NotesAttribute { get { return notes; } }

		public static string[] GetSaveColumnNames()
		{
			// Must match the order of the values in AppendSaveXML.
			return new string[] { "report_id", "report_date", "report_type", "notes" };
		}

		public void AppendSaveXML(DatabaseXMLParameter parameter)
		{
			parameter.AppendData(reportID, reportDate, reportType, notes);
		}
	}
}
