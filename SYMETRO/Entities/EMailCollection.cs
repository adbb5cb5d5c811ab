/*
 * Keeps a person's emails in a list attribute and manages them as a group: loading from rows,
 * deleting, tracking a combined state, validating cross-item rules and building the save XML.
 * Every Load overload clears the list first and then adds one EMail per row. The save string is
 * built by each email appending its own row to a shared parameter, with column names taken from
 * EMail.
 */
namespace SYMETRO.Entities
{
	using System;
	using System.Data;
	using System.Collections;
	using System.Xml;

	public class EMailCollection : ListAttribute
	{
		private const string EMAIL_IS_PRIMARY = "T";

		protected override IList createEmptyList() { return new ArrayList(); } 

		public EMailCollection(InformationDomainEnum domain) : base(domain)
		{
		}

		public EMailCollection(InformationDomainEnum domain, DataTable table) : base(domain)
		{
			this.Load(table, domain);
		}

		/// <summary>
		/// Adds an EMail item to this collection.
		/// </summary>
		/// <param name="item">The item to add.</param>
		public int Add(EMail item) { return Value.Add(item); }

		/// <summary>
		/// Removes an item from the collection.
		/// </summary>
		/// <param name="item">The item to remove.</param>
		public void Remove(EMail item) { Value.Remove(item); }

		public int IndexOf(EMail item) { return Value.IndexOf(item); }

		/// <summary>
		/// Linear search by ID. It returns -1 when no email has that ID, which GenerateUniqueID
		/// relies on.
		/// </summary>
		public int IndexOf(int emailID)
		{
			foreach (EMail email in this.Value)
			{
				if (emailID == email.ID)
				{
					return Value.IndexOf(email);
				}
			}
			return -1;
		}

		public EMail Item(int itemIndex)
		{
			return Value[itemIndex] as EMail;
		}

		public void Load(DataTable table, InformationDomainEnum domain)
		{
			Value.Clear();
			foreach (DataRow row in table.Rows)
			{
				EMail email = new EMail();
				// Populate clears change flags after binding, so each loaded email starts
				// Unchanged.
				email.setInformationDomain(domain);
				email.Populate(row);
				this.Add(email);
			}
		}

		public void Load(DataTable table, InformationDomainEnum domain, bool validateDomain)
		{
			Value.Clear();
			foreach (DataRow row in table.Rows)
			{
				EMail email = new EMail();
				email.setInformationDomain(domain);
				email.Populate(row);
				email.ValidateDomain = validateDomain;
				this.Add(email);
			}
		}

		public void Load(DataRow[] rows, InformationDomainEnum domain)
		{
			Value.Clear();
			foreach(DataRow row in rows)
			{
				EMail email = new EMail();
				email.setInformationDomain(domain);
				email.Populate(row);
				this.Add(email);
			}
		}

		public void Load(DataTable table)
		{
			Value.Clear();
			foreach (DataRow row in table.Rows)
			{
				Add(new EMail(row));
			}
		}

		/// <summary>
		/// A New email is removed from the list, so no save row is produced for it. Any other email
		/// stays in the list and is marked Deleted, which gives it a D row.
		/// </summary>
		public void Delete(EMail email)
		{
			if(EMailState.New == email.State)
			{
				this.Remove(email);
			}
			else
			{
				email.Delete();
			}
		}

		/// <summary>
		/// Reports Updated if any email is not Unchanged, including New or Deleted ones; an empty
		/// list is Unchanged.
		/// </summary>
		public EMailState State
		{
			get
			{
				foreach(EMail email in this.Value)
				{
					if(EMailState.Unchanged != email.State)
					{
						return EMailState.Updated;
					}
				}
				return EMailState.Unchanged;
			}
		}

		/// <summary>
		/// Counts down from -1 and returns the first value no email uses as its ID: with IDs -1 and
		/// -2 present, the result is -3. It throws only if every value from -1 down to int.MinValue
		/// + 1 is taken.
		/// </summary>
		public int GenerateUniqueID()
		{
			for(int newID = -1; newID > int.MinValue; newID--)
			{
				if(-1 == this.IndexOf(newID))
				{
					return newID;
				}
			}
			throw new System.Exception("Unique email ID cannot be generated");
		}

		#region IXMLTransform Members

		public System.Xml.XmlElement ToXml(System.Xml.XmlDocument document)
		{
			System.Xml.XmlElement ret = document.CreateElement("emails");
			foreach(EMail email in this.Value)
			{
				ret.AppendChild(email.ToXml(document));
			}
			return ret;
		}

		#endregion

		public string GetEmailsSaveXML()
		{
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			foreach (EMail email in Value)
			{
				email.BuildEmailSaveXML(xmlParameter);
			}
			return xmlParameter.XMLContent(EMail.GetSaveXMLColumnNames());
		}

		/// <summary>
		/// Stops at the first email that yields errors, posts that error's message as a status
		/// error and returns false. True means every email passed.
		/// </summary>
		public override bool Valid()
		{
			bool bolresult = true;
			ValidationErrors errors = new ValidationErrors();

			//Get email errors
			foreach (EMail email in (ICollection)this.Value)
			{
				errors.Add(email.Validate());

				bolresult = (errors.Count == 0);
				if (!bolresult)
				{
					Cache.StatusMessage(errors.Item(0).Message, UserMessageEventEnum.MessageError);
					break;
				}
			}
			return bolresult;
		}

		
		/// <summary>
		/// If any email has its own errors, those are returned alone, without the cross checks.
		/// Only when all pass are pairs of non-deleted emails compared, for two main emails with
		/// the same location code, two primary emails, or two emails both flagged for fees
		/// documents. Each conflict error points at the earlier email of the pair. The first pair
		/// with any conflict ends the scan, though all three checks run for that pair.
		/// </summary>
		public ValidationErrors Validate()
		{
			bool bolresult = true;
			ValidationErrors errors = new ValidationErrors();
			//Get email errors
			foreach (EMail email in (ICollection)this.Value)
			{
				errors.Add(email.Validate());
			}

			if (errors.Count > 0)
			{
				return errors;
			}
			else
			{
				for (int i = 0; bolresult && i < this.Value.Count; i++)
				{
					EMail checkEMail = this.Value[i] as EMail;
					if (checkEMail != null && checkEMail.State != EMailState.Deleted)
					{
						for (int j = i + 1; bolresult && j < this.Value.Count; j++)
						{
							EMail email = this.Value[j] as EMail;
							if (email != null && email.State != EMailState.Deleted)
							{
								if ((email.Main != null) && email.Main.Code == "T"
									&& checkEMail.Main != null && checkEMail.Main.Code == email.Main.Code
									&& checkEMail.Location.Code == email.Location.Code)
								{
									errors.Add(new ValidationError(
										String.Format("A {0} email is already set as main",
										email.Location.Description),
										"email.validateTelephone", checkEMail));
									bolresult = false;
								}

								if (email.Primary != null && (email.Primary.Code == EMAIL_IS_PRIMARY
									&& checkEMail.Primary != null && checkEMail.Primary.Code == email.Primary.Code))
								{
									errors.Add(new ValidationError(
										String.Format("An email is already set as primary"),
										"email.validateTelephone", checkEMail));
									bolresult = false;
								}

								if(email.UseForFeesDocuments && email.UseForFeesDocuments == checkEMail.UseForFeesDocuments)
								{
									errors.Add(new ValidationError(
										String.Format("An email is already set as 'use for Fees Documents'"),
										"email.validateTelephone", checkEMail));
									bolresult = false;
								}
							}
						}
					}
				}
				return errors ;
			}
		}

		/// <summary>
		/// Undoes the list attribute's own changes first, then each email's attribute edits.
		/// </summary>
		public override void UndoChanges()
		{
			base.UndoChanges ();

			foreach(EMail email in Value)
			{
				email.UndoChanges();
			}
		}

		public void ClearChangeFlags()
		{
			foreach(EMail email in Value)
			{
				email.ClearChangeFlags();
			}
		}

		/// <summary>
		/// Returns the first email whose Primary code is "T", deleted ones included, or null if
		/// none matches.
		/// </summary>
		public EMail GetPrimaryEMail()
		{
			foreach (EMail email in Value)
			{
				if (email.Primary.Code == "T")
				{
					return email;
				}
			}
			return null;
		}

		/// <summary>
		/// Marks the given email primary and every other non-deleted email in the list non-primary;
		/// deleted emails keep their flags.
		/// </summary>
		public void SetPrimaryEMail(EMail primaryEMail)
		{
			primaryEMail.SetPrimary();
			foreach (EMail email in Value)
			{
				if (email.State != EMailState.Deleted && email != primaryEMail)
				{
					email.SetNonPrimary();
				}
			}
		}

		public void ClearPrimaryEMail()
		{
			foreach (EMail email in Value)
			{
				if (email.State != EMailState.Deleted)
				{
					email.SetNonPrimary();
				}
			}
		}

		/// <summary>
		/// Rewrites each address through the value setter with "¬" and "£" removed.
		/// </summary>
		public void ReplaceInvalidEmailChar()
		{
			foreach (EMail email in Value)
			{
				email.AddressAttribute.Value = email.ReplaceInvalidChar(email.Address);
			}
		}
	}
}
