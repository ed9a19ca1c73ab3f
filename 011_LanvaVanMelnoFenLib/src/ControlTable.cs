/*
 * Shows a set of objects as rows of a grid, one column per named property, and tracks how the user
 * changes them. Each row added through AddRow is stored in _rows under its original object, while
 * Row.UserData holds the row's current object; rows made through the context menu have no entry in
 * _rows and count as new. During editing, the cells of a row are copied into a name-to-value
 * dictionary, which Translate turns back into an object and GetValue turns into cell values again.
 * GetNew and GetReplaced report the results. Column widths are stored through SettingsNamedColumns
 * once the handle exists.
 */
using C1.Win.C1FlexGrid;
using C1.Win.C1FlexGrid.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    public partial class ControlTable : ControlStandard, ISimpleSearch
    {
        #region Fields
        /// <summary>
        /// SetDataType accepts only these two types; any other type argument fails the argument
        /// check.
        /// </summary>
        public static readonly Type[] SupportedTypes = { typeof(string), typeof(object) };

        /// <summary>
        /// Maps each original object passed to AddRow to its row. The key stays the original object
        /// even after an edit replaces the row's UserData, which is how GetInitial, GetReplaced and
        /// ResetRow recover it.
        /// </summary>
        private readonly Dictionary<object, C1.Win.C1FlexGrid.Row> _rows = new Dictionary<object, Row>();

        /// <summary>
        /// Read by UpdateContextMenu to enable the "Neu" menu item.
        /// </summary>
        private bool _allowNew = true;
        /// <summary>
        /// Stays null until the handle is created outside design mode, so LoadColumnSettings and
        /// SaveColumnSettings do nothing before then.
        /// </summary>
        private SettingsNamedColumns _columnSettings;
        private ContextMenuStrip _contextMenu;
        private C1FlexGrid _grid;

        private ToolStripMenuItem _toolStripMenuItemDelete;
        private ToolStripMenuItem _toolStripMenuItemNew;
        private ToolStripMenuItem _toolStripMenuItemResetRow;
        #endregion Fields

        #region Constructors
        public ControlTable()
        {
            InitializeComponent();

            // Lets the search component call Search on this control.
            _componentSearch.SimpleSearch = this;
        }
        #endregion Constructors

        #region Events
        public event EventHandler ColumnWidthChanged;
        #endregion Events

        #region Properties
        [DefaultValue(true)]
        [Category("Behavior")]
        public bool AllowEdit
        {
            get { return _grid.AllowEditing; }
            set { _grid.AllowEditing = value; }
        }

        [DefaultValue(true)]
        [Category("Behavior")]
        public bool AllowNew
        {
            get { return _allowNew; }

            set
            {
                if (value != _allowNew)
                {
                    _allowNew = value;
                    // Refreshes the menu only on a real change, because the "Neu" item's Enabled
                    // state comes from this flag.
                    UpdateContextMenu();
                }
            }
        }

        [DefaultValue(null)]
        [Category("Appearance")]
        public string[] ColumnCaptions
        {
            get { return _grid.Cols.Cast<C1.Win.C1FlexGrid.Column>().Select(column => column.Caption).ToArray(); }

            set
            {
                // SetColumns first trims or extends the grid to value.Length columns, so col.Index
                // is a valid index into value for every returned column.
                SetColumns(value.Length).ForEach(col => col.Caption = value[col.Index]);
            }
        }

        [DefaultValue(null)]
        [Category("Appearance")]
        public string[] ColumnNames
        {
            get { return _grid.Cols.Cast<C1.Win.C1FlexGrid.Column>().Select(column => column.Name).ToArray(); }

            set
            {
                SetColumns(value.Length).ForEach(col => col.Name = value[col.Index]);
                // Widths are stored by column name, so they are applied again once the names are
                // known.
                LoadColumnSettings();
            }
        }

        [DefaultValue(null)]
        [Category("Appearance")]
        public bool[] ColumnVisibility
        {
            get { return _grid.Cols.Cast<C1.Win.C1FlexGrid.Column>().Select(column => column.Visible).ToArray(); }

            set
            {
                SetColumns(value.Length).ForEach(col => col.Visible = value[col.Index]);
            }
        }

        [DefaultValue(false)]
        [Category("Behavior")]
        public bool MultiSelect
        {
            get { return _grid.SelectionMode == SelectionModeEnum.RowRange; }
            set { _grid.SelectionMode = value ? SelectionModeEnum.RowRange : SelectionModeEnum.Row; }
        }

        public Row SelectedRow
        {
            // Null when the cursor is on a fixed header row or no row is current.
            get { return _grid.Row >= _grid.Rows.Fixed ? _grid.Rows[_grid.Row] : null; }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Decides whether a row still holds its original object; it drives the row style,
        /// GetReplaced and whether SaveToGrid keeps the original instance.
        /// </summary>
        protected virtual bool AreEqual(object a, object b)
        {
            return object.Equals(a, b);
        }

        /// <summary>
        /// Turns a row's cell values into an object; columnName is the edited column, or null when
        /// a new row is created. The base returns null, which the edit handlers treat as "no valid
        /// object".
        /// </summary>
        protected virtual object Translate(Dictionary<string, object> dictionary, string columnName)
        {
            return null;
        }

        /// <summary>
        /// Supplies the cell value of one column for an object; AddRow, UpdateRow and SaveToGrid
        /// fill cells with it. The base returns null for every column.
        /// </summary>
        protected virtual object GetValue(object obj, string columnName)
        {
            return null;
        }

        /// <summary>
        /// Default values for a row created by the "Neu" item: one null entry per column name.
        /// </summary>
        protected virtual Dictionary<string, object> New()
        {
            var dictionary = new Dictionary<string, object>();
            foreach (Column column in _grid.Cols)
            {
                dictionary[column.Name] = null;
            }
            return dictionary;
        }

        protected virtual void OnBeforeEdit(Dictionary<string, object> dictionary)
        {
        }

        protected virtual void OnAfterEdit(Dictionary<string, object> dictionary, string columnName)
        {
        }

        public override void BeginUpdate()
        {
            base.BeginUpdate();
            _grid.BeginUpdate();
        }

        public override void EndUpdate()
        {
            _grid.EndUpdate();
            base.EndUpdate();
            // Row/column changes are ignored while updating, so selection-dependent state is
            // refreshed once here after the batch ends.
            AfterSelectedChanged();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (!DesignMode)
            {
                _columnSettings = new SettingsNamedColumns(this);
                LoadColumnSettings();
            }
        }

        private void OnColumnWidthChanged()
        {
            ColumnWidthChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs after the cell holds the committed value. If Translate yields nothing but the row
        /// has an original object, the original is written back over all columns; if both are null
        /// (an untranslatable new row), no cells are rewritten.
        /// </summary>
        private void _grid_AfterEdit(object sender, RowColEventArgs e)
        {
            Row row = _grid.Rows[e.Row];
            var dictionary = CreateDictionary(row);
            OnAfterEdit(dictionary, _grid.Cols[e.Col].Name);
            object value = Translate(dictionary, _grid.Cols[e.Col].Name);
            if (value != null || GetInitial(row) != null)
            {
                SaveToGrid(row, value ?? GetInitial(row), ColumnNames);
            }
            OnChanged();
        }

        private void _grid_AfterResizeColumn(object sender, RowColEventArgs e)
        {
            // Stores every column's width as soon as one is resized, then notifies listeners.
            SaveColumnSettings();
            OnColumnWidthChanged();
        }

        private void _grid_BeforeEdit(object sender, RowColEventArgs e)
        {
            Row row = _grid.Rows[e.Row];
            OnBeforeEdit(CreateDictionary(row));
        }

        private void _grid_LeaveEdit(object sender, RowColEventArgs e)
        {
            // Leaving the editor can happen while the control is being torn down; touching the
            // menu or grid then would act on disposed objects.
            if (Disposing || IsDisposed)
            {
                return;
            }
            // Undoes the disabling done in _grid_StartEdit.
            ContextMenuStrip.Enabled = true;
            Row row = _grid.Rows[e.Row];
            // A failed translation in _grid_ValidateEdit leaves UserData null; for a row with an
            // original object, the original is restored here so the row is not left without an
            // object.
            if (row.UserData == null && GetInitial(row) != null)
            {
                SaveToGrid(row, GetInitial(row), ColumnNames);
            }
            
            UpdateContext();
            OnChanged();
        }

        private void _grid_RowColChange(object sender, EventArgs e)
        {
            // Suppressed during BeginUpdate/EndUpdate; EndUpdate performs the refresh once.
            if (Updating)
            {
                return;
            }

            AfterSelectedChanged();
        }

        private void _grid_StartEdit(object sender, RowColEventArgs e)
        {
            // Keeps context menu shortcuts such as Delete from acting on rows while a cell is
            // being edited.
            ContextMenuStrip.Enabled = false;
        }

        /// <summary>
        /// Builds the row's dictionary with the editor's pending value in place of the cell value,
        /// since the cell is not yet updated here. Only the edited column is rewritten. The edit is
        /// cancelled when no object results for a row that has an original object.
        /// </summary>
        private void _grid_ValidateEdit(object sender, ValidateEditEventArgs e)
        {
            Row row = _grid.Rows[e.Row];
            var columnName = _grid.Cols[e.Col].Name;
            var dictionary = CreateDictionary(row);
            dictionary[columnName] = GetEditorValue();

            OnAfterEdit(dictionary, _grid.Cols[e.Col].Name);

            object value = Translate(dictionary, columnName);
            SaveToGrid(row, value, columnName);

            e.Cancel = value == null && GetInitial(row) != null;
        }

        private void _toolStripMenuItemDelete_Click(object sender, EventArgs e)
        {
            // Only enabled for new rows (see UpdateContextMenu), so _rows needs no update.
            _grid.Rows.Remove(_grid.Row);
            AfterSelectedChanged();
        }

        private void _toolStripMenuItemNew_Click(object sender, EventArgs e)
        {
            Row row = _grid.Rows.Add();
            Dictionary<string, object> dictionary = New();
            foreach (KeyValuePair<string, object> pair in dictionary)
            {
                row[pair.Key] = pair.Value;
            }
            // Translate gets a null column name here, because the row is built from defaults
            // rather than from an edit.
            row.UserData = Translate(dictionary, null);
            UpdateStyle(row);
            // Puts the cursor on the new row at the first visible column, or column -1 if every
            // column is hidden.
            _grid.Select(row.Index, GetFirstVisibleColumn());
            OnChanged();
        }

        private void _toolStripMenuItemResetRow_Click(object sender, EventArgs e)
        {
            var row = SelectedRow;
            object initial = GetInitial(row);
            // Rewrites every column from the original object; SaveToGrid then sets UserData back
            // to the original and restores the normal style.
            SaveToGrid(row, initial, ColumnNames);
            OnChanged();
        }

        public void AddRow(object obj)
        {
            // Calls from another thread are marshalled to the UI thread and block until the row is
            // added.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => AddRow(obj)));
            }
            else
            {
                Condition.ArgumentIsNotNull(obj, "obj");
                Condition.ArgumentIs(obj, o => !_rows.ContainsKey(o), "obj", "Es wurde bereits eine Zeile zu diesem Objekt hinzugefügt.");

                // One value per grid column in column order, including any fixed columns, as
                // AddItem expects.
                var records = new System.Collections.ArrayList();
                for (int i = 0; i < _grid.Cols.Count; i++)
                {
                    var columnName = _grid.Cols[i].Name;
                    records.Add(GetValue(obj, columnName));
                }

                try
                {
                    var row = _grid.AddItem(records.ToArray());
                    row.UserData = obj;
                    _rows.Add(obj, row);

                    // Adding the row under the cursor changes what the context and menu should
                    // show.
                    if (row.Index == _grid.Row)
                    {
                        UpdateContext();
                        UpdateContextMenu();
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    // Dieser Fall darf nicht vorkommen.
                }
            }
        }

        public void ClearRows()
        {
            // Ends any open editor first, so no edit event refers to a row removed below.
            _grid.FinishEditing(true);
            // Keeps only the fixed header rows; new rows are removed as well.
            _grid.Rows.Count = _grid.Rows.Fixed;
            _rows.Clear();
        }

        public List<object> GetNew()
        {
            List<object> list = new List<object>();
            // New rows whose Translate gave no object are skipped.
            foreach (Row row in GetNewRows().Where(r => r.UserData != null))
            {
                list.Add(row.UserData);
            }
            return list;
        }

        /// <summary>
        /// Returns original object to current object for each registered row that now holds a
        /// different, non-null object by AreEqual. Rows whose UserData is null are left out.
        /// </summary>
        public Dictionary<object, object> GetReplaced()
        {
            Dictionary<object, object> dictionary = new Dictionary<object, object>();
            foreach (KeyValuePair<object, Row> pair in _rows)
            {
                object initial = pair.Key;
                object v = pair.Value.UserData;
                if (v != null && !AreEqual(initial, v))
                {
                    dictionary.Add(initial, v);
                }
            }
            return dictionary;
        }

        public List<T> GetSelected<T>()
        {
            var result = new List<T>();
            CellRange selection = _grid.Selection;
            // A selection starting on a header row returns an empty list.
            if (selection.r1 >= _grid.Rows.Fixed)
            {
                for (int i = selection.r1; i <= selection.r2; i++)
                {
                    Row row = _grid.Rows[i];
                    if (row.UserData is T)
                    {
                        result.Add((T)row.UserData);
                    }
                }
            }
            // Distinct removes repeats when several selected rows hold the same object.
            return result.Distinct().ToList();
        }

        public bool IsVisible(string columnName)
        {
            ValidateParam(columnName);
            return _grid.Cols[columnName].Visible;
        }

        public void RemoveNew()
        {
            // Removes every row not registered through AddRow; registered rows and _rows stay
            // untouched.
            GetNewRows().ForEach(row => _grid.Rows.Remove(row));
        }

        public void RemoveRow(object obj)
        {
            ValidateParam(obj);
            _grid.Rows.Remove(_rows[obj]);
            _rows.Remove(obj);
            AfterSelectedChanged();
        }

        /// <summary>
        /// Walks the cells in row-major order, starting after the current cell and wrapping around,
        /// until a visible cell's text contains text (case-sensitive) or the walk is back at the
        /// current cell, which is checked last. On a match the cell becomes current.
        /// </summary>
        public bool Search(string text)
        {
            if (_grid.Rows.Count == _grid.Rows.Fixed)
            {
                return false;
            }
            int row = _grid.Row, col = _grid.Col;
            bool found = false;
            do
            {
                GetNext(row, col, out row, out col);
                if (_grid.Cols[col].Visible && _grid.Rows[row].Visible)
                {
                    // A null cell is searched as an empty string.
                    string s = (_grid.GetData(row, col) ?? "").ToString() ?? "";
                    found = s.Contains(text);
                }
            } while (!found && (row != _grid.Row || col != _grid.Col));
            if (found)
            {
                _grid.Select(row, col);
            }
            return found;
        }

        /// <summary>
        /// Matches against the original objects in _rows, so new rows are never selected, and every
        /// other row is deselected.
        /// </summary>
        public void Select<T>(params T[] selected)
        {
            // Keys of another type than T are skipped instead of failing the cast.
            var toSelect = _rows
                .Where(pair => pair.Key is T && selected.Contains((T)pair.Key))
                .Select(pair => pair.Value).ToList();
            _grid.Rows.Cast<Row>().ToList().ForEach(row => row.Selected = toSelect.Contains(row));
        }

        public void SetCaption(string columnName, string caption)
        {
            ValidateParam(columnName);
            _grid.Cols[columnName].Caption = caption;
        }

        public void SetDataType<T, TC>(string columnName, TC editor)
            where TC : Control, IEditor
        {
            // Resets the column to the type first, which clears any editor, then sets the given
            // one.
            SetDataType<T>(columnName);
            var column = GetColumns(columnName).Single();
            column.Editor = editor;
        }
        
        public void SetDataType<T>(string columnName)
        {
            Type type = typeof(T);
            // Throws unless T is one of SupportedTypes.
            Condition.ArgumentIs(type, t => SupportedTypes.Contains(t), "type", string.Format("Der Typ {0} wird nicht unterstützt.", type));
            var column = GetColumns(columnName).Single();
            column.DataType = type;
            // Removes any custom editor set earlier.
            column.Editor = null;
        }

        /// <summary>
        /// Sets the value of the active combo box editor; o must be null or one of its items.
        /// </summary>
        public void SetEditorSelection(object o)
        {
            if (_grid.Editor == null)
            {
                throw new InvalidOperationException("Kein Editor aktiv");
            }
            if (!(_grid.Editor is ComboBoxMelnoFen))
            {
                throw new InvalidOperationException("Nur für Objektlisten zulässig");
            }
            ComboBoxMelnoFen combobox = (ComboBoxMelnoFen)_grid.Editor;
            if (o != null && !combobox.Contains(o))
            {
                throw new ArgumentException("! Editor.Contains(o)");
            }
            combobox.Selected = o;
        }

        public void SetVisible(string columnName, bool visible)
        {
            ValidateParam(columnName);
            _grid.Cols[columnName].Visible = visible;
        }

        /// <summary>
        /// Throws when the name is null or no column has that name.
        /// </summary>
        private void ValidateParam(string columnName)
        {
            Condition.ArgumentIsNotNull(columnName, "columnName");
            Condition.ArgumentIs(columnName, cn => _grid.Cols.Contains(cn), "columnName", "Die angeforderte Spalte " + columnName + " existiert nicht.");
        }

        /// <summary>
        /// Throws when obj is null or was never added with AddRow.
        /// </summary>
        private void ValidateParam(object obj)
        {
            Condition.ArgumentIsNotNull(obj, "obj");
            Condition.ArgumentIs(obj, o => _rows.ContainsKey(o), "obj", "Es existiert keine Zeile für das angeforderte Objekt <<" + obj + ">>  hinzugefügt.");
        }

        /// <summary>
        /// Rewrites all cells of a registered row from obj, leaving UserData as it is.
        /// </summary>
        public void UpdateRow(object obj)
        {
            ValidateParam(obj);

            Row row = _rows[obj];
            foreach (string name in ColumnNames)
            {
                row[name] = GetValue(obj, name);
            }
            UpdateStyle(row);
            if (row.Index == _grid.Row)
            {
                UpdateContext();
                UpdateContextMenu();
            }
        }

        protected int GetColumnWidth(string name)
        {
            return _grid.Cols[name].Width;
        }

        protected void SetColumnWidth(string name, int width)
        {
            _grid.Cols[name].Width = width;
        }

        /// <summary>
        /// Refreshes everything that depends on the current row and then raises OnChanged.
        /// </summary>
        private void AfterSelectedChanged()
        {
            UpdateContext();
            UpdateContextMenu();
            OnChanged();
        }

        /// <summary>
        /// Reads the cells of a row by column name; this is the input to OnBeforeEdit, OnAfterEdit
        /// and Translate.
        /// </summary>
        private Dictionary<string, object> CreateDictionary(Row row)
        {
            var result = new Dictionary<string, object>();
            foreach (var name in ColumnNames)
            {
                result[name] = row[name];
            }
            return result;
        }
        
        /// <summary>
        /// Validates every requested name, then returns the columns in request order with
        /// columnName first.
        /// </summary>
        private List<Column> GetColumns(string columnName, params string[] additionalColumnNames)
        {
            ValidateParam(columnName);
            if (additionalColumnNames != null)
            {
                Condition.ArgumentIs(additionalColumnNames, acn => acn.All(cn => _grid.Cols.Contains(cn)), "additionalColumnNames", "Nicht existierende Spaltennamen angefordert.");
            }

            var result = new List<Column> { _grid.Cols[columnName] };

            if (additionalColumnNames != null)
            {
                foreach (var acn in additionalColumnNames)
                {
                    result.Add(_grid.Cols[acn]);
                }
            }

            return result;
        }

        private Dictionary<string, int> GetColumnWidths()
        {
            Dictionary<string, int> dictionary = new Dictionary<string, int>();
            foreach (Column column in _grid.Cols)
            {
                // Columns without a name are stored under the empty string; when names repeat, the
                // last column's width wins.
                dictionary[column.Name ?? string.Empty] = column.Width;
            }
            return dictionary;
        }

        /// <summary>
        /// Custom editors report their value through IEditor; any other editor yields its text.
        /// Returns null when no editor is open.
        /// </summary>
        private object GetEditorValue()
        {
            object value = null;
            if (_grid.Editor != null)
            {
                if (_grid.Editor is IEditor)
                {
                    value = ((IEditor)_grid.Editor).GetValue();
                }
                else
                {
                    value = _grid.Editor.Text;
                }
            }
            return value;
        }

        private int GetFirstVisibleColumn()
        {
            for (var i = 0; i < _grid.Cols.Count; i++)
            {
                if (_grid.Cols[i].Visible)
                {
                    return i;
                }
            }
            // -1 when every column is hidden.
            return -1;
        }

        /// <summary>
        /// Reverse lookup through _rows: linear in the number of registered rows, null for new
        /// rows.
        /// </summary>
        private object GetInitial(Row row)
        {
            if (_rows.ContainsValue(row))
            {
                return _rows.First(pair => pair.Value == row).Key;
            }
            return null;
        }

        private List<Row> GetNewRows()
        {
            // New rows are the non-fixed rows that are not values in _rows.
            return _grid.Rows.OfType<Row>().Where(row => row.Index >= _grid.Rows.Fixed).Except(_rows.Values).ToList();
        }

        /// <summary>
        /// Moves one cell to the right, wrapping to column 0 of the next row and from the last row
        /// to row 0. An out-of-range row starts at 0 and an out-of-range column at -1, so the first
        /// cell reached is column 0. Example with 3 columns and 4 rows: (2,1) gives (2,2); (2,2)
        /// gives (3,0); (3,2) gives (0,0).
        /// </summary>
        private void GetNext(int row, int col, out int nextRow, out int nextCol)
        {
            nextRow = row >= 0 && row < _grid.Rows.Count ? row : 0;
            nextCol = col >= 0 && col < _grid.Cols.Count ? col : -1;
            nextCol++;
            if (nextCol == _grid.Cols.Count)
            {
                nextCol = 0;
                nextRow++;
                if (nextRow == _grid.Rows.Count)
                {
                    nextRow = 0;
                }
            }
        }

        private void LoadColumnSettings()
        {
            if (_columnSettings != null)
            {
                foreach (var pair in _columnSettings.ColumnWidths)
                {
                    var name = pair.Key;
                    // Stored widths for columns that no longer exist are ignored.
                    if (_grid.Cols.Contains(name))
                    {
                        var width = pair.Value;
                        SetWidth(name, width);
                    }
                }
            }
        }

        private void SaveColumnSettings()
        {
            if (_columnSettings != null)
            {
                // Replaces all stored widths with the current ones and saves at once.
                _columnSettings.ColumnWidths = GetColumnWidths();
                _columnSettings.Save();
            }
        }

        /// <summary>
        /// Writes only the named columns from obj. UserData becomes the original object when
        /// AreEqual matches it, so an edit that returns to the original keeps the original instance
        /// and GetReplaced does not list it.
        /// </summary>
        private void SaveToGrid(Row row, object obj, params string[] columns)
        {
            foreach (var name in columns)
            {
                row[name] = GetValue(obj, name);
            }
            object initial = GetInitial(row);
            row.UserData = AreEqual(initial, obj) ? initial : obj;
            UpdateStyle(row);
        }
        /// <summary>
        /// Removes columns from index count on, or appends string-typed columns until count is
        /// reached; existing columns below count keep their settings. Returns every column in index
        /// order.
        /// </summary>
        private List<Column> SetColumns(int count)
        {
            while (_grid.Cols.Count > count)
            {
                _grid.Cols.RemoveRange(count, _grid.Cols.Count - count);
            }
            while (_grid.Cols.Count < count)
            {
                Column column = _grid.Cols.Add();
                column.DataType = typeof(string);
            }
            return _grid.Cols.Cast<Column>().ToList();
        }

        private void SetWidth(string columnName, int width)
        {
            Column column = _grid.Cols[columnName];
            if (column.Width != width)
            {
                column.Width = width;
            }
        }

        private void UpdateContext()
        {
            // The value from BeginUpdate goes back to EndUpdate, so the context is cleared and
            // refilled as one change.
            bool updating = Context.BeginUpdate();
            Context.Clear();
            if (_grid.Row >= _grid.Rows.Fixed)
            {
                var row = _grid.Rows[_grid.Row];
                var initial = GetInitial(row);
                if (initial != null)
                {
                    // The original object of the row is set first; the current cell's value, if
                    // any, is added after it.
                    Context.Set(initial);
                }
                if (_grid.Col >= _grid.Cols.Fixed && row[_grid.Col] != null)
                {
                    Context.Add(row[_grid.Col]);
                }
            }
            Context.EndUpdate(updating);
        }

        private void UpdateContextMenu()
        {
            _toolStripMenuItemNew.Enabled = _allowNew;
            var row = SelectedRow;
            var initial = row != null ? GetInitial(row) : null;
            var userData = row != null ? row.UserData : null;
            // Only new rows can be deleted; rows with an original object can only be reset.
            _toolStripMenuItemDelete.Enabled = row != null && initial == null;
            // Uses object.Equals instead of AreEqual, so an override of AreEqual does not change
            // when Reset is offered.
            _toolStripMenuItemResetRow.Enabled = row != null && initial != null && !object.Equals(initial, userData);
        }

        private void UpdateStyle(Row row)
        {
            var initial = GetInitial(row);
            var userData = row.UserData;
            // Three styles: Subtotal0 for a row without an object, Normal when it holds its
            // original object, and Subtotal1 when it differs; a new row with an object differs
            // from its null original.
            if (userData == null)
            {
                row.Style = _grid.Styles[CellStyleEnum.Subtotal0];
            }
            else
            {
                row.Style = AreEqual(initial, userData) ? _grid.Styles.Normal : _grid.Styles[CellStyleEnum.Subtotal1];
            }
            // The open editor sits over the current row, so it takes the row's new back color.
            if (_grid.Editor != null && row.Index == _grid.Row)
            {
                _grid.Editor.BackColor = row.Style.BackColor;
            }
        }
        #endregion Methods
    }
}
