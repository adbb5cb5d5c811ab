/*
 * Wraps a person payment so its details can be edited. CanUpdate reports whether the payment
 * method domain may be updated, while Changed and Valid report the state of the details; both
 * return false for a null payment.
 */
namespace SYMETRO.Processes.DinnerMoney
{
    using SYMETRO.Entities;
    using SYMETRO.Entities.DinnerMoney;

    [ThirdPartyPublicationAttribute(ThirdPartyPublicationAttribute.enumType.notForPublication)]
    public sealed class EditPaymentDetails : AbstractProcess
    {
        public const string PROCESS_NAME = "DinnerMoney.EditPaymentDetails";

        public bool CanUpdate
        {
            get { return Entities.Cache.InformationDomains.UpdatePermitted((int)InformationDomainEnum.PaymentMethod); }
        }

        private PersonPayment personPayment;
        public PersonPayment PersonPayment
        {
            get { return personPayment; }
        }

        public EditPaymentDetails(PersonPayment personPayment)
        {
            this.personPayment = personPayment;
            // Clearing the detail change flags here makes Changed report only edits made after
            // construction. A null payment throws at this call.
            this.personPayment.ClearChangeFlagsDetails();
        }

        public bool Changed()
        {
            return personPayment != null && personPayment.ChangedDetails();
        }

        public bool Valid()
        {
            return personPayment != null && personPayment.ValidDetails();
        }
    }
}
