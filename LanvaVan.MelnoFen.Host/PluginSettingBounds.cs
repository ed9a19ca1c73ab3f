using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary> Der Dienst für die Fenstergrenzen; die Plugins fordern ihn nur an. </summary>
    public class PluginSettingBounds : Plugin, IPluginSettingBounds
    {
    }
}
