using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Basis der Fenster der Plugins: Menü aus Menüknoten, Statusleiste mit Status, Details,
    /// Fortschritt und Abbrechen. Die Eigenschaften der Statusleiste dürfen aus jedem Thread gesetzt
    /// werden. Benannte Ansichten (<see cref="ISettingsFormUserViewsBase"/>) meldet das Fenster mit den
    /// Demand-Ereignissen; gespeichert werden sie von außen.
    /// </summary>
    public class FormStandard : Form, INotifyPropertyChanged
    {
        private readonly MenuStrip _menuStrip = new MenuStrip { Visible = false };
        private readonly StatusStrip _statusStrip = new StatusStrip();
        private readonly ToolStripStatusLabel _labelStatus = new ToolStripStatusLabel { Spring = true, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
        private readonly ToolStripStatusLabel _labelDetails = new ToolStripStatusLabel();
        private readonly ToolStripProgressBar _progressBar = new ToolStripProgressBar { Visible = false };
        private readonly ToolStripButton _buttonCancel = new ToolStripButton("Abbrechen") { Visible = false };
        private int _updating;
        private bool _loaded;
        private INumberNameDescriptionObject _currentUserView;

        /// <summary> Wird für jedes neu erzeugte Fenster ausgelöst. </summary>
        public static event EventHandler FormCreated;

        /// <summary> Wird ausgelöst, wenn der Benutzer die laufende Aktion abbrechen will. </summary>
        public event EventHandler Cancel;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary> Vor dem Wechsel der aktuellen Ansicht. </summary>
        public event EventHandler BeforeUserViewChanged;

        /// <summary> Nach dem Wechsel der aktuellen Ansicht. </summary>
        public event EventHandler UserViewChanged;

        /// <summary> Die aktuelle Ansicht ist neu und soll mit dem Stand des Fensters gespeichert werden. </summary>
        public event EventHandler DemandAddUserViewSetting;

        /// <summary> Alle Ansichten des Fensters sollen gelöscht werden. </summary>
        public event EventHandler DemandRemoveAllUserViewSettings;

        /// <summary> Die aktuelle Ansicht soll gelöscht werden; danach wechselt das Fenster die Ansicht. </summary>
        public event EventHandler DemandRemoveUserViewSetting;

        /// <summary> Die aktuelle Ansicht soll mit dem Stand des Fensters gespeichert werden. </summary>
        public event EventHandler DemandSaveCurrentUserViewSetting;

        /// <summary> Die aktuelle Ansicht erhält neue Angaben: sie ist hier noch die bisherige; danach folgt DemandSaveCurrentUserViewSetting mit der neuen. </summary>
        public event EventHandler DemandUpdateCurrentUserViewData;

        public FormStandard()
        {
            _statusStrip.Items.AddRange(new ToolStripItem[] { _labelStatus, _labelDetails, _progressBar, _buttonCancel });
            _buttonCancel.Click += (sender, e) => Cancel?.Invoke(this, EventArgs.Empty);
            Controls.Add(_statusStrip);
            Controls.Add(_menuStrip);
            MainMenuStrip = _menuStrip;
            KeyPreview = true;
            ShowAsMdiChild = true;

            FormCreated?.Invoke(this, EventArgs.Empty);
        }

        public INumberNameDescriptionObject CurrentUserView
        {
            get => _currentUserView;
            set
            {
                if (_currentUserView != value)
                {
                    BeforeUserViewChanged?.Invoke(this, EventArgs.Empty);
                    _currentUserView = value;
                    UserViewChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary> Unterscheidet die Ansichten mehrerer Verwendungen desselben Fensters. </summary>
        public string FormNameAddOn { get; set; } = string.Empty;

        public bool AllowCancellation
        {
            get => _buttonCancel.Visible;
            set => InvokeIfRequired(() => _buttonCancel.Visible = value);
        }

        public string Details
        {
            get => _labelDetails.Text;
            set => InvokeIfRequired(() => _labelDetails.Text = value);
        }

        public int Progress
        {
            get => _progressBar.Value;
            set => InvokeIfRequired(() =>
            {
                _progressBar.Value = Math.Max(_progressBar.Minimum, Math.Min(_progressBar.Maximum, value));
                _progressBar.Visible = _progressBar.Value > 0;
            });
        }

        public int ProgressMax
        {
            get => _progressBar.Maximum;
            set => InvokeIfRequired(() => _progressBar.Maximum = Math.Max(value, 1));
        }

        /// <summary> Ob das Fenster im Hauptfenster angedockt angezeigt wird. </summary>
        public bool ShowAsMdiChild { get; set; }

        public string Status
        {
            get => _labelStatus.Text;
            set => InvokeIfRequired(() => _labelStatus.Text = value);
        }

        /// <summary> Zeigt die Menüknoten (Unterfunktionen) im Menü des Fensters. </summary>
        public void Add(IEnumerable<MenuNode> nodes)
        {
            // Jedes Fenster erhält eigene Knoten, da ein Menüeintrag nur einem Menü angehören kann.
            var strip = MenuNode.CreateStrip(nodes.Select(n => n.Clone()).ToList());
            _menuStrip.Items.AddRange(strip.Items.Cast<ToolStripItem>().ToArray());
            _menuStrip.Visible = _menuStrip.Items.Count > 0;
        }

        public virtual void BeginUpdate()
        {
            if (_updating++ == 0)
            {
                SuspendLayout();
            }
        }

        public virtual void EndUpdate()
        {
            if (_updating > 0 && --_updating == 0)
            {
                ResumeLayout(true);
            }
        }

        public void CreateUserView(INumberNameDescriptionObject userView)
        {
            CurrentUserView = userView;
            DemandAddUserViewSetting?.Invoke(this, EventArgs.Empty);
        }

        /// <summary> Der Name, unter dem die Ansichten des Fensters gespeichert werden. </summary>
        public string GetQualifiedSettingKey()
        {
            return "UserViews." + GetType().FullName + FormNameAddOn;
        }

        public string GetQualifiedSettingKeyOrdering()
        {
            return GetQualifiedSettingKey() + ".Ordering";
        }

        public void RemoveAllUserViews()
        {
            DemandRemoveAllUserViewSettings?.Invoke(this, EventArgs.Empty);
            CurrentUserView = null;
        }

        /// <summary> Löscht die aktuelle Ansicht und wechselt zur angegebenen (oder keiner). </summary>
        public void RemoveUserView(INumberNameDescriptionObject newUserView)
        {
            DemandRemoveUserViewSetting?.Invoke(this, EventArgs.Empty);
            _currentUserView = null;
            CurrentUserView = newUserView;
        }

        public void SaveCurrentUserView()
        {
            DemandSaveCurrentUserViewSetting?.Invoke(this, EventArgs.Empty);
        }

        public void UpdateCurrentUserViewData(INumberNameDescriptionObject userView)
        {
            DemandUpdateCurrentUserViewData?.Invoke(this, EventArgs.Empty);
            _currentUserView = userView;
            DemandSaveCurrentUserViewSetting?.Invoke(this, EventArgs.Empty);
        }

        /// <summary> Wählt das Element im Fenster aus. </summary>
        public virtual void Select(object element)
        {
        }

        /// <summary> Setzt den Fokus auf das Steuerelement mit der Nummer (Strg+1 bis Strg+9). </summary>
        /// <returns> Ob ein Steuerelement den Fokus erhalten hat. </returns>
        protected virtual bool SelectControl(int index)
        {
            return false;
        }

        /// <summary> Load nur einmal: Mono löst es bei jedem neu erzeugten Fensterhandle erneut aus, etwa wenn das Andocken MdiParent wechselt. </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (!_loaded)
            {
                _loaded = true;
                base.OnLoad(e);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Modifiers == Keys.Control && e.KeyCode >= Keys.D1 && e.KeyCode <= Keys.D9 && SelectControl(e.KeyCode - Keys.D0))
            {
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        private void InvokeIfRequired(MethodInvoker action)
        {
            if (InvokeRequired)
            {
                Invoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
