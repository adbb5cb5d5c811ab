/*
 * Plugin contract returning general ledgers as XML, with an optional settings dialog.
 */
using System.Xml;

namespace SYMETRO.Plugins
{
    public interface IChartOfAccounts
    {
        bool ShowSettingsDialog();
        bool HasSettingsDialog { get; }
        XmlDocument GetGeneralLedgers();
    }
}
