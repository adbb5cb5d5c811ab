/*
 * Holds mail settings: sender, server and credentials, a BCC address, three subject and signature
 * pairs, a port, and STARTTLS and authentication flags. Populate copies them from a DataRow by
 * column name, and BuildSaveXML writes them in the order of GetSaveXMLColumnNames. Changed decides
 * from which text fields hold values whether the sender and server are required.
 * Valid(ValidationErrors) checks the address format only when the sender is required, so Changed
 * must run first for that check to apply.
 */
using System.Data;
using System.Text.RegularExpressions;
using SYMETRO.Entities;

namespace SYMETRO.Entities
{
	public class FeesParameterEmailSetting : IEntity, IValidateable
	{
		private StringAttribute emailFrom = new StringAttribute(0, 100, InformationDomainEnum.AllInformation);
		private StringAttribute emailBodySignature = new StringAttribute(0, 800, InformationDomainEnum.AllInformation);
		private StringAttribute emailServer = new StringAttribute(0, 100, InformationDomainEnum.AllInformation);
		private StringAttribute emailSubject = new StringAttribute(0, 100, InformationDomainEnum.AllInformation);
		private StringAttribute emailServerUserName = new StringAttribute(0, 100, InformationDomainEnum.AllInformation);
		private StringAttribute emailServerPassword = new StringAttribute(0, 100, InformationDomainEnum.AllInformation);
		private StringAttribute emailBcc = new StringAttribute(0, 100, InformationDomainEnum.AllInformation);
		private StringAttribute emailStatementsBodySignature = new StringAttribute(0, 800, InformationDomainEnum.AllInformation);
		private StringAttribute emailReceiptsBodySignature = new StringAttribute(0, 800, InformationDomainEnum.AllInformation);
		private StringAttribute emailStatementSubject = new StringAttribute(0, 100, InformationDomainEnum.AllInformation);
		private StringAttribute emailReceiptSubject = new StringAttribute(0, 100, InformationDomainEnum.AllInformation);
		private IntegerAttribute emailPortNumber = new IntegerAttribute(InformationDomainEnum.AllInformation);
		private BoolAttribute emailUseSTARTTLS = new BoolAttribute(InformationDomainEnum.AllInformation);
		private BoolAttribute emailRequireUserAuthentication = new BoolAttribute(InformationDomainEnum.AllInformation);

		#region Properties
		public string FeesEmailSubject
		{
			get 
			{
				return emailSubject.Value;
			}
			set 
			{
				emailSubject.Value = value;
			}
		}

		public string FeesStatementEmailSubject
		{
			get 
			{
				return emailStatementSubject.Value;
			}
			set 
			{
				emailStatementSubject.Value = value;
			}
		}

		public string FeesReceiptEmailSubject
		{
			get 
			{
				return emailReceiptSubject.Value;
			}
			set 
			{
				emailReceiptSubject.Value = value;
			}
		}

		public string FeesEmailServer
		{
			get 
			{
				return emailServer.Value;
			}
			set 
			{
				emailServer.Value = value;
			}
		}

		public string FeesEmailBodySignature
		{
			get 
			{
				return emailBodySignature.Value;
			}
			set 
			{
				emailBodySignature.Value = value;
			}
		}

		public string FeesStatementEmailBodySignature
		{
			get 
			{
				return emailStatementsBodySignature.Value;
			}
			set 
			{
				emailStatementsBodySignature.Value = value;
			}
		}

		public string FeesReceiptEmailBodySignature
		{
			get 
			{
				return emailReceiptsBodySignature.Value;
			}
			set 
			{
				emailReceiptsBodySignature.Value = value;
			}
		}

		public string FeesEmailAddress
		{
			get 
			{
				return emailFrom.Value;
			}
			set 
			{
				emailFrom.Value = value;
			}
		}

		public string FeesEmailServerUserName
		{
			get 
			{
				return emailServerUserName.Value;
			}
			set 
			{
				emailServerUserName.Value = value;
			}
		}

		public string FeesEmailServerPassword
		{
			get 
			{
				return emailServerPassword.Value;
			}
			set 
			{
				emailServerPassword.Value = value;
			}
		}

		public string FeesEmailBcc
		{
			get 
			{
				return emailBcc.Value;
			}
			set 
			{
				emailBcc.Value = value;
			}
		}
		/// <summary>
		/// The port, STARTTLS and authentication values have private properties only, so outside
		/// code reaches them through their Attribute accessors.
		/// </summary>
		private int FeesEmailPortNumber
		{
			get 
			{
				return emailPortNumber.Value;
			}
			set 
			{
				emailPortNumber.Value = value;
			}
		}

		private bool FeesEmailUseSTARTTLS
		{
			get 
			{
				return emailUseSTARTTLS.Value;
			}
			set 
			{
				emailUseSTARTTLS.Value = value;
			}
		}

		private bool FeesEmailRequireUserAuthentication
		{
			get 
			{
				return emailRequireUserAuthentication.Value;
			}
			set 
			{
				emailRequireUserAuthentication.Value = value;
			}
		}

		public StringAttribute FeesEmailSubjectAttribute
		{
			get { return emailSubject; }
		}

		public StringAttribute FeesStatementEmailSubjectAttribute
		{
			get { return emailStatementSubject; }
		}

		public StringAttribute FeesReceiptEmailSubjectAttribute
		{
			get { return emailReceiptSubject; }
		}

		public StringAttribute FeesEmailServerAttribute
		{
			get { return emailServer; }
		}

		public StringAttribute FeesEmailBodySignatureAttribute
		{
			get { return emailBodySignature; }
		}

		public StringAttribute FeesStatementEmailBodySignatureAttribute
		{
			get { return emailStatementsBodySignature; }
		}

		public StringAttribute FeesReceiptEmailBodySignatureAttribute
		{
			get { return emailReceiptsBodySignature; }
		}

		public StringAttribute FeesEmailFromAttribute
		{
			get { return emailFrom; }
		}

		public StringAttribute FeesEmailServerUserNameAttribute
		{
			get { return emailServerUserName; }
		}

		public StringAttribute FeesEmailServerPasswordAttribute
		{
			get { return emailServerPassword; }
		}

		public StringAttribute FeesEmailBccAttribute
		{
			get { return emailBcc; }
		}
		public IntegerAttribute FeesEmailPortNumberAttribute
		{
			get { return emailPortNumber; }
		}

		public BoolAttribute FeesEmailUseSTARTTLSAttribute
		{
			get { return emailUseSTARTTLS; }
		}

		public BoolAttribute FeesEmailRequireAuthenticationAttribute
		{
			get { return emailRequireUserAuthentication; }
		}
		#endregion

		#region Constructor
		/// <summary>
		/// The constructor sets no flags; the sender and server requirements are set only by
		/// Changed.
		/// </summary>
		public FeesParameterEmailSetting(){}

		/// <summary>
		/// Binds all 14 columns by name. It does not clear the change flags; ClearChangeFlags does
		/// that as a separate call.
		/// </summary>
		public void Populate(DataRow dataRowEmailSetting)
		{
			SqlBinding.BindAttribute(dataRowEmailSetting, "email_from", FeesEmailFromAttribute);
			SqlBinding.BindAttribute(dataRowEmailSetting, "email_server", FeesEmailServerAttribute);
			SqlBinding.BindAttribute(dataRowEmailSetting, "email_body_signature", FeesEmailBodySignatureAttribute);
			SqlBinding.BindAttribute(dataRowEmailSetting, "email_subject", FeesEmailSubjectAttribute);
			SqlBinding.BindAttribute(dataRowEmailSetting, "email_server_user_name", FeesEmailServerUserNameAttribute);
			SqlBinding.BindAttribute(dataRowEmailSetting, "email_server_user_password", FeesEmailServerPasswordAttribute);
			SqlBinding.BindAttribute(dataRowEmailSetting, "email_bcc", FeesEmailBccAttribute);
			SqlBinding.BindAttribute(dataRowEmailSetting, "email_receipts_subject", FeesReceiptEmailSubjectAttribute);
			SqlBinding.BindAttribute(dataRowEmailSetting, "email_receipts_body_signature", FeesReceiptEmailBodySignatureAttribute);
			SqlBinding.BindAttribute(dataRowEmailSetting, "email_statements_subject", FeesStatementEmailSubjectAttribute);
			SqlBinding.BindAttribute(dataRowEmailSetting, "email_statements_body_signature", FeesStatementEmailBodySignatureAttribute);
			SqlBinding.BindAttribute(dataRowEmailSetting, "email_port_number", FeesEmailPortNumberAttribute);
			SqlBinding.BindAttribute(dataRowEmailSetting, "email_use_STARTTLS", FeesEmailUseSTARTTLSAttribute);
			SqlBinding.BindAttribute(dataRowEmailSetting, "email_require_authentication", FeesEmailRequireAuthenticationAttribute);
		}

		#region Read and Save from XML Methods
		/// <summary>
		/// Writes XDocument block for Save command
		/// </summary>
		public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
		{
			// These 14 values are in the same order as the names in GetSaveXMLColumnNames, so add
			// any new column to both lists in the same place. The two flags are sent as 1 or 0.
			xmlParameter.AppendData(
				FeesEmailFromAttribute, FeesEmailServerAttribute, FeesEmailBodySignatureAttribute
				, FeesEmailSubjectAttribute, FeesEmailServerUserNameAttribute, FeesEmailServerPasswordAttribute
				, FeesEmailBccAttribute, FeesStatementEmailSubjectAttribute, FeesStatementEmailBodySignatureAttribute
				, FeesReceiptEmailSubjectAttribute, FeesReceiptEmailBodySignatureAttribute, FeesEmailPortNumberAttribute
				, (FeesEmailUseSTARTTLSAttribute.Value ? 1 : 0), (FeesEmailRequireAuthenticationAttribute.Value ? 1 : 0)
				);
		}

		/// <summary>
		/// returns List of the column names for the Save parameters
		/// </summary>
		public static string[] GetSaveXMLColumnNames()
		{
			return new string[]{"email_from", "email_server", "email_body_signature", "email_subject", "email_server_user_name",
								   "email_server_user_password","email_bcc","email_statements_subject", "email_statements_body_signature", "email_receipts_subject",
								   "email_receipts_body_signature", "email_port_number", "email_use_STARTTLS", "email_require_authentication"};
		}
		#endregion

		#region IEntity Members

		/// <summary>
		/// The interface's Populate has an empty body, so loading through IEntity leaves the
		/// attributes untouched; the public Populate(DataRow) above does the binding.
		/// </summary>
		void IEntity.Populate(DataRow dataRow, DataColumnCollection dataColumns)
		{
		}
		#endregion

		/// <summary>
		/// This method undoes the changes to the attribute data.
		/// </summary>
		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}

		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>
		/// Runs only the attribute-level checks, without the address format check in the overload
		/// below.
		/// </summary>
		public bool Valid()
		{
			return AbstractAttribute.Valid(this);
		}

		public bool Valid (ValidationErrors Errors)
		{
			// The list is cleared first, so errors the caller gathered earlier are lost, and at
			// most one error is added below.
			Errors.Clear ();
			bool valid = AbstractAttribute.Valid(this);
			// The format check runs only when the attribute checks pass and the sender is
			// required, which Changed sets when any of the eight text fields it inspects holds a
			// value.
			if (valid && emailFrom.Required)
			{
				// this pattern checks the form of an email address
				Regex regex = new Regex("^([\\w-]+\\.)*?[\\w-]+@[\\w-]+\\.([\\w-]+\\.)*?[\\w]+$",RegexOptions.IgnoreCase);
				//Validate email addresses
				 valid = regex.IsMatch(FeesEmailAddress);
				// The pattern needs groups of word characters or hyphens separated by dots, then a
				// single @, then a domain with at least one dot. A host with no dot after the @
				// fails, and so does a value containing spaces, commas or semicolons; case is
				// ignored.
				if (!valid )
				{
					Errors.Add(new ValidationError(FeesEmailAddress + " is not a valid email address", "", this));
					// Returns at the first failure, so a bad BCC is not reported alongside a bad
					// sender.
					return false;
				}
				// The BCC is optional and checked only when it is not empty. It uses the same
				// pattern, so it must hold a single address.
				if(emailBcc.Value != "")
				{
					valid = regex.IsMatch(FeesEmailBcc);
					if (!valid )
					{
						Errors.Add(new ValidationError(FeesEmailBcc + " is not a valid BCC email address", "", this));
						return false;
					}
				}
			}
			// When the format check is skipped, this returns the attribute-level result unchanged.
			return valid;
		}

		/// <summary>
		/// This method returns true if the attribute data needs to be saved to the persistent data set
		/// </summary>
		public bool Changed()
		{			
			// Here valid holds the change state, not a validation result.
			bool valid = AbstractAttribute.Changed (this);
			if(valid)
			{
				// Only these eight text fields decide the requirement; the user name, password,
				// BCC, port and flags do not. For example, entering only a statement subject makes
				// both the sender and the server required, while clearing all eight removes the
				// requirement.
				if(emailFrom.IsNull && emailServer.IsNull && emailSubject.IsNull && emailBodySignature.IsNull && emailReceiptsBodySignature.IsNull
					&& emailReceiptSubject.IsNull && emailStatementsBodySignature.IsNull && emailStatementSubject.IsNull)
				{
					emailFrom.Required = false;
					emailServer.Required  = false;
				}
				else
				{
					emailFrom.Required = true;
					emailServer.Required = true;
				}
			}
			else
			{
				// With no edits, the requirement is dropped, so Valid skips the address format
				// check.
				emailFrom.Required = false;
				emailServer.Required  = false;
			}
			return valid;
		}
		#endregion
	}
}
