using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary> Eine Ansicht der Verwaltung für den ausgewählten Mandanten. </summary>
    public interface IPluginManagementControlMandatoryClient : IPluginControl<IExtensionContext>
    {
    }
}
