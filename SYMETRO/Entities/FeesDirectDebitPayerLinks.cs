/*
 * Keeps an ArrayList of payer lines and answers questions about a direct debit run over them.
 * Populate replaces the contents with one line per DataTable row. GetInstalment filters lines by
 * the checked entries of a FeesDirectDebitPaymentTypes list, and GetCheckedInstalment then keeps
 * only lines with IsChecked set. The totals, the count and the mixed test split lines into two
 * kinds: scheduled non-refund instalments on one side, and refunds or lines with
 * InstalmentScheduleId 0 on the other. GenerateXML and GetXmlColumnName share one column order,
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
	/// Summary description for FeesDirectDebitPayerLinks.
	/// </summary>
	public class FeesDirectDebitPayerLinks : ListAttribute
	{
		// ctors
		public FeesDirectDebitPayerLinks( InformationDomainEnum domain )
			: base( domain )
		{
		}

        public FeesDirectDebitPayerLinks(InformationDomainEnum domain, DataTable dataTable, DataTable dataTableInstalments)
			: base( domain )
		{		
            // Fills the list as soon as it is built. The second table is passed through to each
            // line's constructor.
            this.Populate( dataTable , dataTableInstalments);			
        }

        public void Populate(DataTable dataTable, DataTable dataTableInstalments )
		{
			// Existing entries are dropped first, so each call replaces the contents rather than
			// appending to them.
			this.Value.Clear();

			foreach ( DataRow rel in dataTable.Rows )
			{
                // One entity is built per row, kept in row order.
                this.Add( new FeesDirectDebitPayerLink( rel , dataTableInstalments ) );
			}
		}
		
		public void Populate( DataTable dataTable )
		{
			this.Value.Clear();

			foreach ( DataRow rel in dataTable.Rows )
			{
				this.Add( new FeesDirectDebitPayerLink( rel ) );
			}
		}
		// maintain FeesDirectDebitPayerLink list
		public void Add( FeesDirectDebitPayerLink relation )
		{
			this.Value.Add( relation );
		}

		public void Insert( int index, FeesDirectDebitPayerLink relation )
		{
			this.Value.Insert( index, relation );
        }

		public void Remove( int index )
		{
			// Out-of-range indexes, negatives included, are ignored rather than raising an error.
			if ( index >= 0 && index < Value.Count )
			{
				Value.RemoveAt( index );
			}
		}

        public void Remove(FeesDirectDebitPayerLink relation)
        {
            // The entity does not override Equals, so this removes that exact instance. Nothing
            // happens when it is absent.
            Value.Remove(relation);
        }

		public FeesDirectDebitPayerLink Item( int itemIndex )
		{
			// Returns null when the entry is not a FeesDirectDebitPayerLink. An index outside the
			// list throws from the underlying list.
			return this.Value[itemIndex] as FeesDirectDebitPayerLink;
		}
		// Methods

        public void AppendCheck(FeesDirectDebitPayerLink payerLink, bool check)
        {
            // Visits every entry, not just the first, that shares PayerPayForLinkId and
            // InstalmentId with payerLink. It copies a subset of payerLink's fields over and sets
            // IsChecked to check. When nothing matches, nothing is added.
            foreach (FeesDirectDebitPayerLink payer in this.Value)
            {
                if (payerLink.PayerPayForLinkId == payer.PayerPayForLinkId && payerLink.InstalmentId == payer.InstalmentId)
                {
                    payer.InstalmentId = payerLink.InstalmentId;
                    payer.PayerName = payerLink.PayerName;
                    payer.PayerPayForLinkId = payerLink.PayerPayForLinkId;
                    payer.PupilName = payerLink.PupilName;
                    payer.TotalAmount = payerLink.TotalAmount;
                    payer.PaymentTypeId = payerLink.PaymentTypeId;
                    payer.SortCode = payerLink.SortCode;
                    payer.AccountName = payerLink.AccountName;
                    payer.AccountNo = payerLink.AccountNo;
                    payer.TransactionCode = payerLink.TransactionCode;
                    payer.IsChecked = check;
                }
            }
        }

        public bool IsChecked(FeesDirectDebitPayerLink payerLink)
        {
            foreach (FeesDirectDebitPayerLink payer in this.Value)
            {
                // The same two-key match as AppendCheck. The first matching entry decides the
                // result.
                if (payerLink.PayerPayForLinkId == payer.PayerPayForLinkId && payerLink.InstalmentId == payer.InstalmentId)
                {
                   return payer.IsChecked;
                }
            }
            // A line that is not in the list counts as checked.
            return true;
        }        

        /// <summary>
        /// Returns the payer links that match the selected payment types.
        /// </summary>
        /// <param name="paymentTypes"></param>
        /// <returns></returns>
        public FeesDirectDebitPayerLinks GetInstalment( FeesDirectDebitPaymentTypes paymentTypes )
        {
            // The result holds the same instances, so checking or unchecking a line there also
            // changes it here.
            FeesDirectDebitPayerLinks payerLinks = new FeesDirectDebitPayerLinks(InformationDomainEnum.NONE);
            foreach (FeesDirectDebitPayerLink payer in Value)
            {
                foreach (FeesDirectDebitPaymentType payment in paymentTypes.Value)
                {
                    // A line is kept in three cases. It is a non-refund whose PaymentTypeId equals
                    // a checked type's id. It is a refund with InstalmentScheduleId 0 and some
                    // checked type has Description "Refund". It is a non-refund with schedule 0
                    // and some checked type has Description "ADHOC". For example, an unscheduled
                    // refund with type 5 passes when a checked "Refund" type exists, even if type
                    // 5 is unchecked.
                    if ((payer.PaymentTypeId == payment.PaymentTypeId) && payment.IsChecked && !payer.Refund 
                        || (payment.PaymentTypeId == payment.PaymentTypeId && payment.IsChecked && payer.Refund && payment.Description == "Refund" && payer.InstalmentScheduleId == 0)
                        || (payment.PaymentTypeId == payment.PaymentTypeId && payment.IsChecked && !payer.Refund && payment.Description == "ADHOC" && payer.InstalmentScheduleId == 0))
                    {
                        payerLinks.Add(payer);
                        // Stops at the first matching type, so each line is added at most once.
                        break;
                    }
                }
            }
            return payerLinks;
        }

        /// <summary>
        /// Returns the checked payer links of the given list.
        /// </summary>
        /// <param name="payerLinks"></param>
        /// <returns></returns>
        public FeesDirectDebitPayerLinks GetCheckedInstalment(FeesDirectDebitPayerLinks payerLinks)
        {
            // Reads the list passed in, not this one, and shares its instances.
            FeesDirectDebitPayerLinks checkedIns = new FeesDirectDebitPayerLinks(InformationDomainEnum.NONE);
            foreach (FeesDirectDebitPayerLink payer in payerLinks.Value)
            {
                if (payer.IsChecked)
                {
                    checkedIns.Add(payer);
                }
            }
            return checkedIns;
        }

        /// <summary>
        /// Returns the total amount of refunds and payments without an instalment schedule.
        /// </summary>
        /// <returns></returns>
        public double GetBMRefundTotal()
        {
            // Sums TotalAmount over refunds and over lines with InstalmentScheduleId 0. For
            // example, a 20.00 refund, a 5.00 unscheduled payment and a 100.00 scheduled
            // instalment give 25.00.
            double refundGrossTotal = 0;
            foreach (FeesDirectDebitPayerLink pay in Value)
            {
                if (pay.Refund || pay.InstalmentScheduleId == 0)
                {
                    refundGrossTotal += pay.TotalAmount;
                }
            }

            return refundGrossTotal;
        }

        /// <summary>
        /// Returns the number of refunds and payments without an instalment schedule.
        /// </summary>
        /// <returns></returns>
        public int GetBMRefundCount()
        {
            // Counts the same lines that GetBMRefundTotal sums, so the example there gives 2.
            int refundCount = 0;
            foreach (FeesDirectDebitPayerLink pay in Value)
            {
                if (pay.Refund || pay.InstalmentScheduleId == 0)
                {
                    refundCount++;
                }
            }

            return refundCount;
        }

        /// <summary>
        /// Returns true when the list holds both instalments and refunds or unscheduled payments.
        /// </summary>
        /// <param name="payerLinks"></param>
        /// <returns></returns>
        public bool IsMixedTransaction(FeesDirectDebitPayerLinks payerLinks)
        {
            // The two tests below are exact opposites, so each line sets exactly one flag. The
            // method returns true only when the passed list holds at least one line of each kind,
            // and false for an empty list.
            bool isInstalments = false;
            bool isBMRefunds = false;
            FeesDirectDebitPayerLinks payerLink = new FeesDirectDebitPayerLinks(InformationDomainEnum.NONE);
            foreach (FeesDirectDebitPayerLink payer in payerLinks.Value)
            {
                if (payer.Refund || payer.InstalmentScheduleId == 0)
                {
                    isBMRefunds = true;
                }
                if (!payer.Refund && payer.InstalmentScheduleId != 0)
                {
                    isInstalments = true;
                }
            }

            if (isBMRefunds)
            {
                if (isInstalments)
                {
                    return true;
                }
            }            
            return false;
        }

        
        public double GetGrantTotal()
        {
            // Scheduled non-refund lines add their TotalAmount and all other lines subtract it.
            // For example, 100.00 scheduled plus a 20.00 refund gives 80.00, and an empty list
            // gives 0.
            double grantTotal = 0;
            foreach (FeesDirectDebitPayerLink pay in Value)
            {
                if (pay.Refund || pay.InstalmentScheduleIdAttribute.Value == 0)
                {
                    grantTotal -= pay.TotalAmount;
                }
                else
                {
                    grantTotal += pay.TotalAmount;
                }              
            }
            return grantTotal;
        }

        public bool InstalmentAmountsValid()
        {
            // Builds the same running total as GetGrantTotal, but checks it after every line.
            double grantTotal = 0;
            foreach (FeesDirectDebitPayerLink pay in Value)
            {
                if (pay.Refund || pay.InstalmentScheduleIdAttribute.Value == 0)
                {
                    grantTotal -= pay.TotalAmount;
                }
                else
                {
                    grantTotal += pay.TotalAmount;
                }

                // The limit is tested at each step, so a running total above 99999999999.99 fails
                // even if later lines would bring it back down. Only the upper side is tested, and
                // an empty list is valid.
                if (grantTotal > 99999999999.99)
                {
                    return false;
                }
            }
            return true;
        }
		
		public void GenerateXML( DatabaseXMLParameter xmlParam )
		{
			// Each line's values are appended in the order GetXmlColumnName lists. Refund is
			// written as 1 or 0, and Date goes under DueDate. The bank fields, PaymentTypeId and
			// IsChecked are not written.
			foreach ( FeesDirectDebitPayerLink relation in this.Value )
			{
				xmlParam.AppendData( new object[]
				{
                                        relation.InstalmentId,
                                        relation.InstalmentScheduleId,
                                        relation.PayerPayForLinkId,
                                        relation.PayerName,
                                        relation.PupilName,
                                        relation.PayerRef,
                                        relation.PupilRef,
                                        relation.TotalAmount,
                                        relation.Refund ? 1 :0,
                                        relation.Schedule,
                                        relation.Date,
                                        relation.PaymentNo
                                   }
				);
			}
		}
		
		public static string[] GetXmlColumnName()
		{
            // These twelve names pair by position with the twelve values from GenerateXML, so a
            // change on one side needs the same change on the other.
            return new string[] { "InstalmentId", "InstalmentScheduleId", "PayerPayForLinkId", "PayerName", "PupilName", "PayerRef", "PupilRef", "TotalAmount", "Refund", "Schedule", "DueDate", "PaymentNo" };
		}

		public string GetSaveXMLContent()
		{
            // Appends one entry per line, then renders them with the matching column names.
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
