using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    /// Thrown when an attempt is made to change the Meal Charges Mapping once mapping data exists.
    /// </summary>
    [ThirdPartyPublication(ThirdPartyPublicationAttribute.enumType.MayCall)]
    public sealed class DatabaseExceptionCannotChangeMealChargesMapping : DatabaseException
    {
        const string MSG_CANNOT_CHANGE_MEAL_CHARGES_MAPPING
            = "Cannot change Meal Charges Mapping as mapping data now exists.";

        /// <summary>
        /// Constructs the exception based on the supplied error parameters
        /// </summary>
        /// <param name="errorParameters"> parameters to build error from </param>
        public DatabaseExceptionCannotChangeMealChargesMapping(string[] errorParameters)
        {
        }

        /// <summary>
        /// Identifies this exception when database errors are matched; it must agree with the value
        /// used on the database side.
        /// </summary>
        public static readonly int ExceptionID = 1180861009;
    
        /// <summary>
        /// Returns a message that is tailored to the database being currently used
        /// </summary>
        public override string Message
        {
            get
            {
                // A fixed message; the error parameters passed to the constructor are ignored.
                return MSG_CANNOT_CHANGE_MEAL_CHARGES_MAPPING;
            }
        }
    }
}
