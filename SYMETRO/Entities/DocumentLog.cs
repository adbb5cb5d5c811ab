/*
 * Holds one document log row (owner, author and date of change) as typed attribute objects bound
 * from a DataRow. The constructors build on each other in order: the parameterless one creates
 * nothing, the domain constructor creates the attributes and labels them, and the row constructor
 * then binds the columns. Attributes() hands the date and the two names to
 * EntityDataSetMapper.IGetAttributes.
 */
using System;
using System.Data;
using System.Globalization;


namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for DocumentLog.
	/// </summary>
	public class DocumentLog:EntityDataSetMapper.IGetAttributes
	{
		private IntegerAttribute id;
		private IntegerAttribute documentId;
		private IntegerAttribute ownerId;
		private IntegerAttribute authorId;
		private DateTimeAttribute dateofChange;
		private StringAttribute ownerName;
		private StringAttribute authorName;

		/// <summary>
		/// Leaves every attribute field null, so value properties such as ID throw
		/// NullReferenceException and Populate receives null attributes until the domain
		/// constructor's createAttributes has run.
		/// </summary>
		public DocumentLog()
		{}

		/// <summary>
		/// Minimum constructor
		/// </summary>
		/// <param name="informationDomainEnum"></param>
		public DocumentLog(InformationDomainEnum informationDomainEnum) : this()
		{
			createAttributes(informationDomainEnum);
			setDescription();
		}

		/// <summary>
		/// Maximum constructor
		/// </summary>
		/// <param name="informationDomainEnum"></param>
		/// <param name="row"></param>
		public DocumentLog(InformationDomainEnum informationDomainEnum, DataRow row): this(informationDomainEnum)
		{
			Populate(row);
		}

		public IntegerAttribute IDAttribute
		{
			get
			{
				return id;
			}
		}
		public IntegerAttribute DocumentIdAttribute
		{
			get
			{
				return documentId;
			}
		}
		public IntegerAttribute OwnerIdAttribute
		{
			get
			{
				return ownerId;
			}
		}
		public IntegerAttribute AuthorIdAttribute
		{
			get
			{
				return authorId;
			}
		}
		public DateTimeAttribute DateofChangeAttribute
		{
			get
			{
				return dateofChange;
			}
		}
		public StringAttribute OwnerNameAttribute
		{
			get
			{
				return ownerName;
			}
		}
		public StringAttribute AuthorNameAttribute
		{
			get
			{
				return authorName;
			}
		}

		public int ID
		{
			set
			{
				id.Value = value;
			}
			get
			{
				return id.Value;
			}
		}

		public int DocumentID
		{
			set
			{
				documentId.Value = value;
			}
			get
			{
				return documentId.Value;
			}
		}

		/// <summary>
		/// Returns null in every case, because a log entry keeps no description.
		/// </summary>
		public string Description
		{
			get
			{
				return null;
			}
		}

		public int OwnerID
		{
			set
			{
				ownerId.Value = value;
			}
			get
			{
				return ownerId.Value;
			}
		}
		public int AuthorID
		{
			set
			{
				authorId.Value = value;
			}
			get
			{
				return authorId.Value;
			}
		}
		public System.DateTime DateOfchange
		{
			set
			{
				dateofChange.Value = value;
			}
			get
			{
				// Formats the stored value to whole seconds and parses it back, so fractional
				// seconds are dropped: 10:15:30.750 comes back as 10:15:30, with DateTimeKind
				// Unspecified.
				return DateTime.ParseExact(dateofChange.Value.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture), "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
			}
		}
		public string OwnerName
		{
			set
			{
				ownerName.Value = value;
			}
			get
			{
				return ownerName.Value;
			}
		}
		public string AuthorName
		{
			set
			{
				authorName.Value = value;
			}
			get
			{
				return authorName.Value;
			}
		}
		
		/// <summary>
		/// Returns only three of the seven attributes; the four ids are left out.
		/// </summary>
		public AbstractAttribute[] Attributes()
		{
			AbstractAttribute[] attributes=new AbstractAttribute[3];
			attributes[0] =  dateofChange; 
			attributes[1] =  ownerName;
			attributes[2] =  authorName;
			return attributes;
		}
	
		//Set the Error Text strings of the validateable class.  This list defines the validateable class to be used for
		//all validatable ss_document_log_view database fields.
		private void setDescription()
		{
			DateofChangeAttribute.Description			= "Date";
			OwnerNameAttribute.Description				= "Owner";			
			AuthorNameAttribute.Description				= "Author of change";
		}

	
		//Create all attribute required by a doc log
		private void createAttributes(InformationDomainEnum informationDomainEnum)
		{
			id									= new IntegerAttribute(informationDomainEnum);
			documentId							= new IntegerAttribute(informationDomainEnum);
			ownerId								= new IntegerAttribute (informationDomainEnum);
			authorId							= new IntegerAttribute (informationDomainEnum);
			// The date is bounded by Cache.DBMinDate and Cache.DBMaxDate, and both names are built
			// with 0 and 255.
			dateofChange						= new DateTimeAttribute(Cache.DBMinDate, Cache.DBMaxDate, informationDomainEnum);
			ownerName							= new StringAttribute (0,255,informationDomainEnum);
			authorName						= new StringAttribute (0,255,informationDomainEnum);
	
		}

		/// <summary>
		/// Binds each attribute from its column name, then labels the attributes again. The
		/// attributes must already exist, so this works only after the domain constructor.
		/// </summary>
		public void Populate(DataRow row)
		{
			SqlBinding.BindAttribute(row, "document_log_id", id);
			SqlBinding.BindAttribute(row, "document_id", documentId);
			SqlBinding.BindAttribute(row, "owner_id", ownerId);
			SqlBinding.BindAttribute(row, "author_id", authorId);
			SqlBinding.BindAttribute(row, "date_of_change", dateofChange);
			SqlBinding.BindAttribute(row, "owner_name", ownerName);
			SqlBinding.BindAttribute(row, "author_name", authorName);

			setDescription();
		}
	}
}
