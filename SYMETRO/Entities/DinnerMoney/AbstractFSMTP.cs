/*
 * Person summary that also carries an fsm transitional protection flag and its effective date;
 * both are read-only and filled from a data row. The row constructor always runs the private
 * constructor first, which sets the given information domain on every person attribute and locks
 * the two extra ones, and only then calls Populate. doPopulate binds the base fields first and
 * then the two extra columns. For saving, only person_id is written.
 */
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities.DinnerMoney 
{
	public abstract class AbstractFSMTP : PersonSummary, IValidateable
	{
		#region Constructors

		private AbstractFSMTP(InformationDomainEnum domain)
		{
			setInformationDomain(domain);

			fsmTransitionalProtection.ReadOnly = true;
			fsmTPEffectiveDate.ReadOnly = true;
		}

		protected AbstractFSMTP(DataRow dataRow, InformationDomainEnum domain) : this(domain)
		{
			this.Populate(dataRow);
		}

		#endregion Constructors

		#region Properties

		protected readonly BoolAttribute fsmTransitionalProtection = new BoolAttribute (InformationDomainEnum.Integration);
		protected readonly DateAttribute fsmTPEffectiveDate = new DateAttribute (InformationDomainEnum.Integration);

		public BoolAttribute FsmTransitionalProtectionAttribute
		{
			get 
			{
				return fsmTransitionalProtection;
			}
		}

		public DateAttribute FSMTPEffectiveDateAttribute
		{
			get
			{
				return fsmTPEffectiveDate;
			}
		}

		#endregion Properties

		#region Methods

		protected override void doPopulate(DataRow dataRow)
		{
			base.doPopulate (dataRow);
			SqlBinding.BindAttribute (dataRow, "fsm_transitional_protection", fsmTransitionalProtection);
			SqlBinding.BindAttribute (dataRow, "fsm_tp_effective_date", fsmTPEffectiveDate);
		}

		private void setInformationDomain(InformationDomainEnum domain)
		{
			personID.InformationDomain = domain;
			surname.InformationDomain = domain;
			forename.InformationDomain = domain;
			middleName.InformationDomain = domain;
			chosenName.InformationDomain = domain;
			legalSurname.InformationDomain = domain;
			title.InformationDomain = domain;
			gender.InformationDomain = domain;
			role.InformationDomain = domain;
		}

		/// <summary>
		/// The parameterless override does nothing; domains are set only through the overload that
		/// the private constructor calls.
		/// </summary>
		protected override void setInformationDomain () { }

		#endregion Methods

		#region IValidateable Members

		public ValidationErrors ValidationErrors = new ValidationErrors();

		public override bool Valid()
		{
			// The list is cleared first so that errors from an earlier call do not remain, and the
			// result is true only when this pass adds none.
			ValidationErrors.Clear();
			AbstractAttribute.Valid(this, ValidationErrors);
			return ValidationErrors.Count==0;
		}

		public void GenerateXMLForSaving(DatabaseXMLParameter xmlParameter)
		{
			xmlParameter.AppendData (personID);
		}

		/// <summary>
		/// The single column name matches the single value that GenerateXMLForSaving appends.
		/// </summary>
		public static string[] GetSaveXMLColumnNames()
		{
			return new string[] {"person_id"};
		}

		#endregion IValidateable Members
	}
}
