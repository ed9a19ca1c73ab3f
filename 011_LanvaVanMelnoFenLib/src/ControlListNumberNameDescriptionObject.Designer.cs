using System.Windows.Forms;
namespace LanvaVan.MelnoFen.Lib {
    partial class ControlListNumberNameDescriptionObject {
        private System.ComponentModel.IContainer components = null;
        private ControlList _controlList;
        private ComponentDataChain _head;
        private ComponentDataChainDeletedObjectFilter _deletedFilter;
        private ComponentDataChainChangedObjectUpdate _updater;
        private ComponentDataChainPredicateFilter _predicateFilter;
        private ComponentDataChain _tail;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this._controlList = new ControlList();
            this._head = new ComponentDataChain(this.components);
            this._deletedFilter = new ComponentDataChainDeletedObjectFilter(this.components);
            this._updater = new ComponentDataChainChangedObjectUpdate(this.components);
            this._predicateFilter = new ComponentDataChainPredicateFilter(this.components);
            this._tail = new ComponentDataChain(this.components);
            this.SuspendLayout();
            // 
            // _controlList
            // 
            this._controlList.AllowSort = true;
            this._controlList.CheckBoxes = false;
            this._controlList.ColumnAlignments = new HorizontalAlignment[] { HorizontalAlignment.Left, HorizontalAlignment.Left };
            this._controlList.ColumnCaptions = new string[] { "Nummer", "Name" };
            this._controlList.ColumnCount = 2;
            this._controlList.ColumnFormats = new string[] { COLUMN_NUMBER, COLUMN_NAME };
            this._controlList.ColumnNames = new string[] { COLUMN_NUMBER, COLUMN_NAME };
            this._controlList.ColumnWidths = new int[] { 60, 60 };
            this._controlList.ContextMain = null;
            this._controlList.DefaultContextMenuStrip = null;
            this._controlList.Dock = DockStyle.Fill;
            this._controlList.Formatter = null;
            this._controlList.ImageList = null;
            this._controlList.Location = new System.Drawing.Point(0, 0);
            this._controlList.Name = "_controlList";
            this._controlList.OrderingColumn = COLUMN_NUMBER;
            this._controlList.Selected = null;
            this._controlList.Size = new System.Drawing.Size(200, 300);
            this._controlList.TabIndex = 0;
            // 
            // _head
            // 
            this._head.Next = this._deletedFilter;
            // 
            // _deletedFilter
            // 
            this._deletedFilter.Next = this._updater;
            // 
            // _updater
            // 
            this._updater.Next = this._predicateFilter;
            // 
            // _predicateFilter
            // 
            this._predicateFilter.Next = this._tail;
            this._predicateFilter.Predicate = null;
            // 
            // _tail
            // 
            this._tail.Next = null;
            this._tail.ToAdd += new ComponentDataChain.DataChainEventHandler(this._tail_ToAdd);
            this._tail.ToAddRange += new ComponentDataChain.DataChainEventHandler(this._tail_ToAddRange);
            this._tail.ToClear += new System.EventHandler(this._tail_ToClear);
            this._tail.ToRemove += new ComponentDataChain.DataChainEventHandler(this._tail_ToRemove);
            this._tail.ToUpdate += new ComponentDataChain.DataChainEventHandler(this._tail_ToUpdate);
            // 
            // ControlListNumberNameDescriptionObject
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this._controlList);
            this.Name = "ControlListNumberNameDescriptionObject";
            this.Size = new System.Drawing.Size(200, 300);
            this.ResumeLayout(false);
        }
    }
}
