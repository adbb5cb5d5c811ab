/*
 * Holds four text attributes for a unit: telephone, main contact, e-mail and web address. They are
 * bound from a DataRow or copied from another instance. Every constructor chains to the
 * parameterless one, which builds the attributes collection and hooks the e-mail validator. Change
 * checks, undo, validation and flag clearing all run over that collection.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;

namespace SYMETRO.Entities
{
	public class SupportUnitCommunication
	{
		#region Private attributes
		/// <summary>
		/// All four attributes have a minimum length of 0, so an empty value is allowed.
		/// </summary>
		private StringAttribute telephoneNumber = new StringAttribute(0, 20);
		private StringAttribute mainContact = new StringAttribute(0, 100);
		private StringAttribute emailAddress = new StringAttribute(0, 100);
		private StringAttribute webAddress = new StringAttribute(0, 200);
		#endregion

		#region Protected attributes
		protected AttributesCollection attributes;
		#endregion

		public SupportUnitCommunication()
		{
			// Has to come before anything that walks Attributes, such as Load calling
			// ClearChangeFlag.
			this.attributes = new AttributesCollection(this);

			// Registers EmailAddressValid so that attribute validation also applies the e-mail
			// format check.
			this.EmailAddressAttribute.ValidationDelegate += new Valid(this.EmailAddressValid);
		}

		public SupportUnitCommunication(DataRow row):this()
		{
			this.Load(row);
		}

		/// <summary>
		/// Binds the four columns and then clears the change flags, so the loaded values become the
		/// baseline for Changed and UndoChanges.
		/// </summary>
		public void Load(DataRow row)
		{
			SqlBinding.BindAttribute(row, "telephone_number", telephoneNumber);
			SqlBinding.BindAttribute(row, "main_contact", mainContact);
			SqlBinding.BindAttribute(row, "email_address", emailAddress);
			SqlBinding.BindAttribute(row, "web_address", webAddress);
			ClearChangeFlag();
		}

		/// <summary>
		/// Unlike Load, this doesn't call ClearChangeFlag after copying the values.
		/// </summary>
		public SupportUnitCommunication(SupportUnitCommunication communicationInfoSet):this()
		{
			this.Assign(communicationInfoSet);
		}

		public virtual void ClearChangeFlag()
		{
			foreach(AbstractAttribute abstractAttribute in this.Attributes)
			{
				abstractAttribute.ClearChangeFlag();
			}
		}

		#region Exposed attributes
		public StringAttribute TelephoneNumberAttribute{ get { return telephoneNumber; }}
		public StringAttribute MainContactAttribute{ get { return mainContact; }}
		public StringAttribute EmailAddressAttribute{ get { return emailAddress; }}
		public StringAttribute WebAddressAttribute{ get { return webAddress; }}
		#endregion

		#region Exposed properties
		public string TelephoneNumber{ get { return telephoneNumber.Value; } set { telephoneNumber.Value = value; }}
		public string MainContact{ get { return mainContact.Value; } set { mainContact.Value = value; }}
		public string EmailAddress{ get { return emailAddress.Value; } set { emailAddress.Value = value; }}
		public string WebAddress{ get { return webAddress.Value; } set { webAddress.Value = value; }}
		#endregion

		#region Assign other entity
		/// <summary>
		/// Copies only the four values, through the property setters. Change flags and validation
		/// settings aren't copied.
		/// </summary>
		public void Assign(SupportUnitCommunication communicationInfoSet)
		{
			TelephoneNumber = communicationInfoSet.TelephoneNumber;
			MainContact = communicationInfoSet.MainContact;
			EmailAddress = communicationInfoSet.EmailAddress;
			WebAddress = communicationInfoSet.WebAddress;
		}
		#endregion

		#region Attribute abstraction
		public AttributesCollection Attributes { get { return attributes; } }
		#endregion

		#region Local Valid
		private bool EmailAddressValid( )
		{
			if ( EmailAddress.Trim() == "")
				return (this.EmailAddressAttribute.MinLength == 0);

			if ( Regex.IsMatch( EmailAddress, @"^.+@.+\..+$" ) )
				return true;

			// On failure, a message is left on the attribute for the validation report.
			this.EmailAddressAttribute.ValidationFailureDescription = "Invalid E-Mail address format";
			return false;
		}
		#endregion

		#region Overrides
		public bool Changed()
		{
			bool changed = false;
			foreach(AbstractAttribute attrib in this.Attributes)
			{
				// Once changed is true, the || skips calling Changed on the remaining attributes.
				changed = (changed || attrib.Changed());
			}
			return changed;
		}

		public void UndoChanges()
		{
			foreach(AbstractAttribute attrib in this.Attributes)
			{
				attrib.UndoChanges();
			}
		}

		/// <summary>
		/// Builds a new error list on each call and fills it from every attribute, including the
		/// e-mail delegate.
		/// </summary>
		public ValidationErrors Validate()
		{
			ValidationErrors errors = new ValidationErrors();
			AbstractAttribute.Valid(this, errors);
			return errors;
		}
		#endregion
	}
}
