/*
 * Generic plugin contract yielding extensions; the covariant out parameter lets an IPluginControl
 * of a derived extension type serve as IPluginControl<IExtension>.
 */
using System.Collections.Generic;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    public interface IPluginControl<out TInterface> : IPlugin
        where TInterface : IExtension
    {
        IEnumerable<TInterface> GetExtensions();
    }
}
