using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Diese Komponente verwaltet die Spalten eines Listviews im Zusammenspiel mit einem
    /// Menüeintrag. Automatisch werden Menüeinträge für die Spalten des Listviews erstellt,
    /// mit denen der Benutzer die Spalten ein-/ausblenden kann.
    /// </summary>
    public class ComponentListViewColumnVisibilityMenuManager : Component
    {
        /// <summary>
        /// Bildet Header eines ListViews auf die automatisch erstellten Menüeinträge ab.
        /// </summary>
        private readonly Map<ColumnHeader, ToolStripMenuItem> _headerMap = new Map<ColumnHeader, ToolStripMenuItem>();

        /// <summary>
        /// Verwaltet Spalten, die nicht angezeigt werden, aber weiterhin verwaltet werden sollen.
        /// </summary>
        private readonly List<ColumnHeader> _hiddenColumnHeaders = new List<ColumnHeader>();

        /// <summary>
        /// Referenz auf den verwalteten ListView.
        /// </summary>
        private ListView _listView;

        /// <summary>
        /// Bei jedem Neuordnen einer Spalte wird ausgelöst.
        /// </summary>
        public event EventHandler ColumnReordered;

        /// <summary>
        /// Bei jeder Änderung der verwalteten, nicht angezeigten Spalten wird ausgelöst.
        /// </summary>
        public event EventHandler HiddenColumnsChanged;

        /// <summary>
        /// Eine Sammlung der nicht angezeigten Spalten des verwalteten ListViews.
        /// </summary>
        public IEnumerable<ColumnHeader> HiddenColumns => _hiddenColumnHeaders.AsEnumerable();

        /// <summary>
        /// Gibt an, ob die Komponente einsatzbereit ist. Das ist der Fall, wenn ListView und ToolStripMenuItem
        /// gesetzt sind.
        /// </summary>
        public bool IsReady => ListView != null && ToolStripMenuItem != null;

        /// <summary>
        /// Der ListView, dessen Spalten verwaltet werden.
        /// </summary>
        [DefaultValue(null), Category("Data"), Description("Der ListView, dessen Spalten verwaltet werden")]
        public ListView ListView
        {
            get { return _listView; }
            set
            {
                // Assigning the same list view again skips deregistration, so the handler is never
                // attached twice.
                if (value != _listView)
                {
                    if (_listView != null)
                    {
                        // Detach from the old list view before replacing it; otherwise it would
                        // keep moving menu items of this manager on reorder.
                        DeregisterEvents();
                    }

                    _listView = value;

                    if (_listView != null)
                    {
                        RegisterEvents();
                    }
                }
            }
        }

        /// <summary>
        /// Gibt an, ob Ereignisse geworfen werden.
        /// </summary>
        [Category("Behavior"), Description("Gibt an, ob Ereignisse geworfen werden."), DefaultValue(true)]
        public bool RaiseEvents { get; set; }

        /// <summary>
        /// Der Menüeintrag, in dessen Untermenü die automatisch erzeugten Menüeintrage zum
        /// Ein-/Ausblenden der Spalten angezeigt werden.
        /// </summary>
        [DefaultValue(null), Category("Data"),
         Description("Der Menüeintrag, in dessen Untermenü die automatisch erzeugten Menüeintrage zum Ein-/Ausblenden der Spalten angezeigt werden")]
        public ToolStripMenuItem ToolStripMenuItem { get; set; }

        /// <summary>
        /// Behält die Referenz auf das <see cref="System.ComponentModel.IContainer"/>.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Erzeugt eine neue Komponente.
        /// </summary>
        public ComponentListViewColumnVisibilityMenuManager(System.ComponentModel.IContainer container)
        {
            // Haupt-Container aufsetzen
            container.Add(this);

            // Both constructors must set RaiseEvents to true here, because the DefaultValue
            // attribute only informs the designer and does not initialise the property.
            InitializeComponent();
            SetDefaultValues();
        }

        /// <summary>
        /// Erzeugt eine neue Komponente.
        /// </summary>
        public ComponentListViewColumnVisibilityMenuManager()
        {
            InitializeComponent();
            SetDefaultValues();
        }

        /// <summary>
        /// Wirft ein Ereignis, das ein neu geordnete Spalte signalisiert.
        /// </summary>
        private void OnColumnReordered()
        {
            // With RaiseEvents false, subscribers are silenced, but the menu item has still been
            // moved.
            if (RaiseEvents && ColumnReordered != null)
            {
                ColumnReordered(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Wirft ein Ereignis, wenn Spalten nicht angezeigt werden sollen oder angezeigt werden sollen.
        /// </summary>
        private void OnHiddenColumnsChanged()
        {
            if (RaiseEvents && HiddenColumnsChanged != null)
            {
                HiddenColumnsChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Löst aus, wenn eine Spalte verschoben wurde.
        /// </summary>
        private void ListView_ColumnReordered(object sender, ColumnReorderedEventArgs e)
        {
            // The menu item is moved first so that handlers of ColumnReordered already see the
            // menu order matching the new display order.
            MoveMenuItemForColumn(e.Header, e.OldDisplayIndex, e.NewDisplayIndex);
            OnColumnReordered();
        }

        /// <summary>
        /// Wird ausgelöst, wenn ein Menüeintrag (für das Ein-/Ausblenden einer Spalte) geklickt wird.
        /// </summary>
        private void MenuItem_CheckedChanged(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem) sender;
            // The map is looked up by the menu item, so it must resolve in both directions between
            // header and item.
            ColumnHeader header = _headerMap[item];

            // CheckOnClick has already toggled Checked, so the new state decides: unchecked hides
            // the column, checked shows it again.
            if (!item.Checked)
            {
                HideColumn(header);
            }
            else
            {
                ShowAgainColumn(header);
            }
        }

        /// <summary>
        /// Fügt dem verwalteten ListView eine neue Spalte hinzu. Wird auch ein Menüeintrag erzeugt.
        /// </summary>
        public ColumnHeader AddColumn(string text, int width, HorizontalAlignment textAlign, bool visible)
        {
            CheckReady();

            ColumnHeader header = new ColumnHeader {Text = text, Width = width, TextAlign = textAlign};

            // A hidden column is never added to the list view; it lives only in the hidden list
            // until its menu item is checked.
            if (visible)
            {
                ListView.Columns.Add(header);
            }
            else
            {
                _hiddenColumnHeaders.Add(header);
                OnHiddenColumnsChanged();
            }

            // The menu item is created after the column is placed, so its check state matches
            // where the header now lives.
            CreateMenuItem(header, visible);
            return header;
        }

        /// <summary>
        /// Entfernt die verwalteten Spalten des ListViews und entfernt alle Menüeinträge.
        /// </summary>
        public void Clear()
        {
            CheckReady();

            foreach (KeyValuePair<ColumnHeader, ToolStripMenuItem> pair in _headerMap)
            {
                ColumnHeader header = pair.Key;
                ToolStripMenuItem item = pair.Value;

                // This removes a Click handler, while CreateMenuItem attaches
                // MenuItem_CheckedChanged to CheckedChanged.
                item.Click -= MenuItem_CheckedChanged;
                ToolStripMenuItem.DropDownItems.Remove(item);

                // Hidden headers are not in the list view's column collection, so only visible
                // ones are removed from it.
                if (!IsHidden(header))
                {
                    ListView.Columns.Remove(header);
                }
            }

            // Both collections are emptied after the loop because the map must not change while it
            // is being enumerated.
            _headerMap.Clear();
            _hiddenColumnHeaders.Clear();
        }

        /// <summary>
        /// Wahr, wenn <paramref name="columnHeader"/> verwaltet wird.
        /// </summary>
        public bool Contains(ColumnHeader columnHeader)
        {
            Condition.ArgumentIsNotNull(columnHeader, "columnHeader");

            return _headerMap.ContainsKey(columnHeader);
        }

        /// <summary>
        /// Liefert den Indes des Menüeintrags der gegebenen Überschrift.
        /// </summary>
        public int GetManagedIndex(ColumnHeader columnHeader)
        {
            // Throws for a header this manager does not know, including headers already passed to
            // Remove.
            Condition.ArgumentIs(columnHeader, Contains, "columnHeader");

            ToolStripMenuItem item = _headerMap[columnHeader];
            // The result is the position in the dropdown, which can differ from the column's
            // DisplayIndex when other items share the submenu.
            return ToolStripMenuItem.DropDownItems.IndexOf(item);
        }

        /// <summary>
        /// Gibt an, ob eine Überschrift sichtbar ist.
        /// Wenn die Überschrift nicht sichtbar im verwalteten ListView angezeigt wird, ist die Spalte ausgeblendet.
        /// </summary>
        public bool IsVisible(ColumnHeader header)
        {
            Condition.ArgumentIs(header, Contains, "header");

            return ! IsHidden(header);
        }

        /// <summary>
        /// Entfernt die verwaltete Spalte aus dem verwalteten ListViews.
        /// </summary>
        public void Remove(ColumnHeader columnHeader)
        {
            CheckReady();
            Condition.ArgumentIs(columnHeader, Contains, "columnHeader");

            // A header lives either in the list view or in the hidden list, never both, so exactly
            // one of the two is removed.
            if (IsHidden(columnHeader))
            {
                _hiddenColumnHeaders.Remove(columnHeader);
            }
            else
            {
                ListView.Columns.Remove(columnHeader);
            }

            // Only the map entry is dropped here; the header's menu item stays in the dropdown and
            // keeps its handler.
            _headerMap.Remove(columnHeader);
        }

        /// <summary>
        /// Legt fest, ob eine Referenz sichtbar ist oder ausgeblendet ist.
        /// </summary>
        public void SetVisible(ColumnHeader header, bool visible)
        {
            CheckReady();
            Condition.ArgumentIs(header, Contains, "header");

            if ((visible) && (IsHidden(header)))
            {
                // Setting Checked raises CheckedChanged, which performs the actual show;
                // visibility is changed only through the menu item.
                _headerMap[header].Checked = true;
                return;
            }

            // Requests that match the current state change nothing and raise no event.
            if ((!visible) && (!IsHidden(header)))
            {
                _headerMap[header].Checked = false;
            }
        }

        /// <summary>
        /// Wirft, wenn nicht IsReady wahr ist.
        /// </summary>
        private void CheckReady()
        {
            if (!IsReady)
            {
                throw new InvalidOperationException("! IsReady - der ListView und der Menüeintrag müssen festgelegt sein.");
            }
        }

        /// <summary>
        /// Erstellt einen Menüeintrag für eine Spalte.
        /// </summary>
        private void CreateMenuItem(ColumnHeader columnHeader, bool @checked)
        {
            ToolStripMenuItem item = new ToolStripMenuItem
            {
                Text = columnHeader.Text,
                Checked = @checked,
                CheckOnClick = true
            };
            // Added to the map before the handler is attached, so the handler can always resolve
            // the item.
            _headerMap.Add(columnHeader, item);

            ToolStripMenuItem.DropDownItems.Add(item);

            item.CheckedChanged += MenuItem_CheckedChanged;
        }

        /// <summary>
        /// Holt die Spalte, die die gegebene Anzeigeposition hat.
        /// </summary>
        private ColumnHeader GetDisplayedColumn(int displayIndex)
        {
            foreach (ColumnHeader header in _listView.Columns)
            {
                if (header.DisplayIndex == displayIndex)
                {
                    return header;
                }
            }

            // Thrown when no visible column has this display position.
            throw new ArgumentOutOfRangeException("displayIndex");
        }

        /// <summary>
        /// Blendet die Referenz und nimmt sie in die versteckten Spalten auf.
        /// </summary>
        private void HideColumn(ColumnHeader header)
        {
            // Uses the header's own ListView, so it relies on the header still being attached to a
            // list view when it is hidden.
            header.ListView.Columns.Remove(header);
            _hiddenColumnHeaders.Add(header);
            OnHiddenColumnsChanged();
        }

        /// <summary>
        /// Gibt an, ob eine Überschrift nicht sichtbar ist. Das ist der Fall, wenn die Spalte nicht im verwalteten
        /// ListView angezeigt wird.
        /// </summary>
        private bool IsHidden(ColumnHeader header)
        {
            return _hiddenColumnHeaders.Contains(header);
        }

        /// <summary>
        /// Verschiebt den Menüeintrag einer Referenz gemäß der geänderten Anzeigeposition.
        /// </summary>
        private void MoveMenuItemForColumn(ColumnHeader header, int oldDisplayIndex, int newDisplayIndex)
        {
            // With a single column, or no real move, the menu order is already right.
            if ((_listView.Columns.Count == 1) || (oldDisplayIndex == newDisplayIndex))
            {
                return;
            }

            ToolStripItemCollection items = ToolStripMenuItem.DropDownItems;
            ToolStripMenuItem item = _headerMap[header];

            // The item is taken out before locating the neighbour, so the insert index below is
            // computed on the shortened collection.
            items.Remove(item);

            ColumnHeader displayedColumn = GetDisplayedColumn(newDisplayIndex);
            ToolStripMenuItem displayedItem = _headerMap[displayedColumn];

            // Moving right places the item after the column now at the target position; moving
            // left places it before that column. Example: a move from position 0 to 2 puts it
            // directly after the item of the column now at 2.
            if (oldDisplayIndex < newDisplayIndex)
            {
                items.Insert(items.IndexOf(displayedItem) + 1, item);
            }
            else
            {
                items.Insert(items.IndexOf(displayedItem), item);
            }
        }

        /// <summary>
        /// Registriert die Ereignisse für den verwalteten ListView.
        /// </summary>
        private void RegisterEvents()
        {
            _listView.ColumnReordered += ListView_ColumnReordered;
        }

        /// <summary>
        /// Setzt die Standardwerte der der Komponente.
        /// </summary>
        private void SetDefaultValues()
        {
            RaiseEvents = true;
        }
        
        /// <summary>
        /// Zeigt eine Spalte wieder an. Sie wird soweit wie möglich versucht, rechts der Spalte/den Spalten angezeigt,
        /// die nicht ausgeblendet sind. Weiter rechts hin zum positionsmäßig letzten sichtbaren Spalte. Danach wird sie
        /// als letzte Spalte angezeigt.
        /// 
        /// Die Anzeigeposition wird durch <paramref name="header"/> spezifiziert.
        /// </summary>
        private void ShowAgainColumn(ColumnHeader header)
        {
            int index = GetManagedIndex(header);
            // Removed from the hidden list before searching, so IsHidden already reports the
            // column as visible during the search.
            _hiddenColumnHeaders.Remove(header);

            // Suche nicht ausgebelendete Spalte links von dieser Spalte
            for (int i = index - 1; i >= 0; i--)
            {
                ToolStripMenuItem item = ToolStripMenuItem.DropDownItems[i] as ToolStripMenuItem;
                // Only checked items of managed columns count as visible neighbours; separators or
                // foreign items are skipped.
                if ((item != null) && (_headerMap.ContainsValue(item)) && (item.Checked))
                {
                    ColumnHeader next = _headerMap[item];
                    // Inserted right after the nearest visible column to its left in menu order,
                    // so the menu order is kept in the list view.
                    ListView.Columns.Insert(next.DisplayIndex + 1, header);

                    OnHiddenColumnsChanged();

                    return;
                }
            }

            // Suche nicht ausgebelendete Spalte rechts von dieser Spalte
            for (int i = index + 1; i < _listView.Columns.Count; i++)
            {
                // This loop is bounded by the column count of the list view while it indexes the
                // dropdown items.
                ToolStripMenuItem item = ToolStripMenuItem.DropDownItems[i] as ToolStripMenuItem;
                if ((item != null) && (_headerMap.ContainsValue(item)) && (item.Checked))
                {
                    ColumnHeader next = _headerMap[item];
                    // Placed before the nearest visible column to its right.
                    ListView.Columns.Insert(next.DisplayIndex, header);

                    OnHiddenColumnsChanged();

                    return;
                }
            }

            // Als letzte Spalte an hinzufügen
            ListView.Columns.Add(header);
            // Reached when no visible neighbour exists on either side, so the column is appended
            // at the end.
            OnHiddenColumnsChanged();
        }

        /// <summary>
        /// Meldet die Ereignisse des verwalteten ListViews ab.
        /// </summary>
        private void DeregisterEvents()
        {
            _listView.ColumnReordered -= ListView_ColumnReordered;
        }

        /// <summary>
        /// Entsorgt interne Ressourcen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed resources are released, and only when disposing explicitly.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierten Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung. Der Inhalt der Methode wird vom Komponenten-Designer generiert. 
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
