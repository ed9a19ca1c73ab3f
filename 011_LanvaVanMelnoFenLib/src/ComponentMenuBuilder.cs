using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib {
    /// <summary>
    /// Erleichtert die Erstellung von Menüs mithilfe von <see cref="PathNode"/>.
    /// </summary>
    public class ComponentMenuBuilder : Component {
        // ---------------------------------------
        // -------- Konstruktoren
        // ---------------------------------------
        /// <summary>
        /// Initializiert eine neue Instanz der <see cref="ComponentMenuBuilder" /> Klasse.
        /// </summary>
        /// <param name="container">Container zum hinzufügen (um sie im Designer
        /// sichtbar zu machen)</param>
        public ComponentMenuBuilder(IContainer container) {
            container.Add(this);
            InitializeComponent();
        }

        /// <summary>
        /// Initializiert eine neue Instanz der <see cref="ComponentMenuBuilder" /> Klasse.
        /// </summary>
        public ComponentMenuBuilder() {
            InitializeComponent();
        }

        // ---------------------------------------
        // -------- Ereignisse
        // ---------------------------------------
        /// <summary>
        /// Tritt auf, wenn ein Menüpunkt ausgewählt wird.
        /// </summary>
        public event EventHandler<TypedEventArgs<string>> ItemClicked;

        /// <summary>
        /// Gets or sets the menu strip.
        /// </summary>
        /// <value>
        /// The menu strip.
        /// </value>
        public MenuStrip MenuStrip { get; set; }

        // ---------------------------------------
        // -------- Hilfs-Methoden
        // ---------------------------------------
#pragma warning disable 1591
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
#pragma warning restore 1591

        // ---------------------------------------
        // -------- Methoden
        // ---------------------------------------
        /// <summary>
        /// Fügt einen Menüpunkt ein.
        /// </summary>
        /// <param name="path">Pfad des Menüpunktes.</param>
        /// <param name="caption">Bezeichnung.</param>
        /// <param name="description">Beschreibung des Menüpunktes.</param>
        /// <param name="image">Icon.</param>
        /// <param name="shortcutKeys">Shortcut.</param>
        /// <exception cref="ArgumentException">Wird geworfen, falls ein Menüpunkt
        /// mit dem angegebenen Pfad schon vorhanden ist oder für den angegebenen
        /// Pfad kein Eltern-Pfad vorhanden ist.</exception>
        public void AddMenuItem(string path, string caption, string description,
            Image image, Keys shortcutKeys) {
            // Order matters: CheckPath throws InvalidOperationException with no MenuStrip set,
            // rejects a duplicate path, then rejects a malformed path, all before any item is
            // created.
            CheckPath(path, false);

            // Throws ArgumentException when the parent path is unknown, so parents must be added
            // before their children.
            var dropDownItems = GetTargetDropDownItems(path);

            // The item is registered in the path map before insertion so GetInsertIndex counts it
            // among the builder's own items; the insert index is still computed from the other
            // items.
            var item = new ToolStripMenuItem {
                Text = caption,
                ToolTipText = description,
                Image = image,
                ShortcutKeys = shortcutKeys
            };
            item.Click += Item_Click;
            m_menuItems.Add(path, item);

            var index = GetInsertIndex(dropDownItems);
            dropDownItems.Insert(index, item);
        }

        /// <summary>
        /// Prüft, ob ein Menüpunkt mit dem angegebenen Pfad vorhanden ist.
        /// </summary>
        /// <param name="path">Pfad.</param>
        /// <exception cref="ArgumentNullException">Wird geworfen, falls
        /// path null ist.</exception>
        public bool Contains(string path) {
            if (path == null) {
                throw new ArgumentNullException(nameof(path));
            }

            // The empty path stands for the MenuStrip root, so it always counts as present even
            // though it is never stored in the map.
            return (path == string.Empty || m_menuItems.ContainsKey(path));
        }

        /// <summary>
        /// Gibt den ToolStripMenuItem mit dem angegebenen Pfad zurück.
        /// </summary>
        /// <param name="path">Pfad des Menüpunktes.</param>
        /// <exception cref="ArgumentException">Wird geworfen, falls kein
        /// Menüpunkt mit dem angegebenen Pfad vorhanden ist.</exception>
        public ToolStripMenuItem GetMenuItem(string path) {
            // Unlike SetEnabled, this check does not require a MenuStrip to be set.
            Condition.ArgumentIs(path, p => m_menuItems.ContainsKey(path),
                nameof(path), "Ein Menüpunkt dieses Namens ist nicht vorhanden.");
            return m_menuItems[path];
        }

        /// <summary>
        /// Setzt den angegebenen Wert in der Eigenschaft
        /// <see cref="ToolStripMenuItem.Enabled" /> des Menüpunktes mit dem
        /// angegebenen Pfad.
        /// </summary>
        /// <param name="path">Pfad des Menüpunktes.</param>
        /// <param name="enabled">Ob der angegebene Menüpunkt erlaubt ist.</param>
        /// <exception cref="ArgumentException">Wird geworfen, falls kein
        /// Menüpunkt mit dem angegebenen Pfad vorhanden ist.</exception>
        public void SetEnabled(string path, bool enabled) {
            CheckPath(path, true);

            m_menuItems[path].Enabled = enabled;
        }

        // ---------------------------------------
        // -------- Hilfs-Methoden
        // ---------------------------------------
        private void CheckPath(string path, bool contain) {
            if (MenuStrip == null) {
                throw new InvalidOperationException("Es ist noch kein MenuStrip gesetzt.");
            }

            if (contain && !Contains(path)) {
                var message = "Ein Menüpunkt mit dem Pfad " + path + " ist nicht vorhanden.";
                throw new ArgumentException(message, nameof(path));

            }
            if (!contain && Contains(path)) {
                var message = "Ein Menüpunkt mit dem Pfad " + path + " ist bereits vorhanden.";
                throw new ArgumentException(message, nameof(path));
            }

            if (!PathNode.IsValidPath(path)) {
                throw new ArgumentException("Ungültiger Pfad: " + path, nameof(path));
            }
        }

        /// <summary>
        /// Returns the position just after the leading run of items this builder created, so
        /// builder items keep their adding order ahead of items placed by other code. Example: with
        /// two builder items followed by a separator, the result is 2.
        /// </summary>
        private int GetInsertIndex(ToolStripItemCollection collection) {
            var index = 0;
            foreach (var item in collection) {
                var menuItem = item as ToolStripMenuItem;
                // A non-menu item such as a separator, or a menu item not created here, ends the
                // leading run.
                if ((menuItem == null) || (!m_menuItems.ContainsValue(menuItem))) {
                    return index;
                }
                
                index++;
            }
            
            return index;
        }

        private ToolStripItemCollection GetTargetDropDownItems(string path) {
            var parentPath = PathNode.GetParentPath(path);

            if (!Contains(parentPath)) {
                var message = "Für den Menüpunkt mit Pfad " + path
                    + " ist kein Elternmenüpunkt (Pfad " + (parentPath ?? string.Empty)
                    + ") vorhanden.";
                throw new ArgumentException(message, nameof(path));
            }

            // A parent path equal to the empty string means a top-level item, which goes into
            // MenuStrip.Items instead of a submenu.
            return string.Empty.Equals(parentPath)
                ? MenuStrip.Items
                : m_menuItems[parentPath].DropDownItems;
        }


        private void OnItemClicked(ToolStripMenuItem item) {
            if (ItemClicked != null) {
                // The map is looked up by value here to turn the clicked item back into its path.
                var e = new TypedEventArgs<string>(m_menuItems[item]);
                ItemClicked(this, e);
            }
        }

        private void Item_Click(object sender, System.EventArgs e) {
            var item = (ToolStripMenuItem)sender;
            OnItemClicked(item);
        }
        private IContainer components;

        /// <summary>
        /// Holds path to item in both directions; each path and each item appears at most once.
        /// </summary>
        private readonly Map<string /*Path*/, ToolStripMenuItem> m_menuItems
            = new Map<string, ToolStripMenuItem>();

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
        }
    }
}
