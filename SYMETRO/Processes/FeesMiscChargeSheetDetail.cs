using System;
using System.Data;
using System.Runtime.CompilerServices;
using SYMETRO.Entities;
namespace SYMETRO.Processes
{
	#region  FeesMiscChargeSheetDetail 
	[ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.supported)]
	public sealed class FeesMiscChargeSheetDetail : ProcessBase //Basic 1 
	{
        		#region Fields
        //Backing members for the properties
        private EntityAttribute term = new EntityAttribute(InformationDomainEnum.READ_WRITE, new AbstractCollectionReference(GetFeesTerms));
        private SYMETRO.Entities.FeesStudentSummarys students = new SYMETRO.Entities.FeesStudentSummarys();
        private EntityAttribute sortOrder = new EntityAttribute(InformationDomainEnum.READ_WRITE,new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetMiscSortOrderTypes));
        private EntityAttribute thenBy = new EntityAttribute(InformationDomainEnum.READ_WRITE,new AbstractCollectionReference(SYMETRO.Entities.FeesCache.GetMiscSortOrderTypes));
        private DataSet data = new DataSet();
        private StringAttribute header = new StringAttribute(0,120,InformationDomainEnum.READ_WRITE);
        private BoolAttribute sortOrderDirection = new BoolAttribute(InformationDomainEnum.READ_WRITE);
        private BoolAttribute thenByDirection = new BoolAttribute(InformationDomainEnum.READ_WRITE);
        #endregion
		#region IDable
		#region IDable Accessors
		/// <summary>
        /// Gets or Sets FeesStudentSummarys object of the Fees
        /// </summary>
        public FeesStudentSummarys Students
        {
            get {return students;}
            set {students = value;}
        }
        /// <summary>
        /// Gets or Sets SortOrder FeesSortOrderType object of the Fees
        /// </summary>
        public FeesSortOrderType SortOrder
        {
            get {return(sortOrder.Value as FeesSortOrderType);}
            set {sortOrder.Value = value;}
        }
        /// <summary>
        /// Gets or Sets ThenBy FeesSortOrderType object of the Fees
        /// </summary>
        public FeesSortOrderType ThenBy
        {
            get {return(thenBy.Value as FeesSortOrderType);}
            set {thenBy.Value = value;}
        }
        /// <summary>
        /// Gets DataSet object of the Fees
        /// </summary>
        public DataSet Data
        {
            get {return data;}
        }
        /// <summary>
        /// Gets Header of the Fees
        /// </summary>
        public string Header
        {
            get {return header.Value;}
        }
        /// <summary>
        /// Gets or Sets SortOrderDirection of the Fees
        /// </summary>
        public bool SortOrderDirection
        {
            get {return sortOrderDirection.Value;}
            set {sortOrderDirection.Value = value;}
        }
        /// <summary>
        /// Gets or Sets ThenBy Direction of the Fees
        /// </summary>
        public bool ThenByDirection
        {
            get {return thenByDirection.Value;}
            set {thenByDirection.Value = value;}
        }
        /// <summary>
        /// Gets  Term of the Fees
        /// </summary>
        public FeesBillingTerm Term
        {
            get
            {
                return(term.Value as FeesBillingTerm);
            }
        }
		#endregion
        #region IIdable Accesors(Entity Attribute)
        /// <summary>
        /// Gets Term of the Fees
        /// </summary>
        public EntityAttribute TermAttribute
        {
            get {return term;}
        }
        /// <summary>
        /// Gets SortOrder of the Fees
        /// </summary>
        public EntityAttribute SortOrderAttribute
        {
            get {return sortOrder;}
        }
        /// <summary>
        /// Gets ThenBy of the Fees
        /// </summary>
        public EntityAttribute ThenByAttribute
        {
            get {return thenBy;}
        }
        /// <summary>
        /// Gets Header of the Fees(Entity Attribute)
        /// </summary>
        public StringAttribute HeaderAttribute
        {
            get {return header;}
        }
        /// <summary>
        /// Gets SortOrderDirection of the Fees
        /// </summary>
        public BoolAttribute SortOrderDirectionAttribute
        {
            get {return sortOrderDirection;}
        }
        /// <summary>
        /// Gets ThenByDirection of the Fees
        /// </summary>
        public BoolAttribute ThenByDirectionAttribute
        {
            get {return thenByDirection;}
        }
		#endregion

		#endregion
		#region Constructor
		/// Basic 1 : Constructor
		public FeesMiscChargeSheetDetail ()
		{

			this.initialiseAttributes();
		}
		#endregion
		/// Basic 8 : Initialise Attribute Information
		private void initialiseAttributes()
		{
			FeesCache.Populate();

            term.Required = true;
            header.Required = true;
            sortOrder.Required = true;
		}
        #region Menu Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DatabaseCommandAttribute("symetro.Fees_pix_FeesMiscChargeSheetDetail_Preview")]
        public DataSet Preview()
        {
 			// Create database command
			IDbCommand createdCommand = this.createDatabaseCommandFromAttribute();
            createdCommand.CommandType = CommandType.StoredProcedure;
            #region Command Parameters
            DatabaseCommandCreator.addCommandParameter(createdCommand, "@sort_order", this.SortOrderAttribute);
            DatabaseCommandCreator.addCommandParameter(createdCommand, "@then_by", this.ThenByAttribute);
            DatabaseCommandCreator.addCommandParameter(createdCommand, "@sort_order_direction", this.SortOrderDirection);
            DatabaseCommandCreator.addCommandParameter(createdCommand, "@then_by_direction", this.ThenByDirection);
            DatabaseCommandCreator.addCommandParameter(createdCommand, "@termId", this.TermAttribute);
            DatabaseCommandCreator.addCommandParameter(createdCommand, "@student_xml", this.students.GetSaveXMLContent());
            #endregion

            Database db = SYMETRO.Entities.Cache.CurrentDatabase;

				this.data = db.RetrieveDataSet(createdCommand);

			return this.data;

		}
		#endregion;
		#region ValidAccessor
		//Basic 6
		/// <summary>
		/// Validates Fees attributs
		/// </summary>
		/// <returns>True if valid false if not</returns>
		public bool Valid()
		{
            this.header.Value = this.header.Value.Trim();

            if (!header.Valid())
            {
                SYMETRO.Entities.Cache.StatusMessage("Heading is Required", UserMessageEventEnum.ERROR);
            }

			return AbstractAttribute.Valid(this);
		}
		#endregion
        //Basic 9 (OPTIONAL)
        public static AbstractCollection GetFeesTerms()
        {
            AbstractCollection collection = new AbstractCollection();

            foreach (FeesBillingTerm item in SYMETRO.Entities.FeesCache.ParametersBillingTerms )
            {
                    collection.Add(item);
            }

            return collection;
        }
	}
	#endregion
}
