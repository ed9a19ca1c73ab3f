using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib {
    /// <summary>
    /// Speichert die Positionen der Einstellungen einer ListView in einer
    /// Anwendungseinstellung.
    /// </summary>
    public class ComponentSettingsListView : Component {
        // ---------------------------------------
        // -------- Konstruktoren
        // ---------------------------------------
        /// <summary>
        /// Initializiert eine neue Instanz der <see cref="ComponentSettingsListView" />
        /// Klasse.
        /// </summary>
        /// <param name="container">Container zum hinzufügen (um sie im Designer
        /// sichtbar zu machen)</param>
        public ComponentSettingsListView(IContainer container) {
            container.Add(this);
            InitializeComponent();

            SetDefaultValues();
        }

        /// <summary>
        /// Initializiert eine neue Instanz der <see cref="ComponentSettingsListView" />
        /// Klasse.
        /// </summary>
        public ComponentSettingsListView() {
            InitializeComponent();
            SetDefaultValues();
        }

        // ---------------------------------------
        // -------- Eigenschaften
        // ---------------------------------------
        /// <summary>
        /// Gets or sets the automatic load.
        /// </summary>
        /// <value>
        /// The automatic load.
        /// </value>
        [DefaultValue(true)]
        [Category("Behavior")]
        [Description("Gibt an, ob die überwachten Eigenschaften geladen werden.")]
        public bool AutoLoad { get; set; }

        /// <summary>
        /// Gets or sets the automatic save.
        /// </summary>
        /// <value>
        /// The automatic save.
        /// </value>
        [DefaultValue(true)]
        [Category("Behavior")]
        [Description("Gibt an, ob die überwachten Eigenschaften gespeichert werden.")]
        public bool AutoSave { get; set; }

        /// <summary>
        /// Gibt die zu speichernde ListView an.
        /// </summary>
        public ListView ListView {
            get { return _listView; }
            // Changing the list unhooks events from the old list first, then drops the cached
            // settings and form, because both belong to the previous list.
            set {
                if (_listView != value) {
                    if (_listView != null) {
                        SetEvents(false);
                    }

                    _settings = null;
                    _form = null;
                    _listView = value;

                    if (_listView != null) {
                        // The list may not be on a form yet; then FindForm gives null, loading is
                        // postponed, and SetEvents waits for HandleCreated instead.
                        _form = _listView.FindForm();

                        if ((_form != null) && AutoLoad) {
                            Load();
                        }

                        SetEvents(true);
                    }
                }
            }
        }

        private ListView _listView;
        private SettingsListView _settings;
        private Form _form;

        // ---------------------------------------
        // -------- Hilfs-Methoden
        // ---------------------------------------
        private void _form_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            if (AutoSave) {
                Save();
            }
            // Unhooking on close stops further width changes during teardown from triggering
            // saves; SetEvents uses the still-set form to remove the right handlers.
            SetEvents(false);
        }

        private void _listView_ColumnWidthOrOrderChanged(object sender, System.EventArgs e) {
            if (AutoSave) {
                Save();
            }
        }

        private void _listView_HandleCreated(object sender, System.EventArgs e) {
            // Unsubscribed right away so the handler runs at most once, even if the handle is
            // recreated.
            _listView.HandleCreated -= _listView_HandleCreated;

            // By the time the handle exists the list is expected to sit on its form; if it still
            // has none, no events stay hooked.
            _form = _listView.FindForm();

            if (_form != null) {
                SetEvents(true);

                if (AutoLoad) {
                    Load();
                }
            }
        }

        // ---------------------------------------
        // -------- Methoden
        // ---------------------------------------
        /// <summary>
        /// Lädt die Eigenschaften aus den Anwendungseinstellungen.
        /// </summary>
        /// <exception cref="InvalidOperationException">Wird geworfen, falls
        /// keine ListView gesetzt ist.</exception>
        /// <exception cref="InvalidOperationException">Wird geworfen, falls die
        /// ListView in keinem <see cref="Form"/> angezeigt wird.</exception>
        /// <remarks>Wird innerhalb von <see cref="AutoLoad"/>
        /// automatisch aufgerufen.</remarks>
        public void Load() {
            if (_listView == null) {
                throw new InvalidOperationException("ListView nicht gesetzt");
            }
            if (_form == null) {
                throw new InvalidOperationException("ListView wird in keinem Formular angezeigt");
            }
            // The settings object is created lazily and reused until the ListView changes.
            if (_settings == null) {
                _settings = new SettingsListView(_listView);
            }

            var columnWidths = _settings.ColumnWidths;

            // Only the shorter of the saved widths and the current columns is applied, so a stored
            // array of a different length never indexes out of range. Example: 5 saved widths and
            // 3 columns set only the first 3.
            for (var i = 0; i < Math.Min(columnWidths.Length, _listView.Columns.Count); i++) {
                // Setting widths here raises ColumnWidthChanged; when events are already hooked
                // and AutoSave is on, each step saves again.
                _listView.Columns[i].Width = columnWidths[i];
            }
        }

        /// <summary>
        /// Speichert die Eigenschaften.
        /// </summary>
        /// <exception cref="InvalidOperationException">Wird geworfen, falls
        /// keine ListView gesetzt ist.</exception>
        /// <exception cref="InvalidOperationException">Wird geworfen, falls die
        /// ListView in keinem <see cref="Form"/> angezeigt wird.</exception>
        /// <remarks>Wird innerhalb von <see cref="AutoSave"/>
        /// automatisch aufgerufen.</remarks>
        public void Save() {
            if (_listView == null) {
                throw new InvalidOperationException("ListView nicht gesetzt");
            }
            if (_form == null) {
                throw new InvalidOperationException("ListView wird in keinem Formular angezeigt");
            }
            if (_settings == null) {
                _settings = new SettingsListView(_listView);
            }

            // Widths are stored in the Columns collection order, which is the order Load reads
            // them back in.
            _settings.ColumnWidths = _listView.Columns.Cast<ColumnHeader>().Select(c => c.Width).ToArray();

            _settings.Save();
        }

        /// <summary>
        /// Both flags start true, matching the DefaultValue attributes, so the designer does not
        /// serialize them.
        /// </summary>
        private void SetDefaultValues() {
            AutoLoad = true;
            AutoSave = true;
        }


        #region IDisposable

#pragma warning disable 1591
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
#pragma warning restore 1591

        #endregion IDisposable

        // ---------------------------------------
        // -------- Methoden
        // ---------------------------------------
        private void SetEvents(bool listen) {
            // The form decides which events are used: with a form, width and order changes and
            // closing are watched; without one, only HandleCreated, which later finds the form.
            if (listen) {
                if (_form != null) {
                    _listView.ColumnWidthChanged += _listView_ColumnWidthOrOrderChanged;
                    _listView.ColumnReordered += _listView_ColumnWidthOrOrderChanged;
                    _form.Closing += _form_Closing;
                } else {
                    _listView.HandleCreated += _listView_HandleCreated;
                }
            } else {
                if (_form != null) {
                    _listView.ColumnWidthChanged -= _listView_ColumnWidthOrOrderChanged;
                    _listView.ColumnReordered -= _listView_ColumnWidthOrOrderChanged;
                    _form.Closing -= _form_Closing;
                } else {
                    _listView.HandleCreated -= _listView_HandleCreated;
                }
            }
        }
        private IContainer components;

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
        }
    }
}
