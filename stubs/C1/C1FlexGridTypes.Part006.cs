// Stand-in for ComponentOne's C1FlexGrid (not served): the types and members around the grid that the
// allocation grid of part 006 (ControlBankMovementAllocations) uses, written from its callers: the key
// event of the cell editor, a row's own editing permission, styles based on another one, the
// alternate style and the settings of resizing, drawing and the tree indent (kept, not acted on).
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    public enum AllowResizingEnum { None, Columns, Rows, Both }

    public enum DrawModeEnum { Normal, OwnerDraw }

    public delegate void KeyEditEventHandler(object sender, KeyEditEventArgs e);

    /// <summary>A key of the cell editor, with the cell being edited.</summary>
    public class KeyEditEventArgs : KeyEventArgs
    {
        public KeyEditEventArgs(int row, int col, Keys keyData) : base(keyData) { Row = row; Col = col; }
        public int Row { get; }
        public int Col { get; }
    }

    public partial class Row
    {
        private bool _allowEditing = true;

        /// <summary>False keeps the cells of this row from being edited (check boxes included).</summary>
        public bool AllowEditing
        {
            get { return _allowEditing; }
            set { _allowEditing = value; Grid.EnsureRowEditing(); }
        }
    }

    public partial class CellStyleCollection
    {
        /// <summary>The style of every other data row.</summary>
        public CellStyle Alternate { get { return this["Alternate"] ?? Add("Alternate", Color.Empty, Color.Empty); } }

        /// <summary>A new style with the colours of the given one.</summary>
        public CellStyle Add(string name, CellStyle basedOn)
        {
            return Add(name, basedOn.BackColor, basedOn.ForeColor);
        }
    }

    public partial class GridTree
    {
        public int Indent { get; set; }
    }
}
