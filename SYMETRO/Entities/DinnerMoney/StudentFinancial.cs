/*
 * A student financial record that extends the base financial entity with year group, registration
 * group, house, admission number and a free school meal declined flag. The constructor sets the
 * base domain to Student and makes the first four attributes read-only, and the DataSet
 * constructor then fills the record through the inherited Populate.
 */
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
	public class StudentFinancial : AbstractFinancial
	{
		#region Fields
		/// <summary>
		/// Group and house fields use the StudentRWAdmin domain and the admission number uses
		/// StudentPersonal, matching the student domains in StudentEmployeeSummary; the flag uses
		/// DinnerMoneyAndroid.
		/// </summary>
		protected readonly StringAttribute yearGroup = new StringAttribute(0, 12, InformationDomainEnum.StudentRWAdmin);
		protected readonly StringAttribute registrationGroup = new StringAttribute(0, 12, InformationDomainEnum.StudentRWAdmin);
		protected readonly StringAttribute house = new StringAttribute(0, 10, InformationDomainEnum.StudentRWAdmin);
		protected readonly StringAttribute admissionNumber = new StringAttribute(0, 6, InformationDomainEnum.StudentPersonal);
		protected readonly BoolAttribute freeSchoolMealDeclined = new BoolAttribute(InformationDomainEnum.DinnerMoneyAndroid);
		#endregion

		#region Constructors
		public StudentFinancial()
			: base(InformationDomainEnum.Student)
		{
			// The free school meal declined flag is not made read-only.
			yearGroup.ReadOnly = true;
			registrationGroup.ReadOnly = true;
			house.ReadOnly = true;
			admissionNumber.ReadOnly = true;
		}

		public StudentFinancial(DataSet dataSet)
			: this()
		{
			Populate(dataSet);
		}
		#endregion

		#region Properties
		public StringAttribute YearGroupAttribute
		{
			get
			{
				return yearGroup;
			}
		}

		public StringAttribute RegistrationGroupAttribute
		{
			get
			{
				return registrationGroup;
			}
		}

		public StringAttribute HouseAttribute
		{
			get
			{
				return house;
			}
		}

		public StringAttribute AdmissionNumberAttribute
		{
			get
			{
				return admissionNumber;
			}
		}

		public BoolAttribute FreeSchoolMealDeclinedAttribute
		{
			get
			{
				return freeSchoolMealDeclined;
			}
		}

		public string YearGroup
		{
			get
			{
				return yearGroup.Value;
			}
		}

		public string RegistrationGroup
		{
			get
			{
				return registrationGroup.Value;
			}
		}

		public string House
		{
			get
			{
				return house.Value;
			}
		}

		public string AdmissionNumber
		{
			get
			{
				return admissionNumber.Value;
			}
		}

		public bool FreeSchoolMealDeclined
		{
			get
			{
				return freeSchoolMealDeclined.Value;
			}
		}
		#endregion

		#region Inherited
		protected override void
		doPopulate(DataRow dataRow)
		{
			// Base fields bind first, and then the five columns specific to this class are read
			// from the same row.
			base.doPopulate(dataRow);

			SqlBinding.BindAttribute(dataRow, "year_group", yearGroup);
			SqlBinding.BindAttribute(dataRow, "registration_group", registrationGroup);
			SqlBinding.BindAttribute(dataRow, "house", house);
			SqlBinding.BindAttribute(dataRow, "admission_number", admissionNumber);
			SqlBinding.BindAttribute(dataRow, "free_school_meal_declined", freeSchoolMealDeclined);
		}
		#endregion
	}
}
