/*
 * Holds one direct-debit link row (payer and pupil names and references, bank sort code, account
 * number and name, a file number and two IDs), each stored in a typed attribute object. The plain
 * properties read and write those attributes' Value, while the matching Attribute-suffixed
 * properties hand out the attribute objects themselves. Populate copies columns from a DataRow
 * into the attributes by name and then clears change flags, making the loaded values the baseline.
 * Valid, Changed, UndoChanges and ClearChangeFlags each pass the whole instance to the static
 * helper of the same name on AbstractAttribute.
 */
using System.Data;
using SYMETRO.Entities;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Summary description for FeesDirectDebitAuddisLink.
    /// </summary>
    public class FeesDirectDebitAuddisLink : IValidateable
    {
        /// <summary>
        /// The two ID attributes share the bounds 0 to 999999 and the Output domain.
        /// </summary>
        private IntegerAttribute instalmentScheduleId = new IntegerAttribute(0, 999999, InformationDomainEnum.Output);
        private IntegerAttribute payerPayforLinkId = new IntegerAttribute(0, 999999, InformationDomainEnum.Output);
        /// <summary>
        /// Name and reference fields take 0 and 120 as their first two arguments, while the bank
        /// fields below take 1 and 100.
        /// </summary>
        private StringAttribute pupilName = new StringAttribute(0, 120, InformationDomainEnum.Output);
        private StringAttribute payerName = new StringAttribute(0, 120,InformationDomainEnum.Output);
        private StringAttribute pupilRef = new StringAttribute(0, 120, InformationDomainEnum.Output);
        private StringAttribute payerRef = new StringAttribute(0, 120, InformationDomainEnum.Output);
        private StringAttribute sortCode = new StringAttribute(1, 100, InformationDomainEnum.Output);
        private StringAttribute accountNo = new StringAttribute(1, 100, InformationDomainEnum.Output);
        private StringAttribute accountName = new StringAttribute(1, 100, InformationDomainEnum.Output);
        /// <summary>
        /// File number is bounded 1 to 999, the same range as the fileNo attribute in
        /// FeesDirectDebitBACSSummary.
        /// </summary>
        private IntegerAttribute fileNo = new IntegerAttribute(1, 999, InformationDomainEnum.Output);
        /*****************
         * Variables End *
        *****************/
        /*****************
         *Attributes Start *
        *****************/
        public int InstalmentScheduleId
        {
            get
            {
                // Each getter and setter goes straight to the attribute's Value, so anything the
                // attribute does on assignment also happens when a property is set.
                return instalmentScheduleId.Value;
            }
            set
            {
                instalmentScheduleId.Value = value;
            }
        }
        public int PayerPayForLinkId
        {
            get
            {
                return payerPayforLinkId.Value;
            }
            set
            {
                payerPayforLinkId.Value = value;
            }
        }
        public string PayerName
        {
            get
            {
                return payerName.Value;
            }
            set
            {
                payerName.Value = value;
            }
        }
        public string PupilName
        {
            get
            {
                return pupilName.Value;
            }
            set
            {
                pupilName.Value = value;
            }
        }
        public string PayerRef
        {
            get
            {
                return payerRef.Value;
            }
            set
            {
                payerRef.Value = value;
            }
        }
        public string PupilRef
        {
            get
            {
                return pupilRef.Value;
            }
            set
            {
                pupilRef.Value = value;
            }
        }
        public string SortCode
        {
            get
            {
                return sortCode.Value;
            }
            set
            {
                sortCode.Value = value;
            }
        }
        public string AccountNo
        {
            get
            {
                return accountNo.Value;
            }
            set
            {
                accountNo.Value = value;
            }
        }
        public string AccountName
        {
            get
            {
                return accountName.Value;
            }
            set
            {
                accountName.Value = value;
            }
        }
        public int FileNo
        {
            get
            {
                return fileNo.Value;
            }
            set
            {
                fileNo.Value = value;
            }
        }
  
        /*****************
        *Attributes End *
        *****************/

        /********************
           * Get Methods  Start *
        *********************/

        public IntegerAttribute InstalmentScheduleIdAttribute
        {
            // These accessors return the attribute fields themselves, the same objects that
            // Populate binds and the AbstractAttribute helpers work on, for callers that need more
            // than the bare value.
            get
            {
                return this.instalmentScheduleId;
            }
        }

        public IntegerAttribute PayerPayForLinkIdAttribute
        {
            get
            {
                return this.payerPayforLinkId;
            }
        }

        public StringAttribute PayerNameAttribute
        {
            get
            {
                return this.payerName;
            }
        }

        public StringAttribute PupilNameAttribute
        {
            get
            {
                return this.pupilName;
            }
        }

        public StringAttribute PayerRefAttribute
        {
            get
            {
                return this.payerRef;
            }
        }

        public StringAttribute PupilRefAttribute
        {
            get
            {
                return this.pupilRef;
            }
        }

        public StringAttribute SortCodeAttribute
        {
            get
            {
                return this.sortCode;
            }
        }

        public StringAttribute AccountNoAttribute
        {
            get
            {
                return this.accountNo;
            }
        }

        public StringAttribute AccountNameAttribute
        {
            get
            {
                return this.accountName;
            }
        }

        public IntegerAttribute FileNoAttribute
        {
            get
            {
                return this.fileNo;
            }
        }

        /*********************
         * Get Methods End *
        **********************/


        public FeesDirectDebitAuddisLink()
        {
        }

        public FeesDirectDebitAuddisLink(DataRow dataRow,DataTable tableInstalments)
        {
            // Goes through the two-argument Populate, so the new link starts with clear change
            // flags.
            Populate(dataRow, tableInstalments);
        }

        public FeesDirectDebitAuddisLink(DataRow dataRow)
        {
            // The row-only Populate also ends by clearing change flags, so both populating
            // constructors leave the link unchanged.
            Populate(dataRow);
        }
        /// <summary>
        /// Populatest the class with fees details
        /// </summary>
        /// <param name="dataRow"></param>
        /// 

        public void Populate(DataRow dataRow, DataTable tableInstalments)
        {
            // All column binding is done by the one-argument overload below.
            this.Populate(dataRow);
            // Needs to be clared after population so that when the changed method 
            // called it will only detect real value changes, not those introduced 
            // during population.
            this.ClearChangeFlags();
        }

        public void Populate(DataRow dataRow)
        {
            // Each string must match a column in the result set; the names mix forms such as
            // payerpayforlinkid and sortCode, and the accountNumber column feeds the accountNo
            // attribute.
            SqlBinding.BindAttribute(dataRow, "payerpayforlinkid", payerPayforLinkId);
            SqlBinding.BindAttribute(dataRow, "instalmentscheduleid", instalmentScheduleId);
            SqlBinding.BindAttribute(dataRow, "payername", payerName);
            SqlBinding.BindAttribute(dataRow, "pupilname", pupilName);
            SqlBinding.BindAttribute(dataRow, "payerref", payerRef);
            SqlBinding.BindAttribute(dataRow, "pupilref", pupilRef);
            SqlBinding.BindAttribute(dataRow, "sortCode", sortCode);
            SqlBinding.BindAttribute(dataRow, "accountNumber", accountNo);
            SqlBinding.BindAttribute(dataRow, "accountName", accountName);
            SqlBinding.BindAttribute(dataRow, "fileno", fileNo);
            // Loaded values become the baseline here, so Changed reports false until a property is
            // set after population.
            this.ClearChangeFlags();
        }

        /// <summary>
        /// Clear all the change flags on the instance
        /// </summary>
        public virtual void ClearChangeFlags()
        {
            // Passes the whole entity to AbstractAttribute; Valid, Changed and UndoChanges below
            // follow the same pattern with their own helpers.
            AbstractAttribute.ClearChangeFlags(this);
        }

        public virtual bool Valid()
        {
            // Returns whatever AbstractAttribute.Valid decides for this instance; no checks are
            // added here.
            return (AbstractAttribute.Valid(this));
        }

        public virtual bool Changed()
        {

            // Changed reflects edits since the last ClearChangeFlags, which Populate calls, so
            // freshly loaded rows count as unchanged.
            bool changed =
               AbstractAttribute.Changed(this);

            return (changed);
        }

        public virtual void UndoChanges()
        {
            // Reverting is handled entirely by AbstractAttribute for this instance.
            AbstractAttribute.UndoChanges(this);
        }

    }
}
