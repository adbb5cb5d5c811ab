using System;
namespace SYMETRO.Entities
{
	/// <summary>
	/// A surcharge charge code entry for a charge bill batch.
	/// </summary>
	public class SurchargeEntry:ChargeCode
	{		
		#region Private Members	
		/// <summary>
		/// Batch ids outside 0 to 999999 are out of range for this attribute.
		/// </summary>
		IntegerAttribute chargeBillBatchId = new IntegerAttribute(0, 999999, InformationDomainEnum.Basic);
		DateAttribute chargeDate = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Basic);
		BoolAttribute interimCharge = new BoolAttribute(InformationDomainEnum.Basic);
		DateAttribute dateFrom = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Basic);
		DateAttribute dateTo = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Basic);
		DoubleAttribute minInterest = new DoubleAttribute(0,9999999.99,2, InformationDomainEnum.Basic);
		/// <summary>
		/// The allowed interest types come from the surcharge calculation methods held in
		/// FeesCache.
		/// </summary>
		EntityAttribute interestType = new EntityAttribute(InformationDomainEnum.Basic, new AbstractCollectionReference(FeesCache.GetSurchargeCalculationMethods), true);	
		#endregion 

		#region Public Methods

		#region Constructors / Initialiser

		public SurchargeEntry()   
		{   
			initialiseAttributes();
		}


		/// <summary>
		/// Creates new Surcharge Entry.
		/// </summary>
		/// <param name="batchID"></param>
		
		public SurchargeEntry(int batchID):this()
		{
			chargeBillBatchId.Value = batchID;
			// initialiseAttributes runs a second time here, after this() has already run it. The
			// batch id survives because initialiseAttributes never assigns it.
			initialiseAttributes();
		}

		public override void initialiseAttributes()
		{
			base.initialiseAttributes();
			chargeBillBatchId.Required =true;

			// All three dates default to today, so a new entry starts as a single-day range.
			chargeDate.Value = DateTime.Today.Date;
			dateFrom.Value = DateTime.Today.Date;
			dateTo.Value = DateTime.Today.Date;
			interimCharge.Value = true;
			// The default interest type is the method with ID 1 in the cached list.
			interestType.Value = FeesCache.GetSurchargeCalculationMethods().ItemByID(1); 
            minInterest.Value = 0;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Property for getting Charge Bill Batch ID
		/// </summary>
		public int ChargeBillBatchId
		{
			get{return chargeBillBatchId.Value;}
			set{chargeBillBatchId.Value=value;}
		}
		/// <summary>
		/// Property for getting Charge Date
		/// </summary>
		public DateTime ChargeDate
		{
			get{return chargeDate.Value;}
			set{chargeDate.Value=value;}
		}

		/// <summary>
		/// Property for getting the Interim Charge flag
		/// </summary>
		public bool InterimCharge
		{
			get{return interimCharge.Value;}
			set{interimCharge.Value=value;}
		}

		/// <summary>
		/// Property for getting Date From
		/// </summary>
		public DateTime DateFrom
		{
			get{return dateFrom.Value;}
			set{dateFrom.Value=value;}
		}

		/// <summary>
		/// Property for getting Date To
		/// </summary>
		public DateTime DateTo
		{
			get{return dateTo.Value;}
			set{dateTo.Value=value;}
		}



		
		/// <summary>
		/// Property for getting Min Interest
		/// </summary>
		public double MinInterest
		{
			// Read only here; it can be changed through MinimumInterestAttribute.
			get{return minInterest.Value;}			
		}

		/// <summary>
		/// Property for getting Interest Type
		/// </summary>
		public FeesChargeCalculationMethod InterestType
		{
			// Returns null if the stored entity is not a FeesChargeCalculationMethod.
			get{return interestType.Value as FeesChargeCalculationMethod;}		
		
		}
		/// <summary>
		/// Property for the charge bill batch id 
		/// </summary>
		public IntegerAttribute ChargeBillBatchIdAttribute
		{
			get{return chargeBillBatchId;}
		}

		/// <summary>
		/// Property for the charge date 
		/// </summary>
		public DateAttribute ChargeDateAttribute
		{
			get{return chargeDate;}
		}

		/// <summary>
		/// Property for the interim charge 
		/// </summary>
		public BoolAttribute InterimChargeAttribute
		{
			get{return interimCharge;}
		}

		/// <summary>
		/// Property for the date from 
		/// </summary>
		public DateAttribute DateFromAttribute
		{
			get{return dateFrom;}
		}

		/// <summary>
		/// Property for the date to 
		/// </summary>
		public DateAttribute DateToAttribute
		{
			get{return dateTo;}
		}


		/// <summary>
		/// Property for the minimum interest
		/// </summary>
		public DoubleAttribute MinimumInterestAttribute
		{
			get{return minInterest;}
		}

		/// <summary>
		/// Property for the interest type
		/// </summary>
		public EntityAttribute InterestTypeAttribute
		{
			get{return interestType;}
		}

		#endregion
		
		#endregion
	}
}
