namespace SYMETRO.Processes
{
    /// <summary>
    /// Save status of a charge line or charge summary in a charge batch. The numbers are the line
    /// status values the save XML carries: 0 new, 1 updated, 2 deleted, 3 untouched.
    /// </summary>
    public enum ChargeStatus
    {
        NEW = 0,
        UPDATE = 1,
        DELETE = 2,
        INACTIVE = 3
    }

    /// <summary>
    /// Save status of a bill line while a bill is amended; same numbers as ChargeStatus.
    /// </summary>
    public enum FeesApplyChargeBillStatus
    {
        New = 0,
        Amended = 1,
        Deleted = 2,
        Unchanged = 3
    }

    /// <summary>
    /// Save status of a charge code breakdown (association); 2 is the hidden status the
    /// association count leaves out, 3 the untouched status the save XML skips.
    /// </summary>
    public enum ChargeCodeAssocationStatusEnum
    {
        Create = 0,
        Update = 1,
        Hidden = 2
    }

    /// <summary>
    /// What an AUDDIS file asks of the bank for each mandate: a new instruction (0N), a
    /// cancellation (0C) or a conversion of an existing one (0S).
    /// </summary>
    public enum AuddisIndicatorEnum
    {
        Send,
        Cancel,
        Convert
    }

    /// <summary>
    /// Report type of the list of instalments, passed to the database as its number.
    /// </summary>
    public enum ListInstalmentsReportType
    {
    }
}
