/*
 * Superannuation scheme entities: a scheme with its dated contribution values, loaded from a row
 * plus a values table or from a procedure's result tables, then validated into two error lists.
 * Schemes and values both derive from ServiceTermRecord and sit in ServiceTermRecords lists. A
 * value's State decides whether the scheme's check includes it. SuperannuationSummary is a lighter
 * form for search results, with its ID and code fixed at construction.
 */
using System;
using System.Data;
using System.Globalization;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A superannuation (pension) scheme, with the contribution values that apply from given
    /// dates. Service terms offer schemes; a contract names one.
    /// </summary>
    public class SuperannuationSchema : ServiceTermRecord, IIDCodeDescriptionEntity
    {
        /// <summary>
        /// Positions in the DataTableCollection that Populate reads: the scheme first, then its
        /// values.
        /// </summary>
        private const int TABLE_SCHEMA = 0;
        private const int TABLE_VALUES = 1;

        private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.Superannuation);
        private StringAttribute code = new StringAttribute(1, 10, InformationDomainEnum.Superannuation);
        private StringAttribute description = new StringAttribute(1, 50, InformationDomainEnum.Superannuation);
        private BoolAttribute imported = new BoolAttribute(InformationDomainEnum.Superannuation);
        private ObjectAttribute rowVersion = new ObjectAttribute(InformationDomainEnum.Superannuation);
        private ServiceTermRecords<SuperannuationValue> superannuationValues = new ServiceTermRecords<SuperannuationValue>(InformationDomainEnum.Superannuation);
        /// <summary>
        /// Both error lists are replaced on each Valid call, so a reference taken before the call
        /// keeps the old errors.
        /// </summary>
        private ValidationErrors validationErrors = new ValidationErrors();
        private ValidationErrors validationErrorsAll = new ValidationErrors();

        public SuperannuationSchema()
        {
        }

        /// <summary>
        /// A scheme from its row; its values are the rows of the values table (when given) that
        /// name the scheme.
        /// </summary>
        public SuperannuationSchema(DataRow row, DataTable values) : this()
        {
            // bind must run first, because the filter below compares each value row with the ID it
            // sets. The values table can hold rows of several schemes; only rows whose
            // superannuation_id equals this scheme's ID are kept.
            bind(row);
            if (values != null)
            {
                foreach (DataRow valueRow in values.Rows)
                {
                    if (Convert.ToInt32(valueRow["superannuation_id"], CultureInfo.InvariantCulture) == ID)
                    {
                        superannuationValues.Add(new SuperannuationValue(valueRow));
                    }
                }
            }
            // The loaded values become the baseline, so only later edits count as changes.
            ClearChangeFlags();
        }

        private void bind(DataRow row)
        {
            // code and description are each bound from two column names, so either result shape
            // fills them. Where a row has both, the second binding runs last.
            SqlBinding.BindAttribute(row, "superannuation_id", id);
            SqlBinding.BindAttribute(row, "superannuation_code", code);
            SqlBinding.BindAttribute(row, "code", code);
            SqlBinding.BindAttribute(row, "superannuation_description", description);
            SqlBinding.BindAttribute(row, "description", description);
            SqlBinding.BindAttribute(row, "imported", imported);
            SqlBinding.BindAttribute(row, "rowversion", rowVersion);
        }

        /// <summary>
        /// Loads the scheme as the load (or save) procedure returns it: the scheme in the first
        /// table, its values in the second.
        /// </summary>
        public void Populate(DataTableCollection tables)
        {
            // Reads row 0 of the first table; an empty table makes the Rows indexer throw. Unlike
            // the constructor, this does not filter values by ID and does not clear change flags.
            bind(tables[TABLE_SCHEMA].Rows[0]);
            // Clearing first means repeated calls replace the values instead of adding duplicates.
            // With only one table, the list ends up empty.
            superannuationValues.Value.Clear();
            if (tables.Count > TABLE_VALUES)
            {
                foreach (DataRow valueRow in tables[TABLE_VALUES].Rows)
                {
                    superannuationValues.Add(new SuperannuationValue(valueRow));
                }
            }
        }

        public int ID
        {
            get { return id.Value; }
            set { id.Value = value; }
        }

        public string Code
        {
            get { return code.Value; }
            set { code.Value = value; }
        }

        public string Description
        {
            get { return description.Value; }
            set { description.Value = value; }
        }

        public bool Imported
        {
            get { return imported.Value; }
            set { imported.Value = value; }
        }

        /// <summary>The row version the update procedure checks against the stored scheme.</summary>
        public object RowVersion
        {
            get { return rowVersion.Value; }
        }

        public ServiceTermRecords<SuperannuationValue> SuperannuationValues
        {
            get { return superannuationValues; }
        }

        /// <summary>Errors of the scheme itself (and messages for the user about it).</summary>
        public ValidationErrors ValidationErrors
        {
            get { return validationErrors; }
        }

        /// <summary>Errors of the scheme and of its values.</summary>
        public ValidationErrors ValidationErrorsAll
        {
            get { return validationErrorsAll; }
        }

        /// <summary>The loaded values become the unchanged ones.</summary>
        public void ClearChangeFlag()
        {
            ClearChangeFlags();
        }

        /// <summary>Checks the scheme and its values (values being deleted are not checked).</summary>
        public override bool Valid()
        {
            // New lists each time, so errors from an earlier check do not carry over.
            validationErrors = new ValidationErrors();
            validationErrorsAll = new ValidationErrors();
            bool valid = true;
            foreach (AbstractAttribute attribute in AbstractAttribute.AttributesOf(this))
            {
                // List attributes are skipped here; the values are checked one by one below.
                if (!(attribute is ListAttribute) && !attribute.Valid())
                {
                    valid = false;
                    // Fills the failure message's {0} with the attribute's description.
                    validationErrors.Add(new ValidationError(string.Format(attribute.ValidationFailureDescription, attribute.Description), string.Empty, this));
                }
            }
            // Scheme errors go into validationErrorsAll first, so that list holds the scheme's
            // errors before the values' errors.
            validationErrorsAll.Add(validationErrors);
            foreach (SuperannuationValue value in superannuationValues)
            {
                // Values marked Deleted or Removed are not checked. value.Valid() only decides the
                // result; the second call collects that value's errors into validationErrorsAll.
                // The loop goes on after a failure.
                if (value.State != ServiceTermStateEnum.Deleted && value.State != ServiceTermStateEnum.Removed && !value.Valid())
                {
                    valid = false;
                    AbstractAttribute.Valid(value, validationErrorsAll);
                }
            }
            return valid;
        }
    }

    /// <summary>
    /// A contribution value of a superannuation scheme, applying from a date.
    /// </summary>
    public class SuperannuationValue : ServiceTermRecord
    {
        private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.Superannuation);
        private IntegerAttribute superannuationId = new IntegerAttribute(InformationDomainEnum.Superannuation);
        private StringAttribute superannuationCode = new StringAttribute(0, 10, InformationDomainEnum.Superannuation);
        private DateAttribute applicationDate = new DateAttribute(InformationDomainEnum.Superannuation);
        private DoubleAttribute theValue = new DoubleAttribute(0, double.MaxValue, 4, InformationDomainEnum.Superannuation);
        private BoolAttribute imported = new BoolAttribute(InformationDomainEnum.Superannuation);

        public SuperannuationValue()
        {
        }

        /// <summary>
        /// Binds the row, then clears change flags so the loaded values count as unchanged.
        /// </summary>
        public SuperannuationValue(DataRow row) : this()
        {
            SqlBinding.BindAttribute(row, "superannuation_value_id", id);
            // superannuation_id is the column the scheme constructor compares with its own ID when
            // picking its values.
            SqlBinding.BindAttribute(row, "superannuation_id", superannuationId);
            SqlBinding.BindAttribute(row, "superannuation_code", superannuationCode);
            SqlBinding.BindAttribute(row, "application_date", applicationDate);
            SqlBinding.BindAttribute(row, "value", theValue);
            SqlBinding.BindAttribute(row, "imported", imported);
            ClearChangeFlags();
        }

        public int ID
        {
            get { return id.Value; }
            set { id.Value = value; }
        }

        public int SuperannuationId
        {
            get { return superannuationId.Value; }
            set { superannuationId.Value = value; }
        }

        public string SuperannuationCode
        {
            get { return superannuationCode.Value; }
            set { superannuationCode.Value = value; }
        }

        public DateTime ApplicationDate
        {
            get { return applicationDate.Value; }
            set { applicationDate.Value = value; }
        }

        public double TheValue
        {
            get { return theValue.Value; }
            set { theValue.Value = value; }
        }

        public bool Imported
        {
            get { return imported.Value; }
            set { imported.Value = value; }
        }
    }

    /// <summary>
    /// The superannuation schemes a service term offers, or a search found.
    /// </summary>
    public class SuperannuationSchemas : ServiceTermRecords<SuperannuationSchema>
    {
        /// <summary>
        /// The domain is passed straight to ServiceTermRecords.
        /// </summary>
        public SuperannuationSchemas(InformationDomainEnum informationDomain) : base(informationDomain)
        {
        }
    }

    /// <summary>
    /// A superannuation scheme as a search lists it.
    /// </summary>
    public class SuperannuationSummary : IIDCodeDescriptionEntity
    {
        private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.Superannuation);
        private StringAttribute code = new StringAttribute(InformationDomainEnum.Superannuation);
        private StringAttribute description = new StringAttribute(InformationDomainEnum.Superannuation);

        public SuperannuationSummary(DataRow row)
        {
            // Binds only the code and description columns, not the superannuation_-prefixed names
            // the scheme also accepts.
            SqlBinding.BindAttribute(row, "superannuation_id", id);
            SqlBinding.BindAttribute(row, "code", code);
            SqlBinding.BindAttribute(row, "description", description);
        }

        /// <summary>
        /// ID and Code have no setters, so they keep the values bound from the row; only
        /// Description can change.
        /// </summary>
        public int ID { get { return id.Value; } }
        public string Code { get { return code.Value; } }

        public string Description
        {
            get { return description.Value; }
            set { description.Value = value; }
        }
    }

    /// <summary>
    /// Superannuation schemes as a search lists them.
    /// </summary>
    public class SuperannuationSummaryCollection : AbstractCollection
    {
    }
}
