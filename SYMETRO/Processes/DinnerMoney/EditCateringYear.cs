#region Using Directives

using SYMETRO.Entities;
using SYMETRO.Entities.DinnerMoney;

#endregion

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    /// Edit Catering Year
    /// </summary>
    public class EditCateringYear : AbstractProcess
    {
        public const string PROCESS_NAME = "DinnerMoney.EditCateringYear";
        private CateringYear cateringYear;
        private CateringYears cateringYears;

        /// <summary>
        /// Initializes a new instance of the <see cref="EditCateringYear"/> class.
        /// </summary>
        /// <param name="cateringYear">The catering year</param>
        /// <param name="cateringYears">The catering years</param>
        public EditCateringYear(CateringYear cateringYear, CateringYears cateringYears)
        {
            // Both objects are kept as passed in; nothing is loaded here. A null catering year
            // makes Valid and Changed return false.
            this.cateringYear = cateringYear;
            this.cateringYears = cateringYears;
        }
        
        /// <summary>
        /// Gets a value indicating whether the user can update
        /// </summary>
        public bool CanUpdate
        {
            // This is checked against the current user's permissions each time it is read.
            get { return Entities.Cache.InformationDomains.UpdatePermitted(InformationDomainEnum.CALRANEX_Catering_Year); }
        }

        /// <summary>
        /// Gets the catering year
        /// </summary>
        public CateringYear CateringYear
        {
            get { return this.cateringYear; }
        }

        /// <summary>
        /// Gets the catering years
        /// </summary>
        public CateringYears CateringYears
        {
            get { return this.cateringYears; }
        }

        /// <summary>
        /// Determine is all parameters needed to save current instance have been set
        /// </summary>
        /// <returns>
        /// A bool flag indicating the validity of the current instance
        /// </returns>
        public bool Valid()
        {
            // This returns false rather than throwing when no catering year was supplied.
            return this.cateringYear != null && this.cateringYear.Valid();
        }

        /// <summary>
        ///     Determines whether we have any changes.
        /// </summary>
        /// <returns>True if we have changes, otherwise false</returns>
        public bool Changed()
        {
            return this.cateringYear != null && this.cateringYear.Changed();
        }
    }
}
