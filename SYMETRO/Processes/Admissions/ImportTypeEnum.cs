namespace SYMETRO.Processes.Admissions
{
    /// <summary>
    /// Define the possible operation types when importing applications.
    /// </summary>
    public enum ImportTypeEnum { Enquiry, Application }
}
