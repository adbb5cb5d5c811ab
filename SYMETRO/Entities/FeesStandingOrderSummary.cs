/*
 * Represents one scheduled standing-order payment: payer, student, schedule, link, frequency,
 * date, amount, installment type and order IDs. It is filled from a database row, after which
 * change flags are cleared. Validation, change checks and undo are passed to AbstractAttribute's
 * shared helpers. For saving, only the payment schedule ID and amount are written out, so a change
 * to any other field affects Changed but is not part of the saved XML. Assign copies only the
 * amount from another summary.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesStandingOrderSummary:IValidateable
	{
		private IntegerAttribute	payerID=new IntegerAttribute(InformationDomainEnum.Select);
		private IntegerAttribute	studentID=new IntegerAttribute(InformationDomainEnum.Select);
		private IntegerAttribute	paymentScheduleID=new IntegerAttribute(InformationDomainEnum.Select);
		private IntegerAttribute    payerStudentLinkID=new IntegerAttribute(InformationDomainEnum.Select);
		/// <summary>
		/// Uses the full cached frequency list, unlike the batch header, which offers only MONTH
		/// and TERM.
		/// </summary>
		private EntityAttribute		standingOrderFrequency = new EntityAttribute(InformationDomainEnum.Select,new AbstractCollectionReference(FeesCache.GetStandingOrderFrequencys)) ;
		private DateAttribute		paymentDate= new DateAttribute(Cache.DBMinDate,Cache.DBMaxDate,InformationDomainEnum.Select);
		/// <summary>
		/// The amount range runs from 0.0 to 999999999.0.
		/// </summary>
		private DoubleAttribute		amount = new DoubleAttribute(0.0,999999999.0, 2,InformationDomainEnum.Select);
		private EntityAttribute		standingOrderInstallmentType= new EntityAttribute(InformationDomainEnum.Select,new AbstractCollectionReference(FeesCache.GetStandingOrderInstallmentTypes)) ;
		private IntegerAttribute	standingOrderID=new IntegerAttribute(InformationDomainEnum.Select);


		public IntegerAttribute PayerIDAttribute
		{
			get {return payerID;}
		}
		public IntegerAttribute StudentIDAttribute
		{
			get {return studentID;}
		}
		public IntegerAttribute PaymentScheduleIDAttribute
		{
			get {return paymentScheduleID;}
		}
		public IntegerAttribute PayerStudentLinkIDAttribute
		{
			get {return this.payerStudentLinkID;}
		}
		public EntityAttribute StandingOrderFrequencyAttribute
		{
			get { return standingOrderFrequency;}
		}
		public DateAttribute PaymentDateAttribute
		{
			get {return paymentDate; }
		}
		public DoubleAttribute AmountAttribute
		{
			get {return amount;}
		}
		public EntityAttribute StandingOrderInstallmentTypeAttribute
		{
			get { return standingOrderInstallmentType; }
		}
		public IntegerAttribute StandingOrderIDAttribute
		{
			get {return this.standingOrderID;}
		}
		public int PayerID
		{
			get { return payerID.Value;}
			set { payerID.Value = value;}
		}
		public int StudentID
		{
			get { return studentID.Value;}
			set { studentID.Value = value;}
		}
		public int PaymentScheduleID
		{
			get { return paymentScheduleID.Value;}
			set { paymentScheduleID.Value = value;}
		}
		public int PayerStudentLinkID
		{
			get {return this.payerStudentLinkID.Value;}
			set {this.payerStudentLinkID.Value = value;}
		}
		public DateTime PaymentDate
		{
			get { return paymentDate.Value;}
			set { paymentDate.Value = value;}
		}
		public double Amount
		{
			get { return amount.Value; }
			set { amount.Value = value;}
		}
		public int StandingOrderID
		{
			get {return this.standingOrderID.Value;}
			set {this.standingOrderID.Value = value;}
		}
		public FeesStandingOrderSummary()
		{
			initialiseAttributes();
		}
		/// <summary>
		/// Runs initialiseAttributes before Populate, so the required flag is already set when
		/// values are bound.
		/// </summary>
		public FeesStandingOrderSummary(DataRow dataRow)
		{
			initialiseAttributes();
			Populate(dataRow);
		}
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
		}
		public bool Valid()
		{
			return AbstractAttribute.Valid(this);
		}
		public bool Changed()
		{
			return AbstractAttribute.Changed(this);
		}		
		public void UndoChanges()
		{
			AbstractAttribute.UndoChanges(this);
		}
		/// <summary>
		/// Amount is the only attribute this class marks as required.
		/// </summary>
		private void initialiseAttributes()
		{
			amount.Required=true;
		}
		/// <summary>
		/// This is only called from the row constructor. Clearing flags at the end makes a freshly
		/// loaded row report as unchanged.
		/// </summary>
		private void Populate(DataRow dataRow)
		{	
			SqlBinding.BindAttribute(dataRow, "student_id", this.studentID);
			SqlBinding.BindAttribute(dataRow, "payer_id", this.payerID);
			SqlBinding.BindAttribute(dataRow,"standing_order_payment_schedule_id",this.paymentScheduleID);
			SqlBinding.BindAttribute(dataRow,"payer_student_link_id",this.payerStudentLinkID);
			SqlBinding.BindAttribute(dataRow,"standing_order_frequency_id",this.standingOrderFrequency);
			SqlBinding.BindAttribute( dataRow,"payment_date",this.paymentDate);
			SqlBinding.BindAttribute(dataRow,"amount",this.amount);
			SqlBinding.BindAttribute(dataRow,"standing_order_installment_type_id",this.standingOrderInstallmentType);
			SqlBinding.BindAttribute(dataRow,"standing_order_id",this.standingOrderID);
			ClearChangeFlags();
		}
		/// <summary>
		/// Appends two values in the order of GetSaveXMLColumnsNames. The schedule ID is passed as
		/// a plain int, while the amount is passed as its attribute.
		/// </summary>
		public void GenerateSaveXML(DatabaseXMLParameter xmlParameter)
		{
			xmlParameter.AppendData(this.PaymentScheduleID,this.AmountAttribute);
		}
		public static string[] GetSaveXMLColumnsNames()
		{
			// The saved name "payment_schedule_id" differs from the
			// "standing_order_payment_schedule_id" column read in Populate.
			return new string[]{"payment_schedule_id","amount"};
		}
		/// <summary>
		/// Only Amount is copied. IDs, date, frequency and installment type stay as they were.
		/// </summary>
		public void Assign(FeesStandingOrderSummary source)
		{
			this.Amount = source.Amount;
		}
	}
}
