/*
 * Plugin contract exposing the MDI parent Form, a settable active FormStandard and a call to fit
 * bounds to the visible screen.
 */
using System.Windows.Forms;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
	public interface IPluginMdi : IPlugin
	{
        FormStandard ActiveFormStandard { get; set; }

        Form MdiParent { get; }

        void SetBoundsToVisibleScreen();
	}
}
