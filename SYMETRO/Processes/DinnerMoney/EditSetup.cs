/*
 * Edits the single dinner money setup record. Load or Undo runs a stored procedure, builds a Setup
 * entity from the returned DataSet and keeps it in the setup field. Callers then change catering
 * years and five kinds of rich-text letter template in memory. Save sends every scalar setting,
 * plus XML built by each child collection, in one stored procedure call inside a transaction, then
 * rebuilds setup from the result. Items that are not new are not removed in memory; they are given
 * an Updated or Deleted status instead. Load must succeed before any Create, Add, Update, Delete
 * or Swap call, because those all dereference setup.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;

using SYMETRO.Entities;
using Entities = SYMETRO.Entities;

namespace SYMETRO.Processes.DinnerMoney
{
	#region EditSetup class

	/// <summary>Provides the ability for editing setup information</summary>
	[ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.Public)]
	public sealed class EditSetup: AbstractProcess
	{
		#region Business support methods and properties

		public const string PROCESS_NAME = "DinnerMoney.EditSetup";

		#endregion
		#region Input / Output event delegate definitions

		/// <summary>
		/// Signature for handlers that receive the database exception caught while loading.
		/// </summary>
		public delegate void EditSetupExceptionDelegate(Entities.DatabaseException caught);

		/// <summary>
		/// This is a public delegate field, not an event, so assigning it with = replaces any
		/// handlers already attached; use += to add one.
		/// </summary>
		public EditSetupExceptionDelegate EditSetupException;
		
		#endregion
		#region Protected onEvent methods
		
		/// <summary>
		/// Passes the caught exception on to the handlers. When none are attached the exception
		/// goes no further, and Load or Undo just returns false.
		/// </summary>
		private void onEditSetupException(Entities.DatabaseException caught)
		{
			if (EditSetupException != null)
			{
				EditSetupException(caught);
			}
		}

		#endregion
		#region Private constants

		/// <summary>
		/// Prefix put before a source template's name when it is copied, so copying "Reminder"
		/// gives "Copy of Reminder".
		/// </summary>
		private const String MSG_COPY_OF										= "Copy of ";

		/// <summary>
		/// {0} takes the entity's ENTITY_NAME and {1} the template name. It is raised when
		/// UniqueTemplate rejects a template on add or update.
		/// </summary>
		private const string MSG_EXCEPT_DUPLICATE_NAME							= "Another {0} with the name '{1}' already exists.";
		/// <summary>
		/// Formatted by DeleteCateringYear when the catering year's IsUsed flag is set.
		/// </summary>
		private const string MSG_EXCEPT_CANNOT_DELETE_USED						= "You cannot delete the {0} '{1}' as it has been used by the system at some time.";
		/// <summary>
		/// Formatted by deleteRichTextTemplate when the template's System flag is set.
		/// </summary>
		private const string MSG_EXCEPT_CANNOT_DELETE_SYSTEM					= "You cannot delete the {0} '{1}' as it is required by the system.";

		/// <summary>
		/// Body given to a template created from scratch rather than copied, so a new template
		/// starts with a valid rich-text document instead of an empty string.
		/// </summary>
		private const string EMPTY_RTF											= "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang2057{\\fonttbl{\\f0\\fswiss\\fcharset0 Arial;}}\r\n{\\*\\generator Msftedit 5.41.15.1515;}\\viewkind4\\uc1\\pard\\f0\\fs20 \\par\r\n}";
		#endregion
		#region Fields
		
		/// <summary>
		/// Stays null until Load or Undo succeeds. Each successful load or save puts a new instance
		/// here, so any item a caller got earlier belongs to the old instance and not to the
		/// current collections.
		/// </summary>
		private Entities.DinnerMoney.Setup setup;

		#endregion
		#region Constructors

		/// <summary>
		/// Static constructor
		/// </summary>
		static EditSetup()
		{
			// Tell the database exceptions which categories are acceptable for this process
			Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DataBaseExceptionCategoryNotAssigned));
			// The static constructor runs once per application domain, so these types are
			// registered only once however many instances are made. Together with the line above,
			// the six types registered are exactly the ones caught in load and Save below.
			Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionCannotChangeMealChargesMapping));
			Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDeleteEverUsed));
			Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionUpdateEverUsed));
			Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicateDate));
			Entities.DatabaseException.RegisteredDatabaseExceptions.Add(typeof(DatabaseExceptionDuplicateName));
		}
		/// <summary>
		/// Constructor
		/// </summary>
		public EditSetup()
		{
			// Runs on every construction, so the cache is filled before Load can be called on the
			// new instance.
			Cache.Populate();
		}
		#endregion

		#region Public properties

		/// <summary>
		/// Asks the cached information domains whether the current user may update the Basic setup
		/// sub-domain. The sub-domain enum value is cast to InformationDomainEnum for the check.
		/// Save will not write unless this is true.
		/// </summary>
		public bool CanUpdateBasic
		{
			get
			{
				return Entities.Cache.InformationDomains.UpdatePermitted((Entities.InformationDomainEnum) Entities.InformationDomain.DinnerMoneySetupSubDomianEnum.Basic);
			}
		}

		/// <summary>
		/// Same check as CanUpdateBasic, but for the Extended sub-domain. Save does not consult
		/// this property.
		/// </summary>
		public bool CanUpdateExtended
		{
			get
			{
				return Entities.Cache.InformationDomains.UpdatePermitted((Entities.InformationDomainEnum) Entities.InformationDomain.DinnerMoneySetupSubDomianEnum.Extended);
			}
		}
		
		/// <summary>
		/// Returns null before the first successful load. It returns a different instance after
		/// each successful Load, Undo or Save.
		/// </summary>
		public Entities.DinnerMoney.Setup Setup
		{
			get
			{
				return setup;
			}
		}
		#endregion
		#region Public methods

		public bool Load()
		{
			return load(true);
		}

		/// <summary>
		/// NoInlining keeps this method as its own frame at run time. The DatabaseCommand attribute
		/// on it names the stored procedure that createDatabaseCommandFromAttribute builds the
		/// command for.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_EditSetup_Load")]
		private bool load(bool raiseException)
		{
			bool loaded = false;
			IDbCommand databaseCommand = createDatabaseCommandFromAttribute();

			databaseCommand.CommandType = CommandType.StoredProcedure;
			// The boolean is sent to the procedure as an integer, 1 or 0.
			DatabaseCommandCreator.addCommandParameter(databaseCommand, "@raise_exception", raiseException ? 1 : 0);

			try
			{
				// Only DataBaseExceptionCategoryNotAssigned is handled below. Any other exception
				// from the retrieval or from building the Setup propagates to the caller.
				DataSet dataSet = Entities.Cache.CurrentDatabase.RetrieveDataSet(databaseCommand);

				// setup is replaced only after retrieval succeeds and the new Setup is built. On
				// failure the previous setup, with its edits, stays in place.
				setup = new Entities.DinnerMoney.Setup(dataSet);

				// Resets the change flags straight after loading, so Changed() reports false until
				// the caller edits something.
				ClearChangeFlags();

				loaded = true;
			}
			catch(DataBaseExceptionCategoryNotAssigned caught)
			{
				// The exception goes to handlers instead of being thrown, and loaded stays false.
				onEditSetupException(caught);
			}
			return loaded;
		}

		/// <summary>
		/// NoInlining and the attribute work as they do on load: the attribute names the save
		/// procedure for createDatabaseCommandFromAttribute.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DatabaseCommandCreator.DatabaseCommand("symetro.dyn_pix_EditSetup_Save")]
		public bool Save()
		{
			bool saved = false;
			// The && checks short-circuit. Valid() runs only when the process is writable and the
			// Basic permission is held. Valid() returns false when setup is null, so calling Save
			// before Load returns false without touching setup.
			if (!ReadOnly && CanUpdateBasic && Valid())
			{
				IDbCommand			databaseCommand			= createDatabaseCommandFromAttribute();

				databaseCommand.CommandType = CommandType.StoredProcedure;
				// Each scalar setting goes across as the value of its Attribute property, one
				// named parameter each: the meal days and general options here, then the
				// attendance, debt, area, meal type and banking/VAT code settings below.
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@sunday_meal_available",								setup.SundayMealAvailableAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@monday_meal_available",								setup.MondayMealAvailableAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@tuesday_meal_available",								setup.TuesdayMealAvailableAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@wednesday_meal_available",							setup.WednesdayMealAvailableAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@thursday_meal_available",								setup.ThursdayMealAvailableAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@friday_meal_available",								setup.FridayMealAvailableAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@saturday_meal_available",								setup.SaturdayMealAvailableAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@meal_charges_mapping_id",								setup.MealChargesMappingsAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@use_dietary_preferences",								setup.UseDietaryPreferencesAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@opening_balance_date",								setup.OpeningBalanceDateAttribute);

				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@attendance_link",										setup.AttendanceLinkAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@attcode_n_as_not_present",							setup.AttcodeNAsNotPresentAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@level_of_debt",										setup.LevelOfDebtAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@level_of_credit",										setup.LevelOfCreditAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@sub_contract_area",									setup.SubContractAreaAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@contract_area",										setup.ContractAreaAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@student_not_present_meal_type_id",					setup.StudentNotPresentMealTypeAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@student_new_meal_pattern_meal_type_id",				setup.StudentNewMealPatternMealTypeAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@employee_new_meal_pattern_meal_type_id",				setup.EmployeeNewMealPatternMealTypeAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@student_meal_banking_code_id",						setup.StudentMealBankingCodeAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@student_meal_vat_code_id",							setup.StudentMealVATCodeAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@employee_meal_banking_code_id",						setup.EmployeeMealBankingCodeAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@employee_meal_vat_code_id",							setup.EmployeeMealVATCodeAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@adhoc_meal_child_banking_code_id",					setup.AdhocMealChildBankingCodeAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@adhoc_meal_child_vat_code_id",						setup.AdhocMealChildVATCodeAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@adhoc_meal_adult_banking_code_id",					setup.AdhocMealAdultBankingCodeAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@adhoc_meal_adult_vat_code_id",						setup.AdhocMealAdultVATCodeAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@adhoc_meal_other_banking_code_id",					setup.AdhocMealOtherBankingCodeAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@adhoc_meal_other_vat_code_id",						setup.AdhocMealOtherVATCodeAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@other_sales_a_banking_code_id",						setup.OtherSalesABankingCodeAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@other_sales_a_vat_code_id",							setup.OtherSalesAVATCodeAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@other_sales_b_banking_code_id",						setup.OtherSalesBBankingCodeAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@other_sales_b_vat_code_id",							setup.OtherSalesBVATCodeAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@other_sales_c_banking_code_id",						setup.OtherSalesCBankingCodeAttribute);
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@other_sales_c_vat_code_id",							setup.OtherSalesCVATCodeAttribute);

				// Each child collection builds its own XML string, so catering years and all five
				// template lists are saved in the same procedure call as the scalar settings.
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@catering_years_xml",									setup.CateringYears.GetCateringYearSaveXMLContent());
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@free_school_meal_letter_templates_xml",				setup.FreeSchoolMealLetterTemplates.GetTemplateSaveXMLContent());
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@debtor_letter_templates_xml",							setup.DebtorLetterTemplates.GetTemplateSaveXMLContent());
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@creditor_letter_templates_xml",						setup.CreditorLetterTemplates.GetTemplateSaveXMLContent());
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@summary_statement_letter_templates_xml",				setup.SummaryStatementLetterTemplates.GetTemplateSaveXMLContent());
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@charge_forecast_letter_templates_xml",				setup.ChargeForecastLetterTemplates.GetTemplateSaveXMLContent());
				// The current user's ID is sent with every save.
				DatabaseCommandCreator.addCommandParameter(databaseCommand, "@user_id",												Entities.Cache.CurrentUser.UserID);

				try
				{
					// The command is fully built before the transaction opens, so a failure while
					// reading the setup or its collections happens before any database work
					// begins.
					using (DatabaseTransaction databaseTransaction = new DatabaseTransaction())
					{
						DataSet dataSet = Entities.Cache.CurrentDatabase.RetrieveDataSet(databaseCommand);

						// Commit happens before the Setup is rebuilt. If building the Setup or
						// assigning it to the cache then throws, the database change stays
						// committed, saved stays false, and the exception propagates.
						databaseTransaction.Commit();
						// The edited instance is replaced by one built from what the procedure
						// returned, so the in-memory statuses and ordering reflect the saved
						// state.
						setup = new Entities.DinnerMoney.Setup(dataSet);

						ClearChangeFlags();

						// Copies the saved values into the shared dinner money cache, so code that
						// reads the cache sees them without reloading.
						Entities.DinnerMoney.Cache.Setup.Assign(setup);

						saved = true;
						// The transaction will be rolled back here if an exception was thrown
					}
				}
				catch(DatabaseExceptionCannotChangeMealChargesMapping caught)
				{
					// The five known database rejections each become a validation error on the
					// still-edited setup and are not thrown. Save returns false, and the message
					// can be read from setup.ValidationErrors. Any other exception propagates.
					setup.ValidationErrors.Add(new Entities.ValidationError(caught.Message));
				}
				catch(DatabaseExceptionDeleteEverUsed caught)
				{
					setup.ValidationErrors.Add(new Entities.ValidationError(caught.Message));
				}
				catch(DatabaseExceptionUpdateEverUsed caught)
				{
					setup.ValidationErrors.Add(new Entities.ValidationError(caught.Message));
				}
				catch(DatabaseExceptionDuplicateDate caught)
				{
					setup.ValidationErrors.Add(new Entities.ValidationError(caught.Message));
				}
				catch(DatabaseExceptionDuplicateName caught)
				{
					setup.ValidationErrors.Add(new Entities.ValidationError(caught.Message));
				}
			}

			// False when the process is read-only, the Basic permission is missing, validation
			// fails, or one of the caught database rejections occurred.
			return saved;
		}

		public bool Undo()
		{
			return load(false);
		}

		/// <summary>
		/// Returns false instead of throwing when nothing has been loaded.
		/// </summary>
		public bool Valid()
		{
			return setup != null && setup.Valid();
		}

		/// <summary>
		/// Returns false when nothing has been loaded, so an unloaded process never reports
		/// changes.
		/// </summary>
		public bool Changed()
		{
			return setup != null && setup.Changed();
		}
		/// <summary>
		/// Does nothing before the first load. Load, Undo and Save call this after replacing setup.
		/// </summary>
		public void ClearChangeFlags()
		{
			if (setup != null)
			{
				setup.ClearChangeFlags();
			}
		}

		/// <summary>
		/// Returns a catering year that has not been added to the collection; pass it to
		/// AddCateringYear to add it.
		/// </summary>
		public Entities.DinnerMoney.CateringYear CreateNewCateringYear()
		{
			Entities.DinnerMoney.CateringYear newCateringYear = new SYMETRO.Entities.DinnerMoney.CateringYear();
			DateTime? greatestLastUsedDate = setup.CateringYears.GreatestLastUsedDate;

			// The new year starts the day after the greatest last used date when that date is
			// today or later, and otherwise starts today. A null date fails the lifted >= as well.
			// For example, a last used date three days after today gives a start four days after
			// today, while yesterday or null gives today. Because the comparison includes the time
			// of day, a last used date of today at any time gives tomorrow.
			newCateringYear.CateringDate = greatestLastUsedDate != null && greatestLastUsedDate >= DateTime.Today ? greatestLastUsedDate.Value.Date.AddDays(1) : DateTime.Today;
			// Defaults to the cached frequency with code "W" and to the first entry, index 0, of
			// the cached repeat-on-day list.
			newCateringYear.CateringFrequency = (Entities.DinnerMoney.CateringFrequency) Entities.DinnerMoney.Cache.CateringFrequencys.ItemByCode("W");
			newCateringYear.RepeatOnDay = (Entities.DinnerMoney.CateringYearRepeatOnDay) Entities.DinnerMoney.Cache.CateringYearRepeatOnDays.Item(0);
			// Flags are cleared before Status is set, so the default values do not count as user
			// changes while the item is still marked New.
			newCateringYear.ClearChangeFlags();
			newCateringYear.Status = Entities.DinnerMoney.StatusEnum.New;

			return newCateringYear;
		}

		public void AddCateringYear(Entities.DinnerMoney.CateringYear newCateringYear)
		{
			if (newCateringYear == null)
			{
				throw new ArgumentNullException("newCateringYear");
			}
			string errorMessage;

			setup.CateringYears.AllowAddUpdate(newCateringYear, false, out errorMessage);
			// The collection is re-sorted after every add, so the new year does not stay at the
			// end if it sorts earlier.
			setup.CateringYears.Add(newCateringYear);
			setup.CateringYears.Sort();
		}

		/// <summary>
		/// The existing object is kept and overwritten through Assign rather than replaced, so
		/// references the caller holds to it remain part of the collection.
		/// </summary>
		public void UpdateCateringYear(Entities.DinnerMoney.CateringYear existingCateringYear, Entities.DinnerMoney.CateringYear newCateringYear)
		{
			if (existingCateringYear == null)
			{
				throw new ArgumentNullException("existingCateringYear");
			}
			if (newCateringYear == null)
			{
				throw new ArgumentNullException("newCateringYear");
			}
			string errorMessage;

			setup.CateringYears.AllowAddUpdate(newCateringYear, false, out errorMessage);
			// Copies the new values into the existing item, then re-sorts because a changed date
			// can move the item.
			existingCateringYear.Assign(newCateringYear);
			setup.CateringYears.Sort();
			// Only Unchanged moves to Updated. A New item stays New and still goes out as an
			// insert. The rule matches updateRichTextTemplate.
			if (existingCateringYear.Status == Entities.DinnerMoney.StatusEnum.Unchanged)
			{
				existingCateringYear.Status = Entities.DinnerMoney.StatusEnum.Updated;
			}
		}

		/// <summary>
		/// A used catering year cannot be deleted. A New one is simply removed, since it was never
		/// saved. Any other is kept in the collection with Deleted status, so it remains part of
		/// the next Save.
		/// </summary>
		public void DeleteCateringYear(Entities.DinnerMoney.CateringYear existingCateringYear)
		{
			if (existingCateringYear == null)
			{
				throw new ArgumentNullException("existingCateringYear");
			}
			if (existingCateringYear.IsUsed)
			{
				// The exception carries the catering year entity name and the item's name through
				// MSG_EXCEPT_CANNOT_DELETE_USED.
				throw new ApplicationException(String.Format(MSG_EXCEPT_CANNOT_DELETE_USED, Entities.DinnerMoney.CateringYear.ENTITY_NAME, existingCateringYear.Name));
			}
			if (existingCateringYear.Status == Entities.DinnerMoney.StatusEnum.New)
			{
				setup.CateringYears.Remove(existingCateringYear);
			}
			else
			{
				existingCateringYear.Status = Entities.DinnerMoney.StatusEnum.Deleted;
			}
		}

		/// <summary>
		/// Passing null to the private helper gives a blank template with the empty rich-text body.
		/// The same create, add, update, delete and swap group repeats below for debtor, creditor,
		/// summary statement and charge forecast templates. Each group passes its own collection
		/// and ENTITY_NAME to the shared private helpers.
		/// </summary>
		public Entities.DinnerMoney.FreeSchoolMealLetterTemplate CreateNewFreeSchoolMealLetterTemplate()
		{
			return createNewFreeSchoolMealLetterTemplate(null);
		}

		/// <summary>
		/// Copy overload. It rejects null so that a missing source cannot silently produce a blank
		/// template instead of a copy.
		/// </summary>
		public Entities.DinnerMoney.FreeSchoolMealLetterTemplate CreateNewFreeSchoolMealLetterTemplate(Entities.DinnerMoney.FreeSchoolMealLetterTemplate existingFreeSchoolMealLetterTemplate)
		{
			if (existingFreeSchoolMealLetterTemplate == null)
			{
				throw new ArgumentNullException("existingFreeSchoolMealLetterTemplate");
			}
			return createNewFreeSchoolMealLetterTemplate(existingFreeSchoolMealLetterTemplate);
		}

		/// <summary>
		/// Both public overloads end here. Passing null selects the blank path in
		/// setRichTextTemplateDefaultValues, and any other value selects the copy path.
		/// </summary>
		private Entities.DinnerMoney.FreeSchoolMealLetterTemplate createNewFreeSchoolMealLetterTemplate(Entities.DinnerMoney.FreeSchoolMealLetterTemplate existingFreeSchoolMealLetterTemplate)
		{
			Entities.DinnerMoney.FreeSchoolMealLetterTemplate newFreeSchoolMealLetterTemplate = new SYMETRO.Entities.DinnerMoney.FreeSchoolMealLetterTemplate();

			setRichTextTemplateDefaultValues(setup.FreeSchoolMealLetterTemplates, newFreeSchoolMealLetterTemplate, existingFreeSchoolMealLetterTemplate);

			return newFreeSchoolMealLetterTemplate;
		}

		/// <summary>
		/// The template must pass the uniqueness check before it is appended. A rejected template
		/// never enters the collection.
		/// </summary>
		public void AddFreeSchoolMealLetterTemplate(Entities.DinnerMoney.FreeSchoolMealLetterTemplate newFreeSchoolMealLetterTemplate)
		{
			if (newFreeSchoolMealLetterTemplate == null)
			{
				throw new ArgumentNullException("newFreeSchoolMealLetterTemplate");
			}
			addRichTextTemplate(setup.FreeSchoolMealLetterTemplates, newFreeSchoolMealLetterTemplate, Entities.DinnerMoney.FreeSchoolMealLetterTemplate.ENTITY_NAME);
		}

		/// <summary>
		/// Validates the new values, copies them into the existing template, and marks it Updated
		/// if it was Unchanged.
		/// </summary>
		public void UpdateFreeSchoolMealLetterTemplate(Entities.DinnerMoney.FreeSchoolMealLetterTemplate existingFreeSchoolMealLetterTemplate, Entities.DinnerMoney.FreeSchoolMealLetterTemplate newFreeSchoolMealLetterTemplate)
		{
			if (existingFreeSchoolMealLetterTemplate == null)
			{
				throw new ArgumentNullException("existingFreeSchoolMealLetterTemplate");
			}
			if (newFreeSchoolMealLetterTemplate == null)
			{
				throw new ArgumentNullException("newFreeSchoolMealLetterTemplate");
			}
			updateRichTextTemplate(setup.FreeSchoolMealLetterTemplates, existingFreeSchoolMealLetterTemplate, newFreeSchoolMealLetterTemplate, Entities.DinnerMoney.FreeSchoolMealLetterTemplate.ENTITY_NAME);
		}

		/// <summary>
		/// Throws for system templates. Removes New ones, and marks the rest Deleted.
		/// </summary>
		public void DeleteFreeSchoolMealLetterTemplate(Entities.DinnerMoney.FreeSchoolMealLetterTemplate existingFreeSchoolMealLetterTemplate)
		{
			if (existingFreeSchoolMealLetterTemplate == null)
			{
				throw new ArgumentNullException("existingFreeSchoolMealLetterTemplate");
			}
			deleteRichTextTemplate(setup.FreeSchoolMealLetterTemplates, existingFreeSchoolMealLetterTemplate, Entities.DinnerMoney.FreeSchoolMealLetterTemplate.ENTITY_NAME);
		}

		/// <summary>
		/// Exchanges the two templates' display orders and their positions in the free school meal
		/// list.
		/// </summary>
		public void SwapFreeSchoolMealLetterTemplates(Entities.DinnerMoney.FreeSchoolMealLetterTemplate existingFreeSchoolMealLetterTemplate, Entities.DinnerMoney.FreeSchoolMealLetterTemplate otherFreeSchoolMealLetterTemplate)
		{
			if (existingFreeSchoolMealLetterTemplate == null)
			{
				throw new ArgumentNullException("existingFreeSchoolMealLetterTemplate");
			}
			if (otherFreeSchoolMealLetterTemplate == null)
			{
				throw new ArgumentNullException("otherFreeSchoolMealLetterTemplate");
			}
			swapRichTextTemplates(setup.FreeSchoolMealLetterTemplates, existingFreeSchoolMealLetterTemplate, otherFreeSchoolMealLetterTemplate);
		}

		/// <summary>
		/// Blank debtor template whose display order is one past the current greatest.
		/// </summary>
		public Entities.DinnerMoney.DebtorLetterTemplate CreateNewDebtorLetterTemplate()
		{
			return createNewDebtorLetterTemplate(null);
		}

		/// <summary>
		/// Copy of an existing debtor template: name prefixed with MSG_COPY_OF and body copied. The
		/// copy is not added yet.
		/// </summary>
		public Entities.DinnerMoney.DebtorLetterTemplate CreateNewDebtorLetterTemplate(Entities.DinnerMoney.DebtorLetterTemplate existingDebtorLetterTemplate)
		{
			if (existingDebtorLetterTemplate == null)
			{
				throw new ArgumentNullException("existingDebtorLetterTemplate");
			}
			return createNewDebtorLetterTemplate(existingDebtorLetterTemplate);
		}

		private Entities.DinnerMoney.DebtorLetterTemplate createNewDebtorLetterTemplate(Entities.DinnerMoney.DebtorLetterTemplate existingDebtorLetterTemplate)
		{
			Entities.DinnerMoney.DebtorLetterTemplate newDebtorLetterTemplate = new SYMETRO.Entities.DinnerMoney.DebtorLetterTemplate();

			setRichTextTemplateDefaultValues(setup.DebtorLetterTemplates, newDebtorLetterTemplate, existingDebtorLetterTemplate);

			return newDebtorLetterTemplate;
		}

		/// <summary>
		/// Appends after the uniqueness check, with the debtor ENTITY_NAME in any error message.
		/// </summary>
		public void AddDebtorLetterTemplate(Entities.DinnerMoney.DebtorLetterTemplate newDebtorLetterTemplate)
		{
			if (newDebtorLetterTemplate == null)
			{
				throw new ArgumentNullException("newDebtorLetterTemplate");
			}
			addRichTextTemplate(setup.DebtorLetterTemplates, newDebtorLetterTemplate, Entities.DinnerMoney.DebtorLetterTemplate.ENTITY_NAME);
		}

		/// <summary>
		/// Both arguments are checked here because the shared helper dereferences both without
		/// checking.
		/// </summary>
		public void UpdateDebtorLetterTemplate(Entities.DinnerMoney.DebtorLetterTemplate existingDebtorLetterTemplate, Entities.DinnerMoney.DebtorLetterTemplate newDebtorLetterTemplate)
		{
			if (existingDebtorLetterTemplate == null)
			{
				throw new ArgumentNullException("existingDebtorLetterTemplate");
			}
			if (newDebtorLetterTemplate == null)
			{
				throw new ArgumentNullException("newDebtorLetterTemplate");
			}
			updateRichTextTemplate(setup.DebtorLetterTemplates, existingDebtorLetterTemplate, newDebtorLetterTemplate, Entities.DinnerMoney.DebtorLetterTemplate.ENTITY_NAME);
		}

		/// <summary>
		/// A system debtor template makes this throw an ApplicationException naming the template.
		/// </summary>
		public void DeleteDebtorLetterTemplate(Entities.DinnerMoney.DebtorLetterTemplate existingDebtorLetterTemplate)
		{
			if (existingDebtorLetterTemplate == null)
			{
				throw new ArgumentNullException("existingDebtorLetterTemplate");
			}
			deleteRichTextTemplate(setup.DebtorLetterTemplates, existingDebtorLetterTemplate, Entities.DinnerMoney.DebtorLetterTemplate.ENTITY_NAME);
		}

		/// <summary>
		/// Both templates must already be in the debtor collection, because the swap looks up their
		/// positions there.
		/// </summary>
		public void SwapDebtorLetterTemplates(Entities.DinnerMoney.DebtorLetterTemplate existingDebtorLetterTemplate, Entities.DinnerMoney.DebtorLetterTemplate otherDebtorLetterTemplate)
		{
			if (existingDebtorLetterTemplate == null)
			{
				throw new ArgumentNullException("existingDebtorLetterTemplate");
			}
			if (otherDebtorLetterTemplate == null)
			{
				throw new ArgumentNullException("otherDebtorLetterTemplate");
			}
			swapRichTextTemplates(setup.DebtorLetterTemplates, existingDebtorLetterTemplate, otherDebtorLetterTemplate);
		}
		
		/// <summary>
		/// Blank creditor template, built the same way as the other blank template kinds.
		/// </summary>
		public Entities.DinnerMoney.CreditorLetterTemplate CreateNewCreditorLetterTemplate()
		{
			return createNewCreditorLetterTemplate(null);
		}

		/// <summary>
		/// Copy of a creditor template. The copy gets Active true and System false whatever the
		/// source's values.
		/// </summary>
		public Entities.DinnerMoney.CreditorLetterTemplate CreateNewCreditorLetterTemplate(Entities.DinnerMoney.CreditorLetterTemplate existingCreditorLetterTemplate)
		{
			if (existingCreditorLetterTemplate == null)
			{
				throw new ArgumentNullException("existingCreditorLetterTemplate");
			}
			return createNewCreditorLetterTemplate(existingCreditorLetterTemplate);
		}

		private Entities.DinnerMoney.CreditorLetterTemplate createNewCreditorLetterTemplate(Entities.DinnerMoney.CreditorLetterTemplate existingCreditorLetterTemplate)
		{
			Entities.DinnerMoney.CreditorLetterTemplate newCreditorLetterTemplate = new SYMETRO.Entities.DinnerMoney.CreditorLetterTemplate();

			setRichTextTemplateDefaultValues(setup.CreditorLetterTemplates, newCreditorLetterTemplate, existingCreditorLetterTemplate);

			return newCreditorLetterTemplate;
		}

		/// <summary>
		/// Adds to the creditor collection. It is not sorted; new templates go at the end, and
		/// their display order is already the highest.
		/// </summary>
		public void AddCreditorLetterTemplate(Entities.DinnerMoney.CreditorLetterTemplate newCreditorLetterTemplate)
		{
			if (newCreditorLetterTemplate == null)
			{
				throw new ArgumentNullException("newCreditorLetterTemplate");
			}
			addRichTextTemplate(setup.CreditorLetterTemplates, newCreditorLetterTemplate, Entities.DinnerMoney.CreditorLetterTemplate.ENTITY_NAME);
		}

		/// <summary>
		/// Updates the creditor template in place through Assign.
		/// </summary>
		public void UpdateCreditorLetterTemplate(Entities.DinnerMoney.CreditorLetterTemplate existingCreditorLetterTemplate, Entities.DinnerMoney.CreditorLetterTemplate newCreditorLetterTemplate)
		{
			if (existingCreditorLetterTemplate == null)
			{
				throw new ArgumentNullException("existingCreditorLetterTemplate");
			}
			if (newCreditorLetterTemplate == null)
			{
				throw new ArgumentNullException("newCreditorLetterTemplate");
			}
			updateRichTextTemplate(setup.CreditorLetterTemplates, existingCreditorLetterTemplate, newCreditorLetterTemplate, Entities.DinnerMoney.CreditorLetterTemplate.ENTITY_NAME);
		}

		/// <summary>
		/// Deletes or marks as Deleted using the same status rule as the other template kinds.
		/// </summary>
		public void DeleteCreditorLetterTemplate(Entities.DinnerMoney.CreditorLetterTemplate existingCreditorLetterTemplate)
		{
			if (existingCreditorLetterTemplate == null)
			{
				throw new ArgumentNullException("existingCreditorLetterTemplate");
			}
			deleteRichTextTemplate(setup.CreditorLetterTemplates, existingCreditorLetterTemplate, Entities.DinnerMoney.CreditorLetterTemplate.ENTITY_NAME);
		}

		/// <summary>
		/// Swaps the order of two creditor templates. Both are marked Updated if they were
		/// Unchanged.
		/// </summary>
		public void SwapCreditorLetterTemplates(Entities.DinnerMoney.CreditorLetterTemplate existingCreditorLetterTemplate, Entities.DinnerMoney.CreditorLetterTemplate otherCreditorLetterTemplate)
		{
			if (existingCreditorLetterTemplate == null)
			{
				throw new ArgumentNullException("existingCreditorLetterTemplate");
			}
			if (otherCreditorLetterTemplate == null)
			{
				throw new ArgumentNullException("otherCreditorLetterTemplate");
			}
			swapRichTextTemplates(setup.CreditorLetterTemplates, existingCreditorLetterTemplate, otherCreditorLetterTemplate);
		}

		/// <summary>
		/// Blank summary statement template with the empty rich-text body.
		/// </summary>
		public Entities.DinnerMoney.SummaryStatementLetterTemplate CreateNewSummaryStatementLetterTemplate()
		{
			return createNewSummaryStatementLetterTemplate(null);
		}

		/// <summary>
		/// Copy overload for summary statement templates; the source must not be null.
		/// </summary>
		public Entities.DinnerMoney.SummaryStatementLetterTemplate CreateNewSummaryStatementLetterTemplate(Entities.DinnerMoney.SummaryStatementLetterTemplate existingSummaryStatementLetterTemplate)
		{
			if (existingSummaryStatementLetterTemplate == null)
			{
				throw new ArgumentNullException("existingSummaryStatementLetterTemplate");
			}
			return createNewSummaryStatementLetterTemplate(existingSummaryStatementLetterTemplate);
		}

		private Entities.DinnerMoney.SummaryStatementLetterTemplate createNewSummaryStatementLetterTemplate(Entities.DinnerMoney.SummaryStatementLetterTemplate existingSummaryStatementLetterTemplate)
		{
			Entities.DinnerMoney.SummaryStatementLetterTemplate newSummaryStatementLetterTemplate = new SYMETRO.Entities.DinnerMoney.SummaryStatementLetterTemplate();

			setRichTextTemplateDefaultValues(setup.SummaryStatementLetterTemplates, newSummaryStatementLetterTemplate, existingSummaryStatementLetterTemplate);

			return newSummaryStatementLetterTemplate;
		}

		/// <summary>
		/// Rejects a duplicate before appending to the summary statement list.
		/// </summary>
		public void AddSummaryStatementLetterTemplate(Entities.DinnerMoney.SummaryStatementLetterTemplate newSummaryStatementLetterTemplate)
		{
			if (newSummaryStatementLetterTemplate == null)
			{
				throw new ArgumentNullException("newSummaryStatementLetterTemplate");
			}
			addRichTextTemplate(setup.SummaryStatementLetterTemplates, newSummaryStatementLetterTemplate, Entities.DinnerMoney.SummaryStatementLetterTemplate.ENTITY_NAME);
		}

		/// <summary>
		/// In-place update of a summary statement template with a status change.
		/// </summary>
		public void UpdateSummaryStatementLetterTemplate(Entities.DinnerMoney.SummaryStatementLetterTemplate existingSummaryStatementLetterTemplate, Entities.DinnerMoney.SummaryStatementLetterTemplate newSummaryStatementLetterTemplate)
		{
			if (existingSummaryStatementLetterTemplate == null)
			{
				throw new ArgumentNullException("existingSummaryStatementLetterTemplate");
			}
			if (newSummaryStatementLetterTemplate == null)
			{
				throw new ArgumentNullException("newSummaryStatementLetterTemplate");
			}
			updateRichTextTemplate(setup.SummaryStatementLetterTemplates, existingSummaryStatementLetterTemplate, newSummaryStatementLetterTemplate, Entities.DinnerMoney.SummaryStatementLetterTemplate.ENTITY_NAME);
		}

		/// <summary>
		/// System summary statement templates cannot be removed.
		/// </summary>
		public void DeleteSummaryStatementLetterTemplate(Entities.DinnerMoney.SummaryStatementLetterTemplate existingSummaryStatementLetterTemplate)
		{
			if (existingSummaryStatementLetterTemplate == null)
			{
				throw new ArgumentNullException("existingSummaryStatementLetterTemplate");
			}
			deleteRichTextTemplate(setup.SummaryStatementLetterTemplates, existingSummaryStatementLetterTemplate, Entities.DinnerMoney.SummaryStatementLetterTemplate.ENTITY_NAME);
		}

		/// <summary>
		/// Reorders two summary statement templates by exchanging their display orders and list
		/// positions.
		/// </summary>
		public void SwapSummaryStatementLetterTemplates(Entities.DinnerMoney.SummaryStatementLetterTemplate existingSummaryStatementLetterTemplate, Entities.DinnerMoney.SummaryStatementLetterTemplate otherSummaryStatementLetterTemplate)
		{
			if (existingSummaryStatementLetterTemplate == null)
			{
				throw new ArgumentNullException("existingSummaryStatementLetterTemplate");
			}
			if (otherSummaryStatementLetterTemplate == null)
			{
				throw new ArgumentNullException("otherSummaryStatementLetterTemplate");
			}
			swapRichTextTemplates(setup.SummaryStatementLetterTemplates, existingSummaryStatementLetterTemplate, otherSummaryStatementLetterTemplate);
		}
	
		/// <summary>
		/// Blank charge forecast template; this is the last template kind handled by this class.
		/// </summary>
		public Entities.DinnerMoney.ChargeForecastLetterTemplate CreateNewChargeForecastLetterTemplate()
		{
			return createNewChargeForecastLetterTemplate(null);
		}

		/// <summary>
		/// Copy overload for charge forecast templates.
		/// </summary>
		public Entities.DinnerMoney.ChargeForecastLetterTemplate CreateNewChargeForecastLetterTemplate(Entities.DinnerMoney.ChargeForecastLetterTemplate existingChargeForecastLetterTemplate)
		{
			if (existingChargeForecastLetterTemplate == null)
			{
				throw new ArgumentNullException("existingChargeForecastLetterTemplate");
			}
			return createNewChargeForecastLetterTemplate(existingChargeForecastLetterTemplate);
		}

		private Entities.DinnerMoney.ChargeForecastLetterTemplate createNewChargeForecastLetterTemplate(Entities.DinnerMoney.ChargeForecastLetterTemplate existingChargeForecastLetterTemplate)
		{
			Entities.DinnerMoney.ChargeForecastLetterTemplate newChargeForecastLetterTemplate = new SYMETRO.Entities.DinnerMoney.ChargeForecastLetterTemplate();

			setRichTextTemplateDefaultValues(setup.ChargeForecastLetterTemplates, newChargeForecastLetterTemplate, existingChargeForecastLetterTemplate);

			return newChargeForecastLetterTemplate;
		}

		/// <summary>
		/// Appends a validated charge forecast template.
		/// </summary>
		public void AddChargeForecastLetterTemplate(Entities.DinnerMoney.ChargeForecastLetterTemplate newChargeForecastLetterTemplate)
		{
			if (newChargeForecastLetterTemplate == null)
			{
				throw new ArgumentNullException("newChargeForecastLetterTemplate");
			}
			addRichTextTemplate(setup.ChargeForecastLetterTemplates, newChargeForecastLetterTemplate, Entities.DinnerMoney.ChargeForecastLetterTemplate.ENTITY_NAME);
		}

		/// <summary>
		/// Validated in-place update of a charge forecast template.
		/// </summary>
		public void UpdateChargeForecastLetterTemplate(Entities.DinnerMoney.ChargeForecastLetterTemplate existingChargeForecastLetterTemplate, Entities.DinnerMoney.ChargeForecastLetterTemplate newChargeForecastLetterTemplate)
		{
			if (existingChargeForecastLetterTemplate == null)
			{
				throw new ArgumentNullException("existingChargeForecastLetterTemplate");
			}
			if (newChargeForecastLetterTemplate == null)
			{
				throw new ArgumentNullException("newChargeForecastLetterTemplate");
			}
			updateRichTextTemplate(setup.ChargeForecastLetterTemplates, existingChargeForecastLetterTemplate, newChargeForecastLetterTemplate, Entities.DinnerMoney.ChargeForecastLetterTemplate.ENTITY_NAME);
		}

		/// <summary>
		/// Deletes or marks a charge forecast template as Deleted.
		/// </summary>
		public void DeleteChargeForecastLetterTemplate(Entities.DinnerMoney.ChargeForecastLetterTemplate existingChargeForecastLetterTemplate)
		{
			if (existingChargeForecastLetterTemplate == null)
			{
				throw new ArgumentNullException("existingChargeForecastLetterTemplate");
			}
			deleteRichTextTemplate(setup.ChargeForecastLetterTemplates, existingChargeForecastLetterTemplate, Entities.DinnerMoney.ChargeForecastLetterTemplate.ENTITY_NAME);
		}

		/// <summary>
		/// Swaps two charge forecast templates.
		/// </summary>
		public void SwapChargeForecastLetterTemplates(Entities.DinnerMoney.ChargeForecastLetterTemplate existingChargeForecastLetterTemplate, Entities.DinnerMoney.ChargeForecastLetterTemplate otherChargeForecastLetterTemplate)
		{
			if (existingChargeForecastLetterTemplate == null)
			{
				throw new ArgumentNullException("existingChargeForecastLetterTemplate");
			}
			if (otherChargeForecastLetterTemplate == null)
			{
				throw new ArgumentNullException("otherChargeForecastLetterTemplate");
			}
			swapRichTextTemplates(setup.ChargeForecastLetterTemplates, existingChargeForecastLetterTemplate, otherChargeForecastLetterTemplate);
		}
		#endregion
		#region Private methods

		/// <summary>
		/// Display order becomes the collection's greatest plus one, or 1 when GreatestDisplayOrder
		/// is null. A greatest of 4 gives 5, and an empty list gives 1. A copy takes the prefixed
		/// name and the source's body. A blank template keeps its constructed name and gets
		/// EMPTY_RTF. Either way it starts Active, not System, with flags cleared and status New.
		/// The template is not added here.
		/// </summary>
		private static void setRichTextTemplateDefaultValues(Entities.DinnerMoney.AbstractRichTextTemplates richTextTemplates, Entities.DinnerMoney.AbstractRichTextTemplate newRichTextTemplate, Entities.DinnerMoney.AbstractRichTextTemplate existingRichTextTemplate)
		{
			int? greatestDisplayOrder = richTextTemplates.GreatestDisplayOrder;

			if (existingRichTextTemplate != null)
			{
				newRichTextTemplate.Name = MSG_COPY_OF + existingRichTextTemplate.Name;
				newRichTextTemplate.Template = existingRichTextTemplate.Template;
			}
			else
			{
				newRichTextTemplate.Template = EMPTY_RTF;
			}
			newRichTextTemplate.DisplayOrder = greatestDisplayOrder == null ? 1 : greatestDisplayOrder.Value + 1;
			newRichTextTemplate.Active = true;
			newRichTextTemplate.System = false;
			newRichTextTemplate.ClearChangeFlags();
			newRichTextTemplate.Status = Entities.DinnerMoney.StatusEnum.New;
		}

		/// <summary>
		/// Throws an ApplicationException worded as a duplicate name whenever UniqueTemplate
		/// returns false. Because of this, add and update change nothing when the check fails.
		/// </summary>
		private static void addUpdateRichTextTemplateValidate(Entities.DinnerMoney.AbstractRichTextTemplates richTextTemplates, Entities.DinnerMoney.AbstractRichTextTemplate richTextTemplate, string entityName)
		{
			if (!richTextTemplates.UniqueTemplate(richTextTemplate))
			{
				throw new ApplicationException(String.Format(MSG_EXCEPT_DUPLICATE_NAME, entityName, richTextTemplate.Name));
			}
		}

		/// <summary>
		/// Validation runs before Add, so a rejected template is never in the collection. Unlike
		/// catering years, the list is not re-sorted.
		/// </summary>
		private static void addRichTextTemplate(Entities.DinnerMoney.AbstractRichTextTemplates richTextTemplates, Entities.DinnerMoney.AbstractRichTextTemplate newRichTextTemplate, string entityName)
		{
			addUpdateRichTextTemplateValidate(richTextTemplates, newRichTextTemplate, entityName);
			richTextTemplates.Add(newRichTextTemplate);
		}

		/// <summary>
		/// The check runs on the incoming values before Assign, so a rejected update leaves the
		/// existing template untouched.
		/// </summary>
		private static void updateRichTextTemplate(Entities.DinnerMoney.AbstractRichTextTemplates richTextTemplates, Entities.DinnerMoney.AbstractRichTextTemplate existingRichTextTemplate, Entities.DinnerMoney.AbstractRichTextTemplate newRichTextTemplate, string entityName)
		{
			addUpdateRichTextTemplateValidate(richTextTemplates, newRichTextTemplate, entityName);
			existingRichTextTemplate.Assign(newRichTextTemplate);
			// New stays New and Deleted stays Deleted. Only Unchanged moves to Updated.
			if (existingRichTextTemplate.Status == Entities.DinnerMoney.StatusEnum.Unchanged)
			{
				existingRichTextTemplate.Status = Entities.DinnerMoney.StatusEnum.Updated;
			}
		}

		/// <summary>
		/// The check is on the System flag only; there is no IsUsed test as there is for catering
		/// years.
		/// </summary>
		private static void deleteRichTextTemplate(Entities.DinnerMoney.AbstractRichTextTemplates richTextTemplates, Entities.DinnerMoney.AbstractRichTextTemplate existingRichTextTemplate, string entityName)
		{
			if (existingRichTextTemplate.System)
			{
				throw new ApplicationException(String.Format(MSG_EXCEPT_CANNOT_DELETE_SYSTEM, entityName, existingRichTextTemplate.Name));
			}
			// A New template was never saved, so it is removed outright. Saved templates stay in
			// the list marked Deleted.
			if (existingRichTextTemplate.Status == Entities.DinnerMoney.StatusEnum.New)
			{
				richTextTemplates.Remove(existingRichTextTemplate);
			}
			else
			{
				existingRichTextTemplate.Status = Entities.DinnerMoney.StatusEnum.Deleted;
			}
		}

		/// <summary>
		/// Swaps both the DisplayOrder values and the list slots. For example, with existing at
		/// index 2 with order 3 and other at index 3 with order 4, afterwards existing has order 4
		/// at index 3 and other has order 3 at index 2.
		/// </summary>
		private static void swapRichTextTemplates(Entities.DinnerMoney.AbstractRichTextTemplates richTextTemplates, Entities.DinnerMoney.AbstractRichTextTemplate existingRichTextTemplate, Entities.DinnerMoney.AbstractRichTextTemplate otherRichTextTemplate)
		{
			int displayOrder = existingRichTextTemplate.DisplayOrder;
			
			existingRichTextTemplate.DisplayOrder = otherRichTextTemplate.DisplayOrder;
			otherRichTextTemplate.DisplayOrder = displayOrder;
			// Both indexes are read before either slot is written, so the second assignment still
			// targets the other template's original slot.
			var iListExistingTypes = richTextTemplates.Value;
			var indexOfExisting = iListExistingTypes.IndexOf(existingRichTextTemplate);
			var indexOfOther = iListExistingTypes.IndexOf(otherRichTextTemplate);

			iListExistingTypes[indexOfExisting] = otherRichTextTemplate;
			iListExistingTypes[indexOfOther] = existingRichTextTemplate;
			// Both templates are marked Updated if they were Unchanged, because each one's display
			// order has changed.
			if (existingRichTextTemplate.Status == Entities.DinnerMoney.StatusEnum.Unchanged)
			{
				existingRichTextTemplate.Status = Entities.DinnerMoney.StatusEnum.Updated;
			}
			if (otherRichTextTemplate.Status == Entities.DinnerMoney.StatusEnum.Unchanged)
			{
				otherRichTextTemplate.Status = Entities.DinnerMoney.StatusEnum.Updated;
			}
		}
		#endregion

	}
	#endregion
}
