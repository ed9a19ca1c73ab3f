using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
	/// <summary>
	/// Plugin interface which enables importing and exporting
	/// </summary>
	public interface IPluginImportExport : IPlugin
	{
        /// <summary>
        ///     Activates standard control import export plugin
        /// </summary>
        /// <remarks>
        ///     Functionality may vary
        /// </remarks>
        IExtension Activate(IPluginControlImportExport plugin);
	}
}
