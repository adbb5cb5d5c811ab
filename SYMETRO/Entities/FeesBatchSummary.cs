/*
 * Holds one fee batch's header values, each kept in a typed attribute object that carries its own
 * bounds, required flag and change state. Plain properties read and write those attribute values,
 * while the *Attribute properties hand out the attribute objects themselves. A new batch gets its
 * defaults and required flags from initialiseAttributes. A batch read from a DataRow is filled by
 * Populate, which binds fifteen columns by name and then clears change flags. Valid, Changed,
 * UndoChanges and ClearChangeFlags pass the whole object to AbstractAttribute helpers, and
 * BuildSaveXML writes thirteen values in the order given by GetSaveXMLColumnNames.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesBatchSummary: IIDEntity
	{
		public int BatchId
		{
			get 
			{
				return batchId.Value;
			}
			set 
			{
				batchId.Value = value;
			}
		}
		public int BatchNo
		{
			get 
			{
				return batchNo.Value;
			}
			set 
			{
				batchNo.Value = value;
			}
		}
		public string Description 
		{
			get 
			{
				return description.Value;
			}
			set 
			{
				description.Value = value;
			}
		}
		/// <summary>
		/// Uses as, so this returns null when no status is held or the held value is not a
		/// FeesBatchStatus.
		/// </summary>
		public FeesBatchStatus BatchStatus
		{
			get 
			{
				return batchStatus.Value as FeesBatchStatus;
			}
		}
		/// <summary>
		/// Has no setter; the value comes from initialiseAttributes (today's date), from Populate,
		/// or through CreatedDateAttribute.
		/// </summary>
		public DateTime CreatedDate 
		{
			get 
			{
				return createdDate.Value;
			}
		}
		public DateTime LastUpdate 
		{
			get 
			{
				return lastUpdate.Value;
			}
		}
		public DateTime PrintDate 
		{
			get 
			{
				return printDate.Value;
			}
			set 
			{
				printDate.Value = value;
			}
		}
		public int CreatedBy 
		{
			get 
			{
				return createdBy.Value;
			}
			set 
			{
				createdBy.Value = value;
			}
		}
		public int TotalEntries 
		{
			get 
			{
				return totalEntries.Value;
			}
			set 
			{
				totalEntries.Value = value;
			}
		}
		public double TotalAmount 
		{
			get 
			{
				return totalAmount.Value;
			}
			set 
			{
				totalAmount.Value = value;
			}
		}
		public int LastUpdatedBy 
		{
			get 
			{
				return lastUpdatedBy.Value;
			}
			set 
			{
				lastUpdatedBy.Value = value;
			}
		}
		public int LastPrintedBy 
		{
			get 
			{
				return lastPrintedBy.Value;
			}
			set 
			{
				lastPrintedBy.Value = value;
			}
		}
		public DateTime PostDate 
		{
			get 
			{
				return postDate.Value;
			}
			set 
			{
				postDate.Value = value;
			}
		}
		public int PostedBy 
		{
			get 
			{
				return postedBy.Value;
			}
			set 
			{
				postedBy.Value = value;
			}
		}
		public string BatchReceiptType 
		{
			get 
			{
				return batchReceiptType.Value;
			}
			set 
			{
				batchReceiptType.Value = value;
			}
		}
        #region Change Attributes

		public IntegerAttribute BatchIdAttribute
		{
			get{return batchId;}
		}
		public IntegerAttribute BatchNoAttribute
		{
			get{return batchNo;}
		}
		public StringAttribute DescriptionAttribute
		{
			get{return description;}
		}
		public EntityAttribute BatchStatusAttribute
		{
			get{return batchStatus;}
		}
		public DateAttribute CreatedDateAttribute
		{
			get{return createdDate;}
		}
		public DateAttribute LastUpdateAttribute
		{
			get{return lastUpdate;}
		}
		public DateAttribute PrintDateAttribute
		{
			get{return printDate;}
		}
		public IntegerAttribute CreatedByAttribute
		{
			get{return createdBy;}
		}
		public IntegerAttribute TotalEntriesAttribute
		{
			get{return totalEntries;}
		}
		public DoubleAttribute TotalAmountAttribute
		{
			get{return totalAmount;}
		}
		public IntegerAttribute LastUpdatedByAttribute
		{
			get{return lastUpdatedBy;}
		}
		public IntegerAttribute LastPrintedByAttribute
		{
			get{return lastPrintedBy;}
		}
		public DateAttribute PostDateAttribute
		{
			get{return postDate;}
		}
		public IntegerAttribute PostedByAttribute
		{
			get{return postedBy;}
		}
		public StringAttribute BatchReceiptTypeAttribute
		{
			get{return batchReceiptType;}
		}

		#endregion

        #region Private Variables

		/// <summary>
		/// batchId and batchNo accept 0, which initialiseAttributes gives a new batch's id, while
		/// the user-id attributes below start at 1.
		/// </summary>
		private IntegerAttribute batchId = new IntegerAttribute(0, 999999);
		private IntegerAttribute batchNo = new IntegerAttribute(0, 999999);
		private StringAttribute description = new	StringAttribute(1, 75);
		/// <summary>
		/// The status list is supplied as a reference to FeesCache.GetBatchStatuss rather than as a
		/// prebuilt collection.
		/// </summary>
		private EntityAttribute batchStatus	= new EntityAttribute(default(InformationDomainEnum), new AbstractCollectionReference(FeesCache.GetBatchStatuss)); 
		private DateAttribute createdDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate);
		private DateAttribute lastUpdate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate);
		private DateAttribute printDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate);
		private IntegerAttribute createdBy = new IntegerAttribute(1, 999999);
		private IntegerAttribute totalEntries = new IntegerAttribute(1, 999999);
		private DoubleAttribute totalAmount = new DoubleAttribute(-9999999.99, 9999999.99, 2);
		private IntegerAttribute lastUpdatedBy = new IntegerAttribute(1, 999999);
		private IntegerAttribute lastPrintedBy = new IntegerAttribute(1, 999999);
		private DateAttribute postDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate);
		private IntegerAttribute postedBy = new IntegerAttribute(1, 999999);
		private StringAttribute batchReceiptType = new	StringAttribute(0, 10);

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor to setup new instances. 
		/// </summary>
		public FeesBatchSummary()
		{
			initialiseAttributes();
		}

		/// <summary>
		/// Constructor to setup an object from a datarow. 
		/// </summary>
		public FeesBatchSummary(System.Data.DataRow dataRow)
		{
			// This path does not call initialiseAttributes, so the four required flags are not set
			// and createdDate holds only what the row binds.
			Populate(dataRow);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Virtual and called from the parameterless constructor, so an override in a derived class
		/// runs before that class's constructor body. Sets batchId to 0 and createdDate to today
		/// with no time part, and marks description, createdDate, totalEntries and totalAmount as
		/// required.
		/// </summary>
		public virtual void initialiseAttributes()
		{
			batchId.Value = 0;
			createdDate.Value = DateTime.Today.Date;

			description.Required        = true;
			createdDate.Required        = true;
			totalEntries.Required       = true;
			totalAmount.Required        = true;
		}

		/// <summary>
		/// Each column is bound by name; the status comes from batch_status_id. ClearChangeFlags
		/// runs last so the values just loaded are not reported as edits by Changed.
		/// </summary>
		public void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "batch_id", BatchIdAttribute);
			SqlBinding.BindAttribute(dataRow, "batch_no", BatchNoAttribute);
			SqlBinding.BindAttribute(dataRow, "description", DescriptionAttribute);
			SqlBinding.BindAttribute(dataRow, "batch_status_id", BatchStatusAttribute);          
			SqlBinding.BindAttribute(dataRow, "created_date", CreatedDateAttribute);
			SqlBinding.BindAttribute(dataRow, "last_update", LastUpdateAttribute);
			SqlBinding.BindAttribute(dataRow, "print_date", PrintDateAttribute);          
			SqlBinding.BindAttribute(dataRow, "created_by", CreatedByAttribute);
			SqlBinding.BindAttribute(dataRow, "total_entries", TotalEntriesAttribute);          
			SqlBinding.BindAttribute(dataRow, "total_amount", TotalAmountAttribute);
			SqlBinding.BindAttribute(dataRow, "last_updated_by", LastUpdatedByAttribute);          
			SqlBinding.BindAttribute(dataRow, "last_printed_by", LastPrintedByAttribute);
			SqlBinding.BindAttribute(dataRow, "post_date", PostDateAttribute);          
			SqlBinding.BindAttribute(dataRow, "posted_by", PostedByAttribute);
			SqlBinding.BindAttribute(dataRow, "batch_receipt_type", BatchReceiptTypeAttribute);          

			ClearChangeFlags();
		}
		public virtual void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}

		/// <summary>
		/// Trims description before validating, and the trimmed text is stored back: '  Term 1 '
		/// becomes 'Term 1', and a value of only spaces becomes empty and is then checked against
		/// the 1 and 75 bounds and the required flag.
		/// </summary>
		public virtual bool Valid()
		{
			// Remove any leading or trailing spaces before validation if the value isn't empty.
			description.Value = description.Value.Trim();

			return AbstractAttribute.Valid(this);
		}

		public virtual bool Changed()
		{
			bool isChanged = AbstractAttribute.Changed(this);

			return isChanged;
		}

		public virtual void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}
		#endregion

        #region IIDEntity
        /// <summary>
        /// Id property, used to grab or set the id of this entity
        /// </summary>
        public int ID
        {
            // Reads and writes the same batchId attribute as BatchId, so the two never differ.
            get 
            {
                return (batchId.Value);
            }
            set 
            {
                batchId.Value = value;
            }
        }
        #endregion 

		#region Database Access

		/// <summary>
		/// Passes thirteen values by position, matching GetSaveXMLColumnNames one for one, so
		/// adding or moving a value here needs the same change there. A null batch number is sent
		/// as 0. The status is sent as its ID, so BatchStatusAttribute.Value must be set or a
		/// NullReferenceException is thrown. post_date and posted_by are read by Populate but are
		/// not among these columns.
		/// </summary>
		public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
		{	// Use Parameter Pack							
			xmlParameter.AppendData(batchId,BatchNoAttribute.IsNull?0:(object)batchNo,description,BatchStatusAttribute.Value.ID,createdDate,
									lastUpdate,printDate,createdBy,totalEntries,totalAmount,
									lastUpdatedBy,lastPrintedBy,batchReceiptType);
		}

		/// <summary>
		/// Returns a new array on each call, in the order BuildSaveXML appends its values.
		/// </summary>
		public static string[] GetSaveXMLColumnNames()
		{
			return new string[] {"batch_id","batch_no","description","batch_status_id","created_date",
				"last_update","print_date","created_by","total_entries","total_amount",
				"last_updated_by","last_printed_by","batch_receipt_type"};
		}

		#endregion
	}
}
