/*
 * Extends the person summary with a date of birth and an admission number. Each is held in a typed
 * attribute and exposed both as the attribute and as its plain value. The row constructor lets the
 * base class bind its own columns first, then binds the DOB and latest_adno columns into these two
 * attributes.
 */
namespace SYMETRO.Entities
{
	using System;
	using System.Data;

	public class DeletePersonSummary : PersonSummary
	{
		public System.DateTime DateOfBirth
		{
			get { return m_dateOfBirth.Value; }
			set { m_dateOfBirth.Value = value; }
		}
		public StringAttribute AdmissionNumberAttribute
		{
			get { return m_admissionNumber; }
		}
		public string AdmissionNumber
		{
			get { return m_admissionNumber.Value; }
			set { m_admissionNumber.Value = value; }
		}

		public DateAttribute DateOfBirthAttribute
		{
			get { return m_dateOfBirth; }
		}

		/// <summary>
		/// DateTime.Today is read when the instance is created, so the upper bound is the creation
		/// date.
		/// </summary>
		protected DateAttribute m_dateOfBirth = new DateAttribute(Cache.DBMinDate, System.DateTime.Today,
			InformationDomainEnum.NotSpecified);
		protected StringAttribute m_admissionNumber = new StringAttribute(0, 6, 
			InformationDomainEnum.Administration+1);


		public DeletePersonSummary()
		{}


		public DeletePersonSummary(DataRow datarow) : base(datarow)
		{
			populate(datarow);
		}

		private void populate(System.Data.DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "DOB", m_dateOfBirth);
			SqlBinding.BindAttribute(dataRow, "latest_adno", m_admissionNumber);
		}
	}
}
