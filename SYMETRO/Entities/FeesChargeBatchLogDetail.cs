/*
 * Represents one charge line inside a fee charge batch, read from a DataRow into bound attributes
 * that are exposed both as value properties and as attribute objects. Populate maps the code,
 * charge and batch descriptions, batch number, amount, charge date, payer reference, student and
 * payer names, pupil reference and sequence number columns. BatchDescription, BatchNumber and
 * SequenceNumber have getters only, so outside this class they change only through Populate or
 * their attribute objects. The id attribute is not read from the row; it changes only through Id
 * or ID.
 */
using System;
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesChargeBatchLogDetail.
	/// </summary>
	public class FeesChargeBatchLogDetail:IIDEntity
	{
		#region Fields
		private IntegerAttribute id = new IntegerAttribute(0,99999,InformationDomainEnum.DatabaseAndUser);
		private StringAttribute code = new StringAttribute(0,10,InformationDomainEnum.DatabaseAndUser);
		private StringAttribute chargeDescription = new StringAttribute(0,30,InformationDomainEnum.DatabaseAndUser);
		private StringAttribute batchDescription = new StringAttribute(0,30,InformationDomainEnum.DatabaseAndUser);
		/// <summary>
		/// Built without bounds, unlike the other attributes here; filled from the batch_no column.
		/// </summary>
		private IntegerAttribute batchNumber = new IntegerAttribute(InformationDomainEnum.DatabaseAndUser);
		private StringAttribute payerRef = new StringAttribute(0,10,InformationDomainEnum.DatabaseAndUser);
		/// <summary>
		/// The amount attribute is given a lower bound of 0 and no practical upper bound.
		/// </summary>
		private DoubleAttribute amount = new DoubleAttribute(0,double.MaxValue,InformationDomainEnum.DatabaseAndUser);
		private DateAttribute chargedDate =new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate,InformationDomainEnum.DatabaseAndUser);
		private StringAttribute student = new StringAttribute(0,60, InformationDomainEnum.DatabaseAndUser);
		private StringAttribute payer = new StringAttribute(0, 60, InformationDomainEnum.DatabaseAndUser);
		private StringAttribute pupilRef = new StringAttribute(0, 15, InformationDomainEnum.DatabaseAndUser);
		private IntegerAttribute sequenceNumber = new IntegerAttribute(0,99999999,InformationDomainEnum.DatabaseAndUser);
		#endregion

		#region Properties
		public int Id
		{
			get{ return id.Value;}
			set{ id.Value = value;}
		}
		public string Code
		{
			get{ return code.Value;}
			set{ code.Value = value;}
		}
		public string ChargeDescription
		{
			get{ return chargeDescription.Value;}
			set{ chargeDescription.Value = value;}
		}
		/// <summary>
		/// Read-only; the value comes from the batch_description column in Populate.
		/// </summary>
		public string BatchDescription
		{
			get{ return batchDescription.Value;}
		}
		/// <summary>
		/// Read-only; the value comes from the batch_no column in Populate.
		/// </summary>
		public int BatchNumber
		{
			get{ return batchNumber.Value;}
		}
		public string PayerRef
		{
			get{ return payerRef.Value;}
			set {payerRef.Value = value;}
		}
		public double Amount
		{
			get{ return amount.Value;}
			set {amount.Value = value;}
		}
		public DateTime ChargedDate
		{
			get{ return chargedDate.Value;}
			set{ chargedDate.Value = value;}
		}
		public string Student
		{
			get{return student.Value;}
			set{student.Value = value;}
		}
		public string Payer
		{
			get{return payer.Value;}
			set{payer.Value = value;}
		}
		public string PupilRef
		{
			get{return pupilRef.Value;}
			set{pupilRef.Value = value;}
		}
		/// <summary>
		/// Read-only; the value comes from the sequence_number column in Populate.
		/// </summary>
		public int SequenceNumber
		{
			get{return sequenceNumber.Value;}
		}
		#endregion

		#region Attribute Properties

		public IntegerAttribute IdAttribute
		{
			get{ return id;}
		}
		public StringAttribute CodeAttribute
		{
			get{ return code;}
		}
		public StringAttribute ChargeDescriptionAttribute
		{
			get{ return chargeDescription;}
		}
		public StringAttribute BatchDescriptionAttribute
		{
			get{ return batchDescription;}
		}
		public IntegerAttribute BatchNumberAttribute
		{
			get{ return batchNumber;}
		}
		public StringAttribute PayerRefAttribute
		{
			get{ return payerRef;}
		}
		public DoubleAttribute AmountAttribute
		{
			get{ return amount;}
		}
		public DateAttribute ChargedDateAttribute
		{
			get{ return chargedDate;}
		}
		public StringAttribute PayerAttribute
		{
			get{ return payer;}
		}
		public StringAttribute StudentAttribute
		{
			get{ return student;}
		}
		public StringAttribute PupilRefAttribute
		{
			get{ return pupilRef;}
		}
		public IntegerAttribute SequenceNumberAttribute
		{
			get{ return sequenceNumber;}
		}
		#endregion
		/// <summary>
		/// Leaves every attribute as constructed; fill it through the setters or by calling
		/// Populate.
		/// </summary>
		public FeesChargeBatchLogDetail()
		{
		
		}

		public FeesChargeBatchLogDetail(DataRow dataRow)
		{
			this.Populate(dataRow);
		}

		#region Methods
		/// <summary>
		/// Some lines pass the private fields and others the attribute properties, but each pair
		/// refers to the same attribute object, so the binding is the same either way. The id
		/// column is not bound.
		/// </summary>
		public void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow,"code",CodeAttribute);
			SqlBinding.BindAttribute(dataRow,"charge_description",chargeDescription);
			SqlBinding.BindAttribute(dataRow, "batch_description", batchDescription);
			SqlBinding.BindAttribute(dataRow, "batch_no", batchNumber);
			SqlBinding.BindAttribute(dataRow,"amount",this.AmountAttribute);
			SqlBinding.BindAttribute(dataRow,"charge_date",this.ChargedDateAttribute);
			SqlBinding.BindAttribute(dataRow, "bill_payer_ref",PayerRefAttribute);
			SqlBinding.BindAttribute(dataRow,"studentname",StudentAttribute);
			SqlBinding.BindAttribute(dataRow,"payername",PayerAttribute);
			SqlBinding.BindAttribute(dataRow, "pupil_ref", PupilRefAttribute);
			SqlBinding.BindAttribute(dataRow, "sequence_number", SequenceNumberAttribute);
			
		}
		/// <summary>
		/// Reads and writes the charge description, so setting Description changes
		/// ChargeDescription too.
		/// </summary>
		public string Description
		{
			get
			{
				return chargeDescription.Value;
			}
			set
			{
				chargeDescription.Value = value;
			}
		}

		/// <summary>
		/// Reads and writes the id attribute, the same one as Id; Populate does not set it.
		/// </summary>
		public int ID
		{
			get
			{
				return id.Value;
			}
			set
			{
				id.Value = value;
			}
		}
		#endregion
	}}
