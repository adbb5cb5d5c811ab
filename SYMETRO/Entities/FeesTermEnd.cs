using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities
{
/// <summary>
/// Holds the current term values and the new term values for a term end
/// </summary>
public class FeesTermEnd : IValidateable, IIDEntity
{
		/// <summary>
		/// Filled by Valid and cleared at the start of each call, so it only holds the errors of
		/// the latest check.
		/// </summary>
		private ValidationErrors		errors = new ValidationErrors();
		/// <summary>
		/// Current term values come from the database and are read-only, while the new term values
		/// are what the user must supply.
		/// </summary>
		private StringAttribute			currentTermName = new StringAttribute( 1,15,InformationDomainEnum.Internal );
		private IntegerAttribute		currentGLYear = new IntegerAttribute(InformationDomainEnum.Internal );
		private IntegerAttribute		currentGLPeriod = new IntegerAttribute(InformationDomainEnum.Internal );
		private StringAttribute			newTermName = new StringAttribute(1,15, InformationDomainEnum.Internal);
		/// <summary>
		/// The new fiscal year is picked from the cached fiscal years, and the new period has no
		/// list of its own.
		/// </summary>
		private EntityAttribute			newGLYear = new EntityAttribute(InformationDomainEnum.Internal, new AbstractCollectionReference(FeesCache.GetFiscalYears));
		private EntityAttribute			newGLPeriod = new EntityAttribute(InformationDomainEnum.Internal);
		private EntityAttribute			endOption = new EntityAttribute(InformationDomainEnum.Internal, new AbstractCollectionReference(FeesCache.GetEndOptions));

		/// <summary>
		/// default constructor
		/// </summary>

		public FeesTermEnd ()
		{
			initialiseAttributes();
		}

		/// <summary>
		/// Initialising the attribute values
		/// </summary>

		public void initialiseAttributes()
		{				
			// The current term, year and period are marked read-only so that only the new term
			// fields can be edited.
			currentTermName.ReadOnly = true;
			currentGLYear.ReadOnly = true;
			currentGLPeriod.ReadOnly = true;
			// The new term name, year, period and end option must all be set before Valid can
			// pass.
			newTermName.Required = true;
			newGLPeriod.Required = true;
			newGLYear.Required = true;
			endOption.Required = true;
		}
        
        /// <summary>
        /// Initialises the 'Term End' EndOption that will be displayed in the UI,
        /// and populates the Current Term.
        /// </summary>
        /// <param name="dataRow"></param>
		public FeesTermEnd ( DataRow dataRow )
		{
			initialiseAttributes();
			Populate( dataRow );
		}
		
		/// <summary>
		/// Populates the data from database
		/// </summary>
		/// <param name="dataRow"></param>
		public void Populate( DataRow dataRow )
		{
			SqlBinding.BindAttribute( dataRow, "term_name", CurrentTermNameAttribute);
			SqlBinding.BindAttribute( dataRow, "Gl_year" , CurrentGLYearAttribute);
			SqlBinding.BindAttribute( dataRow, "Gl_period" , CurrentGLPeriodAttribute);
			// The end option is preset to the "Term End" item, so the page starts with that choice
			// made.
			endOption.Value = FeesCache.EndOptions.ItemByCode("Term End");
			// Change flags are cleared after loading, so the database values and the preset end
			// option do not count as user edits.
			this.ClearChangeFlags();
		}
		
		/// <summary>
		/// Instructs all internal Attributes to clear their "Changed" Attributess 
		/// </summary>
		public void ClearChangeFlags( )
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>
		/// Used to check if any of the Attributes have changed
		/// </summary>
		public bool Changed()
		{
			return AbstractAttribute.Changed( this);
		}

		/// <summary>
		/// Checks if everything on the wizard page is valid
		/// </summary>
		public bool Valid()
		{
			bool valid = true;

            // Trimming happens before the attribute checks, so a name of only spaces becomes empty
            // and fails the 1 to 15 length rule. This throws if the new term name is null.
            newTermName.Value = newTermName.Value.Trim();

			errors.Clear();
			valid = AbstractAttribute.Valid( this, Errors);
			return valid;
		}


		/// <summary>
		/// Instructs all internal Attributes to undo their changes
		/// </summary>
		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges( this);
		}

		/// <summary>
		/// Gets the new term name as the description
		/// </summary>
		public string Description 
		{
			get
			{
				return newTermName.ToString();
			}
		}

		/// <summary>
		/// Gets or sets the current GL year
		/// </summary>
		public int ID 
		{
			get
			{
				return currentGLYear.Value;
			}
			set
			{
				this.currentGLYear.Value = value;
			}
		}

		/// <summary>
		/// Gets or sets a collection of errors occurred with the Attributes.
		/// </summary>
		public ValidationErrors Errors 
		{
			get
			{
				return errors;
			}
			set
			{
				this.errors = value;
			}
		}	
		/// <summary>
		/// Gets the term name
		/// </summary>
		public string CurrentTermName
		{
			get
			{
				return currentTermName.Value;
			}
		}
		
		/// <summary>
		/// Gets the fiscal year
		/// </summary>
		public int CurrentGLYear
		{
			get
			{
				return currentGLYear.Value;
			}
		}
		/// <summary>
		/// Gets the fiscal period
		/// </summary>
		public int CurrentGLPeriod
		{
			get
			{
				return currentGLPeriod.Value;
			}
		}
		
        /// <summary>
        /// Gets the new term name
        /// </summary>
		public string NewTermName
		{
			get
			{
				return newTermName.Value;
			}
			set
			{
				this.newTermName.Value = value;
			}
		}
		
        /// <summary>
        /// Gets the new fiscal year
        /// </summary>
		public FeesFiscalCalendarSummary NewGLYear
		{
			get
			{
				return newGLYear.Value as FeesFiscalCalendarSummary;
			}
			set
			{
				this.newGLYear.Value = value;
			}
		}
		
        /// <summary>
        /// Gets the new fiscal period
        /// </summary>
		public FeesFiscalCalendarPeriod NewGLPeriod
		{
			get
			{
				return newGLPeriod.Value as FeesFiscalCalendarPeriod;
			}
			set
			{
				this.newGLPeriod.Value = value;
			}
		}
        /// <summary>
        /// Gets the End Option
        /// </summary>
		public FeesEndOption EndOption
		{
			get
			{
				return endOption.Value as FeesEndOption;
			}
			set
			{
				this.endOption.Value = value;
			}
		}

		/// <summary>
		/// gets the current term name as a string attribute
		/// </summary>
		public StringAttribute CurrentTermNameAttribute
		{
			get
			{
				return this.currentTermName;
			}
		}
		
		/// <summary>
		/// gets the current GL year as an integer attribute
		/// </summary>
		public IntegerAttribute CurrentGLYearAttribute
		{
			get
			{
				return this.currentGLYear;
			}
		}
		
		/// <summary>
		/// gets the current GL period as a integer attribute
		/// </summary>
		public IntegerAttribute CurrentGLPeriodAttribute
		{
			get
			{
				return this.currentGLPeriod;
			}
		}
		
		/// <summary>
		/// gets the new term name as a string attribute
		/// </summary>
		public StringAttribute NewTermNameAttribute
		{
			get
			{
				return this.newTermName;
			}
		}
		
		/// <summary>
		/// gets the new GL year as an entity attribute
		/// </summary>
		public EntityAttribute NewGLYearAttribute
		{
			get
			{
				return this.newGLYear;
			}
		}
		
		/// <summary>
		/// gets the new GL period as an entity attribute
		/// </summary>
		public EntityAttribute NewGLPeriodAttribute
		{
			get
			{
				return this.newGLPeriod;
			}
		}
        /// <summary>
		/// gets the End Option as an entity attribute
        /// </summary>
		public EntityAttribute EndOptionAttribute
		{
			get
			{
				return this.endOption;
			}
		}
	}
}
