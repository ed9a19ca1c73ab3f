/*
 * Shows arbitrary objects as list-view rows, with one column per IColumnDefinition stored in each
 * header's Tag. Show copies the query result into _objects once. Fill then rebuilds all rows from
 * that list, sorted by the clicked column if there is one, and runs again whenever the column
 * manager reports changed hidden columns. Selection changes are passed on through SetContext, and
 * Search and Selected move the selection by object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Tabelle beliebiger Objekte mit Spalten aus <see cref="IColumnDefinition"/>. Spalten lassen
    /// sich über das Kontextmenü aus- und einblenden und per Klick auf den Kopf sortieren.
    /// </summary>
    public class ControlListViewTable : ControlStandard, ISimpleSearch
    {
        /// <summary>
        /// MultiSelect is off, so at most one item is selected and Selected reads index 0.
        /// </summary>
        private readonly ListView _listView = new ListView
        {
            Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false, AllowColumnReorder = true
        };
        private readonly ToolStripMenuItem _menuItemColumns = new ToolStripMenuItem("Spalten");
        private readonly ComponentListViewColumnVisibilityMenuManager _columnManager = new ComponentListViewColumnVisibilityMenuManager();
        private readonly List<object> _objects = new List<object>();
        /// <summary>
        /// Null until a header is clicked; Clear resets it so a new column set starts unsorted.
        /// </summary>
        private IColumnDefinition _sortColumn;
        private bool _sortDescending;

        public ControlListViewTable()
        {
            Controls.Add(_listView);
            _columnManager.ListView = _listView;
            _columnManager.ToolStripMenuItem = _menuItemColumns;
            _columnManager.RaiseEvents = true;
            _columnManager.HiddenColumnsChanged += (sender, e) => Fill();
            _listView.ColumnClick += ListView_ColumnClick;
            _listView.SelectedIndexChanged += (sender, e) => SetContext(Selected);
        }

        /// <summary>
        /// Ordered by DisplayIndex because AllowColumnReorder lets the user drag headers into an
        /// order different from the one they were added in.
        /// </summary>
        public IEnumerable<IColumnDefinition> ColumnsOrdered =>
            _listView.Columns.Cast<ColumnHeader>().OrderBy(h => h.DisplayIndex).Select(h => (IColumnDefinition)h.Tag);

        public IEnumerable<IColumnDefinition> HiddenColumns => _columnManager.HiddenColumns.Select(h => (IColumnDefinition)h.Tag);

        public override ContextMenuStrip ContextMenuStrip
        {
            get => base.ContextMenuStrip;
            set
            {
                base.ContextMenuStrip = value;
                value?.Items.Add(_menuItemColumns);
            }
        }

        public object Selected
        {
            get => _listView.SelectedItems.Count > 0 ? _listView.SelectedItems[0].Tag : null;
            set
            {
                foreach (ListViewItem item in _listView.Items)
                {
                    // Matches by reference through object ==, so the exact instance from Show must
                    // be passed; every other item is deselected.
                    item.Selected = item.Tag == value;
                    if (item.Selected)
                    {
                        item.EnsureVisible();
                    }
                }
            }
        }

        public void Add(IColumnDefinition[] columns)
        {
            foreach (var column in columns)
            {
                _columnManager.AddColumn(column.ColumnCaption, 100, column.ColumnAlignment, true).Tag = column;
            }
        }

        /// <summary> Entfernt Spalten und Zeilen. </summary>
        public void Clear()
        {
            ClearRows();
            _columnManager.Clear();
            _sortColumn = null;
        }

        public void ClearRows()
        {
            _objects.Clear();
            _listView.Items.Clear();
        }

        public bool Search(string text)
        {
            // Starts after the selected row, so repeated calls step to the next hit. There is no
            // wrap-around: with no further hit it returns false and the selection stays.
            var start = _listView.SelectedIndices.Count > 0 ? _listView.SelectedIndices[0] + 1 : 0;
            var found = _listView.Items.Cast<ListViewItem>().Skip(start)
                                 .FirstOrDefault(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(s => s.Text.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0));
            if (found != null)
            {
                Selected = found.Tag;
            }
            return found != null;
        }

        public void Show(IQueryable result)
        {
            _objects.Clear();
            // The query is enumerated once here; later re-sorting and refilling work on this copy
            // without running the query again.
            _objects.AddRange(result.Cast<object>());
            Fill();
        }

        private void Fill()
        {
            var headers = _listView.Columns.Cast<ColumnHeader>().ToList();
            IEnumerable<object> objects = _objects;
            if (_sortColumn != null)
            {
                var comparison = _sortColumn.Comparison ?? ((x, y) => Comparer<object>.Default.Compare(x, y));
                // A sorted copy keeps _objects in source order; List.Sort is not stable, so rows
                // with equal values may change order.
                var sorted = _objects.ToList();
                sorted.Sort((a, b) => comparison(_sortColumn.GetValue(a), _sortColumn.GetValue(b)) * (_sortDescending ? -1 : 1));
                objects = sorted;
            }

            _listView.BeginUpdate();
            _listView.Items.Clear();
            foreach (var obj in objects)
            {
                var texts = headers.Select(h => Convert.ToString(((IColumnDefinition)h.Tag).GetValue(obj)) ?? string.Empty).ToArray();
                // With no columns, each object still gets a row with one empty text.
                _listView.Items.Add(new ListViewItem(texts.Length > 0 ? texts : new[] { string.Empty }) { Tag = obj });
            }
            _listView.EndUpdate();
        }

        private void ListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            var column = (IColumnDefinition)_listView.Columns[e.Column].Tag;
            // Clicking the sorted column again toggles the direction, and another column starts
            // ascending. For column A: the first click sorts ascending, the second descending, the
            // third ascending.
            _sortDescending = column == _sortColumn && !_sortDescending;
            _sortColumn = column;
            Fill();
        }
    }
}
