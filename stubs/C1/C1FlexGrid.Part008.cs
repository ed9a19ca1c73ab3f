// Stand-in for ComponentOne's C1FlexGrid (not served): the members that part 008's
// ControlBankMovements calls besides those of C1FlexGrid.cs and the Part001 files: hit test,
// auto-sizing, selection with scrolling and the merge setting of the fixed rows (kept, not acted on).
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    /// <summary>The cell under the mouse; -1 outside the cells.</summary>
    public class HitTestInfo
    {
        internal HitTestInfo(int row, int column) { Row = row; Column = column; }
        public int Row { get; }
        public int Column { get; }
    }

    public partial class C1FlexGrid
    {
        public AllowMergingEnum AllowMergingFixed { get; set; }

        public HitTestInfo HitTest()
        {
            int row, col;
            CellAt(PointToClient(MousePosition), out row, out col);
            return new HitTestInfo(row, col);
        }

        /// <summary>Widens or narrows the column to its longest text.</summary>
        public void AutoSizeCol(int col)
        {
            if (col < 0 || col >= Cols.Count) return;
            var width = Enumerable.Range(0, Rows.Count).Select(r => TextRenderer.MeasureText(GetDataDisplay(r, col) ?? string.Empty, Font).Width).DefaultIfEmpty(0).Max();
            Cols[col].Width = Math.Max(width + 6, Rows.DefaultSize);
        }

        /// <summary>Rows all have the default height here; the layout is only renewed.</summary>
        public void AutoSizeRows()
        {
            InvalidateLayout();
        }

        public void Select(int row, int col, bool show)
        {
            MoveCursor(row, col);
            if (show) ShowCell(row, col);
        }
    }
}
