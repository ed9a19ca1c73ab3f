/*
 * Base for plugins that create their own ControlSource instance and answer that control's
 * requests. CreateControl builds a TControl, runs the Prepare and RegisterEvents hooks, then
 * subscribes to the control's RequestResult, RequestSettingForElement and Disposed events. Those
 * events are routed to the overridable handlers with the sending control cast back to TControl.
 * When the control raises Disposed, teardown runs in reverse order: base events are removed first,
 * then UnRegisterEvents, then UnPrepare.
 */
namespace MelnoFen.Source.Classes
{
    using System;

    using MelnoFen.Kernel.Classes;
    using MelnoFen.Source.Controls;
    using MelnoFen.Source.Interfaces;

    using LanvaVan.MelnoFen.Lib;

    /// <summary>
    /// Ein Plugin, das mithilfe der übergebenen <see cref="ControlSource"/> ein Ergebnis liefert und auf Anforderungen von <see cref="ControlSource"/> reagiert.
    /// </summary>
    public abstract class TemplatePluginSourceControl<TControl> : Plugin, IPluginSourceControl<TControl>
        where TControl : ControlSource, new()
    {
        /// <summary>
        /// Called when the control raises RequestResult; the subclass is expected to answer, for
        /// example through the control's SetResult.
        /// </summary>
        protected abstract void RequestResult(TControl control);

        protected virtual void RequestSettingForElement(TControl control, object element)
        {
        }

        protected virtual void Prepare(TControl control)
        {
        }

        protected virtual void RegisterEvents(TControl control)
        {
        }

        protected virtual void UnPrepare(TControl control)
        {
        }

        protected virtual void UnRegisterEvents(TControl control)
        {
        }

        private void control_Disposed(object sender, EventArgs e)
        {
            // The control's Disposed event is the only trigger for teardown, so a control created
            // here stays subscribed until it is disposed.
            Dispose((TControl)sender);
        }

        private void control_RequestResult(object sender, EventArgs e)
        {
            RequestResult((TControl)sender);
        }

        private void control_RequestSettingForElement(object sender, TypedEventArgs<object> e)
        {
            RequestSettingForElement((TControl)sender, e.Argument);
        }

        /// <summary>
        /// The new() constraint on TControl allows the parameterless construction; every control
        /// returned here has already been prepared and wired.
        /// </summary>
        public TControl CreateControl()
        {
            var control = new TControl();
            Init(control);
            return control;
        }

        /// <summary>
        /// Base handlers are removed first, so no request reaches the subclass while its own events
        /// and preparation are being undone.
        /// </summary>
        private void Dispose(TControl control)
        {
            UnregisterBaseEvents(control);
            UnRegisterEvents(control);
            UnPrepare(control);
        }

        /// <summary>
        /// Subclass hooks run before the base subscriptions, so the control is fully prepared
        /// before any request can reach it.
        /// </summary>
        private void Init(TControl control)
        {
            Prepare(control);
            RegisterEvents(control);
            RegisterBaseEvents(control);
        }

        private void RegisterBaseEvents(ControlSource control)
        {
            control.RequestResult += control_RequestResult;
            control.RequestSettingForElement += control_RequestSettingForElement;
            control.Disposed += control_Disposed;
        }

        private void UnregisterBaseEvents(ControlSource control)
        {
            control.RequestResult -= control_RequestResult;
            control.RequestSettingForElement -= control_RequestSettingForElement;
            control.Disposed -= control_Disposed;
        }
    }
}
