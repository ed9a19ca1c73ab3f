using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary> Eine Ansicht der Verwaltung für die ausgewählte Kontoart. </summary>
    public interface IPluginManagementControl : IPluginControl<IExtensionContext>
    {
    }
}
