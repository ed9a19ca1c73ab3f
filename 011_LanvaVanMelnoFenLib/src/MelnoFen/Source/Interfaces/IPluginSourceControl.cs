/*
 * Plugins here create controls that also implement ISource, which exposes a queryable result and
 * an event for when it changes.
 */
using MelnoFen.Kernel.Interfaces;
using System;
using System.Linq;
using System.Windows.Forms;

namespace MelnoFen.Source.Interfaces
{
    public interface IPluginSourceControl<out TControl> : IPlugin where TControl : Control, ISource
    {
        TControl CreateControl();
    }

    public interface ISource
    {
        event EventHandler ResultChanged;
        IQueryable GetResult();
    }
}
