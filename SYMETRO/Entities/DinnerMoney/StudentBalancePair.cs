/*
 * Pairs an imported student balance with an existing one so the two can be handled together. Both
 * are fixed once the pair is built.
 */
#region Using directives


#endregion

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// 
    /// </summary>
    public class StudentBalancePair
    {
        /// <summary>
        /// 
        /// </summary>
        private readonly StudentBalance importedStudentBalance;
        
        /// <summary>
        /// 
        /// </summary>
        private readonly StudentBalance existingStudentBalance;

        /// <summary>
        /// 
        /// </summary>
        public StudentBalance ImportedStudentBalance
        {
            get { return importedStudentBalance; }
        }

        /// <summary>
        /// 
        /// </summary>
        public StudentBalance ExistingStudentBalance
        {
            get { return existingStudentBalance; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="importedStudentBalance"></param>
        /// <param name="existingStudentBalance"></param>
        public StudentBalancePair(StudentBalance importedStudentBalance, StudentBalance existingStudentBalance)
        {
            // Either argument may be null, as nothing here checks them.
            this.importedStudentBalance = importedStudentBalance;
            this.existingStudentBalance = existingStudentBalance;
        }
    }
}
