/*
 * Plugin contract producing a DatabaseConnectionInfo from a parameterless CreateDatabase call.
 */
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    public interface IPluginCreateDatabase : IPlugin
    {
        DatabaseConnectionInfo CreateDatabase();
    }
}
