using System.Configuration;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Verwaltung der Einstellungen eines Plugins.
    /// </summary>
    public static class PluginSettingsExtension
    {
        /// <summary>
        /// Übernimmt die Einstellungen der Vorgängerversion, wenn die Einstellung UpgradeRequired es
        /// verlangt, und vermerkt die Übernahme. Ein weiterer Aufruf ändert nichts mehr.
        /// </summary>
        public static void UpgradeSettingsIfRequested(this IPlugin plugin, ApplicationSettingsBase settings)
        {
            // Einstellungen ohne UpgradeRequired verlangen nie eine Übernahme.
            if (settings.Properties["UpgradeRequired"] != null && (bool)settings["UpgradeRequired"])
            {
                settings.Upgrade();
                settings["UpgradeRequired"] = false;
                settings.Save();
            }
        }
    }
}
