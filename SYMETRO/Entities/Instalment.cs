/*
 * Holds one direct debit instalment as typed attribute fields and writes it as an XML Row for a
 * report data section. The DataRow constructor fills only the date, amount, schedule name, pupil
 * name and pupil reference from named columns. Ids such as InstalmentId and PayerId are set
 * through their properties instead. Instalments creates these objects from query rows and calls
 * ToXml on each one.
 */
using System;
using System.Data;
using System.Xml;


namespace SYMETRO.Entities
{
	/// <summary>
	/// A scheduled direct debit instalment for a payer.
	/// </summary>
    public class Instalment
    {
        #region Constructor

        public Instalment() { }

        /// <summary>
        /// Binds by column name through SqlBinding, so the row must carry payment_date, dd_amount,
        /// description, student_name and pupil_ref. The description column feeds the schedule name.
        /// </summary>
        public Instalment(DataRow row) 
        {
            SqlBinding.BindAttribute(row, "payment_date", collectionDate);
            SqlBinding.BindAttribute(row, "dd_amount", amount);
            SqlBinding.BindAttribute(row, "description", scheduleName);
            SqlBinding.BindAttribute(row, "student_name", pupilName);
            SqlBinding.BindAttribute(row, "pupil_ref", pupilRef);
            
        }

        #endregion

        #region Methods

        /// <summary>
        /// Emits six child elements in a fixed order. The date and amount use the default ToString,
        /// so their text follows the current culture. dispatch_Date is not stored on the object: it
        /// is today's date taken when ToXml runs, so two calls on either side of midnight differ.
        /// </summary>
        public virtual XmlElement ToXml(XmlDocument document)
        {
            XmlElement el = document.CreateElement("Row");

            XmlElement subEl = null;

            subEl = document.CreateElement("schedule_name");
            subEl.InnerText = ScheduleName;
            el.AppendChild(subEl);

            subEl = document.CreateElement("instalment_date");
            subEl.InnerText = CollectionDate.ToString();
            el.AppendChild(subEl);

            subEl = document.CreateElement("amount");
            subEl.InnerText = Amount.ToString();
            el.AppendChild(subEl);

            subEl = document.CreateElement("pupil_name");
            subEl.InnerText = PupilName;
            el.AppendChild(subEl);

            subEl = document.CreateElement("pupil_ref");
            subEl.InnerText = PupilRef;
            el.AppendChild(subEl);

            subEl = document.CreateElement("dispatch_Date");
            subEl.InnerText = DateTime.Now.Date.ToString();
            el.AppendChild(subEl);
  
            return el;
        }
        #endregion

        #region Atttributes

        /// <summary>
        /// Each field below follows one pattern. The attribute object holds the value with the
        /// bounds and domain given at construction, the plain property reads or writes its Value,
        /// and the ...Attribute property exposes the object itself.
        /// </summary>
        private IntegerAttribute instalmentId = new IntegerAttribute(0, 999999, InformationDomainEnum.Database);
        public int InstalmentId { get { return instalmentId.Value; } set { instalmentId.Value = value; } }
        public IntegerAttribute InstalmentIdAttribute { get { return instalmentId; } }

        private IntegerAttribute payerPayforLinkId = new IntegerAttribute( 0, 999999, InformationDomainEnum.Database);
        public int PayerPayForLinkId { get { return payerPayforLinkId.Value; } set { payerPayforLinkId.Value = value; } }
        public IntegerAttribute PayerPayForLinkIdAttribute { get { return payerPayforLinkId; } }
        
        /// <summary>
        /// amount and collectionDate are protected rather than private, so derived classes can
        /// reach these attribute objects directly.
        /// </summary>
        protected DoubleAttribute amount = new DoubleAttribute(-999999.99, 999999.99, 2, InformationDomainEnum.Database);
        public double Amount { get { return amount.Value; } set { amount.Value = value; } }
        public DoubleAttribute AmountAttribute { get { return amount; } }

        /// <summary>
        /// The date bounds are read from Cache.DBMinDate and Cache.DBMaxDate each time an
        /// Instalment is created.
        /// </summary>
        protected DateAttribute collectionDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Database);
        public DateTime CollectionDate { get { return collectionDate.Value; } set { collectionDate.Value = value; } }
        public DateAttribute CollectionDateAttribute { get { return collectionDate; } }

        private StringAttribute scheduleName = new StringAttribute(0, 200, InformationDomainEnum.Database);
        public string ScheduleName { get { return scheduleName.Value; } set { scheduleName.Value = value; } }
        public StringAttribute ScheduleNameAttribute { get { return scheduleName; } }

        private IntegerAttribute pupilId = new IntegerAttribute(0, 999999, InformationDomainEnum.Database);
        public int PupilId { get { return pupilId.Value; } set { pupilId.Value = value; } }
        public IntegerAttribute PupilIdAttribute { get { return pupilId; } }

        private IntegerAttribute instalmentScheduleId = new IntegerAttribute(0, 999999, InformationDomainEnum.Database);
        public int InstalmentScheduleId { get { return instalmentScheduleId.Value; } set { instalmentScheduleId.Value = value; } }
        public IntegerAttribute InstalmentScheduleIdAttribute { get { return instalmentScheduleId; } }

        private IntegerAttribute payerId = new IntegerAttribute(0, 999999, InformationDomainEnum.Database);
        public int PayerId { get { return payerId.Value; } set { payerId.Value = value; } }
        public IntegerAttribute PayerIdAttribute { get { return payerId; } }

        private StringAttribute pupilName = new StringAttribute(0, 60, InformationDomainEnum.Database);
        public string PupilName{ get {return pupilName.Value;} set {pupilName.Value = value;}}
        public StringAttribute PupilNameAttribute { get { return pupilName; } }

        private StringAttribute pupilRef = new StringAttribute(0, 20, InformationDomainEnum.Database);
        public string PupilRef { get { return pupilRef.Value; } set { pupilRef.Value = value; } }
        public StringAttribute PupilRefAttribute { get { return pupilRef; } }
        #endregion
    }
}
