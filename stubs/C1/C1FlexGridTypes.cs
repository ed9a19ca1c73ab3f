// Stand-in for ComponentOne's C1FlexGrid (not served): rows, columns, styles, tree nodes, event
// arguments, enums and the embedded-editor interface of the working replacement grid, with only
// the members this program calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid.Util.BaseControls
{
    public enum BorderStyleEnum { None, FixedSingle, Fixed3D, XpThemes }
}

namespace C1.Win.C1FlexGrid
{
    /// <summary>
    /// This stub declares only four modes; C1FlexGrid's SelectionModeEnum also has modes such as
    /// CellRange, Column, ListBox and MultiRange.
    /// </summary>
    public enum SelectionModeEnum { Default, Cell, Row, RowRange }

    public enum HighLightEnum { Never, Always, WithFocus }

    public enum KeyActionEnum { None, MoveDown, MoveAcross, MoveAcrossOut }

    /// <summary>
    /// This stub has only four alignments; C1FlexGrid's TextAlignEnum has top, center and bottom
    /// variants for each of left, center, right and general.
    /// </summary>
    public enum TextAlignEnum { GeneralCenter, LeftCenter, CenterCenter, RightCenter }

    /// <summary>
    /// This stub declares only five styles, while C1FlexGrid's CellStyleEnum has many more, such as
    /// Alternate, Focus, Editor, GrandTotal and further subtotal levels, so these members' numeric
    /// values need not match the library's.
    /// </summary>
    public enum CellStyleEnum { Normal, Fixed, Highlight, Subtotal0, Subtotal1 }

    [Flags]
    public enum FileFlags { None = 0, IncludeFixedCells = 1, VisibleOnly = 2, IncludeMergedRanges = 4 }

    [Flags]
    public enum PrintGridFlags { None = 0, FitToPageWidth = 1, ShowPrintDialog = 2, ShowPreviewDialog = 4 }

    /// <summary>A control that the grid can host as a cell editor (set as <see cref="Column.Editor"/>).</summary>
    public interface IC1EmbeddedEditor
    {
        string C1EditorFormat(object value, string mask);
        UITypeEditorEditStyle C1EditorGetStyle();
        object C1EditorGetValue();
        void C1EditorInitialize(object value, IDictionary editorAttributes);
        bool C1EditorKeyDownFinishEdit(KeyEventArgs e);
        void C1EditorUpdateBounds(Rectangle rc);
        bool C1EditorValueIsValid();
    }

    public delegate void RowColEventHandler(object sender, RowColEventArgs e);

    public class RowColEventArgs : EventArgs
    {
        public RowColEventArgs(int row, int col) { Row = row; Col = col; }
        public int Row { get; }
        public int Col { get; }
        public bool Cancel { get; set; }
    }

    public delegate void ValidateEditEventHandler(object sender, ValidateEditEventArgs e);

    public class ValidateEditEventArgs : EventArgs
    {
        public ValidateEditEventArgs(int row, int col) { Row = row; Col = col; }
        public int Row { get; }
        public int Col { get; }
        public bool Cancel { get; set; }
    }

    /// <summary>A block of cells; r1/c1 is the top left and r2/c2 the bottom right corner.</summary>
    public partial struct CellRange
    {
        public int r1, c1, r2, c2;

        /// <summary>
        /// This stub sorts the corners, so r1 &lt;= r2 and c1 &lt;= c2 always hold after
        /// construction; a C1FlexGrid range keeps the corners as given until Normalize is called.
        /// </summary>
        public CellRange(int row1, int col1, int row2, int col2)
        {
            r1 = Math.Min(row1, row2); r2 = Math.Max(row1, row2);
            c1 = Math.Min(col1, col2); c2 = Math.Max(col1, col2);
        }

        internal bool Contains(int row, int col) { return row >= r1 && row <= r2 && col >= c1 && col <= c2; }
    }

    public partial class CellStyle
    {
        private readonly C1FlexGrid _grid;
        private Color _backColor, _foreColor;

        internal CellStyle(C1FlexGrid grid, string name, Color backColor, Color foreColor)
        {
            _grid = grid; Name = name; _backColor = backColor; _foreColor = foreColor;
        }

        public string Name { get; }
        public Color BackColor { get { return _backColor; } set { _backColor = value; _grid.Invalidate(); } }
        public Color ForeColor { get { return _foreColor; } set { _foreColor = value; _grid.Invalidate(); } }
    }

    /// <summary>Named cell styles; an unknown name gives null.</summary>
    public partial class CellStyleCollection
    {
        private readonly Dictionary<string, CellStyle> _styles = new Dictionary<string, CellStyle>(StringComparer.OrdinalIgnoreCase);
        private readonly C1FlexGrid _grid;

        internal CellStyleCollection(C1FlexGrid grid)
        {
            _grid = grid;
            // This stub creates only these five built-in styles; C1FlexGrid's collection also
            // starts with built-in styles such as Alternate, Focus, Editor and GrandTotal, and
            // here those names give null until they are added.
            Add("Normal", SystemColors.Window, SystemColors.WindowText);
            Add("Fixed", SystemColors.Control, SystemColors.ControlText);
            Add("Highlight", SystemColors.Highlight, SystemColors.HighlightText);
            Add("Subtotal0", Color.FromArgb(255, 214, 214), SystemColors.WindowText);
            Add("Subtotal1", Color.FromArgb(255, 250, 190), SystemColors.WindowText);
        }

        public CellStyle this[string name]
        {
            get { CellStyle style; return name != null && _styles.TryGetValue(name, out style) ? style : null; }
        }

        public CellStyle this[CellStyleEnum style] { get { return this[style.ToString()]; } }

        public CellStyle Normal { get { return this["Normal"]; } }

        internal CellStyle Add(string name, Color backColor, Color foreColor)
        {
            var style = new CellStyle(_grid, name, backColor, foreColor);
            _styles[name] = style;
            return style;
        }
    }

    /// <summary>A grid row; its data is kept per column, so moving columns keeps the values.</summary>
    public partial class Row
    {
        internal readonly C1FlexGrid Grid;
        internal readonly Dictionary<Column, object> Data = new Dictionary<Column, object>();
        internal int index;
        internal bool isNode, selected, collapsed;
        internal int level;
        private bool _visible = true;
        private CellStyle _style;
        private Node _node;

        internal Row(C1FlexGrid grid) { Grid = grid; }

        public int Index { get { return index; } }
        public object UserData { get; set; }
        public bool AllowMerging { get; set; }
        public bool IsNode { get { return isNode; } set { isNode = value; } }
        public Node Node { get { return isNode ? (_node ?? (_node = new Node(this))) : null; } }

        public bool Visible
        {
            get { return _visible; }
            set { if (_visible != value) { _visible = value; Grid.InvalidateLayout(); } }
        }

        public CellStyle Style
        {
            get { return _style; }
            set { _style = value; Grid.Invalidate(); }
        }

        /// <summary>True when the row is marked as selected or lies inside the grid's selection.</summary>
        public bool Selected
        {
            get { return selected || Grid.IsInSelection(index); }
            set { if (selected != value) { selected = value; Grid.Invalidate(); } }
        }

        public object this[int col]
        {
            get { return Grid.GetData(index, col); }
            set { Grid.SetData(index, col, value); }
        }

        public object this[string colName]
        {
            get { return Grid.GetData(index, Grid.Cols.IndexOfName(colName)); }
            set { Grid.SetData(index, Grid.Cols.IndexOfName(colName), value); }
        }
    }

    public partial class Column
    {
        internal readonly C1FlexGrid Grid;
        internal int index;
        private string _caption;
        private bool _visible = true;
        private int _width = -1;

        internal Column(C1FlexGrid grid)
        {
            Grid = grid;
            AllowEditing = true;
            AllowDragging = true;
        }

        public string Name { get; set; }
        public int Index { get { return index; } }
        public Type DataType { get; set; }
        public bool AllowEditing { get; set; }
        public bool AllowDragging { get; set; }

        /// <summary>A control (normally implementing <see cref="IC1EmbeddedEditor"/>) used to edit the cells of this column.</summary>
        public Control Editor { get; set; }

        public TextAlignEnum TextAlign { get; set; }
        public TextAlignEnum TextAlignFixed { get; set; }

        /// <summary>The caption is also shown in the first fixed row.</summary>
        public string Caption
        {
            get { return _caption ?? (Grid.Rows.Fixed > 0 ? Grid.GetData(0, index) as string : null); }
            set
            {
                _caption = value;
                if (Grid.Rows.Fixed > 0)
                {
                    Grid.SetData(0, index, value);
                }
            }
        }

        public bool Visible
        {
            get { return _visible; }
            set { if (_visible != value) { _visible = value; Grid.InvalidateLayout(); } }
        }

        /// <summary>The set width, or -1 for the default size of the columns.</summary>
        public int Width
        {
            get { return _width; }
            set { if (_width != value) { _width = value; Grid.InvalidateLayout(); } }
        }

        /// <summary>The width in pixels, resolving -1 to <see cref="ColumnCollection.DefaultSize"/>.</summary>
        public int WidthDisplay
        {
            get { return _width < 0 ? Grid.Cols.DefaultSize : _width; }
            set { Width = value; }
        }

        public object this[int row]
        {
            get { return Grid.GetData(row, index); }
            set { Grid.SetData(row, index, value); }
        }

        public void Move(int newIndex)
        {
            Grid.Cols.MoveColumn(this, newIndex);
        }
    }

    public partial class RowCollection : IEnumerable
    {
        private readonly C1FlexGrid _grid;
        private readonly List<Row> _rows = new List<Row>();
        private int _fixed = 1;
        private int _defaultSize = 17;

        internal RowCollection(C1FlexGrid grid)
        {
            _grid = grid;
            _rows.Add(new Row(grid));
        }

        public Row this[int index] { get { return _rows[index]; } }

        /// <summary>Setting a smaller count drops rows from the end; Count = Fixed clears the data rows.</summary>
        public int Count
        {
            get { return _rows.Count; }
            set
            {
                if (value < 0) throw new ArgumentOutOfRangeException("value");
                if (value < _rows.Count)
                {
                    _grid.BeforeRowsRemoved(value);
                    _rows.RemoveRange(value, _rows.Count - value);
                }
                while (_rows.Count < value)
                {
                    _rows.Add(new Row(_grid) { index = _rows.Count });
                }
                _grid.AfterStructureChanged();
            }
        }

        /// <summary>Number of fixed (header) rows at the top; they count in every row index.</summary>
        public int Fixed
        {
            get { return _fixed; }
            set
            {
                if (value < 0) throw new ArgumentOutOfRangeException("value");
                _fixed = value;
                if (Count < value) Count = value;
                _grid.AfterStructureChanged();
            }
        }

        public int DefaultSize
        {
            get { return _defaultSize; }
            set { _defaultSize = Math.Max(1, value); _grid.InvalidateLayout(); }
        }

        public Row Add()
        {
            var row = new Row(_grid) { index = _rows.Count };
            _rows.Add(row);
            _grid.AfterRowAdded(row);
            return row;
        }

        public void Remove(int index)
        {
            if (index < 0 || index >= _rows.Count) throw new ArgumentOutOfRangeException("index");
            _grid.BeforeRowRemoved(index);
            _rows.RemoveAt(index);
            for (var i = index; i < _rows.Count; i++) _rows[i].index = i;
            _grid.AfterRowRemoved(index);
        }

        public void Remove(Row row)
        {
            if (row != null && row.index < _rows.Count && _rows[row.index] == row)
            {
                Remove(row.index);
            }
        }

        public IEnumerator GetEnumerator() { return _rows.ToList().GetEnumerator(); }
    }

    public class ColumnCollection : IEnumerable
    {
        private readonly C1FlexGrid _grid;
        private readonly List<Column> _cols = new List<Column>();
        private int _fixed;
        private int _defaultSize = 75;

        internal ColumnCollection(C1FlexGrid grid) { _grid = grid; }

        public Column this[int index] { get { return _cols[index]; } }

        /// <summary>The column with that name, or null.</summary>
        public Column this[string name]
        {
            get { var i = IndexOfName(name); return i >= 0 ? _cols[i] : null; }
        }

        public int Count { get { return _cols.Count; } }

        public int Fixed
        {
            get { return _fixed; }
            set
            {
                if (value < 0) throw new ArgumentOutOfRangeException("value");
                _fixed = value;
                while (_cols.Count < value) Add();
                _grid.AfterStructureChanged();
            }
        }

        public int DefaultSize
        {
            get { return _defaultSize; }
            set { _defaultSize = Math.Max(0, value); _grid.InvalidateLayout(); }
        }

        public Column Add()
        {
            return Insert(_cols.Count);
        }

        public Column Insert(int index)
        {
            if (index < 0 || index > _cols.Count) throw new ArgumentOutOfRangeException("index");
            var column = new Column(_grid);
            _cols.Insert(index, column);
            Renumber();
            _grid.AfterColumnInserted(index);
            return column;
        }

        public bool Contains(string name) { return IndexOfName(name) >= 0; }

        public void RemoveRange(int index, int count)
        {
            if (index < 0 || count < 0 || index + count > _cols.Count) throw new ArgumentOutOfRangeException("index");
            _grid.BeforeColumnsRemoved(index, count);
            var removed = _cols.GetRange(index, count);
            _cols.RemoveRange(index, count);
            Renumber();
            foreach (Row row in _grid.Rows)
            {
                foreach (var column in removed) row.Data.Remove(column);
            }
            _grid.AfterStructureChanged();
        }

        public IEnumerator GetEnumerator() { return _cols.ToList().GetEnumerator(); }

        internal int IndexOfName(string name)
        {
            return _cols.FindIndex(c => string.Equals(c.Name, name, StringComparison.Ordinal));
        }

        internal void SetCount(int count)
        {
            if (count < _cols.Count) RemoveRange(count, _cols.Count - count);
            while (_cols.Count < count) Add();
        }

        internal void MoveColumn(Column column, int newIndex)
        {
            newIndex = Math.Max(0, Math.Min(newIndex, _cols.Count - 1));
            if (column.index == newIndex) return;
            _grid.FinishEditing(false);
            _cols.RemoveAt(column.index);
            _cols.Insert(newIndex, column);
            Renumber();
            _grid.AfterStructureChanged();
        }

        private void Renumber()
        {
            for (var i = 0; i < _cols.Count; i++) _cols[i].index = i;
        }
    }

    /// <summary>An outline node: a row marked as node, whose children are the rows below it with a deeper level.</summary>
    public partial class Node
    {
        private readonly Row _row;

        internal Node(Row row) { _row = row; }

        /// <summary>A collapsed node hides the rows of its subtree, also rows added since it was set; the grid then raises AfterCollapse.</summary>
        public bool Collapsed
        {
            get { return _row.collapsed; }
            set
            {
                _row.collapsed = value;
                _row.Grid.BeginUpdate();
                ShowSubtree(!value);
                _row.Grid.EndUpdate();
                _row.Grid.OnAfterCollapse(_row.index);
            }
        }

        public Node Parent
        {
            get
            {
                var rows = _row.Grid.Rows;
                for (var i = _row.index - 1; i >= rows.Fixed; i--)
                {
                    if (rows[i].isNode && rows[i].level < _row.level) return rows[i].Node;
                }
                return null;
            }
        }

        /// <summary>The direct child nodes.</summary>
        public Node[] Nodes
        {
            get
            {
                var result = new List<Node>();
                var rows = _row.Grid.Rows;
                var childLevel = int.MaxValue;
                for (var i = _row.index + 1; i < rows.Count && !(rows[i].isNode && rows[i].level <= _row.level); i++)
                {
                    if (rows[i].isNode && rows[i].level <= childLevel)
                    {
                        childLevel = rows[i].level;
                        result.Add(rows[i].Node);
                    }
                }
                return result.ToArray();
            }
        }

        private void ShowSubtree(bool show)
        {
            // Rows under a collapsed descendant stay hidden when the subtree is shown again.
            var rows = _row.Grid.Rows;
            var hiddenLevel = int.MaxValue;
            for (var i = _row.index + 1; i < rows.Count; i++)
            {
                var row = rows[i];
                if (row.isNode && row.level <= _row.level) break;
                if (row.isNode && row.level <= hiddenLevel) hiddenLevel = int.MaxValue;
                row.Visible = show && hiddenLevel == int.MaxValue;
                if (row.isNode && row.collapsed && hiddenLevel == int.MaxValue) hiddenLevel = row.level;
            }
        }
    }
}
