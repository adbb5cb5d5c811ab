/*
 * Loads the applications of an intake with their answers to the policy's criteria, and writes
 * changed answers back as XML. The collection constructor builds one ApplicationCriteriaResult per
 * application row and gives it an empty CriterionResult for each criterion from the criteria
 * delegate. It then fills the answers from the results table, matched by application and criterion
 * ID. Each CriterionResult keeps its answer in an attribute made by its criterion and converts
 * database values into it. Change tracking for an application covers only its answers, and
 * GetSaveXMLContent turns each changed answer into one data row.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;

namespace SYMETRO.Entities.Admissions.Statutory
{
	/// <summary>
	/// An application of an intake and its answers to the criteria of the intake's policy.
	/// </summary>
	/// <remarks>
	/// The application row has the columns application_id, person_id, surname, forename, dob,
	/// gender, is_late and application_status_id; each answer row application_id, criterion_id
	/// and value.
	/// </remarks>
	public class ApplicationCriteriaResult : AdmissionsEntity, IIDCodeDescriptionEntity
	{
		private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.Application);
		private IntegerAttribute personID = new IntegerAttribute(InformationDomainEnum.Application);
		private StringAttribute surname = new StringAttribute(InformationDomainEnum.Application);
		private StringAttribute forename = new StringAttribute(InformationDomainEnum.Application);
		private DateAttribute dob = new DateAttribute(InformationDomainEnum.Application);
		private StringAttribute gender = new StringAttribute(InformationDomainEnum.Application);
		private BoolAttribute isLate = new BoolAttribute(InformationDomainEnum.Application);
		private EntityAttribute applicationStatus = new EntityAttribute(InformationDomainEnum.Application);
		/// <summary>
		/// Filled by the collection constructor with one CriterionResult per criterion; stays empty
		/// for an application built on its own.
		/// </summary>
		private IList criterionResults = new ArrayList();

		/// <summary>
		/// The statuses delegate supplies valid values for applicationStatus, and isLate starts
		/// false.
		/// </summary>
		public ApplicationCriteriaResult(AbstractCollectionReference applicationStatuses)
		{
			applicationStatus.ValidValuesDelegate = applicationStatuses;
			isLate.Value = false;
		}

		public override void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "application_id", id);
			SqlBinding.BindAttribute(dataRow, "person_id", personID);
			SqlBinding.BindAttribute(dataRow, "surname", surname);
			SqlBinding.BindAttribute(dataRow, "forename", forename);
			SqlBinding.BindAttribute(dataRow, "dob", dob);
			SqlBinding.BindAttribute(dataRow, "gender", gender);
			SqlBinding.BindAttribute(dataRow, "is_late", isLate, false);
			SqlBinding.BindAttribute(dataRow, "application_status_id", applicationStatus);
			SetPersisted();
			// The static AbstractAttribute.ClearChangeFlags clears this entity's attributes; the
			// overridden ClearChangeFlags below touches only the answers, which the collection
			// constructor adds after Populate.
			AbstractAttribute.ClearChangeFlags(this);
		}

		public IntegerAttribute IDAttribute { get { return id; } }
		public IntegerAttribute PersonIDAttribute { get { return personID; } }
		public EntityAttribute ApplicationStatusAttribute { get { return applicationStatus; } }

		public int ID
		{
			get { return id.Value; }
		}

		public string Code
		{
			// The ID as its database XML text.
			get { return id.ToDatabaseXMLParameter(); }
		}

		public string Description
		{
			get { return Name; }
			// Description is derived from Name, so a value set here is ignored.
			set { }
		}

		public string Surname
		{
			get { return surname.Value; }
			set { surname.Value = value; }
		}

		public string Forename
		{
			get { return forename.Value; }
			set { forename.Value = value; }
		}

		/// <summary>"Surname, Forename".</summary>
		public string Name
		{
			// Null parts become empty, so a missing forename still leaves the comma: surname "Lee"
			// gives "Lee, ".
			get { return (Surname ?? string.Empty) + ", " + (Forename ?? string.Empty); }
		}

		public DateTime DOB
		{
			get { return dob.Value; }
		}

		public string Gender
		{
			get { return gender.Value ?? string.Empty; }
		}

		public bool IsLate
		{
			get { return isLate.Value; }
		}

		/// <summary>"Late" for a late application, else empty.</summary>
		public string LateString
		{
			get { return IsLate ? "Late" : string.Empty; }
		}

		public ApplicationStatus ApplicationStatus
		{
			get { return applicationStatus.Value as ApplicationStatus; }
		}

		/// <summary>The application's answers, one for each criterion.</summary>
		public IList CriterionResults
		{
			get { return criterionResults; }
		}

		/// <summary>The answer to the criterion with this ID, or null.</summary>
		public CriterionResult ResultFromFieldId(int criterionID)
		{
			// Linear search returning the first answer with that criterion ID; the collection
			// constructor uses it to place each answer row.
			foreach (CriterionResult result in criterionResults)
			{
				if (result.CriterionID == criterionID)
				{
					return result;
				}
			}
			return null;
		}

		/// <summary>
		/// Changed, ClearChangeFlags and UndoChanges look only at the answers; edits to the
		/// application's own attributes take no part.
		/// </summary>
		public override bool Changed()
		{
			foreach (CriterionResult result in criterionResults)
			{
				if (result.Changed())
				{
					return true;
				}
			}
			return false;
		}

		public override void ClearChangeFlags()
		{
			foreach (CriterionResult result in criterionResults)
			{
				result.ClearChangeFlags();
			}
		}

		public override void UndoChanges()
		{
			foreach (CriterionResult result in criterionResults)
			{
				result.UndoChanges();
			}
		}

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>An application's answer to one criterion, held in an attribute of the criterion's kind.</summary>
	public class CriterionResult
	{
		private readonly int applicationID;
		private readonly AbstractCriterion criterion;
		/// <summary>
		/// Created by the criterion, so its type follows the criterion's kind; its Description is
		/// set to the criterion name.
		/// </summary>
		private readonly AbstractAttribute castedAttribute;

		public CriterionResult(int applicationID, AbstractCriterion criterion)
		{
			this.applicationID = applicationID;
			this.criterion = criterion;
			castedAttribute = criterion.CreateResultAttribute();
			castedAttribute.Description = criterion.Name;
		}

		public int ApplicationID
		{
			get { return applicationID; }
		}

		public int CriterionID
		{
			get { return criterion.ID; }
		}

		public AbstractCriterion Criterion
		{
			get { return criterion; }
		}

		public AbstractAttribute CastedAttribute
		{
			get { return castedAttribute; }
		}

		/// <summary>Takes the answer from its database text.</summary>
		public void SetValue(object value)
		{
			// Null and DBNull both mark the answer null. Entity, bool and double answers are
			// converted by type, the double with the invariant culture so "1.5" reads as 1.5 in
			// any locale.
			if (value == null || value is DBNull)
			{
				castedAttribute.IsNull = true;
			}
			else if (castedAttribute is EntityAttribute)
			{
				((EntityAttribute)castedAttribute).BindDatabaseValue(value);
			}
			else if (castedAttribute is BoolAttribute)
			{
				((BoolAttribute)castedAttribute).Value = SqlBinding.ToBool(value);
			}
			else if (castedAttribute is DoubleAttribute)
			{
				((DoubleAttribute)castedAttribute).Value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
			}
			else
			{
				// Any other kind gets the value as invariant-culture text through FromString.
				castedAttribute.FromString(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
		}

		public bool Changed()
		{
			return castedAttribute.Changed();
		}

		public void ClearChangeFlags()
		{
			castedAttribute.ClearChangeFlag();
		}

		public void UndoChanges()
		{
			castedAttribute.UndoChanges();
		}

		public void ValidationErrors(ValidationErrors errors)
		{
			if (!castedAttribute.Valid())
			{
				// ValidationFailureDescription is used as a format string with the criterion name
				// as its argument; the error names the criterion and gives this answer as its
				// source.
				errors.Add(new ValidationError(string.Format(castedAttribute.ValidationFailureDescription, criterion.Name), criterion.Name, this));
			}
		}
	}

	/// <summary>
	/// The applications of an intake with their answers: each application has an answer (maybe
	/// empty) for every criterion the criteria delegate supplies.
	/// </summary>
	public class ApplicationCriteriaResultCollection : AdmissionsEntityCollection
	{
		public ApplicationCriteriaResultCollection()
		{
		}

		public ApplicationCriteriaResultCollection(DataTable applications, DataTable results, AbstractCollectionReference applicationStatuses, AbstractCollectionReference criteria)
		{
			// The criteria delegate is called once for all applications; with no delegate,
			// applications get no answers and every results row is then skipped.
			AbstractCollection allCriteria = criteria == null ? null : criteria();
			Hashtable byID = new Hashtable();
			foreach (DataRow row in applications.Rows)
			{
				ApplicationCriteriaResult application = new ApplicationCriteriaResult(applicationStatuses);
				application.Populate(row);
				if (allCriteria != null)
				{
					foreach (IIDCodeDescriptionEntity entity in allCriteria)
					{
						// Only entries that are AbstractCriterion get an answer slot, and other
						// entities in the collection are passed over.
						AbstractCriterion criterion = entity as AbstractCriterion;
						if (criterion != null)
						{
							application.CriterionResults.Add(new CriterionResult(application.ID, criterion));
						}
					}
				}
				// byID lets answer rows find their application; if two rows share an ID, both are
				// listed but the answers go to the later one.
				byID[application.ID] = application;
				List.Add(application);
			}
			// Answer rows whose application or criterion is unknown are skipped.
			foreach (DataRow row in results.Rows)
			{
				ApplicationCriteriaResult application = (ApplicationCriteriaResult)byID[Convert.ToInt32(row["application_id"])];
				if (application != null)
				{
					CriterionResult result = application.ResultFromFieldId(Convert.ToInt32(row["criterion_id"]));
					if (result != null)
					{
						result.SetValue(row["value"]);
					}
				}
			}
			// Clearing after SetValue makes the loaded answers the baseline, so GetSaveXMLContent
			// writes only answers edited later.
			ClearChangeFlags();
		}

		public int Add(ApplicationCriteriaResult application)
		{
			return List.Add(application);
		}

		public bool Contains(ApplicationCriteriaResult application)
		{
			return List.Contains(application);
		}

		public ApplicationCriteriaResult this[int index]
		{
			get { return (ApplicationCriteriaResult)List[index]; }
		}

		/// <summary>
		/// The changed answers, as &lt;data&gt;&lt;row application_id criterion_id value/&gt;&lt;/data&gt;
		/// (an empty answer has no value).
		/// </summary>
		public string GetSaveXMLContent()
		{
			// Each changed answer becomes one row of application ID, criterion ID and the
			// attribute's database text, and unchanged answers are left out.
			DatabaseXMLParameter parameter = new DatabaseXMLParameter();
			foreach (ApplicationCriteriaResult application in InnerList)
			{
				foreach (CriterionResult result in application.CriterionResults)
				{
					if (result.Changed())
					{
						parameter.AppendData(application.ID, result.CriterionID, result.CastedAttribute.ToDatabaseXMLParameter());
					}
				}
			}
			return parameter.XMLContent("application_id", "criterion_id", "value");
		}
	}
}
