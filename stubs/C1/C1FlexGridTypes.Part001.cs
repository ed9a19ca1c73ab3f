// Stand-in for ComponentOne's C1FlexGrid (not served): the types and members of rows, columns,
// styles, cell ranges and tree nodes that the expenditure report (part 001) calls, written from
// its callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;

namespace C1.Win.C1FlexGrid
{
    public enum AllowMergingEnum { None, Spill }

    public enum AllowSortingEnum { None }

    public enum TreeStyleFlags { CompleteLeaf }

    public enum NodeTypeEnum { LastChild }

    public delegate void GridErrorEventHandler(object sender, GridErrorEventArgs e);

    public class GridErrorEventArgs : EventArgs
    {
    }

    /// <summary>The outline tree: the column that shows the node glyphs and indents.</summary>
    public partial class GridTree
    {
        private readonly C1FlexGrid _grid;
        private int _column = -1;

        internal GridTree(C1FlexGrid grid) { _grid = grid; }

        public int Column
        {
            get { return _column; }
            set { _column = value; _grid.EnsureOwnPainting(); }
        }

        public TreeStyleFlags Style { get; set; }
    }

    /// <summary>Ranges shown as one cell with the text of their first cell; they stay with their rows.</summary>
    public class CellRangeCollection
    {
        private readonly C1FlexGrid _grid;
        internal readonly List<Tuple<Row, Row, int, int>> Ranges = new List<Tuple<Row, Row, int, int>>();

        internal CellRangeCollection(C1FlexGrid grid) { _grid = grid; }

        public void Add(CellRange range)
        {
            Ranges.Add(Tuple.Create(_grid.Rows[range.r1], _grid.Rows[range.r2], range.c1, range.c2));
            _grid.EnsureOwnPainting();
        }
    }

    public partial struct CellRange
    {
        internal C1FlexGrid grid;

        /// <summary>The own style of the cells in the range (set on every cell; read from the first).</summary>
        public CellStyle Style
        {
            get
            {
                CellStyle style;
                return grid != null && grid.Rows[r1].cellStyles.TryGetValue(grid.Cols[c1], out style) ? style : null;
            }
            set
            {
                for (var r = r1; r <= r2; r++)
                {
                    for (var c = c1; c <= c2; c++)
                    {
                        grid.Rows[r].cellStyles[grid.Cols[c]] = value;
                    }
                }
                grid.EnsureOwnPainting();
            }
        }
    }

    public partial class CellStyle
    {
        private Font _font;
        private bool _fontRead;

        /// <summary>The font, or null for the grid's; unless set, it is taken from the StyleInfo entry of the style.</summary>
        public Font Font
        {
            get
            {
                if (!_fontRead)
                {
                    _fontRead = true;
                    _font = _grid.ReadStyleFont(Name);
                }
                return _font;
            }
            set { _font = value; _fontRead = true; _grid.Invalidate(); }
        }

        public CellStyle Clone()
        {
            return new CellStyle(_grid, Name, BackColor, ForeColor) { Font = Font };
        }

        /// <summary>Copies the elements that the other style defines onto this one.</summary>
        public void MergeWith(CellStyle sourceStyle)
        {
            if (!sourceStyle.BackColor.IsEmpty) BackColor = sourceStyle.BackColor;
            if (!sourceStyle.ForeColor.IsEmpty) ForeColor = sourceStyle.ForeColor;
            if (sourceStyle.Font != null) Font = sourceStyle.Font;
        }
    }

    public partial class Row
    {
        internal readonly Dictionary<Column, CellStyle> cellStyles = new Dictionary<Column, CellStyle>();
        private CellStyle _ownStyle;

        /// <summary>Not hidden, neither by itself nor by a collapsed node above it.</summary>
        public bool IsVisible { get { return Visible; } }

        /// <summary>A style of the row's own, started from its current style, so changes stay with this row.</summary>
        public CellStyle StyleNew
        {
            get
            {
                if (_ownStyle == null || _style != _ownStyle)
                {
                    _ownStyle = (_style ?? Grid.Styles.Normal).Clone();
                    Style = _ownStyle;
                }
                return _ownStyle;
            }
        }
    }

    public partial class Column
    {
        /// <summary>The format of the shown values (e.g. "d" or a currency format).</summary>
        public string Format { get; set; }
    }

    public partial class RowCollection
    {
        internal Row Insert(int index)
        {
            var row = new Row(_grid) { index = index };
            _rows.Insert(index, row);
            for (var i = index + 1; i < _rows.Count; i++) _rows[i].index = i;
            _grid.AfterRowAdded(row);
            return row;
        }
    }

    public partial class Node
    {
        public int Level
        {
            get { return _row.level; }
            set { _row.level = value; _row.Grid.Invalidate(); }
        }

        public bool Expanded
        {
            get { return !Collapsed; }
            set { Collapsed = !value; }
        }

        public Row Row { get { return _row; } }

        /// <summary>Adds a node row at the end of this node's subtree, one level deeper; hidden while this node is collapsed or hidden.</summary>
        public Node AddNode(NodeTypeEnum position, object data)
        {
            var rows = _row.Grid.Rows;
            var index = _row.index + 1;
            while (index < rows.Count && !(rows[index].isNode && rows[index].level <= _row.level)) index++;
            var row = rows.Insert(index);
            row.isNode = true;
            row.level = _row.level + 1;
            row.Visible = _row.Visible && !_row.collapsed;
            if (data != null && _row.Grid.Tree.Column >= 0) _row.Grid.SetData(index, _row.Grid.Tree.Column, data);
            return row.Node;
        }

        public Node GetNode(NodeTypeEnum position)
        {
            return Nodes.LastOrDefault();
        }
    }
}
