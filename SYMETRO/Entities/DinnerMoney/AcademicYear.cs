#region Using directives

using System.Data;

using SYMETRO.Entities;

#endregion

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Summary description for AcademicYear.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("StartDate={startDate}, EndDate={endDate}, Description={Description}")]
	public class AcademicYear
        :
		NamedDateRange,
        IIDCodeDescriptionEntity

    {
        /// <summary>
        /// The name of this entity as seen by the user, after spelling and occupation replacements have been made
        /// </summary>
        public static readonly string ENTITY_NAME = Text.ReplaceTexts("Academic Year");

        /// <summary>
		/// 
		/// </summary>
		public AcademicYear()
            :
            base()
		{
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="dataRow"></param>
		public AcademicYear(DataRow dataRow)
			: this()
		{
			// The row must already hold the date range columns that the base populate expects.
			populate ( dataRow ) ;
		}

        #region IIDCodeDescriptionEntity Members

        int IIDCodeDescriptionEntity.ID
        {
            get
            {
                // EventInstanceID stands in for the ID because this entity has no separate
                // academic year key.
                return this.EventInstanceID; 
            }
        }

        string IIDCodeDescriptionEntity.Code
        {
            get
            {
                // No corresponding property, so the ID is used as the code
                return EventInstanceID.ToString();
            }
        }

        string IIDCodeDescriptionEntity.Description
        {
            get
            {
                // 'NamedDateRange' already has a 'Description'-compatible attribute
                return this.Description;
            }
            // The setter does nothing, so the description cannot be changed through the interface.
            set
            {
            }
        }

        #endregion

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
		public override string ToString()
		{
			// This throws if Description is null.
			return Description.ToString();
		}
    }
}
