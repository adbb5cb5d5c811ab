/*
 * Turns rows of application data into ApplicationId entities and gathers them in the
 * ApplicationIds list. Each entity binds four columns from a row to its attributes. The
 * three-table constructor also uses DataTable.Select to pick this application's registration
 * deposits and contact rows, loads them into child collections, and installs a delegate that lists
 * the contacts. ApplicationIds builds one entity per row and installs a delegate that returns a
 * "None" entry followed by the applications. Every Populate ends with ClearChangeFlags, so freshly
 * loaded values count as unchanged.
 */
using System;
using System.Data;
using System.Collections;

namespace SYMETRO.Entities
{
	
	public class ApplicationId : IIDEntity, IEntity, IValidateable, IIDCodeDescriptionEntity
	{
		public EntityAttribute AssociatedPersonsAttribute
		{
			get
			{
				// Set up with a contacts delegate only by the three-table Populate; after the
				// other Populate overloads it has no delegate.
				return associatedContactsForApplication;
			}

		}
		
		
		public string Description 
		{
			get 
			{
				return applicationReference.Value;
			}
			set 
			{
				applicationReference.Value = value;
			}
		}

		public string ApplicationStatus
		{
			get 
			{
				return applicationStatus.Value;
			}
		}

		public string Status
		{
			get 
			{
				return status.Value;
			}
		}


		public int ID
		{
			get 
			{
				return applicationId.Value;
			}
			set 
			{
				applicationId.Value = value;
			}
		}

		public FeesRegistrationDeposits RegistrationDeposits
		{
			get
			{
				return feesRegistrationDeposits;
			}
		}

		public IntegerAttribute ApplicationIdAttribute
		{
			get
			{
				return applicationId;
			}
		}

		public StringAttribute ApplicationReferenceAttribute
		{
			get
			{
				return applicationReference;
			}
		}

		public StringAttribute StatusAttribute
		{
			get
			{
				return status;
			}
		}

		public StringAttribute ApplicationStatusAttribute
		{
			get
			{
				return applicationStatus;
			}
		}

		/// <summary>
		/// Backs both ID and the explicit IIDCodeDescriptionEntity.ID, and its value is the key
		/// used to filter the child tables.
		/// </summary>
		private IntegerAttribute				applicationId = new IntegerAttribute(InformationDomainEnum.idFees);
		/// <summary>
		/// Backs Description, Code and ToString alike, so all three always read and write the same
		/// string.
		/// </summary>
		private StringAttribute					applicationReference = new StringAttribute(0, 120, InformationDomainEnum.idFees);
		private StringAttribute					applicationStatus = new StringAttribute(0, 120, default(InformationDomainEnum));
		private StringAttribute					status = new StringAttribute(0, 100, default(InformationDomainEnum));
		private FeesRegistrationDeposits feesRegistrationDeposits=new FeesRegistrationDeposits();
		/// <summary>
		/// Holds the contact rows matched to this application; getAssociatedContacts reads from it.
		/// </summary>
		private FeesPersons						associatedContactsWithApplication = new FeesPersons();
		EntityAttribute associatedContactsForApplication=new EntityAttribute(default(InformationDomainEnum));


		/// <summary>
		/// Standard constructor
		/// </summary>
		public ApplicationId()
			: base()
		{

		}

		/// <summary>
		/// Constructs a new application entity from a data table row
		/// </summary>
		public ApplicationId(DataRow row,DataTable table,DataTable contacts)
			: this()
		{
			Populate(row,table,contacts);
		}

		/// <summary>
		/// Binds only the four scalar columns, so the deposits and contacts stay empty and the
		/// contacts attribute gets no delegate.
		/// </summary>
		public ApplicationId(DataRow row)
			: this()
		{
			Populate(row);
		}

		/// <summary>
		/// Populates the values from a data table row
		/// </summary>
		public void Populate(DataRow dataRow,DataTable registraionDetails,DataTable associatedContact)
		{
			// applicationId must be bound before the two Select calls below, because their filter
			// strings are built from its value.
			SqlBinding.BindAttribute(dataRow, "application_id", applicationId);
			SqlBinding.BindAttribute(dataRow, "application_reference", applicationReference);
			SqlBinding.BindAttribute(dataRow, "status", status);
			SqlBinding.BindAttribute(dataRow, "application_status", applicationStatus);
			// Builds a filter such as "application_id = '42'" for ID 42 and hands the matching
			// deposit rows to the deposits collection.
			feesRegistrationDeposits.Populate(registraionDetails.Select("application_id = '"+applicationId.Value+"'"));

			DataRow[] associatedApplicantContact=associatedContact.Select("application_id = '"+applicationId.Value+"'");
			foreach(DataRow row in associatedApplicantContact)
			{
				// Each matching contact row goes to the collection one at a time, together with
				// the contact table's columns.
				associatedContactsWithApplication.Populate(row,associatedContact.Columns);
			}
			// The contacts attribute now gets its valid values from getAssociatedContacts.
			associatedContactsForApplication.ValidValuesDelegate =new AbstractCollectionReference (getAssociatedContacts);

			// Done after all binding, so UndoChanges and Changed treat the values just loaded as
			// the baseline.
			ClearChangeFlags();
		}
		private AbstractCollection getAssociatedContacts()
		{	
			// A new collection is built on each call, so it reflects the contacts held at that
			// moment.
			AbstractCollection associatedcontacts=new AbstractCollection();	
			foreach(FeesPerson contact in associatedContactsWithApplication.Value)
			{
				((IIDCodeDescriptionEntityCollection)associatedcontacts).Add(contact);
			}		
			return associatedcontacts;
		}

		
		/// <summary>
		/// Populate attributes from a specific row.
		/// </summary>
		public void Populate(DataRow dataRow,DataColumnCollection dataColumns) 
		{
			SqlBinding.BindAttribute(dataRow, "application_id", applicationId);
			SqlBinding.BindAttribute(dataRow, "application_reference", applicationReference);
			SqlBinding.BindAttribute(dataRow, "status", status);
			SqlBinding.BindAttribute(dataRow, "application_status", applicationStatus);
				
			ClearChangeFlags();
		}

		
		/// <summary>
		/// Populate attributes from just a datarow. 
		/// </summary>
		public void Populate(System.Data.DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "application_id", applicationId);
			SqlBinding.BindAttribute(dataRow, "application_reference", applicationReference);
			SqlBinding.BindAttribute(dataRow, "status", status);
			SqlBinding.BindAttribute(dataRow, "application_status", applicationStatus);
				
			ClearChangeFlags();
		}


		/// <summary>
		/// Clear all of the attribute change flags for the entity (recursively iterating through child entities)
		/// </summary>
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}


		/// <summary>
		/// Check all "Required" attributes are set (recursively iterating through child entities) 
		/// </summary>
		public bool Valid()
		{	
			return AbstractAttribute.Valid(this);
		}


		/// <summary>
		/// Convert the key attributes of the entity to a printable string
		/// </summary>
		public override string ToString()
		{		
			return Description;
		}


		/// <summary>
		/// Undo all attribute changes from the point in time the data was populated (recursively through child entities)
		/// </summary>
		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}


		/// <summary>
		/// Check for attributes which are flagged as being changed from the point in time the data was populated (recursively 
		/// through child entities) 
		/// </summary>
		public bool Changed()
		{
			// True if either this entity's attributes or the RegistrationDeposits collection
			// report a change.
			return AbstractAttribute.Changed(this)|| AbstractAttribute.Changed(RegistrationDeposits);
		}

		/// <summary>
		/// Read-only through the interface, and returns the same value as the public ID.
		/// </summary>
		int IIDCodeDescriptionEntity.ID
		{
			get
			{	
				return ID;
			}
		}

		public string Code
		{
			get
			{	
				return Description;
			}
			set
			{
				// Setting Code overwrites Description, because both use applicationReference.
				Description = value;
			}
		}
	}




	public class ApplicationIds : ListAttribute
	{
		public EntityAttribute ApplicationAttribute
		{
			get
			{
				// Has no valid-values delegate until one of the Populate overloads has run.
				return Applications;
			}

		}

		private EntityAttribute Applications=new EntityAttribute(default(InformationDomainEnum)); 
		public ApplicationIds() : base(default(InformationDomainEnum))
		{

		}

		public void Populate(DataTable applicationTable,DataTable registrationDepositTable,DataTable associatedContacts)
		{
			// Emptied first, so calling Populate again replaces the list instead of adding to it.
			this.Value.Clear();
			ApplicationId application;
			foreach(DataRow dataRow in applicationTable.Rows)
			{		
				application = new ApplicationId(dataRow,registrationDepositTable,associatedContacts);
				this.Add(application);
			}
			getAllApplications();
		}
		public void Populate(DataTable applicationTable)
		{
			this.Value.Clear();
			ApplicationId application;
			foreach(DataRow dataRow in applicationTable.Rows)
			{		
				application = new ApplicationId(dataRow);
				this.Add(application);
			}
			getAllApplications();
		}

		private void getAllApplications()
		{
			// The delegate rebuilds its collection on every call, so later Add calls show up in
			// it.
			Applications.ValidValuesDelegate=new AbstractCollectionReference (getCollectionOfApplication);
		}
		private AbstractCollection getCollectionOfApplication()
		{
		
			// A placeholder with ID -1 and the text "None" is always placed first in the
			// collection.
			ApplicationId nullApplicationId=new ApplicationId();
			nullApplicationId.Code="None";
			nullApplicationId.ID=-1;
			nullApplicationId.Description="None";
			AbstractCollection applications=new AbstractCollection();	
			if(!applications.ExistsID(nullApplicationId.ID)) 
							((IIDCodeDescriptionEntityCollection)applications).Add(nullApplicationId);

			foreach(ApplicationId application in this.Value)
			{
				// Applications are compared by Description, so only the first one with a given
				// text is kept; for example, of IDs 5 and 7 that share a reference, only 5 appears
				// if it comes first.
				if(!applications.ExistsDescription(application.Description))
				    ((IIDCodeDescriptionEntityCollection)applications).Add(application);
			}
			return applications;
		}

		protected override System.Collections.IList createEmptyList()
		{
			// Supplies the ArrayList that backs Value for Add and Clear.
			return new ArrayList();
		}
		public void Add(ApplicationId application)
		{
			this.Value.Add(application);
		}


	}

}
