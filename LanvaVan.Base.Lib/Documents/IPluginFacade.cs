using System.Threading.Tasks;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.Documents.Lib
{
    /// <summary> Der Zugang zu den Belegen über den Adapter, den die Einstellung "LanvaVan.Documents.ExternalDms" wählt. </summary>
    public interface IPluginFacade : IPlugin
    {
        /// <summary> Übergibt die Objekte als Auswahlliste (etwa "Kreditoren" oder "Kostenstellen") an den Dokumentenserver. </summary>
        Task<bool> ExportLookup(INumberNameDescriptionObject[] toExport, string tagLookup);
    }
}
