/*
 * Holds a payment for viewing and reports whether it is valid or changed; both checks return false
 * when no payment was given. The payment is never replaced after construction.
 */
namespace SYMETRO.Processes.DinnerMoney
{
    using SYMETRO.Entities;
    using SYMETRO.Entities.DinnerMoney;

    public class ViewPayment : AbstractProcess
    {
        public const string PROCESS_NAME = "DinnerMoney.ViewPayment";

        private Payment payment;

        public ViewPayment(Payment payment)
        {
            this.payment = payment;
        }

        public Payment Payment
        {
            get { return payment; }
        }

        public bool Valid()
        {
            return payment != null && payment.Valid();
        }

        public bool Changed()
        {
            return payment != null && payment.Changed();
        }
    }
}
