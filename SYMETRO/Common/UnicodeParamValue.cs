namespace SYMETRO.Common
{
    /// <summary>
    /// Text for a command parameter that must go to the database as Unicode (nvarchar).
    /// </summary>
    public sealed class UnicodeParamValue
    {
        private readonly string value;

        public UnicodeParamValue(string value)
        {
            this.value = value;
        }

        public string Value
        {
            get { return value; }
        }
    }
}
