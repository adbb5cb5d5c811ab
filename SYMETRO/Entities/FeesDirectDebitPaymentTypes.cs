/*
 * Keeps an ArrayList of payment types loaded from a DataTable and lets callers switch their
 * selection on and off. Populate replaces the contents with one entry per row. Update sets
 * IsChecked on entries matched by id and description, and FeesDirectDebitPayerLinks.GetInstalment
 * reads the resulting checked set. GenerateXML and GetXmlColumnName share a four-column order,
 * which GetSaveXMLContent relies on.
 */
using System;
using System.Data;

using System.Collections;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Proxies;


using System.Configuration.Assemblies;


namespace SYMETRO.Entities
{
	/// <summary>
	/// Summary description for FeesDirectDebitPaymentTypes.
	/// </summary>
	public class FeesDirectDebitPaymentTypes : ListAttribute
	{
		// ctors
		public FeesDirectDebitPaymentTypes( InformationDomainEnum domain )
			: base( domain )
		{
		}

		public FeesDirectDebitPaymentTypes( InformationDomainEnum domain, DataTable dataTable, DataTable dataTableInstalments )
			: base( domain )
		{
			// Fills the list as soon as it is built.
			this.Populate( dataTable , dataTableInstalments);
		}

		public void Populate( DataTable dataTable, DataTable dataTableInstalments )
		{
			// Existing entries are dropped first, so each call replaces the contents.
			this.Value.Clear();

			foreach ( DataRow rel in dataTable.Rows )
			{
				this.Add( new FeesDirectDebitPaymentType( rel , dataTableInstalments ) );
			}
		}
		
		public void Populate( DataTable dataTable )
		{
			this.Value.Clear();

			foreach ( DataRow rel in dataTable.Rows )
			{
				this.Add( new FeesDirectDebitPaymentType( rel ) );
			}
		}

		// maintain FeesDirectDebitPaymentType list
		public void Add( FeesDirectDebitPaymentType relation )
		{
			this.Value.Add( relation );
		}

		public void Insert( int index, FeesDirectDebitPaymentType relation )
		{
			this.Value.Insert( index, relation );
        }

		public void Remove( int index )
		{
			// Out-of-range indexes, negatives included, are ignored.
			if ( index >= 0 && index < Value.Count )
			{
				Value.RemoveAt( index );
			}
		}

        public void Remove(FeesDirectDebitPaymentType relation)
        {
            // The entity does not override Equals, so only that exact instance is removed. Nothing
            // happens when it is absent.
            Value.Remove(relation);
        }

		public FeesDirectDebitPaymentType Item( int itemIndex )
		{
			// Returns null when the entry is not a FeesDirectDebitPaymentType.
			return this.Value[itemIndex] as FeesDirectDebitPaymentType;
		}

        public void Update(int paymentId, string paymentType, bool check)
        {
            // Changes every entry whose PaymentTypeId equals paymentId and whose Description
            // equals paymentType exactly. For example, (3, "ADHOC", false) unchecks type 3 only if
            // its description is "ADHOC". With no match, nothing changes.
            foreach (FeesDirectDebitPaymentType payment in this.Value)
            {
                if (payment.PaymentTypeId == paymentId && paymentType == payment.Description)
                {
                    payment.IsChecked = check;
                }
            }            
        }
		
		public void GenerateXML( DatabaseXMLParameter xmlParam )
		{
			foreach ( FeesDirectDebitPaymentType relation in this.Value )
			{
				// IsChecked is not written. The value order must match GetXmlColumnName position
				// by position.
				xmlParam.AppendData( new object[]
				{
                                        relation.PaymentTypeId,
                                        relation.Code,
                                        relation.Description,
                                        relation.CategoryId
                                   }
				);
			}
		}
		
		public static string[] GetXmlColumnName()
		{
            return new string[] { "PaymentTypeId", "Code", "Description", "CategoryId" };
		}

		public string GetSaveXMLContent()
		{
            // Appends one entry per type, then renders them with the four column names.
            DatabaseXMLParameter xmlParam = new DatabaseXMLParameter();
			GenerateXML( xmlParam );

			return xmlParam.XMLContent( GetXmlColumnName() );
		}
		protected override IList createEmptyList()
		{
			// Value is an ArrayList, which is why Item casts its entries with as.
			return new ArrayList();
		}
	}

}
