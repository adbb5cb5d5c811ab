/*
 * Declares an entity contract that exposes a telephone collection and an email collection.
 */
namespace SYMETRO.Entities
{
    public interface ICommunication
    {
        TelephoneCollection Phones { get; }
        EMailCollection Emails { get; }
    }
}
