/*
 * Lookup entry for a fees student type, carrying an ID, code, description and active flag.
 */
namespace SYMETRO.Entities
{
    public class FeesStudentType : AbstractDataLookup
    {
        public FeesStudentType() 
        {
        }
        /// <summary>
        /// Sets the four inherited lookup attributes directly from the arguments.
        /// </summary>
        public FeesStudentType( int id, string code, string description, bool active)
        {
            this.IDAttribute.Value = id;
            this.CodeAttribute.Value =	code;
            this.DescriptionAttribute.Value = description;
            this.ActiveAttribute.Value = active;
        }
    }
}
