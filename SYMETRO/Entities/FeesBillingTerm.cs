/*
 * Represents a billing term as database-bound attributes (an id, a name, a creation date and an
 * end date) loaded from a DataRow. Code and Description both read and write the same term name, so
 * setting one changes the other. Change tracking, validation and undo are passed to
 * AbstractAttribute helpers, and ToString returns the name.
 */
namespace SYMETRO.Entities
{
	using System;
	using System.Data;

	public class FeesBillingTerm : IIDCodeDescriptionEntity
	{
		public int ID 	
		{ 
			get { return billingTermId.Value;} 
			set { billingTermId.Value = value;}
		}
		public string Code
		{
			get { return termName.Value;}
			set { termName.Value = value;}
		}
		public string Description
		{
			get { return termName.Value; }
			set { termName.Value = value; }
		}


		private IntegerAttribute billingTermId = new IntegerAttribute(1, InformationDomainEnum.Database);
		private StringAttribute termName = new StringAttribute(0, 15, InformationDomainEnum.Database);
		/// <summary>
		/// Both dates are built with Cache.DBMinDate and Cache.DBMaxDate as their limits.
		/// </summary>
		private DateAttribute dateCreated = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Database);
		private DateAttribute dateTermEnd = new DateAttribute(Cache.DBMinDate, Cache.DBMaxDate, InformationDomainEnum.Database);


		// public attributes
		public int BillingTermId { get{ return billingTermId.Value; } set{ billingTermId.Value = value; } }
		public string TermName { get { return termName.Value; } set { termName.Value = value; } }
		public DateTime DateCreated { get { return dateCreated.Value; } set { dateCreated.Value = value; } }
		public DateTime DateTermEnd { get { return dateTermEnd.Value; } set { dateTermEnd.Value = value; } }

		// network attributes
		public IntegerAttribute BillingTermIdAttribute { get{ return billingTermId; } }
		public StringAttribute TermNameAttribute { get { return termName; } }
		public DateAttribute DateCreatedAttribute { get { return dateCreated; } }
		public DateAttribute DateTermEndAttribute { get { return dateTermEnd; } } 
				
		public FeesBillingTerm()
		{
		}
		public FeesBillingTerm(DataRow dataRow)
		{
			Populate(dataRow);
		}

		public void Populate(DataRow dataRow)
		{
			SqlBinding.BindAttribute(dataRow, "billing_term_Id", billingTermId);
			SqlBinding.BindAttribute(dataRow, "term_name", termName);
			SqlBinding.BindAttribute(dataRow, "date_created", dateCreated);
			SqlBinding.BindAttribute(dataRow, "date_termend", dateTermEnd);
			// Clearing flags after binding makes a freshly loaded term report Changed() as false
			// until it is edited.
			ClearChangeFlags();
		}

		public static string[] GetSaveXMLColumnNames()
		{
			// dateTermEnd has no entry among these save column names, so XML built from this list
			// carries no end date.
			return new string[] {"billingTermId", "termName", "dateCreated"};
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

		public override string ToString()
		{
			// The term shows by its name wherever it is converted to text.
			return termName.Value;
		}
	}
}
