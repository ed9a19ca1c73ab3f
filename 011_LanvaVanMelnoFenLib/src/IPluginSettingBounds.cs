using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Der Dienst für die Fenstergrenzen; die Plugins fordern ihn nur an. </summary>
    public interface IPluginSettingBounds : IPlugin
    {
    }
}
