using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
	/// <summary>
	/// Import and export control plugin exposing its extensions.
	/// </summary>
	public interface IPluginControlImportExport : IPluginControl<IExtension>, IPlugin
	{
        /// <summary>
        ///     Determines whether methods are available
        /// </summary>
        bool Available { get; }
	}
}
