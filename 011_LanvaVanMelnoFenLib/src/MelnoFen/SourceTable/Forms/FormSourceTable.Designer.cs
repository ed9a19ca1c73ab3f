namespace MelnoFen.SourceTable.Forms
{
    partial class FormSourceTable
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._controlListViewTable = new LanvaVan.MelnoFen.Lib.ControlListViewTable();
            this._contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._componentSearch = new LanvaVan.MelnoFen.Lib.ComponentSearch(this.components);
            this._flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this._buttonExport = new System.Windows.Forms.Button();
            this._buttonPrint = new System.Windows.Forms.Button();
            this._panelRight.SuspendLayout();
            this._flowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _panelLeft
            // 
            this._panelLeft.Size = new System.Drawing.Size(263, 659);
            // 
            // _splitter
            // 
            this._splitter.Location = new System.Drawing.Point(263, 0);
            this._splitter.Size = new System.Drawing.Size(3, 659);
            // 
            // _panelRight
            // 
            this._panelRight.Controls.Add(this._flowLayoutPanel);
            this._panelRight.Controls.Add(this._controlListViewTable);
            this._panelRight.Location = new System.Drawing.Point(266, 0);
            this._panelRight.Padding = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this._panelRight.Size = new System.Drawing.Size(998, 659);
            // 
            // _controlListViewTable
            // 
            this._controlListViewTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._controlListViewTable.ContextMain = null;
            this._controlListViewTable.ContextMenuStrip = this._contextMenuStrip;
            this._controlListViewTable.DefaultContextMenuStrip = null;
            this._controlListViewTable.Location = new System.Drawing.Point(0, 0);
            this._controlListViewTable.Name = "_controlListViewTable";
            this._controlListViewTable.Selected = null;
            this._controlListViewTable.Size = new System.Drawing.Size(994, 617);
            this._controlListViewTable.TabIndex = 0;
            // 
            // _contextMenuStrip
            // 
            this._contextMenuStrip.Name = "_contextMenuStrip";
            this._contextMenuStrip.Size = new System.Drawing.Size(156, 26);
            // 
            // _componentSearch
            // 
            this._componentSearch.FormDetail = null;
            this._componentSearch.FormStartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this._componentSearch.NotifyFailedSearch = false;
            this._componentSearch.SimpleSearch = this._controlListViewTable;
            this._componentSearch.ToolStrip = this._contextMenuStrip;
            // 
            // _flowLayoutPanel
            // 
            this._flowLayoutPanel.Controls.Add(this._buttonExport);
            this._flowLayoutPanel.Controls.Add(this._buttonPrint);
            this._flowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._flowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this._flowLayoutPanel.Location = new System.Drawing.Point(0, 620);
            this._flowLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this._flowLayoutPanel.Name = "_flowLayoutPanel";
            this._flowLayoutPanel.Padding = new System.Windows.Forms.Padding(0, 4, 0, 4);
            this._flowLayoutPanel.Size = new System.Drawing.Size(994, 39);
            this._flowLayoutPanel.TabIndex = 2;
            // 
            // _buttonExport
            // 
            this._buttonExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._buttonExport.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._buttonExport.Location = new System.Drawing.Point(898, 7);
            this._buttonExport.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this._buttonExport.Name = "_buttonExport";
            this._buttonExport.Size = new System.Drawing.Size(96, 24);
            this._buttonExport.TabIndex = 24;
            this._buttonExport.Text = "&Exportieren";
            // 
            // _buttonPrint
            // 
            this._buttonPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._buttonPrint.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._buttonPrint.Location = new System.Drawing.Point(796, 7);
            this._buttonPrint.Name = "_buttonPrint";
            this._buttonPrint.Size = new System.Drawing.Size(96, 24);
            this._buttonPrint.TabIndex = 27;
            this._buttonPrint.Text = "&Drucken";
            this._buttonPrint.Visible = false;
            // 
            // FormSourceTable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1264, 681);
            this.Name = "FormSourceTable";
            this.Text = "FormSourceTable";
            this.Controls.SetChildIndex(this._panelLeft, 0);
            this.Controls.SetChildIndex(this._splitter, 0);
            this.Controls.SetChildIndex(this._panelRight, 0);
            this._panelRight.ResumeLayout(false);
            this._flowLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private LanvaVan.MelnoFen.Lib.ControlListViewTable _controlListViewTable;
        private System.Windows.Forms.ContextMenuStrip _contextMenuStrip;
        private LanvaVan.MelnoFen.Lib.ComponentSearch _componentSearch;
        private System.Windows.Forms.FlowLayoutPanel _flowLayoutPanel;
        private System.Windows.Forms.Button _buttonExport;
        private System.Windows.Forms.Button _buttonPrint;
    }
}
