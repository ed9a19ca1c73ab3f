using System;
using System.IO;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary> Die Hilfe liegt als HTML-Seiten im Ordner "Hilfe" neben dem Programm; F1 öffnet die Seite des Themas. </summary>
    public class PluginHelpFile : Plugin, IPluginHelpFile
    {
        public string PathHelpFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Hilfe") + Path.DirectorySeparatorChar;

        public void ApplyHelp(Control control, string helpTopic)
        {
            var provider = new HelpProvider { HelpNamespace = PathHelpFile + helpTopic };
            provider.SetShowHelp(control, true);
            provider.SetHelpNavigator(control, HelpNavigator.Topic);
        }
    }
}
