/*
 * Adds toolstrip management settings to the base user-view settings contract.
 */
namespace LanvaVan.MelnoFen.Lib
{
    public interface ISettingsFormUserViews : ISettingsFormUserViewsBase
    {
        ToolStripManagementFormUserSettings ToolStripManagementFormUserSettings { get; }
    }
}
