/*
 * Base for plugin functions that a menu node can show and call: it holds caption, description,
 * image, shortcut and enabled state behind protected setters and leaves Call to subclasses.
 * Caption falls back to ToString() while unset.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    public abstract class PluginFunction : Plugin, IPluginFunction
    {
        #region Felder

        private string _caption;
        private bool _enabled = true;

        #endregion

        #region Events

        public event EventHandler<TypedEventArgs<object>> Demand;
        public event EventHandler EnabledChanged;

        #endregion

        #region Eigenschaften

        public virtual string Caption
        {
            get => _caption ?? ToString();
            protected set => _caption = value;
        }


        public string Description { get; protected set; }

        public virtual bool Enabled
        {
            get => _enabled;
            // Setting Enabled raises nothing; subclasses must call OnEnabledChanged afterwards, or
            // subscribers such as menu nodes keep the old state.
            protected set => _enabled = value;
        }

        public Image Image { get; protected set; }

        public Keys ShortcutKeys { get; protected set; }

        #endregion

        #region Methoden für Event-Aufrufe

        protected void OnDemand(object obj)
        {
            Demand?.Invoke(this, new TypedEventArgs<object>(obj));
        }


        protected void OnEnabledChanged()
        {
            EnabledChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Methoden

        /// <summary>
        /// Abstrakte Methode, die von den abgeleiteten Klassen überschrieben wird.
        /// </summary>
        /// <param name="context"></param>
        public abstract void Call(ArrayList context);

        #endregion
    }
}
