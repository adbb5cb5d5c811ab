/*
 * Represents one dated entry in a payment type's schedule, linking a schedule ID and a payment
 * type ID to a payment date. Rows are loaded through the DataRow constructor, which sets up the
 * date rule, binds the columns and clears change flags. BuildSaveXML writes the three values in
 * the order of GetSaveXMLColumnNames.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesPaymentTypeSchedule:EntityDataSetMapper.IGetAttributes
	{
		#region - Attribute declaration -
		private IntegerAttribute				paymentScheduleId					= new IntegerAttribute(InformationDomainEnum.Database);
		private IntegerAttribute				paymentTypeId						= new IntegerAttribute(InformationDomainEnum.Database);
		/// <summary>
		/// Bounded by the database date limits from Cache; it is the only attribute marked
		/// required.
		/// </summary>
		private DateAttribute					paymentDate							= new DateAttribute(Cache.DBMinDate,Cache.DBMaxDate, InformationDomainEnum.Database);
		#endregion

		#region - Attribute Accessors -
		public int	PaymentScheduleId			
		{			
			get{return paymentScheduleId.Value;}
			set{paymentScheduleId.Value	= value;}
		}
		public int	PaymentTypeId				
		{				
			get{return paymentTypeId.Value;}
			set{paymentTypeId.Value = value;}
		}
		public DateTime PaymentDate				
		{				
			get{return paymentDate.Value;}
			set{paymentDate.Value = value;}
		}
		#endregion

		#region - Attribute Properties -
		public IntegerAttribute PaymentScheduleIdAttribute
		{
			get{return paymentScheduleId;}
		}
		public IntegerAttribute PaymentTypeIdAttribute
		{
			get{return paymentTypeId;}
		}
		public DateAttribute PaymentDateAttribute
		{
			get{return paymentDate;}
		}

		#endregion

		#region - Object creation & initialisation -
		public FeesPaymentTypeSchedule()
		{
			initialiseAttributes();
		}

		public void initialiseAttributes()
		{
			paymentDate.Required		= true;
			// This description is turned into a label in the messages from the collection's date
			// checks.
			paymentDate.Description		= "Schedule Date";
		}
		public FeesPaymentTypeSchedule(DataRow dataRow)
		{
			initialiseAttributes();
			Populate(dataRow);
			ClearChangeFlags();
		}
		#endregion
		#region - Populate -
		public void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow,"payment_schedule_id",		paymentScheduleId);
			SqlBinding.BindAttribute(dataRow,"payment_type_id",			paymentTypeId);
			SqlBinding.BindAttribute(dataRow,"payment_date",			paymentDate);
		}
		#endregion
		
		#region - Save XMl stuff -
		public static string[] GetSaveXMLColumnNames() 
		{ 
			return new string[]{"payment_schedule_id","payment_type_id","payment_date"}; 
		}

		public void BuildSaveXML(DatabaseXMLParameter xmlParameter)
		{

			// Plain values are passed in the same order as GetSaveXMLColumnNames.
			xmlParameter.AppendData(	PaymentScheduleId,
										PaymentTypeId,
										PaymentDate);
		}
		#endregion
		
		#region - Change and valideation methods -
		public void ClearChangeFlags()
		{
			AbstractAttribute.ClearChangeFlags(this);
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
		/// Passes no error list, so the result is only a yes or no.
		/// </summary>
		public bool Valid()
		{
			return AbstractAttribute.Valid(this);
		}
		#endregion
		#region IGetAttributes Members

		/// <summary>
		/// Only the payment date is listed, so code working through IGetAttributes sees that one
		/// attribute and not the two IDs.
		/// </summary>
		public AbstractAttribute[] Attributes()
		{
			return new AbstractAttribute[]{paymentDate};
		}

		#endregion
	}
}
