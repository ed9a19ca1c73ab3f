/*
 * Shows and hides TableLayoutPanel rows and columns. A hidden row or column has its style size set
 * to zero. Controls occupying only that single row or column have Visible toggled. A row counts as
 * visible when its height is greater than zero.
 */
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    public static class TableLayoutPanelExtension
    {
        public const int TABLE_LAYOUT_PANEL_DEFAULT_ROW_HEIGHT = 24;

        public static void HideRow(this TableLayoutPanel panel, int row)
        {
            panel.SetRowVisible(row, false);
        }

        public static int GetPreferredHeight(this TableLayoutPanel panel, bool ignoreLastRow)
        {
            // Adds each row style's stored Height, truncated to int. Example: heights 24, 24 and
            // 30 with ignoreLastRow give 48.
            int preferredHeight = 0;
            int rowCount = ignoreLastRow ? panel.RowCount - 1 : panel.RowCount;

            for (int i = 0; i < rowCount; i++)
            {
                preferredHeight += (int)panel.RowStyles[i].Height;
            }

            return preferredHeight;
        }

        public static bool IsVisibleRow(this TableLayoutPanel panel, Control control)
        {
            return panel.RowStyles[panel.GetRow(control)].Height > 0;
        }

        public static void HideRow(this TableLayoutPanel panel, Control control)
        {
            panel.HideRow(panel.GetRow(control));
        }

        public static void SetRowVisible(this TableLayoutPanel panel, int row, bool visible, int rowHeight = TABLE_LAYOUT_PANEL_DEFAULT_ROW_HEIGHT)
        {
            // Rows beyond RowCount are ignored silently.
            if (row >= panel.RowCount)
            {
                return;
            }

            panel.RowStyles[row].Height = (visible) ? (float)rowHeight : 0;

            for (int i = 0; i < panel.ColumnCount; i++)
            {
                Control control = panel.GetControlFromPosition(i, row);
                // Controls spanning several rows are left alone, because hiding them would affect
                // rows that stay visible.
                if (control != null && panel.GetRowSpan(control) == 1)
                {
                    control.Visible = visible;
                }
            }
        }

        /// <summary>
        /// Column counterpart of SetRowVisible, with no default width. Columns beyond ColumnCount
        /// are ignored.
        /// </summary>
        public static void SetColumnVisible(this TableLayoutPanel panel, int col, bool visible, int colWidth)
        {
            if (col >= panel.ColumnCount)
            {
                return;
            }

            panel.ColumnStyles[col].Width = (visible) ? (float)colWidth : 0;

            for (int i = 0; i < panel.RowCount; i++)
            {
                Control control = panel.GetControlFromPosition(col, i);
                if (control != null && panel.GetColumnSpan(control) == 1)
                {
                    control.Visible = visible;
                }
            }
        }

        public static void SetRowVisible(this TableLayoutPanel panel, Control control, bool visible, int rowHeight = TABLE_LAYOUT_PANEL_DEFAULT_ROW_HEIGHT)
        {
            panel.SetRowVisible(panel.GetRow(control), visible, rowHeight);
        }

        /// <summary>
        /// Example: a control in row 2 with span 3 toggles rows 2, 3 and 4. The control is set
        /// afterwards, since SetRowVisible skips spanning controls.
        /// </summary>
        public static void SetRowsVisible(this TableLayoutPanel panel, Control control, bool visible, int rowHeight = TABLE_LAYOUT_PANEL_DEFAULT_ROW_HEIGHT)
        {
            int row = panel.GetRow(control);
            int rowSpan = panel.GetRowSpan(control);
            for (int i = 0; i < rowSpan; i++)
            {
                panel.SetRowVisible(row + i, visible, rowHeight);
            }
            control.Visible = visible;
        }

        public static void ShowRow(this TableLayoutPanel panel, int row, int rowHeight = TABLE_LAYOUT_PANEL_DEFAULT_ROW_HEIGHT)
        {
            panel.SetRowVisible(row, true, rowHeight);
        }
    }
}
