using System;
using System.Collections;
using System.Data;
using System.Xml;

namespace SYMETRO.Entities
{
	#region Telephone

	/// <summary>
	/// Provides Telephone functionality
	/// </summary>
	public class Telephone : IBasicSingularEntity, IIDCodeDescriptionEntity, IEntity, IValidateable, EntityDataSetMapper.IGetAttributes
	{
		#region Telephone private fields.

		// this is a reference to the telephone attributes set up in the constructor
		private AttributesCollection telattributes;
		internal TelephoneState state;

		private StringAttribute description = new StringAttribute(0,100);
		private StringAttribute code = new StringAttribute(0,100);
		private IntegerAttribute id = new IntegerAttribute();
		private IntegerAttribute personID = new IntegerAttribute(0, default(InformationDomainEnum));
		private StringAttribute number = new StringAttribute(1,20);
		private EntityAttribute main = new EntityAttribute( default(InformationDomainEnum), new AbstractCollectionReference(TelephoneMainCollection.GetValues));
		private EntityAttribute primary = new EntityAttribute( default(InformationDomainEnum), new AbstractCollectionReference(TelephonePrimaryCollection.GetValues));
		private StringAttribute notes = new StringAttribute(0,60);
		protected EntityAttribute location = new EntityAttribute( default(InformationDomainEnum), new AbstractCollectionReference(PersonCache.GetTelephoneLocations));
		private EntityAttribute device = new EntityAttribute( default(InformationDomainEnum), new AbstractCollectionReference(PersonCache.GetTelephoneDevices));

		
		private static readonly string COLUMN_PERSON_ID = "person_id";
		private static readonly string COLUMN_PHONE_ID = "telephone_id";
		private static readonly string COLUMN_DEVICE = "device";
		private static readonly string COLUMN_LOCATION = "location";
		private static readonly string COLUMN_NUMBER = "number";
		private static readonly string COLUMN_MAIN = "main";
		private static readonly string COLUMN_PRIMARY = "primary";
		private static readonly string COLUMN_NOTES = "notes";
		private static readonly string COLUMN_STATUS = "status";

		#endregion Telephone private fields.

		#region Constructors

		/// <summary>
		/// Default constructor - sets up the attributes collection.
		/// </summary>
		/// 
		public Telephone()
		{
			telattributes = new AttributesCollection(this);

			// Set up the defaults with no effect on the attributes change flags
			MainAttribute.Value = TelephoneMainCollection.GetValues().ItemByCode("T");
			state = TelephoneState.New;

			// Set the appropriate attributes as required 
			main.Required = true;
			primary.Required = true;
			this.location.Required = true;
			this.device.Required = true;

			setAttributeDescriptions();
		}

		/// <summary>
		/// Construct a Telephone from a row retrieved through Person_Get
		/// </summary>
		/// <param name="row">A DatRow</param>
		public Telephone( DataRow row ) : this()
		{
			SqlBinding.BindAttribute( row, "telephone_id", id );
			SqlBinding.BindAttribute( row, "person_id", personID );
			// we don't expect any null values in the FK Devices and Location
			SqlBinding.BindAttribute( row, "device", device , new CodeDescriptionEntity( -1, "XXX", "XXXXXXXXXX"));
			SqlBinding.BindAttribute( row, "location", location , new CodeDescriptionEntity( -1, "XXX", "XXXXXXXXXX"));
			SqlBinding.BindAttribute( row, COLUMN_NUMBER, number );
			// Ok, Main and Primary must be set to a value
			SqlBinding.BindAttribute( row, COLUMN_MAIN, main , new CodeDescriptionEntity( -1, "XXX", "XXXXXXXXXX"));
			SqlBinding.BindAttribute( row, COLUMN_PRIMARY, primary , new CodeDescriptionEntity( -1, "XXX", "XXXXXXXXXX"));
			SqlBinding.BindAttribute( row, "notes", notes );
			// Clearing the flags after binding sets state to Unchanged, overriding the New set by
			// the default constructor.
			ClearChangeFlags();
			setAttributeDescriptions();
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="source">The Telephone to copy.</param>
		public Telephone( Telephone source ) : this () // (Uses default constructor)
		{
			//Clone the attribute values
			this.TelAttributes.CloneValues(source.TelAttributes);
			// The source State is read through the property, so a computed Updated is copied as an
			// explicit state.
			this.state = source.State;
			setAttributeDescriptions();
		}

		#endregion Constructors

		#region Public methods
		/// <summary>
		/// Set the Information Domain of the whole entity from a person page.
		/// </summary>
		/// <param name="informationDomainEnum">The Information Domain enumerator for the attributes of this entity.</param>
		public void setInformationDomain(InformationDomainEnum informationDomainEnum)
		{
			this.NumberAttribute.InformationDomain = informationDomainEnum;
			this.NotesAttribute.InformationDomain = informationDomainEnum;
			this.DeviceAttribute.InformationDomain = informationDomainEnum;
			this.LocationAttribute.InformationDomain = informationDomainEnum;
			this.MainAttribute.InformationDomain = informationDomainEnum;
			this.PrimaryAttribute.InformationDomain = informationDomainEnum;
		}
		#endregion Public methods

		#region Public properties
		#region IDs

		/// <summary>
		/// The IntegerAttribute object for the Telephone's ID 
		/// </summary>
		public IntegerAttribute IDAttribute
		{
			get{ return id; }
		}

		/// <summary>
		/// The IntegerAttribute object for the Telephone's PersonID 
		/// </summary>
		public IntegerAttribute PersonIDAttribute
		{
			get{ return personID; }
		}
		#endregion IDs

		#region Devices and Locations

		/// <summary>
		/// The EntityAttribute object for the Telephone Device 
		/// </summary>
		public EntityAttribute DeviceAttribute
		{
			get{ return device; }
		}

		/// <summary>
		/// The EntityAttribute object for the Telephone's Location 
		/// </summary>
		public EntityAttribute LocationAttribute
		{
			get{ return location; }
		}
		#endregion Device and Locations
		#region Strings

		/// <summary>
		/// The StringAttribute object for the Telephone's Number 
		/// </summary>
		public StringAttribute NumberAttribute
		{
			get{ return number; }
			set{ number = value; }
		}

		/// <summary>
		/// The EntityAttribute for the Telephone's Main 
		/// </summary>
		public EntityAttribute MainAttribute
		{
			get{ return main; }
		}

		/// <summary>
		/// The EntityAttribute for the Telephone's Primary
		/// </summary>
		public EntityAttribute PrimaryAttribute
		{
			get{ return primary; }
		}

		/// <summary>
		/// The StringAttribute for the Notes 
		/// </summary>
		public StringAttribute NotesAttribute
		{
			get{ return notes; }
		}
		#endregion Strings

		#region Public Values
		/// <summary>
		/// Gets/Sets the Telephone Desciption 
		/// </summary>
		public string Description
		{
			get{ return description.Value; }
			set{ description.Value = value; }
		}

		/// <summary>
		/// Gets the Telephone Code 
		/// </summary>
		public string Code
		{
			get{ return code.Value; }
		}

		/// <summary>
		/// Gets the Telephone ID, holding it in a Int 
		/// </summary>
		public int ID
		{
			get{ return id.Value; }
		}

		/// <summary>
		/// Gets/Sets the Telephone PersonID, holding it in a Int 
		/// </summary>
		public int PersonID
		{
			get{ return personID.Value; }
			set{ personID.Value = value; }
		}

		/// <summary>
		/// Gets the Telephone Device, holding it in a TelephoneDevice object, which contains code, 
		/// decription and ID 
		/// </summary>
		public TelephoneDevice Device
		{
			get{ return device.Value as TelephoneDevice; }
		}

		/// <summary>
		/// Gets the Telephone Location, holding it in a TelephoneLocation object, which contains code, 
		/// decription and ID 
		/// </summary>
		public TelephoneLocation Location
		{
			get{ return location.Value as TelephoneLocation; }
		}

		/// <summary>
		/// Gets/Sets the Telephone Number 
		/// </summary>
		public string Number
		{
			get{return number.Value; }
			set{ number.Value = value; }
		}

		/// <summary>
		/// Gets/Sets the Telephone Main, holding it in a CodeDescriptionEntity, which is 
		/// basically the same as the base class except Code and Description are not read 
		/// only 
		/// </summary>
		public CodeDescriptionEntity Main
		{
			get{ return main.Value as CodeDescriptionEntity; }
			set{ main.Value = value; }
		}

		/// <summary>
		/// Gets/Sets the Telephone Primary, holding it in a CodeDescriptionEntity, which is 
		/// basically the same as the base class except Code and Description are not read 
		/// only 
		/// </summary>
		public CodeDescriptionEntity Primary
		{
			get{ return primary.Value as CodeDescriptionEntity; }
			set{ primary.Value = value; }
		}

		/// <summary>
		/// Gets the Notes available for the telephone 
		/// </summary>
		public string Notes
		{
			get{ return notes.Value; }
		}
		#endregion Public Values
		/// <summary>
		/// Gets the Telephone's AttributesCollection, so that it can be iterated during whole entity 
		/// validation or loaded into a GUI attribute collection for populating 
		/// 
		/// </summary>
		public AttributesCollection TelAttributes 
		{ 
			get { return telattributes; } 
			// don't let user change this after it's been created
		}
		#endregion Public properties

		#region DataColumn/Row Utilities

		/// <summary>
		/// Method to populate the data to its internal attributes .
		/// </summary>
		/// <param name="dataRow">The DataRow containing the data to be populated.</param>
		public void Populate( DataRow dataRow )
		{
			SqlBinding.BindAttribute( dataRow, COLUMN_PHONE_ID, id );
			SqlBinding.BindAttribute( dataRow, COLUMN_PERSON_ID, personID );
			SqlBinding.BindAttribute( dataRow, COLUMN_DEVICE, device );
			SqlBinding.BindAttribute( dataRow, COLUMN_LOCATION, location );
			SqlBinding.BindAttribute( dataRow, COLUMN_NUMBER, number );
			SqlBinding.BindAttribute( dataRow, COLUMN_MAIN, main );
			SqlBinding.BindAttribute( dataRow, COLUMN_PRIMARY, primary );
			SqlBinding.BindAttribute( dataRow, COLUMN_NOTES, notes );
			ClearChangeFlags();
		}

		/// <summary>
		/// Method to populate the data to its internal attributes .
		/// </summary>
		/// <param name="dataRow">The DataRow containing the data to be populated.</param>
		/// <param name="dataColumns">The collections of the DataColumn to be populated.</param>
		public void Populate( DataRow dataRow, DataColumnCollection dataColumns )
		{
			SqlBinding.BindAttribute( dataRow, COLUMN_PHONE_ID, id );
			SqlBinding.BindAttribute( dataRow, COLUMN_PERSON_ID, personID );
			SqlBinding.BindAttribute( dataRow, COLUMN_DEVICE, device );
			SqlBinding.BindAttribute( dataRow, COLUMN_LOCATION, location );
			SqlBinding.BindAttribute( dataRow, COLUMN_NUMBER, number );
			SqlBinding.BindAttribute( dataRow, COLUMN_MAIN, main );
			SqlBinding.BindAttribute( dataRow, COLUMN_PRIMARY, primary );
			SqlBinding.BindAttribute( dataRow, COLUMN_NOTES, notes );
			ClearChangeFlags();
		}

		#endregion DataColumn/Row Utilities

		#region State handling

		/// <summary>
		/// Sets the ChangeFlag of all attributes to be false 
		/// </summary>
		public void ClearChangeFlags()
		{
			// This also resets an explicit state such as New or Deleted back to Unchanged.
			AbstractAttribute.ClearChangeFlags(this);
			state = TelephoneState.Unchanged;
		}

		/// <summary>
		/// The status of the Telephone. It will base this on any explicity set state, else it will calculate 
		/// whether any of the attributes have changed. 
		/// 
		/// If the user has told the Telephone to set its state to be something 
		/// besides TelephoneState.Unchanged then this explicit setting will take precedence over the 
		/// Telephone calculating what the state should be by looking at the state of its attribute 
		/// collection. 
		/// 
		/// </summary>
		public virtual TelephoneState State 
		{ 
			get
			{
				// has the telephone state been explicitly set to anything but unchanged
				if (TelephoneState.Unchanged != state) 
					return state;

				// otherwise get the telephones state from checking its attributes
				foreach(AbstractAttribute attr in TelAttributes )
					if(attr.Changed()) 
						return TelephoneState.Updated;

				return state;

			}
			set{state = value;}
		}

		// converse the state to the xml code accordingly
		protected string StateToString()
		{
			switch (this.State)
			{
				// The single letters are the status codes written into save and export XML.
				case TelephoneState.Deleted: return "D";
				case TelephoneState.New: return "I";
				case TelephoneState.Updated: return "U";
				case TelephoneState.Unchanged: return "N";
				default: return "";
			}
		}
		/// <summary>
		/// Sets state to TelephoneState.Deleted 
		/// 
		/// </summary>
		public void Delete()
		{
			state = TelephoneState.Deleted;
		}
		#endregion State handling

		#region Validation

		/// <summary>
		/// Determines validity of the entity From within the Telephones perspective. 
		/// 
		/// </summary>
		/// <param name="errors">A populated ValidationErrors collection will be passed in from the client. The 
		/// errors will be added to it if invalid 
		/// </param>
		/// <returns>If valid, true 
		/// </returns>
		public bool Valid(ValidationErrors errors)
		{
			// Only attribute rules are checked here; the one-main and one-primary rules live in
			// TelephoneCollection.
			return AbstractAttribute.Valid( this, errors );
		}

		/// <summary>
		/// Determines validity of an the entity using no messaging passback. 
		/// 
		/// This simply returns true/false but produces no validation messages. 
		/// 
		/// Validate() or Valid(ValidationErrors errors) should be used 
		/// instead of this methood. 
		/// 
		/// </summary>
		/// <returns>If valid, true 
		/// </returns>
		public bool Valid()
		{
			return AbstractAttribute.Valid( this );
		}

		/// <summary>
		/// Returns validation messages produced when attributes of the Telephone are 
		/// checked for validity 
		/// </summary>
		/// <returns>A populated ValidationErrors collection 
		/// </returns>
		public ValidationErrors Validate()
		{
			ValidationErrors errors = new ValidationErrors();
			foreach(AbstractAttribute attribute in TelAttributes)
				if(!attribute.Valid()) 
					errors.Add(new ValidationError(string.Format(attribute.ValidationFailureDescription, TelAttributes.GetName(attribute)), ""));
			return errors;
		}
		#endregion Loading

		#region Changed

		/// <summary>
		/// Determines whether the Telephone or any of its attributes have been changed during the life 
		/// of this instance 
		/// </summary>
		/// <returns>If changed, true 
		/// </returns>
		public bool Changed()
		{
			return AbstractAttribute.Changed( this );
		}

		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}
		#endregion Changed

		#region Xml Stuff
		/// <summary>
		/// build an xml content from the object
		/// </summary>
		/// <param name="document">An XML document</param>
		/// <returns>An XML node</returns>
		public virtual XmlElement ToXml(XmlDocument document)
		{						
			XmlElement phone = document.CreateElement("phone");

			// only output the details when the information domain may be viewed
			if (!Cache.InformationDomains.ViewPermitted( this.DeviceAttribute.InformationDomain)) 
				return phone;
			System.Xml.XmlElement elem = null;
			// always do the person ID
			elem = document.CreateElement("person_id"); 
			elem.InnerText = this.PersonID.ToString();	
			phone.AppendChild(elem);

			// always do the telephone ID
			elem = document.CreateElement("telephone_id"); 
			elem.InnerText = this.ID.ToString();	
			phone.AppendChild(elem);

			// device
			elem = document.CreateElement("device"); 
			// Device, Location and Main are read directly and throw if unset; only Primary has a
			// fallback of "F".
			elem.InnerText = this.Device.Code;	
			phone.AppendChild(elem);

			// location
			elem = document.CreateElement("location"); 
			elem.InnerText = this.Location.Code;	
			phone.AppendChild(elem);

			// number
			elem = document.CreateElement("number"); 
			elem.InnerText = this.Number;	
			phone.AppendChild(elem);

			// get the main 
			elem = document.CreateElement("main"); 
			elem.InnerText = this.Main.Code;	
			phone.AppendChild(elem);

			// get the primary 
			elem = document.CreateElement("primary"); 
			elem.InnerText = Primary==null ? "F" : this.Primary.Code;	
			phone.AppendChild(elem);

			// get the notes 
			elem = document.CreateElement(COLUMN_NOTES); 
			elem.InnerText = this.Notes;	
			phone.AppendChild(elem);

			// status
			elem = document.CreateElement(COLUMN_STATUS); 
			elem.InnerText = this.StateToString();	
			phone.AppendChild(elem);
			return phone;
		}

		/// <summary>
		/// Build database save XML for the telephone if it needs to be saved.
		/// </summary>
		/// <param name="xmlParameter">The xml paramater object that store all required fields metadata.</param>
		public void BuildTelephoneSaveXML(DatabaseXMLParameter xmlParameter)
		{
			// check the change state of the object
			if (this.State!=TelephoneState.Unchanged)
			{
				// and append a new element of the object
				if (this.State != TelephoneState.Deleted)
				{							
					xmlParameter.AppendData(ID,
						PersonID,
						Device,
						Location,
						Number,
						Main,
						Primary,
						NotesAttribute.IsNull ? null : Notes,
						this.StateToString());
				}
				else
				{
					// A deleted telephone sends only its ID and the delete status; every other
					// column is null.
					xmlParameter.AppendData(ID,
						null,
						null,
						null,
						null,
						null,
						null,
						null,
						this.StateToString());
				}
			}
		}

		/// <summary>
		/// Method to return an array of column names order by the fields in which needs to save.
		/// </summary>
		/// <returns>String[]</returns>
		public static string[] GetSaveXMLColumnNames()
		{
			// This order must match the argument order of both AppendData calls in
			// BuildTelephoneSaveXML.
			return new string[]{COLUMN_PHONE_ID, 
								   COLUMN_PERSON_ID, 
								   COLUMN_DEVICE,
								   COLUMN_LOCATION,
								   COLUMN_NUMBER,
								   COLUMN_MAIN,
								   COLUMN_PRIMARY,
								   COLUMN_NOTES,
								   COLUMN_STATUS};
		}

		#endregion Xml Stuff

		/// <summary>
		/// Set Main property from the object value
		/// </summary>
		public void SetMain() 
		{
			Main = (CodeDescriptionEntity) TelephoneMainCollection.GetMain();
		}

		/// <summary>
		/// Set secondary property from the object value
		/// </summary>
		public void SetSecondary() 
		{
			// Secondary is stored on the Main attribute; primary is a separate attribute.
			Main = (CodeDescriptionEntity) TelephoneMainCollection.GetSecondary ();
		}

		/// <summary>
		/// Set the primary property from the object value
		/// </summary>
		public void SetPrimary ()
		{
			Primary = (CodeDescriptionEntity) TelephonePrimaryCollection.GetPrimary();
		}

		/// <summary>
		/// Set the non-primary property from the object value
		/// </summary>
		public void SetNonPrimary ()
		{
			Primary = (CodeDescriptionEntity) TelephonePrimaryCollection.GetNonPrimary();
		}
		/// <summary>
		/// Method to set the telephone read-only.
		/// </summary>
		public void SetReadOnly()
		{
			// Works on a new AttributesCollection built over this object rather than on
			// telattributes.
			AttributesCollection entityAttributes = new AttributesCollection(this);
			entityAttributes.SetAllReadOnly(true);
		}

		/// <summary>
		/// Method to replace the phone number value of the invalid char
		/// </summary>
		/// <param name="str">The value of a phone number input by the user.</param>
		/// <returns>The replacing string</returns>
		public string ReplaceInvalidChar(string str)
		{
			// Removes these two characters from the number; throws if str is null.
			str = str.Replace("¬", "");
			str = str.Replace("£", "");
			return str;
		}

		// set the attribute description
		private void setAttributeDescriptions()
		{
			this.DeviceAttribute.Description = "Device";
			this.LocationAttribute.Description = "Location";
			this.NumberAttribute.Description = "Number";
			this.MainAttribute.Description = "Main";
			this.PrimaryAttribute.Description = "Primary";
			this.NotesAttribute.Description = "Notes";
		}

		/// <summary>
		/// Method to get all attributes of the object.
		/// </summary>
		/// <returns>AbstractAttribute[] </returns>
		public AbstractAttribute[] Attributes()
		{
			return new AbstractAttribute[]
			{
				this.DeviceAttribute,
				this.LocationAttribute,
				this.NumberAttribute,
				this.MainAttribute,
				this.PrimaryAttribute,
				this.NotesAttribute
			};
		}
	}
	#endregion Telephone

	#region TelephoneCollection
	/// <summary>
	/// Encapsulation of a collection of Telephones 
	/// </summary>
	public class TelephoneCollection : ListAttribute
	{
		/// <summary>
		/// Main and primary are both flagged by the code "T"; home location is "H".
		/// </summary>
		const string TELEPHONE_IS_MAIN = "T";
		const  string TELEPHONE_IS_PRIMARY = "T";
		const string TELEPHONE_LOCATION_HOME = "H";
		#region TelephoneCollection constructors

		/// <summary>
		/// Base constructor that will create the collection shell for populating 
		/// 
		/// </summary>
		protected override IList createEmptyList()
		{ 
			return new ArrayList();	
		}	

		public TelephoneCollection(InformationDomainEnum domain) : base( domain ) {}

		/// <summary>
		/// Populating constructor. Will take a datatable and use it to populate its attributes 
		/// </summary>
		/// <param name="table">A data table to use for population 
		/// </param>
		public TelephoneCollection(DataTable table, InformationDomainEnum domain) : base( domain )
		{
			Load(table, domain);
		}

		#endregion TelephoneCollection constructors

		#region Public methods

		/// <summary>
		/// Overloads IList method to handle changed state.
		/// </summary>
		/// <param name="item">A telephone to add to the collection.</param>
		/// <returns>The added telephone.</returns>
		public int Add(Telephone item)
		{
			return Value.Add(item);
		}

		/// <summary>
		/// Overloads IList method to handle changed state.
		/// </summary>
		/// <param name="item">A telephone to remove from the collection.</param>
		public void Remove(Telephone item)
		{
			Value.Remove(item);
		}

		/// <summary>
		/// Method to return the IndexOf value of the particular Telepone
		/// </summary>
		/// <param name="item">An instance of Telephone</param>
		/// <returns>The value of the Index</returns>
		public int IndexOf(Telephone item)
		{
			return Value.IndexOf(item);
		}

		/// <summary>
		/// Method to return the index of the telephone with the given ID.
		/// </summary>
		/// <param name="telephoneID">The telephone ID to look for.</param>
		/// <returns>The index of the telephone if found, -1 otherwise.</returns>
		public int IndexOf(int telephoneID)
		{
			foreach (Telephone telephone in Value)
			{
				if (telephoneID == telephone.ID)
					return Value.IndexOf(telephone);
			}
			return -1;
		}

		/// <summary>
		/// Method to get the particular object in the collection .
		/// </summary>
		/// <param name="itemIndex">The value of index of the collection</param>
		/// <returns>A Telephone instance if object is found in the collection, null otherwise.</returns>
		public Telephone Item ( int itemIndex )
		{
			return Value[itemIndex] as Telephone ;
		}

		/// <summary>
		/// Populates the TelephoneCollection, using the incoming datatable. 
		/// 
		/// This load function treats the incoming data table as if they are columns as created by the 4GL 
		/// table function Person_Data_tlf_Get 
		/// 
		/// </summary>
		/// <param name="table">A table (from a stored proc call or populated table) conforming to the format 
		/// as created by Person_Data_tlf_Get 
		/// </param>
		public void Load(DataTable table, InformationDomainEnum domain)
		{
			Value.Clear();
			foreach(DataRow dr in table.Rows)
			{
				Telephone t = new Telephone();
				t.setInformationDomain (domain);
				t.Populate(dr);
				this.Add(t);
			}
		}

		/// <summary>
		/// Populates the TelephoneCollection, using the incoming data rows. 
		/// </summary>
		/// <param name="rows">A list DataRow (from a stored proc call or populated table) conforming to the format 
		/// as created by Person_Data_tlf_Get 
		/// </param>
		/// <param name="domain">The owning information domain of this entity.</param>
		public void Load(DataRow[] rows, InformationDomainEnum domain)
		{
			Value.Clear();
			foreach(DataRow dr in rows)
			{
				Telephone t = new Telephone();
				t.setInformationDomain (domain);
				t.Populate(dr);
				this.Add(t);
			}
		}

		/// <summary>
		/// Populates the TelephoneCollection, using the incoming datatable. 
		/// </summary>
		/// <param name="table">A table (from a stored proc call or populated table) conforming to the format 
		/// as created by the sprocs PersonTelephone_Get or PersonTelephone_GetForPerson 
		/// </param>
		public void Load(DataTable table)
		{
			Value.Clear();
			foreach(DataRow dataRow in table.Rows)
				this.Add(new Telephone(dataRow));
		}

		/// <summary>
		/// Method to mark telephone as deleted or remove it.
		/// </summary>
		/// <param name="telephone">	A telephone to delete.</param>
		public void Delete(Telephone telephone)
		{
			// if the telephone object state is new then remove it from the collection
			// else set the state to Deleted
			if (TelephoneState.New == telephone.State)
				Remove(telephone);
			else
				telephone.Delete();
		}

		/// <summary>
		/// The state of the TelephoneCollection. Updated if any telephone is not unchanged, 
		/// meaning some work is required, Unchanged otherwise.
		/// </summary>
		public TelephoneState State
		{
			get
			{
				foreach (Telephone telephone in Value)
				{
					if (TelephoneState.Unchanged != telephone.State)
						return TelephoneState.Updated;
				}
				return TelephoneState.Unchanged;
			}
		}

		/// <summary>
		/// Generates a unique telephone ID which can be supplied when adding a Telephone to the collection 
		/// 
		/// </summary>
		/// <returns>A unique ID 
		/// </returns>
		public int GenerateUniqueID()
		{
			// Temporary IDs are negative, starting at -1, so they cannot clash with stored
			// positive IDs; e.g. with -1 and -2 in use, -3 is returned.
			for(int index = -1; index > int.MinValue; index--)
			{
				// Get the compare value
				int compareID = index;
				
				// derive the Index of this value.
				if (IndexOf (compareID) < 0 )
					return compareID;
			}
			throw new Exception("Unique telephone ID cannot be generated");
		}

		/// <summary>
		/// Returns the XML representation of the collection.
		/// </summary>
		/// <returns>System.Xml.XmlElement object referenced by System.Xml.XmlNode.FirstChild.</returns>
		public XmlElement ToXml(XmlDocument document)
		{
			XmlElement xmlTelephones = document.CreateElement("phones");

			foreach (Telephone telephone in Value)
			{
				xmlTelephones.AppendChild(telephone.ToXml(document));
			}

			return xmlTelephones;
		}

		/// <summary>
		/// Method to save telephones.
		/// </summary>
		public string GetTelephonesSaveXML()
		{          
            DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();

            foreach (Telephone telephone in Value)
                telephone.BuildTelephoneSaveXML(xmlParameter);

            return xmlParameter.XMLContent(Telephone.GetSaveXMLColumnNames());
		}
		#endregion Public methods

		#region Validity

		/// <summary>
		/// Determines if the Telephones are clean to go! Instructs the attributes of each 
		/// Telephone to check its own validity. 
		/// 
		/// Validate() should be used 
		/// instead of this method. 
		/// 
		/// </summary>
		/// <returns>If clean, return true 
		/// </returns>
		public override bool Valid()
		{
			// base checks for the visibility of the collection
			// if TelePhone collection is not visible then bale out immediately 
			if (!base.Visible)
				return true;

			// The description holds only the last failure, since each check runs only while ok is
			// still true.
			ValidationFailureDescription = "";
			bool ok = true;
			int mainNumberCount = 0;
			int primaryNumberCount = 0;
			
			ValidationErrors errors = new ValidationErrors();

			foreach(Telephone telephone in Value)
			{
				if (telephone.State != TelephoneState.Deleted)
				{
					ok = telephone.Valid(errors);
					if (!ok)
					{
						// Only the first error is shown, and validation stops at the first invalid
						// telephone.
						Cache.StatusMessage(errors.Item(0).Message, UserMessageEventEnum.ForegroundWarning);
						return false;
					}
					else  // validate the new value of the telephone
					{
						// Only telephones whose device code is "T" count toward the one-main
						// limit, whereas primary counts across all devices.
						if( String.Compare( telephone.Device.Code, "T", true) == 0 &&
							String.Compare( telephone.Main.Code, TELEPHONE_IS_MAIN, true) == 0)
							mainNumberCount++;

							if( String.Compare( telephone.Primary.Code, TELEPHONE_IS_PRIMARY, true) == 0)
								primaryNumberCount++;

					}
				}
			}
			if (ok && mainNumberCount > 1)
			{
                ok = false;
				ValidationFailureDescription = "More than one daytime telephone defined";
			}
			if (ok && primaryNumberCount > 1)
			{
                ok = false;
				ValidationFailureDescription = "More than one primary telephone defined";
			}
			return ok;
		}

		/// <summary>
		/// Call the method to undo all the changes
		/// </summary>
		public override void UndoChanges()
		{
			//Call the method to undo the changes of the TelephoneCollection
			base.UndoChanges();

			//Call the method to undo the changes of the telephone
			foreach (Telephone t in this.Value)
				t.UndoChanges();
		}

		/// <summary>
		/// Determine if the Telephones are clean to go! Instructs the attributes of each 
		/// Telephone to check its own validity. If the Telephone finds them not-valid, 
		/// messages will be added to the ValidationErrors collection. 
		/// </summary>
		/// <returns>A populated errors collection.
		/// </returns>
		public ValidationErrors Validate()
		{
			bool ok = true;
			int mainNumberCount = 0;
			int primaryNumberCount = 0;
            ValidationErrors errors = new ValidationErrors();

            // base checks for the visibility of the collection
            // if TelePhone collection is not visible then bale out immediately 
			if (!base.Visible)
				return errors;

			foreach(Telephone telephone in Value)
			{
				if (TelephoneState.Deleted != telephone.State)
				{
					// Unlike Valid(), this collects errors from every telephone instead of
					// stopping at the first.
					errors.Add(telephone.Validate());

					if (telephone.Device!=null)
					{
						if( String.Compare( telephone.Device.Code, "T", true) == 0 &&
							telephone.Main != null &&
							String.Compare( telephone.Main.Code, TELEPHONE_IS_MAIN, true) == 0)
							mainNumberCount++;
					}
					if (telephone.Primary != null && 
						String.Compare(telephone.Primary.Code, TELEPHONE_IS_PRIMARY, true) == 0)
						primaryNumberCount++;
				}
			}
			
			if (1 < mainNumberCount)
			{
				errors.Add(new ValidationError("More than one daytime telephone defined", ""));
			}
			if (1 < primaryNumberCount)
				errors.Add(new ValidationError("More than one primary telephone defined", ""));
			
			// The pairwise main/secondary pass below runs only when no errors were found.
			if(errors.Count > 0)
				return errors;

			// Loop through the telephone list
			for (int parentIndex = 0; parentIndex < Value.Count; parentIndex++)
			{
				Telephone parent = Value[parentIndex] as Telephone;
				// if the telephone isn't one that has been deleted....
				if (parent != null && parent.State != TelephoneState.Deleted)
				{
					// Loop through it against the remaining collection
					for(int childIndex = parentIndex+1; ok && childIndex < Value.Count; childIndex++)
					{
						Telephone child = Value[childIndex] as Telephone;
						// If a later telephone is also main with the same main code and device, 
						// the child is set to be MAIN and the parent to be SECONDARY 
						if (child != null && child.State != TelephoneState.Deleted && child.Main.Code == TELEPHONE_IS_MAIN 
							&& parent.Main.Code == child.Main.Code
							&& parent.Device.ID == child.Device.ID)
						{
							child.SetMain();
							parent.SetSecondary();
							ok = false;
						}
					}
				}
			}
			return errors;
		}
		#endregion Validity

		#region Telephone methods

		/// <summary>
		/// Method to get the main home phone.
		/// </summary>
		/// <returns>A main home telephone if found, empty telephone object otherwise.</returns>
		public Telephone GetMainHome()
		{
			foreach (Telephone telephone in Value)
			{
				// if the telephone is main and its location is home telephone
				if (telephone.Main.Code == TELEPHONE_IS_MAIN &&
					telephone.Location.Code == TELEPHONE_LOCATION_HOME)
					return telephone;
			}
			// Callers get a new default Telephone rather than null when no main home phone exists.
			return new Telephone();
		}

		/// <summary>
		/// Return the object set as Main.
		/// </summary>
		/// <returns>The Telephone object if it is there, a blank Telephone otherwise</returns>
		public Telephone GetMainPhone()
		{
			foreach (Telephone telephone in Value)
			{
				
				// if the telephone is main
				if (telephone.Main.Code == TELEPHONE_IS_MAIN)
					return telephone;
			}
			return new Telephone();		// Return blank Telephone 
		}

        /// <summary>
        /// Return the Telephone set as Primary.
        /// </summary>
        /// <returns>The Telephone object if it is there, null otherwise</returns>
        public Telephone GetPrimaryPhone()
        {
            foreach (Telephone telephone in Value)
            {
                
                // if the telephone is primary
                if (telephone.Primary.Code == TELEPHONE_IS_PRIMARY)
                    return telephone;
            }
            // Unlike GetMainPhone, this returns null when nothing matches.
            return null;
        }

		/// <summary>
		/// Sets or resets main for the telephone.
		/// </summary>
		/// <param name="mainTelephone">The main telephone, it is the same as the telephone to be set the main value.</param>
		public void SetMainPhone(Telephone mainTelephone)
		{
			// The chosen phone is set first, then every other non-deleted phone on the same device
			// code is made secondary.
			mainTelephone.SetMain();
			// make sure that the other telephone is resetting the main status
			for (int i = 0; i < Value.Count; i++)
			{
				Telephone telephone = Value[i] as Telephone;
				// if it isn't deleted and it is another telephone with the same device
				if (telephone.State != TelephoneState.Deleted && 
					(telephone != mainTelephone &&
					String.Compare(telephone.Device.Code, mainTelephone.Device.Code, true) == 0))
					telephone.SetSecondary();
			}
		}

		/// <summary>
		/// Sets or resets the primary value
		/// </summary>
		/// <param name="primaryTelephone">The Telephone object to set the primary</param>
		public void SetPrimaryPhone(Telephone primaryTelephone)
		{
			primaryTelephone.SetPrimary();
			for (int i = 0; i < Value.Count; i++)
			{

				Telephone telephone = Value[i] as Telephone;
				// if it isn't deleted and it is another telephone from the list
				if (telephone.State != TelephoneState.Deleted && telephone != primaryTelephone)
					telephone.SetNonPrimary();
			}
		}

		/// <summary>
		/// Clear the primary phone
		/// </summary>
		public void ClearPrimaryPhone()
		{

			foreach (Telephone telephone in Value)
			{
				// if it isn't deleted
				if (telephone.State != TelephoneState.Deleted)
					telephone.SetNonPrimary();
			}
		}

		/// <summary>
		/// Replace invalid char in the telephone's number if exists.
		/// </summary>
		public void ReplaceInvalidChar()
		{
			foreach (Telephone telephone in Value)
			{
				// Throws if any telephone's Number is null.
				telephone.Number = telephone.ReplaceInvalidChar(telephone.Number);
			}
		}
		#endregion Telephone Methods
	}
	#endregion TelephoneCollection
}
