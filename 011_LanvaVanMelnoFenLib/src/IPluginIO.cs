/*
 * Plugin contract exposing group, caption, description, image and a hosted WinForms Control, plus
 * Progress and Status values with matching change events and a DemandActivate event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    public interface IPluginIO : IPlugin
    {
        event EventHandler ProgressChanged;
        event EventHandler StatusChanged;

        event EventHandler DemandActivate;

        string Group { get; }
        string Caption { get; }
        string Description { get; }
        Image Image { get; }
        Control Control { get; }
        int Progress { get; }
        string Status { get; }
    }
}
