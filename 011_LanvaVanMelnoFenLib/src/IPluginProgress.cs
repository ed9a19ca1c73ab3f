/*
 * Plugin contract accepting IJob instances through Add.
 */
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    public interface IPluginProgress : IPlugin
    {
        void Add(IJob job);
    }
}
