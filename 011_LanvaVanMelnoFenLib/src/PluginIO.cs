/*
 * Abstract plugin base that exposes caption, group, image, progress and status to a host. Setting
 * Progress or Status raises the matching event on every set. When DoEvents is enabled and the
 * value really changed, it also pumps the Windows Forms message loop so the UI can repaint during
 * long work.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.MelnoFen.Lib {
   public abstract class PluginIO : Plugin, IPluginIO {
      #region Variables
      string _caption;
      string _group;
      string _status;
      #endregion




      #region Construction/Destruction
      protected PluginIO() {
         DoEvents = false;
      }
      #endregion




      #region Properties
      public bool DoEvents { get; protected set; }
      public virtual string Caption {
         get { return _caption ?? ToString(); }
         protected set { _caption = value; }
      }
      public virtual Control Control { get; protected set; }
      public virtual string Description { get; protected set; }
      public virtual string Group {
         get { return _group ?? GetType().Namespace; }
         protected set { _group = value; }
      }
      public virtual Image Image { get; protected set; }
      public virtual int Progress {
         get { return _progress; }
         protected set {
            // Values outside 0..100 throw before any state changes, so setting 101 leaves
            // _progress as it was.
            if (value < 0 || value > 100) {
               throw new ArgumentException();
            }

            // Computed before assignment, since afterwards Progress already equals value. The
            // event still fires for an unchanged value, but DoEvents runs only on a real change.
            var doDoEvents = DoEvents && Progress != value;

            _progress = value;
            OnProgressChanged();

            if (doDoEvents) Application.DoEvents();
         }
      }
      public virtual string Status {
         get { return _status; }
         protected set {
            var doDoEvents = DoEvents && Status != value;

            _status = value;
            OnStatusChanged();

            if (doDoEvents) Application.DoEvents();
         }
      }
      #endregion




      #region IPluginIO Members
      public event EventHandler DemandActivate;
      public event EventHandler ProgressChanged;
      public event EventHandler StatusChanged;

      protected void OnDemandActivate() {
         var tmp = DemandActivate;

         tmp?.Invoke(this, EventArgs.Empty);
      }

      protected void OnProgressChanged() {
         var tmp = ProgressChanged;

         tmp?.Invoke(this, EventArgs.Empty);
      }

      protected void OnStatusChanged() {
         var tmp = StatusChanged;

         tmp?.Invoke(this, EventArgs.Empty);
      }
      #endregion

      /// <summary>
      /// Starts at 100, so a new plugin reports itself complete until it sets a lower value.
      /// </summary>
      int _progress = 100;
   }
}
