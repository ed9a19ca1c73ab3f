// Stand-in for ComponentOne's C1FlexGrid (not served): the grid members that the allocation grid of
// part 006 (ControlBankMovementAllocations) calls, written from its callers: cells by row and column
// name, the key event of the cell editor, a row's own editing permission, the columns' editors hidden
// until they edit, and Boolean cells shown as check boxes that a click, the space bar or Return toggles
// (an edit with BeforeEdit, ValidateEdit and AfterEdit) instead of opening an editor; the other settings
// are kept, not acted on.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    public partial class C1FlexGrid
    {
        private KeyEditEventHandler _keyUpEdit;
        private Control _keyUpEditor;
        private bool _rowEditing;

        /// <summary>Raised when a key is released in the cell editor.</summary>
        public event KeyEditEventHandler KeyUpEdit
        {
            add { EnsureRowEditing(); _keyUpEdit += value; }
            remove { _keyUpEdit -= value; }
        }

        public bool AllowAddNew { get; set; }

        public bool AllowDelete { get; set; }

        public bool AllowFiltering { get; set; }

        public AllowResizingEnum AllowResizing { get; set; }

        public bool AutoResize { get; set; }

        public DrawModeEnum DrawMode { get; set; }

        public bool ShowCursor { get; set; }

        public object this[int row, string colName]
        {
            get { return GetData(row, Cols.IndexOfName(colName)); }
            set { SetData(row, Cols.IndexOfName(colName), value); }
        }

        /// <summary>Rows all have the default height here; the layout is only renewed.</summary>
        public void AutoSizeRow(int row)
        {
            InvalidateLayout();
        }

        /// <summary>
        /// From the first use of the editor's key event or of a row's editing permission on, the grid honours the
        /// row's permission, keeps the columns' editors hidden until they edit and edits Boolean cells as check boxes.
        /// </summary>
        internal void EnsureRowEditing()
        {
            if (_rowEditing) return;
            _rowEditing = true;
            HandleCreated += (sender, e) => Cols.Cast<Column>().Where(c => c.Editor != null && c.Editor != _editor).ToList().ForEach(c => c.Editor.Visible = false);
            BeforeEdit += Grid_BeforeEditRow;
            StartEdit += Grid_StartEditKeyUp;
            LeaveEdit += Grid_LeaveEditKeyUp;
            KeyDown += Grid_KeyDownCheckBox;
            MouseDown += Grid_MouseDownCheckBox;
            Paint += Grid_PaintCheckBoxes;
        }

        private bool IsCheckBox(int row, int col)
        {
            return row >= Rows.Fixed && row < Rows.Count && col >= Cols.Fixed && col < Cols.Count && GetData(row, col) is bool;
        }

        /// <summary>A row without permission is not edited; a check box is toggled here instead of being edited.</summary>
        private void Grid_BeforeEditRow(object sender, RowColEventArgs e)
        {
            if (e.Cancel) return;
            e.Cancel = !Rows[e.Row].AllowEditing || IsCheckBox(e.Row, e.Col);
            if (!Rows[e.Row].AllowEditing || !IsCheckBox(e.Row, e.Col)) return;
            var validate = new ValidateEditEventArgs(e.Row, e.Col);
            ValidateEdit?.Invoke(this, validate);
            if (validate.Cancel) return;
            SetData(e.Row, e.Col, !(bool)GetData(e.Row, e.Col));
            AfterEdit?.Invoke(this, new RowColEventArgs(e.Row, e.Col));
        }

        /// <summary>Return on a check box starts its edit (which the caller may cancel) rather than moving on.</summary>
        private void Grid_KeyDownCheckBox(object sender, KeyEventArgs e)
        {
            if (e.Handled || e.KeyCode != Keys.Return || _editor != null || !IsCheckBox(_row, _col)) return;
            e.Handled = true;
            StartEditing(_row, _col, null);
        }

        /// <summary>One click toggles a check box; on the current cell the grid's own click does it.</summary>
        private void Grid_MouseDownCheckBox(object sender, MouseEventArgs e)
        {
            int row, col;
            if (e.Button == MouseButtons.Left && _editor == null && CellAt(e.Location, out row, out col) && IsCheckBox(row, col)
                && !(row == _row && col == _col && Focused))
            {
                StartEditing(row, col, null);
            }
        }

        private void Grid_StartEditKeyUp(object sender, RowColEventArgs e)
        {
            _keyUpEditor = FindTextInput(_editor) ?? _editor;
            _keyUpEditor.KeyUp += Editor_KeyUp;
        }

        private void Grid_LeaveEditKeyUp(object sender, RowColEventArgs e)
        {
            if (_keyUpEditor != null) _keyUpEditor.KeyUp -= Editor_KeyUp;
            _keyUpEditor = null;
        }

        private void Editor_KeyUp(object sender, KeyEventArgs e)
        {
            _keyUpEdit?.Invoke(this, new KeyEditEventArgs(_editRow, _editCol, e.KeyData));
        }

        private void Grid_PaintCheckBoxes(object sender, PaintEventArgs e)
        {
            EnsureLayout();
            var clip = Rectangle.FromLTRB(_view.X + _fixedW, _view.Y + _fixedH, _view.Right, _view.Bottom);
            if (clip.Width <= 0 || clip.Height <= 0) return;
            e.Graphics.SetClip(clip);
            for (var r = Rows.Fixed; r < Rows.Count; r++)
            {
                for (var c = Cols.Fixed; c < Cols.Count; c++)
                {
                    if (_colPos[c + 1] == _colPos[c] || _rowPos[r + 1] == _rowPos[r] || !IsCheckBox(r, c)) continue;
                    var rect = CellRect(r, c);
                    if (!rect.IntersectsWith(clip)) continue;
                    var style = Rows[r].Style ?? Styles.Normal;
                    using (var brush = new SolidBrush(style.BackColor.IsEmpty ? Styles.Normal.BackColor : style.BackColor))
                    {
                        e.Graphics.FillRectangle(brush, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
                    }
                    var size = Math.Min(13, rect.Height - 3);
                    ControlPaint.DrawCheckBox(e.Graphics, rect.X + (rect.Width - size) / 2, rect.Y + (rect.Height - size) / 2, size, size,
                        (bool)GetData(r, c) ? ButtonState.Checked | ButtonState.Flat : ButtonState.Flat);
                }
            }
            e.Graphics.ResetClip();
        }
    }
}
