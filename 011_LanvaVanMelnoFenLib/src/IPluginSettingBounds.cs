using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Speichert Position und Größe von Fenstern. </summary>
    public interface IPluginSettingBounds : IPlugin
    {
    }
}
