/*
 * Provides a fixed lookup of the two import file types, tab-delimited text with code txt and XML
 * with code XML, both active and built in the constructor.
 */
namespace SYMETRO.Entities
{
    /// <summary>
    /// Summary description for FeesImportFileTypes.
    /// </summary>
    public class FeesImportFileType : AbstractLookup
    {
        public FeesImportFileType(int id, string code, string description, bool active) 
            : base(id, code, description, active)
        {
        }
    }

    public class FeesImportFileTypes  : AbstractCollection
    {
        public FeesImportFileTypes()
            : base()
        {
            this.Add(new FeesImportFileType(1, "txt", "Delimited by Tab (txt)", true));
            this.Add(new FeesImportFileType(2, "XML", "Import from XML", true));
        }
    }
}
