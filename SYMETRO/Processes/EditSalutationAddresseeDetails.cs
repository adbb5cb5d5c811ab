using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	//---------------------------------------------------------------------
	/// <summary>
	///	Process class for editing salutation addressee details
	/// </summary>
	//----------------------------------------------------------------------
	public sealed class EditSalutationAddresseeDetails: ProcessBase
	{
		//---------------------------------------------------------------------
		/// <summary>
		/// Constructor for the class.
		/// </summary>
		//----------------------------------------------------------------------
		public EditSalutationAddresseeDetails()
		{
			// Both caches are filled before any data is loaded, so the summaries built later can
			// resolve groups and lookups without another round trip.
			GroupCache.Populate();
			LookupCache.Populate();
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// The field containing all the summary of students.
		/// </summary>
		//----------------------------------------------------------------------
		StudentExtendedSummarys studsummarys = new StudentExtendedSummarys();
		//---------------------------------------------------------------------
		/// <summary>
		/// The field containing all the summary of contacts.
		/// </summary>
		//----------------------------------------------------------------------
		ContactExtendedSummarys contsummarys = new ContactExtendedSummarys();
		//---------------------------------------------------------------------
		/// <summary>
		/// The field containing all the validation errors.
		/// </summary>
		//----------------------------------------------------------------------
		public ValidationErrors ValidationErrors = new ValidationErrors();
		//---------------------------------------------------------------------
		/// <summary>
		/// Read Only Property.
		/// </summary>
		//----------------------------------------------------------------------
		[Obsolete("Use StudentSummarys instead of this one")]
		public StudentExtendedSummarys Summarys
		{
			// Same field as StudentSummarys; setting either replaces the one list that Save and
			// Generate both use.
			get
			{
				return studsummarys;
			}
			set
			{
				studsummarys = value;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// The Exendedsummarys object for the students.
		/// </summary>
		//----------------------------------------------------------------------
		public StudentExtendedSummarys StudentSummarys
		{
			get
			{
				return studsummarys;
			}
			set
			{
				studsummarys = value;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// The Exendedsummarys object for the contcts.
		/// </summary>
		//----------------------------------------------------------------------
		public ContactExtendedSummarys ContactSummarys
		{
			get
			{
				return contsummarys;
			}
			set
			{
				contsummarys = value;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Method to load student summarys structure
		/// </summary>
		//----------------------------------------------------------------------
		public void LoadStudents(StudentExtendedSummarys sums)
		{
			// A null argument is treated as an empty list, so nothing is appended and the existing
			// summaries are kept.
			if(sums == null)
				sums = new StudentExtendedSummarys();

			// Appends rather than replaces, so calling this twice adds both batches; replace
			// StudentSummarys to start over.
			studsummarys.AppendSummarys(sums);
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Method to load contact summarys structure
		/// </summary>
		//----------------------------------------------------------------------
		public void LoadContacts(ContactExtendedSummarys cont)
		{
			if (cont == null)
				cont = new ContactExtendedSummarys();

			// Appends to the current contacts in the same way; earlier loads are kept.
			contsummarys.AppendSummarys(cont);
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Saves the Salutation and Addressee fields for the passed Students.
		/// </summary>
		/// <param name="overwrite">Based on the option selected in the Generate Dialog</param>
		/// <param name="UpdateSalutation">Based on the option selected in the Generate Dialog</param>
		/// <param name="updateAddressee">Based on the option selected in the Generate Dialog</param>
		/// <param name="effectiveDate">Based on the option selected in the Generate Dialog</param>
		/// <returns></returns>
		//---------------------------------------------------------------------
		[DatabaseCommand("symetro.sta_pix_EditSalutationAddresseeDetails_Save")]
		public bool Save(bool overwrite, bool UpdateSalutation, bool updateAddressee, DateTime effectiveDate)
		{
			bool result = false;
			// Errors from any earlier call are cleared first, so the list only ever holds the
			// outcome of this save.
			ValidationErrors.Clear();

			if (studsummarys != null)
			{
				// The stored procedure name comes from the DatabaseCommand attribute on this
				// method, so renaming or moving the attribute changes the target.
				IDbCommand cmd = createDatabaseCommandFromAttribute();
				cmd.CommandTimeout = 200;
				cmd.CommandType = CommandType.StoredProcedure;

				// Only the student XML is sent; the overwrite, salutation, addressee and date
				// arguments are not passed on to the save procedure.
				addCommandParameter(cmd, "@StudentsXml", studsummarys.GetSaveXMLContent());

				try
				{
					using (DatabaseTransaction transaction = new DatabaseTransaction())
					{
						// The commit happens only when the execute reports success; otherwise the
						// transaction is disposed without a commit and the method returns false.
						if(Cache.CurrentDatabase.ExecuteNoResult(cmd, true))
						{
							result = true;
							transaction.Commit();
						}
					}
				}
				catch(DatabaseException ex)
				{
					// Database failures are reported to the user as a status message, not thrown,
					// so callers must check the return value.
					Cache.StatusMessage(ex.Message,UserMessageEventEnum.Error);
				}
			}

			return result;
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Saves the Salutation and Addressee fields for the passed contacts.
		/// </summary>
		/// <returns></returns>
		//---------------------------------------------------------------------
		[DatabaseCommand("symetro.sta_pix_EditContactSalutationAddresseeDetails_Save")]
		public bool SaveForContacts()
		{
			bool result = false;
			ValidationErrors.Clear();

			if (contsummarys != null)
			{
				IDbCommand cmd = createDatabaseCommandFromAttribute();
				cmd.CommandTimeout = 200;
				cmd.CommandType = CommandType.StoredProcedure;

				// Only the contact XML is passed; the generate options are not repeated when
				// saving.
				addCommandParameter(cmd, "@ContactsXml", contsummarys.GetSaveXMLContent());

				try
				{
					using (DatabaseTransaction transaction = new DatabaseTransaction())
					{
						// As with Save, the commit happens only on a true result; a false result
						// returns false with nothing committed.
						if(Cache.CurrentDatabase.ExecuteNoResult(cmd, true))
						{
							result = true;
							transaction.Commit();
						}
					}
				}
				catch(DatabaseException ex)
				{
					Cache.StatusMessage(ex.Message,UserMessageEventEnum.Error);
				}
			}

			return result;
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Generates the Salutation and Addressee fields for the passed people,
		/// but does not save them.
		/// 
		/// Call Save() to save our changes.
		/// </summary>
		/// <param name="overwrite"></param>
		/// <param name="UpdateSalutation"></param>
		/// <param name="updateAddressee"></param>
		/// <returns></returns>
		//----------------------------------------------------------------------
		[DatabaseCommand("symetro.sta_pix_EditSalutationAddresseeDetails_Generate")]
		public bool Generate(bool overwrite, bool UpdateSalutation, bool updateAddressee, DateTime effectiveDate)
		{
			bool result = false;
			ValidationErrors.Clear();

			if (studsummarys != null)
			{
				IDbCommand cmd = createDatabaseCommandFromAttribute();
				// Generation is given a longer timeout than saving (300 against 200 seconds).
				cmd.CommandTimeout = 300;
				cmd.CommandType = CommandType.StoredProcedure;
				// Generation uses its own XML content, separate from the save content, and the
				// results are only held in memory until Save is called.
				addCommandParameter(cmd, "@StudentsXml", studsummarys.GetGenerateXMLContent());

				if(overwrite)
				{
					// Flags go to the procedure as the strings "T" or "F", not as bit values.
					addCommandParameter(cmd, "@OverWrite", "T");
				}
				else
				{
					addCommandParameter(cmd, "@OverWrite", "F");
				}

				if(UpdateSalutation)
				{
					addCommandParameter(cmd, "@updateSalutation", "T");
				}
				else
				{
					addCommandParameter(cmd, "@updateSalutation", "F");
				}

				if(updateAddressee)
				{
					addCommandParameter(cmd, "@updateAddressee", "T");
				}
				else
				{
					addCommandParameter(cmd, "@updateAddressee", "F");
				}

				// The effective date is passed only when generating for students; the contact
				// version has no date parameter.
				addCommandParameter(cmd, "@EffectiveDate", effectiveDate);
				
				try
				{
					// A null table leaves the summaries unchanged and returns false; a non-null
					// table, even an empty one, counts as success.
					DataTable table = Cache.CurrentDatabase.RetrieveDataTable(cmd, false);
					if(table != null)
					{
						// Generated values are merged into the in-memory summaries here; nothing
						// is saved until Save is called.
						studsummarys.UpdateSummarysWithGeneratedInformation(table);
						result = true;
					}
				}
				catch(DatabaseException ex)
				{
					Cache.StatusMessage(ex.Message,UserMessageEventEnum.Error);
				}
			}

			return result;
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Generates the Salutation and Addressee fields for the passed contacts,
		/// but does not save them.
		/// 
		/// Call SaveForContacts() to save our changes.
		/// </summary>
		/// <param name="overwrite"></param>
		/// <param name="updateSalutation"></param>
		/// <param name="updateAddressee"></param>
		//---------------------------------------------------------------------
		[DatabaseCommand("symetro.sta_pix_EditContactSalutationAddresseeDetails_Generate")]
		public bool GenerateForContacts(bool overwrite, bool updateSalutation, bool updateAddressee)
		{
			bool generatedOK = false;
			ValidationErrors.Clear();

			if (contsummarys != null)
			{
				IDbCommand cmd = createDatabaseCommandFromAttribute();
				cmd.CommandTimeout = 300;
				cmd.CommandType = CommandType.StoredProcedure;
				// Same flow as Generate but for contacts, and with no effective date.
				addCommandParameter(cmd, "@ContactsXml", contsummarys.GetGenerateXMLContent());

				if (overwrite)
					addCommandParameter(cmd, "@OverWrite", "T");
				else
					addCommandParameter(cmd, "@OverWrite", "F");

				if (updateSalutation)
					addCommandParameter(cmd, "@updateSalutation", "T");
				else
					addCommandParameter(cmd, "@updateSalutation", "F");
				
				if (updateAddressee)
					addCommandParameter(cmd, "@updateAddressee", "T");
				else
					addCommandParameter(cmd, "@updateAddressee", "F");
				
				try
				{
					// A null table leaves the contact summaries untouched and the method returns
					// false.
					DataTable table = Cache.CurrentDatabase.RetrieveDataTable(cmd, false);
					if (table != null)
					{
						contsummarys.UpdateSummarysWithGeneratedInformation(table);
						generatedOK = true;
					}
				}
				catch(DatabaseException ex)
				{
					Cache.StatusMessage(ex.Message,UserMessageEventEnum.Error);
				}
			}

			return generatedOK;
		}
	}
}
