/*
 * Hosts a WPF combo box of number-name-description items inside a WinForms ElementHost and binds
 * it to an observable collection. The selected object is the current item of that collection's
 * default view. When the drop-down is closed, a change of the current item raises OnChanged at
 * once. While it is open, the change only sets _changed, and closing the drop-down then raises a
 * single OnChanged.
 */
using LanvaVan.MelnoFen.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace LanvaVan.MelnoFen.Lib
{
    public class ControlComboBoxWpf : ControlStandard
    {
        #region Fields

        /// <summary>
        /// Set when the current item moved while the drop-down was open, and cleared after the
        /// deferred OnChanged has been raised.
        /// </summary>
        private bool _changed;
        private IContainer components;
        private readonly ObservableCollection<INumberNameDescriptionObject> _objs = new ObservableCollection<INumberNameDescriptionObject>();
        private ElementHost _elementHost;
        private ControlComboBoxNumberNameDescription _controlComboBox;

        #endregion Fields

        #region Constructors

        public ControlComboBoxWpf()
        {
            InitializeComponent();

            _controlComboBox.DataContext = _objs;

            _controlComboBox._comboBox.DropDownClosed += _comboBox_DropDownClosed;

            // GetDefaultView returns the same view for the same collection, so this handler and
            // the Selected property share one current item.
            CollectionViewSource.GetDefaultView(_objs).CurrentChanged += view_CurrentChanged;
        }

        private void _comboBox_DropDownClosed(object sender, EventArgs e)
        {
            if (_changed) { OnChanged(); _changed = false; }
        }

        private void view_CurrentChanged(object sender, EventArgs e)
        {
            if (!_controlComboBox._comboBox.IsDropDownOpen) { OnChanged(); _changed = false; }
            else { _changed = true; }
        }

        #endregion Constructors

        #region Properties

        public INumberNameDescriptionObject Selected
        {
            get { return (INumberNameDescriptionObject)CollectionViewSource.GetDefaultView(_objs).CurrentItem; }

            set
            {
                var cv = CollectionViewSource.GetDefaultView(_objs);
                // Clearing the filter first lets MoveCurrentTo reach the value even if a filter
                // had hidden it from the view.
                cv.Filter = null;
                cv.MoveCurrentTo(value);
            }
        }

        #endregion Properties

        #region Methods

        public void AddRange(IEnumerable<INumberNameDescriptionObject> objs)
        {
            ThreadSafe(() =>
            {
                _objs.AddRange(objs);
            }
            );
        }

        public void Clear()
        {
            _objs.Clear();
        }

        public override void BeginUpdate()
        {
        }

        public override void EndUpdate()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._elementHost = new System.Windows.Forms.Integration.ElementHost();
            this._controlComboBox = new LanvaVan.MelnoFen.Wpf.ControlComboBoxNumberNameDescription();
            this.SuspendLayout();
            // 
            // _elementHost
            // 
            this._elementHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this._elementHost.Location = new System.Drawing.Point(0, 0);
            this._elementHost.Name = "_elementHost";
            this._elementHost.Size = new System.Drawing.Size(400, 21);
            this._elementHost.TabIndex = 0;
            this._elementHost.Text = "elementHost1";
            this._elementHost.Child = this._controlComboBox;
            // 
            // ControlComboBoxWpf
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._elementHost);
            this.Name = "ControlComboBoxWpf";
            this.Size = new System.Drawing.Size(400, 21);
            this.ResumeLayout(false);

        }
        #endregion Methods
    }
}
