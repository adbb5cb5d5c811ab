/*
 * Declares enums for meal charge inclusion, save mode, item status and payment mode. SaveModeEnum
 * has no explicit values, so its members take 0, 1 and 2 in declaration order, and reordering them
 * changes those numbers.
 */
namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Enumerates the types possible for automatically assigning meal charges
    /// </summary> 
    public enum MealChargesIncludedEnum
    {
        None = -1,
        Current = 0,
        Future = 1,
        CurrentAndFuture = 2
    }

    public enum SaveModeEnum
    {
       SaveOnly,
       SaveAndConfirm,
       None
    }

    public enum StatusEnum
    {
        Unchanged = -1,
        Updated = 0,
        New = 1,
        Deleted = 2
    }

    public enum PaymentModeEnum
    {
        BankablePaymentType = 0,
        OtherPaymentType = 1,
        None = 2
    }
}
