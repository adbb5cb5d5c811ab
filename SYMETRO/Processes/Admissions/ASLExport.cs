namespace SYMETRO.Processes.Admissions
{
    /// <summary>
    /// That delegate would be reference to the callback method that should be executed when ASL is exported to outside.
    /// </summary>
    /// <param name="m_result">Enumerator contains method results value</param>
    public delegate void ASLExportCompleteCallBack(ASLExportResult m_result);
}
