using System.Windows.Forms;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
	/// <summary>
	/// 	Service which provides access to the project help file as well as a reference to the default help file provider supplied by ptKernel.
	/// </summary>
	public interface IPluginHelpFile : IPlugin
	{
        /// <summary>
        /// File path of the project help file.
        /// </summary>
        string PathHelpFile { get; }
        /// <summary>
        /// Attaches the help topic to the control.
        /// </summary>
        void ApplyHelp(Control control, string helpTopic);
	}
}
