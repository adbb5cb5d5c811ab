/*
 * Plugin contract supplying a fiscal calendar as XML, plus an optional settings dialog.
 */
using System.Xml;

namespace SYMETRO.Plugins
{
    public interface IFiscalCalendar
    {
        bool ShowSettingsDialog();

        bool HasSettingsDialog
        {
            get;
        }
        XmlDocument GetFiscalCalendar();
           
    }
}
