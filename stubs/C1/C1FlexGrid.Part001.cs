// Stand-in for ComponentOne's C1FlexGrid (not served): the grid members that the expenditure
// report (part 001) calls, written from its callers: the outline tree with its glyphs and the
// AfterCollapse event, merged and spilling cells, cell styles with fonts, the columns' details and
// formats from ColumnInfo, SelChange, GridError and copying the selection to the clipboard.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    public partial class C1FlexGrid
    {
        private const int _TREE_INDENT = 12;

        private GridTree _tree;
        private CellRangeCollection _mergedRanges;
        private EventHandler _selChange;
        private bool _autoClipboard, _ownPainting;

        /// <summary>Raised after a node was collapsed or expanded, by the user or in code.</summary>
        public event RowColEventHandler AfterCollapse;

        public event GridErrorEventHandler GridError;

        /// <summary>Raised when the selection moves.</summary>
        public event EventHandler SelChange
        {
            add
            {
                // The stub raises SelChange only when RowColChange fires, the first time a handler
                // is added. The real grid raises SelChange for any change of the selection,
                // including when only the extent of the selected range changes.
                if (_selChange == null) RowColChange += Grid_RowColChange;
                _selChange += value;
            }
            remove { _selChange -= value; }
        }

        /// <summary>Spill lets a text run on into the empty cells to its right.</summary>
        public AllowMergingEnum AllowMerging { get; set; }

        public AllowSortingEnum AllowSorting { get; set; }

        /// <summary>Ctrl+C copies the selected cells as tab-separated text.</summary>
        public bool AutoClipboard
        {
            get { return _autoClipboard; }
            set
            {
                // With AutoClipboard on, the stub handles only Ctrl+C, as a copy of the selection.
                // The real grid also handles the keys for cut, paste and delete.
                if (value && !_autoClipboard) KeyDown += Grid_KeyDownClipboard;
                else if (!value && _autoClipboard) KeyDown -= Grid_KeyDownClipboard;
                _autoClipboard = value;
            }
        }

        [Browsable(false)]
        public GridTree Tree { get { return _tree ?? (_tree = new GridTree(this)); } }

        [Browsable(false)]
        public CellRangeCollection MergedRanges { get { return _mergedRanges ?? (_mergedRanges = new CellRangeCollection(this)); } }

        public CellRange GetCellRange(int row, int col)
        {
            return GetCellRange(row, col, row, col);
        }

        public CellRange GetCellRange(int row1, int col1, int row2, int col2)
        {
            return new CellRange(row1, col1, row2, col2) { grid = this };
        }

        public void SetData(int row, string colName, object value)
        {
            SetData(row, Cols.IndexOfName(colName), value);
        }

        internal void OnAfterCollapse(int row)
        {
            AfterCollapse?.Invoke(this, new RowColEventArgs(row, Tree.Column));
        }

        /// <summary>Takes name, caption, width, format and visibility of each column from ColumnInfo ("0{Name:"A";Width:80;}\t1{...}").</summary>
        private void ReadColumns(string columnInfo)
        {
            var columns = columnInfo.Split(new[] { "Columns:" }, StringSplitOptions.None);
            if (columns.Length < 2) return;
            // The stub reads only the Columns part of ColumnInfo and only the Name, Caption,
            // Width, Format and Visible keys of each column, skipping column indexes beyond
            // Cols.Count. The real grid restores the other column settings that ColumnInfo holds
            // as well.
            foreach (Match match in Regex.Matches(columns[1], @"(\d+)\{([^}]*)\}"))
            {
                var index = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
                if (index >= Cols.Count) continue;
                var column = Cols[index];
                foreach (Match item in Regex.Matches(match.Groups[2].Value, @"(\w+):(""[^""]*""|[^;]*);"))
                {
                    var text = item.Groups[2].Value.Trim('"');
                    switch (item.Groups[1].Value)
                    {
                        case "Name": column.Name = text; break;
                        case "Caption": column.Caption = text; break;
                        case "Width": column.Width = int.Parse(text, CultureInfo.InvariantCulture); break;
                        case "Format": column.Format = text; break;
                        case "Visible": column.Visible = bool.Parse(text); break;
                    }
                }
            }
        }

        /// <summary>The font of a named style in StyleInfo ("Name{Font:Arial, 8.25pt, style=Bold;}"), or null.</summary>
        internal Font ReadStyleFont(string name)
        {
            var match = Regex.Match(_styleInfo ?? string.Empty, @"(^|\W)" + Regex.Escape(name ?? string.Empty) + @"\{[^}]*Font:([^;}]*)");
            if (!match.Success) return null;
            try
            {
                var parts = match.Groups[2].Value.Split(',').Select(p => p.Trim()).ToList();
                var style = parts.Skip(2).Select(p => p.StartsWith("style=") ? p.Substring(6) : p)
                    .Aggregate(FontStyle.Regular, (s, p) => s | (FontStyle)Enum.Parse(typeof(FontStyle), p));
                return new Font(parts[0], float.Parse(parts[1].Replace("pt", string.Empty), CultureInfo.InvariantCulture), style);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>From the first use of the tree, merged ranges or cell styles on, the data cells are painted here.</summary>
        internal void EnsureOwnPainting()
        {
            if (_ownPainting) return;
            _ownPainting = true;
            Paint += Grid_PaintDataCells;
            MouseDown += Grid_MouseDownTree;
            Invalidate();
        }

        private void Grid_RowColChange(object sender, EventArgs e)
        {
            _selChange?.Invoke(this, e);
        }

        private void Grid_KeyDownClipboard(object sender, KeyEventArgs e)
        {
            if (!e.Control || e.KeyCode != Keys.C || _row < Rows.Fixed) return;
            var selection = Selection;
            var text = new StringBuilder();
            for (var r = selection.r1; r <= selection.r2 && r < Rows.Count; r++)
            {
                if (!Rows[r].Visible) continue;
                text.AppendLine(string.Join("\t", Enumerable.Range(selection.c1, selection.c2 - selection.c1 + 1)
                    .Where(c => c < Cols.Count && Cols[c].Visible).Select(c => GetDataDisplayFormatted(r, c))));
            }
            if (text.Length > 0) Clipboard.SetText(text.ToString());
            e.Handled = true;
        }

        /// <summary>A click on the glyph of a node with children collapses or expands it.</summary>
        private void Grid_MouseDownTree(object sender, MouseEventArgs e)
        {
            int row, col;
            if (e.Button != MouseButtons.Left || Tree.Column < 0 || !CellAt(e.Location, out row, out col)
                || col != Tree.Column || row < Rows.Fixed || !Rows[row].isNode || !HasChildren(row)) return;
            if (e.X < CellRect(row, col).X + (Rows[row].level + 1) * _TREE_INDENT)
            {
                Rows[row].Node.Collapsed = !Rows[row].collapsed;
            }
        }

        private bool HasChildren(int row)
        {
            return row + 1 < Rows.Count && (!Rows[row + 1].isNode || Rows[row + 1].level > Rows[row].level);
        }

        private string GetDataDisplayFormatted(int row, int col)
        {
            var value = GetData(row, col) as IFormattable;
            var format = Cols[col].Format;
            return value != null && !string.IsNullOrEmpty(format) ? value.ToString(format, CultureInfo.CurrentCulture) : GetDataDisplay(row, col);
        }

        /// <summary>Paints the visible data cells again, over the plain painting, with cell styles, fonts, formats, merges and the tree.</summary>
        private void Grid_PaintDataCells(object sender, PaintEventArgs e)
        {
            EnsureLayout();
            if (Cols.Count == 0) return;
            var g = e.Graphics;
            var clip = Rectangle.FromLTRB(_view.X + _fixedW, _view.Y + _fixedH, _view.Right, _view.Bottom);
            if (clip.Width <= 0 || clip.Height <= 0) return;
            g.SetClip(clip);
            MergedRanges.Ranges.RemoveAll(m => m.Item1.index >= Rows.Count || Rows[m.Item1.index] != m.Item1);
            for (var r = Rows.Fixed; r < Rows.Count; r++)
            {
                if (_rowPos[r + 1] == _rowPos[r]) continue;
                var top = CellRect(r, 0);
                if (top.Bottom <= clip.Top) continue;
                if (top.Top >= clip.Bottom) break;
                var merged = MergedRanges.Ranges.Where(m => m.Item1.index <= r && m.Item2.index >= r).ToList();
                for (var c = Cols.Fixed; c < Cols.Count; c++)
                {
                    if (_colPos[c + 1] == _colPos[c]) continue;
                    var last = c;
                    var range = merged.FirstOrDefault(m => m.Item3 <= c && m.Item4 >= c);
                    var text = GetDataDisplayFormatted(r, range != null ? range.Item3 : c);
                    if (range != null)
                    {
                        last = Math.Min(range.Item4, Cols.Count - 1);
                    }
                    else if (AllowMerging == AllowMergingEnum.Spill && text.Length > 0)
                    {
                        var width = g.MeasureString(text, GetCellFont(r, c)).Width + TreeIndent(r, c);
                        while (last + 1 < Cols.Count && CellRect(r, last).Right - CellRect(r, c).Left < width
                            && GetDataDisplay(r, last + 1).Length == 0 && !merged.Any(m => m.Item3 <= last + 1 && m.Item4 >= last + 1)) last++;
                    }
                    PaintDataCell(g, r, c, last, text);
                    c = last;
                }
            }
            g.ResetClip();
        }

        private int TreeIndent(int r, int c)
        {
            return c == Tree.Column && Rows[r].isNode ? (Rows[r].level + 1) * _TREE_INDENT : 0;
        }

        private CellStyle GetCellStyle(int r, int c)
        {
            CellStyle style;
            return Rows[r].cellStyles.TryGetValue(Cols[c], out style) ? style : null;
        }

        private Font GetCellFont(int r, int c)
        {
            return GetCellStyle(r, c)?.Font ?? Rows[r].Style?.Font ?? Font;
        }

        private void PaintDataCell(Graphics g, int r, int c, int last, string text)
        {
            var rect = Rectangle.Union(CellRect(r, c), CellRect(r, last));
            var normal = Styles.Normal;
            var rowStyle = Rows[r].Style ?? normal;
            var cellStyle = GetCellStyle(r, c);
            var back = new[] { cellStyle?.BackColor ?? Color.Empty, rowStyle.BackColor, normal.BackColor }.First(color => !color.IsEmpty);
            var fore = new[] { cellStyle?.ForeColor ?? Color.Empty, rowStyle.ForeColor, normal.ForeColor }.First(color => !color.IsEmpty);
            if (IsHighlighted(r, c))
            {
                back = Styles[CellStyleEnum.Highlight].BackColor;
                fore = Styles[CellStyleEnum.Highlight].ForeColor;
            }
            else if (IsSearchMatch(text))
            {
                back = Color.FromArgb(255, 255, 140);
            }

            using (var brush = new SolidBrush(back)) g.FillRectangle(brush, rect);
            var indent = TreeIndent(r, c);
            if (indent > 0 && HasChildren(r))
            {
                var box = new Rectangle(rect.X + indent - _TREE_INDENT + 1, rect.Y + (rect.Height - 9) / 2, 8, 8);
                using (var pen = new Pen(fore))
                {
                    g.DrawRectangle(pen, box);
                    g.DrawLine(pen, box.Left + 2, box.Top + 4, box.Right - 2, box.Top + 4);
                    if (Rows[r].collapsed) g.DrawLine(pen, box.Left + 4, box.Top + 2, box.Left + 4, box.Bottom - 2);
                }
            }
            var textRect = new RectangleF(rect.X + 2 + indent, rect.Y, Math.Max(0, rect.Width - 5 - indent), rect.Height - 1);
            using (var brush = new SolidBrush(fore))
            {
                var format = last > c ? GetFormat(TextAlignEnum.LeftCenter, null) : GetFormat(Cols[c].TextAlign, GetData(r, c));
                var font = GetCellFont(r, c);
                g.DrawString(text, font, brush, textRect, format);
                if (font.Strikeout && text.Length > 0)
                {
                    // Drawn here as well, because Mono's GDI+ leaves the line out.
                    var width = Math.Min(g.MeasureString(text, font).Width, textRect.Width);
                    var left = format.Alignment == StringAlignment.Far ? textRect.Right - width : textRect.Left;
                    using (var pen = new Pen(fore)) g.DrawLine(pen, left, rect.Y + rect.Height / 2f, left + width, rect.Y + rect.Height / 2f);
                }
            }
            using (var pen = new Pen(SystemColors.ControlLight))
            {
                g.DrawLine(pen, rect.Right - 1, rect.Top, rect.Right - 1, rect.Bottom - 1);
                g.DrawLine(pen, rect.Left, rect.Bottom - 1, rect.Right - 1, rect.Bottom - 1);
            }
            if (r == _row && _col >= c && _col <= last && Focused)
            {
                ControlPaint.DrawFocusRectangle(g, new Rectangle(rect.X + 1, rect.Y + 1, rect.Width - 3, rect.Height - 3), fore, back);
            }
        }
    }
}
