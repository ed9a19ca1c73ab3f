/*
 * Plugin contract returning a sequence of IContextExtension objects from GetExtensions.
 */
using System.Collections.Generic;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    public interface IPluginContextFunction : IPlugin
    {
        IEnumerable<IContextExtension> GetExtensions();
    }
}
