namespace LanvaVan.Base.ReportExpenditure {
    partial class ControlExpenditure {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlExpenditure));
            this._grid = new C1.Win.C1FlexGrid.C1FlexGrid();
            this._contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._componentSearch = new LanvaVan.MelnoFen.Lib.ComponentSearch(this.components);
            ((System.ComponentModel.ISupportInitialize)(this._grid)).BeginInit();
            this.SuspendLayout();
            // 
            // _grid
            // 
            this._grid.AllowEditing = false;
            this._grid.AllowMerging = C1.Win.C1FlexGrid.AllowMergingEnum.Spill;
            this._grid.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            this._grid.AutoClipboard = true;
            this._grid.BorderStyle = C1.Win.C1FlexGrid.Util.BaseControls.BorderStyleEnum.XpThemes;
            this._grid.ColumnInfo = resources.GetString("_grid.ColumnInfo");
            this._grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._grid.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this._grid.Location = new System.Drawing.Point(0, 0);
            this._grid.Margin = new System.Windows.Forms.Padding(6);
            this._grid.Name = "_grid";
            this._grid.Rows.Count = 2;
            this._grid.Rows.DefaultSize = 17;
            this._grid.Rows.Fixed = 2;
            this._grid.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.RowRange;
            this._grid.Size = new System.Drawing.Size(1340, 775);
            this._grid.StyleInfo = resources.GetString("_grid.StyleInfo");
            this._grid.TabIndex = 0;
            this._grid.Tree.Column = 0;
            this._grid.Tree.Style = C1.Win.C1FlexGrid.TreeStyleFlags.CompleteLeaf;
            this._grid.SelChange += new System.EventHandler(this._grid_SelChange);
            this._grid.GridError += Grid_GridError;
            this._grid.AfterCollapse += _grid_AfterCollapse;
            // 
            // _contextMenuStrip
            // 
            this._contextMenuStrip.Name = "_contextMenuStrip";
            this._contextMenuStrip.Size = new System.Drawing.Size(156, 26);
            // 
            // _componentSearch
            // 
            this._componentSearch.FormDetail = ((string)(null));
            this._componentSearch.FormStartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this._componentSearch.NotifyFailedSearch = false;
            this._componentSearch.ToolStrip = this._contextMenuStrip;
            // 
            // ControlExpenditure
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ContextMenuStrip = this._contextMenuStrip;
            this.Controls.Add(this._grid);
            this.Margin = new System.Windows.Forms.Padding(12);
            this.Name = "ControlExpenditure";
            this.Size = new System.Drawing.Size(1340, 775);
            ((System.ComponentModel.ISupportInitialize)(this._grid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        C1.Win.C1FlexGrid.C1FlexGrid _grid;

        System.Windows.Forms.ContextMenuStrip _contextMenuStrip;
        MelnoFen.Lib.ComponentSearch _componentSearch;
    }
}
