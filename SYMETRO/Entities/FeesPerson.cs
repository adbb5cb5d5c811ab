/*
 * Represents one person in a fees member list. It adds a relation, a selected flag, a group code,
 * an intake group, an application ID and an application date to the person summary fields, each
 * held in a database attribute. Several populate variants bind a different set of columns from a
 * DataRow, depending on which query supplied it, and set Status to Unchanged. Callers then move
 * Status to New, Updated or Deleted, and BuildPersonSaveXML and BuildPersonComparisonXML turn the
 * person into a three-value row under the names from GetSaveXMLColumnNames. ClearChangeFlags
 * records Status in previousStatus, and Changed compares against that.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesPerson.
	/// </summary>
	public class FeesPerson : PersonSummary, IValidateable, IIDCodeDescriptionEntity
	{
		protected StringAttribute relation = new StringAttribute(0, 100, InformationDomainEnum.Database);
		protected BoolAttribute selected = new BoolAttribute(InformationDomainEnum.Database);
		protected StringAttribute preAdGroup = new StringAttribute(0, 10, InformationDomainEnum.Database);
		protected IntegerAttribute intakeGroupID = new IntegerAttribute(InformationDomainEnum.Database);
		protected IntegerAttribute applicationID = new IntegerAttribute(InformationDomainEnum.Database);
		protected DateAttribute dateOfApplication = new DateAttribute(InformationDomainEnum.Database);
		/// <summary>
		/// Public and set by callers. The row constructor and the populate variants set it to
		/// Unchanged, while a person made by the parameterless constructor starts at Updated, the
		/// enum's zero value.
		/// </summary>
		public MemberSaveStatus Status;
		/// <summary>
		/// Status as it stood at construction or at the last ClearChangeFlags; Changed reports true
		/// while the two differ.
		/// </summary>
		protected MemberSaveStatus previousStatus;

		/// <summary>
		/// Enumeration for status
		/// </summary>
		public enum MemberSaveStatus 
		{
			/// <summary>
			/// Unchanged is -1, so Updated, New and Deleted take 0, 1 and 2. These integers are
			/// written as save_status, so a New person writes 1.
			/// </summary>
			Unchanged = -1, 
			Updated, 
			New,
			Deleted
		};

		#region Attributes
		public StringAttribute RelationAttribute
		{
			get{return relation;}
		}
		public BoolAttribute SelectedAttribute
		{
			get{return selected;}
		}
		public StringAttribute PreAdGroupAttribute
		{
			get{return preAdGroup;}
		}
		public IntegerAttribute IntakeGroupIDAttribute
		{
			get{return intakeGroupID;}
		}
		public IntegerAttribute ApplicationIDAttribute
		{
			get{return applicationID;}
		}
		public DateAttribute DateOfApplicationAttribute
		{
			get{return dateOfApplication;}
		}
		#endregion
		#region Properties
		public string Relation
		{
			get{return relation.Value;}
			set{relation.Value = value;}
		}
		public bool Selected
		{
			get{return selected.Value;}
			set{selected.Value = value;}
		}
		public string PreAdGroup
		{
			get{return preAdGroup.Value;}
			set{preAdGroup.Value = value;}
		}
		public int IntakeGroupID
		{
			get{return intakeGroupID.Value;}
			set{intakeGroupID.Value = value;}
		}
		public int ApplicationID
		{
			get{return applicationID.Value;}
			set{applicationID.Value = value;}
		}
		public DateTime DateOfApplication
		{
			// Read-only here; it is set by the parameterless constructor, by
			// PopulateForApplications from application_date, or by Assign.
			get{return dateOfApplication.Value;}
		}
		#endregion
		public FeesPerson()
		{
			// Stamps the current date and time, which PopulateForApplications later overwrites
			// from application_date.
			DateOfApplicationAttribute.Value = Convert.ToDateTime(DateTime.Now);
		}
		/// <summary>
		/// Marks both Status and previousStatus Unchanged, so the status part of Changed starts
		/// false.
		/// </summary>
		public FeesPerson(DataRow dataRow, DataColumnCollection dataColumns)
		{
			doPopulate(dataRow, dataColumns);
			Status = MemberSaveStatus.Unchanged;
			previousStatus = MemberSaveStatus.Unchanged;
		}
		/// <summary>
		/// Binds the columns shared by the variants plus aggregate_role; it does not touch Status,
		/// so the caller sets it.
		/// </summary>
		public void doPopulate(DataRow dataRow, DataColumnCollection dataColumns)
		{
			SqlBinding.BindAttribute(dataRow, "person_id", personID);
			SqlBinding.BindAttribute(dataRow, "surname", surname);
			SqlBinding.BindAttribute(dataRow, "forename", forename);
			SqlBinding.BindAttribute(dataRow, "midname", middleName);
			SqlBinding.BindAttribute(dataRow, "chosen_forename", chosenName);
			SqlBinding.BindAttribute(dataRow, "legal_surname", legalSurname);
			SqlBinding.BindAttribute(dataRow, "title_id", title);
			SqlBinding.BindAttribute(dataRow, "gender", gender);
			SqlBinding.BindAttribute(dataRow, "aggregate_role", role);
		}
		/// <summary>
		/// Adds relation_description and the attended flag, which goes into Selected. Only Status
		/// is set to Unchanged and previousStatus is left as it was, so for a person from the
		/// parameterless constructor Changed stays true until ClearChangeFlags runs.
		/// </summary>
		public void PopulateContacts(DataRow dataRow, DataColumnCollection dataColumns)
		{
			SqlBinding.BindAttribute(dataRow, "person_id", personID);
			SqlBinding.BindAttribute(dataRow, "surname", surname);
			SqlBinding.BindAttribute(dataRow, "forename", forename);
			SqlBinding.BindAttribute(dataRow, "midname", middleName);
			SqlBinding.BindAttribute(dataRow, "chosen_forename", chosenName);
			SqlBinding.BindAttribute(dataRow, "legal_surname", legalSurname);
			SqlBinding.BindAttribute(dataRow, "title_id", title);
			SqlBinding.BindAttribute(dataRow, "gender", gender);
			SqlBinding.BindAttribute(dataRow, "aggregate_role", role);
			SqlBinding.BindAttribute(dataRow, "relation_description", relation);
			SqlBinding.BindAttribute(dataRow, "attended", selected);
			Status = MemberSaveStatus.Unchanged;
		}
		/// <summary>
		/// Binds attended, intake_group_id and application_id, but not aggregate_role.
		/// </summary>
		public void PopulateApplicants(DataRow dataRow, DataColumnCollection dataColumns)
		{
			SqlBinding.BindAttribute(dataRow, "person_id", personID);
			SqlBinding.BindAttribute(dataRow, "surname", surname);
			SqlBinding.BindAttribute(dataRow, "forename", forename);
			SqlBinding.BindAttribute(dataRow, "midname", middleName);
			SqlBinding.BindAttribute(dataRow, "chosen_forename", chosenName);
			SqlBinding.BindAttribute(dataRow, "legal_surname", legalSurname);
			SqlBinding.BindAttribute(dataRow, "title_id", title);
			SqlBinding.BindAttribute(dataRow, "gender", gender);
			SqlBinding.BindAttribute(dataRow, "attended", selected);
			SqlBinding.BindAttribute(dataRow, "intake_group_id", intakeGroupID);
			SqlBinding.BindAttribute(dataRow, "application_id", applicationID);
			Status = MemberSaveStatus.Unchanged;
		}
		/// <summary>
		/// Binds pa_group into PreAdGroup alongside the shared person columns.
		/// </summary>
		public void PopulateIntakeGroupMembers(DataRow dataRow, DataColumnCollection dataColumns)
		{
			SqlBinding.BindAttribute(dataRow, "person_id", personID);
			SqlBinding.BindAttribute(dataRow, "surname", surname);
			SqlBinding.BindAttribute(dataRow, "forename", forename);
			SqlBinding.BindAttribute(dataRow, "midname", middleName);
			SqlBinding.BindAttribute(dataRow, "chosen_forename", chosenName);
			SqlBinding.BindAttribute(dataRow, "legal_surname", legalSurname);
			SqlBinding.BindAttribute(dataRow, "title_id", title);
			SqlBinding.BindAttribute(dataRow, "gender", gender);
			SqlBinding.BindAttribute(dataRow, "pa_group", preAdGroup);
			Status = MemberSaveStatus.Unchanged;
		}
		/// <summary>
		/// Here the intake_id column fills IntakeGroupID, and application_date replaces the
		/// creation-time date.
		/// </summary>
		public void PopulateForApplications(DataRow dataRow, DataColumnCollection dataColumns)
		{
			SqlBinding.BindAttribute(dataRow, "person_id", personID);
			SqlBinding.BindAttribute(dataRow, "surname", surname);
			SqlBinding.BindAttribute(dataRow, "forename", forename);
			SqlBinding.BindAttribute(dataRow, "midname", middleName);
			SqlBinding.BindAttribute(dataRow, "chosen_forename", chosenName);
			SqlBinding.BindAttribute(dataRow, "legal_surname", legalSurname);
			SqlBinding.BindAttribute(dataRow, "title_id", title);
			SqlBinding.BindAttribute(dataRow, "gender", gender);
			SqlBinding.BindAttribute(dataRow, "intake_id", intakeGroupID);
			SqlBinding.BindAttribute(dataRow, "application_id", applicationID);
			SqlBinding.BindAttribute(dataRow, "application_date", dateOfApplication);
			Status = MemberSaveStatus.Unchanged;
		}
		/// <summary>
		/// Copies the base fields first, then the six values held by this class. The argument must
		/// be a FeesPerson, or the cast throws InvalidCastException.
		/// </summary>
		public override void Assign(PersonSummary personSummary)
		{
			base.Assign(personSummary);
			FeesPerson member = (FeesPerson)personSummary;
			this.relation.Value = member.relation.Value;
			this.selected.Value = member.selected.Value;
			this.preAdGroup.Value = member.preAdGroup.Value;
			this.intakeGroupID.Value = member.intakeGroupID.Value;
			this.applicationID.Value = member.applicationID.Value;
			this.dateOfApplication.Value = member.dateOfApplication.Value;
		}
		/// <summary>
		/// Writes a row only when Status is not Unchanged, as ID, status integer, then "T" or "F"
		/// for Selected. For example, a Deleted, unselected person 57 gives 57, 2, "F".
		/// </summary>
		public void BuildPersonSaveXML(DatabaseXMLParameter xmlParameter)
		{
			if(Status == MemberSaveStatus.Unchanged) return;
			object[] data = new object[3];
			if(Status != MemberSaveStatus.Unchanged)
			{
				data[0] = ID;
				data[1] = (int) Status;
				data[2] = this.Selected ? "T" :"F";
			}
			xmlParameter.AppendData(data);
		}
        // Used to deal with live changes to data
        public void BuildPersonComparisonXML(DatabaseXMLParameter xmlParameter)
        {
            // Unlike the save row, this one includes Unchanged persons with status -1 and leaves
            // out only Deleted ones, so it describes the whole current list.
            if (Status == MemberSaveStatus.Deleted) return;
            object[] data = new object[3];
            if (Status != MemberSaveStatus.Deleted)
            {
                data[0] = ID;
                data[1] = (int)Status;
                data[2] = this.Selected ? "T" : "F";
            }
            xmlParameter.AppendData(data);
        }

		/// <summary>
		/// Names the three values in the order both XML builders fill them, so the two must stay in
		/// step.
		/// </summary>
		public static string[] GetSaveXMLColumnNames()
		{
			return new string[]{"person_id", "save_status", "selected"};
		}
		/// <summary>
		/// Flags are cleared first and Status is then recorded as the new baseline for Changed.
		/// </summary>
		public override void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
			base.ClearChangeFlags();
			this.previousStatus = this.Status;
		}
		public override bool Valid()
		{
			return AbstractAttribute.Valid(this) && base.Valid();
		}
		public override bool Changed()
		{
			// True when Status has moved since the last ClearChangeFlags or when any of this
			// object's attributes reports a change.
			bool changed = false;
			if(this.previousStatus != this.Status)changed = true;
			if(AbstractAttribute.Changed(this))return true;
			return changed;
		}
		#region IIDCodeDescriptionEntity Members

		/// <summary>
		/// Always the base ChosenFullName; assignments are discarded.
		/// </summary>
		public string Description
		{
			get
			{
				return base.ChosenFullName;
			}
			set
			{
			}
		}

		public int ID
		{
			get
			{
				return this.personID.Value;
			}
		}

		/// <summary>
		/// The person ID as text, so 1234 becomes "1234".
		/// </summary>
		public string Code
		{
			get
			{
				return this.ID.ToString();
			}
		}

		#endregion
	}
}
