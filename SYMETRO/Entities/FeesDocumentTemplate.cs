/*
 * Wraps report template rows, each with an id and a description, plus a collection that builds one
 * template per DataTable row in row order.
 */
using System.Data;


using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Proxies;



namespace SYMETRO.Entities
{
	public class FeesDocumentTemplate : IIDCodeDescriptionEntity
	{

        private IntegerAttribute id = new IntegerAttribute(InformationDomainEnum.NONE);
        private StringAttribute description = new StringAttribute(true, InformationDomainEnum.NONE);

        public string Code
        {
            // Code is just the id as text, so id 12 gives "12".
            get { return this.id.Value.ToString(); }
        }

        public int ID
        {
            // There is no setter, so only populate assigns the id.
            get { return this.id.Value; }
        }

        public string Description
        {
            get { return this.description.Value; }
            set { this.description.Value = value; }
        }

        // expose attributes
        public IntegerAttribute IDAttribute
        {
            get { return this.id; }
        }
        public StringAttribute DescriptionAttribute
        {
            get { return this.description; }
        }

        public FeesDocumentTemplate(DataRow row)
        {
            populate(row);
        }

        private void populate(DataRow row)
        {
            // The id comes from the fees_custom_report_id column.
            SqlBinding.BindAttribute(row, "fees_custom_report_id", this.id);
            SqlBinding.BindAttribute(row, "description", this.description);
        }
	}

    public class FeesDocumentTemplates : AbstractCollection
    {
        public FeesDocumentTemplates() : base() { }

        public FeesDocumentTemplates(DataTable dataTable)
            : this()
        {
            // Clear runs before adding, so the collection holds only the table's rows.
            Clear(); // remove existing Items 

            foreach (DataRow row in dataTable.Rows)
            {
                Add(new FeesDocumentTemplate(row));
            } // foreach
        } // ctor

    }
}
