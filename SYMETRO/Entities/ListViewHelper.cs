/*
 * Declares delegate types for selection events. Each takes the raising object and an event-args
 * type named for what was selected, such as batch or payer summaries, bill payers, students,
 * payment schedules or bills, so subscribers receive the selection in one typed argument.
 */
using System;
using System.Windows.Forms;

namespace SYMETRO.Entities
{
    #region Delegate Declaration
    public delegate void BatchSummarysSelectedEventHandler(object sender, BatchSummarysSelectedEventArgs summarys);
    public delegate void PayerSummarysSelectedEventHandler(object sender, PayerSummarysSelectedEventArgs summarys);
    public delegate void FeesBillPayersSelectedEventHandler(object sender, FeesBillPayersSelectedEventArgs summarys);
    public delegate void FeesStudentSummarysSelectedEventHandler(object sender, FeesStudentSummarysSelectedEventArgs summarys);
    public delegate void DirectDebitPaymentSchedulesSelectedEventHandler(object sender, DirectDebitPaymentSchedulesSelectedEventArgs summarys);
    public delegate void FeesStudentSelectedEventHandler(object sender, FeesStudentsSelectedEventArgs selectedStudents);
    public delegate void BillsSelectedEventHandler(object sender, BillsSelectedEventArgs bills);    
    #endregion
}
