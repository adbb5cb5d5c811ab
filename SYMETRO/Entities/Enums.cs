/*
 * Declares the enumerations shared by the fees entities and their report and browser screens. No
 * logic lives here, so each type's only behaviour is its set of named values and their underlying
 * integers.
 */
using System.Windows.Forms;

namespace SYMETRO.Entities
{
    #region ColumnAlignment enum
    /// <summary>
    /// Only this enum pins its members to explicit values 0, 1 and 2; the others rely on default
    /// numbering from zero in declaration order.
    /// </summary>
    public enum ColumnAlignment
    {
        LEFT = 0,
        CENTER = 1,
        RIGHT = 2,
    }
    #endregion    
    #region Other Enumerations

    #region Enumerration used for Report.
    //Parameter helper enumerations

    public enum FeesSortOrderEnum //SortByFeesEnum
    {        
        AgedDebtors,
        AssignBillNumbers,
        BillAudit,
        MiscChargeSheet,        
    }

    public enum FeesEntityReportEnum //FeesReportEnum
    {
        /// <summary>
        /// Members take the implicit values 0 to 17 in declaration order, so inserting or
        /// reordering members shifts every later value, including None at 17, and any integer
        /// stored or compared against them.
        /// </summary>
        TransactionTypes            //0
        , PaymentTypes              //1
        , FiscalCalendar            //2
        , GLCodes                   //3
        , VATCodes                  //4
        , ChargeCodes               //5
        , BillAudit                 //6
        , InvalidPayersPaymentType  //7
        , InvalidPayersAmount       //8
        , ChargeBatchLog            //9
        , ReceiptBatchLog           //10
        , ControlAccount            //11
        , InvalidSchedule           //12
        , ListOfInstalments         //13
        , GLInterface               //14
        , ListOfPupils               //15
        , SchedulePosted             //16
        , None                      //17
    }

    public enum FeesBillPayerStudentEnum //FeesPrintEnum
    {
        BillPayer,
        Student,
        RAStudent,
        Contact
    }

    public enum FeesDirectDebitReportEnum //FeesDirectDebitEnum
    {
        MandateLetter,
        ListInstallments,
        ListDirectDebtors
    }

    public enum FeesFiscalYearBrowserEnum
    {
        FiscalYearBrowser,
        FiscalYearReport
    }

    public enum FeesGLCodeBrowserEnum
    {
        GLCodeBrowser,
        GLCodeReport
    }

    public enum FeesChargeCodeBrowserEnum
    {
        ChargeCodeBrowser,
        ChargeCodeReport
    }

    public enum FeesChargeBatchBrowserEnum
    {
        ApplyChargeBatchSearch,
        AmmendBillBatchSearch
    }

    public enum FeesTransactionBrowserEnum
    {
        ProcessTransaction,
        ProcessStandingOrders,
        AuditReport
    }
    #endregion

    /// <summary>
    /// Has two states with default values 0 and 1, so NotInitialized is also the value of a freshly
    /// defaulted field of this type.
    /// </summary>
    public enum FeesChargeBatchEntryHeaderStatusEnum
    {
        NotInitialized,
        Initialized
    }

    public enum OfficeDocumentTypeEnum
    {
        Word,
        Excel
    }

    public enum OfficeApplicationTypeEnum
    {
        MicrosoftOffice,
        OpenOffice
    }    
    #endregion
}
