/*
 * Bill payer entity that adds a change-tracked attribute collection, bank accounts and a
 * validation error list to FeesBillPayerSummary. Each constructor builds the attribute collection
 * first, then clears change flags so the object starts out unchanged.
 */
using System.Data;

namespace SYMETRO.Entities
{
	public class  FeesPayer: FeesBillPayerSummary
	{
		protected AttributesCollection attributes;
		private AttributesCollection Attributes {get {return attributes;}}
		
		private FeesPayerBankAccounts feesPayerBankAccounts  = new FeesPayerBankAccounts();
		public FeesPayerBankAccounts FeesPayerBankAccouts {get{return feesPayerBankAccounts;}}
		public ValidationErrors ValidationErrors = new ValidationErrors();

		public FeesPayer()
		{
			attributes = new AttributesCollection(this);
			feesPayerBankAccounts = new FeesPayerBankAccounts();
			ClearChangeFlags();
		}
		
		public FeesPayer(DataRow row)
		{
			attributes = new AttributesCollection(this);
			Populate(row);
			ClearChangeFlags();
		}

		public FeesPayer(DataTable table)
		{
			attributes = new AttributesCollection(this);
			ClearChangeFlags();
		}
		
		public override bool Valid()
		{
			// Clearing first means ValidationErrors holds only the problems from this call.
			ValidationErrors.Clear();
			bool result = true;
			
			result = AbstractAttribute.Valid(this,ValidationErrors) && result;
			
			return result;
		}

		/// <summary>
		/// Stops calling Changed() once one attribute reports true, and a payer whose Status is New
		/// counts as changed even when no attribute has changed.
		/// </summary>
		public override bool Changed()
		{
			bool changed = false;
			foreach(AbstractAttribute attribute in Attributes)
				changed = changed || attribute.Changed();
			if(changed || Status == (int)FeesEntityStatusEnum.New)
				changed = true;
			return changed;
		}
		
		public override void ClearChangeFlags()
		{
			foreach(AbstractAttribute attribute in Attributes)
			{
				attribute.ClearChangeFlag();
			}
		}

		/// <summary>
		/// Attribute values are cloned, but the bank account collection object itself is taken over
		/// from copyThis.
		/// </summary>
		public virtual void Assign(FeesPayer copyThis)
		{
			Attributes.CloneValues(copyThis.Attributes);
			feesPayerBankAccounts = copyThis.feesPayerBankAccounts;
			Status = copyThis.Status;
		}
	}
}
