/*
 * Plugin contract that receives a FormStandard through one Connect method.
 */
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    public interface IPluginConnectFormStandardToFacade : IPlugin
    {
        void Connect(FormStandard form);
    }
}
