using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>Simple base class - base for StudentBalance, EmployeeBalance and ContactBalance.</summary>
	public abstract class AbstractBalance : PersonSummary, IValidateable, IAttributeItemEntity
	{
		/// <summary>Name used on screens and reports. This class represents multiple screen labels but this is an
		/// abstraction to ensure consistency in error messages.</summary>
		public static readonly string ENTITY_NAME_CURRENT_BALANCE = Text.ReplaceTexts("Current Balance");

		protected readonly DoubleAttribute openingBalance = new DoubleAttribute(-999999.99, 999999.99, 2, InformationDomainEnum.Household);

		/// <summary>Validation errors after last call to Valid method.</summary>
		public ValidationErrors ValidationErrors = new ValidationErrors();

		/// <summary>Initializes new instance of AbstractBalance.</summary>
		/// <param name="domain">InformationDomain of instance.</param>
		private AbstractBalance(InformationDomainEnum domain)
		{
			// The person fields get the domain passed in, while openingBalance keeps Household
			// from its initialiser.
			setInformationDomain(domain);
			openingBalance.Required = true;
			// The |= only adds the read-only flag: when editing is off in setup the field becomes
			// read-only, and when editing is on an existing read-only flag is kept.
			openingBalance.ReadOnly |= !Cache.Setup.EditOpeningBalances;
			// The handler is attached before Populate runs, so the value loaded from the database
			// is also rounded by it.
			openingBalance.AttributeValueChanged += new AttributeValueChangedHandler(openingBalance_AttributeValueChanged);
		}

		/// <summary>Initializes new instance from the passed data row.</summary>
		/// <exception cref="ArgumentNullException"><paramref name="dataRow"/> is <c>null</c>.</exception>
		/// <param name="dataRow">DataRow to initialize instance with.</param>
		/// <param name="domain">InformationDomain of instance.</param>
		protected AbstractBalance(DataRow dataRow, InformationDomainEnum domain)
			: this(domain)
		{
			base.Populate(dataRow);
		}

		/// <summary>OpeningBalance - Gets the OpeningBalanceAttribute attribute.</summary>
		public DoubleAttribute OpeningBalanceAttribute
		{
			get { return this.openingBalance; }
		}

		/// <summary>Gets the OpeningBalance.</summary>
		public Double OpeningBalance
		{
			get { return this.openingBalance.Value; }
			set { this.openingBalance.Value = value; }
		}

		/// <summary>Populates all instance data from a data row.</summary>
		/// <exception cref="ArgumentOutOfRangeException">If database values do not agree with attribute restrictions.</exception>
		/// <param name="dataRow">DataRow to populate attributes with.</param>
		protected override void doPopulate(DataRow dataRow)
		{
			base.doPopulate(dataRow);

			SqlBinding.BindAttribute(dataRow, "opening_balance", this.openingBalance);
		}

		/// <summary>Assigns InformationDomain all attributes within this class members.</summary>
		/// <param name="domain">InformationDomain to assign to all attributes within this class.</param>
		protected void setInformationDomain(InformationDomainEnum domain)
		{
			this.personID.InformationDomain = domain;
			this.surname.InformationDomain = domain;
			this.forename.InformationDomain = domain;
			this.middleName.InformationDomain = domain;
			this.chosenName.InformationDomain = domain;
			this.legalSurname.InformationDomain = domain;
			this.title.InformationDomain = domain;
			this.gender.InformationDomain = domain;
			this.role.InformationDomain = domain;
		}

		/// <summary>Overriden empty method for set the derived classes information domain.</summary>
		protected override void setInformationDomain()
		{
		}

		/// <summary>Validates the instance.</summary>
		/// <returns>True if the instance complies with any attribute constraints.</returns>
		public override bool Valid()
		{
			this.ValidationErrors.Clear();

			AbstractAttribute.Valid(this, this.ValidationErrors);

			// Everything OK if no validation errors
			return (this.ValidationErrors.Count == 0);
		}

		/// <summary>Implements IAttributeItemEntity for ConvertFromCDFDataGridViewComboBoxCell which populates a DoubleAttribute object.</summary>
		AbstractAttribute IAttributeItemEntity.GetAttribute(string fieldName)
		{
			AbstractAttribute attribute = null;

			if (fieldName == "Attribute0")
			{
				attribute = this.openingBalance;
			}

			return attribute;
		}

		private bool attributeValueChangedCalled = false;
		private void openingBalance_AttributeValueChanged(object sender, AttributeValueChangedEventArgs args)
		{
			// Setting the rounded value raises this event again; the flag stops that second call
			// from recursing.
			if (attributeValueChangedCalled)
			{
				return;
			}

			// do nothing if the value isn't set
			if (this.openingBalance.IsNull)
			{
				return;
			}

			// Rounding should occur in the setting of the value, but it is postponed until after validation.
			attributeValueChangedCalled = true;
			try
			{
				// Rounds half away from zero to the attribute's decimal places, for example 2.345
				// becomes 2.35 and -2.345 becomes -2.35.
				this.openingBalance.Value = Math.Round(this.openingBalance.Value, this.openingBalance.DecimalPlaces, MidpointRounding.AwayFromZero);
			}
			finally
			{
				// Reset in finally so that an exception thrown by the setter does not leave
				// rounding switched off for good.
				attributeValueChangedCalled = false;
			}
		}

		/// <summary>Build and Append an xml element to update the opening balance in the database.</summary>
		/// <param name="xmlParameter">Xml parameter to append element to. If entity has not changed, no xml element is appended.</param>
		public void GenerateXMLForSaving(DatabaseXMLParameter xmlParameter)
		{
			// If nothing has changed, nothing is written, so an untouched balance is never saved
			// again.
			if (!this.Changed())
			{
				return;
			}

			// The order of values must match GetSaveXMLColumnNames.
			xmlParameter.AppendData(
				this.personID,
				this.openingBalance
			);
		}

		/// <summary>Project column names.</summary>
		/// <returns>All column names being persisted by saves.</returns>
		public static string[] GetSaveXMLColumnNames()
		{
			return new string[2] { 
				"person_id",
				"opening_balance"
				
			};
		}

	}
}
