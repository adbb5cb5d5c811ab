using System;
using SYMETRO.Entities;

namespace SYMETRO.Processes
{
	public sealed class MaintainPreviousNames : ProcessBase
	{

        public static string DUPLICATE_START_DATE_ERR_MSG = "A previous name already exists for the entered Date of Change.";
        
        public static string START_DATE_LESS_THAN_DOB_ERR_MSG = "The Date of Change must not be less than the Date of Birth for the student";


		private PreviousNames		previousNames;
		private bool				readOnly;

		public MaintainPreviousNames(DateAttribute DOBAttribute)
		{
			StudentCache.Populate();
            this.previousNames = new SYMETRO.Entities.PreviousNames( InformationDomainEnum.Int210100, DOBAttribute );
		}

		public PreviousNames PreviousNames
		{
			get
			{
				return previousNames;
			}
			set
			{
				previousNames = value;
			}
		}

		public bool ReadOnly
		{
			get
			{
				return readOnly;
			}
			set
			{
				readOnly = value;
				// Turning read-only off does not undo an earlier SetReadOnly on the names.
				if (readOnly && previousNames != null) 
				{
					previousNames.SetReadOnly();
				}
			}
		}

		public bool Valid()
		{
			return this.previousNames.Valid();
		}

		/// <summary>
		/// Check that the date of change for a previous name
		/// does not clash with the existing ones
		/// </summary>
		/// <param name="thisName">The currently under save version of the previous name</param>
		/// <returns>True if the date is OK, false if not</returns>
        public bool IsUniqueDate( PreviousName thisName )
        {
            bool res = true;

			// Entries marked for deletion and the entry itself are skipped, so re-saving a name
			// never clashes with itself.
			for ( int i=0; i < previousNames.Value.Count; i++ )
			{
                PreviousName searchName = ( PreviousName ) previousNames.Value[ i ];
				
				// don not compare the same object with each other
				// don not compare if the name is about to be deleted
				if ( searchName != thisName && searchName.Status != GeneralEntity.Status.Deleted )
				{
					// The date of change is compared through EndDate, as an exact match including
					// the time part.
					if ( searchName.EndDate == thisName.EndDate )
                    {
                        res = false;
                        break;
                    }
				}
			}

            return res;
        }


        public bool IsApllicantUniqueDate( PreviousName thisName, string dateOfChange )
        {
            bool res = true;

            for ( int i = 0; i < previousNames.Value.Count; i++ )
            {
                PreviousName searchName = ( PreviousName ) previousNames.Value[ i ];

                // don not compare the same object with each other
                // don not compare if the name is about to be deleted
                if ( searchName != thisName && searchName.Status != GeneralEntity.Status.Deleted )
                {
                    DateTime prevEndDate = searchName.EndDate;

                    // The string is parsed inside the loop, so an unparsable date throws only when
                    // there is another entry to compare against.
                    DateTime netDate = System.Convert.ToDateTime( dateOfChange );
                    DateTime startDate = netDate.Date;

                    // The new date must be at least two days after every other entry's end date:
                    // with an end of 10 March, 11 March fails and 12 March passes.
                    DateTime startDatebefore = startDate.AddDays( -1 );
                    if (startDatebefore <= prevEndDate.Date )
                    {
                        res = false;
                        break;
                    }
                }
            }

            return res;
        }
   
	}	// End Of Class MaintainPreviousNames

}
