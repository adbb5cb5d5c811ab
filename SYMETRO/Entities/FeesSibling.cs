/*
 * Holds one sibling link between a main person and another person, keeping each value in an
 * attribute object so the link can be validated, checked for changes and made read-only as a unit.
 * Instances are built empty, for a main person, from a data row or as a copy. Every constructor
 * sets up the attribute collection before anything else and clears change flags last, so a new
 * object reports no changes. FeesSiblings owns lists of these, validates them together and
 * serialises them through GenerateSiblingXML, whose value order must match GetSaveXMLColumnNames.
 */
using System.Data;
using System.Data.SqlClient;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for Siblings.
	/// </summary>
	public class FeesSibling
	{
        //*******************************Attributes******************************
        private IntegerAttribute status = new IntegerAttribute(InformationDomainEnum.Undefined);
		/// <summary>
		/// Refilled by each call to Valid with the messages from siblingSupplied and attribute
		/// validation.
		/// </summary>
		public ValidationErrors ValidationErrors = new ValidationErrors();		
		//******************************protected variables***********************
		protected IntegerAttribute siblingId = new IntegerAttribute(InformationDomainEnum.systemid);
		
		protected IntegerAttribute mainPersonId = new IntegerAttribute(InformationDomainEnum.systemid);
		protected StringAttribute siblingName = new StringAttribute(true, InformationDomainEnum.systemid);		
		/// <summary>
		/// Full person record of the sibling; it may be null, which siblingSupplied reports, but
		/// HasSameSiblingPerson, IsSiblingMainPerson and GenerateSiblingXML require it to be set.
		/// </summary>
		protected FeesStudentSummary siblingPerson;	
		/// <summary>
		/// Built in initialiseSiblingEntity; Changed, ClearChangeFlags, SetReadOnly and Assign all
		/// act through it, so it must exist before any of them runs.
		/// </summary>
		protected AttributesCollection attributes;
		private BoolAttribute isDefaultFamilyLink = new BoolAttribute(InformationDomainEnum.Undefined);
        private BoolAttribute removeSiblings = new BoolAttribute(InformationDomainEnum.Undefined);

        //******************************Constructor********************************
        public FeesSibling()
		{			
			initialiseSiblingEntity();

            ClearChangeFlags();
        }

        /// <param name="personId"></param>
        public FeesSibling(int personId)
        {
            initialiseSiblingEntity();

            mainPersonId.Value = personId;

            ClearChangeFlags();
        }

        /// <param name="row"></param>
        /// <param name="isDefaultFamilyLink"></param>
        public FeesSibling(DataRow row, bool isDefaultFamilyLink)
		{
			initialiseSiblingEntity();

			SqlBinding.BindAttribute(row, "sibling_id", siblingId );
			SqlBinding.BindAttribute(row, "person_id_1", mainPersonId );
            SqlBinding.BindAttribute(row, "status", status);			
			
			// The same row also supplies the sibling's person data; the name is taken from
			// LegalFullName here, whereas the SiblingPerson setter uses ChosenFullName.
			siblingPerson = new FeesStudentSummary(row);
			siblingName.Value = siblingPerson.LegalFullName;
			IsDefaultFamilyLink = isDefaultFamilyLink;
            ClearChangeFlags();
        }

        /// <param name="copyThis"></param>
        public FeesSibling(FeesSibling copyThis)
        {
            initialiseSiblingEntity();

            // Assign sets values through properties, so the change flags it raises are cleared on
            // the next line.
            Assign(copyThis);

            ClearChangeFlags();
        }

        //******************************public accessor methods*********************
        public AttributesCollection Attributes
		{
			get { return attributes;}		
		}

		public IntegerAttribute SiblingIdAttribute
		{
			get {return siblingId;}
		}

		public IntegerAttribute MainPersonIdAttribute
		{
			get {return mainPersonId;}
		}

		public StringAttribute SiblingNameAttribute
		{
			get {return siblingName;}
		}

		public IntegerAttribute StatusAttribute
		{
			get {return status;}
		}

        public BoolAttribute IsDefaultFamilyLinkAttribue
        {
            get { return isDefaultFamilyLink; }
        }

		public BoolAttribute RemoveSiblingsAttribue
        {
			get {return removeSiblings;}
        }

        public int SiblingId
        {
            get { return siblingId.Value; }
            set { siblingId.Value = value; }
        }

        public int MainPersonId
        {
            get { return mainPersonId.Value; }
            set { mainPersonId.Value = value; }
        }

        public FeesStudentSummary SiblingPerson
        {
            get { return siblingPerson; }
            set
            {
                siblingPerson = value;
                // Keeps siblingName in step with the person; the value must not be null, since
                // ChosenFullName is read from it.
                siblingName.Value = siblingPerson.ChosenFullName;
            }
        }

        public int Status
        {
            get { return status.Value; }
            set { status.Value = value; }
        }

        public bool IsDefaultFamilyLink
        {
            get { return isDefaultFamilyLink.Value; }
            set { isDefaultFamilyLink.Value = value; }
        }

        public bool RemoveSiblings
        {
            get { return removeSiblings.Value; }
            set { removeSiblings.Value = value; }
        }

        #region Validate & Changed Methods
		/// <returns></returns>
		public bool Valid()
		{
			ValidationErrors.Clear();

			// This local shadows the status field; siblingSupplied runs first and, through &&,
			// attribute validation only runs if it passed.
			bool status = true;
			
			status = status && siblingSupplied();
			status = status && AbstractAttribute.Valid(this,ValidationErrors);
			
			return status;
		}

		/// <returns></returns>
		public bool Changed()
		{
			bool status = false;
			foreach(AbstractAttribute attribute in attributes)
			{
				// Short-circuits: once one attribute reports a change, Changed is not called on
				// the rest.
				status = status || attribute.Changed();
			}
			return status;
		}

        public void ClearChangeFlags()
        {
            foreach (AbstractAttribute attribute in attributes)
                attribute.ClearChangeFlag();
        }

        public void SetReadOnly()
        {
            foreach (AbstractAttribute attribute in attributes)
                attribute.ReadOnly = true;
        }
        #endregion        

        /// <param name="copyThis"></param>
        public void Assign(FeesSibling copyThis)
        {
            // Copies the attribute values first; the sibling person (when there is one) and status
            // are then set through their properties, which also refreshes the name.
            Attributes.CloneValues(copyThis.Attributes);
            // The null case assigns the field directly because the SiblingPerson setter would read
            // ChosenFullName from a null value.
            if (copyThis.SiblingPerson != null)
                SiblingPerson = copyThis.SiblingPerson;
            else
                siblingPerson = null;
            Status = copyThis.Status;
        }


		public bool HasSameSiblingPerson(FeesSibling secondSibling)
		{
			// Both this link and secondSibling must have a sibling person; equality is by
			// PersonID.
			return siblingPerson.PersonID == secondSibling.SiblingPerson.PersonID;
		}

        public bool IsSiblingMainPerson(FeesSibling sibling)
        {
            // Compares this link's main person with the other link's sibling person by ID, not by
            // PersonID.
            return (MainPersonId == sibling.SiblingPerson.ID);
        }

        /// <param name="xmlParameter"></param>
        public void GenerateSiblingXML(DatabaseXMLParameter xmlParameter)
        {
            // Values are appended in the same order as GetSaveXMLColumnNames; the two flags become
            // 1 or 0, and Person2Id comes from the sibling person, which must be set.
            xmlParameter.AppendData(
                SiblingIdAttribute
                , MainPersonIdAttribute
                , siblingPerson.PersonIDAttribute
                , Status
                , (IsDefaultFamilyLinkAttribue.Value == true ? 1 : 0)
                , (RemoveSiblingsAttribue.Value == true ? 1 : 0)
                );
        }

        /// <returns></returns>
        public static string[] GetSaveXMLColumnNames()
        {
            return new string[]{
                       "SiblingId"
                        , "Person1Id"
                        , "Person2Id"
                        , "Status"
                        , "IsDefaultFamilyLink"
                        ,"removeSiblings"
                   };
        }

        
        /// <summary>
		/// Initialise all the attributes of the class.
		/// </summary>
		private void initialiseSiblingEntity()
		{
			//Initialise the local variables.
			attributes = new AttributesCollection(this);

            // Status starts at -1, outside the 0 to 3 range of FeesEntityStatusEnum, until a row
            // or a caller sets it.
            status.Value = -1;
		}

        /// <returns></returns>
        private bool siblingSupplied()
        {
            bool status = true;

            // Every check runs and adds its own error rather than stopping early, so a link
            // lacking both people yields two messages.
            if (mainPersonId.IsNull)
            {
                ValidationErrors.Add(new ValidationError("Main Person not selected", "Person Browser", null));
                status = false;
            }

            if (siblingPerson == null)
            {
                ValidationErrors.Add(new ValidationError("Sibling not selected", "Person Browser", null));
                status = false;
            }
            else
            {
                if (siblingPerson.PersonIDAttribute.IsNull)
                {
                    ValidationErrors.Add(new ValidationError("Sibling not selected", "Person Browser", null));
                    status = false;
                }
                else if (MainPersonId == siblingPerson.PersonID)
                {
                    // For example, main person 12 with a sibling whose PersonID is also 12 is
                    // rejected, since it would link a person to themselves.
                    ValidationErrors.Add(new ValidationError("Invalid sibling",	"Person Browser", null));
                    status = false;
                }
            }

            return status;
        }
    }
}
