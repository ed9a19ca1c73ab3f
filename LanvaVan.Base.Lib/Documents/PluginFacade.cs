using System.Linq;
using System.Threading.Tasks;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.Documents.Lib
{
    /// <summary>
    /// Reicht jeden Aufruf an den externen Adapter weiter, wenn die Einstellung
    /// "LanvaVan.Documents.ExternalDms" "1" ist, sonst an den Standard-Adapter.
    /// </summary>
    public class PluginFacade : Plugin, IPluginFacade
    {
        [Requirement]
        public IPluginSettingsManagement PluginSettingsManagement { get; set; }

        private IPluginAdapter Adapter
        {
            get
            {
                var external = PluginSettingsManagement.GetValue("LanvaVan.Documents.ExternalDms") == "1";
                return Kernel.GetPlugins<IPluginAdapter>().First(a => a.IsDefault != external);
            }
        }

        public Task<bool> ExportLookup(INumberNameDescriptionObject[] toExport, string tagLookup)
        {
            return Adapter.ExportLookup(toExport, tagLookup);
        }
    }
}
