/*
 * Declares the callback signatures for the dinner money processes. The delete and save callbacks
 * take a database exception, and the format and load callbacks take a SystemException.
 * BankingCodeDeleteExceptionDelegate takes the narrower in-use delete exception.
 */
using System;

namespace SYMETRO.Processes.DinnerMoney {
    public delegate void BankingCodeDeleteExceptionDelegate(DatabaseExceptionDeleteInUse exception);
    public delegate void BankingCodeFormatExceptionDelegate(System.SystemException caught);
    public delegate void BankingCodeLoadExceptionDelegate(System.SystemException caught);
    public delegate void BankingCodeSaveExceptionDelegate(SYMETRO.Entities.DatabaseException caught);
    public delegate void BankingReturnExceptionDelegate(Entities.DatabaseException exception);
    public delegate void EditSetupExceptionDelegate(Entities.DatabaseException exception);
    public delegate void EmployeeMealDefinitionDeleteExceptionDelegate(Entities.DatabaseException exception);
    /// <summary>
    /// The odd one out: it takes nothing and returns the stylesheet text as a string.
    /// </summary>
    public delegate string GetStyleSheetContentsDelegate();
    public delegate void MealDefinitionFormatExceptionDelegate(System.SystemException caught);
    public delegate void MealDefinitionLoadExceptionDelegate(System.SystemException caught);
    public delegate void MealDefinitionSaveExceptionDelegate(SYMETRO.Entities.DatabaseException caught);
    public delegate void OtherSalesDefinitionDeleteExceptionDelegate(Entities.DatabaseException exception);
    public delegate void StudentMealDefinitionDeleteExceptionDelegate(SYMETRO.Entities.DatabaseException exception);
    public delegate void VATCodeDeleteExceptionDelegate(Entities.DatabaseException exception);
}
