
/*
 * Builds the fixed list of four pupil status filter choices, with IDs 1 to 4 in the order ANY,
 * CUR, APP and LEA, all active.
 */
namespace SYMETRO.Entities
{
	public class FeesPupilStatuss : AbstractCollection
    {
        private const string ALL_PUPIL_CODE = "ANY";
        private const string CURRENT_PUPIL_CODE = "CUR";
        private const string ACCEPTED_APPLICANT_CODE = "APP";
        private const string LEAVERS_CODE = "LEA";

        private const string ALL_PUPIL_DESCRIPTION = "<Any>";
        private const string CURRENT_PUPIL_DESCRIPTION = "Current Pupil";
        private const string ACCEPTED_APPLICANT_DESCRIPTION = "Accepted Applicants";
        private const string LEAVERS_DESCRIPTION = "Leavers";

		public FeesPupilStatuss()
		{
            // The ANY choice comes first with ID 1, and its description "<Any>" is shown in angle
            // brackets.
            this.Add(new FeesPupilStatus(1, ALL_PUPIL_CODE, ALL_PUPIL_DESCRIPTION, true));
            this.Add(new FeesPupilStatus(2, CURRENT_PUPIL_CODE, CURRENT_PUPIL_DESCRIPTION, true));
            this.Add(new FeesPupilStatus(3, ACCEPTED_APPLICANT_CODE, ACCEPTED_APPLICANT_DESCRIPTION, true));
            this.Add(new FeesPupilStatus(4, LEAVERS_CODE, LEAVERS_DESCRIPTION, true));
		}
    }
}
