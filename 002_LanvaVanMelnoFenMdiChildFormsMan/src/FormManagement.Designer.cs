using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.MdiChildFormsManagement {
  partial class FormManagement {
    
    private IContainer components = null;

    
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Vom Windows Form-Designer generierter Code

    private void InitializeComponent() {
      components = new Container();
      this._listView = new ListView();
      this._column1 = new ColumnHeader();
      this._contextMenuStrip = new ContextMenuStrip(this.components);
      this._menuItemSetAsNoneMdiChild = new ToolStripMenuItem();
      this._menuItemSetAsMdiChild = new ToolStripMenuItem();
      this._menuItemClose = new ToolStripMenuItem();
      this._menuItemCloseAll = new ToolStripMenuItem();
      this._contextMenuStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // _listView
      // 
      this._listView.Activation = ItemActivation.OneClick;
      this._listView.AllowDrop = true;
      this._listView.Columns.AddRange(new ColumnHeader[] {
            this._column1});
      this._listView.ContextMenuStrip = this._contextMenuStrip;
      this._listView.Dock = DockStyle.Fill;
      this._listView.FullRowSelect = true;
      this._listView.HeaderStyle = ColumnHeaderStyle.None;
      this._listView.HideSelection = false;
      this._listView.Location = new Point(0, 0);
      this._listView.MultiSelect = false;
      this._listView.Name = "_listView";
      this._listView.ShowGroups = false;
      this._listView.Size = new Size(274, 561);
      this._listView.TabIndex = 0;
      this._listView.UseCompatibleStateImageBehavior = false;
      this._listView.View = View.List;
      // 
      // _column1
      // 
      this._column1.Text = "Fenster / Formulare";
      this._column1.Width = 600;
      // 
      // _contextMenuStrip
      // 
      this._contextMenuStrip.Items.AddRange(new ToolStripItem[] {
            this._menuItemSetAsNoneMdiChild,
            this._menuItemSetAsMdiChild,
            this._menuItemClose,
            this._menuItemCloseAll});
      this._contextMenuStrip.Name = "_contextMenuStrip";
      this._contextMenuStrip.Size = new Size(243, 92);
      // 
      // _menuItemSetAsNoneMdiChild
      // 
      this._menuItemSetAsNoneMdiChild.Name = "_menuItemSetAsNoneMdiChild";
      this._menuItemSetAsNoneMdiChild.Size = new Size(242, 22);
      this._menuItemSetAsNoneMdiChild.Text = "Vom Hauptformular lösen...";
      // 
      // _menuItemSetAsMdiChild
      // 
      this._menuItemSetAsMdiChild.Name = "_menuItemSetAsMdiChild";
      this._menuItemSetAsMdiChild.Size = new Size(242, 22);
      this._menuItemSetAsMdiChild.Text = "In das Hauptfenster einbinden...";
      this._menuItemSetAsMdiChild.TextAlign = ContentAlignment.MiddleLeft;
      // 
      // _menuItemClose
      // 
      this._menuItemClose.Name = "_menuItemClose";
      this._menuItemClose.Size = new Size(242, 22);
      this._menuItemClose.Text = "Fenster schließen...";
      this._menuItemClose.TextAlign = ContentAlignment.MiddleLeft;
      // 
      // _menuItemCloseAll
      // 
      this._menuItemCloseAll.Name = "_menuItemCloseAll";
      this._menuItemCloseAll.Size = new Size(242, 22);
      this._menuItemCloseAll.Text = "Alle Fenster schließen...";
      this._menuItemCloseAll.TextAlign = ContentAlignment.MiddleLeft;
      // 
      // FormManagement
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.AutoSize = true;
      this.ClientSize = new Size(274, 561);
      this.Controls.Add(this._listView);
      this.Name = "FormManagement";
      this.ShowIcon = false;
      this.StartPosition = FormStartPosition.Manual;
      this.Text = "Fenster / Formulare";
      this.TopMost = true;
      this._contextMenuStrip.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion

    private ListView _listView;
    private ColumnHeader _column1;
    private ContextMenuStrip _contextMenuStrip;
    private ToolStripMenuItem _menuItemSetAsNoneMdiChild;
    private ToolStripMenuItem _menuItemClose;
    private ToolStripMenuItem _menuItemCloseAll;
    private ToolStripMenuItem _menuItemSetAsMdiChild;
  }
}
