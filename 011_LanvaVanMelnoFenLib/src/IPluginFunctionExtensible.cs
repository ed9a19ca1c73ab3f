using System.Drawing;
using System.Windows.Forms;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
	/// <summary>
	/// 	Extensible function model, a function is also represented as a path.
	/// </summary>
	/// <remarks>
	/// 	For a real world example take a look at the IPluginMenu interface.
	/// </remarks>
	public interface IPluginFunctionExtensible : IPlugin
	{
        /// <summary>
        /// Defines a function path with a caption.
        /// </summary>
        void Define(string path, string caption);

        /// <summary>
        /// Defines a function path with caption and description.
        /// </summary>
        void Define(string path, string caption, string description);

        /// <summary>
        /// Defines a function path with caption, description, icon and shortcut.
        /// </summary>
        void Define(string path, string caption, string description, Image image, Keys shortcutKeys);

        /// <summary>
        /// Attaches a function implementation to a defined path.
        /// </summary>
        void Register(string path, IPluginFunction function);
	}
}
