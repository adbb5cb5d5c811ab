/*
 * Holds one contact record of telephone, fax, email and web address, each as a string attribute in
 * an attributes collection that drives change tracking, undo and validation. The parameterless
 * constructor builds that collection and hooks the email format check, which is why the row and
 * copy constructors chain to it before doing their own work. Loading from a data row binds the
 * four columns and then clears change flags, so freshly loaded values do not count as edits.
 */
namespace SYMETRO.Entities
{
	using System.Data;

	public class ECommunication 
	{
		public ECommunication()
		{
			attributes = new AttributesCollection(this);
			StringAttribute emailAddress = this.EmailAddressAttribute;
			emailAddress.ValidationDelegate += 
				new Valid(this.EmailAddressValid);
		}

		public ECommunication(DataRow row) : this()
		{
			this.Load (row);
		}

		public void Load(DataRow row)
		{
			SqlBinding.BindAttribute(row, "telephone_number", telephoneNumber);
			SqlBinding.BindAttribute(row, "fax_number", faxNumber);
			SqlBinding.BindAttribute(row, "email_address", emailAddress);
			SqlBinding.BindAttribute(row, "web_address", webAddress);
			ClearChangeFlag();
		}

		public ECommunication(ECommunication communicationInfoSet):this()
		{
			Assign(communicationInfoSet);
		}
       
		public virtual void ClearChangeFlag()
		{
			foreach(AbstractAttribute attrib in Attributes)
			{
				attrib.ClearChangeFlag();
			}
		}

		#region define attributes

		private StringAttribute telephoneNumber = new StringAttribute(0, 20, 
			InformationDomainEnum.NotSpecified);
		private StringAttribute faxNumber = new StringAttribute(0, 20, 
			InformationDomainEnum.NotSpecified);
		private StringAttribute emailAddress = new StringAttribute(0, 100, 
			InformationDomainEnum.NotSpecified);
		private StringAttribute webAddress = new StringAttribute(0, 200, 
			InformationDomainEnum.NotSpecified);

		public StringAttribute TelephoneNumberAttribute 
		{
			get
			{return telephoneNumber;}
		}
		public StringAttribute FaxNumberAttribute 
		{
			get
			{return faxNumber;}
		}
		public StringAttribute EmailAddressAttribute 
		{
			get
			{return emailAddress;}
		}
		public StringAttribute WebAddressAttribute 
		{
			get
			{return webAddress;}
		}

		#endregion define attributes

		#region attribute value access
		
		public string TelephoneNumber
		{
			get { return telephoneNumber.Value; }
			set { telephoneNumber.Value = value; }
		}

		public string FaxNumber
		{
			get { return faxNumber.Value; }
			set { faxNumber.Value = value; }
		}

		public string EmailAddress
		{
			get { return emailAddress.Value; }
			set { emailAddress.Value = value; }
		}

		public string WebAddress
		{
			get { return webAddress.Value; }
			set { webAddress.Value = value; }
		}

		#endregion attribute value access

		/// <summary>
		/// Copies through the value setters, so the values go into this instance's existing
		/// attribute objects rather than replacing them.
		/// </summary>
		public void Assign(ECommunication communicationInfoSet)
		{
			this.TelephoneNumber = communicationInfoSet.TelephoneNumber;
			this.FaxNumber = communicationInfoSet.FaxNumber;
			this.EmailAddress = communicationInfoSet.EmailAddress;
			this.WebAddress = communicationInfoSet.WebAddress;
		}

		#region implement IAttributesContainer
		
		protected AttributesCollection attributes;
		public AttributesCollection Attributes
		{
			get { return attributes; }}
		
		#endregion implement IAttributesContainer
		
		#region attribute validations

		private bool EmailAddressValid()
		{
			if ("" == EmailAddress.Trim())
			{
				return EmailAddressAttribute.MinLength == 0;
			}
			else if (System.Text.RegularExpressions.Regex.IsMatch(EmailAddress, 
				"^.+@.+\\..+$"))
			{
				return true;
			}
			else
			{
				EmailAddressAttribute.ValidationFailureDescription = 
					"Invalid E-Mail address format";
				return false;
			}
		}

		#endregion attribute validations

		#region AbstractEntity Interface

		public bool Changed()
		{
			bool changed = false;
			foreach (AbstractAttribute attribute in this.Attributes)
			{
				// The short-circuit OR stops calling Changed on later attributes once one has
				// reported a change.
				changed = changed || attribute.Changed();
			}
			return changed;
		}

		public void UndoChanges()
		{
			foreach (AbstractAttribute attribute in this.Attributes)
			{
				attribute.UndoChanges();
			}
		}

		public ValidationErrors Validate()
		{
			ValidationErrors errors = new ValidationErrors();
			// The shared helper fills the fresh list from this container's attributes.
			AbstractAttribute.Valid(this, errors);
			return errors;
		}
		#endregion 
	}
}
