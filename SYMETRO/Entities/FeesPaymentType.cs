/*
 * Represents a payment type and its settings as database-bound attribute objects, exposed through
 * typed properties and through the attributes themselves. A row is loaded with Populate, which
 * also makes the code read-only and clears change flags. GetXMLContent turns the current values
 * into save XML by pairing the values from BuildSaveXML with the names from GetSaveXMLColumnNames.
 * Valid combines the attribute-level checks with its own rules on code, description and the two
 * instalment options. The payment type category is held as an entity attribute backed by the
 * category list from FeesCache.
 */
using System;
using System.Data;

namespace SYMETRO.Entities
{
	public class FeesPaymentType : IIDEntity, IIDCodeDescriptionInactiveEntity,IAssignable
	{
		#region Attributes

		/// <summary>
		/// Filled by Valid and exposed through ValidationErrorsCols; Valid clears it rather than
		/// replacing it, so a reference taken earlier sees the new errors.
		/// </summary>
		private ValidationErrors				validationErrors					= new ValidationErrors();

		private IntegerAttribute				paymentTypeId						= new IntegerAttribute(1,99999,InformationDomainEnum.Database);
		private StringAttribute					code								= new StringAttribute(0,8,InformationDomainEnum.Database);
		private StringAttribute					description							= new StringAttribute(0,32,InformationDomainEnum.Database);
		private IntegerAttribute				noOfInstalments						= new IntegerAttribute(0,255,InformationDomainEnum.Database);
		private BoolAttribute					suppressOnBillPrinting				= new BoolAttribute(InformationDomainEnum.Database);
		private BoolAttribute					suppressOnStatements				= new BoolAttribute(InformationDomainEnum.Database);
		private BoolAttribute					ddType								= new BoolAttribute(InformationDomainEnum.Database);
		private BoolAttribute					scheduleOfPayment					= new BoolAttribute(InformationDomainEnum.Database);
		private BoolAttribute					equalInstalment						= new BoolAttribute(InformationDomainEnum.Database);
		private BoolAttribute					system								= new BoolAttribute(InformationDomainEnum.Database);
		private BoolAttribute					active								= new BoolAttribute(InformationDomainEnum.Database);
		private BoolAttribute					includeExtrasInFirstInst			= new BoolAttribute(InformationDomainEnum.Database);
		/// <summary>
		/// Holds a category entity; when saving, only its ID is written.
		/// </summary>
		private EntityAttribute					paymentTypeCategory					= new EntityAttribute(InformationDomainEnum.Database,new AbstractCollectionReference(FeesCache.GetPaymentTypeCategorys));
		/// <summary>
		/// Not read by Populate or written by BuildSaveXML, so its value lives only on the object.
		/// </summary>
		private BoolAttribute					selected							= new BoolAttribute(InformationDomainEnum.Database);

		#endregion

		#region Object creation
		/// <summary>
		/// Only this constructor runs initialiseAttributes; the row constructor goes straight to
		/// Populate, so the required flags and the false defaults set there are not applied to
		/// objects loaded from a row.
		/// </summary>
		public FeesPaymentType()
		{
			initialiseAttributes();
		}

		public FeesPaymentType(DataRow dataRow)
		{
			Populate(dataRow);
		}
		#endregion

		#region - initialiseAttributes -
		/// <summary>
		/// Public, so a caller can also apply the required flags and defaults to an object built
		/// from a row. It sets three flags to false and starts a new error list.
		/// </summary>
		public void initialiseAttributes()
		{
			paymentTypeId.ReadOnly					= true;
			paymentTypeId.Required					= true;
			code.Required							= true;
			description.Required					= true;
			noOfInstalments.Required				= true;
			suppressOnBillPrinting.Required			= true;
			suppressOnBillPrinting.Value			= false;
			suppressOnStatements.Required			= true;
			suppressOnStatements.Value				= false;
			ddType.Required							= true;
			ddType.Value							= false;
			paymentTypeCategory.Required			= true;

			validationErrors						= new ValidationErrors();
		}
		#endregion

		#region - Populate & save xml-
		/// <summary>
		/// ddType and selected are not read from the row. Code is made read-only after loading, and
		/// the change flags are cleared so the loaded values become the baseline.
		/// </summary>
		public void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "payment_type_id",						PaymentTypeIDAttribute);
			SqlBinding.BindAttribute(dataRow, "code",									code);
			SqlBinding.BindAttribute(dataRow, "description",							description);
			SqlBinding.BindAttribute(dataRow, "no_of_instalments",						noOfInstalments);
			SqlBinding.BindAttribute(dataRow, "suppress_on_bill_printing",				suppressOnBillPrinting);
			SqlBinding.BindAttribute(dataRow, "suppress_on_statements",					suppressOnStatements);
			SqlBinding.BindAttribute(dataRow, "include_all_extras_in_first_instalment",	includeExtrasInFirstInst);
			SqlBinding.BindAttribute(dataRow, "payment_type_category",					paymentTypeCategory);
			SqlBinding.BindAttribute(dataRow, "schedule_of_payment",					scheduleOfPayment);
			SqlBinding.BindAttribute(dataRow, "equal_installment",						equalInstalment);
			SqlBinding.BindAttribute(dataRow, "system",									system);
			SqlBinding.BindAttribute(dataRow, "active",									active);

			code.ReadOnly = true;
			ClearChangeFlags();
		}

		/// <summary>
		/// These save names differ from the column names read in Populate (e.g. paymenttype_id
		/// against payment_type_id), and their order must match the nine values passed in
		/// BuildSaveXML.
		/// </summary>
		private string[] GetSaveXMLColumnNames() 
		{ 
			return new string[]{"paymenttype_id","paymenttype_code","paymenttype_description","no_of_instalments","suppress_on_bill_printing","suppress_on_statements","payment_type_category","schedule_of_payment","include_extras_in_first_instalments"}; 
		}

		/// <summary>
		/// The category is written as the ID of the attribute's entity value.
		/// </summary>
		private void BuildSaveXML(DatabaseXMLParameter xmlParameter)
		{
			xmlParameter.AppendData(	paymentTypeId,
										code,
										description,
										noOfInstalments,
										suppressOnBillPrinting,
										suppressOnStatements,
										paymentTypeCategory.Value.ID,
										scheduleOfPayment,
										includeExtrasInFirstInst);
		}

		public string GetXMLContent() 
		{
			DatabaseXMLParameter xmlParameter = new DatabaseXMLParameter();
			BuildSaveXML(xmlParameter);

			return xmlParameter.XMLContent(GetSaveXMLColumnNames());
		}
		#endregion

		#region - Change & validation methods -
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
		/// Runs the attribute-level checks first so their errors are collected, then applies three
		/// extra rules in order. Each rule returns false at once, so at most one of those messages
		/// is added. For example, a code of "   " fails here as blank after trimming, even if no
		/// attribute error was found.
		/// </summary>
		public bool Valid()
		{
			validationErrors.Clear();
			bool valid = AbstractAttribute.Valid(this,validationErrors);

			if(code.Value.Trim().Length == 0)
			{
				validationErrors.Add(new ValidationError(Cache.UserInterfaceLabel(codeAttribute.Description) + " is required","",null));
				return false;
			}
			if(description.Value.Trim().Length == 0)
			{
				validationErrors.Add(new ValidationError(Cache.UserInterfaceLabel(descriptionAttribute.Description) + " is required","",null));
				return false;
			}
			// Equal instalments and a schedule of payment cannot both be set; both true fails.
			if(equalInstalment.Value && scheduleOfPayment.Value)
			{
				validationErrors.Add(new ValidationError(Cache.UserInterfaceLabel(scheduleOfPayment.Description) + " and " + Cache.UserInterfaceLabel(equalInstalment.Description) + " can not set to True simultaneously","",null));
				return false;
			}

			return valid;
		}
		#endregion

		#region - Overrided methods -
		public override string ToString()
		{
			return description.Value;
		}
		#endregion
	
		#region - Atribute Accessors -
		public int PaymentTypeId					
		{				
			get{return paymentTypeId.Value;}
			set{paymentTypeId.Value = value;}
		}
		public string Code							
		{				
			get{return code.Value;}
			set{code.Value = value;}
		}
		public string Description					
		{				
			get{return description.Value;}
			set{description.Value = value;}
		}
		public int NoOfInstalments					
		{			
			get{return noOfInstalments.Value;}
			set{noOfInstalments.Value = value;}
		}
		public bool SuppressOnPrinting				
		{			
			get{return suppressOnBillPrinting.Value;}
			set{suppressOnBillPrinting.Value = value;}
		}
		public bool SuppressOnStatements			
		{
			get{return suppressOnStatements.Value;}
			set{suppressOnStatements.Value = value;}
		}
		public bool DdType							
		{							
			get{return ddType.Value;}
			set{ddType.Value=value;}
		}
		public bool ScheduleOfPayment				
		{				
			get{return scheduleOfPayment.Value;}
			set{scheduleOfPayment.Value=value;}
		}
		public bool EqualInstalment					
		{					
			get{return equalInstalment.Value;}
			set{equalInstalment.Value=value;}
		}
		/// <summary>
		/// Gives access to the list filled by Valid; setting it replaces the list that Valid then
		/// clears and fills.
		/// </summary>
		public ValidationErrors ValidationErrorsCols
		{
			get{return validationErrors;}	
			set{validationErrors = value;}
		}
		public bool System							
		{							
			get{return system.Value;}
			set{system.Value=value;}
		}
		public bool Active								
		{							
			get{return active.Value;}
			set{active.Value = value;}
		}
		public bool IncludeExtrasInFirstInst		
		{		
			get{return includeExtrasInFirstInst.Value;}
			set{includeExtrasInFirstInst.Value=value;}
		}
		public FeesPaymentTypeCategory PaymentTypeCategory
		{
			get{return paymentTypeCategory.Value as FeesPaymentTypeCategory;}
			set{paymentTypeCategory.Value = value;}
		}
		public bool Selected
		{
			get{return selected.Value;}
			set{selected.Value = value;}
		}
		#endregion

		#region - Attribute Properties -
		public IntegerAttribute PaymentTypeIDAttribute
		{
			get{return paymentTypeId;}
		}
		public StringAttribute codeAttribute
		{
			get{return code;}
		}
		public StringAttribute descriptionAttribute
		{
			get{return description;}
		}
		public IntegerAttribute NoOfInstalmentsAttribute
		{
			get{return noOfInstalments;}
		}
		public BoolAttribute SuppressOnBillPrintingAttribute
		{
			get{return suppressOnBillPrinting;}
		}
		public BoolAttribute SuppressOnStatementsAttribute
		{
			get{return suppressOnStatements;}
		}
		public BoolAttribute DdTypeAttribute
		{
			get{return ddType;}
		}
		public BoolAttribute ScheduleOfPaymentAttribute
		{
			get{return scheduleOfPayment;}
		}
		public BoolAttribute EqualInstalmentAttribute
		{
			get{return equalInstalment;}
		}
		public BoolAttribute SystemAttribute
		{
			get{return system;}
		}
		public BoolAttribute Activettribute
		{
			get{return active;}
		}
		public BoolAttribute IncludeExtrasInFirstInstAttribute
		{
			get{return includeExtrasInFirstInst;}
		}
		public EntityAttribute PaymentTypeCategoryAttribute
		{
			get{return paymentTypeCategory;}
		}
		#endregion

		#region - IIDEntity Members -
		/// <summary>
		/// Same value as PaymentTypeId, so setting ID sets the attribute too.
		/// </summary>
		public int ID 
		{
			get{ return PaymentTypeId; }
			set{ PaymentTypeId = value; }
		}
		#endregion
		
		#region - IAssignable Members -
		/// <summary>
		/// Assigns a payment type to this payment type.
		/// </summary>
		/// <param name="source">payment type to assign from.</param>
		public void Assign(IAssignable source)
		{
			// Copies only the description, ID and code from the source, which is cast to
			// FeesPaymentType.
			FeesPaymentType paymentType	= source as FeesPaymentType;

			Description					= paymentType.Description;
			ID							= paymentType.ID;
			Code						= paymentType.Code;
		}
		#endregion

		#region - Additional stuff -
		/// <summary>
		/// Resets the identifying fields: description, ID and code are marked null, and the ID
		/// value is set to 0 before its null flag is set.
		/// </summary>
		public void Clear()
		{
			description.IsNull = true;
			paymentTypeId.Value = 0;
			paymentTypeId.IsNull = true;
			code.IsNull = true;
		}
		#endregion
	}
}
