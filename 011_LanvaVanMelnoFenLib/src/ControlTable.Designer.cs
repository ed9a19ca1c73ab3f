namespace LanvaVan.MelnoFen.Lib
{
    using C1.Win.C1FlexGrid;
    using C1.Win.C1FlexGrid.Util;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class ControlTable
    {
        #region Fields
        private System.ComponentModel.IContainer components;
        private ComponentSearch _componentSearch;
        #endregion Fields

        #region Methods
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ControlTable));
            _grid = new C1.Win.C1FlexGrid.C1FlexGrid();
            _contextMenu = new System.Windows.Forms.ContextMenuStrip(components);
            _toolStripMenuItemNew = new System.Windows.Forms.ToolStripMenuItem();
            _toolStripMenuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
            _toolStripMenuItemResetRow = new System.Windows.Forms.ToolStripMenuItem();
            _componentSearch = new ComponentSearch(components);
            ((System.ComponentModel.ISupportInitialize)(_grid)).BeginInit();
            _contextMenu.SuspendLayout();
            SuspendLayout();
            // 
            // _grid
            // 
            _grid.BorderStyle = C1.Win.C1FlexGrid.Util.BaseControls.BorderStyleEnum.XpThemes;
            _grid.ColumnInfo = "0,0,0,0,0,85,Columns:";
            _grid.Dock = System.Windows.Forms.DockStyle.Fill;
            _grid.ExtendLastCol = true;
            _grid.HighLight = C1.Win.C1FlexGrid.HighLightEnum.WithFocus;
            _grid.KeyActionEnter = C1.Win.C1FlexGrid.KeyActionEnum.MoveAcross;
            _grid.KeyActionTab = C1.Win.C1FlexGrid.KeyActionEnum.MoveAcrossOut;
            _grid.Location = new System.Drawing.Point(0, 0);
            _grid.Name = "_grid";
            _grid.Rows.Count = 1;
            _grid.Rows.DefaultSize = 17;
            _grid.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.Row;
            _grid.Size = new System.Drawing.Size(405, 274);
            _grid.StyleInfo = resources.GetString("_grid.StyleInfo");
            _grid.TabIndex = 6;
            _grid.AfterResizeColumn += new C1.Win.C1FlexGrid.RowColEventHandler(_grid_AfterResizeColumn);
            _grid.RowColChange += new System.EventHandler(_grid_RowColChange);
            _grid.BeforeEdit += new C1.Win.C1FlexGrid.RowColEventHandler(_grid_BeforeEdit);
            _grid.StartEdit += new C1.Win.C1FlexGrid.RowColEventHandler(_grid_StartEdit);
            _grid.AfterEdit += new C1.Win.C1FlexGrid.RowColEventHandler(_grid_AfterEdit);
            _grid.LeaveEdit += new C1.Win.C1FlexGrid.RowColEventHandler(_grid_LeaveEdit);
            _grid.ValidateEdit += new C1.Win.C1FlexGrid.ValidateEditEventHandler(_grid_ValidateEdit);
            // 
            // _contextMenu
            // 
            _contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            _toolStripMenuItemNew,
            _toolStripMenuItemDelete,
            _toolStripMenuItemResetRow});
            _contextMenu.Name = "_contextMenu";
            _contextMenu.Size = new System.Drawing.Size(181, 92);
            // 
            // _toolStripMenuItemNew
            // 
            _toolStripMenuItemNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            _toolStripMenuItemNew.Name = "_toolStripMenuItemNew";
            _toolStripMenuItemNew.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N;
            _toolStripMenuItemNew.Size = new System.Drawing.Size(180, 22);
            _toolStripMenuItemNew.Text = "Neu";
            _toolStripMenuItemNew.ToolTipText = "Erstellt ein neues Merkmal";
            _toolStripMenuItemNew.Click += new System.EventHandler(_toolStripMenuItemNew_Click);
            // 
            // _toolStripMenuItemDelete
            // 
            _toolStripMenuItemDelete.Enabled = false;
            _toolStripMenuItemDelete.Name = "_toolStripMenuItemDelete";
            _toolStripMenuItemDelete.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            _toolStripMenuItemDelete.Size = new System.Drawing.Size(180, 22);
            _toolStripMenuItemDelete.Text = "Löschen";
            _toolStripMenuItemDelete.Click += new System.EventHandler(_toolStripMenuItemDelete_Click);
            // 
            // _toolStripMenuItemResetRow
            // 
            _toolStripMenuItemResetRow.Enabled = false;
            _toolStripMenuItemResetRow.Name = "_toolStripMenuItemResetRow";
            _toolStripMenuItemResetRow.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.U;
            _toolStripMenuItemResetRow.Size = new System.Drawing.Size(180, 22);
            _toolStripMenuItemResetRow.Text = "Zurücksetzen";
            _toolStripMenuItemResetRow.Click += new System.EventHandler(_toolStripMenuItemResetRow_Click);
            // 
            // _componentSearch
            // 
            _componentSearch.FormStartPosition = System.Windows.Forms.FormStartPosition.Manual;
            _componentSearch.NotifyFailedSearch = true;
            _componentSearch.ToolStrip = _contextMenu;
            // 
            // ControlTable
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ContextMenuStrip = _contextMenu;
            Controls.Add(_grid);
            Name = "ControlTable";
            Size = new System.Drawing.Size(405, 274);
            ((System.ComponentModel.ISupportInitialize)(_grid)).EndInit();
            _contextMenu.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion Methods
    }
}
