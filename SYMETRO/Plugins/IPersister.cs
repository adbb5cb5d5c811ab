/*
 * Saves an XML document, reporting success, and loads one back.
 */
using System.Xml;

namespace SYMETRO.Plugins
{
    public interface IPersister
    {
        bool Save(XmlDocument xml);
        XmlDocument Load();
    }
}
