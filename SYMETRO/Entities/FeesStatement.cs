/*
 * Builds one statement from query tables: a payer, the pupils attached to it, and running totals
 * for net, VAT and gross amounts. Each data-driven constructor fills the payer and pupils first,
 * in an order set by which table the driving row comes from. It then sums brought-forward balances
 * and totals from the pupils whose PayerID matches the payer. ToXml later writes payer, pupil,
 * transaction and total sections into a document the caller supplies, adding the payer's
 * brought-forward balance to the net and gross totals.
 */
using System;
using System.Xml;
using System.Data;

using SYMETRO.Entities;

namespace SYMETRO.Entities
{
    /// <summary>
    /// A fees statement for a payer, with its pupils and totals.
    /// </summary>
    public class FeesStatement
    {
        #region Methods
        public FeesStatement()
        {
            // The default constructor leaves payer and pupils as the empty objects from the field
            // initializers and leaves the totals unset, but still sets the communication update
            // flag.
            updateCommunication.Value = true;
        }

        /// <summary>
        /// Driven by a payer row. The payer is filled first because its PayerID is handed to the
        /// pupils' Populate, together with the transaction, brought-forward and total tables.
        /// </summary>
        public FeesStatement(DataRow dRow, DataTable dataTablePupils,
            DataTable dataTableTransactions, DataTable dataTableBfBalance, DataTable dataTableTotals)
        {
            payer.Populate(dRow);
            pupils.Populate(dataTablePupils, dataTableTransactions, dataTableBfBalance, dataTableTotals, payer.PayerID, true);
            calculatePayerBF();
            calculateTotalValues();
            updateCommunication.Value = true;
        }

        public FeesStatement(DataRow dRow, DataTable dataTablePayers, DataTable datatableTransactions,
            DataTable dataTableBfBalance, DataTable dataTableTotals, bool singleStatementPerPayer)
        {
            
            // Driven by a single pupil row. Pupils are filled before the payer, because the payer
            // is looked up in the payers table by the first pupil's PayerID.
            pupils.Populate(dRow, datatableTransactions, dataTableBfBalance,dataTableTotals, true);
            payer.Populate(dataTablePayers, pupils[0].PayerID);
            calculatePayerBF();
            calculateTotalValues();
            updateCommunication.Value = true;
        }

        /// <summary>
        /// Adds each matching pupil's BFbalance onto the payer's current value. It builds on
        /// whatever the payer's BFbalance already holds, so it must run only once per statement.
        /// Example: a payer at 0 with matching pupils at 15 and -5 ends at 10, and a pupil with
        /// another PayerID is skipped.
        /// </summary>
        private void calculatePayerBF()
        {
            foreach (FeesPupil fp in pupils)
                if (fp.PayerID == payer.PayerID)
                    payer.BFbalance += fp.BFbalance;
        }

        /// <summary>
        /// Accumulates with += into the three totals, starting from whatever the attributes hold,
        /// so it too must run once, after the pupils are loaded. Pupils that belong to another
        /// payer add nothing.
        /// </summary>
        private void calculateTotalValues()
        {
            foreach (FeesPupil fp in pupils)
            {
                if (fp.PayerID == payer.PayerID)
                {
                    TotalNetStatement += fp.TotalNetStatement;
                    TotalVAtStatement += fp.TotalVAtStatement;
                    TotalSatement += fp.TotalSatement;
                }
            }
        }

        /// <summary>
        /// Builds a detached data element and appends it to the document only at the end, as its
        /// root. XmlDocument allows only one document element, so the document passed in must not
        /// already have a root.
        /// </summary>
        public void ToXml(XmlDocument document, DateTime statementDate, string statemenNotes)
        {
            XmlElement el = document.CreateElement("data");
            XmlElement subEl = null;

            subEl = document.CreateElement("Rows");
            subEl.SetAttribute("Name", "PayerData");
            el.AppendChild(subEl);
            subEl.AppendChild(payer.ToXmlForStatement(document));

            el.AppendChild(pupils.ToXmlForStatement(document));

            subEl = document.CreateElement("Rows");
            subEl.SetAttribute("Name", "TransactionsData");
            el.AppendChild(subEl);
            // One TransactionsData section gathers rows for all pupils in pupil order. Each row is
            // built with its own pupil as well as the statement date and notes.
            foreach (FeesPupil fp in pupils)
                foreach (Transaction tran in fp.transactions)
                    subEl.AppendChild(tran.ToXml(document, fp, statementDate, statemenNotes));

            subEl = document.CreateElement("Rows");
            subEl.SetAttribute("Name", "TotalValuesData");
            el.AppendChild(subEl);

            XmlElement cEl = document.CreateElement("Row");
            subEl.AppendChild(cEl);

            // The payer's brought-forward balance is added to net and gross but not to VAT.
            // Example: net 100, VAT 20, gross 120 and BFbalance 30 give 130, 20 and 150. Values
            // use the default double ToString, so their text follows the current culture.
            subEl = document.CreateElement("total_net_statement");
            subEl.InnerText = (totalNetStatement.Value + payer.BFbalance).ToString();
            cEl.AppendChild(subEl);

            subEl = document.CreateElement("total_vat_statement");
            subEl.InnerText = totalVatStatement.ToString();
            cEl.AppendChild(subEl);

            subEl = document.CreateElement("total_statement_gross");
            subEl.InnerText = (totalStatement.Value + payer.BFbalance).ToString();
            cEl.AppendChild(subEl);

            document.AppendChild(el);
        }

        #endregion

        #region Attributes

        //v7.0 additions
        private StringAttribute bankName = new StringAttribute(1, 50, InformationDomainEnum.Database);
        /// <summary>
        /// Each stored value is a typed attribute object. The ...Attribute property hands out that
        /// object itself, while the plain property reads or writes its Value. The same pattern
        /// holds for the fields below.
        /// </summary>
        public StringAttribute BankNameAttribute { get { return bankName; } }
        public string BankName { get { return bankName.Value; } set { bankName.Value = value; } }

        private StringAttribute sortCode = new StringAttribute(0, 6, InformationDomainEnum.Database);
        public StringAttribute SortCodeAttribute { get { return sortCode; } }
        public string SortCode { get { return sortCode.Value; } set { sortCode.Value = value; } }

        protected StringAttribute accountName = new StringAttribute(1, 50, InformationDomainEnum.Database);
        public StringAttribute AccountNameAttribute { get { return accountName; } }
        public string AccountName { get { return accountName.Value; } set { accountName.Value = value; } }

        protected StringAttribute accountNumber = new StringAttribute(8, 8, InformationDomainEnum.Database);
        public StringAttribute AccountNoAttribute { get { return accountNumber; } }
        public string AccountNo
        {
            get
            { return accountNumber.Value; }
            set
            { accountNumber.Value = value; }
        }

        /// <summary>
        /// The three totals are filled only by calculateTotalValues in the data-driven
        /// constructors. ToXml reads the fields directly.
        /// </summary>
        private DoubleAttribute totalNetStatement = new DoubleAttribute(InformationDomainEnum.Database);
        public DoubleAttribute TotalNetStatementAttribute { get { return totalNetStatement; } }
        public double TotalNetStatement 
        { 
            get 
            { 
                return totalNetStatement.Value; 
            } 
            set 
            { 
                totalNetStatement.Value = value;                
            } 
        }

        private DoubleAttribute totalVatStatement = new DoubleAttribute(InformationDomainEnum.Database);
        public DoubleAttribute TotalVATStatementAttribute { get { return totalVatStatement; } }
        public double TotalVAtStatement 
        { 
            get 
            { 
                return totalVatStatement.Value; 
            }
            set 
            {
                totalVatStatement.Value = value;                
            } 

        }

        private DoubleAttribute totalStatement = new DoubleAttribute(InformationDomainEnum.Database);
        public DoubleAttribute TotalStatementAttribute { get { return totalStatement; } }
        public double TotalSatement 
        {
            get
            {
                return totalStatement.Value;
            }
            set
            {
                totalStatement.Value = value;
            }
        }

        private BoolAttribute updateCommunication = new BoolAttribute(InformationDomainEnum.Database);
        public BoolAttribute UpdateCommunicationAttribute { get { return updateCommunication; } }
        public bool UpdateCommunication
        {
            get
            {
                return updateCommunication.Value;
            }
            set
            {
                updateCommunication.Value = value;
            }
        }

        /// <summary>
        /// Field initializers run before either constructor body, so payer and pupils already exist
        /// when the constructors populate them.
        /// </summary>
        public ValidationErrors Errors = new ValidationErrors();
        public Payer payer = new Payer();
        public FeesPupils pupils = new FeesPupils();
        private Instalments instalments = new Instalments();
 
        #endregion
    }
}
