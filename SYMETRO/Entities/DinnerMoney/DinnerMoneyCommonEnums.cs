/*
 * Declares small shared enums for person kind, list kind, weekday and code/description display
 * format.
 */
namespace SYMETRO.Entities.DinnerMoney
{
    public enum DiscriminatorEnum
    {
        Unknown = 0,
        Student = 1,
        Employee = 2
    }

    public enum DiscriminatorListEnum
    {
        Unknown = 0,
        Student = 1,
        Employee = 2,
        Mixed = 3
    }
 
    /// <summary>
    /// Starts at Sunday = 1, whereas System.DayOfWeek has Sunday at 0, so casting between the two
    /// needs an offset of one.
    /// </summary>
    public enum DayOfWeekEnum
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 3,
        Wednesday = 4,
        Thursday = 5,
        Friday = 6,
        Saturday = 7
    }

    public enum FormatType
    {
        CodesOnly,
        DescriptionsOnly,
        CodesAndDescriptions
    }
}
