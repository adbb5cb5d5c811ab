/*
 * PersonDeleteDomainAcad reads an event row, with id, description, start and end, and displays
 * itself as a span of two years. PersonDeleteDomainPerson extends PersonSummary with the flags and
 * details read from a person row. It preselects a person only when none of the five flags is set,
 * and it turns each flag into "Yes" or an empty string for display.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	public class PersonDeleteDomainAcad
	{
		protected IntegerAttribute eventID = new IntegerAttribute(InformationDomainEnum.ApplicationDomain);
		protected StringAttribute description = new StringAttribute(1, 100, InformationDomainEnum.ApplicationDomain);
		protected DateAttribute eventStart = new DateAttribute(InformationDomainEnum.ApplicationDomain);
		protected DateAttribute eventEnd = new DateAttribute(InformationDomainEnum.ApplicationDomain);
		private DataRow row;

		public PersonDeleteDomainAcad(DataRow row)
		{
			this.row = row;
			this.doPopulate(row);
		}

		private void doPopulate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "description", this.description);
			SqlBinding.BindAttribute(dataRow, "eventID", this.eventID);
			SqlBinding.BindAttribute(dataRow, "eventStart", this.eventStart);
			SqlBinding.BindAttribute(dataRow, "eventEnd", this.eventEnd);	
		}

		public string Description{ get { return this.description.Value; }}
		public int EventID{ get { return this.eventID.Value; }}
		public DateTime EventStart { get { return this.eventStart.Value; }}
		public DateTime EventEnd { get { return this.eventEnd.Value; }}
		/// <summary>
		/// Uses only the start year: a start in year Y gives "Y/Y+1". EventEnd is ignored.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}/{1}", this.EventStart.Year, this.EventStart.Year + 1);
		}
	}

	public class PersonDeleteDomainPerson : PersonSummary
	{
		/// <summary>
		/// Field initializers run before this body, so every attribute exists when doPopulate binds
		/// into it.
		/// </summary>
		public PersonDeleteDomainPerson(DataRow row)
		{
			this.doPopulate(row);	
		}

		/// <summary>
		/// The base class binds its columns first. The extra flags follow, and Selected is set
		/// last, once all five flags are loaded.
		/// </summary>
		protected override void doPopulate(DataRow row)
		{
			base.doPopulate (row);
			SqlBinding.BindAttribute(row, "protected", this.protectedStatus);
			SqlBinding.BindAttribute(row, "everInCare", this.everInCare);
			SqlBinding.BindAttribute(row, "everSEN", this.everSEN);
			SqlBinding.BindAttribute(row, "academicYearOfLeaving", this.academicYearOfLeaving);
			SqlBinding.BindAttribute(row, "dateOfBirth", this.dateOfBirth);
			SqlBinding.BindAttribute(row, "age", this.age);
			SqlBinding.BindAttribute(row, "name", this.displayName);
			SqlBinding.BindAttribute(row, "oustanding_fees", this.outstandingFees);
			SqlBinding.BindAttribute(row, "ever_dinner_money", this.everDinnerMoney);
			Selected = AutoSelectable;
		}

        public bool Protected{get{return protectedStatus.Value;}}
		/// <summary>
		/// True only when all five flags are false. A single Yes flag stops the person from being
		/// preselected.
		/// </summary>
		public bool AutoSelectable{get{return (!everSEN.Value && !everInCare.Value && !protectedStatus.Value && !outstandingFees.Value && !everDinnerMoney.Value);}}
		/// <summary>
		/// Starts as AutoSelectable after loading, but can be set freely afterwards.
		/// </summary>
		public bool Selected{get;set;}
		public string DateOfBirth{get{return dateOfBirth.Value.ToString("dd/MM/yyyy");}}
		/// <summary>
		/// Left-padded to a width of 10 so the values right-align as text: 7 becomes nine spaces
		/// followed by "7".
		/// </summary>
		public string Age{get{return age.Value.ToString().PadLeft(10);}}
		public string AcademicYearOfLeaving{get{return academicYearOfLeaving.Value;}}
		public string DisplayName{get{return displayName.Value;}}
		/// <summary>
		/// These flag properties return "Yes" when the flag is true and an empty string otherwise.
		/// </summary>
		public string ProtectedStatus{get{if(protectedStatus.Value){return "Yes";}return "";}}
		public string EverInCare{get{if(everInCare.Value){return "Yes";}return "";}}
		public string EverSEN{get{if(everSEN.Value){return "Yes";}return "";}}
		public string OutstandingFees{get{if(outstandingFees.Value){return "Yes";}return "";}}
		public string EverDinnerMoney{get{if(everDinnerMoney.Value){return "Yes";}return "";}}

		private BoolAttribute protectedStatus = new BoolAttribute();
		
		private BoolAttribute everInCare = new BoolAttribute();
		private BoolAttribute everSEN = new BoolAttribute();
		private StringAttribute academicYearOfLeaving = new StringAttribute(1, 20);
		private StringAttribute displayName = new StringAttribute(1, 125);
		private DateAttribute dateOfBirth = new DateAttribute();
		private IntegerAttribute age = new IntegerAttribute();
		private BoolAttribute outstandingFees = new BoolAttribute();
		private BoolAttribute everDinnerMoney = new BoolAttribute();
	}
}
