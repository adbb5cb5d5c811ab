/*
 * Keeps a list of FeesDirectDebitPaymentSchedule objects in the inherited Value list, which is
 * backed by an ArrayList. Populate, from a table or from an array of rows, replaces the contents
 * and then clears change flags on the list and on every schedule. Valid, Changed and UndoChanges
 * each combine the base list attribute's own behaviour with that of every schedule. Valid also
 * rejects schedules for the same pupil and refund flag that share a payment date but have
 * different ids, and gathers the messages in the public Errors. GetSaveXML appends only changed
 * schedules to a caller's parameter, while GetSaveXMLSchedules renders every schedule.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SYMETRO.Entities;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Contains information regarding the DirectDebit Payment Schedule List
    /// </summary>
    public class FeesDirectDebitPaymentSchedules : ListAttribute, IValidateable
    {

        /// <summary>
        /// Refers to the Errors Attribute
        /// </summary>
        public ValidationErrors Errors;

        /// <summary>
        /// Constructor
        /// </summary>
        public FeesDirectDebitPaymentSchedules() : base(InformationDomainEnum.IDM_ANY) { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataTable">Database information</param>
        public FeesDirectDebitPaymentSchedules(DataTable dataTable) : base(InformationDomainEnum.IDM_ANY) { Populate(dataTable); }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataRows">Database Information</param>
        public FeesDirectDebitPaymentSchedules(DataRow[] dataRows) : base(InformationDomainEnum.IDM_ANY) { Populate(dataRows); }


        /// <summary>
        /// Populate
        /// </summary>
        /// <param name="dataTable">Database information</param>
        public void Populate(DataTable dataTable)
        {
            // Cleared first so that repopulating replaces the schedules instead of adding to them.
            this.Value.Clear();
            foreach (DataRow DataRow in dataTable.Rows)
            {
                this.Value.Add(new FeesDirectDebitPaymentSchedule(DataRow));
            }
            ClearChangeFlags();
        }

        /// <summary>
        /// Populate
        /// </summary>
        /// <param name="dataRows">Database Information</param>
        public void Populate(DataRow[] dataRows)
        {
            // A null array leaves the current schedules in place but still clears change flags; an
            // empty array empties the list.
            if(dataRows != null)
            {
                this.Value.Clear();
                foreach(DataRow DataRow in dataRows)
                {
                    this.Value.Add(new FeesDirectDebitPaymentSchedule(DataRow));
                }                
            }
            ClearChangeFlags();
        }

        /// <summary>
        /// ClearChangeFlags
        /// </summary>
        public void ClearChangeFlags()
        {
            // Clears the list's own flag, then each schedule's flags.
            base.ClearChangeFlag();
            foreach (FeesDirectDebitPaymentSchedule entity in this.Value)
            {
                entity.ClearChangeFlags();
            }
        }

        #region IValidateable Members
        /// <summary>
        /// Valid
        /// </summary>
        /// <returns>status</returns>
        public override bool Valid()
        {
            bool status = true;
            // The base result replaces the initial true value, so a failing list attribute starts
            // the result as false.
            status = base.Valid();

            // A new Errors object is made on each call, so it only ever holds the latest run's
            // messages.
            Errors = new ValidationErrors();
            foreach (FeesDirectDebitPaymentSchedule entAttribute in this.Value)
            {
                // Because && short-circuits, once status is false later schedules are not checked,
                // so Errors gets field failures from the first failing schedule only.
                status = status && entAttribute.Valid(Errors);               
            }

            {
                // Every ordered pair is compared, so a clashing pair A, B is found twice, as A
                // against B and as B against A, and adds two errors; break only leaves the inner
                // loop. Schedules sharing an id, including a schedule compared with itself, are
                // never reported.
                foreach (FeesDirectDebitPaymentSchedule entAttribute in this.Value)
                {
                    foreach (FeesDirectDebitPaymentSchedule entAttribute1 in this.Value)
                    {
                        if ((entAttribute.PaymentDate == entAttribute1.PaymentDate) && (entAttribute.PaymentScheduleId != entAttribute1.PaymentScheduleId) && (entAttribute.Refund == entAttribute1.Refund) && (entAttribute.PupilIDAttribute.Value == entAttribute1.PupilIDAttribute.Value))
                        {
                            Errors.Add(new ValidationError("Payment Date must be unique.","",null));
                            status = false;
                            break;
                        }     

                    }
                }

                if (Errors.Count > 0)
                {
                    // The first message collected becomes the list's failure description.
                    ValidationFailureDescription = Errors.Item(0).Message;
                }

                return status;
            }
        }

        /// <summary>
        /// Changed
        /// </summary>
        /// <returns>Status</returns>
        public bool Changed()
        {
            bool status = false;
            status= base.Changed();

            foreach(FeesDirectDebitPaymentSchedule entAttribute in this.Value)
            {
                // Keeps looping after a hit, so every schedule's Changed() is called; the result
                // is true if the list or any schedule changed.
                status =entAttribute.Changed() ? true : status;
            }

            return status;
        }   

        /// <summary>
        /// isChanged
        /// </summary>
        /// <returns>Status</returns>
        protected override bool isChanged()
        {
            return base.isChanged();
        }

        /// <summary>
        /// UndoChanges
        /// </summary>
        public override void UndoChanges()
        {
            // Undoes the list attribute first, then each schedule still in the list.
            base.UndoChanges();
            foreach (FeesDirectDebitPaymentSchedule entAttribute in this.Value)
            {
                entAttribute.UndoChanges();
            }
        }

        #endregion

        /// <summary>
        /// Appends the changed schedules to the XML parameter for saving purposes.
        /// </summary>
        public void GetSaveXML(DatabaseXMLParameter xmlParameter)
        {
            foreach (FeesDirectDebitPaymentSchedule entAttribute in this.Value)
            {
                // Uses each schedule's Changed(), which covers only payment date, amount and
                // processed date, so a schedule whose other fields were edited is skipped.
                if (entAttribute.Changed())
                {
                    entAttribute.GenerateXML(xmlParameter);
                }
            }
        }

        /// <summary>
        /// GetSaveXMLSchedules
        /// </summary>
        /// <returns></returns>
        public string GetSaveXMLSchedules()
        {
            DatabaseXMLParameter innerdataparam = new DatabaseXMLParameter();

            foreach (FeesDirectDebitPaymentSchedule entAttribute in this.Value)
            {                
                // Every schedule is appended, changed or not.
                entAttribute.GenerateXML(innerdataparam);                
            }
            return innerdataparam.XMLContent(FeesDirectDebitPaymentSchedule.GetSaveXMLColumnNames());
        }

        /// <summary>
        /// createEmptyList
        /// </summary>
        /// <returns>ArrayList</returns>
        protected override IList createEmptyList()
        {
            // Supplies the empty ArrayList that the base attribute uses as Value.
            return new ArrayList();
        }
    }
}
