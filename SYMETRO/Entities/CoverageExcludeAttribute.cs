using System;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Marks code that the test-coverage figures leave out. It carries the mark only.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class CoverageExcludeAttribute : Attribute
    {
    }
}
